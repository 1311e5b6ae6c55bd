/*
 * Pooled effect that remembers its block location from Set. On EffectEnd it reports that location
 * to the manager before returning itself to the pool.
 */
using UnityEngine;
using TORLATIA.Lang;

public class JellyBomb : Context
{
    private SpotManager spotMgr;
    private int blockLoc;
    private XObjectPool pool;

    public void Set(SpotManager mgr, int loc, XObjectPool op)
    {
    	spotMgr = mgr;
        blockLoc = loc;
    	pool = op;
    }

    public void EffectEnd()
    {
        spotMgr.JellyBombEnd(blockLoc);
        pool.Deactivate(gameObject);
    }
}
