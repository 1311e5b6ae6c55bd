/*
 * Checks a horizontal line through a block in stages. CheckZero covers distances 0–2 and each
 * later Check call adds one more distance, then EdgeEffectEnd notifies the manager and pools the
 * object.
 */
using UnityEngine;
using TORLATIA.Lang;
public class EffectWidth : Context
{
	private SpotManager spotMgr;
	private int blockLoc;
	private int standardLoc;
	private XObjectPool pool;

	public void Set(SpotManager mgr, int loc, XObjectPool op)
	{
		spotMgr = mgr;
		blockLoc = loc;
		pool = op;
		standardLoc = blockLoc % 10;
	}

	/// <summary>
	/// Only the column is bounded, to 1–8. From loc 35 (column 5), idx 4 checks 31, while 39 is
	/// rejected.
	/// </summary>
	private void CheckBlock(int idx)
	{
		if(standardLoc - idx > 0)
		{
			spotMgr.CheckBlock(blockLoc - idx);
		}
		if(standardLoc + idx < 9)
		{
			spotMgr.CheckBlock(blockLoc + idx);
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
