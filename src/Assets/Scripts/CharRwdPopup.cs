/*
 * Shows the character won from a gamble. Initialize loads the character prefab, its texts, the
 * star, stand and tag sprites and a stardust pool. SetCharacter places them on screen, and
 * StartStarAnimation starts the star and button animations along with the per-frame stardust in
 * Update. A retry either hands control back to the shop popup it came from, or picks a 2-, 3- or
 * 4-star character locally in GambleHigh and asks the server to grant it. NetComp and OnNetError
 * only raise flags; Update acts on them on a later frame, replacing this popup with a fresh one
 * for the new character.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using TORLATIA.Net.JsonBase;

public class CharRwdPopup : DefaultPopup, NetListener {

	private PopupListener			listener						= null;
	private UserPreference			user							= null;
	private PersonalData			personal						= null;
	private MainScene				mainScene						= null;

	public GameObject				effectBase 						= null; 
	public GameObject				character						= null;
	public Text						name 							= null;
	public Text						effect 							= null;
	public Text						specSkill 						= null;
	public Animator					Star 							= null;
	public Animator					Btn 							= null;
	public GameObject				TagLimited 						= null;
	public Image 					starImg 						= null;
	public Sprite[]					stars 							= null;
	public GameObject				backLight 						= null;
	public Image					standImg						= null;
	public Sprite[] 				stands 							= null;

	/// <summary>
	/// Built in Initialize from the StardustSpecial prefab when starCnt is above 3, otherwise from
	/// Stardust; while isStarDust is set, Update takes one object from it every frame.
	/// </summary>
	private TORLATIA.Lang.XObjectPool 	starDustPool 					= null;
	private GameObject				characterObj					= null;
	private string					characterName 					= null;
	private string					characterSkill					= null;
	private string					characterSpecSkill 				= null;
	private int						starCnt							= 0;
	private bool					isStarDust						= false;

	private CharacterData<Template>	data							= null;
	private CharacterShopPopup		charPrePop						= null;

	private AssetBundle				charBundle						= null;

	private string 					prePopup 						= null;
	private bool					isCoin							= false;
	public Image 					tagImg 							= null;
	public Sprite[] 				tags 							= null;

	/// <summary>
	/// Set by Initialize only for popups opened from CharacterShopPopup; chooses the GambleBtn1
	/// button animation over GambleBtn.
	/// </summary>
	private bool					isReGambleBtn					= false;
	private bool					isDone							= false;
	private bool					isNetErr						= false;
	private bool					isTutorial						= false;
	public GameObject				Tutorial						= null;

	/// <summary>
	/// Filled only by setCharacterInfo, together with the star arrays below; GambleHigh and Update
	/// read it, so the local retry path has to load it first.
	/// </summary>
	private System.Collections.Hashtable characterTable;

	private string[] star1Character;
	private string[] star2Character;
	private string[] star3Character;
	private string[] star4Character;

	/// <summary>
	/// Blocks a second gamble request while one is pending; Update clears it once the server reply
	/// has been handled.
	/// </summary>
	private bool					isClicked						= false;

	/// <summary>
	/// Code picked by GambleHigh; an empty string means no eligible character was found.
	/// </summary>
	private string WinCharacterCode = string.Empty;

	public void Initialize(CharacterData<Template> d, CharacterShopPopup charPop, bool coin, string prePop, MainScene main, PopupListener l) {
		listener 							= l;

		user 								= Singleton<UserPreference>.Instance;
		personal							= Singleton<PersonalData>.Instance;
		mainScene 							= main;
		data 								= d;
		isReGambleBtn 						= true;
		prePopup							= prePop;

		// Only a popup opened from the shop keeps the shop reference and reads its tutorial flag;
		// with any other prePop, charPrePop stays null and the plain button animation is used.
		if(this.prePopup == "CharacterShopPopup") {
			this.charPrePop = charPop;
			this.isTutorial = charPrePop.GetIsTutorial();
		} else {
			this.isReGambleBtn = false;
		}

		string code 						= data.GetCode();

		// The bundle name is the code's first character plus the lower-cased rest up to the first
		// underscore, so a code such as "KNIGHT_01" loads bundle "Knight"; the code must contain
		// an underscore.
		charBundle 							= AssetBundleManager.GetAssetBundle(code.Substring(0, 1) + code.Substring(1, code.IndexOf("_") - 1).ToLower());
		GameObject charObj					= charBundle.LoadAsset(code) as GameObject;
		characterObj 						= GameObject.Instantiate(charObj);

		characterName 						= data.GetName();
		// The score text uses the original score ability, which is not necessarily the current
		// one.
		characterSkill 						= "增加分数 +" + data.GetOrigScoreAbility() + "%";

		if(data.GetState() == "1")
			TagLimited.SetActive(true);
		else
			TagLimited.SetActive(false);

		TORLATIA.Net.JsonBase.JsonObject tempChar = data.GetSkill();
		characterSpecSkill					= tempChar.GetString("skillContent");


		starCnt 							= data.GetStarGrade();

		// Characters above 3 stars get the second star and stand sprites and the special stardust;
		// all others get the first.
		if(starCnt > 3) {
			starImg.sprite = stars[1];
			standImg.sprite = stands[1];
			starDustPool = new TORLATIA.Lang.XObjectPool(LoadPrefabs("StardustSpecial"), 60, "starDust");
		} else {
			starImg.sprite = stars[0];
			standImg.sprite = stands[0];
			starDustPool = new TORLATIA.Lang.XObjectPool(LoadPrefabs("Stardust"), 60, "starDust");
		}

		isCoin								= coin;
		// Index 0 is the coin tag and index 1 the other tag.
		tagImg.sprite 						= tags[isCoin ? 0 : 1];
		tagImg.SetNativeSize();

		isStarDust							= false;
	}

	/// <summary>
	/// Plays the gamble sequence sound when the popup appears and then notifies the listener with
	/// -1.
	/// </summary>
	override public void Raise() {
		soundMgr.PlayEffectSound("UI_CharacterGambleSequence01");
		listener.Notify(-1, null, null);		
	}

	public void OnBtnCharacterSlide() {
		soundMgr.PlayEffectSound("UI_Click01");

		// Sliding only applies when the popup came from the shop; it closes this popup before the
		// shop slides.
		if(prePopup == "CharacterShopPopup") {
			CloseCharRwdPopup();
			charPrePop.OnBtnSlide();
		}
	}

	public void SetCharacter() {	
		backLight.SetActive(starCnt > 3);
		
		characterObj.transform.parent 		= character.transform;
		characterObj.transform.localPosition	= new Vector3(0f, 0f, 0f);			
		
		// Takes the code prefix before the first underscore, so "KNIGHT_01" loads the sprite at
		// "Character/CharacterGallery_KNIGHT_L1" from Resources.
		characterObj.GetComponent<Image>().sprite = Resources.Load ("Character/CharacterGallery_" + data.GetCode().Substring(0, data.GetCode().IndexOf('_')) + "_L1", typeof(Sprite)) as Sprite; 								
		characterObj.GetComponent<RectTransform>().sizeDelta= new Vector2(300, 330);					
		characterObj.transform.localScale  	= new Vector3(1f, 1f, 1f);
		
		name.text 							= characterName;
		effect.text 						= characterSkill;
		
		specSkill.text						= characterSpecSkill;
	}
	
	public void StartStarAnimation() {	
		Singleton<SoundManager>.Instance.PlayEffectSound("UI_RouletteWin01");
		// The Animator needs one state per grade, for example "Star4" for a 4-star character;
		// setting isStarDust here starts the stardust spawning in Update.
		Star.Play("Star" + starCnt);
		isStarDust 							= true;

		if(isReGambleBtn)
			Btn.Play("GambleBtn1");
		else
			Btn.Play("GambleBtn");

		if(isTutorial) {
			Tutorial.SetActive(true);
		}
	}

	public void CloseCharRwdPopup() {
		soundMgr.PlayEffectSound("UI_Click01");
		ClosePopup();
	}
	
	private void ClosePopup() {
		listener.Notify(0, null, null);
	}
		
	public void NetComp(int type, Json data) {
		switch (type) {
			case 13:
			// Stores the returned dateTime and items as result 2 and the inventory as result 3,
			// then leaves the rest to Update through isDone; other reply types are ignored.
			personal.SetMyItem(((JsonObject)data).GetString("dateTime"), netMgr.getResult(data, 2));
			personal.SetMyInven(netMgr.getResult(data, 3));		
			isDone = true;
			break;
		}
	}
	
	public void OnNetError(int type) {
		switch (type) {
		case 13:
			isNetErr							= true;
			break;					
		}
	}

	public void OnBtnRetry() {
		Singleton<SoundManager>.Instance.PlayEffectSound("UI_Click01");

		// From the shop, this popup closes and the shop repeats its own gamble with the same
		// currency; otherwise the tables are loaded so that the local GambleRetry can draw from
		// them.
		if(prePopup == "CharacterShopPopup") {

			CloseCharRwdPopup();
			charPrePop.GambleRetry(isCoin);
		} else {
			setCharacterInfo();
			GambleRetry();
		}
	}

	private void Update() {
		// Runs after a successful gamble reply: it logs the item purchase, closes this popup and
		// opens a new reward popup for WinCharacterCode with the same prePopup, no shop reference
		// and coin set to false.
		if(isDone) {
			Singleton<WebLogger>.Instance.SendItemLog(user);
			
			CharacterData<Template> char_data	= characterTable[this.WinCharacterCode] as CharacterData<Template>;
			
			isDone 									= false;
			listener.Notify(34, null, null);
			
			// Clearing the flag here lets the new popup's retry send a fresh request.
			isClicked								= false;
			ClosePopup();
			mainScene.OpenCharacterRwdPopup(char_data, null, false, prePopup);
		}
		
		if(isNetErr) {
			isNetErr							= false;
			listener.Notify(2, null, null);
		}
		
		// Spawns one stardust object per frame at a random integer offset from -250 to 249 on each
		// axis, rotated by 0 to 45 degrees and scaled uniformly by 0.5 to 1.2.
		if(isStarDust) {
			GameObject graphic 						= starDustPool.ActivateObj();
			graphic.GetComponent<Effect>().SetPool(starDustPool, true);
			graphic.transform.SetParent(effectBase.transform);
			graphic.transform.localPosition			= new Vector3(UnityEngine.Random.Range(-250, 250), UnityEngine.Random.Range(-250, 250), 0f);
			graphic.transform.Rotate(0f, 0f, UnityEngine.Random.Range(0f, 45f));
			float num								= UnityEngine.Random.Range(0.5f, 1.2f);
			graphic.transform.localScale			= new Vector3(num, num, num);
		}
	}

	private void setCharacterInfo() {
		characterTable 						= user.GetCharacterTbl();
		
		star1Character						= user.GetGamebleChar1Star();
		star2Character						= user.GetGamebleChar2Star();
		star3Character						= user.GetGamebleChar3Star();
		star4Character						= user.GetGamebleChar4Star();
	}	

	public void GambleRetry() {
		Debug.Log("CharRwd Popup GambleRetry called");
		// A retry requires at least 26 emeralds; with fewer, the listener gets notification 9 and
		// nothing is drawn.
		if(user.GetEmerald() >= 26) {
			GambleHigh();

			// The draw happens before the isClicked check, so a repeated click still changes
			// WinCharacterCode while the first request is pending.
			if(this.WinCharacterCode.Length > 0) {
				if(isClicked) {
					return;
				}

				isClicked = true;

				Singleton<WebLogger>.Instance.SetPreInventory("ItemPurchase", "GAMBLE_CHARACTER_4", user);

				// Requests the chosen character from the server with this popup as the listener;
				// the reply arrives through NetComp or OnNetError.
				netMgr.Req_GambleCharacter(3, "GAMBLE_CHARACTER_4", this.WinCharacterCode, this);
				listener.Notify(32, null, null);
			} else {
				// No character is eligible, so the listener receives a message instead of a
				// request being sent.
				JsonObject msg			= new JsonObject();
				msg.Put("message", "没有字符可用。");					
				listener.Notify(14, msg, null);	
			}
		} else {			
			listener.Notify(9, null, null);	
		}
	}


	/// <summary>
	/// Collects the codes of the 2-, 3- and 4-star gamble characters whose amount is below 999 into
	/// one list per grade, then draws a grade and a random code within that grade.
	/// </summary>
	private void GambleHigh() {
		this.WinCharacterCode 				= string.Empty;

		System.Collections.ArrayList arr2 = new System.Collections.ArrayList();
		for(int i = 0; i < star2Character.Length; i++) {
			CharacterData<Template> data	= characterTable[star2Character[i]] as CharacterData<Template>;

			// Characters owned 999 or more times are left out of the draw.
			if(data.GetAmount() < 999) {
				arr2.Add(data.GetCode());
			}
		}

		System.Collections.ArrayList arr3 = new System.Collections.ArrayList();
		for(int i = 0; i < star3Character.Length; i++) {
			CharacterData<Template> data	= characterTable[star3Character[i]] as CharacterData<Template>;
			
			if(data.GetAmount() < 999) {
				arr3.Add(data.GetCode());
			}
		}

		System.Collections.ArrayList arr4 = new System.Collections.ArrayList();
		for(int i = 0; i < star4Character.Length; i++) {
			CharacterData<Template> data	= characterTable[star4Character[i]] as CharacterData<Template>;
			
			if(data.GetAmount() < 999) {
				arr4.Add(data.GetCode());
			}
		}

		// A draw runs only when the 2-star or 3-star list is non-empty; with both empty, the
		// result is empty even when 4-star characters remain.
		if(arr2.Count > 0 || arr3.Count > 0) {
			// Any draw that lands on an empty list leaves the code empty, so the loop keeps
			// drawing until it hits a grade that has characters.
			while(this.WinCharacterCode.Length <= 0) {
				int ratio	= UnityEngine.Random.Range(0, 100);
				Debug.Log("firstratio : " + ratio);
				// With GetProbEmerald(0) at 60 and GetProbEmerald(1) at 90, a ratio of 0 to 59
				// picks 2 stars, 60 to 89 picks 3 stars and 90 to 99 picks 4 stars.
				if(ratio >= 0 && ratio < user.GetProbEmerald(0)) {
					if(arr2.Count > 0) {
						int index			= UnityEngine.Random.Range(0, arr2.Count);
						this.WinCharacterCode = arr2.ToArray()[index].ToString();
					} else {
						this.WinCharacterCode = string.Empty;
					}
				} else if(ratio >= user.GetProbEmerald(0) && ratio < user.GetProbEmerald(1)) {
					if(arr3.Count > 0) {
						int index			= UnityEngine.Random.Range(0, arr3.Count);
						this.WinCharacterCode = arr3.ToArray()[index].ToString();
					} else {
						this.WinCharacterCode = string.Empty;
					}
				} else {
					if(arr4.Count > 0) {
						int index			= UnityEngine.Random.Range(0, arr4.Count);
						this.WinCharacterCode = arr4.ToArray()[index].ToString();
					} else {
						this.WinCharacterCode = string.Empty;
					}
				}
			}
		} else {
			this.WinCharacterCode = string.Empty;
		}
	}
}
