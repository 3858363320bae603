using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Vectrosity;

/// <summary>
/// Builds a physics rope of Rigidbody2D nodes between head and tail, joined by max-distance
/// DistanceJoint2D links, and draws it as a spline with Vectrosity lines. InitRope must run first,
/// and Update and LateUpdate do nothing until it succeeds. Each frame, Update stretches the node
/// joints to the current head-to-tail distance and LateUpdate draws the line. Break removes one
/// joint and switches drawing to two lines, one for each half. The chain state swaps the texture,
/// and breaking the chain flashes the line for a while. Pause messages freeze the nodes by making
/// them kinematic. Awake registers the latest instance in Current.
/// </summary>
public class Rope : MonoBehaviour
{
	private static Rope _current = null;
	public static Rope Current {get {return _current;}}

	public Transform head;
	public Transform tail;
	public RopeSettings settings;
	public int renderQueue;

	protected VectorLine mLine;
	protected VectorLine mBrokenLine1;
	protected VectorLine mBrokenLine2;
	protected Transform[] mRopeNodes;
	/// <summary>
	/// The first segments-2 entries are node-to-node joints, where joint j sits on node j+1 and
	/// pulls toward node j; the head joint and tail joint are the last two. Update and
	/// GetClosestNodeIndex rely on this order.
	/// </summary>
	protected List<DistanceJoint2D> mJoints;
	protected float mSegmentsInverse;
	/// <summary>
	/// Head, every node, then tail: segments+1 points.
	/// </summary>
	protected Vector3[] mSplinePositions;
	protected Vector3[] mBrokenSplinePositions1;
	protected Vector3[] mBrokenSplinePositions2;
	protected bool mRopeBroken = false;
	protected bool mChainActive = false;
	protected Transform mMidSegment;
	protected Coroutine mFlashingRoutine;
	protected bool mInitialized;
	protected Vector2 mLastPosition;
	protected Transform mBrokenLine1EndPointOverride;
	protected Transform mBrokenLine2EndPointOverride;

	public VectorLine line {get{return mLine;}}
	public Transform centerTransform {get {return mMidSegment;}}
	public bool chainActive{get{return mChainActive;}}
	public Transform[] nodes{get{return mRopeNodes;}}
	public Vector2 currentVelocity{get; private set;}
	public bool netActive{get; set;}

	void Awake()
	{
		_current = this;
	}

	public void InitRope()
	{
		// On failure the component destroys itself and clears Current so other code cannot reach a
		// half-built rope.
		if (tail == null) 
		{
			Debug.LogError("Rope initialized without setting the tail transform");
			Destroy(this);
            _current = null;
			return;
		}
		mSegmentsInverse = 1f / settings.segments;
		mJoints = new List<DistanceJoint2D>();

		if (head.GetComponent<Rigidbody2D>() == null || tail.GetComponent<Rigidbody2D>() == null)
		{
			Debug.LogError("Rope's connected head and tail Transforms must have a Rigidbody2D attached");
			Destroy(this);
			_current = null;
			return;
		}

		CreateRopeSegments();

		mSplinePositions = new Vector3[mRopeNodes.Length + 2];
		
		mLastPosition = mMidSegment.position;

		// Converts settings.width from head-local units into pixels by projecting the world vector
		// and the origin and taking the x difference; for example, 0.5 world units at 100 pixels
		// per unit gives 50.
		Vector3 worldWidth = head.TransformVector(new Vector3(settings.width, 0, 0));
		float lineWidth = (UICamera.mainCamera.WorldToScreenPoint(worldWidth) - UICamera.mainCamera.WorldToScreenPoint(Vector3.zero)).x;
		int ropeLayer = LayerMask.NameToLayer("Rope");
		// A capacity of 31 fits MakeSpline with 30 segments, which yields 31 points.
		mLine = new VectorLine("rope", new List<Vector3>(31), settings.texture, lineWidth, LineType.Continuous, Joins.Weld);
		// Only the intact line gets a collider, a trigger and defaultColor; the broken lines start
		// hidden with a transparent default colour, which Break replaces.
		InitVectorLine(mLine, settings.material, 45f, ropeLayer, 10f, true, renderQueue, true, true, settings.defaultColor);
		VectorLine.SetCamera3D(UICamera.mainCamera);

		mBrokenLine1 = new VectorLine("brokenRopeHead", new List<Vector3>(31), settings.texture, lineWidth, LineType.Continuous, Joins.Weld);
		InitVectorLine(mBrokenLine1, settings.material, 45f, ropeLayer, 10f, false, renderQueue);
		
		mBrokenLine2 = new VectorLine("brokenRopeHead", new List<Vector3>(31), settings.texture, lineWidth, LineType.Continuous, Joins.Weld);
		InitVectorLine(mBrokenLine2, settings.material, 45f, ropeLayer, 10f, false, renderQueue);
        AudioClipManager.Instance.AddEffect(settings.snapSoundEffect);

		mInitialized = true;
	}

