/*
 * Shows a single spin's reward: the slot idx from the RoulettePopup's table, the amount passed in,
 * and a Continue button only when isContinue is true. Continue closes this popup and starts
 * another single spin.
 */
using UnityEngine;
using UnityEngine.UI;
using TORLATIA.Net.JsonBase;

public class RouletteRewardPopup : DefaultPopup
{
    public Image rewardImg;
    public Text rewardName;
    public Text rewardCnt;
    public GameObject BtnContinue;

    PopupListener listener;
    RoulettePopup prePopup;

    public void SetRouletteReward(int idx, int amount, bool isContinue, RoulettePopup prePop, PopupListener l)
    {
        listener = l;
        prePopup = prePop;

        rewardImg.sprite = prePopup.GetRewardSprite(idx);
        rewardName.text = prePopup.GetReward(idx).GetString("name");
        rewardCnt.text = amount + string.Empty;
        BtnContinue.SetActive(isContinue);
    }

    public override void Raise()
    {
        soundMgr.PlayEffectSound("UI_RouletteWin01");
        listener.Notify(-1, null);
    }

    public void OnBtnContinue()
    {
        CloseRouletteRewardPopup();
        prePopup.OnBtnRoulette();
    }

    public void CloseRouletteRewardPopup()
    {
        soundMgr.PlayEffectSound("UI_Click01");
        listener.Notify(Constants.POPUP_CLOSE, null);
    }
}
