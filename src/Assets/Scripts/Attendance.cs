/*
 * Fills one attendance slot with a reward icon loaded from Resources and its count, then picks the
 * slot's look from the day state. Stamp waits half a second and then hands this slot to tag.Stamp.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Attendance : Context {
    public Image icon;
    public ImageFontTool count;
    public GameObject Cover;
    public GameObject Effect;
    public AttendanceTag tag;
    
    public void SetAttendance(string iconName, int iconCnt, int curAtt, bool isFirst){
        icon.sprite = Resources.Load<Sprite>(iconName);
        count.SetNumber(iconCnt);
        // curAtt above zero covers the slot and curAtt below zero shows only the tag. At zero the
        // tag and effect both show, unless isFirst is true, in which case nothing changes.
        if (curAtt > 0){
            Cover.SetActive(true);
        } else if (curAtt < 0){
             tag.SetActive(true);
        } else if (!isFirst) {
            tag.SetActive(true);
            Effect.SetActive(true);
        }
    }
    
    public IEnumerator Stamp(){
        yield return Tool.Waitamoment(0.5f);
        tag.Stamp(this);
    }
    
    public void StampEnd (){
        Effect.SetActive(true);
    }
}
