/*
 * Holds one board cell of the match puzzle. It tracks the cell's layer (rock, jelly, bind,
 * instrument, monster or a plain block), the block's type, style and bomb countdown, and flags
 * that last for one match. The spot keeps a SpotManager reference and reports points, effects,
 * block removals and finished moves to it. InitializeBeforeMatch clears the per-match flags.
 * CheckSpot, CheckCrush, CheckNearCrush, CheckBurst and the swap methods set them, and
 * BreakSpecial and BreakBlock use them to apply damage and fire special effects. Empty cells are
 * refilled through StraightDown or FollowRouteDown, which spawn blocks by createLevel or from
 * values received at a warp point.
 */
using UnityEngine;
using System.Collections;

public class Spot : Context
{
	#region field
	/// <summary>
	/// Layer a cell holds. SetSpot picks it by priority: Monster, Rock, Jelly, Bind, Instrument,
	/// then Normal. None marks a cell that is not live or a jelly-only maker.
	/// </summary>
	[HideInInspector]
	public enum State
	{
		None 			= 0,
		Normal 			= 1,
		Rock 			= 2,
		Jelly 			= 3,
		Bind 			= 4,
		Instrument 		= 5,
		Monster 		= 6,
	}

	// context.
	[HideInInspector]
	public SpotManager spotMgr;

	// member fields.
	private Block block;
	/// <summary>
	/// Number of blocks inserted into this spot. InsertBlock adds one; RemoveBlock, OpenRandomBox
	/// and NullBlock take one away but never go below zero.
	/// </summary>
	private int blockCnt;
	private GameObject waitingBlockObj;

	// spot fields.
	[HideInInspector]
	public int blockLoc;
	[HideInInspector]
	public int blockType;
	[HideInInspector]
	public int blockStyle;
	[HideInInspector]
	public int breakType;
	[HideInInspector]
	public int remainBombTurn;
	[HideInInspector]
	public int bombType;
	/// <summary>
	/// Set by ChangeBlock when this spot took part in a player swap rather than a swap back.
	/// CheckSpot then adds a bonus and chooses which special the block turns into.
	/// </summary>
	[HideInInspector]
	public bool isPoint;
	[HideInInspector]
	public SpotBase spotBase;
	[HideInInspector]
	public bool makerActive;
	/// <summary>
	/// Spawner kind used when a new block falls in: 1 crayon, 2 random box, 3 timer with createTurn
	/// turns. makerActive is true for any positive value.
	/// </summary>
	[HideInInspector]
	public int createLevel;
	[HideInInspector]
	public int createTurn;
	private State state;
	[HideInInspector]
	public int iceLevel;
	[HideInInspector]
	public int rockLevel;
	[HideInInspector]
	public int jellyLevel;
	[HideInInspector]
	public int bindLevel;
	[HideInInspector]
	public bool isJellyMaker;
	[HideInInspector]
	public int spotType;
	[HideInInspector]
	public int spotRotate;
	[HideInInspector]
	public int instrumentType;
	[HideInInspector]
	public int instrumentLevel;
	[HideInInspector]
	public int monsterType;
	[HideInInspector]
	public int monsterHP;
	[HideInInspector]
	public int monsterTurn;

	// burst fields.
	private int burstType;

	/// <summary>
	/// Burst kind for the current match. NONE means untouched and CRUSH a plain break. SPECIAL
	/// makes BreakSpecial fire the block's effect. ASHES is set by ChangeAndSpecial when the swap
	/// involves a bomb.
	/// </summary>
	private const int BURST_NONE 		= 0;
	private const int BURST_CRUSH 		= 1;
	private const int BURST_SPECIAL 	= 2;
	private const int BURST_ASHES 		= 3;

	// crush fields.
	private bool isCrush;				// 直接破壊フラグ.
	/// <summary>
	/// What the block becomes after the match: 0 a plain break, 1 to 4 that blockStyle, 50 the type
	/// 8 block. Only CheckSpot's isPoint branches set a non-zero value.
	/// </summary>
	private int crushType;
	private bool isSpecialMake;
	private bool isNearCrush;			// 周辺破壊フラグ.
	public bool isCrayonPoint;

	/// <summary>
	/// SetSpot reads a receiveLoc of 100 as a crayon point. A sendLoc above zero makes an empty
	/// spot a warp sender through IsWorp.
	/// </summary>
	public int receiveLoc;
	public int sendLoc;

	// jelly block appear.
	private bool justAppearJelly;

	// change block fields.
	private int changeType;
	/// <summary>
	/// Pending values from a swap partner, saved by ChangeBlock, ChangeAndSpecial or ChangeAndBoom
	/// and applied by Arrive, Special or Boom when the moved block is handed in.
	/// </summary>
	private int changeStyle;
	private int changeBombTurn;
	private int changeBombType;

	/// <summary>
	/// The spot's own type and style, saved by a bomb swap in ChangeAndSpecial and passed to
	/// UniqueBurst. The 50 effect in CrushSpecial also overwrites specialType with a random type.
	/// specialBombStyle packs two styles as min*10+max.
	/// </summary>
	private int specialType;
	private int specialStyle;
	private bool isSpecialBomb;
	private int specialBombStyle;

	// special crush.
	private int mSpotLoc;
	/// <summary>
	/// Once-per-match guards. isEdgeEffect keeps Edge from raising the cover twice, and
	/// specialCrushed keeps CrushSpecial from firing again. InitializeBeforeMatch resets both.
	/// </summary>
	private bool isEdgeEffect;
	private bool specialCrushed;

	// monster.
	public bool isCheckedAppear;

	// worp point.
	private int receiveBlockType;
	/// <summary>
	/// Block values received at a warp target by ReceiveWorp. While isWorpPoint is set, the next
	/// StraightDown or FollowRouteDown spawns a block from them and then clears the flag.
	/// </summary>
	private int receiveBlockStyle;
	private int receiveRemainBombTurn;
	private int receiveBombType;
	private bool isWorpPoint;
	#endregion

