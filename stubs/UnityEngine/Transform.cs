// Part of a plain stand-in of the Unity engine: Transform (the scene tree) and RectTransform.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Position, rotation and scale of a GameObject relative to its parent, and its place in the tree.
	/// World values are worked out through the parents on every read.
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> mChildren = new List<Transform>();
		Transform mParent;
		Vector3 mLocalPosition;
		Quaternion mLocalRotation = Quaternion.identity;
		Vector3 mLocalScale = Vector3.one;

		public Vector3 localPosition
		{
			get { return mLocalPosition; }
			set { mLocalPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return mLocalRotation; }
			set { mLocalRotation = value; }
		}

		public Vector3 localScale
		{
			get { return mLocalScale; }
			set { mLocalScale = value; }
		}

		public Vector3 position
		{
			get { return mParent == null ? mLocalPosition : mParent.TransformPoint(mLocalPosition); }
			set { mLocalPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation; }
			set { mLocalRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 localEulerAngles
		{
			get { return mLocalRotation.eulerAngles; }
			set { mLocalRotation = Quaternion.Euler(value); }
		}

		/// <summary>The world scale, taken as the product of the local scales (rotation ignored).</summary>
		public Vector3 lossyScale
		{
			get { return mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale); }
		}

		/// <summary>The local axes in world space.</summary>
		public Vector3 right
		{
			get { return rotation * Vector3.right; }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
		}

		/// <summary>Setting it is SetParent(value, true): the world position, rotation and scale stay.</summary>
		public Transform parent
		{
			get { return mParent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform p)
		{
			SetParent(p, true);
		}

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == mParent) return;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			if (mParent != null) mParent.mChildren.Remove(this);
			mParent = p;
			if (p != null) p.mChildren.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				mLocalScale = p == null ? scale : Divide(scale, p.lossyScale);
			}
			Engine.RefreshTree(gameObject);
		}

		public Transform root
		{
			get { return mParent == null ? this : mParent.root; }
		}

		/// <summary>True for this transform and its descendants of parent.</summary>
		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; t != null; t = t.mParent)
				if (t == parent) return true;
			return false;
		}

		public int childCount
		{
			get { return mChildren.Count; }
		}

		public Transform GetChild(int index)
		{
			return mChildren[index];
		}

		/// <summary>A child by name, or a descendant by a path of names separated by '/'; inactive ones too.</summary>
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				t = t.mChildren.Find(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		public IEnumerator GetEnumerator()
		{
			for (int i = 0; i < mChildren.Count; i++)
				yield return mChildren[i];
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 q = mLocalPosition + mLocalRotation * Vector3.Scale(mLocalScale, p);
			return mParent == null ? q : mParent.TransformPoint(q);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 q = mParent == null ? p : mParent.InverseTransformPoint(p);
			return Divide(Quaternion.Inverse(mLocalRotation) * (q - mLocalPosition), mLocalScale);
		}

		/// <summary>Rotation and scale applied, no translation.</summary>
		public Vector3 TransformVector(Vector3 v)
		{
			Vector3 q = mLocalRotation * Vector3.Scale(mLocalScale, v);
			return mParent == null ? q : mParent.TransformVector(q);
		}

		public Vector3 InverseTransformVector(Vector3 v)
		{
			Vector3 q = mParent == null ? v : mParent.InverseTransformVector(v);
			return Divide(Quaternion.Inverse(mLocalRotation) * q, mLocalScale);
		}

		/// <summary>Rotates by angle degrees about axis, given in local space.</summary>
		public void Rotate(Vector3 axis, float angle)
		{
			mLocalRotation = mLocalRotation * Quaternion.AngleAxis(angle, axis);
		}

		/// <summary>Component-wise division; a zero scale gives zero rather than infinity.</summary>
		static Vector3 Divide(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
		}
	}

	/// <summary>The Transform of a UI object (asked for with new GameObject(name, typeof(RectTransform))).</summary>
	public sealed class RectTransform : Transform
	{
	}
}
