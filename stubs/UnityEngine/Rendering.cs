// Part of a plain stand-in of the Unity engine: rendering assets and components (nothing is drawn).

namespace UnityEngine
{
	/// <summary>An image asset: only its size is kept.</summary>
	public class Texture : Object
	{
		public int width;
		public int height;
	}

	/// <summary>A blank 2D texture, 1 x 1.</summary>
	public class Texture2D : Texture
	{
		public Texture2D()
		{
			width = 1;
			height = 1;
		}
	}

	/// <summary>A shader asset, known by name only.</summary>
	public class Shader : Object
	{
	}

	/// <summary>Drawing settings: only the render queue is kept.</summary>
	public class Material : Object
	{
		/// <summary>Draw order; 2000 (Unity's geometry queue) until set.</summary>
		public int renderQueue = 2000;

		/// <summary>A blank placeholder material.</summary>
		public Material()
		{
		}

		/// <summary>A copy of <paramref name="source"/>.</summary>
		public Material(Material source)
		{
			name = source.name;
			renderQueue = source.renderQueue;
		}
	}

	/// <summary>A font asset, known by name only.</summary>
	public class Font : Object
	{
	}

	/// <summary>
	/// Mesh data. Like Unity, the array properties hand out copies, so a changed array has to be
	/// assigned back.
	/// </summary>
	public class Mesh : Object
	{
		private Vector3[] mVertices = new Vector3[0];
		private int[] mTriangles = new int[0];
		private Vector2[] mUv = new Vector2[0];

		public Vector3[] vertices
		{
			get { return (Vector3[])mVertices.Clone(); }
			set { mVertices = (Vector3[])value.Clone(); }
		}

		/// <summary>Vertex indices, three per triangle.</summary>
		public int[] triangles
		{
			get { return (int[])mTriangles.Clone(); }
			set { mTriangles = (int[])value.Clone(); }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])mUv.Clone(); }
			set { mUv = (Vector2[])value.Clone(); }
		}
	}

	/// <summary>Holds the mesh a MeshRenderer would draw.</summary>
	public class MeshFilter : Component
	{
		public Mesh sharedMesh;

		/// <summary>The filter's mesh (a new empty one the first time when none is set).</summary>
		public Mesh mesh
		{
			get
			{
				if (sharedMesh == null)
					sharedMesh = new Mesh();
				return sharedMesh;
			}
			set { sharedMesh = value; }
		}
	}

	/// <summary>Draws nothing; keeps whether it is enabled and its material.</summary>
	public class Renderer : Component
	{
		public Material sharedMaterial;
		[SerializeField] private bool mEnabled = true;
		private bool mOwnMaterial;

		public bool enabled
		{
			get { return mEnabled; }
			set { mEnabled = value; }
		}

		/// <summary>
		/// This renderer's own material: the first read copies the shared material (or makes a
		/// blank one), as Unity does, so changing it touches no other renderer.
		/// </summary>
		public Material material
		{
			get
			{
				if (!mOwnMaterial || sharedMaterial == null)
				{
					sharedMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material();
					mOwnMaterial = true;
				}
				return sharedMaterial;
			}
			set
			{
				sharedMaterial = value;
				mOwnMaterial = true;
			}
		}
	}

	/// <summary>Would draw the MeshFilter's mesh.</summary>
	public class MeshRenderer : Renderer
	{
	}

	/// <summary>Would draw its ParticleSystem's particles.</summary>
	public class ParticleSystemRenderer : Renderer
	{
	}
}
