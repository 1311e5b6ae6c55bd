/*
 * Character whose skill runs only when the spot manager reports a monster. It covers the spots,
 * shows a skill animation over the effect layer, then calls ReduceMonsterHP(40). Setting must run
 * before Skill, which reads gameMgr and the cached effect layer. Control returns through
 * CheckBeforeControl, either at once when there is no monster or after the two half-second waits
 * in End.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Ralph_Stockings : Character
{
    public GameObject skill;
    private GameObject effectBase;

    public override void Setting(GameScene mgr)
    {
        gameMgr = mgr;
        effectBase = gameMgr.spotMgr.effect;
    }

    public override void Skill()
    {
        if (gameMgr.spotMgr.HasMonster())
        {
            // Here the cover goes on before the animation, and EndSkillAnimation lifts it before
            // End starts, so the HP change happens with the spots uncovered.
            gameMgr.spotMgr.Cover(true);
            this.gameObject.transform.SetParent(effectBase.transform);
            this.gameObject.transform.localPosition = Vector3.zero;
            this.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(325f, 364f);
            skill.SetActive(true);
            animator.Play("Ralph_Stockings_Skill");
        }
        else
        {
            // With no monster there is no animation, and EndSkill hands control straight back.
            EndSkill();
        }
    }

    public void EndSkillAnimation()
    {
        skill.SetActive(false);
        gameMgr.ResetCharacter(this.gameObject);
        gameMgr.spotMgr.Cover(false);
        StartCoroutine("End");
    }

    private IEnumerator End()
    {
        yield return StartCoroutine("Waitamoment", 0.5f);
        gameMgr.spotMgr.ReduceMonsterHP(40);
        yield return StartCoroutine("Waitamoment", 0.5f);
        EndSkill();
    }

    private void EndSkill()
    {
        gameMgr.CheckBeforeControl();
    }

    public override void defaultAnimation()
    {
        animator.Play("Ralph_Stockings_Default");
    }

    public override void clearAnimation()
    {
        animator.Play("Ralph_Stockings_Clear");
    }

    public override void failAnimation()
    {
        animator.Play("Ralph_Stockings_Fail");
    }

    public override void provokeAnimation()
    {
        animator.Play("Ralph_Stockings_Provoke");
    }

    public override void appearAnimation()
    {
        animator.Play("Appear");
    }

    public void AppearEnd()
    {
        MainScene mgr = GameObject.Find("MainScene").GetComponent<MainScene>();
        mgr.CharacterAppearEnd();
        defaultAnimation();
    }
}
