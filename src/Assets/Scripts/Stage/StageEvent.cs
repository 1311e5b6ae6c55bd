/*
 * Event-stage button. Its data is looked up by a given stage code rather than by index. A click
 * sends the index from the parent's name, plus the stage's state, to the listener with
 * POPUP_CALL_OPEN_EVENT.
 */
using UnityEngine;
using System.Collections;
using TORLATIA.Net.JsonBase;

public class StageEvent : Context
{
    PopupListener listener;

    public GameObject shineBtn;
    public Animator animeStage;

    int idx;

    Hashtable stageTable;
    StageData<Template> stageData;

    public void SetStageEvent(string name, PopupListener l)
    {
        listener = l;

        // The index still comes from the parent's name after its first six characters; the name
        // argument only chooses the stage data.
        idx = int.Parse(transform.parent.name.Substring(6));

        stageTable = Singleton<UserPreference>.Instance.GetStageTable();

        stageData = stageTable[name] as StageData<Template>;
    }

//선택맵 오픈시 스테이지의 상태를 갱신해준다.
    public void OpenSelectMap()
    {
        animeStage.Play("Stage");

        if (stageData.GetStar() == 3)
            shineBtn.SetActive(true);
    }

    public void OnBtnStage()
    {
        Debug.Log("OnBtnStage : " + stageData.GetCode());

        shineBtn.SetActive(false);
        animeStage.Play("StageClick");

        var obj = new JsonObject();

        obj.Put("idx", idx);
        obj.Put("state", stageData.GetState());
        listener.Notify(Constants.POPUP_CALL_OPEN_EVENT, obj);
    }
}
