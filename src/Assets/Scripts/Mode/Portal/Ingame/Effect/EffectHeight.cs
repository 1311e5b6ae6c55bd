/*
 * Checks a vertical line through a block in stages. Set stores the row and bounds, CheckZero
 * covers distances 0–2, each later Check method adds further rows, and EdgeEffectEnd notifies the
 * manager and pools the object.
 */
using UnityEngine;
using TORLATIA.Lang;

public class EffectHeight : Context
{
    private SpotManager spotMgr;
    private int blockLoc;
    private int standardLoc;
    private XObjectPool pool;
    private int maxY;

    public void Set(SpotManager mgr, int loc, int yCnt, XObjectPool op)
    {
        spotMgr = mgr;
        blockLoc = loc;
        maxY = yCnt;
        pool = op;
        standardLoc = blockLoc / 10; 
    }

    /// <summary>
    /// From loc 35 (row 3) with idx 3, row 0 fails the first test, and 65 is checked when maxY is
    /// at least 6.
    /// </summary>
    private void CheckBlock(int idx)
	{
        if(standardLoc - idx > 0)
        {
	        spotMgr.CheckBlock(blockLoc - idx * 10);
		}
        if(standardLoc + idx <= maxY)
        {
	        spotMgr.CheckBlock(blockLoc + idx * 10);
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
