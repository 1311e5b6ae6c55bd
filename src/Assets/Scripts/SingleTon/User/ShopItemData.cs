/*
 * Plain holder for one shop item. SetPersonalInfo stores type, key, amount and level, while
 * SetBasicInfo, SetVelridorInfo and SetTokenInfo each fill a smaller set of catalogue fields, and
 * the getters read them back.
 */
using UnityEngine;

public class ShopItemData<Template> where Template : MonoBehaviour
{
	private int recKey;
	private int type;
	private int index;
	private string name;
	private string code;
	private string description;
	private int skillType;
	private int price;
	private int combinePrice;
	private int inGamePrice;
	private int amount;
	private int level;
	private int minValue;
	private int maxValue;
	
	public ShopItemData()
	{

	}

	// 개인 정보 데이터를 초기화합니다.
	public void SetPersonalInfo(int t, int r, int a, int l)
	{
		type = t;
		recKey = r;
		amount = a;
		level = l;
	}

	// shop ItemData
	public void SetBasicInfo(string n, string c, string d, int s, int p, int min, int max, int cp, int ip)
	{
		// Parameter order differs from field order: p is price, min and max come next, and cp and
		// ip, stored as combinePrice and inGamePrice, come last.
		name = n;
		code = c;
		description = d;
		skillType = s;
		price = p;
		combinePrice = cp;
		inGamePrice = ip;
		minValue = min;
		maxValue = max;
	}

	public void SetVelridorInfo(string n, string c, string d, int s, int min, int max)
	{
		// Sets no prices, so they stay 0 unless SetBasicInfo ran on this object.
		name = n;
		code = c;
		description = d;
		skillType = s;
		minValue = min;
		maxValue = max;
	}

	public void SetTokenInfo(string n, string c)
	{
		name = n;
		code = c;
	}

	public int GetType()
	{
		return type;
	}

	public int GetRecKey()
	{
		return recKey;
	}

	public string GetCode()
	{
		return code;
	}

	public string GetName()
	{
		return name;
	}

	public string GetDescription()
	{
		return description;
	}

	public int GetSkillType()
	{
		return skillType;
	}

	public int GetMinValue()
	{
		return minValue;
	}

	public int GetMaxValue()
	{
		return maxValue;
	}

	public int GetPrice()
	{
		return price;
	}

	public int GetCombinePrice()
	{
		return combinePrice;
	}

	public int GetInGamePrice()
	{
		return inGamePrice;
	}

	public int GetAmount()
	{
		return amount;
	}

	public int GetLevel()
	{
		return level;
	}
};
