/*
 * Info popup whose buttons play a click sound and report to the listener set in SetCoinInfo,
 * either to open the character shop or to close.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CoinInfoPopup : DefaultPopup {
	// 리스너
	private PopupListener listener;

	public void SetCoinInfo(PopupListener l) {
		listener = l;
	}

	public override void Raise() {
		listener.Notify(-1, null, null);
	}

	public void GoCharacterShop() {
		soundMgr.PlayEffectSound("UI_Click01");
		listener.Notify(Constants.POPUP_CALL_MORE_CHARACTER, null, null);
	}

	// x버튼 OnClick
	public void Close() {
		soundMgr.PlayEffectSound("UI_Click01");
		listener.Notify(Constants.POPUP_CLOSE, null, null);
	}
}
