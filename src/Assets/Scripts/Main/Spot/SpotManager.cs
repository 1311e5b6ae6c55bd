using UnityEngine;
using System.Collections;
using TORLATIA.Net.JsonBase;
using TORLATIA.Lang;

public class SpotManager : Context
{
	//spot setting
	public int standardLocY = 277;
	/// <summary>
	/// Cell count of the 8-by-9 board; it sizes several pools, the pick range of RandomWidthEffect
	/// and the order array that ChangeShuffle walks.
	/// </summary>
	private int spotCnt = 72;
	public int yCnt = 9;
	/// <summary>
	/// Number of crayon blocks of each of the three styles now on the board; ExistCrayon raises it
	/// and DropCrayonCnt lowers it.
	/// </summary>
	private int[] crayon_cnt = new int[3];
	/// <summary>
	/// Turns a style must wait after one of its crayons drops, or after InitCrayonTimer, before
	/// CanCreateCrayon offers that style again.
	/// </summary>
	private int crayonTime = 1;
	/// <summary>
	/// Per-style countdown toward zero; SetCrayon takes one off at each InitializeBeforeControl and
	/// stops at zero.
	/// </summary>
	private int[] crayon_timer = new int[3];
	//game phase related
	public GameScene gameMgr;
	public SquareManager squareMgr;
	public GameObject spotBase;
	public GameObject spotCoverBase;
	public GameObject cover;
	public GameObject blockBase;
	public GameObject outLine;
	public GameObject effect;
	public Hint hint;
	/// <summary>
	/// spots holds the Spot for row y, column x at index y*8+x, filled by SetSpot; nearly every
	/// method here indexes it that way, and the neighbour checks below rely on rows of eight.
	/// </summary>
	[HideInInspector]
	public Spot[] spots;
	//object pool
	XObjectPool spotPool;
	/// <summary>
	/// Every pool below is created in SetSpotManager from the block and effect asset bundles, so
	/// any method that activates one needs that call first.
	/// </summary>
	XObjectPool blockPool;
	XObjectPool burstSpotPool;
	XObjectPool outLinePool;
	XObjectPool instrumentCrushPool;
	XObjectPool instrumentGetDrumPool;
	XObjectPool instrumentGetFlutePool;
	XObjectPool instrumentGetStringPool;
	XObjectPool rockCrushPool;
	XObjectPool jellyCrushPool;
	XObjectPool snareCrushPool;
	XObjectPool effectWidthPool;
	XObjectPool effectHeightPool;
	XObjectPool effectSmallPool;
	XObjectPool effectBigPool;
	XObjectPool effectSmallSmallPool;
	XObjectPool effectSmallBigPool;
	XObjectPool effectSmallLinePool;
	XObjectPool effectBigBigPool;
	XObjectPool effectWideWidthPool;
	XObjectPool effectWideHeightPool;
	XObjectPool effectSuperSpecialPool;
	XObjectPool burstPool;
	XObjectPool burstIcePool;
	XObjectPool effectSpecialPool;
	XObjectPool specialCheckPool;
	XObjectPool superSpecialCheckPool;
	XObjectPool starDustPool;
	XObjectPool comboEffectNicePool;
	XObjectPool comboEffectGoodPool;
	XObjectPool comboEffectAwesomePool;
	XObjectPool bombPool;
	XObjectPool jellyBombPool;
	//spot related
	[HideInInspector]
	public int blockTypeCnt;
	[HideInInspector]
	public int dropStartSpd;
	[HideInInspector]
	public int dropEndSpd;
	[HideInInspector]
	public int accelStartSpd;
	[HideInInspector]
	public int accelSpd;
	[HideInInspector]
	public float burstFreezeTime;
	[HideInInspector]
	public float sideFreezeTime;
	//monster attack damage
	public int monsterAttackDamage;
	//change spot
	AssetBundle blockBundle;
	AssetBundle effectBundle;
	/// <summary>
	/// True from a player swap in ChangeSpot until Arrive settles it; while set, a five-in-a-line
	/// found by Check5LineWidth or Check5LineHeight also sets gameMgr.checkSkill, so cascades never
	/// do.
	/// </summary>
	bool isChangeBlock;
	/// <summary>
	/// Generator counter per index for the fall simulation: 0 for no generator, otherwise the
	/// number the next generated block will get, starting at 1.
	/// </summary>
	int[] makerArr = new int[72];
	/// <summary>
	/// Simulated board for falling: -1 is a cell that never takes a block, 0 an empty cell, and a
	/// positive value a block coded as generation*100 + origin loc, so 34 is the block already at
	/// loc 34 and 213 the second new block from the generator at loc 13.
	/// </summary>
	int[] spotArr = new int[72];
	/// <summary>
	/// Snapshots of spotArr, one row per simulation pass, row 0 holding the state before the first
	/// pass; StraightDown compares with row 0 and SetRouteCnt follows each block through every row.
	/// </summary>
	int[,] historyArr = new int[200, 72];
	/// <summary>
	/// One row per moving block: column 0 holds the block's coded value, column i+1 the loc it held
	/// in snapshot i, or 0 while it was not on the board.
	/// </summary>
	int[,] routeArr = new int[72, 200];
	//tutorial
	GameObject focusObj;
	GameObject focusObstacle;
	GameObject missionLine;
	int raiseLoc;
	//remain turn
	bool isBreakSquare;
	int startLoc;
	int moveLoc;
	/// <summary>
	/// Counts callbacks that arrive in pairs from two spots: the two landings of a swap in Arrive,
	/// four when the swap is undone, and the paired calls of RareBurst and UniqueBurst.
	/// </summary>
	int arriveCnt;
	/// <summary>
	/// Rows written so far in historyArr; InitDownArr resets it before each simulation stage.
	/// </summary>
	int historyCnt;
	/// <summary>
	/// Fall animations still running; StraightDelieveryComplete and RouteDelieveryComplete count it
	/// down and continue the cascade when it hits zero.
	/// </summary>
	int routeCnt;
	int eachCnt;
	int[] eachRoute;
	/// <summary>
	/// Spots whose monster acts this turn, counted by CheckMonsterTurn and lowered by one for each
	/// AppearNinja or AppearRock.
	/// </summary>
	int monsterCnt;
	//bomb, jelly
	bool isCheckBomb;
	/// <summary>
	/// Set whenever jelly is crushed; the next CheckJelly clears it and spreads no jelly that turn.
	/// </summary>
	bool isJellyCrush;
	/// <summary>
	/// Jelly bombs whose effect is still playing; when JellyBombEnd brings it back to zero, control
	/// returns through gameMgr.CheckBeforeControl.
	/// </summary>
	int jellyBombCnt;
	int appearCnt;
	int appearIdx;
	/// <summary>
	/// Jelly spread candidates; each source adds up to four neighbours, hence 72*4, and a cell next
	/// to two sources is listed twice, which doubles its chance of being drawn.
	/// </summary>
	int[] appearList = new int[72 * 4];
	//bonus
	int[] flowerIdx;
	int flowerCnt;
	GameObject textEffect;
	int remainTurnCnt;
	bool isClearEffect;
	bool isBonusTime;
	/// <summary>
	/// Board effects still playing; each effect launched here adds one and EdgeEffectEnd takes one
	/// off, calling CheckCrush when the last one ends.
	/// </summary>
	int edgeEffectCnt;
	//special
	int mSpotLoc;
	int sSpotLoc;
	int burstStyle;
	int specialLoc;
	int specialType;
	int specialStyle;
	/// <summary>
	/// Flower chains handed out so far; each new chain takes the current value as its order number
	/// in data[2].
	/// </summary>
	int chainCnt;
	/// <summary>
	/// One past the order number of the flower chain started most recently; StackFlower waits on it
	/// and FlowerArrive compares it with chainCnt.
	/// </summary>
	int reachCnt;
	/// <summary>
	/// Flower effects still in flight; GoFlower and EffectSuperSpecialCheck add one per target and
	/// FlowerArrive takes one off.
	/// </summary>
	int flowerEffectCnt;

	/// <summary>
	/// Loads the block and effect asset bundles and builds every object pool from their prefabs,
	/// then prepares the hint and hides the cover; SetSpot, SetSpotBase and all effects read from
	/// these pools and bundles.
	/// </summary>
	public void SetSpotManager()
	{
		blockBundle = AssetBundleManager.GetAssetBundle(ASSET_BUNDLE_GAME_BLOCK);
		effectBundle = AssetBundleManager.GetAssetBundle(ASSET_BUNDLE_GAME_EFFECT);
		spotPool = new XObjectPool((GameObject) blockBundle.LoadAsset("Spot"), spotCnt, "Spot");
		// Four blocks per cell; blocks leave this pool in SetBlockSlot and through GetBlock, and
		// return through RemoveBlock.
		blockPool = new XObjectPool((GameObject) blockBundle.LoadAsset("Block"), spotCnt * 4, "Block");
		burstSpotPool = new XObjectPool((GameObject) blockBundle.LoadAsset("BurstSpot"), spotCnt, "BurstSpot");
		outLinePool = new XObjectPool((GameObject) effectBundle.LoadAsset("OutLine"), spotCnt, "OutLine");
		burstPool = new XObjectPool((GameObject) effectBundle.LoadAsset("Burst"), spotCnt, "Burst");
		burstIcePool = new XObjectPool((GameObject) effectBundle.LoadAsset("BurstIce"), spotCnt, "BurstIce");
		effectSpecialPool = new XObjectPool((GameObject) effectBundle.LoadAsset("EffectSpecial"), 20, "EffectSpecial");
		specialCheckPool = new XObjectPool((GameObject) effectBundle.LoadAsset("EffectSpecialCheck"), spotCnt, "SpecialCheck");
		superSpecialCheckPool = new XObjectPool((GameObject) effectBundle.LoadAsset("EffectSuperSpecialCheck"), spotCnt, "SuperSpecialCheck");
        instrumentCrushPool = new XObjectPool((GameObject)effectBundle.LoadAsset("InstrumentCrush"), 48, "InstrumentCrush");
		instrumentGetDrumPool = new XObjectPool((GameObject) effectBundle.LoadAsset("InstrumentGetDrum"), 16, "InstrumentGetDrum");
		instrumentGetFlutePool = new XObjectPool((GameObject) effectBundle.LoadAsset("InstrumentGetFlute"), 16, "InstrumentGetFlute");
		instrumentGetStringPool = new XObjectPool((GameObject) effectBundle.LoadAsset("InstrumentGetString"), 16, "InstrumentGetString");
		rockCrushPool = new XObjectPool((GameObject) effectBundle.LoadAsset("RockCrush"), 48, "RockCrush");
		jellyCrushPool = new XObjectPool((GameObject) effectBundle.LoadAsset("JellyCrush"), 48, "JellyCrush");
		snareCrushPool = new XObjectPool((GameObject) effectBundle.LoadAsset("SnareCrush"), 48, "SnareCrush");
		effectWidthPool = new XObjectPool((GameObject) effectBundle.LoadAsset("EffectWidth"), 20, "EffectWidth");
		effectHeightPool = new XObjectPool((GameObject) effectBundle.LoadAsset("EffectHeight"), 20, "EffectHeight");
		effectSmallPool = new XObjectPool((GameObject) effectBundle.LoadAsset("EffectSmall"), 20, "EffectSmall");
		effectBigPool = new XObjectPool((GameObject) effectBundle.LoadAsset("EffectBig"), 20, "EffectBig");
		effectSmallSmallPool = new XObjectPool((GameObject) effectBundle.LoadAsset("EffectSmallSmall"), 1, "EffectSmallSmall");
		effectSmallBigPool = new XObjectPool((GameObject) effectBundle.LoadAsset("EffectSmallBig"), 1, "EffectSmallBig");
		effectSmallLinePool = new XObjectPool((GameObject) effectBundle.LoadAsset("EffectSmallLine"), 1, "EffectSmallLine");
		effectBigBigPool = new XObjectPool((GameObject) effectBundle.LoadAsset("EffectBigBig"), 1, "EffectBigBig");
		effectWideWidthPool = new XObjectPool((GameObject) effectBundle.LoadAsset("EffectWidthWide"), 1, "EffectWidthWide");
		effectWideHeightPool = new XObjectPool((GameObject) effectBundle.LoadAsset("EffectHeightWide"), 1, "EffectHeightWide");
		effectSuperSpecialPool = new XObjectPool((GameObject) effectBundle.LoadAsset("EffectSuperSpecial"), 1, "EffectSuperSpecial");
		starDustPool = new XObjectPool((GameObject) effectBundle.LoadAsset("EffectStardust"), 60, "starDust");
		comboEffectNicePool = new XObjectPool((GameObject) effectBundle.LoadAsset("ComboEffectNice"), 1, "ComboEffectNice");
		comboEffectGoodPool = new XObjectPool((GameObject) effectBundle.LoadAsset("ComboEffectGood"), 1, "ComboEffectGood");
		comboEffectAwesomePool = new XObjectPool((GameObject) effectBundle.LoadAsset("ComboEffectAwesome"), 1, "ComboEffectAwesome");
		bombPool = new XObjectPool((GameObject) effectBundle.LoadAsset("Bomb"), 60, "Bomb");
		jellyBombPool = new XObjectPool((GameObject) effectBundle.LoadAsset("JellyBomb"), 60, "JellyBomb");
		hint.SetHint();
		Cover(false);
	}

	/// <summary>
	/// Creates a background SpotBase under spotBase for each spot that exists and gives it that
	/// spot's layout, obstacle, instrument, warp and monster data, then copies the fall and freeze
	/// timings from GameSetting; needs spots from SetSpot.
	/// </summary>
	public void SetSpotBase()
	{
		GameObject gObj1 = (GameObject) blockBundle.LoadAsset("SpotBase");
		for(int i = 0; i < spots.Length; i++)
		{
			if(spots[i].existSpot())
			{
				// loc packs row and column as digits from 1: loc 35 gives x = 4 and y = 2, drawn
				// at (4*88-308, 277-2*88) = (44, 101).
				int x = spots[i].blockLoc % 10 - 1;
				int y = spots[i].blockLoc / 10 - 1;
				GameObject gObj2 = (GameObject) Instantiate(gObj1, gObj1.transform.position, gObj1.transform.rotation);
				gObj2.transform.SetParent(spotBase.transform);
				gObj2.transform.localPosition = new Vector3(x * 88 - 308, standardLocY - y * 88, 0);
				gObj2.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				gObj2.name = "Spot_" + spots[i].blockLoc;
				SpotBase sb = gObj2.GetComponent<SpotBase>();
				spots[i].spotBase = sb;
				sb.SetSpopBase(spots[i].spotType, spots[i].spotRotate);
				sb.SetCreateLevel(spots[i].createLevel, spotCoverBase);
				sb.SetIceLevel(spots[i].iceLevel);
				sb.SetRockLevel(spots[i].rockLevel);
				sb.SetJellyLevel(spots[i].jellyLevel);
				sb.SetJellyMaker(spots[i].isJellyMaker);
				sb.SetInstrument(spots[i].instrumentLevel, spots[i].instrumentType);
				sb.SetCrayonPoint(spots[i].isCrayonPoint);
				sb.SetWorp(spots[i].receiveLoc, spots[i].sendLoc);
				// The monster gets the same screen position and the spot's index i along with this
				// manager.
				sb.SetMonster(spots[i].monsterType, spots[i].monsterHP, spots[i].monsterTurn, effect, x * 88 - 308, standardLocY - y * 88, i, this);
			}
		}
		// Every board build resets the damage to 1 and rereads the timings that BreakEffect
		// (burstFreezeTime) and SideMove (sideFreezeTime) wait on.
		monsterAttackDamage = 1;
		dropStartSpd = Singleton<GameSetting>.Instance.dropStartSpeed;
		dropEndSpd = Singleton<GameSetting>.Instance.dropEndSpeed;
		accelStartSpd = Singleton<GameSetting>.Instance.accelStartSpeed;
		accelSpd = Singleton<GameSetting>.Instance.accelSpeed;
		burstFreezeTime = Singleton<GameSetting>.Instance.burstFreezeTime;
		sideFreezeTime = Singleton<GameSetting>.Instance.sideFreezeTime;
	}