	#region set stage
	/// <summary>
	/// Loads one cell from stage data. A cell that is not live becomes None with blockType -1. For
	/// a live cell, special 1 makes an empty jelly maker, and special 0 chooses the state by
	/// priority; only Bind and Normal keep a block. A type of -99 draws a random type from 0 to
	/// blockTypeCnt-1, because Unity's integer Random.Range excludes its maximum. Any other special
	/// leaves state and block fields unchanged. breakType and isPoint are reset in every case.
	/// </summary>
	public void SetSpot(bool isLive, int sType, int sRotate, int special, int insLev, int insType, int loc, int receive, int send, int create, int cTurn,
						int mType, int mHP, int mTurn, int type, int style, int bombTurn, int bType, int ice, int rock, int jelly, int bind, SpotManager mgr)
	{
		spotMgr = mgr;
		blockLoc = loc;
		receiveLoc = receive;
		sendLoc = send;
		isCrayonPoint = (receiveLoc == 100);
		isJellyMaker = false;

		if(isLive)
		{
			spotType = sType;
			spotRotate = sRotate;
			createLevel = create;
			createTurn = cTurn;
			makerActive = (createLevel > 0)? true : false;
			iceLevel = ice;
			rockLevel = rock;
			jellyLevel = jelly;
			bindLevel = bind;
			instrumentLevel = insLev;
			instrumentType = insType;
			monsterType = mType;
			monsterHP = mHP;
			monsterTurn = mTurn;

			switch(special)
			{
            case 0:         // block, rock, jelly, bind, instrument.
				// Monster and the cover layers carry no visible block: blockType -1, style 0 and
				// no countdown.
				if(monsterType > 0)
				{
					state = State.Monster;
					// monster on spotbase.
					blockType = -1;
					blockStyle = 0;
					remainBombTurn = -1;
				}
				else if(rockLevel > 0)
				{
					state = State.Rock;
					blockType = -1;
					blockStyle = 0;
					remainBombTurn = -1;
				}
				else if(jellyLevel > 0)
				{
					state = State.Jelly;
					blockType = -1;
					blockStyle = 0;
					remainBombTurn = -1;
				}
				else if(bindLevel > 0)
				{
					state = State.Bind;
					if(type == -99)
						blockType = Random.Range(0, mgr.blockTypeCnt);
					else
						blockType = type;
					blockStyle = style;
					remainBombTurn = bombTurn;
					bombType = bType;
				}
				else if(instrumentLevel > 0)
				{
					state = State.Instrument;
					// instrument on spotbase.
					blockType = -1;
					blockStyle = 0;
					remainBombTurn = -1;
				}
				else 	//  normal block.
				{
					state = State.Normal;
					if(type == -99)
						blockType = Random.Range(0, mgr.blockTypeCnt);
					else
						blockType = type;
					blockStyle = style;
					remainBombTurn = bombTurn;
					bombType = bType;
				}
                break;
            case 1:         // jelly only
				state = State.None;
                blockType = -1;
				isJellyMaker = true;
                break;
			}
		}
		else
		{
			state = State.None;
			blockType = -1;
		}
		breakType = -1;
		isPoint = false;
	}
	/// <summary>
	/// First placement of a block: sets the listener, draws the image from the stage values and the
	/// bind overlay, then parents it with InsertBlock. SetSpot must run first so spotMgr and the
	/// fields are filled.
	/// </summary>
	public void InitBlock(GameObject blockObj)
	{
		block = blockObj.GetComponent<Block>();
		block.SetListener(spotMgr, this);
		block.SetImage(blockType, blockStyle, remainBombTurn, bombType);
		block.SetBind(bindLevel);
		InsertBlock(blockObj);
	}
	/// <summary>
	/// Makes blockObj the current block, counts it, points its listener here and snaps it to the
	/// spot's origin. The block value fields are left for the caller to set.
	/// </summary>
	public void InsertBlock(GameObject blockObj)
	{
		block = blockObj.GetComponent<Block>();
		blockCnt++;
		block.ChangeListener(this);
		blockObj.transform.SetParent(this.transform);
		blockObj.transform.localPosition = new Vector3(0, 0, 0);
	}
	/// <summary>
	/// Drops the bind overlay before handing the object back to spotMgr. The fields are always
	/// reset to the empty values (-1, 0, -1), even when no block was present.
	/// </summary>
	public void RemoveBlock()
	{
		if(block != null)
		{
			block.SetBind(0);
			spotMgr.RemoveBlock(block.gameObject);
			block = null;
			if(blockCnt > 0)
				blockCnt--;
		}
		blockType = -1;
		blockStyle = 0;
		remainBombTurn = -1;
	}
	/// <summary>
	/// Frees a block other than the current one. The block reference and blockCnt stay as they are,
	/// but the fields are reset to empty.
	/// </summary>
	public void RemoveDropBlock(GameObject obj)
	{
		spotMgr.RemoveBlock(obj);
		blockType = -1;
		blockStyle = 0;
		remainBombTurn = -1;
	}
	/// <summary>
	/// Replaces a random box with one of 12 equally likely rolls: 1 gives a chest (type 8), 2 give
	/// rock level 1 to 3, 2 give new jelly, 2 give a bomb and 5 give special style 1 to 4. The bomb
	/// and style rolls keep the old blockType, so the new block has the box's type.
	/// </summary>
	private void OpenRandomBox()
	{
		if(block != null)
		{
			block.SetBind(0);
			spotMgr.RemoveBlock(block.gameObject);
			block = null;
			if(blockCnt > 0)
				blockCnt--;
		}
		GameObject newBlock;

		// random event.
		switch(Random.Range(0, 12))
		{
		case 0:		// treasure chest.
			blockType = 8;
			blockStyle = 0;
			remainBombTurn = -1;
			newBlock = spotMgr.GetBlock();
			newBlock.transform.SetParent(this.transform);
			newBlock.transform.localPosition = Vector3.zero;
			block = newBlock.GetComponent<Block>();
			block.SetListener(spotMgr, this);
			block.SetImage(blockType, blockStyle, remainBombTurn, bombType);
			break;
		case 1:
		case 2:		// rock.
			blockType = -1;
			blockStyle = 0;
			remainBombTurn = -1;
			state = State.Rock;
			rockLevel = Random.Range(1, 4);
			spotBase.SetRockLevel(rockLevel);
			break;
		case 3:
		case 4:		// jelly.
			blockType = -1;
			blockStyle = 0;
			remainBombTurn = -1;
			state = State.Jelly;
			// Marks this jelly as new, so isAppearJelly ignores it until CheckAppear clears the
			// flag.
			justAppearJelly = true;
			jellyLevel = 1;
			spotBase.SetJellyLevel(jellyLevel);
			break;
		case 5:
		case 6:		// bomb.
			// bombType is 0 or 1. The countdown is 10 to 16 and is halved for type 1 by integer
			// division, so 13 becomes 6.
			bombType = Random.Range(0, 2);
			blockStyle = 0;
			remainBombTurn = Random.Range(10, 17);
			if(bombType == 1)
				remainBombTurn /= 2;
			newBlock = spotMgr.GetBlock();
			newBlock.transform.SetParent(this.transform);
			newBlock.transform.localPosition = Vector3.zero;
			block = newBlock.GetComponent<Block>();
			block.SetListener(spotMgr, this);
			block.SetImage(blockType, blockStyle, remainBombTurn, bombType);
			break;
		default:	// otherwise.
			blockStyle = Random.Range(1, 5);
			remainBombTurn = -1;
			newBlock = spotMgr.GetBlock();
			newBlock.transform.SetParent(this.transform);
			newBlock.transform.localPosition = Vector3.zero;
			block = newBlock.GetComponent<Block>();
			block.SetListener(spotMgr, this);
			block.SetImage(blockType, blockStyle, remainBombTurn, bombType);
			break;
		}
	}
	#endregion

