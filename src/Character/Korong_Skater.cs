/*
 * Korong_Skater character whose skill runs with no board check: Skill moves it onto SpotManager's
 * effect layer, resized to 325×364, and plays the skill animation. EndSkillAnimation hides the
 * skill object, resets the character and covers the board; a coroutine then waits 0.5 s, calls
 * RandomWidthEffect, waits 1 s and calls StopPreItemEffect. Setting must run before Skill.
 */
using UnityEngine;
using System.Collections;

public class Korong_Skater : Character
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
        transform.SetParent(effectBase.transform);
        transform.localPosition = Vector3.zero;
        ((RectTransform)transform).sizeDelta = new Vector2(325, 364);
        skill.SetActive(true);
        animator.Play("Korong_Skater_Skill");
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
        gameMgr.spotMgr.Cover(true);
        StartCoroutine("End");
    }

    IEnumerator End()
    {
        yield return StartCoroutine("Waitamoment", 0.5f);
        spotMgr.RandomWidthEffect();
        yield return StartCoroutine("Waitamoment", 1.0f);
        EndSkill();
    }

    /// <summary>
    /// Ends the sequence with StopPreItemEffect; this class itself makes no Cover(false) or
    /// CheckBeforeControl call.
    /// </summary>
    void EndSkill()
    {
        gameMgr.spotMgr.StopPreItemEffect();
    }

    public override void defaultAnimation()
    {
        animator.Play("Korong_Skater_Default");
    }

    public override void clearAnimation()
    {
        animator.Play("Korong_Skater_Clear");
    }

    public override void failAnimation()
    {
        animator.Play("Korong_Skater_Fail");
    }

    public override void provokeAnimation()
    {
        animator.Play("Korong_Skater_Provoke");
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
