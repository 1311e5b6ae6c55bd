/*
 * Drives one block on a UI board grid. It picks the block's sprite from its type, style and bomb
 * state, animates bomb and special sprites on a 0.1-second tick, and moves the block between
 * cells. Grid locations are two-digit codes: column = loc % 10 and row = loc / 10. These become
 * local offsets of 88 units per cell, with y growing upward. SetListener must run first, because
 * it stores the SpotManager that the drop methods read and starts the tick. Each movement
 * coroutine ends by calling back a Spot with this block's GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Block : Context
{
	public Image blockImg = null;

	public Sprite Sprite_Block_None;
	public Sprite[] Sprite_Block_1;
	public Sprite[] Sprite_Block_2;
	public Sprite[] Sprite_Block_3;
	public Sprite[] Sprite_Block_4;
	public Sprite[] Sprite_Block_5;
	public Sprite[] Sprite_Block_6;
	public Sprite[] Sprite_Block_7;
	public Sprite[] Sprite_Block_8;
	public Sprite[] Sprite_Block_Bomb_1;
	public Sprite[] Sprite_Block_Bomb_2;
	public Sprite[] Sprite_Block_Bomb_3;
	public Sprite[] Sprite_Block_Bomb_4;
	public Sprite[] Sprite_Block_Bomb_5;
	public Sprite[] Sprite_Block_Bomb_6;
	public Sprite[] Sprite_Block_Bomb_7;
	public Sprite[] Sprite_Block_Bomb_8;
	public Sprite[] Sprite_Block_JellyBomb_1;
	public Sprite[] Sprite_Block_JellyBomb_2;
	public Sprite[] Sprite_Block_JellyBomb_3;
	public Sprite[] Sprite_Block_JellyBomb_4;
	public Sprite[] Sprite_Block_JellyBomb_5;
	public Sprite[] Sprite_Block_JellyBomb_6;
	public Sprite[] Sprite_Block_JellyBomb_7;
	public Sprite[] Sprite_Block_JellyBomb_8;
	public Sprite[] Sprite_Block_Expression_1;
	public Sprite[] Sprite_Block_Expression_2;
	public Sprite[] Sprite_Block_Expression_3;
	public Sprite[] Sprite_Block_Expression_4;
	public Sprite[] Sprite_Block_Expression_5;
	public Sprite[] Sprite_Block_Expression_6;
	public Sprite[] Sprite_Block_Expression_7;
	public Sprite[] Sprite_Block_Expression_8;
	public Sprite[] Sprite_Block_Special;
	public Sprite[] Sprite_Block_Crayon;
	public Sprite Sprite_Block_Drum;

	public Image snareImg = null;
	public Sprite[] Sprite_Snare;

	public Text BombTurn = null;
	public GameObject BombAlert;
	public GameObject JellyBombAlert;

	public Animator elasticAnime;

	/// <summary>
	/// Piece kind, compared against BlockType values in SetImage and against raw values 0–7 in
	/// SetExpression.
	/// </summary>
	private int blockType;
	private int blockStyle;
	/// <summary>
	/// Bomb countdown. A negative value means the block is not a bomb, and drops show the number
	/// only when it is 0 or more.
	/// </summary>
	private int remainBombTurn;
	private int bombType;

	private bool isBomb;

	/// <summary>
	/// True while the current sprite is one frame of a looping animation. It tells FlowBlockIdx to
	/// redraw every tick instead of counting down an expression.
	/// </summary>
	private bool isAnimation;

	/// <summary>
	/// Units per second for Change moves.
	/// </summary>
	private int changeSpd = 600;

	public Spot listener;
	private SpotManager mgr;

	private bool isExpression;
	/// <summary>
	/// Ticks left before an expression sprite is replaced by the normal one; 0 means no expression
	/// is showing.
	/// </summary>
	private int expressionCnt;

	/// <summary>
	/// Animation frame counter, 0–29. Because 30 is a multiple of both 3 and 10, the %3 bomb loop
	/// and the %10 Brake loop stay seamless when it wraps.
	/// </summary>
	private int blockIdx;

	private int changeType;
	private int moveSpd;
	private Spot arriveSpot;
	private int arriveX;
	private int arriveY;

	/// <summary>
	/// Waypoint offsets from the spawn cell, one row per waypoint with x in column 0 and y in
	/// column 1. The last row is the destination.
	/// </summary>
	private int[,] viaLoc;
	private int viaCnt;

	private int dropArriveY;

	///* Inner Methods                                                          *//

	#region InnerMethods

	public void SetListener(SpotManager spotMgr, Spot spot)
	{
		// mgr is read by every drop method, so this must run before any of them.
		mgr = spotMgr;
		listener = spot;
		blockIdx = 0;
		expressionCnt = 0;
		// Starts the 0.1-second tick, which reschedules itself each time it runs.
		StartCoroutine("FlowBlockIdx");
	}

	private IEnumerator FlowBlockIdx()
	{
		yield return new WaitForSeconds(0.1f);
		blockIdx++;
		if (blockIdx == 30)
		{
			blockIdx = 0;
		}

		// Animated sprites are redrawn every tick. Otherwise only a pending expression is counted
		// down, and at zero SetImage puts the normal sprite back, so expressionCnt = 5 shows the
		// face for about 0.5 seconds.
		if (isAnimation)
		{
			SetImage();
		}
		else
		{
			if (expressionCnt > 0)
			{
				expressionCnt--;
				if (expressionCnt == 0)
				{
					SetImage();
				}
			}
		}

		// Each tick starts a fresh coroutine for the next one instead of looping.
		StartCoroutine("FlowBlockIdx");
	}

	public void ChangeListener(Spot spot)
	{
		// Detaches the block from its old spot before adopting the new one, so listener must
		// already be set.
		listener.NullBlock();
		listener = spot;
	}

	public void SetImage(int type, int style, int bombTurn, int bType)
	{
		// Restarts the animation from frame 0. bombType is stored before SetBombTurn because that
		// method switches on it, and SetBombTurn sets isBomb before SetImage reads it to choose
		// bomb or plain sprites.
		blockIdx = 0;
		blockType = type;
		blockStyle = style;
		remainBombTurn = bombTurn;
		bombType = bType;
		SetBombTurn(bombTurn);
		SetImage();
	}

	public void SetBind(int lev)
	{
		// lev indexes Sprite_Snare directly, so it must lie within that array.
		snareImg.sprite = Sprite_Snare[lev];
	}

	public void SetBombTurn(int bombTurn)
	{
		// A negative turn count marks a non-bomb: both alerts are hidden and the text is cleared.
		if (bombTurn < 0)
		{
			BombAlert.SetActive(false);
			JellyBombAlert.SetActive(false);
			BombTurn.text = string.Empty;
			isBomb = false;
		}
		else
		{
			remainBombTurn = bombTurn;
			BombTurn.text = bombTurn + "";
			// Bomb shows BombAlert at 5 turns or fewer, and JellyBomb shows JellyBombAlert at 3 or
			// fewer. Any other bombType leaves both alerts as they were but still marks the block
			// as a bomb.
			switch (bombType)
			{
			case (int)BlockType.Bomb:
				if (bombTurn < 6)
				{
					BombAlert.SetActive(true);
				}
				else
				{
					BombAlert.SetActive(false);
				}
				JellyBombAlert.SetActive(false);
				break;
			case (int)BlockType.JellyBomb:
				if (bombTurn < 4)
				{
					JellyBombAlert.SetActive(true);
				}
				else
				{
					JellyBombAlert.SetActive(false);
				}
				BombAlert.SetActive(false);
				break;
			}

			isBomb = true;
		}
	}

	public void SetExpression()
	{
		// Only Plane-style blocks get an expression, so inside the switch the index blockStyle
		// always equals the Plane value.
		if ((int)BlockStyle.Plane != blockStyle)
		{
			return;
		}

		// Types 0–7 pick the matching expression array; any other type leaves the sprite and
		// counter untouched.
		switch (blockType)
		{
		case 0:
			blockImg.sprite = Sprite_Block_Expression_1[blockStyle];
			expressionCnt = 5;
			break;
		case 1:
			blockImg.sprite = Sprite_Block_Expression_2[blockStyle];
			expressionCnt = 5;
			break;
		case 2:
			blockImg.sprite = Sprite_Block_Expression_3[blockStyle];
			expressionCnt = 5;
			break;
		case 3:
			blockImg.sprite = Sprite_Block_Expression_4[blockStyle];
			expressionCnt = 5;
			break;
		case 4:
			blockImg.sprite = Sprite_Block_Expression_5[blockStyle];
			expressionCnt = 5;
			break;
		case 5:
			blockImg.sprite = Sprite_Block_Expression_6[blockStyle];
			expressionCnt = 5;
			break;
		case 6:
			blockImg.sprite = Sprite_Block_Expression_7[blockStyle];
			expressionCnt = 5;
			break;
		case 7:
			blockImg.sprite = Sprite_Block_Expression_8[blockStyle];
			expressionCnt = 5;
			break;
		}
	}

	private void SetImage()
	{
		// For the eight piece types, a bomb cycles three frames by blockIdx % 3 from the array
		// chosen by bombType and sets isAnimation so FlowBlockIdx keeps redrawing. A non-bomb
		// shows the static sprite at index blockStyle. A type not listed here leaves both the
		// sprite and isAnimation as they were.
		switch (blockType)
		{
		case (int)BlockType.None:
			blockImg.sprite = Sprite_Block_None;
			isAnimation = false;
			break;

		case (int)BlockType.Screw:
			// If bombType is neither Bomb nor JellyBomb, the sprite stays unchanged but
			// isAnimation still turns on.
			if (isBomb)
			{
				switch (bombType)
				{
				case (int)BlockType.Bomb:
					blockImg.sprite = Sprite_Block_Bomb_1[blockIdx % 3];
					break;
				case (int)BlockType.JellyBomb:
					blockImg.sprite = Sprite_Block_JellyBomb_1[blockIdx % 3];
					break;
				}
				isAnimation = true;
			}
			else
			{
				blockImg.sprite = Sprite_Block_1[blockStyle];
				isAnimation = false;
			}
			break;

		case (int)BlockType.Thumbtack:
			if (isBomb)
			{
				switch (bombType)
				{
				case (int)BlockType.Bomb:
					blockImg.sprite = Sprite_Block_Bomb_2[blockIdx % 3];
					break;
				case (int)BlockType.JellyBomb:
					blockImg.sprite = Sprite_Block_JellyBomb_2[blockIdx % 3];
					break;
				}
				isAnimation = true;
			}
			else
			{
				blockImg.sprite = Sprite_Block_2[blockStyle];
				isAnimation = false;
			}
			break;

		case (int)BlockType.PaperClip:
			if (isBomb)
			{
				switch (bombType)
				{
				case (int)BlockType.Bomb:
					blockImg.sprite = Sprite_Block_Bomb_3[blockIdx % 3];
					break;
				case (int)BlockType.JellyBomb:
					blockImg.sprite = Sprite_Block_JellyBomb_3[blockIdx % 3];
					break;
				}
				isAnimation = true;
			}
			else
			{
				blockImg.sprite = Sprite_Block_3[blockStyle];
				isAnimation = false;
			}
			break;

		case (int)BlockType.Sharp:
			if (isBomb)
			{
				switch (bombType)
				{
				case (int)BlockType.Bomb:
					blockImg.sprite = Sprite_Block_Bomb_4[blockIdx % 3];
					break;
				case (int)BlockType.JellyBomb:
					blockImg.sprite = Sprite_Block_JellyBomb_4[blockIdx % 3];
					break;
				}
				isAnimation = true;
			}
			else
			{
				blockImg.sprite = Sprite_Block_4[blockStyle];
				isAnimation = false;
			}
			break;

		case (int)BlockType.Needle:
			if (isBomb)
			{
				switch (bombType)
				{
				case (int)BlockType.Bomb:
					blockImg.sprite = Sprite_Block_Bomb_5[blockIdx % 3];
					break;
				case (int)BlockType.JellyBomb:
					blockImg.sprite = Sprite_Block_JellyBomb_5[blockIdx % 3];
					break;
				}
				isAnimation = true;
			}
			else
			{
				blockImg.sprite = Sprite_Block_5[blockStyle];
				isAnimation = false;
			}
			break;

		case (int)BlockType.PushPin:
			if (isBomb)
			{
				switch (bombType)
				{
				case (int)BlockType.Bomb:
					blockImg.sprite = Sprite_Block_Bomb_6[blockIdx % 3];
					break;
				case (int)BlockType.JellyBomb:
					blockImg.sprite = Sprite_Block_JellyBomb_6[blockIdx % 3];
					break;
				}
				isAnimation = true;
			}
			else
			{
				blockImg.sprite = Sprite_Block_6[blockStyle];
				isAnimation = false;
			}
			break;
			
		case (int)BlockType.Nipper:
			if (isBomb)
			{
				switch (bombType)
				{
				case (int)BlockType.Bomb:
					blockImg.sprite = Sprite_Block_Bomb_7[blockIdx % 3];
					break;
				case (int)BlockType.JellyBomb:
					blockImg.sprite = Sprite_Block_JellyBomb_7[blockIdx % 3];
					break;
				}
				isAnimation = true;
			}
			else
			{
				blockImg.sprite = Sprite_Block_7[blockStyle];
				isAnimation = false;
			}
			break;

		case (int)BlockType.Bolt:
			if (isBomb)
			{
				switch (bombType)
				{
				case (int)BlockType.Bomb:
					blockImg.sprite = Sprite_Block_Bomb_8[blockIdx % 3];
					break;
				case (int)BlockType.JellyBomb:
					blockImg.sprite = Sprite_Block_JellyBomb_8[blockIdx % 3];
					break;
				}
				isAnimation = true;
			}
			else
			{
				blockImg.sprite = Sprite_Block_8[blockStyle];
				isAnimation = false;
			}
			break;

		case (int)BlockType.Brake:
			// Brake loops ten frames at one per tick, so a full cycle lasts one second.
			blockImg.sprite = Sprite_Block_Special[blockIdx % 10];
			isAnimation = true;
			break;

		case (int)BlockType.Crayon:
			blockImg.sprite = Sprite_Block_Crayon[blockStyle];
			isAnimation = false;
			break;
		}
	}

	public void ElasticEnd()
	{
		elasticAnime.StopPlayback();
	}

	public void Bururu()
	{
		elasticAnime.Play("Bururu");
	}

	#endregion

	///* Normal Drop/Change                                                     *//

	#region NormalDropChange

	public void Change(int changeLoc, Spot arrive, int type)
	{
		changeType = type;
		arriveSpot = arrive;
		// Offset of the arrive cell from the cell at changeLoc. For example, changeLoc 34 to
		// blockLoc 45 gives arriveX = (5 − 4) × 88 = 88 and arriveY = (3 − 4) × 88 = −88, which is
		// one cell right and one cell down.
		arriveX = (arriveSpot.blockLoc % 10 - changeLoc % 10) * 88;
		arriveY = (changeLoc / 10 - arriveSpot.blockLoc / 10) * 88;
		// changeType is kept for Arrive, which runs only after the move finishes.
		StartCoroutine("Move");
	}

	private IEnumerator Move()
	{
		// The exact float comparison ends the loop because Vector3.MoveTowards returns the target
		// itself once it is within the step.
		while (transform.localPosition.x != arriveX || transform.localPosition.y != arriveY)
		{
			// ブロックが斜めに移動する際、速度が変わらないように数値を調整する
			if (transform.localPosition.x != arriveX && transform.localPosition.y != arriveY)
			{
				// MoveTowards limits straight-line distance, so on a diagonal each axis would
				// advance only 1/√2 of the step. Multiplying by 1.414 keeps the per-axis speed;
				// for example, 600 becomes 848.
				moveSpd = (int)(changeSpd * 1.414);
			}
			else
			{
				moveSpd = changeSpd;
			}
			transform.localPosition = Vector3.MoveTowards(transform.localPosition, new Vector3(arriveX, arriveY, 0), Time.deltaTime * moveSpd);
			yield return null;
		}
		Arrive();
	}

	private void Arrive()
	{
		// Hands this GameObject to the matching handler on the arrive spot. An unlisted changeType
		// leaves the block where it stopped, with no callback.
		switch (changeType)
		{
		case (int)ChangeType.Normal:
			arriveSpot.Arrive(gameObject);
			break;
		case (int)ChangeType.Special:
			arriveSpot.Special(gameObject);
			break;
		case (int)ChangeType.Boom:
			arriveSpot.Boom(gameObject);
			break;
		}
	}

	#endregion

	///* Spawn Drop                                                             *//

	#region SpwanDrop

	public void StraightDownBlock(int makeDepth, int curLoc, int arriveLoc)
	{
		// Spawns makeDepth cells above the origin; the target offset uses the same loc-to-offset
		// rule as Change.
		transform.localPosition = new Vector3(0, makeDepth * 88f, 0);
		arriveSpot = mgr.spots[TransferLocToIdx(arriveLoc, 8)];
		arriveX = (arriveLoc % 10 - curLoc % 10) * 88;
		arriveY = (curLoc / 10 - arriveLoc / 10) * 88;
		// isElastic is true, so the block plays Elastic on landing.
		StartCoroutine(StraightDropBlock(true));
	}

	public void StraightWorpBlock(int makeDepth, int curLoc, int arriveLoc)
	{
		// Starts one cell higher than StraightDownBlock and lands without the Elastic animation.
		transform.localPosition = new Vector3(0, (makeDepth+1) * 88f, 0);
		arriveSpot = mgr.spots[TransferLocToIdx(arriveLoc, 8)];
		arriveX = (arriveLoc % 10 - curLoc % 10) * 88;
		arriveY = (curLoc / 10 - arriveLoc / 10) * 88;
		StartCoroutine(StraightDropBlock(false));
	}

	private IEnumerator StraightDropBlock(bool isElastic)
	{
		// Speed grows each frame, not each second, by accel², with accel going 5, 6, 7 and so on.
		// The increments are therefore 25, 36, 49 and so on until the speed is clamped to
		// dropEndSpd.
		int DropSpd = mgr.dropStartSpd;
		int accel = 5;

		while (transform.localPosition.x != arriveX || transform.localPosition.y != arriveY)
		{
			if (DropSpd < mgr.dropEndSpd)
			{
				DropSpd += accel * accel;
				accel ++;
				if(DropSpd > mgr.dropEndSpd)
				{
					DropSpd = mgr.dropEndSpd;
				}
			}

			if (transform.localPosition.x != arriveX && transform.localPosition.y != arriveY)
			{
				moveSpd = (int)(DropSpd * 1.414);
			}
			else
			{
				moveSpd = DropSpd;
			}
			transform.localPosition = Vector3.MoveTowards(transform.localPosition, new Vector3(arriveX, arriveY, 0), Time.deltaTime * moveSpd);
			// Reveals the block as it enters the cell: fillAmount = 1 − (y − 3)/88, so y = 47
			// gives 0.5 and y ≥ 91 gives 0 or less. The bomb count is hidden above y = 50 and
			// shown from there down if remainBombTurn is 0 or more.
			if(transform.localPosition.y > 3)
			{
				if(transform.localPosition.y > 50){
					BombTurn.text = string.Empty;
				}else if(remainBombTurn >= 0){
					BombTurn.text = remainBombTurn + "";
				}
				blockImg.fillAmount = 1-((transform.localPosition.y - 3) / 88f);
			}else{
				if(remainBombTurn >= 0){
					BombTurn.text = remainBombTurn + "";
				}
				blockImg.fillAmount = 1;
			}
			yield return null;
		}
		// Covers the case where the loop body never ran because the block already sat on the
		// target.
		blockImg.fillAmount = 1;
		StraightDropEnd(isElastic);
	}
	
	private void StraightDropEnd(bool isElastic)
	{
		if(isElastic)
		{
			elasticAnime.Play("Elastic");
		}
		// Hands the block and its type, style and bomb data to the arrive spot.
		arriveSpot.StraightDelieveryComplete(gameObject, blockType, blockStyle, remainBombTurn, bombType);
	}

	// ブロックが斜め移動を行う為の型
	public void RouteDownBlock(int makeDepth, int curLoc, int[] viaArr, int cnt)
	{
		viaCnt = cnt;
		// Offsets are all measured from curLoc, not from the previous waypoint. For example,
		// curLoc 12 with waypoints 22 and 33 gives (0, −88) and then (88, −176).
		viaLoc = new int[viaCnt,2];
		transform.localPosition = new Vector3(0, makeDepth * 88f, 0);

		int curX = curLoc % 10;
		int curY = curLoc / 10;
		for (int i = 0; i < viaCnt; i++)
		{
			int viaX = viaArr[i] % 10;
			int viaY = viaArr[i] / 10;
			viaLoc[i, 0] = (viaX - curX) * 88;
			viaLoc[i, 1] = (curY - viaY) * 88;
		}
		// The last waypoint is the destination, so cnt must be at least 1 and no more than
		// viaArr.Length.
		arriveSpot = mgr.spots[TransferLocToIdx(viaArr[viaCnt - 1], 8)];
		arriveX = viaLoc[viaCnt - 1, 0];
		arriveY = viaLoc[viaCnt - 1, 1];
		StartCoroutine(RouteDropBlock(true));
	}

	// ブロックが斜め移動を行う為の型
	public void RouteWorpBlock(int makeDepth, int curLoc, int[] viaArr, int cnt)
	{
		viaCnt = cnt;
		viaLoc = new int[viaCnt,2];
		// Same as RouteDownBlock, but one cell higher and with no Elastic animation on landing.
		transform.localPosition = new Vector3(0, (makeDepth + 1) * 88f, 0);

		int curX = curLoc % 10;
		int curY = curLoc / 10;
		for (int i = 0; i < viaCnt; i++)
		{
			int viaX = viaArr[i] % 10;
			int viaY = viaArr[i] / 10;
			viaLoc[i, 0] = (viaX - curX) * 88;
			viaLoc[i, 1] = (curY - viaY) * 88;
		}
		arriveSpot = mgr.spots[TransferLocToIdx(viaArr[viaCnt - 1], 8)];
		arriveX = viaLoc[viaCnt - 1, 0];
		arriveY = viaLoc[viaCnt - 1, 1];
		StartCoroutine(RouteDropBlock(false));
	}

	// ブロックが斜め移動を行う為の型
	private IEnumerator RouteDropBlock(bool isElastic)
	{
		int DropSpd = mgr.dropStartSpd;
		// Acceleration here comes from the manager: it starts at accelStartSpd and steps by
		// accelSpd, unlike the fixed start of 5 and step of 1 in the straight drop.
		int accel = mgr.accelStartSpd;

		// Waypoints are visited in order and DropSpd carries over between them, so the block does
		// not slow down at each corner.
		for (int i = 0; i < viaCnt; i++)
		{
			while (transform.localPosition.x != viaLoc[i, 0] || transform.localPosition.y != viaLoc[i, 1])
			{
				if (DropSpd < mgr.dropEndSpd)
				{
					DropSpd += accel * accel;
					accel += mgr.accelSpd;
					if(DropSpd > mgr.dropEndSpd)
					{
						DropSpd = mgr.dropEndSpd;
					}
				}

				if (transform.localPosition.x != viaLoc[i,0] && transform.localPosition.y != viaLoc[i,1])
				{
					moveSpd = (int)(DropSpd * 1.414);
				}
				else
				{
					moveSpd = DropSpd;
				}
				transform.localPosition = Vector3.MoveTowards(transform.localPosition, new Vector3(viaLoc[i,0], viaLoc[i,1], 0), Time.deltaTime * moveSpd);
				// Same reveal and bomb-text rule as StraightDropBlock.
				if(transform.localPosition.y > 3)
				{
					if(transform.localPosition.y > 50){
						BombTurn.text = string.Empty;
					}else if(remainBombTurn >= 0){
						BombTurn.text = remainBombTurn + "";
					}
					blockImg.fillAmount = 1-((transform.localPosition.y - 3) / 88f);
				}else{
					if(remainBombTurn >= 0){
						BombTurn.text = remainBombTurn + "";
					}
					blockImg.fillAmount = 1;
				}
				yield return null;
			}
		}
		blockImg.fillAmount = 1;
		RouteDropEnd(isElastic);
	}
	
	private void RouteDropEnd(bool isElastic)
	{
		if(isElastic)
		{
			elasticAnime.Play("Elastic");
		}
		// Hands the block and its data to the final waypoint's spot through its route callback.
		arriveSpot.RouteDelieveryComplete(gameObject, blockType, blockStyle, remainBombTurn, bombType);
	}

	#endregion

	///* Remove                                                                 *//

	#region Remove

	public void DropAndRemove()
	{
		// Starts from the cell's origin and falls one cell, 88 units, before removal.
		transform.localPosition = new Vector3(0, 0, 0);
		dropArriveY = -88;
		StartCoroutine("DropBlockAndRemove");
	}

	private IEnumerator DropBlockAndRemove()
	{
		int DropSpd = mgr.dropStartSpd;
		int accel = 5;
		// A Top origin hides the lower part first as the block leaves the cell: fillAmount = 1 +
		// (y + 3)/88, so y = −47 gives 0.5 and y = −88 gives about 0.03.
		blockImg.fillOrigin = (int)Image.OriginVertical.Top;
		while (transform.localPosition.y != dropArriveY)
		{
			if (DropSpd < mgr.dropEndSpd)
			{
				DropSpd += accel * accel;
				accel ++;
				if(DropSpd > mgr.dropEndSpd)
				{
					DropSpd = mgr.dropEndSpd;
				}
			}
			transform.localPosition = Vector3.MoveTowards(transform.localPosition, new Vector3(0, dropArriveY, 0), Time.deltaTime * DropSpd);
			if(transform.localPosition.y < -3){
				blockImg.fillAmount = 1 + ((transform.localPosition.y +3) / 88f);
			}else{
				blockImg.fillAmount = 1;
			}
			yield return null;
		}
		// Resets fillOrigin to 0 before RemoveDropBlock takes the block.
		blockImg.fillOrigin = 0;
		listener.RemoveDropBlock(gameObject);
	}

	#endregion

}
