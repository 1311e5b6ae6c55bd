/*
 * Plays a tutorial highlight chosen by type: a check or focus animation, or a shadow that glides
 * to a target point. Type 0 and unknown types do nothing.
 */
using UnityEngine;
using System.Collections;
using TORLATIA;

public class TutorialFocus : MonoBehaviour {
	private int focusType;
	
	public Animator anime;
	public GameObject shadow;
	
    private const int FOCUS_TYPE_NONE = 0;
    private const int FOCUS_TYPE_CHECK = 1;
    private const int FOCUS_TYPE_MOVE = 2;
    private const int FOCUS_TYPE_FOCUS = 3;
    
    private int endX;
    private int endY;
    
    public void SetFocus(int type, int endLocX, int endLocY){
        switch (type){
            case FOCUS_TYPE_NONE :
                break;
            case FOCUS_TYPE_CHECK :
                anime.Play ("Check");
                break;
            case FOCUS_TYPE_MOVE :
                shadow.SetActive(true);
                endX = endLocX;
                endY = endLocY;
                StartCoroutine("ShadowMove");
                break;
            case FOCUS_TYPE_FOCUS :
                anime.Play("Focus");
                break;
        }
    }
    
    IEnumerator ShadowMove(){
        // Moves the shadow at 200 units per second. MoveTowards lands exactly on the target, so
        // the exact float comparison does end the loop. On arrival the shadow jumps back to the
        // local origin and a new run starts, so the glide repeats until the coroutine is stopped.
        while (shadow.transform.localPosition.x != endX || shadow.transform.localPosition.y != endY){
            shadow.transform.localPosition = Vector3.MoveTowards(shadow.transform.localPosition, new Vector3(endX, endY, 0), Time.deltaTime * 200);
            yield return null;
        }
        shadow.transform.localPosition = Vector3.zero;
        StartCoroutine("ShadowMove");
    }
}
