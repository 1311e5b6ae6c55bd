/*
 * Maps each animation hook to a named Animator state for this character, and notifies the main
 * scene through CharacterAppearEnd before returning to the default pose.
 */
using UnityEngine;

public class Mongnyang_Detective : Character
{
    public override void defaultAnimation()
    {
        animator.Play("Mongnyang_Detective_Default");
    }

    public override void clearAnimation()
    {
        animator.Play("Mongnyang_Detective_Clear");
    }

    public override void failAnimation()
    {
        animator.Play("Mongnyang_Detective_Fail");
    }

    public override void provokeAnimation()
    {
        animator.Play("Mongnyang_Detective_Provoke");
    }

    public override void appearAnimation()
    {
        animator.Play("Appear");
    }

    public void AppearEnd()
    {
        // GameObject.Find searches only active objects by name, so a missing or disabled MainScene
        // object makes this call fail.
        MainScene mgr = GameObject.Find("MainScene").GetComponent<MainScene>();
        mgr.CharacterAppearEnd();
        defaultAnimation();
    }
}
