/*
 * Bomb-themed character whose skill runs only when the spot manager reports a bomb. It moves the
 * character onto the effect layer, plays a skill animation, then raises the turn count of all
 * bombs by a random 1 to 3. Setting must run first, because Skill and the later steps read the
 * spot manager and effect layer it caches. Control returns through CheckBeforeControl, either at
 * once when there is no bomb or after the two half-second waits in End.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Mongnyang_BombMaster : Character
{
    public GameObject skill;
    public GameObject effect;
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
        // With no bomb the animation is skipped and control goes straight back to the game.
        if (spotMgr.HasBomb())
        {
            // The character is reparented under the effect layer with a zeroed local position and
            // a fixed 325 by 364 size; EndSkillAnimation hands it back through ResetCharacter.
            this.gameObject.transform.SetParent(effectBase.transform);
            this.gameObject.transform.localPosition = Vector3.zero;
            this.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(325f, 364f);
            skill.SetActive(true);
            animator.Play("Mongnyang_BombMaster_Skill");
        }
        else
        {
            EndSkill();
        }
    }

    public void SkillSound(int idx)
    {
        Singleton<SoundManager>.Instance.PlayPlayerSound(skillSound[idx]);
    }

    public void EndSkillAnimation()
    {
        skill.SetActive(false);
        gameMgr.ResetCharacter(this.gameObject);
        // Random.Range with ints excludes 10, so rand is 0 to 9: 0 and 1 give 1 (20%), 2 to 6 give
        // 2 (50%), and 7 to 9 give 3 (30%).
        int cnt = 0;
        int rand = UnityEngine.Random.Range(0, 10);
        switch(rand)
        {
            case 2:
            case 3:
            case 4:
            case 5:
            case 6:
                cnt = 2;
                break;
            case 7:
            case 8:
            case 9:
                cnt = 3;
                break;
            default:
                cnt = 1;
                break;
        }
        // The spots stay covered through both waits in End until EndSkill lifts the cover.
        gameMgr.spotMgr.Cover(true);
        StartCoroutine("End", cnt);
    }

    private IEnumerator End(int cnt)
    {
        yield return StartCoroutine("Waitamoment", 0.5f);
        spotMgr.IncreaseAllBombTurn(cnt, effect);
        yield return StartCoroutine("Waitamoment", 0.5f);

        EndSkill();
    }

    private void EndSkill()
    {
        gameMgr.spotMgr.Cover(false);
        gameMgr.CheckBeforeControl();
    }

    public override void defaultAnimation()
    {
        animator.Play("Mongnyang_BombMaster_Default");
    }

    public override void clearAnimation()
    {
        animator.Play("Mongnyang_BombMaster_Clear");
    }

    public override void failAnimation()
    {
        animator.Play("Mongnyang_BombMaster_Fail");
    }

    public override void provokeAnimation()
    {
        animator.Play("Mongnyang_BombMaster_Provoke");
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
