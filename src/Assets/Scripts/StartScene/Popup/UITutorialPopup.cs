/*
 * Runs one of three guided UI tutorials, chosen by type, showing one Step object at a time with
 * matching text from that type's message array. For type 1, the heart, coin and emerald buttons
 * are taken from the Inform bar, and the one for the current step is moved into the popup so it is
 * drawn inside it. Next on the last step requests the tutorial reward once. The network callback
 * sets a flag, and Update then marks the tutorial done locally, returns the bar button, flags new
 * mail and notifies the listener with the type. Skip asks the listener for confirmation, and
 * comfirmSkip puts the bar button back.
 */
using UnityEngine;
using UnityEngine.UI;
using TORLATIA.Net.JsonBase;

public class UITutorialPopup : DefaultPopup, NetListener {
	PopupListener listener;

	public Button Skip;
	public Button Next;
	public Text Ment;
	public GameObject[] Step;

	private GameObject InformPosition;
	private GameObject[] inform_bar;


	private NetManager netMgr;

	private bool rewardComp = false;
	private int tutoType;
	private bool isNetErr = false;
	private bool isDone = false;

	/// <summary>
	/// curStep indexes Step, type_ment and, for type 1, inform_bar, so each of these must have at
	/// least as many entries as Step.
	/// </summary>
	private int curStep = 0;

	private string[] type_ment;
	private string[] type0_ment = {"在排行榜可以查看好友的等级和分数,\n还可以确认好友用哪个角色进行游戏哦！","在邮箱可以查看收到的邮件和玩转大转盘获得的道具,\n请注意礼品剩余时间哦！","在商店可以用宝石购买各种道具,\n有需要的道具请在商店购买哦！"};
	private string[] type1_ment = {"已消耗了所有爱心,\n爱心可通过大转盘,闯关,考勤,计时来获取","开启新地图,\n抽取新伙伴时需要消耗金币","玩家可用宝石换取爱心,\n抽取伙伴,玩转大转盘哦！"};
	private string[] type2_ment = {"在伙伴商店,玩家可通过抽签获得角色并\n查看已获得角色的等级和图鉴,\n那么,点击进入伙伴商店吧！"};
		                         
	public void SetTutorial(int type, PopupListener l)
	{
		listener = l;

		netMgr = Singleton<NetManager>.Instance;

		tutoType = type;

		isNetErr = false;
		isDone = false;

		curStep = 0;
		type_ment = new string[Step.Length];
		switch (type) {
		case 0:
			type_ment = type0_ment;
			break;
		case 1:
			type_ment = type1_ment;
			break;
		case 2:
			type_ment = type2_ment;
			break;
		}

		// Every type's array must have an entry at index 0, and Step must not be empty.
		Ment.text = type_ment[0];
		Step [0].SetActive (true);

		// Only the Inform bar's children are searched by name. A name that is not found leaves its
		// slot null, and a repeated name keeps the last match.
		if (tutoType == 1) {
			inform_bar = new GameObject[3];

			InformPosition = GameObject.Find("Canvas/Main/Inform");

			Transform[] temp = InformPosition.GetComponentsInChildren<Transform>();

			for (int i = 0; i < temp.Length; i++) {
				if (temp [i].name.Equals ("BtnHeart")) {
					inform_bar [0] = temp [i].gameObject;
				} else if (temp [i].name.Equals ("BtnCoin")) {
					inform_bar [1] = temp [i].gameObject;
				} else if (temp [i].name.Equals ("BtnEmerald")) {
					inform_bar [2] = temp [i].gameObject;
				}
			}
		}
			
		Next.onClick.AddListener(()=>NextTutorial());
		Skip.onClick.AddListener(()=>SkipTutorial());
	}

	/// <summary>
	/// For type 1, moves the current step's bar button under the popup as its first child, so the
	/// popup's other children are drawn above it.
	/// </summary>
	public override void Raise ()
	{
		if (tutoType == 1) {
			inform_bar [curStep].transform.SetParent (this.gameObject.transform);
			inform_bar [curStep].transform.SetAsFirstSibling ();
		}
	}





	void Update () {
		if(this.isNetErr) {
			this.isNetErr = false;
			listener.Notify(Constants.POPUP_ERROR);
		}
		// Runs once per reward. SetUITutorial records the type locally, the borrowed bar button
		// goes back to Inform, and POPUP_CLOSE_OPEN_REWARD carries the type.
		if (this.rewardComp) {
			this.rewardComp = false;

			LocalDataManager.SetUITutorial (tutoType);
			if (tutoType == 1) {
				inform_bar [curStep].transform.SetParent (InformPosition.transform);
			}
			Singleton<UserPreference>.Instance.SetNewMail(true);

			JsonObject param = new JsonObject();
			param.Put("type", tutoType);

			listener.Notify(Constants.POPUP_CLOSE_OPEN_REWARD, param);
		}
	}

	public void SkipTutorial(){
		print ("skippppp");
		soundMgr.PlayEffectSound("UI_Click01");

		JsonObject param = new JsonObject();
		param.Put("message", "关闭教程不能获取奖励,\n要继续吗？"); // 스킵이네
		// Passes this gameObject so the confirmation popup can refer back to this tutorial.
		listener.Notify(Constants.POPUP_CHECK_SKIP_TUTORIAL, param, this.gameObject);
	}

	/// <summary>
	/// Only returns the borrowed bar button to Inform; closing the popup is left to the caller.
	/// </summary>
	public void comfirmSkip(){
		if (tutoType == 1) {
			inform_bar [curStep].transform.SetParent (InformPosition.transform);
		}
	}

	public void OnBtnCharacter()
	{
		soundMgr.PlayEffectSound("UI_Click01");
		listener.Notify(59);
	}

	public void NextTutorial()
	{
		// Type 2 never advances or asks for a reward; its only action is OnBtnCharacter, which
		// sends code 59.
		if (tutoType == 2) {
			return;
		} else if (curStep == Step.Length-1) {
			// 보상을 줘.
			print("보상을 받자");

			// 보상을 받아버리자.
			if (!isDone) {
				isDone = true;
				netMgr.Req_TutorialReward(tutoType+1, this);
			}

		} else {
			// For example, going from step 0 to step 1 hides Step[0], shows Step[1] with
			// type_ment[1], and, for type 1, returns BtnHeart to Inform and moves BtnCoin into the
			// popup.
			Step [curStep].SetActive (false);
			curStep++;
			Ment.text = type_ment[curStep];
			Step [curStep].SetActive (true);

            // Skip is hidden on the last step, leaving Next as the way to finish.
            if (curStep == Step.Length-1)
            {
                Skip.gameObject.SetActive(false);
            }

			if (tutoType == 1) {
				inform_bar [curStep - 1].transform.SetParent (InformPosition.transform);
				inform_bar [curStep].transform.SetParent (this.gameObject.transform);
				inform_bar [curStep].transform.SetAsFirstSibling ();
			}
		}
	}

	public void NetComp(int type, Json data)
	{
		switch(type) {
		// Only the reward response is handled, and Update does the follow-up on its next frame.
		case PROTOCOL.REQ_TUTORIALREWARD:	// 튜토리얼 보상.
			this.rewardComp = true;
			break;
		}
	}

	public void OnNetError(int type)
	{
		switch(type) {
		case PROTOCOL.REQ_TUTORIALREWARD:	// 튜토리얼 보상.
			this.isNetErr = true;
			break;
		}
	}
}
