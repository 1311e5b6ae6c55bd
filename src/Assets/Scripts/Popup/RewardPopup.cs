/*
 * Shows the stage reward. The reward string is split on underscores into a type and a count, the
 * type chooses one of four sprites, and the count is shown as text. For example, "A_COIN_100"
 * becomes "COIN_100", giving type "COIN" and count 100. An unmatched type leaves the sprite
 * unchanged. int.Parse throws if the part after the second underscore is not a number. The button
 * and Close send POPUP_CLOSE to the listener.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardPopup : DefaultPopup {

    PopupListener listener;
    public Button btn;
    public Image rewardItem;
    public Text ift;
    public Sprite[] items;

    public void SetReward(PopupListener l)
    {
        listener = l;

        string rewardStr = Singleton<GameSetting>.Instance.GetCurStageReward();
        rewardStr = rewardStr.Substring(rewardStr.IndexOf("_") + 1);
        string rewardType = rewardStr.Substring(0, rewardStr.IndexOf("_"));
        int count = int.Parse(rewardStr.Substring(rewardStr.IndexOf("_") + 1));

        switch (rewardType)
        {
            case "EMERALD":
                rewardItem.sprite = items[0];
                break;
            case "COIN":
                rewardItem.sprite = items[1];
                break;
            case "ROLLKEY":
                rewardItem.sprite = items[2];
                break;
            case "CHRACTERLV4":
                rewardItem.sprite = items[3];
                break;
        }


        ift.text = count + string.Empty;

        btn.onClick.AddListener(delegate()
        {
            Close();
        });


    }

    public override void Raise()
    {
        listener.Notify(-1, null, null);
    }

    public void Close()
    {
        soundMgr.PlayEffectSound("UI_Click01");
        listener.Notify(Constants.POPUP_CLOSE, null, null);
    }
}
