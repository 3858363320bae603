// Part of a plain stand-in of the Unity engine: 3D colliders (click areas only; nothing is simulated).

namespace UnityEngine
{
	/// <summary>A 3D collider; the stand-in keeps its settings and world bounds and simulates nothing.</summary>
	public class Collider : Component
	{
		[SerializeField] private bool mEnabled = true;

		public bool enabled
		{
			get { return mEnabled; }
			set { mEnabled = value; }
		}

		/// <summary>World-space box around the collider (a point at the transform for the base class).</summary>
		public virtual Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}
	}

	/// <summary>A box of <see cref="size"/> around <see cref="center"/>, in the transform's local space.</summary>
	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		/// <summary>The world box around the eight transformed corners.</summary>
		public override Bounds bounds
		{
			get
			{
				Vector3 h = size * 0.5f;
				Vector3 min = transform.TransformPoint(center - h);
				Vector3 max = min;
				for (int i = 1; i < 8; i++)
				{
					Vector3 corner = new Vector3((i & 1) != 0 ? h.x : -h.x, (i & 2) != 0 ? h.y : -h.y, (i & 4) != 0 ? h.z : -h.z);
					Vector3 p = transform.TransformPoint(center + corner);
					min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
					max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
				}
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}
	}
}
