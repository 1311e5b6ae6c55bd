/*
 * Opens and stacks modal popups under the manager's own object. Each Open method loads a prefab by
 * name from Resources and instantiates it. It hands its own arguments and the caller's
 * PopupListener to that popup's setup method, then passes the object to OpenPopup. OpenPopup first
 * claims a pooled cover for the current slot, then parents, resets, initialises and records the
 * popup in that same slot before advancing curPopupNo. ClosePopup undoes only the top slot, so
 * popups close last-opened-first, and SetPopupManager must run before any popup opens because it
 * creates the pool and the cover array.
 */
using UnityEngine;
using UnityEngine.UI;
using TORLATIA.Lang;

public class PopupManager : Context {
	
	/// <summary>
	/// Pool of cover objects built from the "Cover" prefab; Cover takes one per opened popup and
	/// ClosePopup hands it back with Deactivate.
	/// </summary>
	XObjectPool coverPool;
	/// <summary>
	/// Cover for each open popup, indexed by the same slot as popupOrder so ClosePopup can release
	/// the matching pair; null until SetPopupManager sizes it.
	/// </summary>
	GameObject[] covers;
	/// <summary>
	/// Number of open popups and also the index of the next free slot in popupOrder and covers;
	/// with two open it is 2, slots 0 and 1 are in use, and ClosePopup works on slot 1.
	/// </summary>
	int curPopupNo = 0;
	/// <summary>
	/// Stack of open popups. Its length of 9 caps how many can be open at once: a tenth open
	/// indexes covers at 9 in Cover and throws. Slots are not cleared on close; the next open
	/// overwrites them.
	/// </summary>
	DefaultPopup[] popupOrder = new DefaultPopup[9];

	public PopupManager(){}

	#region set popup manager component
	/// <summary>
	/// Builds the cover pool, passing 5 as its count, and sizes covers to match popupOrder (9
	/// slots). Opening a popup before this runs fails in Cover on the null pool or array.
	/// </summary>
	public void SetPopupManager(){
		int poolCount = 5;
		coverPool = new XObjectPool(Tool.LoadPrefabs("Cover"), poolCount, "Cover");
		covers = new GameObject[popupOrder.Length];
	}
	#endregion

	#region open popup
	/// <summary>
	/// Like each Open method below, this instantiates at the prefab's own position and rotation;
	/// OpenPopup then moves it to the local origin under the manager, so only the rotation carries
	/// over. A missing prefab makes Resources.Load return null and the next line throws.
	/// </summary>
	public void OpenAppClosePopup(string ment, PopupListener l){
		GameObject resource = Resources.Load("AppClosePopup") as GameObject;
		GameObject pop = (GameObject)MonoBehaviour.Instantiate(resource, resource.transform.position, resource.transform.rotation);
		pop.GetComponent<AppClosePopup>().SetAppClose(ment, l);
		OpenPopup ("AppClose", pop, true);
	}

	public void OpenExitPopup(PopupListener l){
		GameObject resource = Resources.Load("ExitPopup") as GameObject;
		GameObject pop = (GameObject)MonoBehaviour.Instantiate(resource, resource.transform.position, resource.transform.rotation);
		pop.GetComponent<ExitPopup>().SetExit(l);
		OpenPopup ("Exit", pop, true);
	}

	public void OpenEventPopup(EventData<Template> data, PopupListener l){
		GameObject resource = Resources.Load("EventPopup") as GameObject;
		GameObject pop = (GameObject)MonoBehaviour.Instantiate(resource, resource.transform.position, resource.transform.rotation);
		// Passes true as the first setup argument, together with the values read from the event
		// data by GetUrl and GetRecKey.
		pop.GetComponent<EventPopup>().SetEventPopup(true, data.GetUrl(), data.GetRecKey(), l);
		OpenPopup ("Event", pop, true);
	}
	public void OpenClearMapRewardPopup(int idx, bool isClear, int gold, int silver, int bronze, PopupListener l){
		GameObject resource = Resources.Load("ClearMapRewardPopup") as GameObject;
		GameObject pop = (GameObject)MonoBehaviour.Instantiate(resource, resource.transform.position, resource.transform.rotation);
		pop.GetComponent<ClearMapRewardPopup>().SetClearMapReward(idx, isClear, gold, silver, bronze, l);
		OpenPopup ("ClearMapReward", pop, true);
	}

