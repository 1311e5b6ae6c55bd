/*
 * One stage button on the select map. SetStage takes the index from the parent object's name,
 * turns index + 1 into a stage code and looks up that stage's data. OpenSelectMap uses the data to
 * show the three-star shine. OnBtnStage sends the index to the listener.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TORLATIA.Net.JsonBase;

public class Stage : Context
{
    PopupListener listener;

    public GameObject shineBtn;
    public Animator animeStage;

    int idx;

    Hashtable stageTable;
    StageData<Template> stageData;

    public void SetStage(PopupListener l)
    {
        listener = l;

        // Everything after the first six characters of the parent's name must parse as an integer;
        // otherwise int.Parse throws.
        idx = int.Parse(transform.parent.name.Substring(6));

        stageTable = Singleton<UserPreference>.Instance.GetStageTable();
        
        // Stage numbers start at 1, so an idx of 0 maps to the first stage.
        stageData = stageTable[GetStageCode(idx + 1)] as StageData<Template>;
    }

    /// <summary>
    /// Fifteen stages per world, with two-digit parts: 7 gives STAGE_01_07, 15 gives STAGE_01_15
    /// and 16 gives STAGE_02_01. Multiples of 15 need their own branch because idx % 15 is 0 there
    /// and idx / 15 already equals the world.
    /// </summary>
    string GetStageCode(int idx)
    {
        string code = string.Empty;

        if (idx % 15 == 0)
        {
            int world = idx / 15;
            int stage = 15;

            string worldStr = world.ToString().Length == 1 ? "0" + world : world.ToString();

            code = "STAGE_" + worldStr + "_" + stage;  
        }
        else
        {
            int world = idx / 15 + 1;
            int stage = idx % 15;

            string worldStr = world.ToString().Length == 1 ? "0" + world : world.ToString();
            string stageStr = stage.ToString().Length == 1 ? "0" + stage : stage.ToString();

            code = "STAGE_" + worldStr + "_" + stageStr;   
        }

        return code;
    }

//선택맵 오픈시 스테이지의 상태를 갱신해준다.
    public void OpenSelectMap()
    {
        Debug.Log("stgeCode : " + stageData.GetCode());
        animeStage.Play("Stage");

        // Only a three-star result shows the shine.
        if (stageData.GetStar() == 3)
            shineBtn.SetActive(true);
    }

//스테이지 버튼
    public void OnBtnStage()
    {
        Debug.Log("OnBtnStage : " + stageData.GetCode());

        shineBtn.SetActive(false);
        animeStage.Play("StageClick");
        
        var obj = new JsonObject();

        obj.Put("idx", idx);
        
        // The listener gets just the index, wrapped in a JsonObject under idx.
        listener.Notify(Constants.POPUP_CALL_SELECT_MAP, obj);
    }
}
