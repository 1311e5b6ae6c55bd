/*
 * Reacts to the end of the character list slide. Sliding up shows the touch message, sliding down
 * shows the big slide button, and both remove the slide cover.
 */
using UnityEngine;

public class CharacterListSlideFinish : Context {
	public GameObject touchMent;
    public GameObject SlideCover;
    public GameObject SlideBigBtn;
    
    public void finishedUp(){
        touchMent.SetActive(true);
        SlideCover.SetActive(false);
    }
    
   public void finishedDown(){
       SlideCover.SetActive(false);
       SlideBigBtn.SetActive(true);
   }
}
