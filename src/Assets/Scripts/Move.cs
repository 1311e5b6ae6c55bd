/*
 * Draws the remaining move count as one or two sprite digits. When three or fewer moves remain, it
 * switches to the danger label and the danger digit sprites.
 */
using UnityEngine;
using UnityEngine.UI;

public class Move : MonoBehaviour {
	public Image moveText;
	public Sprite normalMoveText;
	public Sprite dangerMoveText;
	public Image firstDigit;
	public Image secondDigit;
	
	public Sprite[] numberImgs;
	public Sprite[] dangerNumberImgs;

	public void SetRemainMove (int num) {
        if (num > 3){
            moveText.sprite = normalMoveText;
        	
        	// Splits num into tens and units. 27 gives first 2 and second 7, drawn at x -25 and
        	// 25. 8 gives first 0, so only the units digit shows, centered at x 0. Digits index
        	// numberImgs directly, so num must stay below 100.
        	int first = num / 10;
        	int second = num % 10;
        	
        	if (first != 0){
            	firstDigit.gameObject.SetActive(true);
            	secondDigit.gameObject.SetActive(true);
            	
            	firstDigit.sprite = numberImgs[first];
            	secondDigit.sprite = numberImgs[second];
            	
            	firstDigit.transform.localPosition = new Vector3(-25, -60, 0);
            	secondDigit.transform.localPosition = new Vector3(25, -60, 0);

            	firstDigit.SetNativeSize();
            	secondDigit.SetNativeSize();
        	} else {
            	firstDigit.gameObject.SetActive(false);
            	secondDigit.gameObject.SetActive(true);
            	
            	secondDigit.sprite = numberImgs[second];
            	
            	secondDigit.transform.localPosition = new Vector3(0, -60, 0);
            	secondDigit.SetNativeSize();
        	}
        } else {
            moveText.sprite = dangerMoveText;
            firstDigit.gameObject.SetActive(false);
        	secondDigit.gameObject.SetActive(true);
        	
        	// Indexed by num itself, so this branch expects num from 0 to 3.
        	secondDigit.sprite = dangerNumberImgs[num];
        	
        	secondDigit.transform.localPosition = new Vector3(0, -60, 0);
        	secondDigit.SetNativeSize();
        }
	}
}
