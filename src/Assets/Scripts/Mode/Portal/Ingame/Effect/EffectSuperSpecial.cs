/*
 * Asks the manager to run its super-special check in index pairs that each sum to 7 and move
 * outward from the middle: 3 and 4, then 2 and 5, then 1 and 6, then 0 and 7. Set takes the pool
 * before the manager, the reverse of the area effects.
 */
using UnityEngine;
using TORLATIA.Lang;

public class EffectSuperSpecial : MonoBehaviour
{
	private SpotManager spotMgr;
	private XObjectPool pool;
	public void Set(XObjectPool op, SpotManager mgr)
	{
		pool = op;
		spotMgr = mgr;
	}

	public void CheckFirst()
	{
		spotMgr.EffectSuperSpecialCheck(3);
		spotMgr.EffectSuperSpecialCheck(4);
	}

	public void CheckSecond()
	{
		spotMgr.EffectSuperSpecialCheck(2);
		spotMgr.EffectSuperSpecialCheck(5);
	}

	public void CheckThird()
	{
		spotMgr.EffectSuperSpecialCheck(1);
		spotMgr.EffectSuperSpecialCheck(6);
	}

	public void CheckFourth()
	{
		spotMgr.EffectSuperSpecialCheck(0);
		spotMgr.EffectSuperSpecialCheck(7);
	}

	public void EdgeEffectEnd()
	{
		pool.Deactivate(gameObject);
	}
}
