/*
 * Restarts the pin's "RoulettePin" animation each time a collider named "Pin" enters this object's
 * trigger.
 */
using UnityEngine;

public class RoulettePin : MonoBehaviour {
    public Animator anim;
    public Animator rouletteAnim;
    public GameObject PinCollider;

    public bool isDetect;
    public int colCnt;

    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.name.Equals("Pin"))
        {
            anim.StopPlayback(); //Animation중지
            anim.Play("RoulettePin"); //Animation 시작
        }
    }
}
