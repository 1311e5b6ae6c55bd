/*
 * Monster that takes damage like Golem. When its counter reaches 0, it asks the manager for a spot
 * to place another ninja. SkillEnd uses the index stored by CheckSkillTurn, so it must follow that
 * call.
 */
using UnityEngine;
using UnityEngine.UI;

public class Ninja : Monster
{
    public AudioClip[] sound;
    public Animator anime;
    private int appearNinjaIdx;

    // 데미지를 추가로 입을때
	public override void ReduceHP(int percent)
	{
		// Uses the same integer percent as Golem, so 25 percent of 3 HP is 0 and is ignored.
		int damage = (currentHP * percent) / 100;
		if(damage > 0)
		{
			AttackMonster(damage);
		}
	}

	// 데미지를 받았을때
	public override bool AttackMonster(int damage)
	{
		currentHP -= damage;
		currentHP = currentHP < 0 ? 0 : currentHP;
		// hp.ReduceHP gets the clamped HP but the full damage value.
		hp.ReduceHP(currentHP, damage);
		if(currentHP == 0)
		{
            Singleton<SoundManager>.Instance.PlayPlayerSound(sound[0]);
			deadEffect.SetActive(true);
			GameObject de = (GameObject)Instantiate(deadEffect);
			de.transform.SetParent(effectBase.transform);
			de.transform.localPosition = new Vector3(locX, locY, 0);
			de.transform.localScale = new Vector3(1, 1, 1);
			deadEffect.SetActive(false);		
		}
		else
		{
            anime.Play("Damage");
		}

		return currentHP == 0;
	}

	// 스킬 사용
	public override bool CheckSkillTurn()
	{
		turn.SetTurn(--currentTurn);
		if(currentTurn == 0)
		{
			Singleton<SoundManager>.Instance.PlayPlayerSound(sound[1]);
			appearNinjaIdx = spotMgr.CheckNinjaSkill(blockIdx);
			skillEffect.transform.SetParent(effectBase.transform);
            anime.Play("Skill");
			
            // 격리된 구간이 없을 경우 -1이 됨
            return appearNinjaIdx >= 0;
		}
		else
		{
			return false;
		}
	}

	// 스킬이 끝남
	public void SkillEnd()
	{
        skillEffect.transform.SetParent(transform);
		skillEffect.SetActive(false);
		currentTurn = skillTurn;
		turn.SetTurn(currentTurn);
		// This runs whenever the skill ends. The new ninja, if any, gets this one's current HP and
		// a full skillTurn counter.
		spotMgr.AppearNinjaJustEffect(blockIdx);
		if(appearNinjaIdx >= 0)
		{
			spotMgr.AppearNinja(appearNinjaIdx, currentHP, skillTurn);
		}
	}
}