	public void OpenClearMapRewardCompPopup(int idx, string code, int amount, PopupListener l){
		GameObject resource = Resources.Load("ClearMapRewardCompPopup") as GameObject;
		GameObject pop = (GameObject)MonoBehaviour.Instantiate(resource, resource.transform.position, resource.transform.rotation);
		pop.GetComponent<ClearMapRewardCompPopup>().SetClearMapRewardComp(code, amount, l);
		OpenPopup ("ClearMapRewardComp", pop, true);
	}
	
	public void OpenNextMapPopup(PopupListener l){
		GameObject resource = Resources.Load("NextMapPopup") as GameObject;
		GameObject pop = (GameObject)MonoBehaviour.Instantiate(resource, resource.transform.position, resource.transform.rotation);
		pop.GetComponent<NextMapPopup>().SetNextMap(l);
		OpenPopup ("NextMap", pop, true);
	}

	public void OpenNextMapCantPopup(PopupListener l){
		GameObject resource = Resources.Load("NextMapCantPopup") as GameObject;
		GameObject pop = (GameObject)MonoBehaviour.Instantiate(resource, resource.transform.position, resource.transform.rotation);
		pop.GetComponent<NextMapCantPopup>().SetNextMapCant(l);
		OpenPopup ("NextMapCant", pop, true);
	}

	public void OpenSelectMapPopup(int idx, PopupListener l){
		GameObject resource = Resources.Load("SelectMapPopup") as GameObject;
		GameObject pop = (GameObject)MonoBehaviour.Instantiate(resource, resource.transform.position, resource.transform.rotation);
		pop.GetComponent<SelectMapPopup>().SetSelectMap(idx, l);
		OpenPopup ("SelectMap", pop, true);
	}
	public void OpenSelectEventMapPopup(int map, int idx, PopupListener l){
		GameObject resource = Resources.Load("SelectEventMapPopup") as GameObject;
		GameObject pop = (GameObject)MonoBehaviour.Instantiate(resource, resource.transform.position, resource.transform.rotation);
		// Uses the same setup name, SetSelectMap, as the regular map popup, but also passes the
		// map number ahead of the index.
		pop.GetComponent<SelectEventMapPopup>().SetSelectMap(map, idx, l);
		OpenPopup ("SelectEventMap", pop, true);
	}
	public void OpenEventMapPopup(int idx, PopupListener l){
		GameObject resource = Resources.Load("EventMapPopup") as GameObject;
		GameObject pop = (GameObject)MonoBehaviour.Instantiate(resource, resource.transform.position, resource.transform.rotation);
		pop.GetComponent<EventMapPopup>().SetEventMap(idx, l);
		// The object name comes from the ASSET_BUNDLE_EVENTMAP constant rather than a literal, so
		// it follows whatever that constant holds.
		OpenPopup (ASSET_BUNDLE_EVENTMAP, pop, true);
	}
	
	public void OpenHeartShopPopup(PopupListener l){
		GameObject resource = Resources.Load("HeartShopPopup") as GameObject;
		GameObject pop = (GameObject)MonoBehaviour.Instantiate(resource, resource.transform.position, resource.transform.rotation);
		pop.GetComponent<HeartShopPopup>().SetHeartShop(l);
		OpenPopup ("HeartShop", pop, true);
	}
	
	public void OpenCoinInfoPopup(PopupListener l){
		GameObject resource = Resources.Load("CoinInfoPopup") as GameObject;
		GameObject pop = (GameObject)MonoBehaviour.Instantiate(resource, resource.transform.position, resource.transform.rotation);
		pop.GetComponent<CoinInfoPopup>().SetCoinInfo(l);
		OpenPopup ("CoinInfo", pop, true);
	}
	
	public void OpenEmeraldShopPopup(PopupListener l){
		GameObject resource = Resources.Load("EmeraldShopPopup") as GameObject;
		GameObject pop = (GameObject)MonoBehaviour.Instantiate(resource, resource.transform.position, resource.transform.rotation);
		pop.GetComponent<EmeraldShopPopup>().SetEmeraldShop(l);
		OpenPopup ("EmeraldShop", pop, true);
	}
	
