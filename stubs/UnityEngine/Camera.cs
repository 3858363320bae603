// Part of a plain stand-in of the Unity engine: Camera, an orthographic mapping between screen and world.
namespace UnityEngine
{
	/// <summary>
	/// An orthographic camera. With the default orthographicSize (half the screen height) one world
	/// unit is one pixel and world (0,0) is at the centre of the screen; the camera's own rotation
	/// and scale are ignored.
	/// </summary>
	public sealed class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = Screen.height / 2f;
		public int cullingMask = -1;

		/// <summary>The first enabled camera tagged "MainCamera", else the first camera.</summary>
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Camera c in Object.FindObjectsOfType<Camera>())
				{
					if (c.enabled && c.CompareTag("MainCamera")) return c;
					if (first == null) first = c;
				}
				return first;
			}
		}

		public float aspect
		{
			get { return (float)Screen.width / Screen.height; }
		}

		/// <summary>World units per pixel.</summary>
		float unitsPerPixel
		{
			get { return 2f * orthographicSize / Screen.height; }
		}

		/// <summary>The world point under a screen point, in the camera's plane.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float k = unitsPerPixel;
			return transform.position + new Vector3((p.x - Screen.width / 2f) * k, (p.y - Screen.height / 2f) * k, 0f);
		}

		/// <summary>The screen point of a world point; z is the distance in front of the camera.</summary>
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			float k = unitsPerPixel;
			Vector3 d = p - transform.position;
			return new Vector3(d.x / k + Screen.width / 2f, d.y / k + Screen.height / 2f, d.z);
		}
	}
}
