/*
 * Lebao_Chinese character: each state plays a clip of its own name, and AppearEnd hands control
 * back to MainScene before resuming the default clip.
 */
using UnityEngine;

public class Lebao_Chinese : Character
{
    public override void defaultAnimation()
    {
        animator.Play("Lebao_Chinese_Default");
    }

    public override void clearAnimation()
    {
        animator.Play("Lebao_Chinese_Clear");
    }

    public override void failAnimation()
    {
        animator.Play("Lebao_Chinese_Fail");
    }

    public override void provokeAnimation()
    {
        animator.Play("Lebao_Chinese_Provoke");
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
