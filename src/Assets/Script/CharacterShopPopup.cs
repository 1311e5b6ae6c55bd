/*
 * Runs the character shop popup. It shows the selected character, a scrollable grid of all
 * characters with their owned counts and buy buttons, and gamble buttons paid with tickets, coins
 * or emeralds. SetCharacterShop must run first: it caches the user's character and shop tables and
 * builds both displays. A gamble or buy click picks the winning character code locally from
 * star-grade pools, sets isClicked and sends that code to the server. The NetListener callbacks
 * only store the result and raise a flag; Update then refreshes the displays, opens the reward
 * popup or reports the error, and clears isClicked so new clicks are accepted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TORLATIA.Net.JsonBase;
using UnityEngine.UI;

/// <summary>
/// The popup passes itself to netMgr requests as the callback target, so NetComp and OnNetError
/// arrive here.
/// </summary>
public class CharacterShopPopup : DefaultPopup, NetListener
{
	/// <summary>
	/// Parent that receives every Notify: wait start and end, close, error and message codes. Set
	/// in SetCharacterShop.
	/// </summary>
	private PopupListener listener;

	private UserPreference user;

	private PersonalData personal;

	private MainScene mainScene;

	/// <summary>
	/// Grid entries collected by SetObject. This array and the Check, AuraEffect and RwdLabel
	/// arrays are all sized to noOfItems in SetCharacterShop.
	/// </summary>
	private GameObject[] Characters;

	public GameObject MyChar;

	public GameObject MyCharAni;

	public Sprite[] MyCharImg;

	public Text MyCharName;

	public Text MyCharEffect;

	public GameObject MyCharSkillObj;

	public Text MyCharSkill;

	public StarArrange MyStar;

	public GridLayoutGroup gridLayout;

	public RectTransform scrollContent;

	public GameObject FadeIn;

	public GameObject TagLimited;

	public GameObject TagLimitedCharacter;

	public GameObject TagLimitedCharacter10;

	public Animator SlideAnim;

	public GameObject touchMent;

	public GameObject SlideCover;

	public GameObject slideBigBtn;

	public GameObject BtnCoinGamble;

	public GameObject BtnEmeraldGamble;

	/// <summary>
	/// Index 0 is the coin-priced button and index 1 the ticket button; SetMyCharacter shows
	/// exactly one of them.
	/// </summary>
	public GameObject[] BtnNormal;

	/// <summary>
	/// Same split for the emerald gamble: index 0 is priced in emeralds, index 1 uses the LV3
	/// ticket.
	/// </summary>
	public GameObject[] BtnSpecial;

	public ImageFontTool CoinCnt;

	public ImageFontTool EmeraldCnt;

	public ImageFontTool Emerald10Cnt;

	/// <summary>
	/// Indexed by GetBtnBuyImgIdx, which returns 0 to 5, so at least six sprites are needed.
	/// </summary>
	public Sprite[] BtnBuyImg;

	/// <summary>
	/// True while the tutorial gamble runs. NetComp reads different result indices while it is set,
	/// and Update clears it after the first single result.
	/// </summary>
	private bool isTutorial;

	public GameObject Tutorial;

	public GameObject Tutorial_Step;

	public Sprite[] CharBlack;

	public Sprite[] CharImg;

	private GameObject[] AuraEffect;

	private GameObject[] RwdLabel;

	/// <summary>
	/// Animated instance of the selected character under MyCharAni; OnBtnChange switches its pose.
	/// </summary>
	private GameObject CurrentCharacter;

	private GameObject characterAnim;

	private GameObject[] Check;

	private int CharStyleCnt;

	private AssetBundle galleryBundle;

	/// <summary>
	/// Ownership cap: a character whose amount reaches this value is left out of every gamble pool.
	/// </summary>
	private int MAXIMUM = 30;

	/// <summary>
	/// Character codes per star grade that gambles can award, filled by getAvailableChracter.
	/// </summary>
	private string[] star1Character;

	private string[] star2Character;

	private string[] star3Character;

	private string[] star4Character;

	/// <summary>
	/// Lookup from character code to CharacterData. Every cast from it assumes the code is present.
	/// </summary>
	private Hashtable characterTable;

	/// <summary>
	/// Lookup from shop item code to ShopItemData, read for the two gamble ticket counts.
	/// </summary>
	private Hashtable ShopItem;

	private string[] characterList;

	/// <summary>
	/// Number of characters, taken from characterTable.Count. It sets the grid size and the array
	/// lengths.
	/// </summary>
	private int noOfItems;

	/// <summary>
	/// Result of the latest single draw; empty means no character could be drawn. Update reads it
	/// to choose the reward to show.
	/// </summary>
	private string WinCharacterCode = string.Empty;

	/// <summary>
	/// Eleven results of a ten-pull, filled by GambleEmerald10 and read by Update when isDone10 is
	/// set.
	/// </summary>
	private string[] WinCharacterCodes = new string[11];

	/// <summary>
	/// Set when a request is sent and cleared by Update on success or error. While it is set,
	/// gamble, buy, info and close clicks are ignored.
	/// </summary>
	private bool isClicked;

	/// <summary>
	/// Set by the network callbacks. Update consumes this flag, isDone10 and isNetErr, acting on
	/// each once and resetting it.
	/// </summary>
	private bool isDone;

	private bool isDone10;

	private bool isNetErr;

	/// <summary>
	/// Passed to the single reward popup. Coin-paid paths set it true and emerald-paid paths set it
	/// false; ticket, tutorial and retry paths leave the last value.
	/// </summary>
	private bool isCoin;

	private bool isUp;

	/// <summary>
	/// Current pose index, 0 to 3, cycled by OnBtnChange.
	/// </summary>
	private int poseNum;

	/// <summary>
	/// Entry point, and the order of its steps matters. The tables must be loaded before
	/// getAvailableChracter counts them, the arrays must exist before the displays are built, and
	/// galleryBundle must be set before SetCharacterList takes sprites from it.
	/// </summary>
	public void SetCharacterShop(bool isTuto, MainScene main, PopupListener l)
	{
		listener = l;
		isTutorial = isTuto;
		user = Singleton<UserPreference>.Instance;
		personal = Singleton<PersonalData>.Instance;
		mainScene = main;
		isDone = false;
		isDone10 = false;
		isClicked = false;
		galleryBundle = AssetBundleManager.GetAssetBundle(ASSET_BUNDLE_GALLERY);
		// The fade runs as a coroutine over the following frames while the rest of setup continues
		// in this call.
		StartCoroutine("Fadein");
		ShopItem = user.GetShopItemTable();
		characterTable = user.GetCharacterTbl();
		// Sets noOfItems from the table size, so it has to follow GetCharacterTbl.
		getAvailableChracter();
		Characters = new GameObject[noOfItems];
		Check = new GameObject[noOfItems];
		AuraEffect = new GameObject[noOfItems];
		RwdLabel = new GameObject[noOfItems];
		CharStyleCnt = noOfItems / 5;
		SetMyCharacter();
		SetCharacterList();
		if (isTutorial)
		{
			Tutorial.SetActive(true);
		}
	}

	/// <summary>
	/// The pools hold every gamble-eligible code per grade. The MAXIMUM filter is applied later, at
	/// draw time, so the pools need no rebuild when ownership changes.
	/// </summary>
	private void getAvailableChracter()
	{
		star1Character = user.GetGamebleChar1Star();
		star2Character = user.GetGamebleChar2Star();
		star3Character = user.GetGamebleChar3Star();
		star4Character = user.GetGamebleChar4Star();
		noOfItems = characterTable.Count;
	}

	/// <summary>
	/// Lowers the overlay alpha by the frame time on each frame, so a fully opaque overlay clears
	/// in about one second (about 60 frames at 60 fps). It then turns the overlay off.
	/// </summary>
	private IEnumerator Fadein()
	{
		FadeIn.active = true;
		CanvasGroup canvasGroup = FadeIn.GetComponent<CanvasGroup>();
		while (canvasGroup.alpha > 0f)
		{
			canvasGroup.alpha -= Time.deltaTime;
			yield return null;
		}
		canvasGroup.interactable = false;
		FadeIn.active = false;
		yield return null;
	}

	public override void Raise()
	{
		listener.Notify(-1, null, null);
	}

	public bool GetIsTutorial()
	{
		return isTutorial;
	}

	/// <summary>
	/// Clears the tutorial flag; only SetCharacterShop sets it.
	/// </summary>
	public void SetIsTutorial()
	{
		isTutorial = false;
	}

	public void OpenCharacterSlide()
	{
	}

	/// <summary>
	/// Finishes network results in the frame loop, because the callbacks only set flags. Each
	/// branch first refreshes the top display and the grid so the new counts sit under the reward
	/// popup. It then ends the wait indicator, opens the popup, and resets its flag and isClicked.
	/// </summary>
	private void Update()
	{
		if (isDone)
		{
			if (!isTutorial)
			{
				// Pairs with the SetPreInventory call made before each paid request. The tutorial
				// request makes no such call, so nothing is logged for it.
				Singleton<WebLogger>.Instance.SendItemLog(user);
				print("?");
			}
			else
			{
				Tutorial.SetActive(false);
				LocalDataManager.SetUITutorial(2);
			}
			// Looked up with the code that was drawn when the request was sent.
			CharacterData<Template> characterData = (CharacterData<Template>)characterTable[WinCharacterCode];
			SetMyCharacter();
			SetCharacterList();
			listener.Notify(Constants.POPUP_CALL_WAIT_END, null, null);
			mainScene.OpenCharacterRwdPopup(characterData, this, isCoin, "CharacterShopPopup");
			isDone = false;
			isClicked = false;
			// Because the flag is cleared only here, NetComp still sees isTutorial as true when
			// the tutorial response arrives.
			isTutorial = false;
		}
		if (isDone10)
		{
			Singleton<WebLogger>.Instance.SendItemLog(user);
			// Eleven entries, one for each code in WinCharacterCodes.
			CharacterData<Template>[] rewards = new CharacterData<Template>[11];
			for (int i = 0; i < 11; i++)
			{
				rewards[i] = (CharacterData<Template>)characterTable[WinCharacterCodes[i]];
			}
			SetMyCharacter();
			SetCharacterList();
			listener.Notify(Constants.POPUP_CALL_WAIT_END, null, null);
			mainScene.OpenCharacterRwd10Popup(rewards, this);
			isDone10 = false;
			isClicked = false;
		}
		// Error path: ends the wait indicator before raising the error popup, and releases the
		// click lock so the user can try again.
		if (isNetErr)
		{
			isNetErr = false;
			isClicked = false;
			listener.Notify(Constants.POPUP_CALL_WAIT_END, null, null);
			listener.Notify(Constants.POPUP_ERROR, null, null);
		}
	}

	/// <summary>
	/// Ignored while a request is pending, so the popup cannot close under an open wait indicator.
	/// </summary>
	public void CloseCharacterPopup()
	{
		if (!isClicked)
		{
			soundMgr.PlayEffectSound("UI_Click01");
			listener.Notify(Constants.POPUP_CLOSE, null, null);
		}
	}

	/// <summary>
	/// Walks the grid content in hierarchy order and sorts objects into the arrays by name: names
	/// starting with Char_ go to Characters, Effect to AuraEffect, RwdLabel to RwdLabel. Each array
	/// needs at least as many slots as there are matching objects, or the indexing throws.
	/// </summary>
	private void SetObject()
	{
		int charCount = 0;
		int effectCount = 0;
		int labelCount = 0;
		Transform[] children = scrollContent.gameObject.GetComponentsInChildren<Transform>();
		for (int i = 0; i < children.Length; i++)
		{
			if (children[i].name.StartsWith("Char_"))
			{
				Characters[charCount] = children[i].gameObject;
				charCount++;
			}
			else if (children[i].name == "Effect")
			{
				AuraEffect[effectCount] = children[i].gameObject;
				effectCount++;
			}
			else if (children[i].name == "RwdLabel")
			{
				RwdLabel[labelCount] = children[i].gameObject;
				labelCount++;
			}
		}
		int checkCount = 0;
		// Second pass over each collected entry, including the entry's own transform, whose name
		// also starts with Char_. Every Check is hidden, and button listeners are replaced rather
		// than added, so repeated calls do not stack handlers.
		for (int j = 0; j < Characters.Length; j++)
		{
			Transform[] charChildren = Characters[j].GetComponentsInChildren<Transform>();
			for (int k = 0; k < charChildren.Length; k++)
			{
				if (charChildren[k].name == "Check")
				{
					Check[checkCount] = charChildren[k].gameObject;
					Check[checkCount].SetActive(false);
					checkCount++;
				}
				else if (charChildren[k].name.StartsWith("Char_"))
				{
					Debug.Log(j);
					Button component = charChildren[k].gameObject.GetComponent<Button>();
					component.onClick.RemoveAllListeners();
					component.onClick.AddListener(delegate
					{
						OnBtnChar("LEBAO_DEFAULT");
					});
				}
			}
		}
	}

	/// <summary>
	/// Removes earlier character instances so that SetMyCharacter can add a fresh one. It matches
	/// the CharAni_ prefix that SetMyCharacter gives each instance; Destroy takes effect at the end
	/// of the frame.
	/// </summary>
	private void DeleteCharAni()
	{
		Transform[] componentsInChildren = MyCharAni.GetComponentsInChildren<Transform>();
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			if (componentsInChildren[i].name.StartsWith("CharAni_"))
			{
				UnityEngine.Object.Destroy(componentsInChildren[i].gameObject);
			}
		}
	}

	/// <summary>
	/// Rebuilds the top area from the currently selected character and refreshes the gamble buttons
	/// and prices. It is called at setup and again after every result.
	/// </summary>
	private void SetMyCharacter()
	{
		string selectCharacter = user.GetSelectCharacter();
		CharacterData<Template> characterData = (CharacterData<Template>)characterTable[selectCharacter];
		DeleteCharAni();
		string selectCode = user.GetSelectCharacter();
		// The bundle name is the code's first character plus the rest up to the first underscore
		// in lower case: "ABC_D" has its underscore at 3, giving "A" + "bc" = "Abc". The code must
		// contain an underscore after its first character; otherwise the Substring length goes
		// negative and throws.
		AssetBundle assetBundle = AssetBundleManager.GetAssetBundle(selectCode.Substring(0, 1) + selectCode.Substring(1, selectCode.IndexOf("_") - 1).ToLower());
		Debug.Log(assetBundle.Contains(selectCode));
		GameObject prefab = assetBundle.LoadAsset(selectCode) as GameObject;
		// The instance is parented, then reset to the local origin and unit scale and sized for
		// the display slot.
		GameObject charAni = UnityEngine.Object.Instantiate(prefab, prefab.transform.position, prefab.transform.rotation);
		charAni.name = "CharAni_" + characterData.GetCode();
		charAni.transform.SetParent(MyCharAni.transform);
		charAni.transform.localPosition = new Vector3(0f, 0f, 0f);
		charAni.transform.localScale = new Vector3(1f, 1f, 1f);
		charAni.GetComponent<RectTransform>().sizeDelta = new Vector2(325f, 364f);
		charAni.GetComponent<Character>().state = Character.State.Default;
		CurrentCharacter = charAni;
		MyChar.SetActive(false);
		MyCharAni.SetActive(true);
		// State "1" marks a limited character; the same test hides the buy button in the grid.
		if (characterData.GetState() == "1")
		{
			TagLimited.SetActive(true);
		}
		else
		{
			TagLimited.SetActive(false);
		}
		MyCharName.text = characterData.GetName();
		MyCharEffect.text = "增加分数 +" + characterData.GetScoreAbility() + "%";
		JsonObject skill = characterData.GetSkill();
		MyCharSkill.text = skill.GetString("skillContent");
		MyStar.SetStar(characterData.GetStarGrade(), 0.5f);
		// This method only hides the two limited-gamble tags; it never shows them again.
		if (!user.GetLimitedCharacter())
		{
			TagLimitedCharacter.SetActive(false);
			TagLimitedCharacter10.SetActive(false);
		}
		// A ticket takes priority: while any remain, the ticket button shows the count. Otherwise
		// the coin button shows the POINT_TYPE_SPECIAL price that OnBtnGambleCoin checks.
		ShopItemData<Template> ticketItem = (ShopItemData<Template>)ShopItem["TICKET_GAMBLE_CHARACTER"];
		if (ticketItem.GetAmount() > 0)
		{
			BtnNormal[0].SetActive(false);
			BtnNormal[1].SetActive(true);
			Transform[] ticketChildren = BtnNormal[1].GetComponentsInChildren<Transform>();
			for (int i = 0; i < ticketChildren.Length; i++)
			{
				if (ticketChildren[i].name == "Ticket")
				{
					ticketChildren[i].gameObject.SetActive(true);
				}
				else if (ticketChildren[i].name == "TicketCnt")
				{
					ticketChildren[i].GetComponent<Text>().text = ticketItem.GetAmount().ToString();
				}
			}
		}
		else
		{
			BtnNormal[0].SetActive(true);
			BtnNormal[1].SetActive(false);
			CoinCnt.SetNumber(POINT_TYPE_SPECIAL);
		}
		// Same logic for the LV3 ticket. The fallback price of 30 matches the emerald threshold in
		// OnBtnGambleCubic.
		ShopItemData<Template> lv3TicketItem = (ShopItemData<Template>)ShopItem["TICKET_GAMBLE_CHARACTER_LV3"];
		if (lv3TicketItem.GetAmount() > 0)
		{
			BtnSpecial[0].SetActive(false);
			BtnSpecial[1].SetActive(true);
			Transform[] lv3TicketChildren = BtnSpecial[1].GetComponentsInChildren<Transform>();
			for (int j = 0; j < lv3TicketChildren.Length; j++)
			{
				if (lv3TicketChildren[j].name == "Ticket")
				{
					lv3TicketChildren[j].gameObject.SetActive(true);
				}
				else if (lv3TicketChildren[j].name == "TicketCnt")
				{
					lv3TicketChildren[j].GetComponent<Text>().text = lv3TicketItem.GetAmount().ToString();
				}
			}
		}
		else
		{
			BtnSpecial[0].SetActive(true);
			BtnSpecial[1].SetActive(false);
			EmeraldCnt.SetNumber(30);
		}
		// Ten-pull price: the same constant that OnBtnGambleCubic10 compares with the emerald
		// balance.
		Emerald10Cnt.SetNumber(POINT_TYPE_4LINE);
	}

	/// <summary>
	/// The row count is noOfItems divided by four, rounded up, so the layout assumes four entries
	/// per row. For example, 10 items give 2 + 1 = 3 rows and a height of 3 cell heights plus 2
	/// spacings. The width is fixed at 700.
	/// </summary>
	private void SetContentHeight()
	{
		int rows = ((noOfItems % 4 <= 0) ? (noOfItems / 4) : (noOfItems / 4 + 1));
		float height = (float)rows * gridLayout.cellSize.y + (float)(rows - 1) * gridLayout.spacing.y;
		scrollContent.sizeDelta = new Vector2(700f, height);
	}

	/// <summary>
	/// Finds old entries by the prefab name. Unity names clones after their source plus "(Clone)",
	/// so entries start with the name of the prefab loaded from ASSET_BUNDLE_CHARACTER, as long as
	/// that path is the prefab's own name.
	/// </summary>
	private void DeleteCharacterList()
	{
		Transform[] componentsInChildren = gridLayout.gameObject.GetComponentsInChildren<Transform>();
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			if (componentsInChildren[i].name.StartsWith(ASSET_BUNDLE_CHARACTER))
			{
				UnityEngine.Object.Destroy(componentsInChildren[i].gameObject);
			}
		}
	}

	/// <summary>
	/// Rebuilds the grid with one entry per index up to noOfItems, in the order given by
	/// user.GetCharacterCode. Each entry is filled by matching its child objects by name.
	/// </summary>
	private void SetCharacterList()
	{
		DeleteCharacterList();
		GameObject prefab = Resources.Load(ASSET_BUNDLE_CHARACTER, typeof(GameObject)) as GameObject;
		for (int i = 0; i < noOfItems; i++)
		{
			// data is declared inside the loop, so each button's lambda captures its own
			// character.
			CharacterData<Template> data = (CharacterData<Template>)characterTable[user.GetCharacterCode(i)];
			GameObject item = UnityEngine.Object.Instantiate(prefab);
			// Reparenting keeps the world scale by adjusting the local one, so the scale is set
			// back to one right after.
			item.transform.SetParent(gridLayout.transform);
			item.transform.localScale = new Vector3(1f, 1f, 1f);
			Button component = item.GetComponent<Button>();
			component.onClick.RemoveAllListeners();
			component.onClick.AddListener(delegate
			{
				OnBtnChar(data.GetCode());
			});
			Transform[] componentsInChildren = item.GetComponentsInChildren<Transform>();
			for (int j = 0; j < componentsInChildren.Length; j++)
			{
				if (componentsInChildren[j].name == "CharName")
				{
					componentsInChildren[j].gameObject.GetComponent<Text>().text = data.GetName();
				}
				else if (componentsInChildren[j].name == "CharacterImg")
				{
					// Owned characters (amount above zero) get their gallery sprite; the others
					// get the "_Lock" sprite of the same name.
					if (data.GetAmount() > 0)
					{
						componentsInChildren[j].gameObject.GetComponent<Image>().sprite = galleryBundle.LoadAsset("CharacterGallery_" + data.GetCode(), typeof(Sprite)) as Sprite;
					}
					else
					{
						componentsInChildren[j].gameObject.GetComponent<Image>().sprite = galleryBundle.LoadAsset("CharacterGallery_" + data.GetCode() + "_Lock", typeof(Sprite)) as Sprite;
					}
				}
				else if (componentsInChildren[j].name == "StarGrade")
				{
					componentsInChildren[j].gameObject.GetComponent<StarArrange>().SetStar(data.GetStarGrade(), 0.5f);
				}
				else if (componentsInChildren[j].name == "Check")
				{
					// The check mark is hidden only for the other characters; the selected one
					// keeps whatever state the prefab gives it.
					if (user.GetSelectCharacter() != data.GetCode())
					{
						componentsInChildren[j].gameObject.SetActive(false);
					}
				}
				else if (componentsInChildren[j].name == "CntNum")
				{
					// Zero and negative amounts both show as 0.
					if (data.GetAmount() <= 0)
					{
						componentsInChildren[j].gameObject.GetComponent<Text>().text = "0";
					}
					else
					{
						componentsInChildren[j].gameObject.GetComponent<Text>().text = data.GetAmount().ToString();
					}
				}
				else if (componentsInChildren[j].name == "TagLimited")
				{
					if (data.GetState() == "1")
					{
						componentsInChildren[j].gameObject.SetActive(true);
					}
					else
					{
						componentsInChildren[j].gameObject.SetActive(false);
					}
				}
				else
				{
					// Every other child name, except Btn_buy, is skipped.
					if (!(componentsInChildren[j].name == "Btn_buy"))
					{
						continue;
					}
					// Buying is offered only below the cap of 30 and only for characters that are
					// not limited. OnBtnCharBuy checks the same 30 again.
					if (data.GetAmount() >= 30 || data.GetState() == "1")
					{
						componentsInChildren[j].gameObject.SetActive(false);
						continue;
					}
					Button buyButton = componentsInChildren[j].gameObject.GetComponent<Button>();
					buyButton.onClick.RemoveAllListeners();
					buyButton.onClick.AddListener(delegate
					{
						OnBtnCharBuy(data.GetCode());
					});
					// The button sprite follows the same grade and amount tiers that OnBtnCharBuy
					// prices.
					componentsInChildren[j].gameObject.GetComponent<Image>().sprite = BtnBuyImg[GetBtnBuyImgIdx(data.GetCode())];
				}
			}
		}
		SetContentHeight();
	}

	/// <summary>
	/// Maps grade and amount to a sprite index. The base is 0, 1, 3 or 4 for grades 1 to 4, and
	/// owning 16 or more adds one. For example, grade 3 with 20 owned gives 4, and grade 2 with 5
	/// owned gives 1. Any other grade returns 0.
	/// </summary>
	private int GetBtnBuyImgIdx(string charcode)
	{
		CharacterData<Template> characterData = (CharacterData<Template>)characterTable[charcode];
		int imgIdx = 0;
		switch (characterData.GetStarGrade())
		{
		case 1:
			if (characterData.GetAmount() >= 16)
			{
				imgIdx = 1;
			}
			else
			{
				imgIdx = 0;
			}
			break;
		case 3:
			if (characterData.GetAmount() >= 16)
			{
				imgIdx = 4;
			}
			else
			{
				imgIdx = 3;
			}
			break;
		case 2:
			if (characterData.GetAmount() >= 16)
			{
				imgIdx = 2;
			}
			else
			{
				imgIdx = 1;
			}
			break;
		case 4:
			if (characterData.GetAmount() >= 16)
			{
				imgIdx = 5;
			}
			else
			{
				imgIdx = 4;
			}
			break;
		}
		return imgIdx;
	}

	/// <summary>
	/// Opens the info popup for the code; blocked while a request is pending. The code must exist
	/// in characterTable.
	/// </summary>
	public void OnBtnChar(string code)
	{
		if (isClicked)
		{
			return;
		}
		Singleton<SoundManager>.Instance.PlayEffectSound("UI_Click01");
		CharacterData<Template> charData = (CharacterData<Template>)characterTable[code];
		mainScene.OpenCharacterInfoPopup(charData, this);
	}

	/// <summary>
	/// Prices a direct purchase from grade and amount. Grades 1 and 3 cost 100 below 16 owned and
	/// POINT_TYPE_4LINE from 16; grades 2 and 4 cost POINT_TYPE_4LINE and POINT_TYPE_SPECIAL.
	/// Grades above 2 pay in emeralds and all others in coins; any other grade keeps price 0. For
	/// example, grade 3 with 10 owned sends tag BUY_CHARACTER_EMERALD_100.
	/// </summary>
	public void OnBtnCharBuy(string code)
	{
		if (isClicked)
		{
			return;
		}
		Singleton<SoundManager>.Instance.PlayEffectSound("UI_Click01");
		CharacterData<Template> characterData = (CharacterData<Template>)characterTable[code];
		if (characterData.GetAmount() < 30)
		{
			int price = 0;
			switch (characterData.GetStarGrade())
			{
			case 1:
			case 3:
				if (characterData.GetAmount() >= 16)
				{
					price = POINT_TYPE_4LINE;
				}
				else
				{
					price = 100;
				}
				break;
			case 2:
			case 4:
				if (characterData.GetAmount() >= 16)
				{
					price = POINT_TYPE_SPECIAL;
				}
				else
				{
					price = POINT_TYPE_4LINE;
				}
				break;
			}
			if (characterData.GetStarGrade() > 2)
			{
				BuyCharacter("EMERALD", price, code);
			}
			else
			{
				BuyCharacter("COIN", price, code);
			}
		}
		else
		{
			// At the cap, the listener gets code 14 with the text under the "message" key.
			JsonObject message = new JsonObject();
			message.Put("message", "无法继续拥有。");
			listener.Notify(14, message, null);
		}
	}

	/// <summary>
	/// Checks the balance for the currency and stores the code as WinCharacterCode, so Update later
	/// shows it as the reward. It then locks clicks and sends request type 3 with a tag built from
	/// currency and price. An empty code produces a message instead, and a click that arrives while
	/// locked is dropped with no message.
	/// </summary>
	private void BuyCharacter(string type, int price, string code)
	{
		switch (type)
		{
		case "COIN":
			if (user.GetCoin() >= price)
			{
				WinCharacterCode = code;
				if (WinCharacterCode.Length > 0)
				{
					if (isClicked)
					{
						break;
					}
					isClicked = true;
					isCoin = true;
					// The wait indicator starts before the request; Update ends it on success or
					// on error.
					listener.Notify(Constants.POPUP_CALL_WAIT_START, null, null);
					Singleton<WebLogger>.Instance.SetPreInventory("ItemPurchase", "BUY_CHARACTER_1", user);
					netMgr.Req_GambleCharacter(3, "BUY_CHARACTER_" + type + "_" + price, WinCharacterCode, this);
				}
				else
				{
					JsonObject message = new JsonObject();
					message.Put("message", "没有字符可用。");
					listener.Notify(14, message, null);
				}
			}
			else
			{
				// A coin shortfall is reported as a text message with code 15, while the emerald
				// branch raises POPUP_CALL_LACK_EMERALD instead.
				JsonObject message = new JsonObject();
				message.Put("message", "金币不足。");
				listener.Notify(15, message, null);
			}
			break;
		case "EMERALD":
			if (user.GetEmerald() >= price)
			{
				WinCharacterCode = code;
				if (WinCharacterCode.Length > 0)
				{
					if (isClicked)
					{
						break;
					}
					isClicked = true;
					isCoin = false;
					listener.Notify(Constants.POPUP_CALL_WAIT_START, null, null);
					Singleton<WebLogger>.Instance.SetPreInventory("ItemPurchase", "BUY_CHARACTER_2", user);
					netMgr.Req_GambleCharacter(3, "BUY_CHARACTER_" + type + "_" + price, WinCharacterCode, this);
				}
				else
				{
					JsonObject message = new JsonObject();
					message.Put("message", "没有字符可用。");
					listener.Notify(14, message, null);
				}
			}
			else
			{
				listener.Notify(Constants.POPUP_CALL_LACK_EMERALD, null, null);
			}
			break;
		}
	}

	/// <summary>
	/// Stores the server's item and inventory results in PersonalData, reading dateTime from the
	/// root object, then sets a flag for Update. The result indices depend on the request: the
	/// tutorial request reads results 1 and 2, other single requests read 2 and 3, and the ten-pull
	/// reads 12 and 13.
	/// </summary>
	public void NetComp(int type, Json data)
	{
		switch (type)
		{
		case PROTOCOL.REQ_GAMBLE_CHARACTER:
			if (isTutorial)
			{
				print("tutorial");
				personal.SetMyItem(((JsonObject)data).GetString("dateTime"), netMgr.getResult(data, 1));
				personal.SetMyInven(netMgr.getResult(data, 2));
			}
			else
			{
				personal.SetMyItem(((JsonObject)data).GetString("dateTime"), netMgr.getResult(data, 2));
				personal.SetMyInven(netMgr.getResult(data, 3));
			}
			isDone = true;
			break;
		case PROTOCOL.REQ_GAMBLE_CHARACTER10:
			personal.SetMyItem(((JsonObject)data).GetString("dateTime"), netMgr.getResult(data, 12));
			personal.SetMyInven(netMgr.getResult(data, 13));
			isDone10 = true;
			break;
		}
	}

	/// <summary>
	/// Only the two gamble protocols are handled here, and the flag is acted on in Update.
	/// </summary>
	public void OnNetError(int type)
	{
		switch (type)
		{
		case PROTOCOL.REQ_GAMBLE_CHARACTER:
		case PROTOCOL.REQ_GAMBLE_CHARACTER10:
			isNetErr = true;
			break;
		}
	}

	/// <summary>
	/// Draws one code for a coin gamble from grades 1 to 3 and leaves it in WinCharacterCode. Each
	/// pool keeps only characters below MAXIMUM. If all three pools are empty, the result stays
	/// empty and callers show the no-character message.
	/// </summary>
	private void GambleCoin()
	{
		WinCharacterCode = string.Empty;
		ArrayList star1List = new ArrayList();
		for (int i = 0; i < star1Character.Length; i++)
		{
			CharacterData<Template> characterData = (CharacterData<Template>)characterTable[star1Character[i]];
			if (characterData.GetAmount() < MAXIMUM)
			{
				star1List.Add(characterData.GetCode());
			}
		}
		ArrayList star2List = new ArrayList();
		for (int j = 0; j < star2Character.Length; j++)
		{
			CharacterData<Template> characterData = (CharacterData<Template>)characterTable[star2Character[j]];
			if (characterData.GetAmount() < MAXIMUM)
			{
				star2List.Add(characterData.GetCode());
			}
		}
		ArrayList star3List = new ArrayList();
		for (int k = 0; k < star3Character.Length; k++)
		{
			CharacterData<Template> characterData = (CharacterData<Template>)characterTable[star3Character[k]];
			if (characterData.GetAmount() < MAXIMUM)
			{
				star3List.Add(characterData.GetCode());
			}
		}
		if (star1List.Count <= 0 && star2List.Count <= 0 && star3List.Count <= 0)
		{
			WinCharacterCode = string.Empty;
			return;
		}
		// Rolls 0 to 99 against the cumulative thresholds GetProbCoin(0) and GetProbCoin(1): below
		// the first picks grade 1, below the second grade 2, otherwise grade 3. For example, with
		// thresholds 60 and 90, a roll of 75 picks grade 2. A tier with an empty pool leaves the
		// code empty and the loop rolls again; otherwise a code is picked uniformly from the pool.
		while (WinCharacterCode.Length <= 0)
		{
			int roll = UnityEngine.Random.Range(0, 100);
			if (roll >= 0 && roll < user.GetProbCoin(0))
			{
				if (star1List.Count > 0)
				{
					int index = UnityEngine.Random.Range(0, star1List.Count);
					WinCharacterCode = star1List.ToArray()[index].ToString();
				}
				else
				{
					WinCharacterCode = string.Empty;
				}
			}
			else if (roll >= user.GetProbCoin(0) && roll < user.GetProbCoin(1))
			{
				if (star2List.Count > 0)
				{
					int index = UnityEngine.Random.Range(0, star2List.Count);
					WinCharacterCode = star2List.ToArray()[index].ToString();
				}
				else
				{
					WinCharacterCode = string.Empty;
				}
			}
			else if (star3List.Count > 0)
			{
				int index = UnityEngine.Random.Range(0, star3List.Count);
				WinCharacterCode = star3List.ToArray()[index].ToString();
			}
			else
			{
				WinCharacterCode = string.Empty;
			}
		}
	}

	/// <summary>
	/// Same draw as GambleCoin, but over grades 2 to 4 with the GetProbEmerald thresholds. Used by
	/// the emerald gamble and its retry.
	/// </summary>
	private void GambleEmerald()
	{
		WinCharacterCode = string.Empty;
		ArrayList star2List = new ArrayList();
		for (int i = 0; i < star2Character.Length; i++)
		{
			CharacterData<Template> characterData = (CharacterData<Template>)characterTable[star2Character[i]];
			if (characterData.GetAmount() < MAXIMUM)
			{
				star2List.Add(characterData.GetCode());
			}
		}
		ArrayList star3List = new ArrayList();
		for (int j = 0; j < star3Character.Length; j++)
		{
			CharacterData<Template> characterData = (CharacterData<Template>)characterTable[star3Character[j]];
			if (characterData.GetAmount() < MAXIMUM)
			{
				star3List.Add(characterData.GetCode());
			}
		}
		ArrayList star4List = new ArrayList();
		for (int k = 0; k < star4Character.Length; k++)
		{
			CharacterData<Template> characterData = (CharacterData<Template>)characterTable[star4Character[k]];
			if (characterData.GetAmount() < MAXIMUM)
			{
				star4List.Add(characterData.GetCode());
			}
		}
		if (star2List.Count <= 0 && star3List.Count <= 0 && star4List.Count <= 0)
		{
			WinCharacterCode = string.Empty;
			return;
		}
		while (WinCharacterCode.Length <= 0)
		{
			int roll = UnityEngine.Random.Range(0, 100);
			Debug.Log("firstratio : " + roll);
			if (roll >= 0 && roll < user.GetProbEmerald(0))
			{
				if (star2List.Count > 0)
				{
					int index = UnityEngine.Random.Range(0, star2List.Count);
					WinCharacterCode = star2List.ToArray()[index].ToString();
				}
				else
				{
					WinCharacterCode = string.Empty;
				}
			}
			else if (roll >= user.GetProbEmerald(0) && roll < user.GetProbEmerald(1))
			{
				if (star3List.Count > 0)
				{
					int index = UnityEngine.Random.Range(0, star3List.Count);
					WinCharacterCode = star3List.ToArray()[index].ToString();
				}
				else
				{
					WinCharacterCode = string.Empty;
				}
			}
			else if (star4List.Count > 0)
			{
				int index = UnityEngine.Random.Range(0, star4List.Count);
				WinCharacterCode = star4List.ToArray()[index].ToString();
			}
			else
			{
				WinCharacterCode = string.Empty;
			}
		}
	}

	/// <summary>
	/// One draw of a ten-pull: the same pools as GambleEmerald, with thresholds from
	/// GetProbEmerald10. Amounts do not change between the eleven calls, so the same code can be
	/// drawn more than once.
	/// </summary>
	private void GambleEmerald1of10()
	{
		WinCharacterCode = string.Empty;
		ArrayList star2List = new ArrayList();
		for (int i = 0; i < star2Character.Length; i++)
		{
			CharacterData<Template> characterData = (CharacterData<Template>)characterTable[star2Character[i]];
			if (characterData.GetAmount() < MAXIMUM)
			{
				star2List.Add(characterData.GetCode());
			}
		}
		ArrayList star3List = new ArrayList();
		for (int j = 0; j < star3Character.Length; j++)
		{
			CharacterData<Template> characterData = (CharacterData<Template>)characterTable[star3Character[j]];
			if (characterData.GetAmount() < MAXIMUM)
			{
				star3List.Add(characterData.GetCode());
			}
		}
		ArrayList star4List = new ArrayList();
		for (int k = 0; k < star4Character.Length; k++)
		{
			CharacterData<Template> characterData = (CharacterData<Template>)characterTable[star4Character[k]];
			if (characterData.GetAmount() < MAXIMUM)
			{
				star4List.Add(characterData.GetCode());
			}
		}
		if (star2List.Count <= 0 && star3List.Count <= 0 && star4List.Count <= 0)
		{
			WinCharacterCode = string.Empty;
			return;
		}
		while (WinCharacterCode.Length <= 0)
		{
			int roll = UnityEngine.Random.Range(0, 100);
			Debug.Log("firstratio : " + roll);
			if (roll >= 0 && roll < user.GetProbEmerald10(0))
			{
				if (star2List.Count > 0)
				{
					int index = UnityEngine.Random.Range(0, star2List.Count);
					WinCharacterCode = star2List.ToArray()[index].ToString();
				}
				else
				{
					WinCharacterCode = string.Empty;
				}
			}
			else if (roll >= user.GetProbEmerald10(0) && roll < user.GetProbEmerald10(1))
			{
				if (star3List.Count > 0)
				{
					int index = UnityEngine.Random.Range(0, star3List.Count);
					WinCharacterCode = star3List.ToArray()[index].ToString();
				}
				else
				{
					WinCharacterCode = string.Empty;
				}
			}
			else if (star4List.Count > 0)
			{
				int index = UnityEngine.Random.Range(0, star4List.Count);
				WinCharacterCode = star4List.ToArray()[index].ToString();
			}
			else
			{
				WinCharacterCode = string.Empty;
			}
		}
	}

	/// <summary>
	/// Fills all eleven slots. WinCharacterCode is left holding the eleventh draw, and that value
	/// is what the callers test for emptiness.
	/// </summary>
	private void GambleEmerald10()
	{
		for (int i = 0; i < 11; i++)
		{
			GambleEmerald1of10();
			WinCharacterCodes[i] = WinCharacterCode;
		}
	}

	/// <summary>
	/// Ticket draw: picks uniformly among grade 3 characters below MAXIMUM, or leaves the code
	/// empty if none qualify.
	/// </summary>
	private void GambleLV3()
	{
		WinCharacterCode = string.Empty;
		ArrayList star3List = new ArrayList();
		for (int i = 0; i < star3Character.Length; i++)
		{
			CharacterData<Template> characterData = (CharacterData<Template>)characterTable[star3Character[i]];
			if (characterData.GetAmount() < MAXIMUM)
			{
				star3List.Add(characterData.GetCode());
			}
		}
		if (star3List.Count > 0)
		{
			while (WinCharacterCode.Length <= 0)
			{
				int index = UnityEngine.Random.Range(0, star3List.Count);
				WinCharacterCode = star3List.ToArray()[index].ToString();
			}
		}
		else
		{
			WinCharacterCode = string.Empty;
		}
	}

	/// <summary>
	/// Tutorial gamble with request type 0 and no ticket or balance check. NetComp reads the
	/// response with the tutorial indices because isTutorial is still set.
	/// </summary>
	public void OnBtnGambleTutorial()
	{
		Singleton<SoundManager>.Instance.PlayEffectSound("UI_Click01");
		GambleCoin();
		if (WinCharacterCode.Length > 0)
		{
			if (!isClicked)
			{
				isClicked = true;
				listener.Notify(Constants.POPUP_CALL_WAIT_START, null, null);
				netMgr.Req_GambleCharacter(0, "GAMBLE_CHARACTER_3", WinCharacterCode, this);
			}
		}
		else
		{
			JsonObject message = new JsonObject();
			message.Put("message", "没有字符可用。");
			listener.Notify(14, message, null);
		}
	}

	/// <summary>
	/// A ticket is used first if any remains; otherwise the gamble needs at least
	/// POINT_TYPE_SPECIAL coins. Both paths send request type 3 and differ only in the tag and in
	/// the coin path setting isCoin.
	/// </summary>
	public void OnBtnGambleCoin()
	{
		Singleton<SoundManager>.Instance.PlayEffectSound("UI_Click01");
		ShopItemData<Template> ticketItem = (ShopItemData<Template>)ShopItem["TICKET_GAMBLE_CHARACTER"];
		if (ticketItem.GetAmount() > 0)
		{
			GambleCoin();
			if (WinCharacterCode.Length > 0)
			{
				if (isClicked)
				{
					return;
				}
				isClicked = true;
				listener.Notify(Constants.POPUP_CALL_WAIT_START, null, null);
				Singleton<WebLogger>.Instance.SetPreInventory("ItemPurchase", "GAMBLE_CHARACTER_3", user);
				netMgr.Req_GambleCharacter(3, "GAMBLE_CHARACTER_3", WinCharacterCode, this);
			}
			else
			{
				JsonObject message = new JsonObject();
				message.Put("message", "没有字符可用。");
				listener.Notify(14, message, null);
			}
		}
		else if (user.GetCoin() >= POINT_TYPE_SPECIAL)
		{
			GambleCoin();
			if (WinCharacterCode.Length > 0)
			{
				if (isClicked)
				{
					return;
				}
				isClicked = true;
				isCoin = true;
				listener.Notify(Constants.POPUP_CALL_WAIT_START, null, null);
				Singleton<WebLogger>.Instance.SetPreInventory("ItemPurchase", "GAMBLE_CHARACTER_1", user);
				netMgr.Req_GambleCharacter(3, "GAMBLE_CHARACTER_1", WinCharacterCode, this);
			}
			else
			{
				JsonObject message = new JsonObject();
				message.Put("message", "没有字符可用。");
				listener.Notify(14, message, null);
			}
		}
		else
		{
			JsonObject message = new JsonObject();
			message.Put("message", "金币不足。");
			listener.Notify(15, message, null);
		}
	}

	/// <summary>
	/// Emerald-side gamble. The LV3 ticket draws only grade 3 through GambleLV3; without a ticket,
	/// 30 or more emeralds run the weighted GambleEmerald draw.
	/// </summary>
	public void OnBtnGambleCubic()
	{
		Singleton<SoundManager>.Instance.PlayEffectSound("UI_Click01");
		ShopItemData<Template> ticketItem = (ShopItemData<Template>)ShopItem["TICKET_GAMBLE_CHARACTER_LV3"];
		if (ticketItem.GetAmount() > 0)
		{
			GambleLV3();
			if (WinCharacterCode.Length > 0)
			{
				if (isClicked)
				{
					return;
				}
				isClicked = true;
				listener.Notify(Constants.POPUP_CALL_WAIT_START, null, null);
				Singleton<WebLogger>.Instance.SetPreInventory("ItemPurchase", "GAMBLE_CHARACTER_5", user);
				netMgr.Req_GambleCharacter(3, "GAMBLE_CHARACTER_5", WinCharacterCode, this);
			}
			else
			{
				JsonObject message = new JsonObject();
				message.Put("message", "没有字符可用。");
				listener.Notify(14, message, null);
			}
		}
		else if (user.GetEmerald() >= 30)
		{
			GambleEmerald();
			if (WinCharacterCode.Length > 0)
			{
				if (isClicked)
				{
					return;
				}
				isClicked = true;
				isCoin = false;
				listener.Notify(Constants.POPUP_CALL_WAIT_START, null, null);
				Singleton<WebLogger>.Instance.SetPreInventory("ItemPurchase", "GAMBLE_CHARACTER_2", user);
				netMgr.Req_GambleCharacter(3, "GAMBLE_CHARACTER_2", WinCharacterCode, this);
			}
			else
			{
				JsonObject message = new JsonObject();
				message.Put("message", "没有字符可用。");
				listener.Notify(14, message, null);
			}
		}
		else
		{
			listener.Notify(Constants.POPUP_CALL_LACK_EMERALD, null, null);
		}
	}

	/// <summary>
	/// Repeats a single gamble in the currency chosen by the parameter: coins need 450 and use
	/// GambleCoin, emeralds need 26 and use GambleEmerald. The parameter shadows the isCoin field,
	/// which this method leaves unchanged.
	/// </summary>
	public void GambleRetry(bool isCoin)
	{
		if (isCoin)
		{
			if (user.GetCoin() >= 450)
			{
				GambleCoin();
				if (WinCharacterCode.Length > 0)
				{
					if (isClicked)
					{
						return;
					}
					isClicked = true;
					listener.Notify(Constants.POPUP_CALL_WAIT_START, null, null);
					Singleton<WebLogger>.Instance.SetPreInventory("ItemPurchase", "GAMBLE_CHARACTER_8", user);
					netMgr.Req_GambleCharacter(3, "GAMBLE_CHARACTER_8", WinCharacterCode, this);
				}
				else
				{
					JsonObject message = new JsonObject();
					message.Put("message", "没有字符可用。");
					listener.Notify(14, message, null);
				}
			}
			else
			{
				JsonObject message = new JsonObject();
				message.Put("message", "金币不足。");
				listener.Notify(15, message, null);
			}
		}
		else if (user.GetEmerald() >= 26)
		{
			GambleEmerald();
			if (WinCharacterCode.Length > 0)
			{
				if (isClicked)
				{
					return;
				}
				isClicked = true;
				listener.Notify(Constants.POPUP_CALL_WAIT_START, null, null);
				Singleton<WebLogger>.Instance.SetPreInventory("ItemPurchase", "GAMBLE_CHARACTER_4", user);
				netMgr.Req_GambleCharacter(3, "GAMBLE_CHARACTER_4", WinCharacterCode, this);
			}
			else
			{
				JsonObject message = new JsonObject();
				message.Put("message", "没有字符可用。");
				listener.Notify(14, message, null);
			}
		}
		else
		{
			listener.Notify(Constants.POPUP_CALL_LACK_EMERALD, null, null);
		}
	}

	/// <summary>
	/// Ten-pull paid in emeralds, needing POINT_TYPE_4LINE or more. All eleven codes go to the
	/// server in one Req_GambleCharacter10 request, which NetComp answers under
	/// REQ_GAMBLE_CHARACTER10.
	/// </summary>
	public void OnBtnGambleCubic10()
	{
		Singleton<SoundManager>.Instance.PlayEffectSound("UI_Click01");
		ShopItemData<Template> ticketItem = (ShopItemData<Template>)ShopItem["TICKET_GAMBLE_CHARACTER_LV3"];
		if (user.GetEmerald() >= POINT_TYPE_4LINE)
		{
			GambleEmerald10();
			if (WinCharacterCode.Length <= 0)
			{
				JsonObject message = new JsonObject();
				message.Put("message", "没有字符可用。");
				listener.Notify(14, message, null);
			}
			else if (!isClicked)
			{
				isClicked = true;
				listener.Notify(Constants.POPUP_CALL_WAIT_START, null, null);
				Singleton<WebLogger>.Instance.SetPreInventory("ItemPurchase", "GAMBLE_CHARACTER_6", user);
				netMgr.Req_GambleCharacter10("GAMBLE_CHARACTER_6", WinCharacterCodes, this);
			}
		}
		else
		{
			listener.Notify(Constants.POPUP_CALL_LACK_EMERALD, null, null);
		}
	}

	/// <summary>
	/// Repeat ten-pull that needs 270 emeralds and uses its own tag; otherwise it matches
	/// OnBtnGambleCubic10.
	/// </summary>
	public void GambleRetry10()
	{
		if (user.GetEmerald() >= 270)
		{
			GambleEmerald10();
			if (WinCharacterCode.Length <= 0)
			{
				JsonObject message = new JsonObject();
				message.Put("message", "没有字符可用。");
				listener.Notify(14, message, null);
			}
			else if (!isClicked)
			{
				isClicked = true;
				listener.Notify(Constants.POPUP_CALL_WAIT_START, null, null);
				Singleton<WebLogger>.Instance.SetPreInventory("ItemPurchase", "GAMBLE_CHARACTER_7", user);
				netMgr.Req_GambleCharacter10("GAMBLE_CHARACTER_7", WinCharacterCodes, this);
			}
		}
		else
		{
			listener.Notify(Constants.POPUP_CALL_LACK_EMERALD, null, null);
		}
	}

	public void SetNewCharacter()
	{
		StartCoroutine("SetCharacter");
	}

	/// <summary>
	/// Loads the selected character's asset from the user's character bundle, prefixes its name
	/// with CharAni_ and hands it to UserPreference. The loaded asset itself is renamed; no
	/// instance is created here.
	/// </summary>
	private IEnumerator SetCharacter()
	{
		Debug.Log("SetCharacter");
		AssetBundle bundle = user.GetCharacterBundle();
		string defaultChar = user.GetSelectCharacter();
		Debug.Log(bundle.Contains(defaultChar));
		characterAnim = (bundle.LoadAsset(defaultChar) as GameObject);
		characterAnim.name = "CharAni_" + characterAnim.name;
		user.SetCharacterAnim(characterAnim);
		yield return null;
	}

	/// <summary>
	/// Toggles the list between up and down, turning SlideCover on in both directions. Going up
	/// hides the touch hint; going down hides the big slide button.
	/// </summary>
	public void OnBtnSlide()
	{
		Singleton<SoundManager>.Instance.PlayEffectSound("UI_Click01");
		isUp = !isUp;
		if (isUp)
		{
			SlideCover.SetActive(true);
			touchMent.SetActive(false);
			SlideAnim.Play("CharactertListSlide");
		}
		else
		{
			slideBigBtn.SetActive(false);
			SlideCover.SetActive(true);
			SlideAnim.Play("CharactertListSlideDown");
		}
	}

	/// <summary>
	/// Always slides the list down and sets isUp to false, whatever state it was in.
	/// </summary>
	public void OnBtnSlideBig()
	{
		Singleton<SoundManager>.Instance.PlayEffectSound("UI_Click01");
		isUp = false;
		slideBigBtn.SetActive(false);
		SlideCover.SetActive(true);
		SlideAnim.Play("CharactertListSlideDown");
	}

	/// <summary>
	/// Cycles Default, Clear, Fail, Provoke and back, with 3 wrapping to 0, then restarts the
	/// animation in the new pose. It needs CurrentCharacter, which SetMyCharacter creates.
	/// </summary>
	public void OnBtnChange()
	{
		Singleton<SoundManager>.Instance.PlayEffectSound("UI_Click01");
		poseNum++;
		if (poseNum == 4)
		{
			poseNum = 0;
		}
		switch (poseNum)
		{
		case 0:
			CurrentCharacter.GetComponent<Character>().state = Character.State.Default;
			break;
		case 1:
			CurrentCharacter.GetComponent<Character>().state = Character.State.Clear;
			break;
		case 2:
			CurrentCharacter.GetComponent<Character>().state = Character.State.Fail;
			break;
		case 3:
			CurrentCharacter.GetComponent<Character>().state = Character.State.Provoke;
			break;
		default:
			CurrentCharacter.GetComponent<Character>().state = Character.State.Default;
			break;
		}
		CurrentCharacter.GetComponent<Character>().StartAnimation();
	}
}
