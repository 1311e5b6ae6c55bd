/*
 * Effect that destroys its own object when it ends, rather than returning it to a pool.
 */
using UnityEngine;

public class InstantEffect : MonoBehaviour 
{
	public void EffectEnd()
	{
		Destroy(gameObject);
	}
}