	public void OpenUITutorialPopup(int type, PopupListener l){
		// The prefab path is built from the type, so type 2 loads "Tutorial_2". Each tutorial type
		// needs its own prefab of that name, and every one of them is named "UITutorial" once
		// open.
		GameObject resource = Resources.Load("Tutorial_"+type) as GameObject;
		GameObject pop = (GameObject)MonoBehaviour.Instantiate(resource, resource.transform.position, resource.transform.rotation);
		pop.GetComponent<UITutorialPopup>().SetTutorial(type, l);
		OpenPopup ("UITutorial", pop, true);
	}

	public void OpenTutorialRewardPopup(int type, PopupListener l){
		Debug.Log ("OpenTutorialRewardPopup called");
		GameObject resource = Resources.Load("TutorialRewardPopup") as GameObject;
		GameObject pop = (GameObject)MonoBehaviour.Instantiate(resource, resource.transform.position, resource.transform.rotation);
		pop.GetComponent<TutorialRewardPopup>().SetTutorial(type, l);
		OpenPopup ("TutorialReward", pop, true);
	}
	
	public void OpenShortagePopup(PopupListener l){
		GameObject resource = Resources.Load("ShortagePopup") as GameObject;
		GameObject pop = (GameObject)MonoBehaviour.Instantiate(resource, resource.transform.position, resource.transform.rotation);
		pop.GetComponent<ShortagePopup>().SetShortage(l);
		OpenPopup ("Shortage", pop, true);
	}
	
	public void OpenMessagePopup(string msg, PopupListener l){
		GameObject resource = Resources.Load("MessagePopup") as GameObject;
		GameObject pop = (GameObject)MonoBehaviour.Instantiate(resource, resource.transform.position, resource.transform.rotation);
		pop.GetComponent<MessagePopup>().SetMessage(msg, l);
		OpenPopup ("Message", pop, true);
	}
	
	public void OpenBtnMessagePopup(string msg, PopupListener l){
		GameObject resource = Resources.Load("BtnMessagePopup") as GameObject;
		GameObject pop = (GameObject)MonoBehaviour.Instantiate(resource, resource.transform.position, resource.transform.rotation);
		pop.GetComponent<BtnMessagePopup>().SetMessage(msg, l);
		OpenPopup ("BtnMessage", pop, true);
	}
	
	public void Open2BtnMessagePopup(string msg, int type, GameObject obj, PopupListener l){
		// The prefab is "2BtnMessagePopup" but the component fetched is Btn2MessagePopup; the type
		// and GameObject arguments are handed through to it untouched.
		GameObject resource = Resources.Load("2BtnMessagePopup") as GameObject;
		GameObject pop = (GameObject)MonoBehaviour.Instantiate(resource, resource.transform.position, resource.transform.rotation);
		pop.GetComponent<Btn2MessagePopup>().SetMessage(msg, type, obj, l);
		OpenPopup ("2BtnMessage", pop, true);
	}
	
	public void OpenRankingPopup(PopupListener l){
		GameObject resource = Resources.Load("RankingPopup") as GameObject;
		GameObject pop = (GameObject)MonoBehaviour.Instantiate(resource, resource.transform.position, resource.transform.rotation);
		pop.GetComponent<RankingPopup>().SetRanking(l);
		OpenPopup ("Ranking", pop, true);
	}
	
	public void OpenMailPopup(PopupListener l){
		GameObject resource = Resources.Load("MailPopup") as GameObject;
		GameObject pop = (GameObject)MonoBehaviour.Instantiate(resource, resource.transform.position, resource.transform.rotation);
		pop.GetComponent<MailPopup>().SetMail(l);
		OpenPopup ("Mail", pop, true);
	}
	
	public void OpenCharacterShopPopup(bool isTutorial, MainScene main, PopupListener l){
		GameObject resource = Resources.Load("CharacterShopPopup") as GameObject;
		GameObject pop = (GameObject)MonoBehaviour.Instantiate(resource, resource.transform.position, resource.transform.rotation);
		// The tutorial flag and the MainScene reference are passed through to the shop unchanged.
		pop.GetComponent<CharacterShopPopup>().SetCharacterShop(isTutorial,main, l);
		OpenPopup ("CharacterShop", pop, true);
	}
	
