/*
 * Shows one special-event notice chosen by type, and for the two attendance types claims a reward.
 * Raise notifies the listener and sends the reward request. NetComp and OnNetError only set flags,
 * which Update handles in the frame loop: a granted reward is recorded locally as SOLAR or LUNAR,
 * mail is flagged, and the listener refreshes tags. Closing hands the listener a type-specific
 * code that leads on to the next event check.
 */
using UnityEngine;
using UnityEngine.UI;
using TORLATIA.Net.JsonBase;

public class SpecialEventPopup : DefaultPopup, NetListener
{
	private PopupListener listener;

	public Image contentImg;
	public Image titleImg;

	public Sprite[] contentSprite;
	public Sprite[] titleSprite;

	private int curType;
	/// <summary>
	/// True only for types 0 and 1, the only types that request a reward in Raise.
	/// </summary>
	private bool hasAttendReward;
	private string rewardCode;
	private bool compReward = false;
	private bool isNetErr = false;

	/// <summary>
	/// Types 0 and 1 share content sprite 0 and take their title from name. Types 2 and 3 use fixed
	/// title names. Any other type sets nothing.
	/// </summary>
	public void SetSpecialEvent (int type, string name, string reward, PopupListener l)
	{
		listener = l;
		curType = type;
		switch (curType) {
		case 0:		// 출석이벤트 SOLAR
		case 1:		// 출석이벤트 LUNAR
			hasAttendReward = true;
			rewardCode = reward;
			contentImg.sprite = contentSprite [0];
			SetTitleImg (name);
			break;
		case 2:		// 도전이벤트
			hasAttendReward = false;
			contentImg.sprite = contentSprite [1];
			SetTitleImg ("Challenge");
			break;
		case 3:		// 네모배송 이벤트
			hasAttendReward = false;
			contentImg.sprite = contentSprite [2];
			SetTitleImg ("PlusOne");
			break;
		}
	}

	/// <summary>
	/// Maps a title name to titleSprite 0 to 10; an unknown name leaves the current sprite
	/// unchanged.
	/// </summary>
	private void SetTitleImg (string type)
	{
		switch (type) {
		case "NewYear":
			titleImg.sprite = titleSprite [0];
			break;
		case "Spring":
			titleImg.sprite = titleSprite [1];
			break;
		case "Qingming":
			titleImg.sprite = titleSprite [2];
			break;
		case "Labor":
			titleImg.sprite = titleSprite [3];
			break;
		case "TheDragonBoat":
			titleImg.sprite = titleSprite [4];
			break;
		case "DoubleSeven":
			titleImg.sprite = titleSprite [5];
			break;
		case "MidAutumn":
			titleImg.sprite = titleSprite [6];
			break;
		case "National":
			titleImg.sprite = titleSprite [7];
			break;
		case "Christmas":
			titleImg.sprite = titleSprite [8];
			break;
		case "Challenge":
			titleImg.sprite = titleSprite [9];
			break;
		case "PlusOne":
			titleImg.sprite = titleSprite [10];
			break;
		}
	}

    /// <summary>
    /// The listener is notified first, then the reward is requested with this popup as the
    /// NetListener.
    /// </summary>
    public override void Raise()
    {
        listener.Notify(-1, null, null);
        if (hasAttendReward)
        {
            netMgr.Req_SpecialEventReward(rewardCode, this);
        }
    }

	public void NetComp (int type, Json j)
	{
		switch (type) {
		case PROTOCOL.REQ_SPECIALEVENT_GIVE:
			compReward = true;
			break;
		}
	}

	public void OnNetError (int type)
	{
		switch (type) {
		case PROTOCOL.REQ_SPECIALEVENT_GIVE:
			isNetErr = true;
			break;
		}
	}

	/// <summary>
	/// Each flag is cleared before its work, so each reply is handled once. Type 2 and 3 popups
	/// send no request, so they only reach this code through the error flag.
	/// </summary>
	void Update ()
	{
		if (compReward) {
			compReward = false;
			switch (curType) {
			case 0:		// 출석이벤트 SOLAR
				LocalDataManager.SetFixedTodayEventReward ("SOLAR");
				break;
			case 1:		// 출석이벤트 LUNAR
				LocalDataManager.SetFixedTodayEventReward ("LUNAR");
				break;
			}
			Singleton<UserPreference>.Instance.SetNewMail (true);
			listener.Notify (Constants.POPUP_CALL_REFRESH_TAG, null, null);
		}

		if (isNetErr) {
			isNetErr = false;
			listener.Notify (Constants.POPUP_ERROR, null, null);
		}
	}

	/// <summary>
	/// Type 0 leads to the LUNAR check, type 1 to other events, type 2 to the PlusOne check, and
	/// type 3 just closes.
	/// </summary>
	public void CloseSpecialEvent ()
	{
		switch (curType) {
		case 0:		// 출석이벤트 SOLAR
			listener.Notify (Constants.POPUP_CLOSE_CHECK_LUNAR_EVENT, null, null);
			break;
		case 1:		// 출석이벤트 LUNAR
			listener.Notify (Constants.POPUP_CLOSE_CHECK_ETC_EVENT, null, null);
			break;
		case 2:		// 도전이벤트
			listener.Notify (Constants.POPUP_CLOSE_CHECK_PLUS_EVENT, null, null);
			break;
		case 3:		// 네모배송 이벤트
			listener.Notify (Constants.POPUP_CLOSE, null, null);
			break;
		}
	}

}
