/*
 * Gomsik_Hero character: default plays the standing clip and DefaultCheck picks stand, wink or nod
 * at random; the other states play fixed clips and AppearEnd returns control to MainScene.
 */
using UnityEngine;

public class Gomsik_Hero : Character
{

    public override void defaultAnimation()
    {
        animator.Play("Gomsik_Hero_Default_Stand");
    }

    public void DefaultCheck()
    {
        // Random.Range with ints excludes the upper bound, so rand is 0–9: 0–5 (60%) stand, 6–7
        // (20%) wink, 8–9 (20%) nod.
        int rand = Random.Range(0, 10);
        switch (rand)
        {
            case 0:
            case 1:
            case 2:
            case 3:
            case 4:
            case 5:
                animator.Play("Gomsik_Hero_Default_Stand");
                break;
            case 6:
            case 7:
                animator.Play("Gomsik_Hero_Default_Wink");
                break;
            case 8:
            case 9:
                animator.Play("Gomsik_Hero_Default_Nod");
                break;
        }
    }

    public override void clearAnimation()
    {
        animator.Play("Gomsik_Hero_Clear");
    }

    public override void failAnimation()
    {
        animator.Play("Gomsik_Hero_Fail");
    }

    public override void provokeAnimation()
    {
        animator.Play("Gomsik_Hero_Provoke");
    }

    public override void appearAnimation()
    {
        animator.Play("Appear");
    }

    /// <summary>
    /// Needs an active object named MainScene carrying a MainScene component.
    /// </summary>
    public void AppearEnd()
    {
        MainScene mainScene = GameObject.Find("MainScene").GetComponent<MainScene>();
        mainScene.CharacterAppearEnd();
        defaultAnimation();
    }
}
