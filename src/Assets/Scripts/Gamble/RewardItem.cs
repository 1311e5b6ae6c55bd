/*
 * Drives one slot of a ten-draw reward display. SetItem fills the icon and count, builds this
 * slot's star-dust pool and stores the owning popup. StartDetail shows the slot. A click or a
 * forced open plays the open animation and reports to the popup. After StartStarAnimation is
 * called, Update spawns one star-dust effect every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using TORLATIA.Lang;
using TORLATIA.Net.JsonBase;

public class RewardItem : Context
{
    public GameObject item;
    public Image itemImg;
    public Text itemCnt;
    public GameObject backLight;
    public GameObject effectBase;

    public Animator Detail;
    public Animator Star;

    XObjectPool starDustPool;

    int itemCode;
    int starCnt;
    bool isStarDust;
    RouletteReward10Popup daddy;
    int curIdx;
    bool isOpen;

    public void SetItem(int idx, string name, int code, int amount, Sprite img, RouletteReward10Popup pop)
    {
        curIdx = idx;
        itemCode = code;
        // Each slot builds its own pool of 60 effects, and the pool's name includes the slot index
        // so the pools of different slots stay apart.
        starDustPool = new XObjectPool(LoadPrefabs("Stardust"), 60, "starDust_" + idx);
        itemImg.sprite = img;
        itemCnt.text = amount + string.Empty;
        daddy = pop;

        isOpen = false;
    }

    public void SetCover()
    { 
    }

    public void StartDetail()
    {
        gameObject.SetActive(true);
    }

    public void OpenCharacter()
    {
        Detail.Play("Gamble10Open");
        item.SetActive(true);
        isOpen = true;
    }

    public void StartStarAnimation()
    {
        isStarDust = true;
    }

    void Update()
    {
        // Once enabled, spawning continues every frame. Each effect is taken from the pool, given
        // the pool through SetPool, placed at a random spot, tilted 0 to 45 degrees and scaled
        // uniformly between 0.5 and 1.2.
        if (isStarDust)
        {
            GameObject obj = starDustPool.ActivateObj();

            obj.GetComponent<Effect>().SetPool(starDustPool, true);
            obj.transform.SetParent(effectBase.transform);
            obj.transform.localPosition = new Vector3(Random.Range(-250, 250), Random.Range(-250, POINT_TYPE_3BY3), 0);
            obj.transform.Rotate(0, 0, Random.Range(0f, 45f));
            float size = Random.Range(0.5f, 1.2f);
            obj.transform.localScale = new Vector3(size, size, size);
        }
    }

    public void OpenDetail()
    {
        Singleton<SoundManager>.Instance.PlayEffectSound("UI_Click01");
        // OpenCharacter sets isOpen, so this guard keeps a slot that is both clicked and
        // force-opened from calling OpenOne twice.
        if (isOpen)
        {
            return;
        }

        OpenCharacter();
        daddy.OpenOne();
    }

    public void OpenForce()
    {
        if (isOpen)
        {
            return;
        }

        OpenCharacter();
        daddy.OpenOne();
    }
}