	#region getter
	/// <summary>
	/// Lowers the count without touching the block reference or the fields.
	/// </summary>
	public void NullBlock()
	{
		if(blockCnt > 0)
			blockCnt--;
	}
	
	/// <summary>
	/// Jelly makers count as board cells here even though their state is None; isLive does not
	/// count them.
	/// </summary>
	public bool existSpot()
	{
		return (state != State.None || isJellyMaker)? true : false;
	}
	
	public bool isLive()
	{
		return (state == State.None)? false : true;
	}
	
	public bool isJelly()
	{
		return (state == State.Jelly)? true : false;
	}
	
	public bool isAppearJelly()
	{
		return (isJelly() && !justAppearJelly)? true : false;
	}
	
	/// <summary>
	/// A visible block is a Normal or Bind cell with a type. IsMoveableBlock excludes Bind, so a
	/// bound block can break but not move.
	/// </summary>
	public bool IsBlock()
	{
		return ((state == State.Normal || state == State.Bind) && blockType != -1)? true : false;
	}

	public bool IsCrayon()
	{
		return (blockType == 9)? true : false;
	}
	
	public bool IsMoveableBlock()
	{
		return (state == State.Normal && blockType != -1)? true : false;
	}

	public bool IsJellyableBlock()
	{
		if(IsMoveableBlock() && !IsCrayon())
			return true;
		else
			return false;
	}
	
	/// <summary>
	/// Type 8, or any style from 1 to 4, carries an effect. Styles 0 and 6 do not.
	/// </summary>
	public bool IsSpecialBlock()
	{
		return (blockType == 8 || (blockStyle > 0 && blockStyle < 5))? true : false;	// block or special.
	}

	public bool IsBurstBlock()
	{
		return (IsMoveableBlock() && IsSpecialBlock())? true : false;	// block or special.
	}

	public bool IsMonster()
	{
		return (state == State.Monster)? true : false;
	}
	
	/// <summary>
	/// Drops any warp block still pending before checking whether this spot sends one.
	/// </summary>
	public bool CheckWorp()
	{
		isWorpPoint = false;
		return IsWorp();
	}
	
	public bool IsWorp()
	{
		return (blockType == -1 && sendLoc > 0)? true : false;
	}
	
	public bool CanMove()
	{
		bool b = true;
		if(state != State.Normal) b = false;
		if(blockType == -1) b = false;
		return b;
	}
	
	/// <summary>
	/// An empty Normal cell can still receive a drop, unlike CanMove.
	/// </summary>
	public bool CanDrop()
	{
		bool b = true;
		if(state != State.Normal) b = false;
		return b;
	}
	
	/// <summary>
	/// Only a plain, unstyled Normal block of type 0 to 7 with no countdown takes part in a
	/// shuffle.
	/// </summary>
	public bool CanShuffle()
	{
		bool b = true;
		if(state != State.Normal) b = false;
		if(blockType < 0 || blockType > 7) b = false;
		if(blockStyle != 0) b = false;
		if(remainBombTurn != -1) b = false;
		return b;
	}
	#endregion

	#region method in effect
	public bool IsBomb()
	{
		return (IsBlock() && remainBombTurn >= 0)? true : false;
	}
	
	/// <summary>
	/// Defuses a bomb by forcing a plain crush. Bind is stripped and the state set to Normal first,
	/// so BreakBlock breaks the block instead of stopping at the bind layer.
	/// </summary>
	public void ClearBomb()
	{
		if(!IsBomb()) return;
		bindLevel = 0;
		state = State.Normal;
		burstType = BURST_CRUSH;
		CheckCrush();
	}

	/// <summary>
	/// Needs a current block, since the new count is drawn on it.
	/// </summary>
	public void IncreaseBombTurn(int turn)
	{
		remainBombTurn += turn;
		block.SetBombTurn(remainBombTurn);
	}

	public bool IsSnare()
	{
		return (IsBlock() && bindLevel > 0)? true : false;
	}

	public void SetExpression()
	{
		if(block != null && CanShuffle())
			block.SetExpression();
	}
	
	/// <summary>
	/// Covers the cell with jelly. The state changes, the jelly level goes up by one and the block
	/// is removed.
	/// </summary>
	public void AppearJelly()
	{
		state = State.Jelly;
		jellyLevel++;
		RemoveBlock();
		spotBase.AppearJelly();
	}
	
	/// <summary>
	/// Keeps the current style but clears any countdown.
	/// </summary>
	public void ChangeSpecial()
	{
		blockType = 8;
		remainBombTurn = -1;
		block.SetImage(blockType, blockStyle, remainBombTurn, bombType);
	}
	
	public void ChangeStyle()
	{
		blockStyle = Random.Range(1, 5);
		remainBombTurn = -1;
		block.SetImage(blockType, blockStyle, remainBombTurn, bombType);
	}
	#endregion

	// ハンマー用変換.
	public int Hammering()
	{
		// Marks the cell for a hammer hit and returns a score weight. It returns 0 for an empty
		// cell or a type 9 block, and 2 for a special (type 8, or a style other than 0 or 6).
		// Otherwise it returns 1. Covered cells are only marked, and their burst type is left as
		// it is.
		int point = 1;
		switch(state)
		{
		case State.None:
			point = 0;
			break;
		case State.Rock:
			CheckCrush();
			break;
		case State.Jelly:
			CheckCrush();
			break;
		case State.Bind:
			CheckCrush();
			break;
		case State.Instrument:
			CheckCrush();
			break;
		case State.Monster:
			CheckCrush();
			break;
		default:
			if(blockType == 9)		// cran.
			{
				point = 0;
			}
			else
			{
				CheckCrush();
				if(blockType == 8)	// rink.
				{
					burstType = BURST_SPECIAL;
					point = 2;
				}
				else
				{
					if(blockStyle == 0 || blockStyle == 6)	// normal.
					{
						burstType = BURST_CRUSH;
					}
					else
					{
						burstType = BURST_SPECIAL;
						point = 2;
					}
				}
			}
			break;
		}
		return point;
	}

	public void Bururu()
	{
		// Only a movable block plays the shake.
		if(CanMove())
			block.Bururu();
	}
	
	/// <summary>
	/// Starts moving this block toward mSpot (Change flag 0) and saves mSpot's values for Arrive. A
	/// rechange plays the blockMiss sound and clears isPoint. Otherwise isPoint marks this spot for
	/// CheckSpot's bonus.
	/// </summary>
	public void ChangeBlock(Spot mSpot, bool rechange)
	{
		if(rechange)
			Singleton<SoundManager>.Instance.PlayEffectSound("blockMiss");

		isPoint = (rechange)? false : true;
		changeType = mSpot.blockType;
		changeStyle = mSpot.blockStyle;
		changeBombTurn = mSpot.remainBombTurn;
		changeBombType = mSpot.bombType;
		block.Change(blockLoc, mSpot, 0);
	}
	