	/// <summary>
	/// Gives each spot that reports a block a pooled Block, and counts crayons already placed so
	/// CanCreateCrayon will not add another of the same style.
	/// </summary>
	public void SetBlockSlot()
	{
		for(int i = 0; i < spots.Length; i++)
		{
			if(spots[i].IsBlock())
			{
				spots[i].InitBlock(blockPool.ActivateObj());
				if(spots[i].IsCrayon())
					ExistCrayon(spots[i].blockStyle);
			}
		}
	}

	/// <summary>
	/// Rebuilds the Spot array from level JSON, one pooled Spot per entry under blockBase, stored
	/// by its location rather than by JSON order, and returns the hint check for the new board.
	/// </summary>
	public bool SetSpot(JsonArray spotArr)
	{
		// Sends the spots of any previous board back to the pool before the array is replaced.
		spotPool.DeactivateAll();
		spots = new Spot[spotArr.Size()];
		for(int i = 0; i < spotArr.Size(); i++)
		{
			JsonObject spotObj = (JsonObject) spotArr.Get(i);
			int loc = spotObj.GetInt("location");
			int x = loc % 10 - 1;
			int y = loc / 10 - 1;
			// Index y*8+x: loc 35 goes to 2*8+4 = 20.
			int idx = y * 8 + x;
			//spotBase setting
			int createLevel = spotObj.GetInt("createLevel");
			int createTurn = spotObj.GetInt("createTurn");
			int spotType = spotObj.GetInt("spotType");
			int spotRotate = spotObj.GetInt("spotRotate");
			int specialSpot = spotObj.GetInt("specialSpot");
			// A negative spotType marks the spot as not calculateable.
			bool calculateable = spotType >= 0;
			int instrumentLevel = spotObj.GetInt("instrumentLevel");
			int instrumentType = spotObj.GetInt("instrumentType");
			int nomster = spotObj.GetInt("monsterType");
			int monsterHP = spotObj.GetInt("monsterHP");
			int monsterTurn = spotObj.GetInt("monsterTurn");
			//block setting
			int blockType = spotObj.GetInt("blockType");
			int blockStyle = spotObj.GetInt("blockStyle");
			int bombTurn = spotObj.GetInt("bombTurn");
			int bombType = spotObj.GetInt("bombType");
			int iceLevel = spotObj.GetInt("iceLevel");
			int rockLevel = spotObj.GetInt("rockLevel");
			int waterLevel = spotObj.GetInt("waterLevel");
			int treeLevel = spotObj.GetInt("treeLevel");
			//worp setting
			int receiveLoc = spotObj.GetInt("receiveLoc");
			int sendLoc = spotObj.GetInt("sendLoc");

			GameObject gObj = spotPool.ActivateObj();
			gObj.transform.SetParent(blockBase.transform);
			gObj.transform.localPosition = new Vector3(x * 88 - 308, standardLocY - y * 88, 0);
			gObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			gObj.name = "Spot_" + loc;
			Spot s = gObj.GetComponent<Spot>();
			s.SetSpot(calculateable, spotType, spotRotate, specialSpot, instrumentLevel, instrumentType, loc, receiveLoc, sendLoc, createLevel, createTurn, nomster, monsterHP, monsterTurn, blockType, blockStyle, bombTurn, bombType, iceLevel, rockLevel, waterLevel, treeLevel, this);
			spots[idx] = s;
		}
		// The hint runs on the board just built, so its answer describes this layout.
		return hint.GetHint();
	}

	public void SetSquare(JsonArray squareArr)
	{
		squareMgr.SetSquare(squareArr);
	}

	public void ExistCrayon(int idx)
	{
		crayon_cnt[idx] ++;
	}

	/// <summary>
	/// Runs when a crayon drops off: one fewer of that style, and its timer restarts at crayonTime.
	/// </summary>
	void DropCrayonCnt(int idx)
	{
		crayon_cnt[idx] --;
		crayon_timer[idx] = crayonTime;
	}

	/// <summary>
	/// Returns the first crayon style 0 to 2 that may be made now: its mission id 28 to 30 still
	/// needs drops, none of that style is on the board and its timer is at zero; -1 when none fits.
	/// Example: id 29 still needs drops and style 1 is absent with timer 0, so 1 is returned.
	/// </summary>
	public int CanCreateCrayon()
	{
		int idx = -1;
		for(int i = 28; i <= 30; i++)
		{
			if(gameMgr.missionMgr.GetRemainDropCnt(i) > 0 && crayon_cnt[i - 28] == 0 && crayon_timer[i - 28] == 0)
			{
				idx = i - 28;
				break;
			}
		}
		return idx;
	}

	/// <summary>
	/// Marks 2x2 squares and three-in-a-lines of block types 0 to 7 on a freshly built board and
	/// returns true if any spot ended at breakType 2 or more. Unlike CheckMatchBlock it neither
	/// resets the spots first nor looks for fours, fives or crosses.
	/// </summary>
	public bool CheckInitBlock()
	{
		//check top, left 2x2
		for(int y = 0; y < yCnt - 1; y++)
		{
			for(int x = 0; x < 7; x++)
			{
				int idx = y * 8 + x;
				// x stops at 6 and y at yCnt-2 so the right, lower and lower-right neighbours stay
				// on the board.
				if(spots[idx].blockType < 0 || spots[idx].blockType > 7 || spots[idx].breakType >= 3) continue;
				int blockType = spots[idx].blockType;
				if(spots[idx + 1].blockType == blockType
				   && spots[idx + 8].blockType == blockType
				   && spots[idx + 9].blockType == blockType
				   && spots[idx + 1].breakType < 3
				   && spots[idx + 8].breakType < 3
				   && spots[idx + 9].breakType < 3)
				{
					spots[idx].breakType = 3;
					spots[idx + 1].breakType = 3;
					spots[idx + 8].breakType = 3;
					spots[idx + 9].breakType = 3;
					// The top-left spot becomes the square's point only when none of the other
					// three already is.
					if(!spots[idx + 1].isPoint && !spots[idx + 8].isPoint && !spots[idx + 9].isPoint)
						spots[idx].isPoint = true;
				}
			}
		}
		//check horizontal 3
		for(int y = 0; y < yCnt; y++)
		{
			for(int x = 0; x < 6; x++)
			{
				int idx = y * 8 + x;
				if(spots[idx].blockType < 0 || spots[idx].blockType > 7) continue;
				if(spots[idx].blockType == spots[idx + 1].blockType
				   && spots[idx].blockType == spots[idx + 2].blockType)
				{
					spots[idx].breakType = 2;
					spots[idx + 1].breakType = 2;
					spots[idx + 2].breakType = 2;
				}
			}
		}
		//check vertical 3
		for(int y = 0; y < yCnt - 2; y++)
		{
			for(int x = 0; x < 8; x++)
			{
				int idx = y * 8 + x;
				if(spots[idx].blockType < 0 || spots[idx].blockType > 7) continue;
				if(spots[idx].blockType == spots[idx + 8].blockType
				   && spots[idx].blockType == spots[idx + 16].blockType)
				{
					spots[idx].breakType = 2;
					spots[idx + 8].breakType = 2;
					spots[idx + 16].breakType = 2;
				}
			}
		}
		return CheckAnyMatchExist();
	}

	/// <summary>
	/// True at the first spot with breakType 2 or higher; a spot left at 0 by Check33LineWidth does
	/// not count.
	/// </summary>
	bool CheckAnyMatchExist()
	{
		bool exist = false;
		for(int i = 0; i < spots.Length; i++)
		{
			if(spots[i].breakType >= 2)
			{
				exist = true;
				break;
			}
		}
		return exist;
	}

	public bool GetHint()
	{
		return hint.GetHint();
	}
	
	/// <summary>
	/// Tutorial: lifts the blocks at startLoc and endLoc above the cover and puts a focus marker at
	/// the start cell, shifted -250 in x and -50 in y, told the offset to the end cell. Example: 11
	/// and 12 give a marker at (-250, 227) and an offset of (88, 0).
	/// </summary>
	public void RaiseTutorialBlock(int startLoc, int endLoc)
	{
		spots[TransferLocToIdx(startLoc, 8)].RaiseBlock();
		spots[TransferLocToIdx(endLoc, 8)].RaiseBlock();
		int locX1 = (startLoc % 10 - 1) * 88 - 250;
		int locY1 = standardLocY - (startLoc / 10 - 1) * 88 - 50;
		int locX2 = (endLoc % 10 - 1) * 88 - 250;
		int locY2 = standardLocY - (endLoc / 10 - 1) * 88 - 50;
		focusObj = Instantiate(Resources.Load("Tutorial/Focus")) as GameObject;
		focusObj.transform.SetParent(outLine.transform);
		focusObj.transform.localPosition = new Vector3(locX1, locY1, 0);
		focusObj.transform.localScale = Vector3.one;
		focusObj.GetComponent<TutorialFocus>().SetFocus(2, locX2 - locX1, locY2 - locY1);
	}
	
	/// <summary>
	/// Hides the cover and sends every spot back under it, leaving the raised tutorial state.
	/// </summary>
	public void DownBackBlock()
	{
		Cover(false);
		for(int i = 0; i < spots.Length; i++)
		{
			spots[i].BackDownToCover();
		}
	}
	
	public void RemoveFocus()
	{
		Destroy(focusObstacle);
		Destroy(missionLine);
		Destroy(focusObj);
		squareMgr.FinishSelectSquare();
	}
	
	/// <summary>
	/// Tutorial: frames the obstacle cell at loc, lets squareMgr raise that obstacle, and adds a
	/// tap focus 63 to the right and 50 below the frame.
	/// </summary>
	public void RaiseTutorialObstacle(GameObject popupBase, int loc)
	{
		int locX = (loc % 10 - 1) * 88 - 263;
		int locY = standardLocY - (loc / 10 - 1) * 88 - 50;
		focusObstacle = Instantiate(Resources.Load("Tutorial/FocusObstacle")) as GameObject;
		focusObstacle.transform.SetParent(outLine.transform);
		focusObstacle.transform.localPosition = new Vector3(locX, locY, 0);
		focusObstacle.transform.localScale = Vector3.one;
		squareMgr.RaiseObstacle(popupBase, loc, this);
		focusObj = Instantiate(Resources.Load("Tutorial/Focus")) as GameObject;
		focusObj.transform.SetParent(outLine.transform);
		focusObj.transform.localPosition = new Vector3(locX + 63, locY - 50, 0);
		focusObj.transform.localScale = Vector3.one;
		focusObj.GetComponent<TutorialFocus>().SetFocus(1, 0, 0);
	}
	
	public void CheckMissionLine()
	{
		missionLine = Instantiate(Resources.Load("Tutorial/MissionLine")) as GameObject;
		missionLine.transform.SetParent(outLine.transform);
		missionLine.transform.localPosition = new Vector3(232, 539, 0);
		missionLine.transform.localScale = Vector3.one;
	}
	
	public void FocusTutorial(int locX, int locY)
	{
		focusObj = Instantiate(Resources.Load("Tutorial/Focus")) as GameObject;
		focusObj.transform.SetParent(outLine.transform);
		focusObj.transform.localPosition = new Vector3(locX, locY, 0);
		focusObj.transform.localScale = Vector3.one;
		focusObj.GetComponent<TutorialFocus>().SetFocus(3, 0, 0);
	}

	/// <summary>
	/// Tutorial: raises either only the block or the whole spot at loc and puts a check box centred
	/// on that cell.
	/// </summary>
	public void RaiseCheckBok(bool isBlock, int loc)
	{
		raiseLoc = loc;
		if(isBlock)
			spots[TransferLocToIdx(loc, 8)].RaiseBlock();
		else
			spots[TransferLocToIdx(loc, 8)].RaiseOnTheCover(false);

		int locX = (loc % 10 - 1) * 88 - 308;
		int locY = standardLocY - (loc / 10 - 1) * 88;
		focusObj = Instantiate(Resources.Load("Tutorial/CheckBox")) as GameObject;
		focusObj.transform.SetParent(outLine.transform);
		focusObj.transform.localPosition = new Vector3(locX, locY, 0);
		focusObj.transform.localScale = Vector3.one;
	}
	
	public void RemoveCheckBox()
	{
		burstSpotPool.DeactivateAll();
	}

	public void PreItemEffect()
	{
		GameObject gObj1 = (GameObject) effectBundle.LoadAsset("PreItemEffect");
		GameObject gObj2 = (GameObject) Instantiate(gObj1, gObj1.transform.position, gObj1.transform.rotation);
		gObj2.transform.SetParent(effect.transform);
		gObj2.transform.localPosition = new Vector3(54, 522, 0);
		gObj2.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
	}

	/// <summary>
	/// Item targeting: shows the cover and lifts every spot above it so the player picks through
	/// it; CancleSelectObject undoes this.
	/// </summary>
	public void StartSelectObject()
	{
		Cover(true);
		for(int i = 0; i < spots.Length; i++)
		{
			spots[i].RaiseOnTheCover(false);
		}
	}

	/// <summary>
	/// Clears the burst markers on the cover, lowers all spots again and ends square selection.
	/// </summary>
	public void CancleSelectObject()
	{
		burstSpotPool.DeactivateAll();
		for(int i = 0; i < spots.Length; i++)
		{
			spots[i].BackDownToCover();
		}
		squareMgr.FinishSelectSquare();
	}
	
