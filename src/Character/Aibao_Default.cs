/*
 * Aibao_Default character: each Character state plays its own animator clip, and the appear state
 * first resizes the RectTransform to 149×166.
 */
using UnityEngine;

public class Aibao_Default : Character
{
    public override void defaultAnimation()
    {
        animator.Play("Aibao_Default_Default");
    }

    public override void clearAnimation()
    {
        animator.Play("Aibao_Default_Clear");
    }

    public override void failAnimation()
    {
        animator.Play("Aibao_Default_Fail");
    }

    public override void provokeAnimation()
    {
        animator.Play("Aibao_Default_Provoke");
    }

    public override void appearAnimation()
    {
        GetComponent<RectTransform>().sizeDelta = new Vector2(149, 166);
        animator.Play("Appear");
    }

    /// <summary>
    /// Tells the MainScene component that the appear sequence is over, then returns to the default
    /// clip; GameObject.Find returns null when no active object is named MainScene.
    /// </summary>
    public void AppearEnd()
    {
        MainScene mainScene = GameObject.Find("MainScene").GetComponent<MainScene>();
        mainScene.CharacterAppearEnd();
        defaultAnimation();
    }

}
