/*
 * Houoi_Sauna character: each state plays a clip of its own name, and AppearEnd hands control back
 * to MainScene before resuming the default clip.
 */
using UnityEngine;

public class Houoi_Sauna : Character {

    public override void defaultAnimation()
    {
        animator.Play("Houoi_Sauna_Default");
    }

    public override void clearAnimation()
    {
        animator.Play("Houoi_Sauna_Clear");
    }

    public override void failAnimation()
    {
        animator.Play("Houoi_Sauna_Fail");
    }

    public override void provokeAnimation()
    {
        animator.Play("Houoi_Sauna_Provoke");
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
