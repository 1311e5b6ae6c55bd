/*
 * Plays this character's named Animator states for the default, clear, fail, provoke and appear
 * steps, and tells the main scene when appearing has finished.
 */
using UnityEngine;

public class Lebao_Magician : Character
{
    public override void defaultAnimation()
    {
        animator.Play("Lebao_Magician_Default");
    }

    public override void clearAnimation()
    {
        animator.Play("Lebao_Magician_Clear");
    }

    public override void failAnimation()
    {
        animator.Play("Lebao_Magician_Fail");
    }

    public override void provokeAnimation()
    {
        animator.Play("Lebao_Magician_Provoke");
    }

    public override void appearAnimation()
    {
        animator.Play("Appear");
    }

    public void AppearEnd()
    {
        // GameObject.Find matches only active objects by name; if none is named MainScene, the
        // GetComponent call throws.
        MainScene mgr = GameObject.Find("MainScene").GetComponent<MainScene>();
        mgr.CharacterAppearEnd();
        defaultAnimation();
    }
}
