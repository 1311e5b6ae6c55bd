/*
 * Fills a 28-day attendance board from the user's stored gift list. On the first showing of the
 * month, raising the popup stamps today's cell.
 */
using UnityEngine;
using UnityEngine.UI;

public class AttendancePopup : DefaultPopup
{
    PopupListener listener;

    UserPreference user;

    public Attendance[] attendance;

    bool isFirst;
    int currentAttendance;

    public override void Raise()
    {
        listener.Notify(-1, null);

        // isFirst was captured before SetAttendancePopup cleared the stored flag, so only this
        // showing stamps. currentAttendance counts from 1, which is why the index subtracts one.
        if (isFirst)
            StartCoroutine(attendance[currentAttendance - 1].Stamp());
    }

    public void CloseAttendancePopup()
    {
        soundMgr.PlayEffectSound("UI_Click01");

        listener.Notify(Constants.POPUP_CLOSE_CHECK_SOLAR_EVENT, null);
    }

    public void SetAttendancePopup(PopupListener l)
    {
        listener = l;

        user = Singleton<UserPreference>.Instance;

        isFirst = user.GetMonthlyGift();
        user.SetMonthlyGift(false);

        currentAttendance = user.GetMontylyEventCnt();

        string[] eventGift = user.GetAttendanceEvent();

        for (int i = 0; i < 28; i++)
        {
            // Each entry must read type_count. The offset passed on is 0 for today and negative
            // for earlier days: with currentAttendance 5, i = 0 gives -4 and i = 4 gives 0.
            string giftType = eventGift[i].Substring(0, eventGift[i].IndexOf("_"));
            int count = int.Parse(eventGift[i].Substring(eventGift[i].IndexOf("_") + 1));

            attendance[i].SetAttendance(giftType, count, i - (currentAttendance - 1), isFirst);
        }
    }
}
