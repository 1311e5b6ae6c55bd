/*
 * Set checks the 3x3 block around a location right away. CheckFirst, CheckSecond and CheckThird
 * then extend the four diagonals through it to distances 2–7, two steps per call. EdgeEffectEnd
 * notifies the manager and returns the object to the pool.
 */
using UnityEngine;
using TORLATIA.Lang;
public class EffectSmallLine : Context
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
		for(int i = -1; i < 2; i++)
		{
			for(int j = -1; j < 2; j++)
			{
				CheckBlock(i, j);
			}
		}
	}

	/// <summary>
	/// Checks the four cells idx steps away diagonally, each only if its column stays in 1–8 and
	/// its row in 1–maxY. From loc 44 with idx 2 these are 22, 26, 62 and 66, and the last two need
	/// a maxY of at least 6.
	/// </summary>
	private void CheckBlock(int idx)
	{
		if(standardLocX - idx > 0 && standardLocY - idx > 0)
		{
			spotMgr.CheckBlock(blockLoc - idx * 10 - idx);
		}
		if(standardLocX + idx < 9 && standardLocY - idx > 0)
		{
			spotMgr.CheckBlock(blockLoc - idx * 10 + idx);
		}
		if(standardLocX - idx > 0 && standardLocY + idx <= maxY)
		{
			spotMgr.CheckBlock(blockLoc + idx * 10 - idx);
		}
		if(standardLocX + idx < 9 && standardLocY + idx <= maxY)
		{
			spotMgr.CheckBlock(blockLoc + idx * 10 + idx);
		}
	}

	private void CheckBlock(int x, int y)
	{
		if(standardLocX + x > 0 && standardLocX + x < 9 &&
			standardLocY + y > 0 && standardLocY + y <= maxY)
		{
			spotMgr.CheckBlock(blockLoc + y * 10 + x);
		}
	}

	public void CheckFirst()
	{
		CheckBlock(2);
		CheckBlock(3);
	}

	public void CheckSecond()
	{
		CheckBlock(4);
		CheckBlock(5);
	}

	public void CheckThird()
	{
		CheckBlock(6);
		CheckBlock(7);
	}

	public void EdgeEffectEnd()
	{
		spotMgr.EdgeEffectEnd();
		pool.Deactivate(gameObject);
	}
}
