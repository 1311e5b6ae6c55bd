// Stands in for UnityEngine.Transform and RectTransform: the hierarchy, with position, rotation and scale as plain values.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		internal virtual void CopyFrom(Transform t)
		{
			localPosition = t.localPosition;
			localRotation = t.localRotation;
			localScale = t.localScale;
		}

		public Transform parent { get { return parentT; } set { SetParent(value); } }
		internal Transform Root { get { return parentT == null ? this : parentT.Root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }

		Vector3 lossyScale { get { return parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale); } }

		// World values: the parent's position plus the local offset in the parent's scale.
		public Vector3 position
		{
			// The parent's rotation is ignored here and the local offset is only scaled, whereas
			// Unity also rotates it, so positions under a rotated parent differ.
			get { return parentT == null ? localPosition : parentT.position + Vector3.Scale(parentT.lossyScale, localPosition); }
			set { localPosition = parentT == null ? value : Divide(value - parentT.position, parentT.lossyScale); }
		}

		public Quaternion rotation
		{
			get { return parentT == null ? localRotation : parentT.rotation * localRotation; }
			set { localRotation = parentT == null ? value : Inverse(parentT.rotation) * value; }
		}

		public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers); }
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

		// Keeps the world position, as Unity's SetParent(parent) does.
		public void SetParent(Transform p)
		{
			lock (Player.Sync) SetParentNow(p);
		}

		void SetParentNow(Transform p)
		{
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			bool was = go.activeInHierarchy;
			if (parentT != null) parentT.children.Remove(this);
			parentT = p;
			if (p != null) p.children.Add(this);
			position = pos;
			rotation = rot;
			localScale = p == null ? scale : Divide(scale, p.lossyScale);
			if (go.activeInHierarchy != was) go.Activate(!was);
		}

		public void SetAsFirstSibling()
		{
			if (parentT == null) return;
			parentT.children.Remove(this);
			parentT.children.Insert(0, this);
		}

		// Finds a child by path; a missing one is made as a blank there.
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.children) if (c.name == part) { next = c; break; }
				// A missing child is created here, whereas Unity's Find returns null.
				if (next == null) next = Blank.Children(new GameObject(part, null, t)).transform;
				t = next;
			}
			return t;
		}

		static Vector3 Divide(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
		}
		static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta { get; set; }
		/// <summary>
		/// Anchors and pivot are not modeled, so this is just the local x and y.
		/// </summary>
		public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }

		internal override void CopyFrom(Transform t)
		{
			base.CopyFrom(t);
			sizeDelta = ((RectTransform)t).sizeDelta;
		}
	}
}
