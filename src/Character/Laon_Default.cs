/*
 * Laon_Default character: default plays a nod clip, Angry sometimes swaps in an angry clip and
 * Tired returns to the nod; AppearEnd returns control to MainScene.
 */
using UnityEngine;
using UnityEngine.UI;

public class Laon_Default : Character
{
    public override void defaultAnimation()
    {
        animator.Play("Laon_Default_Default_Nod");
    }

    public void Angry()
    {
        // Random.Range(0, 4) gives 0–3, so the angry clip plays one time in four.
        if (Random.Range(0, 4) == 0)
        {
            animator.Play("Laon_Default_Default_Angry");
        }
    }

    public void Tired()
    {
        animator.Play("Laon_Default_Default_Nod");
    }

    public override void clearAnimation()
    {
        animator.Play("Laon_Default_Clear");
    }

    public override void failAnimation()
    {
        animator.Play("Laon_Default_Fail");
    }

    public override void provokeAnimation()
    {
        animator.Play("Laon_Default_Provoke");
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
