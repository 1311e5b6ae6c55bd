/*
 * Works like the vertical line check but three columns wide. Set stores position and bounds,
 * CheckZero covers rows 0–2 away, later Check methods reach further rows, and EdgeEffectEnd
 * notifies the manager and pools the object.
 */
using UnityEngine;
using TORLATIA.Lang;

public class EffectHeightWide : Context
{
    private SpotManager spotMgr;
    private int blockLoc;
    private int standardLocX;
    private int standardLocY;
    private XObjectPool pool;
    private int maxY;

	public void Set(SpotManager mgr, int loc, int yCnt, XObjectPool op)
	{
		spotMgr = mgr;
		blockLoc = loc;
		maxY = yCnt;
		pool = op;
		standardLocX = blockLoc % 10;
        standardLocY = blockLoc / 10;
	}

	private void CheckBlock(int idx)
	{
		if(standardLocY - idx > 0)
		{
			// Side columns are added only if they stay in 1–8, so a block in column 1 checks just
			// its own column and column 2.
			if(standardLocX > 1)
			{
				spotMgr.CheckBlock(blockLoc - (idx * 10) - 1);
			}
			spotMgr.CheckBlock(blockLoc - (idx * 10));
			if(standardLocX < 8)
			{
				spotMgr.CheckBlock(blockLoc - (idx * 10) + 1);
			}
		}
		// Same pattern toward higher rows. Loc 48 (column 8) with idx 2 checks 67 and 68 but not
		// 69, given a maxY of at least 6.
		if(standardLocY + idx <= maxY)
		{
			if(standardLocX > 1)
			{
				spotMgr.CheckBlock(blockLoc + (idx * 10) - 1);
			}
			spotMgr.CheckBlock(blockLoc + (idx * 10));
			if(standardLocX < 8)
			{
				spotMgr.CheckBlock(blockLoc + (idx * 10) + 1);
			}
		}
	}

	public void CheckZero()
	{
		CheckBlock(0);
		CheckBlock(1);
		CheckBlock(2);
	}

	public void CheckFirst()
	{
		CheckBlock(3);
	}

	public void CheckSecond()
	{
		CheckBlock(4);
	}

	public void CheckThird()
	{
		CheckBlock(5);
	}

	public void CheckFourth()
	{
		CheckBlock(6);
	}

	public void CheckFifth()
	{
		CheckBlock(7);
		CheckBlock(8);
    }

	public void EdgeEffectEnd()
	{
		spotMgr.EdgeEffectEnd();
		pool.Deactivate(gameObject);
	}
}
