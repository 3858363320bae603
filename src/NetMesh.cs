/*
 * Builds a mesh joining two lines of transforms. It has a head vertex, then a top and a bottom
 * vertex for each node, then a tail vertex. Triangles and UVs are set once in InitMesh, and
 * UpdateMesh refreshes vertex positions. For N nodes there are 2N + 2 vertices: head at 0, top i
 * at 2i + 1, bottom i at 2i + 2, and tail last.
 */
using UnityEngine;

public class NetMesh
{
	public MeshRenderer renderer {
		get { return mMeshRenderer; }
	}
	
	private Mesh mMesh;
	private MeshRenderer mMeshRenderer;
	
	private Transform[] topPoints;
	private Transform[] bottomPoints;
	
	private Transform head;
	private Transform tail;
	
	private int mNumTris;
	
	
	public void InitMesh(MeshFilter filter, MeshRenderer renderer, Transform[] topLinePoints, Transform[] bottomLinePoints, Transform head, Transform tail, int renderQueue)
	{
		// A mismatch is only logged; the code then uses topPoints.Length for both lines.
		if (topLinePoints.Length != bottomLinePoints.Length)
		{
			Debug.LogError("topLinePoints and bottomLinePoints must be the same length.");
		}
		
		// Reading filter.mesh gives the filter its own mesh instance, which this class then edits.
		mMesh = filter.mesh;
		mMeshRenderer = renderer;
		
		renderer.material.renderQueue = renderQueue;
		
		topPoints = topLinePoints;
		bottomPoints = bottomLinePoints;
		this.head = head;
		this.tail = tail;
		
		// Two triangles per gap between nodes, plus one each at head and tail; 3 nodes give 6
		// triangles.
		mNumTris = ((topPoints.Length - 1) * 2) + 2;
		
		// The arrays are sized before filling; the zeroed triangle array stays valid for any
		// vertex count.
		mMesh.vertices = new Vector3[topPoints.Length*2 + 2];
		
		mMesh.triangles = new int[mNumTris * 3];
		
		mMesh.uv = new Vector2[mMesh.vertices.Length];
		
		UpdateMesh();
		
		InitUVs();
		
		InitTriangles();
	}
	
	
	private void InitTriangles()
	{
		int[] tris = mMesh.triangles;
		
		// Head triangle: head, first top, first bottom.
		tris[0] = 0;
		tris[1] = 1;
		tris[2] = 2;
		
		// Each odd i writes triangles i and i+1 across one gap. With 3 nodes, i = 1 gives
		// (1,3,2),(3,4,2) and i = 3 gives (3,5,4),(5,6,4), then the tail triangle is (5,7,6).
		for (int i = 1; i < mNumTris - 1; i += 2)
		{
			tris[i*3+0] = i;
			tris[i*3+1] = i+2;
			tris[i*3+2] = i+1;
			
			tris[i*3+3] = i+2;
			tris[i*3+4] = i+3;
			tris[i*3+5] = i+1;
		}
		
		// The tail triangle closes the strip from the last node's pair to the tail vertex.
		tris[tris.Length - 3] = topPoints.Length*2 - 1;
		tris[tris.Length - 2] = topPoints.Length*2 + 1;
		tris[tris.Length - 1] = topPoints.Length*2;
		
		mMesh.triangles = tris;
	}
	
	
	private void InitUVs()
	{
		Vector2[] vecs = mMesh.uv;
		
		vecs[0] = Vector2.zero;
		
		float currU = 0f;
		// U steps evenly between head (0) and tail (1); with 3 nodes it is 0.25, 0.5 and 0.75. Top
		// vertices take v = 1 and bottom vertices v = 0.
		float deltaU = 1f/(topPoints.Length+1);
		
		for (int i = 1; i < topPoints.Length + 1; ++i)
		{
			currU += deltaU;
			vecs[i*2 - 1] = new Vector2(currU, 1f);
			vecs[i*2] = new Vector2(currU, 0f);
		}
		
		vecs[vecs.Length - 1] = new Vector2(1f, 1f);
		
		mMesh.uv = vecs;
	}
	
	
	public void UpdateMesh()
	{
		int index = 0;
		// Mesh.vertices returns a copy, so the edited array is assigned back at the end.
		Vector3[] vecs = mMesh.vertices;
		
		vecs[index++] = head.position;
		
		for (int i = 0, max = topPoints.Length; i < max; ++i)
		{
			vecs[index++] = topPoints[i].position;
			vecs[index++] = bottomPoints[i].position;
		}
		
		vecs[index] = tail.position;
		
		mMesh.vertices = vecs;
	}
}
