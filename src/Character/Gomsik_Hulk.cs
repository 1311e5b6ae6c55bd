/*
 * Gomsik_Hulk character with an active skill that breaks squares. Setting caches the square
 * manager and effect layer from GameScene and must run before Skill. Skill plays the skill
 * animation on the effect layer, or ends at once when HasObstacle is false; EndSkillAnimation
 * covers the board and picks a count of 1–3, and a coroutine breaks that many squares between two
 * half-second waits before uncovering the board and calling CheckBeforeControl.
 */
using System.Collections;
using UnityEngine;

public class Gomsik_Hulk : Character
{
    public GameObject skill;
    public GameObject effect;
    public AudioClip[] skillSound;

    private SquareManager squareMgr;
    private GameObject effectBase;

    public override void Setting(GameScene mgr)
    {
        gameMgr = mgr;
        squareMgr = gameMgr.spotMgr.squareMgr;
        effectBase = gameMgr.spotMgr.effect;
    }

    /// <summary>
    /// With no obstacle the animation is skipped but EndSkill still runs, so control returns
    /// through CheckBeforeControl.
    /// </summary>
    public override void Skill()
    {
        if(squareMgr.HasObstacle())
        {
            transform.SetParent(effectBase.transform);
            transform.localPosition = Vector3.zero;
            ((RectTransform)transform).sizeDelta = new Vector2(325, 364);
            skill.SetActive(true);
            animator.Play("Gomsik_Hulk_Skill");
        }
        else
        {
            EndSkill();
        }
    }

    /// <summary>
    /// Plays skillSound[idx]; idx must lie within the array set in the inspector.
    /// </summary>
    public void SkillSound(int idx)
    {
        Singleton<SoundManager>.Instance.PlayPlayerSound(skillSound[idx]);
    }

    public void EndSkillAnimation()
    {
        skill.SetActive(false);
        gameMgr.ResetCharacter(gameObject);
        // Random.Range(0, 10) gives 0–9: 0–1 break one square (20%), 2–6 two (50%), 7–9 three
        // (30%).
        int rand = 0;
        switch (Random.Range(0, 10))
        {
            case 2:
            case 3:
            case 4:
            case 5:
            case 6:
                rand = 2;
                break;
            case 7:
            case 8:
            case 9:
                rand = 3;
                break;
            default:
                rand = 1;
                break;
        }
        // The cover set here is lifted only in EndSkill, after the break and both waits.
        gameMgr.spotMgr.Cover(true);
        StartCoroutine(End(rand, effect, effectBase));
    }

    IEnumerator End(int cnt, GameObject effect, GameObject effectBase)
    {
        // Starts the Waitamoment coroutine by name with 0.5 and waits for it to finish.
        yield return StartCoroutine("Waitamoment", 0.5f);
        squareMgr.BreakSquareRandomCount(cnt, effect, effectBase);
        yield return StartCoroutine("Waitamoment", 0.5f);
        EndSkill();
    }

    void EndSkill()
    {
        gameMgr.spotMgr.Cover(false);
        gameMgr.CheckBeforeControl();
    }

    public override void defaultAnimation()
    {
        animator.Play("Gomsik_Hulk_Default");
    }

    public override void clearAnimation()
    {
        animator.Play("Gomsik_Hulk_Clear");
    }

    public override void failAnimation()
    {
        animator.Play("Gomsik_Hulk_Fail");
    }

    public override void provokeAnimation()
    {
        animator.Play("Gomsik_Hulk_Provoke_Fly");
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
