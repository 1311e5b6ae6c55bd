/*
 * Pooled confetti piece that falls toward y = -600 at 150 units per second with a small random
 * sideways drift, then returns itself to the pool.
 */
using UnityEngine;
using System.Collections;
using TORLATIA.Lang;
public class Confetti : MonoBehaviour
{
	private XObjectPool pool;
	public void SetPool(XObjectPool op)
	{
		pool = op;
		StartCoroutine("Move");
	}

	IEnumerator Move()
	{
		while(transform.localPosition.y > - 600)
		{
			// Integer Random.Range excludes its upper bound of 10, so the target x jitters by -10
			// to 9 each frame.
			transform.localPosition = Vector3.MoveTowards(transform.localPosition, new Vector3(transform.localPosition.x + Random.Range(-10, 10), -600, 0), Time.deltaTime * 150);
			yield return null;
		}
		EffectEnd();
	}

	public void EffectEnd()
	{
		pool.Deactivate(gameObject);
	}

}