	void InitVectorLine(VectorLine line, Material mat, float textureScale = 1f, int layer = -1, float maxWeldDistance = 4f, bool isActive = true, int renderQueue = -1, bool generateCollider = false, bool isTrigger = false, Color color = default(Color))
	{
		// Tags each line's object with this rope so code holding only the line object can get back
		// to it.
		line.rectTransform.gameObject.AddComponent<RopeLineSource>().sourceRope = this;
		line.textureScale = textureScale;
		line.collider = generateCollider;
		line.trigger = isTrigger;
		line.active = isActive;
		line.maxWeldDistance = maxWeldDistance;
		if (layer != -1)
		{
			line.layer = layer;
		}
		line.color = color;
		line.material = mat;
		if (renderQueue != -1)
		{
			// The render queue is set on the shared material, so it affects every line using it.
			mat.renderQueue = renderQueue;
		}
	}

	public void SetPixelWidth(float pixelWidth)
	{
		Vector3 worldWidth = head.TransformVector(new Vector3(pixelWidth, 0, 0));
		mLine.lineWidth = (UICamera.mainCamera.WorldToScreenPoint(worldWidth) - UICamera.mainCamera.WorldToScreenPoint(Vector3.zero)).x;
	}

	void OnEnable()
	{
		Messenger.AddListener("onGamePaused", OnPause);
		Messenger.AddListener("onGameUnpaused", OnUnpause);
		Messenger.AddListener("onGameOver", OnGameOver);
	}

	void OnDisable()
	{
		Messenger.RemoveListener("onGamePaused", OnPause);
		Messenger.RemoveListener("onGameUnpaused", OnUnpause);
		Messenger.RemoveListener("onGameOver", OnGameOver);
	}
	
	void CreateRopeSegments()
	{
		// segments-1 nodes are spaced evenly from head toward tail; for example, head and tail 8
		// apart with slack 2 and 10 segments give 1-unit spacing, with nodes at 1 through 9.
		mRopeNodes = new Transform[settings.segments - 1];

		Vector3 headTailDir = tail.position - head.position;
		float segmentDistance = (headTailDir.magnitude + settings.slack) * mSegmentsInverse;
		// The configured rope mass is divided by segments-2 to get each node's mass.
		float segmentMass = settings.rigidbody.mass / (settings.segments - 2);

		headTailDir.Normalize();
		for (int i = 1; i < settings.segments; ++i)	//Create nodes of rope
		{
			Vector3 pos = head.position + (headTailDir * (segmentDistance * i));
			GameObject node = new GameObject("ropeNode" + i);
			Rigidbody2D nodeBody = node.AddComponent<Rigidbody2D>();
			node.transform.position = pos;
			node.transform.parent = transform;
			settings.rigidbody.ApplySettings(nodeBody);
			nodeBody.mass = segmentMass;
			if (i > 1)	//Skip first node so it connects to head.
			{
				// Links node i to the node created just before it; the first node is linked to the
				// head after the loop.
				ConnectWithDistanceJoint(node, mRopeNodes[i - 2].gameObject, segmentDistance);
			}
			mRopeNodes[i - 1] = node.transform;
		}
		ConnectWithDistanceJoint(head.gameObject, mRopeNodes[0].gameObject, segmentDistance);
		ConnectWithDistanceJoint(tail.gameObject, mRopeNodes[mRopeNodes.Length - 1].gameObject, segmentDistance);
		// Picks the middle node; with 10 segments that is index 4 of nodes 0 to 8.
		mMidSegment = mRopeNodes[Mathf.RoundToInt((settings.segments - 2) * 0.5f)];
	}
	
	void ConnectWithDistanceJoint(GameObject g1, GameObject g2, float distance, bool maxDistanceOnly = true)
	{
		DistanceJoint2D joint = g1.AddComponent<DistanceJoint2D>();
		joint.distance = distance;
		// Max-distance-only joints let the rope go slack and stop it only from stretching.
		joint.maxDistanceOnly = maxDistanceOnly;
		joint.connectedBody = g2.GetComponent<Rigidbody2D>();
		mJoints.Add(joint);
	}
	
