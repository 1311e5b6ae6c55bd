/*
 * Shows the details of a single character from the shop. Initialize fetches the character's bundle
 * and the gallery bundle and then builds the view in SettingPopup. An unowned character shows a
 * locked gallery sprite with the OK button, and an owned one shows an animated instance with the
 * equip button. Equipping sends a select request; NetComp and OnNetError only set flags, and
 * Update applies the result on a later frame.
 */
using UnityEngine;
using UnityEngine.UI;
using TORLATIA.Net.JsonBase;

public class CharacterInfoPopup: DefaultPopup, NetListener {
	private PopupListener listener;
	
	private UserPreference user;
	
	public GameObject CharacterOn;
	public GameObject CharacterAniOn;
	public GameObject CharacterOff;
	public GameObject BtnOK;
	public GameObject BtnEquip;
	
	public UnityEngine.UI.Text CharName;
	public UnityEngine.UI.Text Effect;
	public UnityEngine.UI.Text SpecSkill;
	public StarArrange Star;
	
	public GameObject TagEquip;

	public UnityEngine.UI.Text TagCntNum;
	public GameObject TagLimited;

	private CharacterData<Template> data;
	
	private AssetBundle characterBundle;

	private AssetBundle galBundle;
	
	private CharacterShopPopup cpop;
	
	private bool isDone = false;
	
	private bool isNetErr = false;
	
	private void SettingPopup()
	{
		// An amount of zero or less counts as not owned, so only the locked sprite named
		// "Character_" plus the full code plus "_Lock" is shown and no equip tag appears.
		if(data.GetAmount() <= 0)
		{
			BtnOK.SetActive(true);
			CharacterOn.SetActive(false);
			CharacterOff.SetActive(true);
			Debug.Log("Character_"+data.GetCode().Substring(0,data.GetCode().IndexOf("_")).ToUpper()+"_Lock");
			CharacterOff.GetComponent<Image>().sprite = galBundle.LoadAsset<Sprite>("Character_"+data.GetCode()+"_Lock");
			TagEquip.SetActive(false);
			
		} else{
			BtnEquip.SetActive(true);
			// The equip tag marks the character that the user currently has selected.
			if (data.GetCode() == user.GetSelectCharacter())
				TagEquip.SetActive(true);
			else
				TagEquip.SetActive(false);
			
			string charPath = data.GetCode();
			Debug.Log("charPath : "+charPath);
			GameObject charObj = characterBundle.LoadAsset(charPath) as GameObject; 								 
			GameObject character = GameObject.Instantiate(charObj, charObj.transform.position, charObj.transform.rotation) as GameObject;
			character.transform.SetParent(CharacterAniOn.transform);
			character.transform.localPosition = new Vector3(0f, 0f, 0f);
			character.transform.localScale = new Vector3(1f, 1f, 1f);
			character.GetComponent<RectTransform>().sizeDelta= new Vector2(250,280);
			CharacterOn.SetActive(false);
			CharacterOff.SetActive(false);
			CharacterAniOn.SetActive(true);
			// The instance starts in the Default state and animates under CharacterAniOn, while
			// both static views stay hidden.
			character.GetComponent<Character>().state = Character.State.Default;
			character.GetComponent<Character>().StartAnimation();
		}
		
		if(data.GetState() == "1")
			TagLimited.SetActive(true);
		else
			TagLimited.SetActive(false);
		
		CharName.text = data.GetName();
		Effect.text = "增加分数 +"+data.GetScoreAbility()+"%";
		
		TORLATIA.Net.JsonBase.JsonObject charSkill = data.GetSkill();
		SpecSkill.text = charSkill.GetString("skillContent");
		
		// The second argument of SetStar is always 0 in this popup.
		Star.SetStar(data.GetStarGrade(), 0f);
		
		TagCntNum.text = data.GetAmount()+"";
	}
	
	public void Initialize(CharacterData<Template> d, CharacterShopPopup pop, PopupListener l)
	{
		listener = l;
		user = Singleton<UserPreference>.Instance;
		
		data = d;
		this.cpop = pop;
		
		string code = data.GetCode();
		// Both bundles must be loaded before SettingPopup runs, since it reads them.
		characterBundle = AssetBundleManager.GetAssetBundle(code.Substring(0, 1) + code.Substring(1, code.IndexOf("_") - 1).ToLower());
		galBundle = AssetBundleManager.GetAssetBundle(ASSET_BUNDLE_GALLERY);
		this.SettingPopup();
	}
	
	public override void Raise()
	{
		listener.Notify(-1, null, null);
	}
	
	public void CloseCharInfoPopup()
	{
		soundMgr.PlayEffectSound("UI_Click01");
		listener.Notify(Constants.POPUP_CLOSE, null, null);
	}
	
	public void OnBtnOK()
	{
		CloseCharInfoPopup();
	}
	
	public void OnBtnEquip()
	{
		soundMgr.PlayEffectSound("UI_Click01");
		// The selection is only requested here; the local choice changes in Update after the
		// server confirms it.
		netMgr.Req_SelectCharacter(this.data.GetCode(), this);
	}
	
	public void NetComp(int type, Json data) {
		switch (type) {
		case PROTOCOL.REQ_SELECT_CHARACTER:
			isDone = true;
			break;
		}
	}
	
	public void OnNetError(int type) {
		switch (type) {
		case PROTOCOL.REQ_SELECT_CHARACTER:
			isNetErr			= true;
			break;					
		}
	}
	
	private void Update()
	{
		if(isNetErr)
		{
			isNetErr			= false;
			listener.Notify(Constants.POPUP_ERROR, null, null);
		}
		
		if(isDone)
		{
			// Stores the new selection locally before telling the listener to refresh.
			user.SetSelectCharacter(this.data.GetCode());
			
			
			listener.Notify(Constants.POPUP_CALL_UPGRADE, null, null);
			isDone 				= false;
		}
	}	
}
