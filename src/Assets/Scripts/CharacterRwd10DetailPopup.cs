/*
 * Shows one character's details for the ten-reward result. Initialize loads the character's bundle
 * and SettingPopup always displays an animated instance, with no ownership check, along with the
 * name, score, skill text, star grade and limited tag. Closing notifies the listener with
 * POPUP_CLOSE.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterRwd10DetailPopup: DefaultPopup {
	
	private PopupListener listener;
	
	public GameObject CharacterAniOn;
	
	public UnityEngine.UI.Text CharName;
	public UnityEngine.UI.Text Effect;
	public UnityEngine.UI.Text SpecSkill;
	public StarArrange Star;
	
	public GameObject TagLimited;
	
	private CharacterData<Template> data;
	
	private AssetBundle characterBundle;
	
	private void SettingPopup()
	{

			// The bundle loaded in Initialize has to hold a prefab named after the full character
			// code.
			string charPath = data.GetCode();
			Debug.Log("charPath : "+charPath);
			GameObject charObj = characterBundle.LoadAsset(charPath) as GameObject; 								 
			GameObject character = GameObject.Instantiate(charObj, charObj.transform.position, charObj.transform.rotation) as GameObject;
			character.transform.SetParent(CharacterAniOn.transform);
			character.transform.localPosition = new Vector3(0f, 0f, 0f);
			character.transform.localScale = new Vector3(1f, 1f, 1f);
			character.GetComponent<RectTransform>().sizeDelta= new Vector2(250,280);
			character.GetComponent<Character>().state = Character.State.Default;
			character.GetComponent<Character>().StartAnimation();

		// A state of "1" shows the limited tag.
		TagLimited.SetActive(data.GetState() == "1");
		
		CharName.text = data.GetName();
		Effect.text = "增加分数 +"+data.GetScoreAbility()+"%";
		TORLATIA.Net.JsonBase.JsonObject charSkill = data.GetSkill();
		SpecSkill.text = charSkill.GetString("skillContent");
		Star.SetStar(data.GetStarGrade(), 0f);
	}
	
	public void Initialize(CharacterData<Template> d, PopupListener l) {
		listener = l;
		data = d;
		
		string code = data.GetCode();
		// The bundle name is the first character of the code plus the lower-cased rest up to the
		// first underscore, so "KNIGHT_01" maps to "Knight".
		characterBundle = AssetBundleManager.GetAssetBundle(code.Substring(0, 1) + code.Substring(1, code.IndexOf("_") - 1).ToLower());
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
}
