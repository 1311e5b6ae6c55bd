/*
 * Represents one board obstacle square. Its type sets the starting direction and idle animation,
 * and the movement checks read its direction. In CheckSquare, types 4, 5 and 6 start a turn or
 * shuffle animation. EndSquareAnime then stores the new direction, plays the matching idle
 * animation and reports back to the GameScene that CheckSquare received. Break turns any square
 * into type 0 with direction 0.
 */
using UnityEngine;

public class Square : Context {
	public Animator squareAnime;
    [HideInInspector]public int squareType;
    [HideInInspector]public int squareDirection;
    private GameScene gameMgr;
    
    private const int UPTODOWN = 1;
    private const int DOWNTOUP = 2;
    private const int RIGHTTOLEFT = 3;
    private const int LEFTTORIGHT = 4;
    private const int SHUFFLE = 5;
    
    /// <summary>
    /// Types 0–3 use the type as the direction. Types 4 and 6 start at direction 3 and type 5 at
    /// direction 1. Other values set the type but leave the direction and animation unchanged.
    /// </summary>
    public void SetSquare(int type){
        squareType = type;
        switch (squareType){
            case 0 :
                squareDirection = squareType;
                squareAnime.Play("SquareObstacle1");
                break;
            case 1 :
                squareDirection = squareType;
                squareAnime.Play("SquareObstacle2");
                break;
            case 2 :
                squareDirection = squareType;
                squareAnime.Play("SquareObstacle3");
                break;
            case 3 :
                squareDirection = squareType;
                squareAnime.Play("SquareObstacle4");
                break;
            case 4 :
                squareDirection = 3;
				squareAnime.Play("SquareObstacle7");
                break;
            case 5 :
                squareDirection = 1;
				squareAnime.Play("SquareObstacle5");
                break;
            case 6 :
                squareDirection = 3;
				squareAnime.Play("SquareObstacle7");
                break;
        }
    }
    
    public int GetSquareType(){
        return squareType;
    }
    
    public int GetSquareDirection(){
        return squareDirection;
    }

    public void Break(){
        squareAnime.Play("SquareObstacle1");
        squareType = 0;
        squareDirection = 0;
    }
    
    /// <summary>
    /// Keeps mgr for EndSquareAnime, so CheckSquare has to run before that call. Returns true only
    /// for types 4–6, which start an animation; type 0 and all other types return false.
    /// </summary>
    public bool CheckSquare(GameScene mgr){
        gameMgr = mgr;
        switch (squareType){
			case 0 :
				return false;
			case 4 :
                Singleton<SoundManager>.Instance.PlayEffectSound("SE_CrossChange01");
				if (squareDirection == 3){
					squareAnime.Play("SquareUpToDown");
				} else {
					squareAnime.Play("SquareDownToUp");
				}
				return true;
			case 5 :
                Singleton<SoundManager>.Instance.PlayEffectSound("SE_CrossChange01");
				if (squareDirection == 1){
					squareAnime.Play("SquareRightToLeft");
				} else {
					squareAnime.Play("SquareLeftToRight");
				}
				return true;
			case 6 :
                Singleton<SoundManager>.Instance.PlayEffectSound("SE_CrossChange01");
				// Picks the new direction, from 0 to 3, now. EndSquareAnime with SHUFFLE later
				// plays the appear animation for it.
				squareDirection = Random.Range(0, 4);
				squareAnime.Play("SquareShuffle");
				return true;
			default :
				return false;
		}
    }
    
    public void EndSquareAnime(int type){
        // Clears any rotation or scale left by the turn animation before the idle animation plays.
        squareAnime.transform.localRotation = Quaternion.Euler(Vector3.zero);
		squareAnime.transform.localScale = Vector3.one;
        // Given matching constants, a type 4 square toggles between directions 3 and 0, and a type
        // 5 square between 1 and 2. For example, direction 1 plays RightToLeft, and RIGHTTOLEFT
        // stores 2.
        switch (type){
            case UPTODOWN :
                squareAnime.Play("SquareObstacle8");
				squareDirection = 0;
                break;
            case DOWNTOUP :
				squareAnime.Play("SquareObstacle7");
				squareDirection = 3;
                break;
            case RIGHTTOLEFT :
				squareAnime.Play("SquareObstacle6");
				squareDirection = 2;
                break;
            case LEFTTORIGHT :
                squareAnime.Play("SquareObstacle5");
				squareDirection = 1;
                break;
			case SHUFFLE :
			    switch (squareDirection){
                    case 0:
                        squareAnime.Play("SquareObstacle8Appear");
                        break;
                    case 1:
                        squareAnime.Play("SquareObstacle5Appear");
                        break;
                    case 2:
                        squareAnime.Play("SquareObstacle6Appear");
                        break;
                    case 3:
                        squareAnime.Play("SquareObstacle7Appear");
                        break;
                }
                break;
        }
        gameMgr.RotateSquareEnd();
    }
    
    public void EndShuffle(){
    }
}