	public void OpenItemShopPopup(PopupListener l){
		GameObject resource = Resources.Load("ItemShopPopup") as GameObject;
		GameObject pop = (GameObject)MonoBehaviour.Instantiate(resource, resource.transform.position, resource.transform.rotation);
		pop.GetComponent<ItemShopPopup>().SetItemShop(l);
		OpenPopup ("ItemShop", pop, true);
	}
	
	public void OpenSettingPopup(PopupListener l){
		GameObject resource = Resources.Load("SettingPopup") as GameObject;
		GameObject pop = (GameObject)MonoBehaviour.Instantiate(resource, resource.transform.position, resource.transform.rotation);
		pop.GetComponent<SettingPopup>().SetSetting(l);
		OpenPopup ("SettingPopup", pop, true);
	}
	
	public void OpenTermsPopup(PopupListener l){
		GameObject resource = Resources.Load("TermsPopup") as GameObject;
		GameObject pop = (GameObject)MonoBehaviour.Instantiate(resource, resource.transform.position, resource.transform.rotation);
		pop.GetComponent<TermsPopup>().SetTerms(l);
		// Opened with isCover false, so its cover is placed 1280 units up instead of at the
		// manager's local origin; it still takes a slot and a pooled cover.
		OpenPopup ("TermsPopup", pop, false);
	}
	
	public void OpenCouponPopup(PopupListener l){
		GameObject resource = Resources.Load("CouponPopup") as GameObject;
		GameObject pop = (GameObject)MonoBehaviour.Instantiate(resource, resource.transform.position, resource.transform.rotation);
		pop.GetComponent<CouponPopup>().SetCoupon(l);
		OpenPopup ("CouponPopup", pop, true);
	}
	
	public void OpenMissionInfoPopup(int[] type, int[] goal, PopupListener l){
		GameObject resource = Resources.Load("MissionInfoPopup") as GameObject;
		GameObject pop = (GameObject)MonoBehaviour.Instantiate(resource, resource.transform.position, resource.transform.rotation);
		// The type and goal arrays are forwarded as given; their lengths are not compared here.
		pop.GetComponent<MissionInfoPopup>().SetMissionInfo(type, goal, l);
		OpenPopup ("MissionInfo", pop, true);
	}
	
	public void OpenTutorialPopup(string ment, string img, int touchType, PopupListener l){
		GameObject resource = Resources.Load("TutorialPopup") as GameObject;
		GameObject pop = (GameObject)MonoBehaviour.Instantiate(resource, resource.transform.position, resource.transform.rotation);
		pop.GetComponent<TutorialPopup>().SetTutorial(ment, img, touchType, l);
		// Also opened uncovered, like the terms popup.
		OpenPopup ("Tutorial", pop, false);
	}
	
	public void OpenResultClearPopup(int stage, int[] pointGoal, int curScore, PopupListener l){

		GameObject resource = Resources.Load("ResultClearPopup") as GameObject;
		GameObject pop = (GameObject)MonoBehaviour.Instantiate(resource, resource.transform.position, resource.transform.rotation);
		pop.GetComponent<ResultClearPopup>().SetResultClear(stage, pointGoal, curScore, l);
		OpenPopup ("ResultClear", pop, true);
	}
	
	public void OpenResultFailPopup(int stage, PopupListener l){
		GameObject resource = Resources.Load("ResultFailPopup") as GameObject;
		GameObject pop = (GameObject)MonoBehaviour.Instantiate(resource, resource.transform.position, resource.transform.rotation);
		pop.GetComponent<ResultFailPopup>().SetResultFailure(stage, l);
		OpenPopup ("ResultFail", pop, true);
	}
	
	public void OpenContinuePopup(int cnt, PopupListener l){
		GameObject resource = Resources.Load("ContinuePopup") as GameObject;
		GameObject pop = (GameObject)MonoBehaviour.Instantiate(resource, resource.transform.position, resource.transform.rotation);
		pop.GetComponent<ContinuePopup>().SetContinue(cnt, l);
		OpenPopup ("Continue", pop, true);
	}
	
	public void OpenRewardPopup(PopupListener l){
		GameObject resource = Resources.Load("RewardPopup") as GameObject;
		GameObject pop = (GameObject)MonoBehaviour.Instantiate(resource, resource.transform.position, resource.transform.rotation);
		pop.GetComponent<RewardPopup>().SetReward(l);
		OpenPopup ("Reward", pop, true);
	}
	
