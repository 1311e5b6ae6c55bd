/*
 * Works like the horizontal line check but three rows tall. Set stores position and bounds,
 * CheckZero covers distances 0–2, later Check methods reach further columns, and EdgeEffectEnd
 * notifies the manager and pools the object.
 */
using UnityEngine;
using TORLATIA.Lang;
public class EffectWidthWide : Context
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
		if(standardLocX - idx > 0)
		{
			// The rows on either side are added only while they stay within 1–maxY, so a block in
			// row 1 checks only its own row and row 2.
			if(standardLocY > 1)
			{
				spotMgr.CheckBlock(blockLoc - 10 - idx);
			}
			spotMgr.CheckBlock(blockLoc - idx);
			if(standardLocY < maxY)
			{
				spotMgr.CheckBlock(blockLoc + 10 - idx);
			}
		}
		if(standardLocX + idx < 9)
		{
			if(standardLocY > 1)
			{
				spotMgr.CheckBlock(blockLoc -10 + idx);
			}
			spotMgr.CheckBlock(blockLoc + idx);
			if(standardLocY < maxY)
			{
				spotMgr.CheckBlock(blockLoc + 10 + idx);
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
    }

	public void EdgeEffectEnd()
	{
		spotMgr.EdgeEffectEnd();
		pool.Deactivate(gameObject);
	}
}