	/// <summary>
	/// Hammer at loc: Spot.Hammering returns 0 or less when nothing was hit, and then the selection
	/// stays open; 2 starts the special break, any other positive value the normal break.
	/// </summary>
	public void Hammering(int loc)
	{
		int idx = TransferLocToIdx(loc, 8);
		int type = spots[idx].Hammering();
		if(type > 0)
		{
			DisplayHint(false);
			CancleSelectObject();
			gameMgr.EndHammering();
			if(type == 2)
				BreakSpecial();
			else
				BreakBlock();
		}
	}

	/// <summary>
	/// Visits every spot without stopping early; true if any one is a bomb.
	/// </summary>
	public bool HasBomb()
	{
		bool hasBomb = false;
		for(int i = 0; i < spots.Length; i++)
		{
			if(spots[i].IsBomb())
			{
				hasBomb = true;
			}
		}
		return hasBomb;
	}

	public bool HasSnare()
	{
		bool hasSnare = false;
		for(int i = 0; i < spots.Length; i++)
		{
			if(spots[i].IsSnare())
			{
				hasSnare = true;
			}
		}
		return hasSnare;
	}
	
	public bool HasObstacle()
	{
		return squareMgr.HasObstacle();
	}
	
	/// <summary>
	/// Disarms every bomb, then after half a second runs the normal break and fall cascade.
	/// </summary>
	public void ClearBomb()
	{
		DisplayHint(false);
		for(int i = 0; i < spots.Length; i++)
		{
			spots[i].ClearBomb();
		}
		StartCoroutine("BreakBomb");
	}
	
	IEnumerator BreakBomb()
	{
		yield return StartCoroutine("Waitamoment", 0.5f);
		BreakBlock();
	}
	
	/// <summary>
	/// Adds turn to each bomb's counter and puts an activated copy of obj on that bomb's cell,
	/// playing one sound per bomb.
	/// </summary>
	public void IncreaseAllBombTurn(int turn, GameObject obj)
	{
		for(int i = 0; i < spots.Length; i ++)
		{
			if(spots[i].IsBomb())
			{
				Singleton<SoundManager>.Instance.PlayEffectSound("SE_GetStar01");
				spots[i].IncreaseBombTurn(turn);
				int x = (spots[i].blockLoc % 10 - 1) * 88 - 308;
				int y = standardLocY - (spots[i].blockLoc / 10 - 1) * 88;
				GameObject gObj = Instantiate(obj) as GameObject;
				gObj.SetActive(true);
				gObj.transform.SetParent(effect.transform);
				gObj.transform.localPosition = new Vector3(x, y, 0);
				gObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			}
		}
	}

	/// <summary>
	/// Shovel mode: shows the cover, reopens BreakSquare for one use and hands selection to
	/// squareMgr.
	/// </summary>
	public void StartSelectSquare(GameObject popupBase)
	{
		Cover(true);
		isBreakSquare = false;
		squareMgr.StartSelectSquare(popupBase, this);
	}

	public bool CheckBreakSquare(int idx)
	{
		return squareMgr.IsObstacle(idx);
	}

	/// <summary>
	/// Only the first call after StartSelectSquare acts, and a negative idx still uses it up; when
	/// squareMgr reports the square broken, selection closes and gameMgr.EndShoveling runs.
	/// </summary>
	public void BreakSquare(int idx)
	{
		if(isBreakSquare) return;
		isBreakSquare = true;
		if(idx >= 0)
		{
			if(squareMgr.BreakSquare(idx, effect))
			{
				squareMgr.FinishSelectSquare();
				gameMgr.EndShoveling();
			}
		}
	}
	
	/// <summary>
	/// Draws random indices 0 to 71 until one holds a moveable block that is not yet special, turns
	/// it special and marks it; the loop ends only when such a block exists.
	/// </summary>
	public void MakeUniqueItem()
	{
		bool canMake = false;
		while(!canMake)
		{
			int rndIdx = Random.Range(0, 72);
			if(spots[rndIdx].IsMoveableBlock() && !spots[rndIdx].IsSpecialBlock())
			{
				spots[rndIdx].ChangeSpecial();
				int x = (spots[rndIdx].blockLoc % 10 - 1) * 88 - 308;
				int y = standardLocY - (spots[rndIdx].blockLoc / 10 - 1) * 88;
				GameObject gObj = specialCheckPool.ActivateObj();
				gObj.transform.SetParent(effect.transform);
				gObj.transform.localPosition = new Vector3(x, y, 0);
				gObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				canMake = true;
			}
		}
	}
	
	/// <summary>
	/// Picks a block the same way as MakeUniqueItem but calls ChangeStyle on it.
	/// </summary>
	public void MakeRareItem()
	{
		bool canMake = false;
		while(!canMake)
		{
			int rndIdx = Random.Range(0, 72);
			if(spots[rndIdx].IsMoveableBlock() && !spots[rndIdx].IsSpecialBlock())
			{
				spots[rndIdx].ChangeStyle();
				int x = (spots[rndIdx].blockLoc % 10 - 1) * 88 - 308;
				int y = standardLocY - (spots[rndIdx].blockLoc / 10 - 1) * 88;
				GameObject gObj = specialCheckPool.ActivateObj();
				gObj.transform.SetParent(effect.transform);
				gObj.transform.localPosition = new Vector3(x, y, 0);
				gObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				canMake = true;
			}
		}
	}

	public void StopPreItemEffect()
	{
		Cover(false);
		specialCheckPool.DeactivateAll();
	}
	
	/// <summary>
	/// Prepares the control phase: shows the hint, zeroes the edge and jelly bomb counters, runs
	/// ClearTrash, ticks crayon timers, clears monster appear flags, then lets bombs tick if the
	/// last move spent a turn. Returns true when any bomb or jelly bomb went off.
	/// </summary>
	public bool InitializeBeforeControl()
	{
		//turn setting
		DisplayHint(true);
		edgeEffectCnt = 0;
		jellyBombCnt = 0;
		//bomb check
		ClearTrash();
		SetCrayon();
		InitCheckAppear();
		bool isBomb = CheckBombTurn();
		// isCheckBomb is cleared here whatever CheckBombTurn did, so CheckJelly only acts when it
		// runs after a turn-spending move and before this call.
		isCheckBomb = false;
		return isBomb;
	}
	
	/// <summary>
	/// Resets each spot's match state; CheckMatchBlock calls this before every scan.
	/// </summary>
	public void InitializeBeforeMatch()
	{
		for(int i = 0; i < spots.Length; i++)
		{
			spots[i].InitializeBeforeMatch();
		}
	}

	public void DisplayHint(bool isDisplay)
	{
		hint.DisplayHint(isDisplay);
	}
	
	/// <summary>
	/// Handles a player swap, or the swap back when isRechange is true. A swap with a blockType 8
	/// block runs SpecialBurst and two special blocks run SpecialCombination, both spending the
	/// turn at once; crayon swaps and plain swaps only move the blocks and are judged in Arrive. A
	/// swap refused by squareMgr or by either spot shakes the start block and returns to
	/// gameMgr.CheckBeforeControl.
	/// </summary>
	public void ChangeSpot(int start, int move, bool isRechange)
	{
		DisplayHint(false);
		isChangeBlock = true;
		startLoc = start;
		moveLoc = move;
		int aIdx = TransferLocToIdx(startLoc, 8);
		int bIdx = TransferLocToIdx(moveLoc, 8);
		Spot aSpot = spots[aIdx];
		Spot bSpot = spots[bIdx];
		if(squareMgr.CanMove(start, move))
		{
			if(aSpot.CanMove() && bSpot.CanMove())
			{
				// Crayons are tested first, so a crayon swapped with a type 8 or a special block
				// is still a plain swap.
				if(aSpot.IsCrayon() || bSpot.IsCrayon())
				{
					aSpot.ChangeBlock(bSpot, isRechange);
					bSpot.ChangeBlock(aSpot, isRechange);
				}
				else if(aSpot.blockType == 8 || bSpot.blockType == 8)
				{
					SpecialBurst(aSpot, bSpot);
					SetRemainTurn();
				}
				else if(aSpot.IsSpecialBlock() && bSpot.IsSpecialBlock())
				{
					SpecialCombination(aSpot, bSpot);
					SetRemainTurn();
				}
				else
				{
					aSpot.ChangeBlock(bSpot, isRechange);
					bSpot.ChangeBlock(aSpot, isRechange);
				}
			}
			else
			{
				Singleton<SoundManager>.Instance.PlayEffectSound("blockMiss");
				aSpot.Bururu();
				gameMgr.CheckBeforeControl();
			}
		}
		else
		{
			Singleton<SoundManager>.Instance.PlayEffectSound("blockMiss");
			aSpot.Bururu();
			gameMgr.CheckBeforeControl();
		}
	}
	
	/// <summary>
	/// The spot holding type 8 is passed false and its partner true; when both are type 8 the first
	/// spot is treated as the type 8 one.
	/// </summary>
	void SpecialBurst(Spot sSpot, Spot mSpot)
	{
		if(sSpot.blockType == 8)
		{
			sSpot.ChangeAndSpecial(mSpot, false);
			mSpot.ChangeAndSpecial(sSpot, true);
		}
		else
		{
			sSpot.ChangeAndSpecial(mSpot, true);
			mSpot.ChangeAndSpecial(sSpot, false);
		}
	}
	
	/// <summary>
	/// sSpot gets false and mSpot true, so with ChangeSpot's order the start spot gets false and
	/// the target spot true.
	/// </summary>
	void SpecialCombination(Spot sSpot, Spot mSpot)
	{
		sSpot.ChangeAndBoom(mSpot, false);
		mSpot.ChangeAndBoom(sSpot, true);
	}

	/// <summary>
	/// Called once per block landing. After the two landings of a swap it scans for matches: a
	/// match breaks blocks and spends a turn, no match swaps back with isRechange set. The two
	/// landings of the swap back bring the count to 4, which ends the move without spending a turn.
	/// </summary>
	public void Arrive() // for checking two arrive each move(change)
	{
		arriveCnt ++;
		if(arriveCnt == 2)
		{
			if(CheckMatchBlock())
			{
				arriveCnt = 0;
				isChangeBlock = false;
				BreakMatchBlock();
				SetRemainTurn();
			}
			else
			{
				ChangeSpot(startLoc, moveLoc, true);
			}
		}
		else if(arriveCnt == 4)
		{
			arriveCnt = 0;
			isChangeBlock = false;
			gameMgr.ChangeContolPhase();
		}
	}

	/// <summary>
	/// Spends one turn and arms the bomb and jelly checks for the next control phase.
	/// </summary>
	void SetRemainTurn()
	{
		gameMgr.SubtractRemainTurn();
		isCheckBomb = true;
	}

	public void Cover(bool isCover)
	{
		cover.SetActive(isCover);
	}

	public void CheckBlock(int idx)
	{
		spots[TransferLocToIdx(idx, 8)].CheckBurst();
	}

	/// <summary>
	/// Marks each live spot in column lineIdx with a super flower, counting each in flowerEffectCnt
	/// so FlowerArrive can tell when all have landed.
	/// </summary>
	public void EffectSuperSpecialCheck(int lineIdx)
	{
		for(int y = 0; y < yCnt; y++)
		{
			if(spots[y * 8 + lineIdx].isLive())
			{
				int loc = spots[y * 8 + lineIdx].blockLoc;
				flowerEffectCnt ++;
				int x = (loc % 10 - 1) * 88 - 308;
				int hY = standardLocY - (loc / 10 - 1) * 88;
				GameObject gObj = superSpecialCheckPool.ActivateObj();
				gObj.GetComponent<Effect>().SetPool(superSpecialCheckPool, false);
				gObj.transform.SetParent(effect.transform);
				gObj.transform.localPosition = new Vector3(x, hY, 0);
				gObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				spots[y * 8 + lineIdx].SuperFlower();
			}
		}
	}

	/// <summary>
	/// Each call starts its own endless chain: wait one second, animate one random spot if play is
	/// controllable, then call itself again; two calls run two chains side by side.
	/// </summary>
	public void SetExpression()
	{
		int rndIdx = Random.Range(0, spots.Length);
		StartCoroutine("StartExpression", rndIdx);
	}

	IEnumerator StartExpression(int idx)
	{
		yield return StartCoroutine("Waitamoment", 1f);
		if(gameMgr.CanControl())
		{
			spots[idx].SetExpression();
		}
		SetExpression();
	}
	
	/// <summary>
	/// Block types 0 to 7 report mission id type+2, so type 3 counts toward id 5; other types
	/// report nothing.
	/// </summary>
	public void CheckBreakBlock(int type)
	{
		if(type < 8)
			gameMgr.CheckMission(type + 2);
	}
	
	public void CheckBreakSpecial(int type)
	{
		gameMgr.CheckMission(type);
	}
	
	public void CheckBreakIce()
	{
		gameMgr.CheckMission(0);
	}

	/// <summary>
	/// Crayon styles 0 to 2 report mission ids 28 to 30, the same ids CanCreateCrayon checks, and
	/// restart that style's timer.
	/// </summary>
	public void CheckDropCrayon(int type)
	{
		DropCrayonCnt(type);
		gameMgr.CheckMission(28 + type);
	}

	/// <summary>
	/// Shows the pickup effect and reports mission id 30+type; InstrumentGet has effects for types
	/// 1 to 3.
	/// </summary>
	public void CheckGetInstrument(int type, int loc)
	{
		InstrumentGet(type, loc);
		gameMgr.CheckMission(30 + type);
	}
	
	public void GetPoint(int point)
	{
		gameMgr.GetPoint(point);
	}
	
	/// <summary>
	/// Every spot runs CheckSpot even after one returns true; any true sends the board through
	/// BreakSpecial, otherwise straight to BreakBlock.
	/// </summary>
	void BreakMatchBlock()
	{
		bool isPoint = false;
		for(int i = 0; i < spots.Length; i++)
		{
			if(spots[i].CheckSpot())
			{
				isPoint = true;
			}
		}
		if(isPoint)
			BreakSpecial();
		else
			BreakBlock();
	}
	
	/// <summary>
	/// Shows the cover and lets every spot run its special break.
	/// </summary>
	void BreakSpecial()
	{
		Cover(true);
		for(int i = 0; i < spots.Length; i++)
		{
			spots[i].BreakSpecial();
		}
	}
	
	/// <summary>
	/// Breaks the marked blocks on every spot, clears cover markers and outlines, hides the cover,
	/// then after burstFreezeTime starts the fall through DownBlock.
	/// </summary>
	void BreakBlock()
	{
		for(int i = 0; i < spots.Length; i++)
		{
			spots[i].BreakBlock();
		}
		burstSpotPool.DeactivateAll();
		outLinePool.DeactivateAll(); 
		Cover(false);
		StartCoroutine("BreakEffect");
	}
	
	IEnumerator BreakEffect()
	{
		yield return StartCoroutine("Waitamoment", burstFreezeTime);
		DownBlock();
	}

	public void RemoveBlock(GameObject obj)
	{
		blockPool.Deactivate(obj);
	}

	public GameObject GetBlock()
	{
		return blockPool.ActivateObj();
	}

