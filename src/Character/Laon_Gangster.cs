/*
 * Laon_Gangster character with a passive skill and no skill animation: Setting stores the
 * GameScene, and Skill passes 2 and the passive icon to SetMonsterAttackDamage, then returns
 * control through CheckBeforeControl straight away.
 */
using UnityEngine;

public class Laon_Gangster : Character
{
    public GameObject passiveIcon;

    public override void Setting(GameScene mgr)
    {
        gameMgr = mgr;
    }

    public override void Skill()
    {
        // Setting must run first, since gameMgr is null until then.
        gameMgr.SetMonsterAttackDamage(2, passiveIcon);
        gameMgr.CheckBeforeControl();
    }

    public override void defaultAnimation()
    {
        animator.Play("Laon_Gangster_Default");
    }

    public override void clearAnimation()
    {
        animator.Play("Laon_Gangster_Clear");
    }

    public override void failAnimation()
    {
        animator.Play("Laon_Gangster_Fail");
    }

    public override void provokeAnimation()
    {
        animator.Play("Laon_Gangster_Provoke");
    }

    public override void appearAnimation()
    {
        animator.Play("Appear");
    }

    public void AppearEnd()
    {
        MainScene mainScene = GameObject.Find("MainScene").GetComponent<MainScene>();
        mainScene.CharacterAppearEnd();
        defaultAnimation();
    }

}