	public void Break(Vector3 collisionPos, bool hideSmallerSection = false, bool forceBreakCenter = false)
	{
		// Only the first call breaks the rope; later calls are ignored.
		if (!mRopeBroken)
		{
            // Make sure to unfreeze chain.
            OnUnpause();

			// Removing joint j cuts between node j and node j+1; forcing the centre with 10 joints
			// gives j = 4.
			int segmentToRemove = forceBreakCenter ? Mathf.FloorToInt((mJoints.Count - 2) * 0.5f) : GetClosestNodeIndex (collisionPos);
			
			mJoints[segmentToRemove].enabled = false;
			mJoints.RemoveAt(segmentToRemove);
			
			// The first half holds the head and nodes 0 to j (j+2 points); the second holds every
			// remaining point.
			mBrokenSplinePositions1 = new Vector3[segmentToRemove + 2];
			mBrokenSplinePositions2 = new Vector3[mSplinePositions.Length - mBrokenSplinePositions1.Length];

			mBrokenLine1.color = settings.defaultColor;
			mBrokenLine2.color = settings.defaultColor;

			if (hideSmallerSection)
			{
				// Only the longer half is shown; when both are the same length, the second half
				// is.
				if (mBrokenSplinePositions1.Length > mBrokenSplinePositions2.Length)
				{
					mBrokenLine1.active = true;
				}
				else
				{
					mBrokenLine2.active = true;
				}
			}
			else
			{
				mBrokenLine1.active = true;
				mBrokenLine2.active = true;
			}
			mLine.active = false;
			mRopeBroken = true;

            AudioClipManager.Instance.PlayEffect(settings.snapSoundEffect, true);
            AudioClipManager.Instance.StopAllMusic();
            AudioClipManager.Instance.PlayMusic("Nasty Goat gameplay stingerv1");
		}
	}
	
	public int GetClosestNodeIndex(Vector3 pos)
	{
		int closest = 0;
		float distance = (mJoints[0].transform.position - pos).sqrMagnitude;
		// Only node-to-node joints are compared, each by the position of the node it sits on.
		for (int i = 1; i < mJoints.Count - 2; ++i)
		{
			float newDistance = (mJoints[i].transform.position - pos).sqrMagnitude;
			if (newDistance < distance)
			{
				distance = newDistance;
				closest = i;
			}
		}
		return closest;
	}
	
	void Update()
	{
		if (!mInitialized || mRopeBroken) { return; }

		// Only node joints are re-lengthened, so the rope lengthens as head and tail move apart;
		// the head and tail joints keep their length from creation.
		float segmentDistance = ((tail.position - head.position).magnitude + settings.slack) * mSegmentsInverse;
		for (int i = 0; i < mJoints.Count - 2; ++i)
		{
			mJoints[i].distance = segmentDistance;
		}

		// This is displacement per frame, not per second.
		currentVelocity = (Vector2)mMidSegment.position - mLastPosition;	//Set this here since it is when the ropenodes are updated.
		mLastPosition = mMidSegment.position;
	}
	
	void LateUpdate()
	{
		if (!mInitialized) { return; }

		if (!mRopeBroken)
		{
			mSplinePositions[0] = head.position;
			for (int i = 0; i < mRopeNodes.Length; ++i)
			{
				mSplinePositions[i + 1] = mRopeNodes[i].position;
			}
			mSplinePositions[mSplinePositions.Length - 1] = tail.position;
			
			mLine.MakeSpline(mSplinePositions, 30);
            mLine.Draw3D();	//Call this manually instead of using line.Draw() so UpdateVectorLines doesn't need to be called.
		}
		else
		{
			mBrokenSplinePositions1[0] = head.position;
			for (int i = 1; i < mBrokenSplinePositions1.Length; ++i)
			{
				mBrokenSplinePositions1[i] = mRopeNodes[i - 1].position;
			}
			// The second half begins with node j+1; subtracting j+1 from the index starts it at 0.
			for (int i = mBrokenSplinePositions1.Length - 1; i < mRopeNodes.Length; ++i)
			{
				mBrokenSplinePositions2[i - mBrokenSplinePositions1.Length + 1] = mRopeNodes[i].position;
			}
			mBrokenSplinePositions2[mBrokenSplinePositions2.Length - 1] = tail.position;

			// An override replaces the loose end of a half: the last point of the first half or
			// the first point of the second.
			if (mBrokenLine1EndPointOverride != null)
			{
				mBrokenSplinePositions1[mBrokenSplinePositions1.Length - 1] = mBrokenLine1EndPointOverride.position;
			}
			if (mBrokenLine2EndPointOverride != null)
			{
				mBrokenSplinePositions2[0] = mBrokenLine2EndPointOverride.position;
			}

			mBrokenLine1.MakeSpline(mBrokenSplinePositions1, 30);
			mBrokenLine1.Draw3D();//Call this manually instead of using line.Draw() so UpdateVectorLines doesn't need to be called.
			mBrokenLine2.MakeSpline(mBrokenSplinePositions2, 30);
			mBrokenLine2.Draw3D();//Call this manually instead of using line.Draw() so UpdateVectorLines doesn't need to be called.
		}
	}