	/// <summary>
	/// Clears all point flags first so a scan after a fall places points afresh.
	/// </summary>
	bool CheckMatchAllBlock()
	{
		ClearSpots();
		return CheckMatchBlock();
	}

	/// <summary>
	/// Runs CheckWorp on every spot without stopping early; true if any reports a warp to perform.
	/// </summary>
	bool CheckWorpExist()
	{
		bool isWorpExist = false;
		for(int i = 0; i < spots.Length; i++)
		{
			if(spots[i].CheckWorp())
			{
				isWorpExist = true;
			}
		}
		return isWorpExist;
	}
	
	/// <summary>
	/// Lets every spot perform its warp, then runs the fall again to fill the cells that changed.
	/// </summary>
	void SetWorp()
	{
		for(int i = 0; i < spots.Length; i++)
        {
			spots[i].SetWorp();
		}
		DownBlock();
	}
	
	/// <summary>
	/// The receiving spot takes the block of the sending spot, which then runs SendWorp.
	/// </summary>
	public void Worp(int receiveLoc, int sendLoc)
	{
		int receiveIdx = TransferLocToIdx(receiveLoc, 8);
		int sendIdx = TransferLocToIdx(sendLoc, 8);
		spots[receiveIdx].ReceiveWorp(spots[sendIdx]);
		spots[sendIdx].SendWorp();
	}
	
	void ClearSpots()
	{
		for(int i = 0; i < spots.Length; i++)
        {
			spots[i].isPoint = false;
		}
	}

	/// <summary>
	/// Finds all matches in priority order so larger shapes claim blocks first: fives (breakType
	/// 7), crosses (6), fours (5 across, 4 down), 2x2 squares (3) and threes (2). Each check skips
	/// spots already at or above its own level. Returns true if any spot reached 2 or more.
	/// </summary>
	bool CheckMatchBlock()
	{
		InitializeBeforeMatch();
		//check horizontal5
		for(int y = 0; y < yCnt; y++)
		{
			Check5LineWidth(y);
		}
		//check vertical5
		for(int x = 0; x < 8; x++)
		{
			Check5LineHeight(x);
		}
		//check horizontal part of cross
		for(int y = 0; y < yCnt; y++)
		{
			Check33LineWidth(y);
		}
		//check vertical part of cross
		for(int x = 0; x < 8; x++)
		{
			Check33LineHeight(x);
		}
		//check horizontal4
		for(int y = 0; y < yCnt; y++)
		{
			Check4LineWidth(y);
		}
		//check vertical4
		for(int x = 0; x < 8; x++)
		{
			Check4LineHeight(x);
		}
		//check top left 2x2
		for(int y = 0; y < yCnt - 1; y++)
		{
			Check22Square(y);
		} 
		//check horizontal3
		for(int y = 0; y < yCnt; y++)
		{
			Check3LineWidth(y);
		}
		//check vertical3
		for(int x = 0; x < 8; x++)
		{
			Check3LineHeight(x);
		}
		return CheckAnyMatchExist();
	}
	
	/// <summary>
	/// Row idx: starts 0 to 3 so a run of five fits in eight columns; spots already in a five are
	/// skipped.
	/// </summary>
	void Check5LineWidth(int idx)
	{
		for(int x = 0; x < 4; x++)
		{
			int spotIdx = idx * 8 + x;
			Spot s = spots[spotIdx];
			if(s.blockType < 0 || s.blockType > 7 || s.breakType >= 7) continue;
			int blockType = s.blockType;
			if(spots[spotIdx + 1].blockType == blockType
			   && spots[spotIdx + 2].blockType == blockType
			   && spots[spotIdx + 3].blockType == blockType
			   && spots[spotIdx + 4].blockType == blockType
			   && spots[spotIdx + 1].breakType < 7
			   && spots[spotIdx + 2].breakType < 7
			   && spots[spotIdx + 3].breakType < 7
			   && spots[spotIdx + 4].breakType < 7)
			{
				// Only a player swap sets checkSkill; a five made by a cascade does not.
				if(isChangeBlock)
					gameMgr.checkSkill = true;
				bool hasPoint = false;
				for(int i = 0; i < 5; i ++)
				{
					spots[spotIdx + i].breakType = 7;
					if(spots[spotIdx + i].isPoint)
						hasPoint = true;
				}
				
				// A run with no point yet makes its leftmost spot the point; a point already
				// inside it is kept.
				if(!hasPoint)
					spots[spotIdx].isPoint = true;
			}
		}
	}
	
	/// <summary>
	/// Same as Check5LineWidth down column idx, stepping 8 per row, with starts up to row yCnt-5.
	/// </summary>
	void Check5LineHeight(int idx)
	{
		for(int y = 0; y < yCnt - 4; y++)
		{
			int spotIdx = y * 8 + idx;
			Spot s = spots[spotIdx];
			if(s.blockType < 0 || s.blockType > 7 || s.breakType >= 7) continue;
			int blockType = s.blockType;
			if(spots[spotIdx + 8].blockType == blockType
			   && spots[spotIdx + 16].blockType == blockType
			   && spots[spotIdx + 24].blockType == blockType
			   && spots[spotIdx + 32].blockType == blockType
			   && spots[spotIdx + 8].breakType < 7
			   && spots[spotIdx + 16].breakType < 7
			   && spots[spotIdx + 24].breakType < 7
			   && spots[spotIdx + 32].breakType < 7)
			{
				if(isChangeBlock)
					gameMgr.checkSkill = true;
				bool hasPoint = false;
				for(int i = 0; i < 5; i ++)
				{
					spots[spotIdx + i * 8].breakType = 7;
					if(spots[spotIdx + i * 8].isPoint)
						hasPoint = true;
				}
				
				if(!hasPoint)
					spots[spotIdx].isPoint = true;
			}
		}
	}
	
	/// <summary>
	/// First half of cross detection: each horizontal three in row idx is extended right to the end
	/// of its run, giving every spot breakType 0, a mark that Check33LineHeight looks for. Runs no
	/// vertical three crosses keep 0 and are taken later by Check4LineWidth or Check3LineWidth.
	/// </summary>
	void Check33LineWidth(int idx)
	{
		for(int x = 0; x < 6; x ++)
		{
			int spotIdx = idx * 8 + x;
			Spot s = spots[spotIdx];
			if(s.blockType < 0 || s.blockType > 7 || s.breakType >= 6) continue;
			if(s.blockType == spots[spotIdx + 1].blockType
			            && s.blockType == spots[spotIdx + 2].blockType
			            && spots[spotIdx + 1].breakType < 6
			            && spots[spotIdx + 2].breakType < 6)
			{
				int blockType = s.blockType;
				int sideIdx = 0;
				while(spots[spotIdx + sideIdx].blockType == blockType && spots[spotIdx + sideIdx].breakType < 6)
				{
					spots[spotIdx + sideIdx].breakType = 0;
					sideIdx++;
					// Stops at the row end so the walk does not wrap into the next row.
					if((spotIdx + sideIdx) % 8 == 0) break;
				}
			}
		}
	}
	
