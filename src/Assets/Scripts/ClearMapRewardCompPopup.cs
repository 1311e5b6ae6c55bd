using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ClearMapRewardCompPopup : DefaultPopup {
	// 리스너
	private PopupListener listener;

	public Image rewardItem;
	public GameObject amountBack;
	public Text rewardAmount;

	// 스테이지 클리어 보상 정보 설정 (얻은 코드, 개수)
	public void SetClearMapRewardComp(string code, int amount, PopupListener l) {
		listener = l;

		// Sprites load from Resources under "L/" plus the reward code, so every reward code needs
		// a matching sprite there.
		rewardItem.sprite = Resources.Load("L/" + code, typeof(Sprite)) as Sprite;

		// The count badge shows only for amounts above 1; a single item shows no number.
		amountBack.SetActive(amount > 1);
		rewardAmount.text = amount > 1 ? amount + "" : "";
	}

	public override void Raise() {
		listener.Notify(-1, null, null);
	}

	// 스테이지 클리어 보상 안내창 닫기 버튼 OnClick
	public void CloseRewardCompPopup() {
		soundMgr.PlayEffectSound("UI_Click01");
		listener.Notify(Constants.POPUP_CLOSE, null, null);
	}
	
}