	/// <summary>
	/// The incoming object becomes the current block and takes the values saved by ChangeBlock.
	/// spotMgr is told afterwards.
	/// </summary>
	public void Arrive(GameObject obj)
	{
		InsertBlock(obj);
		blockType = changeType;
		blockStyle = changeStyle;
		remainBombTurn = changeBombTurn;
		bombType = changeBombType;
		spotMgr.Arrive();
	}
	
	/// <summary>
	/// A swap that triggers a special. CheckSpot has no case for breakType 10, so it scores nothing
	/// for this spot. With isBomb, the burst becomes ASHES and this spot's own type and style are
	/// kept for UniqueBurst. Without it, specialType and specialStyle keep whatever they held
	/// before.
	/// </summary>
	public void ChangeAndSpecial(Spot mSpot, bool isBomb)
	{
		isSpecialBomb = isBomb;
		mSpotLoc = mSpot.blockLoc;
		changeType = mSpot.blockType;
		changeStyle = mSpot.blockStyle;
		breakType = 10;
		if(isSpecialBomb)
		{
			burstType = BURST_ASHES;
			specialType = blockType;
			specialStyle = blockStyle;
		}
		// flag 0 = 普通.
		// flag 1 = special.
		// flag 2 = bomb.
		block.Change(blockLoc, mSpot, 1);
	}
	
	/// <summary>
	/// Takes the partner's type and style, clears any countdown, marks the cell crushed and
	/// outlined, then starts UniqueBurst from this location.
	/// </summary>
	public void Special(GameObject obj)
	{
		InsertBlock(obj);
		blockType = changeType;
		blockStyle = changeStyle;
		remainBombTurn = -1;
		bombType = 0;
		CheckCrush();
		Edge();
		spotMgr.UniqueBurst(isSpecialBomb, blockLoc, specialType, specialStyle);
	}
	
	/// <summary>
	/// A swap of two specials. The styles are packed smallest first, so styles 3 and 1 give 13, the
	/// same as 1 and 3.
	/// </summary>
	public void ChangeAndBoom(Spot mSpot, bool isBomb)
	{
		isSpecialBomb = isBomb;
		mSpotLoc = mSpot.blockLoc;
		changeType = mSpot.blockType;
		changeStyle = mSpot.blockStyle;
		changeBombTurn = mSpot.remainBombTurn;
		changeBombType = mSpot.bombType;
		int min = (blockStyle > changeStyle)? changeStyle : blockStyle;
		int max = (min == blockStyle)? changeStyle : blockStyle;
		specialBombStyle = min * 10 + max;
		// flag 0 = 普通.
		// flag 1 = special.
		// flag 2 = bomb.
		block.Change(blockLoc, mSpot, 2);
	}
	
	/// <summary>
	/// Style and crushType are reset to 0 so Crush removes the block as a plain one. RareBurst then
	/// gets the packed style and both locations.
	/// </summary>
	public void Boom(GameObject obj)
	{
		InsertBlock(obj);
		blockStyle = 0;
		crushType = 0;
		CheckCrush();
		Edge();
		spotMgr.RareBurst(isSpecialBomb, specialBombStyle, blockLoc, mSpotLoc);
	}
	
	/// <summary>
	/// With style 0, a plain movable block only shows the style 5 image, and blockStyle stays 0.
	/// Any other style is stored in blockStyle as well. Neighbours are then marked for near crush
	/// and this cell for crush, 10 points are added, and FlowerArrive starts.
	/// </summary>
	public void Flower(int style)
	{
		Singleton<SoundManager>.Instance.PlayEffectSound("SE_GoldBambooCheck01");
		// 表示アイテムを設置.
		if(IsBlock() && block != null)
		{
			if(style == 0)	// small 1x1.
			{
				if(IsMoveableBlock() && blockStyle == 0)
				{
					block.SetImage(blockType, 5, -1, bombType);
				}
			}
			else
			{
				block.SetImage(blockType, blockStyle = style, remainBombTurn, bombType);
			}
		}
		spotMgr.CheckNearByCrush(blockLoc);
		CheckCrush();
		spotMgr.GetPoint(10);
		Edge();
		StartCoroutine("FlowerArrive");
	}

	public void SuperFlower()
	{
		if(IsBlock() && block != null)
		{
			spotMgr.GetPoint(10);
			if(IsMoveableBlock() && blockStyle == 0)
			{
				block.SetImage(blockType, 5, -1, bombType);
			}
		}
		// A crayon is never marked or outlined by the super flower.
		if(!IsCrayon())
		{
			CheckCrush();
			Edge();
		}
		StartCoroutine("FlowerArrive");
	}

	IEnumerator FlowerArrive()
	{
		// Waits on Waitamoment with 0.3 before telling spotMgr that the flower has landed.
		yield return StartCoroutine("Waitamoment", 0.3f);
		spotMgr.FlowerArrive();
	}

	public void RemainFlower()
	{
		// Changes the image only for a plain movable block, but the crush mark and outline are
		// applied in every case.
		if(IsBlock() && block != null && IsMoveableBlock() && blockStyle == 0)
		{
			block.SetImage(blockType, 5, -1, bombType);
		}
		burstType = BURST_CRUSH;
		CheckCrush();
		Edge();
	}
	
	// ジュエル確定.
	public void Edge()
	{
		// Runs at most once per match because of the flag that InitializeBeforeMatch resets.
		if(isEdgeEffect) return;
		isEdgeEffect = true;
		RaiseOnTheCover(true);
	}

