/*
 * Pooled effect: SetPool stores the pool and, when isRandom is set, flips the object 180 degrees
 * on Y half the time, since Random.Range(0, 2) yields 0 or 1; EffectEnd returns it to that pool.
 */
using UnityEngine;
using TORLATIA.Lang;
public class Effect : MonoBehaviour
{
	private XObjectPool pool;
	public void SetPool(XObjectPool op, bool isRandom)
	{

		pool = op;
		if(isRandom && Random.Range(0, 2) < 1)
			this.gameObject.transform.Rotate(new Vector3(0f, 180f, 0f));
			
	}

	public void EffectEnd()
	{
		pool.Deactivate(gameObject);
	}

}
