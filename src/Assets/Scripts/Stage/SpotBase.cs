/*
 * Drives the visuals of one board cell: it swaps sprites for the cell's base shape and for its
 * ice, rock and instrument levels, shows or hides the maker, crayon and warp markers, and plays
 * the jelly and random-box animations. It also keeps one monster reference, created through the
 * Selecter component on monsterSelecter. The isMonster flag guards the monster calls, so attacks,
 * turn checks and HP cuts do nothing or return false on an empty cell. Level arguments index
 * straight into the sprite arrays, so an out-of-range level throws.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpotBase : Context
{
    public Image spot;
    public Sprite[] spotSprite;
    public Image ice;
    public Sprite[] iceLevel;
    public Image rock;
    public Sprite[] rockLevel;
    public Image jelly;
    public Sprite[] jellyLevel;
    public Animator jellyAnim;
    public GameObject jellyMaker;
    public Animator randomBoxAnim;
    public GameObject randomBoxMaker;
    public GameObject bombMaker;
    public Image instrument;
    public Sprite[] drumLevel;
    public Sprite[] fluteLevel;
    public Sprite[] stringLevel;
    public GameObject crayonPoint;
    public GameObject sendPoint;
    public GameObject receivePoint;
    public GameObject monsterSelecter;
    Monster monster;
    bool isMonster = false;

    /// <summary>
    /// rot counts quarter turns clockwise, so rot 1 turns the cell -90 degrees about z. Rotate is
    /// relative, so a second call adds to the existing turn.
    /// </summary>
    public void SetSpopBase(int type, int rot)
    {
        spot.sprite = spotSprite[type];
        spot.transform.Rotate(0, 0, rot * -90);
    }

    public void SetCreateLevel(int lev, GameObject coverBase)
    {
        // Level 2 shows only the random-box maker, level 3 shows only the bomb maker, and any
        // other level hides both.
        switch (lev)
        {
            case 2:
                randomBoxMaker.SetActive(true);
                bombMaker.SetActive(false);
                break;
            case 3:
                randomBoxMaker.SetActive(false);
                bombMaker.SetActive(true);
                break;
            default:
                randomBoxMaker.SetActive(false);
                bombMaker.SetActive(false);
                break;
        }
    }

    public void SetIceLevel(int lev)
    {
        ice.sprite = iceLevel[lev];
    }

    public void SetRockLevel(int lev)
    {
        rock.sprite = rockLevel[lev];
    }

    public void SetJellyLevel(int lev)
    {
        // Only levels 0 and 1 play an animation. Any other value leaves the jelly as it is.
        switch (lev)
        {
            case 0:
                BreakJelly();
                break;
            case 1:
                AppearJelly();
                break;
        }
    }

    public void SetJellyMaker(bool isMaker)
    {
        jellyMaker.SetActive(isMaker);
    }

    public void AppearJelly()
    {
        jellyAnim.Play("JellyAppear");
    }

    public void BreakJelly()
    {
        jellyAnim.Play("Break");
    }

    public void MakeRandomBox()
    {
        // The isMake animator flag stops the make animation from replaying until
        // ResetRandomBoxMaker clears it.
        if (randomBoxAnim.GetBool("isMake"))
        {
            return;
        }
        randomBoxAnim.SetBool("isMake", true);
        randomBoxAnim.Play("RandomBoxMake");
    }

    public void ResetRandomBoxMaker()
    {
        randomBoxAnim.SetBool("isMake", false);
    }

    public void SetInstrument(int lev, int type)
    {
        // Type 1 uses the drum sprites, 2 the flute sprites and 3 the string sprites. Any other
        // type keeps the current sprite.
        switch (type)
        {
            case 1:
                instrument.sprite = drumLevel[lev];
                break;
            case 2:
                instrument.sprite = fluteLevel[lev];
                break;
            case 3:
                instrument.sprite = stringLevel[lev];
                break;
        }
    }

    public void SetCrayonPoint(bool isCrayon)
    {
        crayonPoint.SetActive(isCrayon);
    }

    public void SetWorp(int receive, int send)
    {
        // sendPoint follows the receive value and is shown only for 1 to 99, while receivePoint is
        // shown for any positive send value.
        sendPoint.SetActive(receive > 0 && receive < 100);
        receivePoint.SetActive(send > 0);
    }

    public void SetMonster(int type, int hp, int turn, GameObject effect, int locX, int locY, int idx, SpotManager mgr)
    {
        if (type > 0)
        {
            isMonster = true;
            monsterSelecter.SetActive(true);
            monster = monsterSelecter.GetComponent<Selecter>().SetMonster(type, hp, turn, effect, locX, locY, idx, mgr);
        }
        else
        {
            isMonster = false;
            monsterSelecter.SetActive(false);
        }
    }

    public bool AttackMonster(int damage)
    {
        if (!isMonster)
        {
            return false;
        }
        bool temp = monster.AttackMonster(damage);
        // A true result means the monster was defeated, so the cell drops it and hides the
        // selecter.
        if (temp)
        {
            isMonster = false;
            monsterSelecter.SetActive(false);
        }
        return temp;
    }

    public bool CheckMonsterTurn()
    {
        if (isMonster)
        {
            return monster.CheckSkillTurn();
        }
        return false;
    }

    public void AppearNinja(int hp, int turn, int loc, int locX, int locY, GameObject effect, SpotManager mgr)
    {
        isMonster = true;
        monsterSelecter.SetActive(true);
        // Always creates monster type 1, and the index is derived from loc instead of being passed
        // in as it is in SetMonster.
        monster = monsterSelecter.GetComponent<Selecter>().SetMonster(1, hp, turn, effect, locX, locY, TransferLocToIdx(loc, 8), mgr);
    }

    public void ReduceMonsterHP(int percent)
    {
        if (isMonster)
        {
            monster.ReduceHP(percent);
        }
    }
}
