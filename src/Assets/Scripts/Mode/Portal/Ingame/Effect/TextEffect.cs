/*
 * Forwards an animation event's string to the manager stored by AnimationStart, so AnimationStart
 * must run first.
 */
using UnityEngine;

public class TextEffect : MonoBehaviour
{
	protected SpotManager spotMgr;

	public void AnimationStart(SpotManager mgr)
	{
		spotMgr = mgr;
	}

	public void AnimationEvent(string type)
	{
		spotMgr.TextAnimationEnd(type);
	}
}
