/*
 * Checks a block and nearby cells the moment Set runs, limited to the 3x3 offsets that pass the
 * Abs sum test and the grid bounds. EdgeEffectEnd then notifies the manager and returns the object
 * to the pool.
 */
using UnityEngine;
using TORLATIA.Lang;
public class EffectSmall : Context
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
				// Offsets whose Abs values add to 2 or more are skipped before the grid bounds
				// test.
				if(Abs(i) + Abs(j) < 2)
				{
					CheckBlock(i, j);
				}
			}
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

	public void EdgeEffectEnd()
	{
		spotMgr.EdgeEffectEnd();
		pool.Deactivate(gameObject);
	}
}
