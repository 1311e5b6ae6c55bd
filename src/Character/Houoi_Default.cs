/*
 * Houoi_Default character whose idle is a doze clip driven by the IsDoze animator bool, and whose
 * provoke can repeat its appear clip or fly. AwakeDoze clears the bool with a one-in-three chance
 * and Doze sets it; AppearEnd returns control to MainScene.
 */
using UnityEngine;

public class Houoi_Default : Character
{
    public override void defaultAnimation()
    {
        animator.Play("Houoi_Default_Default_Doze");
    }

    public void AwakeDoze()
    {
        // Random.Range(0, 3) gives 0–2, so only a 0 (one in three) wakes the character.
        if (Random.Range(0, 3) == 0)
        {
            animator.SetBool("IsDoze", false);
        }
    }

    public void Doze()
    {
        animator.SetBool("IsDoze", true);
    }

    public override void clearAnimation()
    {
        animator.Play("Houoi_Default_Clear");
    }

    public override void failAnimation()
    {
        animator.Play("Houoi_Default_Fail");
    }

    public override void provokeAnimation()
    {
        animator.Play("Houoi_Default_Provoke_Appear");
    }

    public void Fly(int type)
    {
        // Type 0 replays the provoke appear clip with a one-in-six chance (Random.Range(0, 6)
        // gives 0–5); any other type plays the fly clip.
        if(type == 0)
        {
            if (Random.Range(0, 6) == 0)
            {
                animator.Play("Houoi_Default_Provoke_Appear");
            }
        }
        else
        {
            animator.Play("Houoi_Default_Provoke_Fly");
        }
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
