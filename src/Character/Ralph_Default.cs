/*
 * Plays Ralph's named Animator states, picks among left, right and center clear poses through
 * ClearCheck, and tells the main scene when appearing ends.
 */
using UnityEngine;

public class Ralph_Default : Character
{
    public override void defaultAnimation()
    {
        animator.Play("Ralph_Default_Default");
    }

    public override void clearAnimation()
    {
        animator.Play("Ralph_Default_Clear_Center");
    }

    public void ClearCheck(int type)
    {
        // Type 0 draws 0 to 4: 0 plays the left pose, 1 plays the right pose, and 2 to 4 play
        // nothing, so the current state keeps running. Type 1 always plays center, and any other
        // type does nothing.
        switch(type)
        {
            case 0:
                int rand = Random.Range(0, 5);
                if (rand == 0)
                    animator.Play("Ralph_Default_Clear_Left");
                else if (rand == 1)
                    animator.Play("Ralph_Default_Clear_Right");
                break;

            case 1:
                animator.Play("Ralph_Default_Clear_Center");
                break;
        }
    }

    public override void failAnimation()
    {
        animator.Play("Ralph_Default_Fail");
    }

    public override void provokeAnimation()
    {
        animator.Play("Ralph_Default_Provoke");
    }

    public override void appearAnimation()
    {
        animator.Play("Appear");
    }

    public void AppearEnd()
    {
        MainScene mgr = GameObject.Find("MainScene").GetComponent<MainScene>();
        mgr.CharacterAppearEnd();
        defaultAnimation();
    }
}
