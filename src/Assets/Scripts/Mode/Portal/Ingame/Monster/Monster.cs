/*
 * Base monster holding HP, turn counter, position and manager. SetMonster fills the fields and
 * then draws the HP and turn UI from them. Subclasses override the damage and skill hooks, which
 * here do nothing or return false.
 */
using UnityEngine;

public class Monster : Context
{
	// 몬스터의 타입에 따라 달라질 수 있으므로
	public int skillTurn;
	public int currentTurn;
	public int currentHP;
	public SpotManager spotMgr;
	public GameObject effectBase;
	public GameObject skillEffect;
	public GameObject deadEffect;
	public int locX;
	public int locY;
	public int blockIdx;

	// UI
	public HP hp;
	public Turn turn;

	// 몬스터를 셋팅합니다.
	public void SetMonster(int h, int t, GameObject effect, int x, int y, int idx, SpotManager mgr)
	{
		currentHP = h;
		skillTurn = t;
		currentTurn = t;
		effectBase = effect;
		locX = x;
		locY = y;
		blockIdx = idx;
		spotMgr = mgr;
		// Must come last, because SetMonsterUI reads currentHP and currentTurn.
		SetMonsterUI(effectBase, locX, locY);
	}
	
	// 몬스터의 UI를 설정합니다.
	public void SetMonsterUI(GameObject effect, int locX, int locY)
	{
		hp.SetHP(currentHP, effect, locX, locY);
		turn.SetTurn(currentTurn);
	}

	// 데미지를 추가로 입을때
	public virtual void ReduceHP(int percent)
	{

	}

	// 데미지를 받았을때
	public virtual bool AttackMonster(int damage)
	{
		return false;
	}

	// 스킬 사용
	public virtual bool CheckSkillTurn()
	{
		return false;
	}
}