	/// <summary>
	/// Sends the cell's top layer to spotMgr.OnTheCover. Its level arguments are, in order, rock,
	/// ice, jelly, bind, instrument level, instrument type and monster type. A Normal cell can
	/// raise both ice and its block, and is outlined only if one of them was raised. A None cell
	/// raises nothing.
	/// </summary>
	public void RaiseOnTheCover(bool edge)
	{
		switch(state)
		{
		case State.Monster:
			spotMgr.OnTheCover(0, 0, 0, 0, 0, 0, monsterType, blockLoc);
			if(edge)
				spotMgr.ActiveOutLine(blockLoc);
			break;
		case State.Rock:
			spotMgr.OnTheCover(rockLevel, 0, 0, 0, 0, 0, 0, blockLoc);
			if(edge)
				spotMgr.ActiveOutLine(blockLoc);
			break;
		case State.Jelly:
			spotMgr.OnTheCover(0, 0, jellyLevel, 0, 0, 0, 0, blockLoc);
			if(edge)
				spotMgr.ActiveOutLine(blockLoc);
			break;
		case State.Normal:
			bool onCoverFlag = false;
			if(iceLevel > 0)
			{
				spotMgr.OnTheCover(0, iceLevel, 0, 0, 0, 0, 0, blockLoc);
				onCoverFlag = true;
			}
			if(IsBlock())
			{
				spotMgr.OnTheCover(block, blockLoc);
				onCoverFlag = true;
			}
			if(onCoverFlag && edge)
				spotMgr.ActiveOutLine(blockLoc);
			break;
		case State.Bind:
			spotMgr.OnTheCover(0, 0, 0, bindLevel, 0, 0, 0, blockLoc);
			if(edge)
				spotMgr.ActiveOutLine(blockLoc);
			break;
		case State.Instrument:
			spotMgr.OnTheCover(0, 0, 0, 0, instrumentLevel, instrumentType, 0, blockLoc);
			if(edge)
				spotMgr.ActiveOutLine(blockLoc);
			break;
		}
	}
	
	// ブロック前面表示.
	public void RaiseBlock()
	{
		if(IsBlock())
			spotMgr.OnTheCover(block, blockLoc);
	}
	
	// ブロックをカバーの後ろに戻す.
	public void BackDownToCover()
	{
		if(IsBlock())
			block.gameObject.transform.SetParent(this.gameObject.transform);
	}

	#region check method.
	/// <summary>
	/// Must run before each match check so that marks from the previous cycle do not carry over. A
	/// random box maker (createLevel 2) also has its maker reset.
	/// </summary>
	public void InitializeBeforeMatch()
	{
		isCrush = false;
		isNearCrush = false;
		isSpecialMake = false;
		isEdgeEffect = false;
		specialCrushed = false;
		breakType = -1;
		burstType = BURST_NONE;
		crushType = 0;
		if(createLevel == 2)
			spotBase.ResetRandomBoxMaker();
	}

	// SpecialMake in CheckSpot().
	// from Game.CheckMatch().
	// not jelly = OK.
	public bool CheckSpot()
	{
		// combo is true for a Normal block with style 1 to 4 in a match. breakType cases 2 to 7
		// mark the cell and its neighbours and add 10 points. A swapped spot (isPoint) also earns
		// a bonus and sets crushType: 3 gives 1, 4 gives 3, 5 gives 4, 6 gives 2, and 7 gives 50.
		// Case 2 adds 100 but leaves crushType at 0. Example: a swap with breakType 4 adds
		// POINT_TYPE_4LINE plus 10 and sets crushType 3. Bind cells keep their countdown. Any
		// other breakType, including -1, does nothing.
		bool combo = (state == State.Normal && blockStyle > 0 && blockStyle < 5 && breakType >= 1)? true : false;
		switch(breakType)
		{
		case 2:
			CheckCrush();
			spotMgr.CheckNearByCrush(blockLoc);
			if(isPoint)
				spotMgr.GetPoint(100);
			spotMgr.GetPoint(10);
			burstType = (combo)? BURST_SPECIAL : BURST_CRUSH;
			if(state != State.Bind)
				remainBombTurn = -1;
			break;
		case 3:
			CheckCrush();
			spotMgr.CheckNearByCrush(blockLoc);
			if(isPoint)
			{
				spotMgr.GetPoint(200);
				spotMgr.GetPoint(10);
				burstType = (combo)? BURST_SPECIAL : BURST_CRUSH;
				crushType = 1;
			}
			else
			{
				spotMgr.GetPoint(10);
				burstType = (combo)? BURST_SPECIAL : BURST_CRUSH;
			}
			if(state != State.Bind)
				remainBombTurn = -1;
			break;
		case 4:
			CheckCrush();
			spotMgr.CheckNearByCrush(blockLoc);
			if(isPoint)
			{
				spotMgr.GetPoint(POINT_TYPE_4LINE);
				spotMgr.GetPoint(10);
				burstType = (combo)? BURST_SPECIAL : BURST_CRUSH;
				crushType = 3;
			}
			else
			{
				spotMgr.GetPoint(10);
				burstType = (combo)? BURST_SPECIAL : BURST_CRUSH;
			}
			if(state != State.Bind)
				remainBombTurn = -1;
			break;
		case 5:
			CheckCrush();
			spotMgr.CheckNearByCrush(blockLoc);
			if(isPoint)
			{
				spotMgr.GetPoint(POINT_TYPE_4LINE);
				spotMgr.GetPoint(10);
				burstType = (combo)? BURST_SPECIAL : BURST_CRUSH;
				crushType = 4;
			}
			else
			{
				spotMgr.GetPoint(10);
				burstType = (combo)? BURST_SPECIAL : BURST_CRUSH;
			}
			if(state != State.Bind)
				remainBombTurn = -1;
			break;
		case 6:
			CheckCrush();
			spotMgr.CheckNearByCrush(blockLoc);
			if(isPoint)
			{
				spotMgr.GetPoint(POINT_TYPE_3BY3);
				spotMgr.GetPoint(10);
				burstType = (combo)? BURST_SPECIAL : BURST_CRUSH;
				crushType = 2;
			}
			else
			{
				spotMgr.GetPoint(10);
				burstType = (combo)? BURST_SPECIAL : BURST_CRUSH;
			}
			if(state != State.Bind)
				remainBombTurn = -1;
			break;
		case 7:
			CheckCrush();
			spotMgr.CheckNearByCrush(blockLoc);
			if(isPoint)
			{
				spotMgr.GetPoint(POINT_TYPE_SPECIAL);
				spotMgr.GetPoint(10);
				burstType = (combo)? BURST_SPECIAL : BURST_CRUSH;
				crushType = 50;
			}
			else
			{
				spotMgr.GetPoint(10);
				burstType = (combo)? BURST_SPECIAL : BURST_CRUSH;
			}
			if(state != State.Bind)
				remainBombTurn = -1;
			break;
		}
		return combo;
	}
	#endregion

	#region break method.
	public void CheckCrush()
	{
		// Only records the mark. BreakBlock applies the damage later.
		isCrush = true;
	}
	
	// ジュエル確定の周辺破壊フラグ.
	public void CheckNearCrush()
	{
		isNearCrush = true;
	}
	
	// from Spot.ClearBomb().
	// from Edge().
	// from SpotManager.CheckNearByCrush().
	public void CheckBurst()
	{
		// jewel or already crushed.
		if(isCrush || IsCrayon()) return;
		// direct crush.
		CheckCrush();
		// Points and the outline come only with the first mark, because an already crushed cell or
		// a crayon returns early.
		spotMgr.GetPoint(10);
		Edge();
	}

