/*
 * Scrolls a notice across a band three times. SetTicker sizes the text to its content and places
 * it at one end. After two seconds it moves to the mirrored position at 50 units per second.
 * CheckCount then waits two seconds and either restarts the pass or, after the third, hides the
 * band.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class Ticker : Context
{
    public GameObject back;
    public Text notice;

    float location;

    int tickerCnt;

    public void SetTicker(string txt)
    {
        // Stopping running coroutines lets a new notice replace one that is still scrolling, and
        // the pass count starts again at zero.
        StopAllCoroutines();
        tickerCnt = 0;

        notice.text = txt;
        float width = notice.preferredWidth;
        notice.rectTransform.sizeDelta = new Vector2(width, 50);

        // Start offset: text 1000 wide gives 500 - 340 = 160, so it scrolls from x 160 to -160.
        location = width / 2 - 340.0f;
        notice.transform.localPosition = new Vector3(location, 0, 0);

        back.SetActive(true);

        //2초간 대기후 해당 위치로 이동
        StartCoroutine("StartTicker", -location);
    }

    IEnumerator StartTicker(float goal)
    {
        yield return Tool.Waitamoment(2f);

        // MoveTowards lands exactly on the goal, so the exact-equality test ends the loop.
        while (notice.transform.localPosition.x != goal)
        {
            notice.transform.localPosition = Vector3.MoveTowards(notice.transform.localPosition, new Vector3(goal, 0, 0), Time.deltaTime * 50);

            yield return null;
        }

        yield return StartCoroutine("CheckCount");
    }

    IEnumerator CheckCount()
    {
        yield return Tool.Waitamoment(2f);
        tickerCnt++;

        //3번 반복하기
        if (tickerCnt < 3)
        {
            notice.transform.localPosition = new Vector3(location, 0, 0);

            // A fresh StartTicker begins the next pass, and this coroutine ends; each pass runs
            // StartTicker and then CheckCount.
            StartCoroutine("StartTicker", -location);
        }
        else
        {
            back.SetActive(false);
        }
    }
}
