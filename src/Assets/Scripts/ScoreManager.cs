/*
 * Updates the score display. Remaining moves go to Move, the score sets the number and fills the
 * gauge, and SetScoreData places the three grade markers along the gauge.
 */
using UnityEngine;
using UnityEngine.UI;
using TORLATIA;
using TORLATIA.Util;

public class ScoreManager : Context {
	public Move move;
	public ImageFontTool ift;
	public Image scoreGage;

	public Animator grade1;
	public Animator grade2;
	public Animator grade3;
	
	int maxScore;
	
	public void SetRemainMove (int cnt) {
        move.SetRemainMove(cnt);
    }
	
	public void SetScore(int value){
		// Needs SetScoreData to have run first, since maxScore is the divisor.
		float per = (float)value / maxScore;
		scoreGage.fillAmount = per;
		ift.SetNumber(value);
	}
	
	public void SetScoreData(int g1, int g2, int g3, int max){
        maxScore = max;
        
        // Maps a grade score to a marker x over a 333-unit span starting at -61. For example, g1
        // of 500 with max 1000 gives 105.5.
        float newScore1 = (float)g1 / max * 333 - 61;
        float newScore2 = (float)g2 / max * 333 - 61;
        float newScore3 = (float)g3 / max * 333 - 61;
        
        grade1.transform.localPosition = new Vector3(newScore1, -65, 0);
        grade2.transform.localPosition = new Vector3(newScore2, -65, 0);
        grade3.transform.localPosition = new Vector3(newScore3, -65, 0);
    }
    
    public void GetPointGoal(int idx){
        switch (idx){
            case 1:
                grade1.Play("CheckBronze");
                break;
            case 2:
                grade2.Play("CheckSilver");
                break;
            case 3:
                grade3.Play("CheckGold");
                break;
            case 4:
                break;
        }
    }
}