	// from CheckMatch().
	public bool CheckBombTurn()
	{
		// Counts a live bomb down by one and returns true only on the call that reaches 0. A count
		// of -1 or 0 is left alone and returns false. Example: 2 to 1 returns false; 1 to 0
		// returns true.
		if(remainBombTurn > 0)
		{
			remainBombTurn -= 1;
			block.SetImage(blockType, blockStyle, remainBombTurn, bombType);
			if(remainBombTurn == 0)
			{
				return true;
			}
		}
		return false;
	}
	
	public void ReadyShuffle()
	{
		// Blanks the image with type -1 while the fields keep their values. StartShuffle redraws
		// from the fields, so values changed in between show up then.
		block.SetImage(-1, 0, -1, bombType);
	}
	public void StartShuffle()
	{
		block.SetImage(blockType, blockStyle, remainBombTurn, bombType);
	}
	
	public bool CheckCrushSpot()
	{
		bool combo = false;
		// Turns a crushed special that no match gave a burst into a special burst. A type 8 block
		// is also set to blockStyle 50. Returns true only when this happens.
		if(burstType == BURST_NONE && isCrush && IsBurstBlock())
		{
			if(blockType == 8)	// anti.
				blockStyle = 50;
			burstType = BURST_SPECIAL;
			crushType = 0;
			combo = true;
		}
		return combo;
	}

	/// <summary>
	/// Forces any remaining special to burst. Only a type 8 block is also marked crushed here;
	/// styles 1 to 4 keep whatever crush mark they already have.
	/// </summary>
	public bool CheckRemainSpecial()
	{
		bool combo = false;
		if(blockType == 8)		// antirink.
		{
			burstType = BURST_SPECIAL;
			crushType = 0;
			isCrush = true;
			combo = true;
		}
		else if(blockStyle > 0 && blockStyle < 5)
		{
			burstType = BURST_SPECIAL;
			crushType = 0;
			combo = true;
		}
		return combo;
	}

	// UniqueTorp.
	public void BreakSpecial()
	{
		// Applies the burst type. For CRUSH, crushType 0 only outlines the cell, and 1 to 4 or 50
		// upgrade the block in place; crushType is kept, so Crush later keeps the block instead of
		// removing it. For SPECIAL, the current effect fires first. With an upgrade pending, the
		// new style or type 8 is then applied and its effect fires too, before specialCrushed is
		// set, so an upgraded special bursts twice. crushType is then reset so Crush removes the
		// block as a plain one.
		switch(burstType)
		{
		case BURST_NONE:
			break;
		case BURST_CRUSH:
			switch(crushType)
			{
			case 0:
				Edge();
				break;
			case 1:
			case 2:
			case 3:
			case 4:
				blockStyle = crushType;
				block.SetImage(blockType, blockStyle, -1, bombType);
				break;
			case 50:
				blockType = 8;	// rink.
				block.SetImage(blockType, blockStyle, -1, bombType);
				break;
			}
			break;
		case BURST_SPECIAL:
			switch(crushType)
			{
			case 0:
				CrushSpecial();
				specialCrushed = true;
				break;
			case 1:
			case 2:
			case 3:
			case 4:
				CrushSpecial();
				blockStyle = crushType;
				block.SetImage(blockType, blockStyle, -1, bombType);
				CrushSpecial(crushType);
				specialCrushed = true;
				crushType = 0;
				break;
			case 50:
				CrushSpecial();
				blockType = 8;	// rink.
				block.SetImage(blockType, blockStyle, -1, bombType);
				CrushSpecial(crushType);
				specialCrushed = true;
				crushType = 0;
				break;
			}
			break;
		}
	}
	
	// UniqueCombo Normal.
	// from Game.CheckCrush().
	// from Game.CheckBreak().
	public void BreakBlock()
	{
		// A direct crush takes precedence; near-crush damage applies only when the cell was not
		// hit directly.
		if(isCrush)
		{
			Crush();
		}
		else if(isNearCrush)
		{
			NearCrush();
		}
	}

	/// <summary>
	/// Damages only the topmost layer, in the order monster, instrument, rock, jelly, bind. When a
	/// layer reaches 0 the cell turns Normal and any block is cleared, except that bind keeps its
	/// block. Only an uncovered cell reaches the last branch, where ice and the block are hit in
	/// the same pass.
	/// </summary>
	private void Crush()
	{
		if(monsterType > 0)
		{
			if(spotBase.AttackMonster(spotMgr.monsterAttackDamage))
			{
				// Destroyed monster.
				monsterType = 0;
				state = State.Normal;
				RemoveBlock();
			}
		}
		else if(instrumentLevel > 0)
		{
			instrumentLevel -= 1;
			spotMgr.InstrumentCrush(blockLoc);
			spotBase.SetInstrument(instrumentLevel, instrumentType);
			if(instrumentLevel == 0)
			{
				// Destroyed instrument.
				spotMgr.CheckGetInstrument(instrumentType, blockLoc);
				state = State.Normal;
				RemoveBlock();
			}
		}
		else if(rockLevel > 0)
		{
			rockLevel -= 1;
			spotMgr.RockCrush(blockLoc);
			spotBase.SetRockLevel(rockLevel);
			if(rockLevel == 0)
			{
				// Destroyed rock.
				state = State.Normal;
				RemoveBlock();
			}
		}
		else if(jellyLevel > 0)
		{
			jellyLevel -= 1;
			spotMgr.JellyCrush(blockLoc);
			spotBase.SetJellyLevel(jellyLevel);
			if(jellyLevel == 0)
			{
				// Destroyed jelly.
				state = State.Normal;
				RemoveBlock();
			}
		}
		else if(bindLevel > 0)
		{
			bindLevel -= 1;
			spotMgr.SnareCrush(blockLoc);
			block.SetBind(bindLevel);
			if(bindLevel == 0)
			{
				// Destroyed Snare.
				state = State.Normal;
			}
			Singleton<SoundManager>.Instance.PlayEffectSound("SE_NormalBlockBang01");
		}
		else
		{
			// On a Normal cell, ice loses one level while the block below is handled in the same
			// hit. iceCrush chooses the burst effect.
			bool iceCrush = false;	// hardice.
			if(state == State.Normal && iceLevel > 0)	// normal and ice.
			{
				iceCrush = true;
				iceLevel -= 1;
				spotMgr.CheckBreakIce();
				spotBase.SetIceLevel(iceLevel);
			}
			// 0 removes the block, or opens it when it is a style 6 random box. 1 to 4 keep the
			// block with that style, and 50 keeps it as type 8.
			switch(crushType)
			{
			case 0:
				if(IsBlock())
				{
					spotMgr.CheckBreakBlock(blockType);
					if(blockStyle == 6)		// random box.
						OpenRandomBox();
					else
						RemoveBlock();
				}
				break;
			case 1:
			case 2:
			case 3:
			case 4:
				spotMgr.CheckBreakBlock(blockType);
				blockStyle = crushType;
				block.SetImage(blockType, blockStyle, -1, bombType);
				break;
			case 50:
				blockType = 8;	// rink.
				block.SetImage(blockType, blockStyle, -1, bombType);
				break;
			}
			spotMgr.EffectBurst(blockLoc, iceCrush);	// crush.
			Singleton<SoundManager>.Instance.PlayEffectSound("SE_NormalBlockBang01");
		}
	}
	
