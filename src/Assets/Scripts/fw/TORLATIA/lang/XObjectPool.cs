using UnityEngine;
using System.Collections.Generic;

namespace TORLATIA.Lang
{
	// Clones of one prefab made ahead and kept inactive until asked for.
	public class XObjectPool
	{
		private GameObject original;
		private string name;
		private List<GameObject> objs = new List<GameObject>();

		public XObjectPool(GameObject obj, int count, string n)
		{
			original = obj;
			name = n;
			for (int i = 0; i < count; i++) {
				Create();
			}
		}

		private GameObject Create()
		{
			GameObject obj = Object.Instantiate(original);
			obj.name = name;
			// Created inactive, so every new clone counts as free.
			obj.SetActive(false);
			objs.Add(obj);
			return obj;
		}

		// a free clone, activated; the pool grows when all are in use
		public GameObject ActivateObj()
		{
			GameObject obj = null;
			// A clone is free only when it is inactive. The scan stops at the first free clone.
			for (int i = 0; i < objs.Count && obj == null; i++) {
				if (!objs[i].activeSelf) {
					obj = objs[i];
				}
			}
			if (obj == null) {
				obj = Create();
			}
			obj.SetActive(true);
			return obj;
		}

		/// <summary>
		/// Deactivating is the only way to return a clone. Any clone deactivated by other code also
		/// becomes free.
		/// </summary>
		public void Deactivate(GameObject obj)
		{
			obj.SetActive(false);
		}

		public void DeactivateAll()
		{
			for (int i = 0; i < objs.Count; i++) {
				objs[i].SetActive(false);
			}
		}
	}
}
