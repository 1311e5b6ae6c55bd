/*
 * Shows the player's selected character on the stage screen. Start loads it, and SetMyCharacter()
 * or ResetCharacter load it again. Each load destroys the old CharAni_ children, instantiates the
 * selected character under the holder and registers it with UserPreference. It then either
 * animates it or leaves it hidden for AppearCharacter. For appear to affect a load,
 * SetMyCharacter(d, appear, l) must be called before that load runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TORLATIA.Net.JsonBase;

public class StageMyCharacter : Context
{
    PopupListener listener;

    public GameObject character;
    GameObject characterObj;

    UserPreference user;

    StageData<Template> data;

    bool isAppear;
    GameObject reChacracter;

    void Start()
    {
        // LoadCharacter reads user, so it is set here before the first load is started.
        user = Singleton<UserPreference>.Instance;
        StartCoroutine("SetCharacter");
    }

    public void SetMyCharacter(StageData<Template> d, bool appear, PopupListener l)
    {
        listener = l;
        data = d;
        isAppear = appear;
    }

    public void SetMyCharacter()
    {
        StartCoroutine("SetCharacter");
    }

    IEnumerator SetCharacter()
    {
        yield return StartCoroutine("LoadCharacter");

        yield return null;
    }

    //교체될 캐릭터를 로드한다.
    IEnumerator LoadCharacter()
    {
        Debug.Log("LoadChracter");
        //현재 보여지는 캐릭터를 삭제한다.
        DeleteCharAnim();

        string defaultChar = user.GetSelectCharacter();

        // Same bundle naming as the reward popup: first character plus the rest up to the first
        // underscore in lower case.
        AssetBundle charBundle = AssetBundleManager.GetAssetBundle(defaultChar.Substring(0, 1) + defaultChar.Substring(1, defaultChar.IndexOf("_") - 1).ToLower());

        Debug.Log(charBundle.Contains(defaultChar));

        characterObj = Instantiate(charBundle.LoadAsset(defaultChar)) as GameObject;
        user.SetCharacterAnim(characterObj);

        // DeleteCharAnim looks for this prefix, so the next load removes this object.
        characterObj.name = "CharAni_" + characterObj.name;
        characterObj.transform.SetParent(character.transform);
        characterObj.transform.localPosition = new Vector3(0, 0, 0);
        characterObj.transform.localScale = new Vector3(1, 1, 1);

        characterObj.GetComponent<RectTransform>().sizeDelta = new Vector2(139, 155);

        // As the first sibling, it is drawn behind the holder's other children.
        characterObj.transform.SetAsFirstSibling();

        // isAppear is cleared after one use, so only that load hides the character; later loads
        // animate it at once.
        if (isAppear)
        {
            characterObj.SetActive(false);
            isAppear = false;
        }
        else
        {
            characterObj.GetComponent<Character>().state = global::Character.State.Default;
            characterObj.GetComponent<Character>().StartAnimation();
        }

        yield return null;
    }

    /// <summary>
    /// Loads like LoadCharacter, but takes the bundle from UserPreference, keeps the instance in
    /// reChacracter without the CharAni_ prefix and always plays the default state.
    /// </summary>
    IEnumerator ReloadCharacter()
    {
        Debug.Log("ReloadCharacter");

        DeleteCharAnim();

        AssetBundle charBundle = user.GetCharacterBundle();

        string defaultChar = user.GetSelectCharacter();

        reChacracter = Instantiate(charBundle.LoadAsset(defaultChar)) as GameObject;
        
        reChacracter.transform.SetParent(character.transform);
        reChacracter.transform.localPosition = new Vector3(0, 0, 0);
        reChacracter.transform.localScale = new Vector3(1, 1, 1);

        reChacracter.GetComponent<RectTransform>().sizeDelta = new Vector2(139, 155);

        reChacracter.transform.SetAsFirstSibling();

        reChacracter.GetComponent<Character>().state = global::Character.State.Default;
        reChacracter.GetComponent<Character>().StartAnimation();
        
        Debug.Log(reChacracter);

        yield return null;
    }

    public void AppearCharacter()
    {
        // characterObj is the instance from the most recent LoadCharacter run.
        characterObj.SetActive(true);
        characterObj.GetComponent<Character>().state = global::Character.State.Appear;
        characterObj.GetComponent<Character>().StartAnimation();
    }

    //현재 보여지는 캐릭터 삭제하기
    void DeleteCharAnim()
    {
        // The list includes the holder itself, which is kept only because its name lacks the
        // prefix. Destroy completes at the end of the frame, so the old object still exists while
        // the new one is added.
        Transform[] list = character.GetComponentsInChildren<Transform>();
        for (int i = 0; i < list.Length; i++)
        {
            if (list[i].name.StartsWith("CharAni_"))
                Destroy(list[i].gameObject);
        }
    }

    public void ResetCharacter()
    {
        // Without the holder object there is nothing to load into.
        if (character == null)
        {
            return;
        }

        StartCoroutine("LoadCharacter");
    }
}
