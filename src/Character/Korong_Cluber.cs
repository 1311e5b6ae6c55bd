/*
 * Korong_Cluber character: each state plays a clip of its own name, and AppearEnd hands control
 * back to MainScene before resuming the default clip.
 */
using UnityEngine;

public class Korong_Cluber : Character
{
    public override void defaultAnimation()
    {
        animator.Play("Korong_Cluber_Default");
    }

    public override void clearAnimation()
    {
        animator.Play("Korong_Cluber_Clear");
    }

    public override void failAnimation()
    {
        animator.Play("Korong_Cluber_Fail");
    }

    public override void provokeAnimation()
    {
        animator.Play("Korong_Cluber_Provoke");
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
