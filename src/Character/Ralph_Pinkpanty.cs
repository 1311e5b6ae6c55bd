/*
 * Plays this character's Animator states, with three default variants, and reports the end of the
 * appear step to the main scene.
 */
using UnityEngine;

public class Ralph_Pinkpanty : Character
{
    public override void defaultAnimation()
    {
        // This always starts from the standing pose; DefaultCheck is the path that varies it.
        animator.Play("Ralph_Pinkpanty_Default_Stand");
    }

    public void DefaultCheck()
    {
        // Random.Range(0, 3) yields 0, 1 or 2, each about a third of the time, so every case below
        // can be reached and one variant always plays.
        int rand = Random.Range(0, 3);
        switch(rand)
        {
            case 0:
                animator.Play("Ralph_Pinkpanty_Default_Stand");
                break;

            case 1:
                animator.Play("Ralph_Pinkpanty_Default_Pull");
                break;

            case 2:
                animator.Play("Ralph_Pinkpanty_Default_Wink");
                break;
        }
    }

    public override void clearAnimation()
    {
        animator.Play("Ralph_Pinkpanty_Clear");
    }

    public override void failAnimation()
    {
        animator.Play("Ralph_Pinkpanty_Fail");
    }

    public override void provokeAnimation()
    {
        animator.Play("Ralph_Pinkpanty_Provoke");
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