	/// <summary>
	/// Neighbour damage uses the same layer order as Crush, but bind, ice and plain blocks are
	/// never affected.
	/// </summary>
	private void NearCrush()
	{
		if(monsterType > 0)
		{
			if(spotBase.AttackMonster(spotMgr.monsterAttackDamage))
			{
				// Destroyed monster.
				monsterType = 0;
				state = State.Normal;
				RemoveBlock();
			}
		}
		else if(instrumentLevel > 0)
		{
			instrumentLevel -= 1;
			spotMgr.InstrumentCrush(blockLoc);
			spotBase.SetInstrument(instrumentLevel, instrumentType);
			if(instrumentLevel == 0)
			{
				// Destroyed instrument.
				spotMgr.CheckGetInstrument(instrumentType, blockLoc);
				state = State.Normal;
				RemoveBlock();
			}
		}
		else if(rockLevel > 0)
		{
			rockLevel -= 1;
			spotMgr.RockCrush(blockLoc);
			spotBase.SetRockLevel(rockLevel);
			if(rockLevel == 0)
			{
				// Destroyed rock.
				state = State.Normal;
				RemoveBlock();
			}
		}
		else if(jellyLevel > 0)
		{
			jellyLevel -= 1;
			spotMgr.JellyCrush(blockLoc);
			spotBase.SetJellyLevel(jellyLevel);
			if(jellyLevel == 0)
			{
				// Destroyed jelly.
				state = State.Normal;
				RemoveBlock();
			}
		}
	}
	
	// サイドブロック消滅ユニーク効果完成済み.
	// 爆発＆ベタ落ち.
	private void CrushSpecial()
	{
		Edge();	// normal crush and guard.
		// Type 8 always fires effect 50 whatever its style. Otherwise blockStyle picks the effect,
		// and styles outside 1 to 4 fire nothing.
		if(blockType == 8)
		{
			CrushSpecial(50);	// rink.
		}
		else
		{
			CrushSpecial(blockStyle);
		}
	}
	
	private void CrushSpecial(int style)
	{
		// Callers set specialCrushed after firing. This guard only stops a call made after that
		// point.
		if(specialCrushed) return;
		switch(style)
		{
		case 1:
			Singleton<SoundManager>.Instance.PlayEffectSound("SE_SpecialBlockBang01");
			spotMgr.SmallEffect(blockLoc);
			break;
		case 2:
			Singleton<SoundManager>.Instance.PlayEffectSound("SE_SpecialBlockBang01");
			spotMgr.BigEffect(blockLoc);
			break;
		case 3:
			Singleton<SoundManager>.Instance.PlayEffectSound("SE_SpecialBlockBang01");
			spotMgr.WidthEffect(blockLoc);
			break;
		case 4:
			Singleton<SoundManager>.Instance.PlayEffectSound("SE_SpecialBlockBang01");
			spotMgr.HeightEffect(blockLoc);
			break;
		case 50:
			Singleton<SoundManager>.Instance.PlayEffectSound("SE_SpecialBlockBang01");
			// Stores a random type from 0 to blockTypeCnt-1 in specialType for the chain burst.
			specialType = Random.Range(0, spotMgr.blockTypeCnt);
			spotMgr.UniqueChainBurst(blockLoc, specialType);
			break;
		}
	}
	#endregion
	
	// ベタ落ち.
	public void StraightDown(int idx, int loc)
	{
		// Three cases. A pending warp spawns a block with the received values. idx 0 sends this
		// spot's own block down to loc and clears the fields. Any other idx spawns a new block
		// from the maker. The local block variable hides the field, so spawned blocks do not
		// change the current block here.
		if(isWorpPoint)
		{
			GameObject newBlock = spotMgr.GetBlock();
			newBlock.transform.SetParent(this.transform);
			Block block = newBlock.GetComponent<Block>();
			block.SetListener(spotMgr, this);
			block.SetImage(receiveBlockType, receiveBlockStyle, receiveRemainBombTurn, receiveBombType);
			block.StraightWorpBlock(idx, blockLoc, loc);
			isWorpPoint = false;
		}
		else if(idx == 0)
		{
			blockType = -1;
			blockStyle = 0;
			remainBombTurn = -1;
			block.StraightDownBlock(idx, blockLoc, loc);
		}
		else
		{
			int type = -1;
			int style = 0;
			int turn = -1;
			// A crayon maker spawns type 9 with the crayon location stored in style, or a random
			// type when CanCreateCrayon returns a negative value. A random box maker spawns style
			// 6, and a timer maker spawns with a createTurn countdown. Any other createLevel
			// spawns type -1.
			switch(createLevel)
			{
			case 1:	// cran.
				int newLoc = spotMgr.CanCreateCrayon();
				if(newLoc < 0)
				{
					type = Random.Range(0, spotMgr.blockTypeCnt);
					style = 0;
					turn = -1;
				}
				else
				{
					type = 9;				// cran.
					style = newLoc;			// cran newLoc.
					turn = -1;
					spotMgr.ExistCrayon(newLoc);
				}
				break;
			case 2:	// random box.
				spotBase.MakeRandomBox();
				type = Random.Range(0, spotMgr.blockTypeCnt);
				style = 6;	// random box.
				turn = -1;
				break;
			case 3:	// timer.
				type = Random.Range(0, spotMgr.blockTypeCnt);
				style = 0;
				turn = createTurn;
				break;
			}
			GameObject newBlock = spotMgr.GetBlock();
			newBlock.transform.SetParent(this.transform);
			Block block = newBlock.GetComponent<Block>();
			block.SetListener(spotMgr, this);
			block.SetImage(type, style, turn, bombType);
			block.StraightDownBlock(idx, blockLoc, loc);
		}
	}
	
