/*
 * Lebao_Kungfu character whose skill makes an item: Setting caches SpotManager and its effect
 * layer, and Skill moves the character onto that layer with no board check, resizes it and plays
 * the skill animation. EndSkillAnimation hides the skill object, resets the character, covers the
 * board and starts End, which waits 0.5 s, calls MakeUniqueItem, waits 0.9 s, then stops the item
 * effect and returns control through CheckBeforeControl.
 */
using UnityEngine;
using System.Collections;

public class Lebao_Kungfu : Character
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
        animator.Play("Lebao_Kungfu_Skill");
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
        // Started by name, so the End coroutine can also be stopped by name.
        StartCoroutine("End");
    }

    IEnumerator End()
    {
        // Writes "End" to the console as the coroutine begins.
        print("End");
        yield return StartCoroutine("Waitamoment", 0.5f);
        spotMgr.MakeUniqueItem();
        yield return StartCoroutine("Waitamoment", 0.9f);
        EndSkill();
    }

    /// <summary>
    /// Stops the effect started by MakeUniqueItem before handing control back to the game.
    /// </summary>
    void EndSkill()
    {
        spotMgr.StopPreItemEffect();
        gameMgr.CheckBeforeControl();
    }

    public override void defaultAnimation()
    {
        animator.Play("Lebao_Kungfu_Default");
    }

    public override void clearAnimation()
    {
        animator.Play("Lebao_Kungfu_Clear");
    }

    public override void failAnimation()
    {
        animator.Play("Lebao_Kungfu_Fail");
    }

    public override void provokeAnimation()
    {
        animator.Play("Lebao_Kungfu_Provoke");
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