	public void OpenUseItem(int type, int cnt, PopupListener l){
		GameObject resource = Resources.Load("UseItemPopup") as GameObject;
		GameObject pop = (GameObject)MonoBehaviour.Instantiate(resource,
		                                                             resource.transform.position, resource.transform.rotation);
		// The item popup is configured through SetMessageType with the item type and count.
		pop.GetComponent<UseItemPopup>().SetMessageType(type, cnt, l);
		OpenPopup ("UseItem", pop, true);
	}

	public void OpenBuyItem(int type, PopupListener l){
		GameObject resource = Resources.Load("ItemBuyPopup") as GameObject;
		GameObject pop = (GameObject)MonoBehaviour.Instantiate(resource, resource.transform.position, resource.transform.rotation);
		pop.GetComponent<ItemBuyPopup>().SetItemBuyPopup(type, l);
		OpenPopup ("BuyItem", pop, true);
	}

	/// <summary>
	/// The pop parameter is the SelectMapPopup forwarded to Initialize; the new object is held in
	/// popup to keep the two names apart.
	/// </summary>
	public void OpenBuyStartItem(int type, SelectMapPopup pop, PopupListener l){
		GameObject resource = Resources.Load("StartItemBuyPopup") as GameObject;
		GameObject popup = (GameObject)MonoBehaviour.Instantiate(resource, resource.transform.position, resource.transform.rotation);
		popup.GetComponent<StartItemBuyPopup>().Initialize(type, pop, l);
		OpenPopup ("StartItemBuy", popup, true);
	}
	
	public void OpenSelectObject(int type, int cnt, PopupListener l){
		GameObject resource = Resources.Load("SelectObjectPopup") as GameObject;
		GameObject pop = (GameObject)MonoBehaviour.Instantiate(resource,
		                                                             resource.transform.position, resource.transform.rotation);
		pop.GetComponent<SelectObjectPopup>().SetMessageType(type, cnt, l);
		// Opened uncovered, so its cover is moved off the origin like the terms and tutorial
		// popups.
		OpenPopup ("SelectObject", pop, false);
	}

	public void OpenPausePopup(PopupListener l){
		GameObject resource = Resources.Load("PausePopup") as GameObject;
		GameObject pop = (GameObject)MonoBehaviour.Instantiate(resource,
		                                                       resource.transform.position, resource.transform.rotation);
		// PausePopup wires its buttons inside SetListener, so this call is what makes them
		// respond.
		pop.GetComponent<PausePopup>().SetListener(l);
		OpenPopup ("Pause", pop, true);
	}
	
	public void OpenCharacterRwdPopup(CharacterData<Template> d, CharacterShopPopup pop, bool coin, string prePopup, MainScene main, PopupListener l){
		GameObject resource = Resources.Load("CharacterRewardPopup") as GameObject;
		GameObject popup = (GameObject)MonoBehaviour.Instantiate(resource, resource.transform.position, resource.transform.rotation);
		// The shop popup, coin flag, prePopup string and MainScene are forwarded unchanged to
		// CharRwdPopup.Initialize.
		popup.GetComponent<CharRwdPopup>().Initialize(d, pop, coin, prePopup,main, l);
		OpenPopup ("CharacterRwd", popup, true);
	}
	
	public void OpenCharacterRwd10Popup(CharacterData<Template>[] d, CharacterShopPopup pop, MainScene main, PopupListener l){
		GameObject resource = Resources.Load("CharacterReward10Popup") as GameObject;
		GameObject popup = (GameObject)MonoBehaviour.Instantiate(resource, resource.transform.position, resource.transform.rotation);
		popup.GetComponent<CharRwd10Popup>().Initialize(d,pop, main, l);
		OpenPopup ("CharacterRwd10", popup, true);
	}
	
	public void OpenCharacterRwd10DetailPopup(CharacterData<Template> data, PopupListener l){
		GameObject resource = Resources.Load("CharacterRwd10DetailPopup") as GameObject;
		GameObject popup = (GameObject)MonoBehaviour.Instantiate(resource, resource.transform.position, resource.transform.rotation);
		popup.GetComponent<CharacterRwd10DetailPopup>().Initialize(data, l);
		OpenPopup ("CharacterRwd10Detail", popup, true);
	}
	
