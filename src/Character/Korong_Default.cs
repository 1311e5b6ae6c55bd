/*
 * Korong_Default character whose default state runs an endless coroutine toggling the IsWink
 * animator bool; setDefaultType plays the wink or calyx clip directly.
 */
using UnityEngine;
using System.Collections;

public class Korong_Default : Character
{
    public override void defaultAnimation()
    {
        StartCoroutine("CheckWink");
    }

    /// <summary>
    /// Every 0.5 s, through the Waitamoment coroutine, the bool flips with a one-in-four chance
    /// (Random.Range(0, 4) gives 0–3). The loop has no exit, and each defaultAnimation call starts
    /// another instance of it.
    /// </summary>
    IEnumerator CheckWink()
    {
        animator.Play("Korong_Default_Default_Wink");
        while (true)
        {
            yield return StartCoroutine("Waitamoment", 0.5f);
            if (Random.Range(0, 4) == 0)
            {
                animator.SetBool("IsWink", !animator.GetBool("IsWink"));
            }
        }
    }

    /// <summary>
    /// True plays the wink clip, false the calyx clip.
    /// </summary>
    public void setDefaultType(bool isWink)
    {
        if(isWink)
        {
            animator.Play("Korong_Default_Default_Wink");
        }
        else
        {
            animator.Play("Korong_Default_Default_Calyx");
        }
    }

    public override void clearAnimation()
    {
        animator.Play("Korong_Default_Clear");
    }

    public override void failAnimation()
    {
        animator.Play("Korong_Default_Fail");
    }

    public override void provokeAnimation()
    {
        animator.Play("Korong_Default_Provoke");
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