	// くねくね落ち.
	public void FollowRouteDown(int idx, int[] route, int cnt)
	{
		// run position compression.
		// 左左下左右右は、左左左左右右として解釈する.
		int[] newRoute = new int[cnt];
		int newCnt = 0;
		int routeDirec = 0;
		// Keeps only turning points. An entry is kept when the step after it changes the
		// last-digit difference, which starts at 0, and the final entry is always added. Example:
		// 13, 23, 33, 34 keeps 33 (where the difference becomes 1) and 34, so newCnt is 2. Needs
		// cnt of at least 1 and at least cnt entries in route.
		for(int i=1; i<newRoute.Length; ++i)
		{
			if((route[i] % 10) - (route[i-1] % 10) != routeDirec)
			{
				routeDirec = (route[i] % 10) - (route[i-1] % 10);
				newRoute[newCnt] = route[i-1];
				newCnt += 1;
			}
		}
		newRoute[newCnt] = route[cnt-1];
		newCnt += 1;

		// Same three cases as StraightDown, but the block follows the compressed route.
		if(isWorpPoint)
		{
			GameObject newBlock = spotMgr.GetBlock();
			newBlock.transform.SetParent(this.transform);
			Block block = newBlock.GetComponent<Block>();
			block.SetListener(spotMgr, this);
			block.SetImage(receiveBlockType, receiveBlockStyle, receiveRemainBombTurn, receiveBombType);
			block.RouteWorpBlock(idx, blockLoc, newRoute, newCnt);
			isWorpPoint = false;
		}
		else if(idx == 0)
		{
			blockType = -1;
			blockStyle = 0;
			remainBombTurn = -1;
			block.RouteDownBlock(idx, blockLoc, newRoute, newCnt);
		}
		else
		{
			int type = -1;
			int style = 0;
			int turn = -1;
			switch(createLevel)
			{
			case 1:	// cran.
				int newLoc = spotMgr.CanCreateCrayon();
				if(newLoc < 0)
				{
					type = Random.Range(0, spotMgr.blockTypeCnt);
					style = 0;
					turn = -1;
				}
				else
				{
					type = 9;				// cran.
					style = newLoc;			// cran newLoc.
					turn = -1;
					spotMgr.ExistCrayon(newLoc);
				}
				break;
			case 2:	// random box.
				spotBase.MakeRandomBox();
				type = Random.Range(0, spotMgr.blockTypeCnt);
				style = 6;	// random box.
				turn = -1;
				break;
			case 3:	// timer.
				type = Random.Range(0, spotMgr.blockTypeCnt);
				style = 0;
				turn = createTurn;
				break;
			}
			GameObject newBlock = spotMgr.GetBlock();
			newBlock.transform.SetParent(this.transform);
			Block block = newBlock.GetComponent<Block>();
			block.SetListener(spotMgr, this);
			block.SetImage(type, style, turn, bombType);
			block.RouteDownBlock(idx, blockLoc, newRoute, newCnt);
		}
	}

	// ベタ落ち完了時.
	public void StraightDelieveryComplete(GameObject obj, int type, int style, int bombTurn, int bType)
	{
		// The delivered object becomes the current block with the values it carried, and spotMgr
		// is then told that the drop finished.
		InsertBlock(obj);
		blockType = type;
		blockStyle = style;
		remainBombTurn = bombTurn;
		bombType = bType;
		spotMgr.StraightDelieveryComplete();
	}
	
	// くねくね落ち完了時.
	public void RouteDelieveryComplete(GameObject obj, int type, int style, int bombTurn, int bType)
	{
		InsertBlock(obj);
		blockType = type;
		blockStyle = style;
		remainBombTurn = bombTurn;
		bombType = bType;
		spotMgr.RouteDelieveryComplete();
	}
	
	// 範囲外へ移動.
	public void DropAndRemove()
	{
		// The fields are cleared before the block moves away. DropAndRemoveEnd frees it once it is
		// gone.
		blockType = -1;
		blockStyle = 0;
		remainBombTurn = -1;
		block.DropAndRemove();
	}
	
	public void DropAndRemoveEnd(Block dropBlock)
	{
		spotMgr.RemoveBlock(dropBlock.gameObject);
	}

	public bool CheckMonsterTurn()
	{
		// Only a live cell asks its base about a monster turn.
		if(isLive())
			return spotBase.CheckMonsterTurn();
		return false;
	}

	#region Ninja monster.
	public void CheckAppear(bool b)
	{
		// Also clears justAppearJelly, so a newly spawned jelly counts for isAppearJelly from here
		// on.
		isCheckedAppear = b;
		justAppearJelly = false;
	}

	public bool IsNinjaableBlock()
	{
		// A movable, non-crayon block that has not been checked this turn.
		if(IsJellyableBlock() && !isCheckedAppear)
			return true;
		return false;
	}

	public void AppearNinja(int hp, int turn, int x, int y, GameObject effectBase, SpotManager mgr)
	{
		RemoveBlock();
		state = State.Monster;
		// The spot becomes a Monster cell with monsterType 1 after its block is removed.
		monsterType = 1;
		spotBase.AppearNinja(hp, turn, blockLoc, x, y, effectBase, mgr);
	}
	#endregion

	#region Golem monster.
	public bool IsGolemableSpot()
	{
		// Rock below level 3 also qualifies, so AppearRock never raises the level above 3.
		if(IsNinjaableBlock() || (state == State.Rock && rockLevel < 3 && !isCheckedAppear))
			return true;
		return false;
	}

	public void AppearRock()
	{
		RemoveBlock();
		state = State.Rock;
		rockLevel += 1;
		spotBase.SetRockLevel(rockLevel);
	}

	public void ReduceMonsterHP(int percent)
	{
		spotBase.ReduceMonsterHP(percent);
	}
	#endregion

	#region Worp point.
	public void SetWorp()
	{
		// Only an empty spot with a sendLoc starts a warp.
		if(IsWorp())
			spotMgr.Worp(blockLoc, sendLoc);
	}
	
	public void ReceiveWorp(Spot sendSpot)
	{
		// Copies the sender's values before it drops its block. The next fall into this spot uses
		// them.
		receiveBlockType = sendSpot.blockType;
		receiveBlockStyle = sendSpot.blockStyle;
		receiveRemainBombTurn = sendSpot.remainBombTurn;
		receiveBombType = sendSpot.bombType;
		isWorpPoint = true;
	}
	
	public void SendWorp()
	{
		DropAndRemove();
	}
	#endregion

	public void ClearTrash()
	{
		// Frees every Block under this spot except the current one. blockCnt is not changed.
		Block[] blocks = gameObject.GetComponentsInChildren<Block>();
		for(int i=0; i<blocks.Length; ++i)
		{
			if(block != blocks[i].GetComponent<Block>())
			{
				spotMgr.RemoveBlock(blocks[i].gameObject);
			}
		}
	}

	public void Information()
	{
		// Writes the spot's state and per-match flags to the Unity log.
		Debug.Log(blockLoc + "'s Information...");
		Debug.Log("state : " + state + ", blockType : " + blockType + ", blockStyle : " + blockStyle + ", breakType : " + breakType);
		Debug.Log("CanMove() " + CanMove() + ", IsBlock() " + IsBlock());
		Debug.Log("blockCnt : " + blockCnt + ", block : " + block);
		Debug.Log("isCrush : " + isCrush + ", burstType : " + burstType + ", specialCrushed : " + specialCrushed);
	}
}
