/*
 * Handles one card of a character reward popup. SetCharacter stores the character, its star count
 * and the owning popup, and picks normal or special visuals. OpenCharacter flips the card and
 * loads the gallery image. StartStarAnimation begins the star animation and a stardust spray every
 * frame. Taps go through OpenDetail, which opens a closed card and reports it to the popup, or
 * asks the popup for details once the card is open.
 */
using UnityEngine;
using UnityEngine.UI;
using TORLATIA;
using TORLATIA.Lang;

public class RewardCharacter : Context {
	public GameObject character;
	public GameObject backLight;
	public GameObject effectBase;
	public GameObject tagLimited;
	
	public Image starImg;
	public Image stageImg;
	
	public Sprite[] stars;
	public Sprite[] stages;
	
	public Animator Detail;
	public Animator Star;

    private XObjectPool starDustPool;
    
    private GameObject characterObj;
    private string characterCode;
    private int starCnt;
    private bool isStarDust = false;
    private CharRwd10Popup daddy;
    
    private int curIdx;
    private bool isOpen;
    
    public Image coverImg;
    public Sprite[] covers;
    
	public void SetCharacter(int idx, GameObject obj, string code, int cnt, bool isLimited, CharRwd10Popup pop){
        curIdx = idx;
	    characterObj = obj;
	    characterCode = code;
	    starCnt = cnt;
	    
	    // More than three stars selects the second sprite set, the back light and the special
	    // stardust prefab; otherwise index 0 and the plain prefab are used. Each pool holds 60
	    // objects named after the card index.
	    if (starCnt > 3){
	        backLight.SetActive(true);
	        starImg.sprite = stars[1];
	        stageImg.sprite = stages[1];
	        coverImg.sprite = covers[1];
	        starDustPool = new XObjectPool(LoadPrefabs("StardustSpecial"), 60, "starDust_" + idx);
	    } else {
	        backLight.SetActive(false);
	        starImg.sprite = stars[0];
	        stageImg.sprite = stages[0];
	        coverImg.sprite = covers[0];
    	    starDustPool = new XObjectPool(LoadPrefabs("Stardust"), 60, "starDust_" + idx);
	    }
	    
	    daddy = pop;
	    isOpen = false;
	}
	
	public void SetCover(){
    }
	
	public void StartDetail(){
	    gameObject.SetActive(true);
	}
	
	public void OpenCharacter(){
	    Detail.Play("Gamble10Open");
	    character.SetActive(true);
	    characterObj.transform.parent = character.transform;
	    characterObj.transform.localPosition = new Vector3(0, 0, 0);
	    
	    // Loads the sprite from the code's prefix before the first underscore. For example, code
	    // "A_2" loads "Character/CharacterGallery_A_L1".
	    characterObj.GetComponent<Image>().sprite = Resources.Load("Character/CharacterGallery_" + characterCode.Substring(0, characterCode.IndexOf('_')) + "_L1", typeof(Sprite)) as Sprite;
	    characterObj.GetComponent<RectTransform>().sizeDelta = new Vector2(300, 330);
	    characterObj.transform.localScale = new Vector3(1, 1, 1);
	    
	    isOpen = true;
	}
	
	public void StartStarAnimation(){
	    Star.Play("Star" + starCnt);
	    isStarDust = true;
	}
	
	void Update () {
	    // While the flag is set, spawns one pooled stardust each frame at a random spot with x
	    // from -250 to 249 and y from -250 to 299. Each gets a random tilt of up to 45 degrees and
	    // a scale from 0.5 to 1.2.
	    if (isStarDust){
    	    GameObject temp = starDustPool.ActivateObj();
    		temp.GetComponent<Effect>().SetPool(starDustPool, true);
    		
    		temp.transform.SetParent(effectBase.transform);
    		temp.transform.localPosition = new Vector3(Random.Range(-250, 250), Random.Range(-250, 300), 0);
    		
    	    temp.transform.Rotate(0, 0,Random.Range(0f, 45f));
    	    float size = Random.Range(0.5f, 1.2f);
    		temp.transform.localScale = new Vector3(size, size, size);
	    }
	}
	
	public void OpenDetail(){
	    Singleton<SoundManager>.Instance.PlayEffectSound("UI_Click01");
	    // The first tap opens the card and notifies the popup. Later taps ask the popup to show
	    // details for this card's index.
	    if (isOpen){
    	    daddy.OpenDetail(curIdx);
	    } else {
            OpenCharacter();
	        daddy.OpenOne();
	    }
	}
	
	public void OpenForce(){
	    if (!isOpen){
            OpenCharacter();
	        daddy.OpenOne();
	    }
	}
}
