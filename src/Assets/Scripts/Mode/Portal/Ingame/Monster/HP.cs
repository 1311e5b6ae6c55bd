/*
 * Draws a monster's HP as up to six icons, with the sprite pair marking each block of six HP, and
 * spawns a hit effect on damage. SetHP must run first, because it stores the effect parent and the
 * position used later.
 */
using UnityEngine;
using UnityEngine.UI;

public class HP : Context
{
	public Sprite[] SpriteHP;
	public GameObject[] ObjectHP;
	public Image[] colorHP;

	private GameObject effectBase;
	private int locX;
	private int locY;
	// 최대 HP는 12가 맞고 일단 나중에 늘어날수도 있어서
	// 어레이로 짜놓음
	public void SetHP(int hp, GameObject effect, int x, int y)
	{
		effectBase = effect;
		locX = x;
		locY = y;
		// For hp 9 this gives six icons, HPMod 2 and colorHPcount 3, so icons 0–2 use sprites 2,
		// 3, 2 and icons 3–5 use 1, 0, 1. The lower pair is only reached when hp exceeds 6, so
		// HPMod - 2 never goes below 0.
		int HPCount = hp > 6 ? 6 : hp;
		int HPMod = ((hp - 1) / 6) * 2;
		int colorHPcount = ((hp - 1) % 6) + 1;
		for(int i = 0; i < 6; i++)
		{
			if(i < HPCount)
			{
				ObjectHP[i].SetActive(true);
				if(i < colorHPcount)
				{
					colorHP[i].sprite = SpriteHP[HPMod + i % 2];
				}
				else
				{
					colorHP[i].sprite = SpriteHP[HPMod - 2 + i % 2];
				}	
			}
			else
			{
				ObjectHP[i].SetActive(false);
			}
		}

	}

	public void ReduceHP(int hp, int damage)
	{
		// Finds where the lost HP sat among the six icons, halved into 0–2. For example, hp 7
		// after 2 damage gives (6 + 2) % 6 / 2 = 1.
		int damageIdx = ((hp - 1 + damage) % 6) / 2;

		int HPCount = hp > 6 ? 6 : hp;
		int HPMod = ((hp - 1) / 6) * 2;
		int colorHPcount = (hp - 1) % 6 + 1;
		for(int i = 0; i < 6; i++)
		{
			if(i < HPCount)
			{
				ObjectHP[i].SetActive(true);
				if(i < colorHPcount)
				{
					colorHP[i].sprite = SpriteHP[HPMod + i % 2];
				}
				else
				{
					colorHP[i].sprite = SpriteHP[HPMod - 2 + i % 2];
				}	
			}
			else
			{
				ObjectHP[i].SetActive(false);
			}
		}

		if(damage > 0)
		{
			HPEffect(damageIdx);
		}
	}

	
	private void HPEffect(int idx)
	{
        // idx 0, 1 and 2 give x offsets of -34, -18 and -2 from the stored x, and y is lowered by
        // 33.
        int locX = this.locX + (idx * 16 - 34);
        int locY = this.locY - 33;
	    GameObject original = AssetBundleManager.GetAssetBundle(ASSET_BUNDLE_GAME_EFFECT).LoadAsset("MonsterHPEffect") as GameObject;
		GameObject monster = (GameObject)GameObject.Instantiate(original, original.transform.position, original.transform.rotation);
		monster.transform.SetParent(effectBase.transform);
		monster.transform.localPosition = new Vector3(locX, locY, 0);
		monster.transform.localScale = new Vector3(1, 1, 1);
	}
}
