/*
 * Houoi_Iron character with a skill that breaks snares. Setting caches SpotManager and its effect
 * layer and must run before Skill. When HasSnare is true, Skill moves the character onto the
 * effect layer and plays the skill animation, otherwise it ends at once; EndSkillAnimation covers
 * the board and picks a count of 1–3, and a coroutine breaks that many snares between two
 * half-second waits, then uncovers the board and calls CheckBeforeControl.
 */
using UnityEngine;
using System.Collections;

public class Houoi_Iron : Character
{
    public GameObject skill;

    public AudioClip[] skillSound;

    private SpotManager spotMgr;
    private GameObject effectBase;

    public override void Setting(GameScene mgr)
    {
        gameMgr = mgr;
        spotMgr = gameMgr.spotMgr;
        effectBase = gameMgr.spotMgr.effect;
    }

    public override void Skill()
    {
        if (spotMgr.HasSnare())
	    {
            // Re-parents to the effect layer, centres and resizes to 325×364 before the skill
            // object is shown.
            transform.SetParent(effectBase.transform);
            transform.localPosition = Vector3.zero;
            ((RectTransform)transform).sizeDelta = new Vector2(325, 364);
            skill.SetActive(true);
            animator.Play("Houoi_Iron_Skill");
        }
        else
        {
            EndSkill();
        }
    }

    /// <summary>
    /// Plays skillSound[idx]; idx must lie within the inspector array.
    /// </summary>
    public void SkillSound(int idx)
    {
        Singleton<SoundManager>.Instance.PlayPlayerSound(skillSound[idx]);
    }

    public void EndSkillAnimation()
    {
        skill.SetActive(false);
        gameMgr.ResetCharacter(gameObject);
        // Random.Range(0, 10) gives 0–9: 0–1 break one snare (20%), 2–6 two (50%), 7–9 three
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
        gameMgr.spotMgr.Cover(true);
        StartCoroutine(End(rand));
    }

    IEnumerator End(int cnt)
    {
        yield return StartCoroutine("Waitamoment", 0.5f);
        spotMgr.BreakSnareRandomCount(cnt);
        yield return StartCoroutine("Waitamoment", 0.5f);
        EndSkill();
    }

    /// <summary>
    /// Lifts the cover set in EndSkillAnimation and hands control back to the game.
    /// </summary>
    void EndSkill()
    {
        gameMgr.spotMgr.Cover(false);
        gameMgr.CheckBeforeControl();
    }

    public override void defaultAnimation()
    {
        animator.Play("Houoi_Iron_Default");
    }

    public override void clearAnimation()
    {
        animator.Play("Houoi_Iron_Clear");
    }

    public override void failAnimation()
    {
        animator.Play("Houoi_Iron_Fail");
    }

    public override void provokeAnimation()
    {
        animator.Play("Houoi_Iron_Provoke");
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
