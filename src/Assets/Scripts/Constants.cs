// PopupListener.Notify type (the popups send the same numbers)
public class Constants {
	/// <summary>
	/// The popup codes skip 4, 16–29, 31, 33, 35–38 and 53; a new code must differ from every
	/// listed one, since Notify receives only the number to tell them apart.
	/// </summary>
	public const int POPUP_RECEIVE_FAIL = -1;
	public const int POPUP_CLOSE = 0;
	public const int POPUP_RECHECK = 1;
	public const int POPUP_ERROR = 2;
	public const int POPUP_REFRESH = 3;
	public const int POPUP_CHAR_APPEAR = 5;
	public const int POPUP_CALL_TERMS = 6;
	public const int POPUP_CLEAR_MAP_GET_REWARD = 7;
	public const int POPUP_RECALL_SELECT_MAP = 8;
	public const int POPUP_CALL_LACK_EMERALD = 9;
	public const int POPUP_CALL_SELECT_MAP = 10;
	public const int POPUP_CALL_BUY_ITEM_1 = 11;
	public const int POPUP_CALL_HEART_SHOP = 12;
	public const int POPUP_CALL_PLAY_GAME = 13;
	public const int POPUP_CALL_MAINTAIN_E = 14;
	public const int POPUP_CALL_MAINTAIN_2BTN_E = 15;
	/// <summary>
	/// From here the codes jump to the 30s; listed values are not contiguous, so check the whole
	/// list before reusing a number.
	/// </summary>
	public const int POPUP_CALL_EMERALD_SHOP = 30;
	public const int POPUP_CALL_WAIT_START = 32;
	public const int POPUP_CALL_WAIT_END = 34;
	public const int POPUP_CALL_EXTEND_E = 39;
	public const int POPUP_CALL_UPGRADE = 40;
	public const int POPUP_CALL_NEXT_MAP = 41;
	public const int POPUP_GOTO_NEXT_MAP = 42;
	public const int POPUP_GOTO_DEFAULT = 43;
	public const int POPUP_CALL_MAKE_FRIEND = 44;
	public const int POPUP_CALL_MORE_CHARACTER = 45;
	public const int POPUP_CLOSE_CHECK_SOLAR_EVENT = 46;
	public const int POPUP_CLOSE_CHECK_LUNAR_EVENT = 47;
	public const int POPUP_CLOSE_CHECK_ETC_EVENT = 48;
	public const int POPUP_CLOSE_CHECK_PLUS_EVENT = 49;
	public const int POPUP_CALL_OPEN_EVENT = 50;
	public const int POPUP_CALL_REFRESH_TAG = 51;
	public const int POPUP_CALL_LOGOUT = 52;
	public const int POPUP_CALL_COUPON = 54;
	public const int POPUP_CALL_ROULETTE_MAP = 55;
	public const int POPUP_CALL_ROULETTE_10 = 56;
	public const int POPUP_SKIP_TUTORIAL = 57;
	public const int POPUP_CHECK_SKIP_TUTORIAL = 58;
	public const int POPUP_CALL_ERROR_REFRESH = 59;
	public const int POPUP_CLOSE_OPEN_REWARD = 60;
	public const int POPUP_CANCEL_CONFIRM_CREATE = 61;
	public const int POPUP_CALL_DOUBLE_COIN = 62;
	public const int POPUP_CALL_UN_DOUBLE_E = 63;
	public const int POPUP_CONFIRM_EMAIL = 64;
	public const int POPUP_REQUEST_EMAIL_LOGIN = 65;

	// NetListener type of the server push
	public const int MESSAGE_CLOSE = PROTOCOL.IEVT_NTF_CLOSE;
	public const int MESSAGE_TICKER = PROTOCOL.IEVT_NTF_INFORM;

	// SDKListener type
	public const int SDK_COMPLETE_LOGIN = 0;
}
