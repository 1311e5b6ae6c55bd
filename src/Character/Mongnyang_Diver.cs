/*
 * Plays this character's Animator states by name for each animation hook, and signals the main
 * scene once appearing ends, then returns to the default state.
 */
using UnityEngine;

public class Mongnyang_Diver : Character
{
    public override void defaultAnimation()
    {
        animator.Play("Mongnyang_Diver_Default");
    }

    public override void clearAnimation()
    {
        animator.Play("Mongnyang_Diver_Clear");
    }

    public override void failAnimation()
    {
        animator.Play("Mongnyang_Diver_Fail");
    }

    public override void provokeAnimation()
    {
        animator.Play("Mongnyang_Diver_Provoke");
    }

    public override void appearAnimation()
    {
        animator.Play("Appear");
    }

    public void AppearEnd()
    {
        // GameObject.Find returns null when no active object has this name, and GetComponent on
        // that null then throws.
        MainScene mgr = GameObject.Find("MainScene").GetComponent<MainScene>();
        mgr.CharacterAppearEnd();
        defaultAnimation();
    }
}
