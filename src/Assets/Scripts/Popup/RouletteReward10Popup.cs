/*
 * Shows the ten-spin rewards. Initialize fills each RewardItem from the RoulettePopup's winning
 * indices. Raise starts them one after another, with a Waitamoment coroutine of 0.1 between items.
 * The button animation changes once every item has been opened, either one at a time through
 * OpenOne or all together through OpenAll.
 */
using UnityEngine;
using System.Collections;
using TORLATIA.Net.JsonBase;

public class RouletteReward10Popup : DefaultPopup
{
    public RewardItem[] rewardItems;
    public Animator btn;

    PopupListener listener;
    RoulettePopup prePopup;

    int openCnt;

    public void Initialize(RoulettePopup prePop, PopupListener l)
    {
        listener = l;
        prePopup = prePop;

        // Item i reads winIndex[i], so at most eleven items (the length of winIndex) can be
        // filled.
        int[] winIndex = prePopup.GetWinIndex();
        for (int i = 0; i < rewardItems.Length; i++)
        {
            JsonObject reward = prePopup.GetReward(winIndex[i]);
            rewardItems[i].SetItem(i, reward.GetString("name"), winIndex[i], reward.GetInt("amount"), prePopup.GetRewardSprite(winIndex[i]), this);
        }

        openCnt = 0;
    }

    public override void Raise()
    {
        soundMgr.PlayEffectSound("UI_RouletteWin01");
        listener.Notify(-1, null);
        StartCoroutine("StartRewardItem");
    }

    IEnumerator StartRewardItem()
    {
        for (int i = 0; i < rewardItems.Length; i++)
        {
            yield return StartCoroutine("Waitamoment", 0.1f);

            rewardItems[i].StartDetail();
        }

        btn.Play("Gamble10BtnAll");
    }

    public void OpenOne()
    {
        openCnt++;

        // Because the test is equality, the button animation plays once, when the last item opens.
        // openCnt is reset only in Initialize.
        if (openCnt == rewardItems.Length)
        {
            btn.Play("Gamble10Btn");
        }
    }

    public void OpenAll()
    {
        StartCoroutine("StartOpenDetail");
    }

    IEnumerator StartOpenDetail()
    {
        for (int i = 0; i < rewardItems.Length; i++)
        {
            yield return StartCoroutine("Waitamoment", 0.1f);

            rewardItems[i].OpenForce();
        }
    }

    /// <summary>
    /// This popup closes first. Then OnBtnRoulette10 sends a new request, because isClicked was
    /// cleared when this popup was opened.
    /// </summary>
    public void OnBtnRetry()
    {
        CloseRouletteReward10Popup();
        prePopup.OnBtnRoulette10();
    }

    public void CloseRouletteReward10Popup()
    {
        soundMgr.PlayEffectSound("UI_Click01");
        listener.Notify(Constants.POPUP_CLOSE, null);
    }
}
