/*
 * Turns swipes and taps on named grid cells into moves for GameScene. A cell name encodes its row
 * in the tens digit and its column in the ones digit.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TouchManager : Context {
	public GameScene gameMgr;
	
	public int reactRange = 50;
	public int diagonalAngle = 30;
	private int straightAngle;
	
	private void Start() {
		reactRange = Singleton<GameSetting>.Instance.touchReactRange;
		diagonalAngle = Singleton<GameSetting>.Instance.diagonalAngle;
		// Divides the space left by the four diagonal sectors into eight half-sectors, using
		// integer division. For example, a diagonalAngle of 30 gives (360 - 120) / 8 = 30, so
		// right covers 60 to 119 degrees.
		straightAngle = (360 - 4 * diagonalAngle) / 8;
	}
	
	public void TouchMove(string spot, int angle)
	{
		int pos = int.Parse(spot);
		int x = pos % 10;
		int y = pos / 10;
		if(angle < straightAngle) // top
		{
			y--;
		}
		else if(angle < straightAngle + diagonalAngle) // top-right
		{
			y--;
			x++;
		}
		else if(angle < 3 * straightAngle + diagonalAngle) // right
		{
			x++;
		}
		else if(angle < 3 * straightAngle + 2 * diagonalAngle) // bottom-right
		{
			y++;
			x++;
		}
		else if(angle < 5 * straightAngle + 2 * diagonalAngle) // bottom
		{
			y++;
		}
		else if(angle < 5 * straightAngle + 3 * diagonalAngle) // bottom-left
		{
			y++;
			x--;
		}
		else if(angle < 7 * straightAngle + 3 * diagonalAngle) // left
		{
			x--;
		}
		else if(angle < 7 * straightAngle + 4 * diagonalAngle) // top-left
		{
			y--;
			x--;
		}
		else	//top
		{
			y--;
		}
		
		// Only targets with columns 1 to 8 and rows 1 to 9 are passed on. For example, spot 35
		// swiped at 90 degrees calls ChangeSpot(35, 36).
		if(x > 0 && x < 9 && y > 0 && y < 10)
		{
			gameMgr.ChangeSpot(pos, y * 10 + x);
		}
	}
	
	public void Click(string spot)
	{
		int pos = int.Parse(spot);
		gameMgr.Click(pos);
	}
}