	public void OpenCharacterInfoPopup(CharacterData<Template> data, CharacterShopPopup pop, PopupListener l){
		GameObject resource = Resources.Load("CharacterInfoPopup") as GameObject;
		GameObject popup = (GameObject)MonoBehaviour.Instantiate(resource, resource.transform.position, resource.transform.rotation);
		popup.GetComponent<CharacterInfoPopup>().Initialize(data, pop, l);
		OpenPopup ("CharacterInfo", popup, true);
	}

	public void OpenAttendancePopup(PopupListener l){
		GameObject resource = Resources.Load("AttendancePopup") as GameObject;
		GameObject popup = (GameObject)MonoBehaviour.Instantiate(resource, resource.transform.position, resource.transform.rotation);
		popup.GetComponent<AttendancePopup>().SetAttendancePopup(l);
		OpenPopup ("Attendance", popup, true);
	}
	
	public void OpenErrorPopup(PopupListener l){
		GameObject resource = Resources.Load("ErrorPopup") as GameObject;
		GameObject pop = (GameObject)MonoBehaviour.Instantiate(resource, resource.transform.position, resource.transform.rotation);
		pop.GetComponent<ErrorPopup>().SetError(l);
		// The error popup is named "Message", the same as the plain message popup, so the two
		// cannot be told apart by object name.
		OpenPopup ("Message", pop, true);
	}
	
	public void OpenFriendPopup(PopupListener l){
		GameObject resource = Resources.Load("FriendPopup") as GameObject;
		GameObject pop = (GameObject)MonoBehaviour.Instantiate(resource, resource.transform.position, resource.transform.rotation);
		pop.GetComponent<FriendPopup>().SetFriend(l);
		OpenPopup ("Friend", pop, true);
	}
	
	public void OpenFriendAddPopup(GameObject device, PopupListener l){
		GameObject resource = Resources.Load("FriendAddPopup") as GameObject;
		GameObject pop = (GameObject)MonoBehaviour.Instantiate(resource, resource.transform.position, resource.transform.rotation);
		pop.GetComponent<FriendAddPopup>().SetFriend(device, l);
		OpenPopup ("FriendAdd", pop, true);
	}
	
	public void OpenPackagePopup(PopupListener l){
		GameObject resource = Resources.Load("PackagePopup") as GameObject;
		GameObject pop = (GameObject)MonoBehaviour.Instantiate(resource, resource.transform.position, resource.transform.rotation);
		pop.GetComponent<PackagePopup>().SetPackage(l);
		// Named from an ASSET_BUNDLE constant, as with the event map popup.
		OpenPopup (ASSET_BUNDLE_PACKAGE, pop, true);
	}
	
	public void OpenRoulettePopup(PopupListener l){
		GameObject resource = Resources.Load("RoulettePopup") as GameObject;
		GameObject pop = (GameObject)MonoBehaviour.Instantiate(resource, resource.transform.position, resource.transform.rotation);
		pop.GetComponent<RoulettePopup>().SetRoulette(l);
		// Named from an ASSET_BUNDLE constant as well.
		OpenPopup (ASSET_BUNDLE_ROULETTE, pop, true);
	}
	
	public void OpenRouletteRewardPopup(int idx, int amt, bool isContinue, RoulettePopup prePop, PopupListener l){
		GameObject resource = Resources.Load("RouletteRewardPopup") as GameObject;
		GameObject pop = (GameObject)MonoBehaviour.Instantiate(resource, resource.transform.position, resource.transform.rotation);
		// The RoulettePopup passed in is forwarded as prePop, along with the index, amount and
		// continue flag.
		pop.GetComponent<RouletteRewardPopup>().SetRouletteReward(idx, amt, isContinue, prePop, l);
		OpenPopup ("RouletteReward", pop, true);
	}

	public void OpenRouletteReward10Popup(RoulettePopup prePop, PopupListener l){
		GameObject resource = Resources.Load("RouletteReward10Popup") as GameObject;
		GameObject pop = (GameObject)MonoBehaviour.Instantiate(resource, resource.transform.position, resource.transform.rotation);
		pop.GetComponent<RouletteReward10Popup>().Initialize(prePop, l);
		OpenPopup ("RouletteReward10", pop, true);
	}
	

