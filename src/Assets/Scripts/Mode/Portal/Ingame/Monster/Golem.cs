/*
 * Monster that takes damage, shows it on its HP display and returns true on death. When its turn
 * counter runs out, it asks the manager for a rock spot. CheckSkillTurn stores that index and
 * SkillEnd later uses it, so SkillEnd must follow the CheckSkillTurn that set it.
 */
using UnityEngine;
using UnityEngine.UI;

public class Golem : Monster
{
    public AudioClip[] sound;
    public Animator anime;
    private int rockAppearIdx;

    // 데미지를 추가로 입을때
	public override void ReduceHP(int percent)
	{
		// Integer division drops fractions, so 10 percent of 7 HP is 0 and nothing happens.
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
		hp.ReduceHP(currentHP, damage);
		if(currentHP == 0)
		{
            Singleton<SoundManager>.Instance.PlayPlayerSound(sound[0]);
			deadEffect.SetActive(true);
			// The template is switched on only while it is copied, so the clone starts active
			// while deadEffect itself stays hidden.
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
		// The counter falls before the test, so a skillTurn of 3 fires on the third call.
		turn.SetTurn(--currentTurn);
		if(currentTurn == 0)
		{
			// rockAppearIdx = -1 이면 바위넣을 곳이 없는것...
			Singleton<SoundManager>.Instance.PlayPlayerSound(sound[1]);
			rockAppearIdx = spotMgr.CheckGolemSkill(blockIdx);
			skillEffect.transform.SetParent(effectBase.transform);
			// 바위가 나타날 경우 바위를 날림
			if(rockAppearIdx >= 0)
			{
				spotMgr.AppearRockEffect(rockAppearIdx);
			}
            anime.Play("Skill");
			// 바위가 나타났을 경우 true 반환하여 check	
			return rockAppearIdx >= 0;
		}
		else
		{
			return false;
		}
	}

	public void SkillEnd()
	{
		skillEffect.transform.SetParent(transform);
		skillEffect.SetActive(false);
		currentTurn = skillTurn;
		turn.SetTurn(currentTurn);
		if(rockAppearIdx >= 0)
		{
			spotMgr.AppearRock(rockAppearIdx);
		}
	}
}
