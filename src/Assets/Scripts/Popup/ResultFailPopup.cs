/*
 * Shows the stage-failure result. SetResultFailure wires Retry to listener code 24 and Exit to
 * code 23, then starts SetCharacter. That coroutine fetches the character animation object,
 * parents and sizes it under the character slot, and plays it in its Fail state. One frame later
 * it starts the result music and TitleAnime, which swaps the title sprite to title[1] and then
 * title[2] with short waits in between, so the title array needs at least three sprites.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using TORLATIA.Lang;

public class ResultFailPopup : DefaultPopup {
    PopupListener listener;
    public Button btnRetry;
    public Button btnExit;

    public GameObject character;
    public Image titleImg;
    public Sprite[] title;

    GameObject failCharacter;

    public void SetResultFailure(int stage, PopupListener l)
    {
        listener = l;

        btnRetry.onClick.AddListener(delegate()
        {
            Retry();
        });
        btnExit.onClick.AddListener(delegate()
        {
            Exit();
        });

        StartCoroutine("SetCharacter");
    }

    #region Sub
    IEnumerator SetCharacter()
    {
        // Waits for LoadCharacter to finish so that failCharacter is assigned before it is
        // positioned.
        yield return StartCoroutine("LoadCharacter");

        failCharacter.transform.SetParent(character.transform);
        failCharacter.transform.localPosition = Vector3.zero;
        failCharacter.transform.localScale = Vector3.one;
        failCharacter.GetComponent<RectTransform>().sizeDelta = new Vector2(280f, 310f);
        failCharacter.GetComponent<Character>().state = Character.State.Fail;
        failCharacter.GetComponent<Character>().StartAnimation();

        yield return null;
        Singleton<SoundManager>.Instance.PlayBGSound("BG_Result");
        StartCoroutine("TitleAnime");
    }
    IEnumerator LoadCharacter()
    {
        failCharacter = Singleton<UserPreference>.Instance.GetCharacterAnim();
        yield return null;
    }
    IEnumerator TitleAnime()
    {
        yield return StartCoroutine("Waitamoment", 0.5f);
        titleImg.sprite = title[1];
        yield return StartCoroutine("Waitamoment", 0.1f);
        titleImg.sprite = title[2];
    }
    #endregion

    #region Click
    public void Retry()
    {
        Singleton<SoundManager>.Instance.PlayEffectSound("UI_Click01");
        listener.Notify(24, null, null);
    }

    public void Exit()
    {
        Singleton<SoundManager>.Instance.PlayEffectSound("UI_Click01");
        listener.Notify(23, null, null);
    }
    #endregion
}
