/*
 * After a short Waitamoment wait, asks the RoulettePopup component on the linked object to open
 * its reward view.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RouletteWheel : Context
{

    public GameObject RoulettePopup;


    public void RouletteRwdCall()
    {
        StartCoroutine("Open");
    }

    IEnumerator Open()
    {
        yield return StartCoroutine("Waitamoment", 0.5f);
        RoulettePopup.GetComponent<RoulettePopup>().OpenRouletteRwd();
    }

}
