/*
 * Gomsik_Cowboy character: each state plays a clip of its own name, and AppearEnd hands control
 * back to MainScene before resuming the default clip.
 */
using UnityEngine;

public class Gomsik_Cowboy : Character
{
    public override void defaultAnimation()
    {
        animator.Play("Gomsik_Cowboy_Default");
    }

    public override void clearAnimation()
    {
        animator.Play("Gomsik_Cowboy_Clear");
    }

    public override void failAnimation()
    {
        animator.Play("Gomsik_Cowboy_Fail");
    }

    public override void provokeAnimation()
    {
        animator.Play("Gomsik_Cowboy_Provoke");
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