	public Pair<Transform, Transform> GetBrokenRopeEnds()
	{
		if (!mRopeBroken)
		{
			return new Pair<Transform, Transform>(null, null);
		}
		// Returns the two nodes on either side of the cut, node j and node j+1.
		return new Pair<Transform, Transform>(mRopeNodes[mBrokenSplinePositions1.Length - 2], mRopeNodes[mBrokenSplinePositions1.Length - 1]);
	}

	public void SetBrokenEndOverrides(Transform override1, Transform override2)
	{
		mBrokenLine1EndPointOverride = override1;
		mBrokenLine2EndPointOverride = override2;
	}

	void OnPause()
	{
		for (int i = 0; i < mRopeNodes.Length; ++i)
		{
			mRopeNodes[i].GetComponent<Rigidbody2D>().isKinematic = true;
		}
	}

	void OnUnpause()
	{
		for (int i = 0; i < mRopeNodes.Length; ++i)
		{
			mRopeNodes[i].GetComponent<Rigidbody2D>().isKinematic = false;
		}
	}

	void OnGameOver()
	{
		OnPause();

		mLine.collider = false;	//Disable collisions
	}

	void OnDestroy()
	{
		// The null check covers an InitRope that failed before nodes existed; node objects are
		// destroyed explicitly along with the lines.
		if (mRopeNodes != null)
		{
			for (int i = 0; i < mRopeNodes.Length; ++i)
			{
				if (mRopeNodes[i] != null)
				{
					Destroy(mRopeNodes[i].gameObject);
				}
				mRopeNodes[i] = null;
			}
		}
		VectorLine.Destroy(ref mLine);
		VectorLine.Destroy(ref mBrokenLine1);
		VectorLine.Destroy(ref mBrokenLine2);
	}

	public void ActivateChain()
	{
		// Cancelling the flashing routine keeps an older one from later clearing the new chain.
		if (mFlashingRoutine != null)
		{
			StopCoroutine(mFlashingRoutine);
			mFlashingRoutine = null;
		}
		mLine.texture = settings.chainTexture;
		mLine.color = Color.white;
		mChainActive = true;
	}

	public void BreakChain()
	{
		// The chain stays active while flashing, so a second break during that time is ignored.
		if(mChainActive && mFlashingRoutine == null)
		{
			mLine.texture = settings.texture;
			mLine.color = netActive ? settings.netColor : settings.defaultColor;
			if (netActive)
			{
				SetPixelWidth(settings.width * 0.3f);
			}
			mFlashingRoutine = StartCoroutine(FlashInvincible(2f));
			
			Messenger.Broadcast("onChainBroken");
            AudioClipManager.Instance.PlayEffect(GameManager.Instance.chainBreakSound, true);
		}
	}
	
	IEnumerator FlashInvincible(float duration)
	{
		float timer = 0;
		// Each pass blinks the line off and on for 0.2 seconds of scaled time, about ten passes
		// for 2 seconds; onChainBrokenInvincibilityOver is sent once the flashing ends.
		while (timer < duration)
		{
			yield return new WaitForSeconds(0.1f);
			Color c = mLine.color;
			c.a = 0f;
			mLine.color = c;
			yield return new WaitForSeconds(0.1f);
			c = mLine.color;
			c.a = 1f;
			mLine.color = c;
			timer += 0.2f;
		}
		mChainActive = false;
		mFlashingRoutine = null;
		Messenger.Broadcast("onChainBrokenInvincibilityOver");
	}
}
