/*
 * Confirmation popup for an in-game item. It sets the description for the item type, wires OK to
 * notify code 31 with that type, and wires close to notify code 53.
 */
using UnityEngine;
using UnityEngine.UI;
using TORLATIA.Net.JsonBase;


public class UseItemPopup : DefaultPopup
{
	PopupListener listener;
	public Text text;
	public Button btnOk;
	public Button btnClose;

	public void SetMessageType(int type, int cnt, PopupListener l)
	{
		this.listener = l;

		// Types 2 and 4, and any value not listed, leave the text as it was set in the scene.
		switch (type) {
		case 1: // 7이동 추가
			this.text.text = "移动步数增加7。";
			break;
		case 2:	// 섞기
			break;
		case 3: // 모든 블럭 섞음.
			this.text.text = "重新排列除障碍物和特殊块外的所有块。";
			break;
		case 4:	// 특별 블럭(상하 대각 날림)
			break;
		case 5:	// 폭탄 제거.
			this.text.text = "删除所有炸弹。";
			break;
		}

		// The lambda captures type, so OK reports the type given to this call.
		this.btnOk.onClick.AddListener(()=>this.UseItem(type));
		this.btnClose.onClick.AddListener(()=>this.Close());
	}

	public void UseItem(int type)
	{
		soundMgr.PlayEffectSound("UI_Click01");
		JsonObject param = new JsonObject();
		param.Put("type", type);
		listener.Notify(31, param);
	}

	public void Close()
	{
		soundMgr.PlayEffectSound("UI_Click01");
		listener.Notify(53);
	}

}