	public void OpenSpecialEventPopup(int type, string name, string reward, PopupListener l){
		GameObject resource = Resources.Load("SpecialEventPopup") as GameObject;
		GameObject pop = (GameObject)MonoBehaviour.Instantiate(resource, resource.transform.position, resource.transform.rotation);
		pop.GetComponent<SpecialEventPopup>().SetSpecialEvent(type, name, reward, l);
		OpenPopup ("SpecialEvent", pop, true);
	}
	#endregion
	
	/// <summary>
	/// Shared finish for every Open method. Cover must run before curPopupNo is incremented,
	/// because it stores the cover in covers[curPopupNo], the same slot the popup takes below.
	/// Reversing them would pair each popup with the wrong cover when ClosePopup releases them.
	/// </summary>
	void OpenPopup(string name, GameObject obj, bool isCover){
		Cover (isCover);
		
		// Replaces the name Instantiate gave the clone with the label passed by the Open method.
		obj.name = name;
		// SetParent keeps the world transform by default, so local position and scale are reset
		// afterwards to place the popup at the manager's origin at unit scale.
		obj.transform.SetParent (this.gameObject.transform);
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = new Vector3 (1f, 1f, 1f);

		DefaultPopup pop = obj.GetComponent<DefaultPopup>();
		// Init runs after parenting, so the popup is already under the manager when it
		// initialises. The prefab must carry a DefaultPopup component, or GetComponent returns
		// null and this throws.
		obj.GetComponent<DefaultPopup>().Init();

		// Records the popup in the current slot, then advances; the first popup fills slot 0 and
		// leaves curPopupNo at 1.
		popupOrder [curPopupNo] = pop;
		curPopupNo++;
	}
	
	/// <summary>
	/// Called only from OpenPopup while curPopupNo still points at the slot the new popup is about
	/// to take.
	/// </summary>
	private void Cover(bool isCover){
		covers [curPopupNo] = coverPool.ActivateObj ();
		covers [curPopupNo].transform.SetParent (this.gameObject.transform);

		if (isCover) {
			covers[curPopupNo].transform.localPosition = new Vector3(0, 0, 0);
		} else {
			// An uncovered popup still gets a cover, shifted 1280 units up on local y rather than
			// left at the origin.
			covers[curPopupNo].transform.localPosition = new Vector3(0, 1280f, 0);
		}
		covers [curPopupNo].transform.localScale = new Vector3 (1f, 1f, 1f);
		// Vector4 converts to Color as (r, g, b, a), so the cover is black. The cover in slot 0 is
		// more opaque, at about 0.78 alpha, than the 0.67 used for every popup stacked above it.
		covers [curPopupNo].GetComponent<Image> ().color = new Vector4 (0, 0, 0, curPopupNo == 0 ? 0.78431374f : 0.6666667f);
	}
	
	#region close popup
	/// <summary>
	/// Closes only the top popup and needs at least one open: with curPopupNo at 0 the index -1
	/// throws. The null check uses Unity's overloaded comparison, so a popup already destroyed
	/// elsewhere is skipped, yet its slot and cover are still released.
	/// </summary>
	public void ClosePopup(){
		if (popupOrder [curPopupNo - 1] != null) {
			GameObject.Destroy (popupOrder [curPopupNo - 1].gameObject);
		}

		// Logs before the decrement, so the reported count still includes the popup being closed.
		Debug.Log("ClosePopup " + popupOrder[curPopupNo - 1] + ", curPopupNo : " + curPopupNo);
		// Decrements first so curPopupNo names the top slot, whose cover goes back to the pool;
		// with 2 open, slot 1's cover is released and the count ends at 1.
		curPopupNo--;
		coverPool.Deactivate (covers [curPopupNo]);
	}
	
	public void CloseAllPopup(){
		
		// Closes one slot per pass, newest first, until curPopupNo reaches 0; with nothing open
		// the loop does not run.
		while(curPopupNo > 0){
			ClosePopup();
		}
	}
	#endregion

	/// <summary>
	/// True while at least one popup slot is in use.
	/// </summary>
	public bool IsPopupOpen(){
		return curPopupNo > 0 ? true : false;
	}
}
