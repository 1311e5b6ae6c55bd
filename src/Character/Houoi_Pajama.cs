/*
 * Houoi_Pajama character: default plays a yawn clip that ChewCheck restarts at random; the other
 * states play fixed clips and AppearEnd returns control to MainScene.
 */
using UnityEngine;

public class Houoi_Pajama : Character
{
    public override void defaultAnimation()
    {
        animator.Play("Houoi_Pajama_Default_Yawn");
    }

    public void ChewCheck()
    {
        // One-in-five chance (Random.Range(0, 5) gives 0–4) to restart the yawn clip; otherwise
        // the current clip continues.
        if (Random.Range(0, 5) == 0)
        {
            animator.Play("Houoi_Pajama_Default_Yawn");
        }
    }

    public override void clearAnimation()
    {
        animator.Play("Houoi_Pajama_Clear");
    }

    public override void failAnimation()
    {
        animator.Play("Houoi_Pajama_Fail");
    }

    public override void provokeAnimation()
    {
        animator.Play("Houoi_Pajama_Provoke");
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
