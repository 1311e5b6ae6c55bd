/*
 * Sets a mission summary icon and its count, and chooses the tag sprite by mission type.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionInfo : Context {
	public Image type;
	public ImageFontTool ift;
	public Image tag;
	public Sprite tagDelete;
	public Sprite tagMove;
	public Sprite tagGet;
	
	public void SetMissionData(int t, Sprite sprite, int r){
		type.sprite = sprite;
		type.SetNativeSize();
		
		// Type 1 hides the tag and lowers the number. Types 0 and 2–27 use the delete tag, 28–30
		// the move tag and 31–33 the get tag. Any other value keeps whatever tag sprite was set
		// before.
		switch (t){
			case 1 :
				ift.locY = -60;
				tag.gameObject.SetActive(false);
				break;
			case 0 :
			case 2 :
			case 3 :
			case 4 :
			case 5 :
			case 6 :
			case 7 :
			case 8 :
			case 9 :
			case 10 :
			case 11 :
			case 12 :
			case 13 :
			case 14 :
			case 15 :
			case 16 :
			case 17 :
			case 18 :
			case 19 :
			case 20 :
			case 21 :
			case 22 :
			case 23 :
			case 24 :
			case 25 :
			case 26 :
			case 27 :
				tag.sprite = tagDelete;
				break;
			case 28 :
			case 29 :
			case 30 :
				tag.sprite = tagMove;
				break;
			case 31 :
			case 32 :
			case 33 :
				tag.sprite = tagGet;
				break;
		}
		
		ift.SetNumber(r);
	}
}