	/// <summary>
	/// Second half of cross detection: for each vertical three in column idx it looks for one of
	/// its spots marked 0, takes that spot's horizontal arm and the three vertical spots as
	/// breakType 6, and makes the crossing the only point. Example: a run at indices 26 to 28 and a
	/// vertical three 11, 19, 27: the crossing is 27, the left walk takes 27 and 26, the right walk
	/// adds 28, and 27 becomes the point.
	/// </summary>
	void Check33LineHeight(int idx)
	{
		for(int y = 0; y < yCnt - 2; y++)
		{
			int spotIdx = y * 8 + idx;
			Spot s = spots[spotIdx];
			if(s.blockType < 0 || s.blockType > 7 || s.breakType >= 6) continue;
			int blockType = s.blockType;
			if(s.blockType == spots[spotIdx + 8].blockType
			            && s.blockType == spots[spotIdx + 16].blockType
			            && spots[spotIdx + 8].breakType < 6
			            && spots[spotIdx + 16].breakType < 6)
			{
				for(int i = 0; i < 3; i ++)
				{
					int locIdx = spotIdx + i * 8;
					Spot subS = spots[locIdx];
					if(subS.breakType == 0)
					{
						int count = 0;
						int j = 0;
						// The left walk starts at the crossing itself; the check after each step
						// stops once the spot just taken was in column 0.
						while(spots[locIdx - j].breakType == 0)
						{
							spots[locIdx - j].breakType = 6;
							spots[locIdx - j].isPoint = false;
							j ++;
							count ++;
							if((locIdx - j + 1) % 8 == 0) break;
						}
						j = 1;
						if((locIdx + j) % 8 != 0)
						{
							// The right walk runs only while fewer than three arm spots are taken,
							// so to the right the arm grows only until it holds three.
							while(spots[locIdx + j].breakType == 0 && count < 3)
							{
								spots[locIdx + j].breakType = 6;
								spots[locIdx + j].isPoint = false;
								j ++;
								count ++;
								if((locIdx + j) % 8 == 0) break;
							}
						}
						spots[spotIdx].breakType = 6;
						spots[spotIdx].isPoint = false;
						spots[spotIdx + 8].breakType = 6;
						spots[spotIdx + 8].isPoint = false;
						spots[spotIdx + 16].breakType = 6;
						spots[spotIdx + 16].isPoint = false;
						// Only the first crossing found among the three spots is used.
						spots[locIdx].isPoint = true;
						break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Horizontal four: starts 0 to 4, skips spots already at 4 or above, and marks breakType 5,
	/// kept apart from the vertical 4.
	/// </summary>
	void Check4LineWidth(int idx)
	{
		for(int x = 0; x < 5; x ++)
		{
			int spotIdx = idx * 8 + x;
			Spot s = spots[spotIdx];
			if(s.blockType < 0 || s.blockType > 7 || s.breakType >= 4) continue;
			int blockType = s.blockType;
			if(spots[spotIdx + 1].blockType == blockType
			   && spots[spotIdx + 2].blockType == blockType
			   && spots[spotIdx + 3].blockType == blockType
			   && spots[spotIdx + 1].breakType < 4
			   && spots[spotIdx + 2].breakType < 4
			   && spots[spotIdx + 3].breakType < 4)
			{
				bool hasPoint = false;
				for(int i = 0; i < 4; i ++)
				{
					spots[spotIdx + i].breakType = 5;
					if(spots[spotIdx + i].isPoint)
						hasPoint = true;
				}
				
				if(!hasPoint)
					spots[spotIdx].isPoint = true;
			}
		}
	}
	
	/// <summary>
	/// Vertical four, starts up to row yCnt-4, marking breakType 4.
	/// </summary>
	void Check4LineHeight(int idx)
	{
		for(int y = 0; y < yCnt - 3; y++)
		{
			int spotIdx = y * 8 + idx;
			Spot s = spots[spotIdx];
			if(s.blockType < 0 || s.blockType > 7 || s.breakType >= 4) continue;
			int blockType = s.blockType;
			if(spots[spotIdx + 8].blockType == blockType
			   && spots[spotIdx + 16].blockType == blockType
			   && spots[spotIdx + 24].blockType == blockType
			   && spots[spotIdx + 8].breakType < 4
			   && spots[spotIdx + 16].breakType < 4
			   && spots[spotIdx + 24].breakType < 4)
			{
				bool hasPoint = false;
				for(int i = 0; i < 4; i ++)
				{
					spots[spotIdx + i * 8].breakType = 4;
					if(spots[spotIdx + i * 8].isPoint)
						hasPoint = true;
				}
				
				if(!hasPoint)
					spots[spotIdx].isPoint = true;
			}
		}
	}
	
	/// <summary>
	/// Square whose top-left is in row idx; x stops at 6 so the right column exists. Only the other
	/// three spots are checked for an existing point.
	/// </summary>
	void Check22Square(int idx)
	{
		for(int x = 0; x < 7; x ++)
		{
			int spotIdx = idx * 8 + x;
			Spot s = spots[spotIdx];
			if(s.blockType < 0 || s.blockType > 7 || s.breakType >= 3) continue;
			int blockType = s.blockType;
			if(spots[spotIdx + 1].blockType == blockType
			   && spots[spotIdx + 8].blockType == blockType
			   && spots[spotIdx + 9].blockType == blockType
			   && spots[spotIdx + 1].breakType < 3
			   && spots[spotIdx + 8].breakType < 3
			   && spots[spotIdx + 9].breakType < 3)
			{
				spots[spotIdx].breakType = 3;
				spots[spotIdx + 1].breakType = 3;
				spots[spotIdx + 8].breakType = 3;
				spots[spotIdx + 9].breakType = 3;
				if(!spots[spotIdx + 1].isPoint && !spots[spotIdx + 8].isPoint && !spots[spotIdx + 9].isPoint)
					spots[spotIdx].isPoint = true;
			}
		}
	}
	
	/// <summary>
	/// Lowest tier: only spots still below 2, including the 0 marks from Check33LineWidth, can join
	/// a three.
	/// </summary>
	void Check3LineWidth(int idx)
	{
		for(int x = 0; x < 6; x++)
		{
			int spotIdx = idx * 8 + x;
			Spot s = spots[spotIdx];
			if(s.blockType < 0 || s.blockType > 7 || s.breakType >= 2) continue;
			if(s.blockType == spots[spotIdx + 1].blockType
			            && s.blockType == spots[spotIdx + 2].blockType
			            && spots[spotIdx + 1].breakType < 2
			            && spots[spotIdx + 2].breakType < 2)
			{
				bool hasPoint = false;
				for(int i = 0; i < 3; i ++)
				{
					spots[spotIdx + i].breakType = 2;
					if(spots[spotIdx + i].isPoint)
						hasPoint = true;
				}
				
				if(!hasPoint)
					spots[spotIdx].isPoint = true;
			}
		}
	}
	
	void Check3LineHeight(int idx)
	{
		for(int y = 0; y < yCnt - 2; y++)
		{
			int spotIdx = y * 8 + idx;
			Spot s = spots[spotIdx];
			if(s.blockType < 0 || s.blockType > 7 || s.breakType >= 2) continue;
			if(s.blockType == spots[spotIdx + 8].blockType
			            && s.blockType == spots[spotIdx + 16].blockType
			            && spots[spotIdx + 8].breakType < 2
			            && spots[spotIdx + 16].breakType < 2)
			{
				bool hasPoint = false;
				for(int i = 0; i < 3; i ++)
				{
					spots[spotIdx + i * 8].breakType = 2;
					if(spots[spotIdx + i * 8].isPoint)
						hasPoint = true;
				}
				
				if(!hasPoint)
					spots[spotIdx].isPoint = true;
			}
		}
	}
	
	/// <summary>
	/// First fall stage: builds the simulation from the current spots, repeats DropBlock until
	/// nothing moves, then starts the straight-down animations.
	/// </summary>
	void DownBlock()
	{
		SetDownRouteArr();
		while(DropBlock()) {}
		StraightDown();
	}

	/// <summary>
	/// Rebuilds makerArr and spotArr from the spots and resets the history; each stage calls it so
	/// the simulation starts from where blocks really are.
	/// </summary>
	void SetDownRouteArr()
	{
		InitDownArr();
		for(int i = 0; i < spots.Length; i++)
		{
			makerArr[i] = spots[i].makerActive == true ? 1 : 0;
			// A spot with a positive sendLoc also acts as a generator in the simulation.
			if(spots[i].sendLoc > 0) makerArr[i] = 1;
			if(spots[i].CanDrop())
			{
				if(spots[i].IsMoveableBlock())
					spotArr[i] = TransferIdxToLoc(i, 8);
				else
					spotArr[i] = 0;
			}
			else
			{
				// Cells where CanDrop is false stay -1; the passes only move positive values and
				// only fill 0 cells, so no block passes through them.
				spotArr[i] = -1;
			}
		}
	}

	void InitDownArr()
	{
		historyCnt = 0;
		for(int i = 0; i < 72; i++)
		{
			makerArr[i] = 0;
			spotArr[i] = 0;
			for(int j = 0; j < 200; j++)
			{
				historyArr[j, i] = 0;
				routeArr[i, j] = 0;
			}
		}
	}
	
	/// <summary>
	/// One straight-fall pass: snapshot first, then scan bottom to top so a whole column moves down
	/// one row per pass; returns whether anything changed. Example: a gap at index 20 under blocks
	/// at 12 and 4 moves 12 to 20, then 4 to 12.
	/// </summary>
	bool DropBlock()
	{
		//history setting
		for(int i = 0; i < spotArr.Length; i++)
		{
			historyArr[historyCnt, i] = spotArr[i];
		}
		historyCnt ++;
		//down calculate
		bool isDowned = false;
		for(int i = spotArr.Length - 1; i >= 0; i--)
		{
			if(spotArr[i] == 0)
			{
				if(makerArr[i] > 0)
				{
					// A generator fills its own empty cell and numbers the block: the first from
					// loc 13 is 113, the next 213.
					spotArr[i] = makerArr[i] * 100 + TransferIdxToLoc(i, 8);
					makerArr[i] ++;
					isDowned = true;
				}
				else
				{
					// Top-row cells look at themselves, which are empty, so without a generator
					// they stay empty.
					int j = i > 7 ? i - 8 : i;
					if(spotArr[j] > 0)
					{
						spotArr[i] = spotArr[j];
						spotArr[j] = 0;
						isDowned = true;
					}
				}
			}
		}
		return isDowned;
	}
	
	/// <summary>
	/// Animates each block whose cell differs from snapshot 0: value % 100 is its origin loc, value
	/// / 100 its generation, 0 for a block already on the board. With nothing to animate the side
	/// stage starts at once.
	/// </summary>
	void StraightDown()
	{
		routeCnt = 0;
		for(int i = 0; i < spotArr.Length; i++)
		{
			if(spotArr[i] > 0)
			{
				// A block that never left its cell keeps its own loc as value and is not animated.
				if(spotArr[i] != historyArr[0, i])
				{
					spots[TransferLocToIdx(spotArr[i] % 100, 8)].StraightDown(spotArr[i] / 100, TransferIdxToLoc(i, 8));
					routeCnt ++;
				}
			}
		}
		if(routeCnt == 0)
			StartCoroutine("SideMove");
	}
	
	/// <summary>
	/// One side-stage pass, like DropBlock except that an empty cell with nothing above may take
	/// the block diagonally above: from the upper left when the cell to its left is filled,
	/// otherwise from the upper right when the cell to its right is filled. Top-row cells without a
	/// generator are skipped.
	/// </summary>
	bool SideMoveBlock()
	{
		for(int i = 0; i < spotArr.Length; i++)
		{
			historyArr[historyCnt, i] = spotArr[i];
		}
		historyCnt ++;
		//down calculate
		bool isDowned = false;
		for(int i = spotArr.Length - 1; i >= 0; i--)
		{
			if(spotArr[i] == 0 && (makerArr[i] > 0 || i > 7))
			{
				int loc = TransferIdxToLoc(i, 8);
				if(makerArr[i] > 0)
				{
					spotArr[i] = makerArr[i] * 100 + loc;
					makerArr[i] ++;
					isDowned = true;
				}
				else if(spotArr[i - 8] > 0)
				{
					spotArr[i] = spotArr[i - 8];
					spotArr[i - 8] = 0;
					isDowned = true;
				}
				else
				{
					int x = loc % 10;
					if(x > 1 && spotArr[i - 1] > 0 && spotArr[i - 9] > 0)
					{
						spotArr[i] = spotArr[i - 9];
						spotArr[i - 9] = 0;
						isDowned = true;
					}
					// isDowned covers the whole pass, so after any change in a pass an upper-right
					// slide waits for the next pass.
					if(!isDowned && x < 8 && spotArr[i + 1] > 0 && spotArr[i - 7] > 0)
					{
						spotArr[i] = spotArr[i - 7];
						spotArr[i - 7] =0;
						isDowned = true;
					}
				}
			}
		}
		return isDowned;
	}
	
	/// <summary>
	/// Builds a route for each block whose cell changed during the side stage and counts them in
	/// routeCnt.
	/// </summary>
	void LineUp()
	{
		routeCnt = 0;
		for(int i = 0; i < spotArr.Length; i++)
		{
			if(spotArr[i] > 0 && historyArr[0, i] != spotArr[i])
			{
				SetRouteCnt(spotArr[i]);
			}
		}
	}
	
	/// <summary>
	/// Column 0 holds the block's value; column i+1 the loc where it sat in snapshot i, left 0
	/// while it was not yet on the board.
	/// </summary>
	void SetRouteCnt(int num)
	{
		routeArr[routeCnt, 0] = num;
		for(int i = 0; i < historyCnt; i++)
		{
			for(int j = 0; j < spotArr.Length; j++)
			{
				if(historyArr[i, j] == num)
				{
					routeArr[routeCnt, i + 1] = TransferIdxToLoc(j, 8);
				}
			}
		}
		routeCnt ++;
	}
	
	/// <summary>
	/// For each route, skips zeros and repeats to get the ordered cells visited and sends them to
	/// the origin spot. Example: row [34, 34, 44, 53] gives [44, 53] for the block from loc 34,
	/// since the first 34 equals column 0.
	/// </summary>
	void FollowRouteDown()
	{
		for(int r = 0; r < routeCnt; r++)
		{
			int locMaker = routeArr[r, 0];
			eachCnt = 0;
			// Room for nine visited cells per route.
			eachRoute = new int[9];
			
			for(int i = 1; i < 200; i++)
			{
				if(routeArr[r, i] > 0)
				{
					if(routeArr[r, i] != routeArr[r, i - 1])
					{
						eachRoute[eachCnt] = routeArr[r, i];
						eachCnt ++;
					}
				}
			}
			
			if(eachCnt > 0)
			{
				spots[TransferLocToIdx(locMaker % 100, 8)].FollowRouteDown(locMaker / 100, eachRoute, eachCnt);
			}
		}
	}
	
	/// <summary>
	/// Each finished straight fall counts down; the last one starts the side stage.
	/// </summary>
	public void StraightDelieveryComplete()
	{
		routeCnt --;
		if(routeCnt == 0)
		{
			StartCoroutine("SideMove");
		}
	}
	
	/// <summary>
	/// After sideFreezeTime, rebuilds the simulation from the settled board and runs side passes.
	/// Blocks that moved are animated and RouteDelieveryComplete carries on; otherwise warps come
	/// first, then new matches, which count as a combo, then the crayon check.
	/// </summary>
	IEnumerator SideMove()
	{
		yield return StartCoroutine("Waitamoment", sideFreezeTime);
		SetDownRouteArr();
		while(SideMoveBlock()) {}
		LineUp();
		if(routeCnt > 0)
		{
			FollowRouteDown();
		}
		else if(CheckWorpExist())
		{
			SetWorp();
		}
		else if(CheckMatchAllBlock())
		{
			gameMgr.AddCombo();
			BreakMatchBlock();
		}
		else
		{
			CheckCrayon();
		}
	}
	
	/// <summary>
	/// Same follow-up as the end of SideMove, but a new match breaks after a 0.3 second pause.
	/// </summary>
	public void RouteDelieveryComplete()
	{
		routeCnt --;
		if(routeCnt == 0)
		{
			if(CheckWorpExist())
			{
				SetWorp();
			}
			else if(CheckMatchAllBlock())
			{
				gameMgr.AddCombo();
				StartCoroutine("BreakNewMatchBlock");
			}
			else
			{
				CheckCrayon();
			}
		}
	}
	
	IEnumerator BreakNewMatchBlock()
	{
		yield return StartCoroutine("Waitamoment", 0.3f);
		BreakMatchBlock();
	}

	/// <summary>
	/// Sets all three crayon timers to crayonTime so no crayon is made until they count down.
	/// </summary>
	public void InitCrayonTimer()
	{
		for(int i = 0; i <= 2; i++)
		{
			crayon_timer[i] = crayonTime;
		}
	}

	/// <summary>
	/// Ticks once per control phase; with crayonTime 1 a style is free again one phase after its
	/// crayon dropped.
	/// </summary>
	void SetCrayon()
	{
		for(int i = 0; i <= 2; i++)
		{
			if(crayon_timer[i] > 0)
				crayon_timer[i] --;
		}
	}

	/// <summary>
	/// Last step of a cascade: crayons on crayon points are dropped off, which starts another fall;
	/// otherwise the combo banner plays and gameMgr.CheckAfterPhase takes over.
	/// </summary>
	void CheckCrayon()
	{
		if(CheckCrayons())
		{
			DropCrayon();
		}
		else
		{
			ComboEffect();
			gameMgr.CheckAfterPhase();
		}
	}

	bool CheckCrayons()
	{
		bool hasCrayon = false;
		for(int i = 0; i < spots.Length; i++)
		{
			if(spots[i].isCrayonPoint && spots[i].blockType == 9)
			{
				hasCrayon = true;
				break;
			}
		}
		return hasCrayon;
	}

	/// <summary>
	/// Removes each crayon (blockType 9) on a crayon point, reports it to its mission, empties its
	/// cell in the simulation and runs the straight fall, which leads through SideMove back to
	/// CheckCrayon.
	/// </summary>
	void DropCrayon()
	{
		SetDownRouteArr();
		for(int i = 0; i < spots.Length; i++)
		{
			if(spots[i].isCrayonPoint && spots[i].blockType == 9)
			{
				CheckDropCrayon(spots[i].blockStyle);
				spots[i].DropAndRemove();
				// spotArr was built before the removal, so the crayon's cell is emptied by hand.
				spotArr[i] = 0;
			}
		}
		while(DropBlock()) {}
		StraightDown();
	}

	void ClearTrash()
	{
		for(int i = 0; i < spots.Length; i++)
		{
			spots[i].ClearTrash();
		}
	}

	/// <summary>
	/// Counts the spots whose monster acts this turn.
	/// </summary>
	void CheckMonsterTurn()
	{
		monsterCnt = 0;
		for(int i = 0; i < spots.Length; i++)
		{
			if(spots[i].CheckMonsterTurn())
			{
				monsterCnt ++;
			}
		}
	}

	public int GetMonsterCnt()
	{
		return monsterCnt;
	}

	/// <summary>
	/// Works once per turn-spending move. Ticks every bomb: type 0 shows an explosion and, after
	/// the loop, calls gameMgr.Bomb once; type 1 starts a jelly bomb. Then square obstacles and
	/// monsters take their turn. Returns true if any bomb of either type went off.
	/// </summary>
	bool CheckBombTurn()
	{
		if(!isCheckBomb)
			return false;

		isCheckBomb = false;
		bool isBomb = false;
		bool isJellyBomb = false;
		for(int i = 0; i < spots.Length; i++)
		{
			if(spots[i].CheckBombTurn())
			{
				switch(spots[i].bombType)
				{
				case 0:
					isBomb = true;
					BombEffect(spots[i].blockLoc);
					break;
				case 1:
					isJellyBomb = true;
					JellyBomb(spots[i].blockLoc);
					break;
				}
			}
		}
		squareMgr.CheckSquare(gameMgr);
		if(isBomb)
		{
			gameMgr.Bomb();
		}
		CheckMonsterTurn();
		return isBomb || isJellyBomb;
	}
	
	/// <summary>
	/// Lets the four orthogonal neighbours of loc react; columns 1 to 8 and rows 1 to 9 keep them
	/// on the board.
	/// </summary>
	public void CheckNearByCrush(int loc)
	{
		int x = loc % 10;
		int y = loc / 10;
		if(x > 1)
		{
			spots[TransferLocToIdx(loc - 1, 8)].CheckNearCrush();
		}
		if(x < 8)
		{
			spots[TransferLocToIdx(loc + 1, 8)].CheckNearCrush();
		}
		if(y > 1)
		{
			spots[TransferLocToIdx(loc - 10, 8)].CheckNearCrush();
		}
		if(y < 9)
		{
			spots[TransferLocToIdx(loc + 10, 8)].CheckNearCrush();
		}
	}
	
	public void CheckJellyCrush()
	{
		isJellyCrush = true;
	}
	
	/// <summary>
	/// Plays the jelly bomb at loc; the effect is given this manager and loc, and jellyBombCnt
	/// counts it as running.
	/// </summary>
	void JellyBomb(int loc)
	{
		Singleton<SoundManager>.Instance.PlayEffectSound("SE_JellyBombBang02");
		int x = (loc % 10 - 1) * 88 - 308;
		int y = standardLocY - (loc / 10 - 1) * 88;
		GameObject gObj = jellyBombPool.ActivateObj();
		gObj.GetComponent<JellyBomb>().Set(this, loc, jellyBombPool);
		gObj.transform.SetParent(effect.transform);
		gObj.transform.localPosition = new Vector3(x, y, 0);
		gObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		jellyBombCnt ++;
	}
	
	/// <summary>
	/// Puts jelly on the bomb's own spot and on each orthogonal neighbour holding a moveable
	/// non-bomb block, then marks this bomb done.
	/// </summary>
	public void JellyBombEnd(int loc)
	{
		int idx = TransferLocToIdx(loc, 8);
		int x = loc % 10;
		int y = loc / 10;
		spots[idx].AppearJelly();
		if(x > 1 && spots[idx - 1].IsMoveableBlock() && !spots[idx - 1].IsBomb()) {spots[idx - 1].AppearJelly();}
		if(x < 8 && spots[idx + 1].IsMoveableBlock() && !spots[idx + 1].IsBomb()) {spots[idx + 1].AppearJelly();}
		if(y > 1 && spots[idx - 8].IsMoveableBlock() && !spots[idx - 8].IsBomb()) {spots[idx - 8].AppearJelly();}
		if(y < 9 && spots[idx + 8].IsMoveableBlock() && !spots[idx + 8].IsBomb()) {spots[idx + 8].AppearJelly();}
		ReplayAfterJellyBomb();
	}

	void ReplayAfterJellyBomb()
	{
		jellyBombCnt --;
		if(jellyBombCnt == 0)
		{
			gameMgr.CheckBeforeControl();
		}
	}
	
	/// <summary>
	/// Chooses where jelly spreads after a turn-spending move, never after a turn in which jelly
	/// was crushed. It draws a random jellyable neighbour of any spot flagged by isAppearJelly, or
	/// with none, of any jelly maker. The choice is kept in appearIdx for AppearJelly; false when
	/// nothing can spread.
	/// </summary>
	public bool CheckJelly()
	{
		if(!isCheckBomb)
			return false;
		
		if(isJellyCrush)
		{
			isJellyCrush = false;
			return false;
		}

		appearCnt = 0;
		
		for(int i = 0; i < spots.Length; i++)
		{
			if(spots[i].isAppearJelly())
			{
				int x = TransferIdxToLoc(i, 8) % 10;
				int y = TransferIdxToLoc(i, 8) / 10;
				if(x > 1 && spots[i - 1].IsJellyableBlock()) {appearList[appearCnt] = i - 1; appearCnt ++;}
				if(x < 8 && spots[i + 1].IsJellyableBlock()) {appearList[appearCnt] = i + 1; appearCnt ++;}
				if(y > 1 && spots[i - 8].IsJellyableBlock()) {appearList[appearCnt] = i - 8; appearCnt ++;}
				if(y < 9 && spots[i + 8].IsJellyableBlock()) {appearList[appearCnt] = i + 8; appearCnt ++;}
			}
		}
		
		// Random.Range with ints excludes the upper bound, so the draw covers exactly the listed
		// candidates.
		if(appearCnt > 0)
		{
			appearIdx = appearList[Random.Range(0, appearCnt)];
			return true;
		}
		else
		{
			for(int i = 0; i < spots.Length; i ++)
			{
				if(spots[i].isJellyMaker)
				{
					int x = TransferIdxToLoc(i, 8) % 10;
					int y = TransferIdxToLoc(i, 8) / 10;
					if(x > 1 && spots[i - 1].IsJellyableBlock()) {appearList[appearCnt] = i - 1; appearCnt ++;}
					if(x < 8 && spots[i + 1].IsJellyableBlock()) {appearList[appearCnt] = i + 1; appearCnt ++;}
					if(y > 1 && spots[i - 8].IsJellyableBlock()) {appearList[appearCnt] = i - 8; appearCnt ++;}
					if(y < 9 && spots[i + 8].IsJellyableBlock()) {appearList[appearCnt] = i + 8; appearCnt ++;}
				}
			}
			if(appearCnt > 0)
			{
				appearIdx = appearList[Random.Range(0, appearCnt)];
				return true;
			}
			else
			{
				return false;
			}
		}
	}
	
	public void AppearJelly()
	{
		spots[appearIdx].AppearJelly();
	}
	
	/// <summary>
	/// Bonus loop: every 0.3 seconds one chosen block becomes a flower, a remaining-turn point is
	/// added and a turn is spent; then all flowers break through BreakBlock and the score board
	/// moves back.
	/// </summary>
	IEnumerator RemainBlock()
	{
		Cover(true);
		for(int i = 0; i < flowerIdx.Length; i++)
		{
			if(i < flowerCnt)
				spots[flowerIdx[i]].RemainFlower();
			GetPoint(POINT_TYPE_REMAINTURN);
			remainTurnCnt --;
			gameMgr.SubtractRemainTurn();
			yield return StartCoroutine("Waitamoment", 0.3f);
		}
		outLinePool.DeactivateAll();
		BreakBlock();
		gameMgr.LocateScoreBoard(false);
	}

	/// <summary>
	/// Picks random moveable blocks for the bonus, one per remaining turn but no more than there
	/// are blocks: 5 turns and 40 blocks give 5, 50 turns and 40 blocks give 40. With none, the
	/// success popup opens at once.
	/// </summary>
	void RemainTurn()
	{
		int cnt = 0;
		for(int i = 0; i < spots.Length; i ++)
		{
			if(spots[i].IsMoveableBlock()) cnt ++;
		}
		int[] moveableArr = new int[cnt];
		cnt = 0;
		for(int i = 0; i < spots.Length; i ++)
		{
			if(spots[i].IsMoveableBlock())
			{
				moveableArr[cnt] = i;
				cnt ++;
			}
		}

		int rndIdx;
		int idx;
		// Swaps each entry with a random one, so the first flowerCnt entries form a random choice.
		for(int i = 0; i < moveableArr.Length; i ++)
		{
			rndIdx = Random.Range(0, moveableArr.Length);
			idx = moveableArr[rndIdx];
			moveableArr[rndIdx] = moveableArr[i];
			moveableArr[i] = idx;
		}
		
		flowerCnt = remainTurnCnt > cnt ? cnt : remainTurnCnt;
		flowerIdx = new int[flowerCnt];
		for(int i = 0; i < flowerIdx.Length; i ++)
		{
			flowerIdx[i] = -1;
		}
		int maxCnt = flowerIdx.Length;

		if(maxCnt > 0)
		{
			gameMgr.LocateScoreBoard(true);
			for(int i = 0; i < maxCnt; i ++)
			{
				flowerIdx[i] = moveableArr[i];
			}
			StartCoroutine("RemainBlock");
		}
		else
		{
			gameMgr.OpenSuccessPopup();
		}
	}

	/// <summary>
	/// Keeps the turns left and starts the clear sequence after one second.
	/// </summary>
	public void Bonus(int remainTurn)
	{
		remainTurnCnt = remainTurn;
		StartCoroutine("StartBonus");
	}
	
	IEnumerator StartBonus()
	{
		yield return StartCoroutine("Waitamoment", 1f);
		Singleton<SoundManager>.Instance.PlayEffectSound("UI_MissionComplete01");
		GameObject gObj1 = (GameObject) effectBundle.LoadAsset("LevelClear");
		textEffect = (GameObject) Instantiate(gObj1, gObj1.transform.position, gObj1.transform.rotation);
		textEffect.transform.SetParent(effect.transform);
		textEffect.transform.localPosition = new Vector3(0, 0, 0);
		textEffect.GetComponent<TextEffect>().AnimationStart(this);
		textEffect.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		isClearEffect = true;
		StartCoroutine("Firework");
	}
	
	/// <summary>
	/// Cycles green, red, green fireworks every 0.3 seconds at random spots within ±130 by ±200
	/// until StopFirework clears isClearEffect.
	/// </summary>
	IEnumerator Firework()
	{
		GameObject[] firework = new GameObject[3];
		firework[0] = (GameObject) effectBundle.LoadAsset("FireworkGreen");
		firework[1] = (GameObject) effectBundle.LoadAsset("FireworkRed");
		firework[2] = (GameObject) effectBundle.LoadAsset("FireworkGreen");
		int fireworkCnt = 0;
		while(isClearEffect)
		{
			yield return StartCoroutine("Waitamoment", 0.3f);
			GameObject effectObj = (GameObject) Instantiate(firework[fireworkCnt], firework[fireworkCnt].transform.position, firework[fireworkCnt].transform.rotation);
			effectObj.transform.SetParent(effect.transform);
			float locX = Random.Range(-130f, 130f);
			float locY = Random.Range(-200f, 200f);
			effectObj.transform.localPosition = new Vector3(locX, locY, 0);
			effectObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			fireworkCnt ++;
			if(fireworkCnt == 3) fireworkCnt = 0;
		}
	}

	public void Die()
	{
		StartCoroutine("StartDie");
	}
	
	IEnumerator StartDie()
	{
		yield return StartCoroutine("Waitamoment", 0.2f);
		Singleton<SoundManager>.Instance.PlayEffectSound("UI_MissionFail01");
		gameMgr.OpenFailurePopup();
	}

	public void StopFirework()
	{
		isClearEffect = false;
	}
	
	public void LevelClearEffectEnd()
	{
		Destroy(textEffect);
		RemainSpecialBlock();
	}
	
	/// <summary>
	/// Sets off any special blocks still on the board first; RemainTurn runs only when none remain.
	/// </summary>
	public void RemainSpecialBlock()
	{
		isBonusTime = true;
		bool isPoint = false;
		for(int i = 0; i < spots.Length; i++)
		{
			if(spots[i].CheckRemainSpecial())
			{
				isPoint = true;
			}
		}
		if(isPoint)
			BreakSpecial();
		else
			RemainTurn();
	}
	
	//animation end
	public void TextAnimationEnd(string type)
	{
		// Routes animation events from TextEffect by name; LevelFailEnd is accepted and does
		// nothing.
		switch(type)
		{
		case "ShuffleEnd":
			ShuffleEffectEnd();
			break;
		case "LevelClearFirework":
			StopFirework();
			break;
		case "LevelClearEnd":
			LevelClearEffectEnd();
			break;
		case "LevelFailEnd":
			break;
		}
	}

	
	//shuffle block
	public void Shuffle()
	{
		// Shows the shuffle banner; its ShuffleEnd event does the actual shuffle in
		// ShuffleEffectEnd.
		DisplayHint(false);
		Singleton<SoundManager>.Instance.PlayEffectSound("SE_Voice_Shuffle01");
		GameObject gObj1 = (GameObject) effectBundle.LoadAsset("Shuffle");
		textEffect = (GameObject) Instantiate(gObj1, gObj1.transform.position, gObj1.transform.rotation);
		textEffect.transform.SetParent(effect.transform);
		textEffect.GetComponent<TextEffect>().AnimationStart(this);
		textEffect.transform.localPosition = new Vector3(0, 0, 0);
		textEffect.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
	}

	/// <summary>
	/// Collects the shufflable spots and their types; when no type appears at least three times the
	/// level is lost through Die, otherwise the types are shuffled and animated.
	/// </summary>
	public void ShuffleEffectEnd()
	{
		Destroy(textEffect);
		int[] idxArray = new int[spots.Length];
		int[] blockTypeArray = new int[spots.Length];
		int arrayCnt = 0;
		for(int i = 0; i < spots.Length; i ++)
		{
			if(spots[i].CanShuffle())
			{
				idxArray[arrayCnt] = i;
				blockTypeArray[arrayCnt] = spots[i].blockType;
				arrayCnt ++;
			}
		}
		if(ShuffleBlock(blockTypeArray, idxArray, arrayCnt))
			StartCoroutine("ChangeShuffle");
		else
			Die();
	}
	
	/// <summary>
	/// Checks that some type appears at least three times; [2,5,2,7,2] finds the third 2 at
	/// position 4, and fewer than three blocks never pass. Then swaps blockType values at random
	/// among the given spots; only those fields change here.
	/// </summary>
	bool ShuffleBlock(int[] typeArray, int[] array, int cnt)
	{
		bool canMatch = false;
		int[] subTypeArray = new int[cnt];
		for(int i = 0; i < cnt; i ++)
		{
			subTypeArray[i] = typeArray[i];
		}
		for(int i = 0; i < subTypeArray.Length - 2; i ++)
		{
			int blockType = subTypeArray[i];
			int cnt3 = 1;
			for(int j = i + 1; j < subTypeArray.Length; j ++)
			{
				if(subTypeArray[j] == blockType)
				{
					cnt3 ++;
					if(cnt3 == 3)
					{
						canMatch = true;
						break;
					}
				}
			}
		}
		if(!canMatch) return false;
		
		int rndIdx;
		int blockType2;
		for(int i = 0; i < cnt; i ++)
		{
			rndIdx = Random.Range(0, cnt);
			blockType2 = spots[array[i]].blockType;
			spots[array[i]].blockType = spots[array[rndIdx]].blockType;
			spots[array[rndIdx]].blockType = blockType2;
		}
		return true;
	}

	/// <summary>
	/// Animates in random order, readying each shufflable spot then starting it with 0.01 seconds
	/// between spots, waits one second, then breaks any match the shuffle made or returns to
	/// control.
	/// </summary>
	IEnumerator ChangeShuffle()
	{
		int[] randomArray = ShuffleArray(spotCnt);
		for(int i = 0; i < spots.Length; i ++)
		{
			if(spots[randomArray[i]].CanShuffle())
			{
				spots[randomArray[i]].ReadyShuffle();
				yield return StartCoroutine("Waitamoment", 0.01f);
			}
		}
		for(int i = 0; i < spots.Length; i ++)
		{
			if(spots[randomArray[i]].CanShuffle())
			{
				spots[randomArray[i]].StartShuffle();
				yield return StartCoroutine("Waitamoment", 0.01f);
			}
		}
		yield return StartCoroutine("Waitamoment", 1f);
		if(CheckMatchAllBlock())
			BreakMatchBlock();
		else
			gameMgr.ChangeContolPhase();
	}
	
	/// <summary>
	/// When the last board effect ends, chain numbering restarts and CheckCrush picks the special
	/// or normal break.
	/// </summary>
	public void EdgeEffectEnd()
	{
		edgeEffectCnt --;
		if(edgeEffectCnt == 0)
		{
			chainCnt = 0;
			CheckCrush();
		}
	}
	
	/// <summary>
	/// Rock-style crush effect for an instrument at loc, drawn at the cell's screen position.
	/// </summary>
	public void InstrumentCrush(int loc)
	{
		Singleton<SoundManager>.Instance.PlayEffectSound("SE_BreakStoneBlock01");
		int x = loc % 10 - 1;
		int y = loc / 10 - 1;
		GameObject gObj = instrumentCrushPool.ActivateObj();
		gObj.GetComponent<Effect>().SetPool(instrumentCrushPool, false);
		gObj.transform.SetParent(effect.transform);
		gObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		gObj.transform.localPosition = new Vector3(x * 88 - 308, standardLocY - y * 88, 0);
	}
	
	/// <summary>
	/// Types 1, 2 and 3 take the drum, flute and string pools.
	/// </summary>
	void InstrumentGet(int type, int loc)
	{
		int x = loc % 10 - 1;
		int y = loc / 10 - 1;
		GameObject gObj = null;
		switch(type)
		{
			case 1:
				gObj = instrumentGetDrumPool.ActivateObj();
				gObj.GetComponent<Effect>().SetPool(instrumentGetDrumPool, false);
				break;
			case 2:
				gObj = instrumentGetFlutePool.ActivateObj();
				gObj.GetComponent<Effect>().SetPool(instrumentGetFlutePool, false);
				break;
			case 3:
				gObj = instrumentGetStringPool.ActivateObj();
				gObj.GetComponent<Effect>().SetPool(instrumentGetStringPool, false);
				break;
		}
		gObj.transform.SetParent(effect.transform);
		gObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		gObj.transform.localPosition = new Vector3(x * 88 - 308, standardLocY - y * 88, 0);
	}
	
	public void RockCrush(int loc)
	{
		Singleton<SoundManager>.Instance.PlayEffectSound("SE_BreakStoneBlock01");
		int x = loc % 10 - 1;
		int y = loc / 10 - 1;
		GameObject gObj = rockCrushPool.ActivateObj();
		gObj.GetComponent<Effect>().SetPool(rockCrushPool, false);
		gObj.transform.SetParent(effect.transform);
		gObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		gObj.transform.localPosition = new Vector3(x * 88 - 308, standardLocY - y * 88, 0);
	}
	
	public void JellyCrush(int loc)
	{
		CheckJellyCrush();
		Singleton<SoundManager>.Instance.PlayEffectSound("SE_JellyBlockBang01");
		int x = loc % 10 - 1;
		int y = loc / 10 - 1;
		GameObject gObj = jellyCrushPool.ActivateObj();
		gObj.GetComponent<Effect>().SetPool(jellyCrushPool, false);
		gObj.transform.SetParent(effect.transform);
		gObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		gObj.transform.localPosition = new Vector3(x * 88 - 308, standardLocY - y * 88, 0);
	}
	
	public void SnareCrush(int loc)
	{
		int x = loc % 10 - 1;
		int y = loc / 10 - 1;
		GameObject gObj = snareCrushPool.ActivateObj();
		gObj.GetComponent<Effect>().SetPool(snareCrushPool, false);
		gObj.transform.SetParent(effect.transform);
		gObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		gObj.transform.localPosition = new Vector3(x * 88 - 308, standardLocY - y * 88, 0);
	}

	/// <summary>
	/// Like BreakMatchBlock but asks CheckCrushSpot; every spot is visited.
	/// </summary>
	void CheckCrush()
	{
		bool isPoint = false;
		for(int i = 0; i < spots.Length; i++)
		{
			if(spots[i].CheckCrushSpot())
			{
				isPoint = true;
			}
		}
		if(isPoint)
			BreakSpecial();
		else
			BreakBlock();
	}
	
	/// <summary>
	/// Called once by each spot of a special combination; only the call with isSpecial true stores
	/// the style and both locs. The second call plays the combination for burstStyle, adding two
	/// point entries and launching effects at mSpotLoc, and at sSpotLoc too for 33 and 44.
	/// </summary>
	public void RareBurst(bool isSpecial, int style, int mSpot, int sSpot)
	{
		Cover(true);
		arriveCnt ++;
		if(isSpecial)
		{
			burstStyle = style;
			mSpotLoc = mSpot;
			sSpotLoc = sSpot;
		}
		if(arriveCnt == 2)
		{
			arriveCnt = 0;
			Singleton<SoundManager>.Instance.PlayEffectSound("SE_SpecialBlockBang01");
			switch(burstStyle)
			{
			case 11:
				GetPoint(200);
				GetPoint(200);
				SmallSmallEffect(mSpotLoc);
				break;
			case 12:
				GetPoint(200);
				GetPoint(POINT_TYPE_3BY3);
				SmallBigEffect(mSpotLoc);
				break;
			case 13:
				GetPoint(200);
				GetPoint(POINT_TYPE_4LINE);
				CheckBreakSpecial(10);
				CheckBreakSpecial(12);
				SmallLineEffect(mSpotLoc, burstStyle);
				break;
			case 14:
				GetPoint(200);
				GetPoint(POINT_TYPE_4LINE);
				CheckBreakSpecial(10);
				CheckBreakSpecial(13);
				SmallLineEffect(mSpotLoc, burstStyle);
				break;
			case 22:
				GetPoint(POINT_TYPE_3BY3);
				GetPoint(POINT_TYPE_3BY3);
				BigBigEffect(mSpotLoc);
				break;
			case 23:
				GetPoint(POINT_TYPE_3BY3);
				GetPoint(POINT_TYPE_4LINE);
				WideWidthEffect(mSpotLoc);
				break;
			case 24:
				GetPoint(POINT_TYPE_3BY3);
				GetPoint(POINT_TYPE_4LINE);
				WideHeightEffect(mSpotLoc);
				break;
			case 33:
				GetPoint(POINT_TYPE_4LINE);
				GetPoint(POINT_TYPE_4LINE);
				WidthEffect(mSpotLoc);
				// Two spots in different rows clear both rows; in one row a single line plays and
				// the mission gets a second credit instead.
				if(mSpotLoc / 10 != sSpotLoc / 10)
					WidthEffect(sSpotLoc);
				else
					CheckBreakSpecial(12);
				break;
			case 34:
				GetPoint(POINT_TYPE_4LINE);
				GetPoint(POINT_TYPE_4LINE);
				CheckBreakSpecial(22);
				WidthEffect(mSpotLoc);
				HeightEffect(mSpotLoc);
				break;
			case 44:
				GetPoint(POINT_TYPE_4LINE);
				GetPoint(POINT_TYPE_4LINE);
				HeightEffect(mSpotLoc);
				// Same rule for columns.
				if(mSpotLoc % 10 != sSpotLoc % 10)
					HeightEffect(sSpotLoc);
				else
					CheckBreakSpecial(13);
				break;
			}
		}
		Cover(true);
	}
	
	/// <summary>
	/// Paired call for a special block set off by a swap: the call with isSpecial stores loc and
	/// type. Type 8 starts the full-board effect; any other type starts a flower chain for that
	/// type with the next chain number.
	/// </summary>
	public void UniqueBurst(bool isSpecial, int loc, int type, int style)
	{
		Cover(true);
		if(isSpecial)
		{
			specialLoc = loc;
			specialType = type;
			specialStyle = style;
		}
		arriveCnt ++;
		if(arriveCnt == 2)
		{
			arriveCnt = 0;
			if(specialType == 8)
			{
				EffectSuperSpecial();
			}
			else
			{
				edgeEffectCnt ++;
				Singleton<SoundManager>.Instance.PlayEffectSound("SE_UseGoldBamboo01");
				int[] data = new int[3];
				data[0] = specialLoc;
				data[1] = specialType;
				data[2] = chainCnt ++;
				StartCoroutine("GoFlower", data);
			}
		}
	}
	
	/// <summary>
	/// Full-board effect: counted in edgeEffectCnt, reports its missions and restarts reachCnt for
	/// the chains it may start.
	/// </summary>
	void EffectSuperSpecial()
	{
		edgeEffectCnt ++;
		Singleton<SoundManager>.Instance.PlayEffectSound("SE_GoldBambooBang01");
		CheckBreakSpecial(14);
		CheckBreakSpecial(14);
		CheckBreakSpecial(27);
		GameObject gObj = effectSuperSpecialPool.ActivateObj();
		gObj.GetComponent<EffectSuperSpecial>().Set(effectSuperSpecialPool, this);
		gObj.transform.SetParent(effect.transform);
		gObj.transform.localPosition = new Vector3(0, 100, 0);
		gObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		reachCnt = 0;
	}
	
	/// <summary>
	/// Flower chain started by another effect: the first of a batch runs at once and resets
	/// flowerEffectCnt; later ones queue through StackFlower in order.
	/// </summary>
	public void UniqueChainBurst(int loc, int type)
	{
		if(chainCnt == 0)
		{
			edgeEffectCnt ++;
			flowerEffectCnt = 0;
			int[] data = new int[3];
			data[0] = loc;
			data[1] = type;
			data[2] = chainCnt ++;
			specialStyle = 0;
			StartCoroutine("GoFlower", data);
		}
		else
		{
			int[] data = new int[3];
			data[0] = loc;
			data[1] = type;
			data[2] = chainCnt ++;
			specialStyle = 0;
			StartCoroutine("StackFlower", data);
		}
	}
	
	/// <summary>
	/// Waits a frame at a time until the previous chain has started, that is until reachCnt reaches
	/// this chain's number, then starts this one.
	/// </summary>
	IEnumerator StackFlower(int[] data)
	{
		while(data[2] > reachCnt)
		{
			yield return null;
		}
		specialLoc = data[0];
		specialType = data[1];
		specialStyle = 0;
		StartCoroutine("GoFlower", data);
	}
	
	/// <summary>
	/// Runs one flower chain: scores, reports missions for the style, shows the source effect, then
	/// every 0.1 seconds turns one block of type data[1] into a flower. data is {loc, block type,
	/// chain number}.
	/// </summary>
	IEnumerator GoFlower(int[] data)
	{
		GetPoint(POINT_TYPE_SPECIAL);
		CheckBreakSpecial(14);
		switch(specialStyle)
		{
		case 0:
			break;
		case 1:
			CheckBreakSpecial(23);
			break;
		case 2:
			CheckBreakSpecial(24);
			break;
		case 3:
			CheckBreakSpecial(25);
			break;
		case 4:
			CheckBreakSpecial(26);
			break;
		}
		GameObject effectObj = effectSpecialPool.ActivateObj();
		effectObj.transform.SetParent(effect.transform);
		effectObj.transform.localPosition = new Vector3((data[0] % 10 - 1) * 88 - 308, standardLocY - (data[0] / 10 - 1) * 88, 0);
		effectObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		effectObj.name = "SpecialEffect";
		// Set before the loop so a queued chain can start while this one is still stepping.
		reachCnt = data[2] + 1;
		for(int i = 0; i < spots.Length; i ++)
		{
			if(spots[i].blockType == data[1])
			{
				flowerEffectCnt ++;
				yield return StartCoroutine("Waitamoment", 0.1f);
				int locX = (spots[i].blockLoc % 10 - 1) * 88 - 308;
				int locY = standardLocY - (spots[i].blockLoc / 10 - 1) * 88;
				GameObject flowerObj = specialCheckPool.ActivateObj();
				flowerObj.transform.SetParent(effect.transform);
				flowerObj.transform.localPosition = new Vector3(locX, locY, 0);
				flowerObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				spots[i].Flower(specialStyle);
			}
		}
		// With no targets the counter is set to one and released at once, so the end check in
		// FlowerArrive still runs.
		if(flowerEffectCnt == 0)
		{
			flowerEffectCnt = 1;
			FlowerArrive();
		}
	}
	
	/// <summary>
	/// Ends the flower phase only when no flower is in flight and every chain handed out has
	/// started; then clears the flower effects and releases one board effect.
	/// </summary>
	public void FlowerArrive()
	{
		flowerEffectCnt --;
		if(flowerEffectCnt == 0 && chainCnt == reachCnt)
		{
			effectSpecialPool.DeactivateAll();
			specialCheckPool.DeactivateAll();
			superSpecialCheckPool.DeactivateAll();
			EdgeEffectEnd();
		}
	}
	
	/// <summary>
	/// Puts a burst marker showing the spot's obstacle levels on the cover layer at loc.
	/// </summary>
	public void OnTheCover(int rockLev, int iceLev, int jellyLev, int snareLev, int instLev, int instType, int monsterType, int loc)
	{
		int locX = (loc % 10 - 1) * 88 - 308;
		int locY = standardLocY - (loc / 10 - 1) * 88;
		GameObject gObj = burstSpotPool.ActivateObj();
		gObj.GetComponent<BurstSpot>().SetBurstSpot(rockLev, iceLev, jellyLev,snareLev, instLev, instType, monsterType);
		gObj.transform.SetParent(outLine.transform);
		gObj.transform.localPosition = new Vector3(locX, locY, 0);
		gObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
	}
	
	public void OnTheCover(Block block, int blockLoc)
	{
		block.transform.SetParent(outLine.transform);
	}
	
	public void ActiveOutLine(int loc)
	{
		int locX = (loc % 10 - 1) * 88 - 308;
		int locY = standardLocY - (loc / 10 - 1) * 88;
		GameObject gObj1 = outLinePool.ActivateObj();
		gObj1.transform.SetParent(outLine.transform);
		gObj1.transform.localPosition = new Vector3(locX, locY, 0);
		gObj1.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
	}
	
	/// <summary>
	/// Plays one combo banner by count: 5 or more Awesome, 4 Nice, 3 Good; the combo resets only
	/// when a banner plays, so counts of 2 or less carry on.
	/// </summary>
	void ComboEffect()
	{
		int combo = gameMgr.GetCombo();
		if(combo > 4)
		{
			gameMgr.ResetCombo();
			Singleton<SoundManager>.Instance.PlayEffectSound("SE_Voice_Combo03");
			GameObject gObj = comboEffectAwesomePool.ActivateObj();
			gObj.GetComponent<Effect>().SetPool(comboEffectAwesomePool, false);
			gObj.transform.SetParent(effect.transform);
			gObj.transform.localPosition = new Vector3(0, 0, 0);
			gObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		}
		else if(combo > 3)
		{
			gameMgr.ResetCombo();
			Singleton<SoundManager>.Instance.PlayEffectSound("SE_Voice_Combo02");
			GameObject gObj = comboEffectNicePool.ActivateObj();
			gObj.GetComponent<Effect>().SetPool(comboEffectNicePool, false);
			gObj.transform.SetParent(effect.transform);
			gObj.transform.localPosition = new Vector3(0, 0, 0);
			gObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		}
		else if(combo > 2)
		{
			gameMgr.ResetCombo();
			Singleton<SoundManager>.Instance.PlayEffectSound("SE_Voice_Combo01");
			GameObject gObj = comboEffectGoodPool.ActivateObj();
			gObj.GetComponent<Effect>().SetPool(comboEffectGoodPool, false);
			gObj.transform.SetParent(effect.transform);
			gObj.transform.localPosition = new Vector3(0, 0, 0);
			gObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		}
	}
	
	/// <summary>
	/// Three stardust particles within 150 of the cell centre.
	/// </summary>
	void StarDustEffect(int loc)
	{
		int x = (loc % 10 - 1) * 88 - 308;
		int y = standardLocY - (loc / 10 - 1) * 88;
		for(int i = 0; i < 3; i ++)
		{
			GameObject gObj = starDustPool.ActivateObj();
			gObj.GetComponent<Effect>().SetPool(starDustPool, true);
			gObj.transform.SetParent(effect.transform);
			gObj.transform.localPosition = new Vector3(x + Random.Range(-150, 150), y + Random.Range(-150, 150), 0);
			gObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		}
	}
	
	/// <summary>
	/// Ice or plain burst at loc, each returned to its own pool.
	/// </summary>
	public void EffectBurst(int loc, bool isIce)
	{
		int x = (loc % 10 - 1) * 88 - 308;
		int y = standardLocY - (loc / 10 - 1) * 88;
		GameObject gObj = isIce ? burstIcePool.ActivateObj() : burstPool.ActivateObj();
		gObj.GetComponent<Effect>().SetPool(isIce ? burstIcePool : burstPool, true);
		gObj.transform.SetParent(effect.transform);
		gObj.transform.localPosition = new Vector3(x, y, 0);
		gObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
	}
	
	/// <summary>
	/// The launchers from here on share one pattern: stardust, score and mission credit, a pooled
	/// effect given this manager and loc, and one more entry in edgeEffectCnt.
	/// </summary>
	public void SmallEffect(int loc)
	{
		StarDustEffect(loc);
		int x = (loc % 10 - 1) * 88 - 308;
		int y = standardLocY - (loc / 10 - 1) * 88;
		GetPoint(200);
		CheckBreakSpecial(10);
		GameObject gObj = effectSmallPool.ActivateObj();
		gObj.GetComponent<EffectSmall>().Set(this, loc, yCnt, effectSmallPool);
		gObj.transform.SetParent(effect.transform);
		gObj.transform.localPosition = new Vector3(x, y, 0);
		gObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		edgeEffectCnt ++;
	}
	
	public void BigEffect(int loc)
	{
		StarDustEffect(loc);
		int x = (loc % 10 - 1) * 88 - 308;
		int y = standardLocY - (loc / 10 - 1) * 88;
		GetPoint(POINT_TYPE_3BY3);
		CheckBreakSpecial(11);
		GameObject gObj = effectBigPool.ActivateObj();
		gObj.GetComponent<EffectBig>().Set(this, loc, yCnt, effectBigPool);
		gObj.transform.SetParent(effect.transform);
		gObj.transform.localPosition = new Vector3(x, y, 0);
		gObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		edgeEffectCnt ++;
	}
	
	public void WidthEffect(int loc)
	{
		StarDustEffect(loc);
		int x = (loc % 10 - 1) * 88 - 308;
		int y = standardLocY - (loc / 10 - 1) * 88;
		GetPoint(POINT_TYPE_4LINE);
		CheckBreakSpecial(12);
		GameObject gObj = effectWidthPool.ActivateObj();
		gObj.GetComponent<EffectWidth>().Set(this, loc, effectWidthPool);
		gObj.transform.SetParent(effect.transform);
		gObj.transform.localPosition = new Vector3(x, y, 0);
		gObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		edgeEffectCnt ++;
	}
	
	public void HeightEffect(int loc)
	{
		StarDustEffect(loc);
		int x = (loc % 10 - 1) * 88 - 308;
		int y = standardLocY - (loc / 10 - 1) * 88;
		GetPoint(POINT_TYPE_4LINE);
		CheckBreakSpecial(13);
		GameObject gObj = effectHeightPool.ActivateObj();
		gObj.GetComponent<EffectHeight>().Set(this, loc, yCnt, effectHeightPool);
		gObj.transform.SetParent(effect.transform);
		gObj.transform.localPosition = new Vector3(x, y, 0);
		gObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		edgeEffectCnt ++;
	}
	
	public void SmallSmallEffect(int loc)
	{
		StarDustEffect(loc);
		int x = (loc % 10 - 1) * 88 - 308;
		int y = standardLocY - (loc / 10 - 1) * 88;
		CheckBreakSpecial(10);
		CheckBreakSpecial(10);
		CheckBreakSpecial(15);
		GameObject gObj = effectSmallSmallPool.ActivateObj();
		gObj.GetComponent<EffectSmallSmall>().Set(this, loc, yCnt, effectSmallSmallPool);
		gObj.transform.SetParent(effect.transform);
		gObj.transform.localPosition = new Vector3(x, y, 0);
		gObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		edgeEffectCnt ++;
	}
	
	public void SmallBigEffect(int loc)
	{
		StarDustEffect(loc);
		int x = (loc % 10 - 1) * 88 - 308;
		int y = standardLocY - (loc / 10 - 1) * 88;
		CheckBreakSpecial(10);
		CheckBreakSpecial(11);
		CheckBreakSpecial(16);
		GameObject gObj = effectSmallBigPool.ActivateObj();
		gObj.GetComponent<EffectSmallBig>().Set(this, loc, yCnt, effectSmallBigPool);
		gObj.transform.SetParent(effect.transform);
		gObj.transform.localPosition = new Vector3(x, y, 0);
		gObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		edgeEffectCnt ++;
	}
	
	/// <summary>
	/// Type 13 reports mission id 17, any other type 18.
	/// </summary>
	public void SmallLineEffect(int loc, int type)
	{
		StarDustEffect(loc);
		int x = (loc % 10 - 1) * 88 - 308;
		int y = standardLocY - (loc / 10 - 1) * 88;
		if(type == 13)
		{
			CheckBreakSpecial(17);
		}
		else
		{
			CheckBreakSpecial(18);
		}
		GameObject gObj = effectSmallLinePool.ActivateObj();
		gObj.GetComponent<EffectSmallLine>().Set(this, loc, yCnt, effectSmallLinePool);
		gObj.transform.SetParent(effect.transform);
		gObj.transform.localPosition = new Vector3(x, y, 0);
		gObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		edgeEffectCnt ++;
	}
	
	public void BigBigEffect(int loc)
	{
		StarDustEffect(loc);
		int x = (loc % 10 - 1) * 88 - 308;
		int y = standardLocY - (loc / 10 - 1) * 88;
		CheckBreakSpecial(11);
		CheckBreakSpecial(11);
		CheckBreakSpecial(19);
		GameObject gObj = effectBigBigPool.ActivateObj();
		gObj.GetComponent<EffectBigBig>().Set(this, loc, yCnt, effectBigBigPool);
		gObj.transform.SetParent(effect.transform);
		gObj.transform.localPosition = new Vector3(x, y, 0);
		gObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		edgeEffectCnt ++;
	}
	
	public void WideWidthEffect(int loc)
	{
		StarDustEffect(loc);
		int x = (loc % 10 - 1) * 88 - 308;
		int y = standardLocY - (loc / 10 - 1) * 88;
		CheckBreakSpecial(11);
		CheckBreakSpecial(12);
		CheckBreakSpecial(20);
		GameObject gObj = effectWideWidthPool.ActivateObj();
		gObj.GetComponent<EffectWidthWide>().Set(this, loc, yCnt, effectWideWidthPool);
		gObj.transform.SetParent(effect.transform);
		gObj.transform.localPosition = new Vector3(x, y, 0);
		gObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		edgeEffectCnt ++;
	}
	
	public void WideHeightEffect(int loc)
	{
		StarDustEffect(loc);
		int x = (loc % 10 - 1) * 88 - 308;
		int y = standardLocY - (loc / 10 - 1) * 88;
		CheckBreakSpecial(11);
		CheckBreakSpecial(13);
		CheckBreakSpecial(21);
		GameObject gObj = effectWideHeightPool.ActivateObj();
		gObj.GetComponent<EffectHeightWide>().Set(this, loc, yCnt, effectWideHeightPool);
		gObj.transform.SetParent(effect.transform);
		gObj.transform.localPosition = new Vector3(x, y, 0);
		gObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		edgeEffectCnt ++;
	}
	
	/// <summary>
	/// Explosion visual only; CheckBombTurn calls gameMgr.Bomb itself.
	/// </summary>
	void BombEffect(int loc)
	{
		int x = (loc % 10 - 1) * 88 - 308;
		int y = standardLocY - (loc / 10 - 1) * 88;
		GameObject gObj = bombPool.ActivateObj();
		gObj.GetComponent<Effect>().SetPool(bombPool, false);
		gObj.transform.SetParent(effect.transform);
		gObj.transform.localPosition = new Vector3(x, y, 0);
		gObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
	}
	
	public void BombEffectEnd()
	{
	}

	/// <summary>
	/// Clears every spot's appear flag so monster skills may pick any spot again this turn.
	/// </summary>
	void InitCheckAppear()
	{
		for(int i = 0; i < spots.Length; i++)
        {
			spots[i].CheckAppear(false);
		}
	}

	/// <summary>
	/// Picks a random orthogonal neighbour of idx that IsNinjaableBlock allows, flags it with
	/// CheckAppear(true) and returns its index; -1 if none qualifies.
	/// </summary>
	public int CheckNinjaSkill(int idx)
	{
		int cnt = 0;
		int[] array = new int[4];
		int locX = TransferIdxToLoc(idx, 8) % 10;
		int locY = TransferIdxToLoc(idx, 8) / 10;
		if(locX > 1 && spots[idx - 1].IsNinjaableBlock()) { array[cnt] = idx - 1; cnt ++; }
		if(locX < 8 && spots[idx + 1].IsNinjaableBlock()) { array[cnt] = idx + 1; cnt ++; }
		if(locY > 1 && spots[idx - 8].IsNinjaableBlock()) { array[cnt] = idx - 8; cnt ++; }
		if(locY < 9 && spots[idx + 8].IsNinjaableBlock()) { array[cnt] = idx + 8; cnt ++; }
		if(cnt > 0)
		{
			int selectIdx = array[Random.Range(0, cnt)];
			spots[selectIdx].CheckAppear(true);
			return selectIdx;
		}
		else
		{
			return -1;
		}
	}

	public void AppearNinjaJustEffect(int idx)
	{
		int locX = (spots[idx].blockLoc % 10 - 1) * 88 - 308;
		int locY = standardLocY - (spots[idx].blockLoc / 10 - 1) * 88;
		GameObject gObj1 = (GameObject) effectBundle.LoadAsset("MonsterNinjaAppear");
		GameObject gObj2 = (GameObject) Instantiate(gObj1, gObj1.transform.position, gObj1.transform.rotation);
		gObj2.transform.SetParent(effect.transform);
		gObj2.transform.localPosition = new Vector3(locX, locY, 0);
		gObj2.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
	}

	/// <summary>
	/// Spawns a ninja at idx with the given hp and turn and counts one acting monster as done.
	/// </summary>
	public void AppearNinja(int idx, int hp, int turn)
	{
		int locX = (spots[idx].blockLoc % 10 - 1) * 88 - 308;
		int locY = standardLocY - (spots[idx].blockLoc / 10 - 1) * 88;
		spots[idx].AppearNinja(hp, turn, locX, locY, effect, this);
		GameObject gObj1 = (GameObject) effectBundle.LoadAsset("MonsterNinjaAppear");
		GameObject gObj2 = (GameObject) Instantiate(gObj1, gObj1.transform.position, gObj1.transform.rotation);
		gObj2.transform.SetParent(effect.transform);
		gObj2.transform.localPosition = new Vector3(locX, locY, 0);
		gObj2.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		monsterCnt --;
	}

	/// <summary>
	/// Same as CheckNinjaSkill over all eight neighbours; bounds on both axes keep diagonals on the
	/// board, idx-9 being upper left and idx+9 lower right.
	/// </summary>
	public int CheckGolemSkill(int idx)
	{
		int cnt = 0;
		int[] array = new int[8];
		int locX = TransferIdxToLoc(idx, 8) % 10;
		int locY = TransferIdxToLoc(idx, 8) / 10;
		if(locX > 1 && spots[idx - 1].IsGolemableSpot()) { array[cnt] = idx - 1; cnt ++; }
		if(locX < 8 && spots[idx + 1].IsGolemableSpot()) { array[cnt] = idx + 1; cnt ++; }
		if(locY > 1 && spots[idx - 8].IsGolemableSpot()) { array[cnt] = idx - 8; cnt ++; }
		if(locY < 9 && spots[idx + 8].IsGolemableSpot()) { array[cnt] = idx + 8; cnt ++; }
		if(locX > 1 && locY > 1 && spots[idx - 9].IsGolemableSpot()) { array[cnt] = idx - 9; cnt ++; }
		if(locX < 8 && locY > 1 && spots[idx - 7].IsGolemableSpot()) { array[cnt] = idx - 7; cnt ++; }
		if(locX > 1 && locY < 9 && spots[idx + 7].IsGolemableSpot()) { array[cnt] = idx + 7; cnt ++; }
		if(locX < 8 && locY < 9 && spots[idx + 9].IsGolemableSpot()) { array[cnt] = idx + 9; cnt ++; }
		if(cnt > 0)
		{
			int selectIdx = array[Random.Range(0, cnt)];
			spots[selectIdx].CheckAppear(true);
			return selectIdx;
		}
		else
		{
			return -1;
		}
	}

	public void AppearRockEffect(int idx)
	{
		int locX = (spots[idx].blockLoc % 10 - 1) * 88 - 308;
		int locY = standardLocY - (spots[idx].blockLoc / 10 - 1) * 88;
		GameObject gObj1 = (GameObject) effectBundle.LoadAsset("MonsterGolemRock");
		GameObject gObj2 = (GameObject) Instantiate(gObj1, gObj1.transform.position, gObj1.transform.rotation);
		gObj2.transform.SetParent(effect.transform);
		gObj2.transform.localPosition = new Vector3(locX, locY, 0);
		gObj2.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
	}

	/// <summary>
	/// Turns the spot to rock and counts one acting monster as done.
	/// </summary>
	public void AppearRock(int idx)
	{
		spots[idx].AppearRock();
		monsterCnt --;
	}

	public bool HasMonster()
	{
		bool hasMonster = false;
		for(int i = 0; i < spots.Length; i++)
		{
			if(spots[i].IsMonster())
			{
				hasMonster = true;
			}
		}
		return hasMonster;
	}

	/// <summary>
	/// Passes percent to every monster spot.
	/// </summary>
	public void ReduceMonsterHP(int percent)
	{
		for(int i = 0; i < spots.Length; i++)
		{
			if(spots[i].IsMonster())
			{
				spots[i].ReduceMonsterHP(percent);
			}
		}
	}

	/// <summary>
	/// Breaks up to cnt random snared spots, stopping early when none are left.
	/// </summary>
	public void BreakSnareRandomCount(int cnt)
	{
		while(cnt > 0)
		{
			int idx = FindSnare();
			if(idx < 0)
			{
				cnt = 0;
			}
			else
			{
				float posX = spots[idx].transform.localPosition.x;
				float posY = spots[idx].transform.localPosition.y;
				Singleton<SoundManager>.Instance.PlayEffectSound("SE_BreakBlock01");
				spots[idx].CheckCrush();
				spots[idx].BreakBlock();
				cnt --;
			}
		}
	}

	/// <summary>
	/// Random index among spots with bindLevel above 0, or -1 when there are none.
	/// </summary>
	int FindSnare()
	{
		int length = 0;
		int[] saveArr = new int[spots.Length];
		for(int i = 0; i < saveArr.Length; i ++)
		{
			if(IsSnare(i))
			{
				saveArr[length] = i;
				length ++;
			}
		}
		if(length == 0) return -1;
		return saveArr[Random.Range(0, length)];
	}
	
	public bool IsSnare(int idx)
	{
		return spots[idx].bindLevel > 0;
	}
	
	/// <summary>
	/// Draws until a spot with a block comes up, so it needs at least one, then runs a width effect
	/// there.
	/// </summary>
	public void RandomWidthEffect()
	{
		int rndIdx;
		do
		{
			rndIdx = Random.Range(0, spotCnt);
		}
		while(!spots[rndIdx].IsBlock());
		WidthEffect(TransferIdxToLoc(rndIdx, 8));
	}
	
	public void Information(int loc)
	{
		int idx = TransferLocToIdx(loc, 8);
		spots[idx].Information();
	}
}
