using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

/// <summary>
/// One piece of the scrolling field: a ground sprite, the scroll path along it, and the items,
/// hazards and decorations of the SegmentData it loads, taken from object pools shared by every
/// segment. Positions are local to the segment, whose origin is the bottom centre of its field;
/// spawned objects become children of the segment, so they scroll with it.
/// </summary>
/// <remarks>
/// Segments are children of the SegmentScroller, whose uiPanel they hand to junk and bad items;
/// a transition segment is a child of its segment. Pools are made under the segment's parent.
/// The scroller may use a segment before the segment's Awake has run (Awake follows creation
/// order), so LoadSegment, SetFieldHeight and LoadedData set it up first when needed.
/// </remarks>
public class Segment : MonoBehaviour
{
	// Copies made per prefab when its pool is registered, and how many more each time it runs dry.
	private const int ItemPoolSize = 30;
	private const int ItemPoolIncrement = 10;
	private const int HazardPoolSize = 10;
	private const int DecorationPoolSize = 12;
	private const int EnemyPoolSize = 3;
	private const int SinglePoolSize = 2;
	private const int PoolIncrement = 2;
	private const int PathPointsPerSpan = 8;

	/// <summary>
	/// The ground sprite, at the segment origin and pivoted at its bottom centre, so its height
	/// grows upward from the origin.
	/// </summary>
	public UISprite field;
	/// <summary>
	/// The strip joining this segment's ground to the next; a child of this segment.
	/// </summary>
	public Segment transitionSegment;
	/// <summary>
	/// The tutorial tip shown on this segment; null once removed.
	/// </summary>
	public TipBox tipBox;
	/// <summary>
	/// The field height that a SegmentData size of 1 stands for.
	/// </summary>
	public float baseHeight = 1920f;

	/// <summary>
	/// Picked at random for each bad item of the data.
	/// </summary>
	[Header("Prefabs")]
	public GameObject[] badItemPrefabs = new GameObject[0];
	/// <summary>
	/// The data's obstacle sub-list N spawns obstaclePrefabs[N]; side objects and clutter work the
	/// same way. A sub-list without a prefab is left out.
	/// </summary>
	public GameObject[] obstaclePrefabs = new GameObject[0];
	public GameObject[] sideObjectPrefabs = new GameObject[0];
	/// <summary>
	/// Each carries a ClutterController.
	/// </summary>
	public GameObject[] clutterPrefabs = new GameObject[0];
	/// <summary>
	/// Picked at random for each charger and each thrower of the data.
	/// </summary>
	public GameObject[] chargerEnemyPrefabs = new GameObject[0];
	public GameObject[] throwerEnemyPrefabs = new GameObject[0];
	/// <summary>
	/// Picked at random for each bonus node of the data.
	/// </summary>
	public GameObject[] bonusEntrancePrefabs = new GameObject[0];
	/// <summary>
	/// Items of the bonus area: there the data's item sub-list N spawns bonusItemPrefabs[N]
	/// instead of the tile set's item N.
	/// </summary>
	public GameObject[] bonusItemPrefabs = new GameObject[0];
	/// <summary>
	/// Ground detail laid over the field, with one sprite for each background tile.
	/// </summary>
	public GameObject tileDetailPrefab;

	private Transform mTransform;
	private GameObject mGameObject;
	private Rigidbody2D mBody;
	private SegmentScroller mScroller;
	private SegmentData mLoadedData;
	private SegmentData mBlankData;
	private ItemController[] mNodePowerups;
	private SpawnablePooledClutterCollection mClutterCollection;
	private SpawnablePooledItemCollection<TileDetailController> mTileDetailCollection;
	private bool mInitialized;

	public Transform cachedTransform
	{
		get
		{
			if (mTransform == null)
				mTransform = transform;

			return mTransform;
		}
	}

	public GameObject cachedGameObject
	{
		get
		{
			if (mGameObject == null)
				mGameObject = gameObject;

			return mGameObject;
		}
	}

	/// <summary>
	/// The data on display. Before anything is loaded it is a blank layout as high as the field,
	/// which the segment keeps in step with SetFieldHeight.
	/// </summary>
	public SegmentData LoadedData
	{
		get
		{
			Init();
			return mLoadedData;
		}
	}

	/// <summary>
	/// The ground path, in world units from the segment origin, which the scroller follows.
	/// </summary>
	public VectorLine scrollPath { get; private set; }

	/// <summary>
	/// Junk, including what powerups spawn and what replaces bad items.
	/// </summary>
	public SpawnablePooledItemCollection<ItemController> itemCollection { get; private set; }
	public SpawnablePooledItemCollection<ItemController> badItemCollection { get; private set; }
	public SpawnablePooledItemCollection<ItemController> obstacleCollection { get; private set; }
	public SpawnablePooledItemCollection<ItemController> bonusEntranceCollection { get; private set; }
	public SpawnablePooledItemCollection<ItemController> powerupCollection { get; private set; }
	public SpawnablePooledItemCollection<EnemyController> chargerEnemyCollection { get; private set; }
	public SpawnablePooledItemCollection<EnemyController> throwerEnemyCollection { get; private set; }
	public SpawnablePooledItemCollection<PoolableItem> sideObjectCollection { get; private set; }

	private void Awake()
	{
		Init();
	}

	/// <summary>
	/// Registers every pool the segment spawns from (the first segment to register a prefab makes
	/// its pool, under the segment's parent) and starts out with blank data.
	/// </summary>
	private void Init()
	{
		if (mInitialized)
			return;

		mInitialized = true;
		mScroller = GetComponentInParent<SegmentScroller>();

		// The springs of spawned items are tied to this body, so they hold their spots as the
		// segment scrolls.
		mBody = cachedGameObject.AddComponent<Rigidbody2D>();
		mBody.isKinematic = true;

		GameManager manager = GameManager.Instance;
		GameObject parent = cachedGameObject;
		int layer = LayerMask.NameToLayer("Field");

		List<GameObject> powerupPrefabs = new List<GameObject>(manager.powerupSettings.generalPowerups);
		powerupPrefabs.Add(manager.powerupSettings.knockbackPowerup);

		itemCollection = new SpawnablePooledItemCollection<ItemController>(manager.fieldSettings.tileSet.itemPrefabs, parent, this, layer, ItemPoolSize, ItemPoolIncrement, true, OnItemSpawned);
		badItemCollection = new SpawnablePooledItemCollection<ItemController>(badItemPrefabs, parent, this, layer, HazardPoolSize, PoolIncrement, true, OnItemSpawned);
		obstacleCollection = new SpawnablePooledItemCollection<ItemController>(obstaclePrefabs, parent, this, layer, HazardPoolSize, PoolIncrement, true, OnItemSpawned);
		bonusEntranceCollection = new SpawnablePooledItemCollection<ItemController>(bonusEntrancePrefabs, parent, this, layer, SinglePoolSize, PoolIncrement, true, OnItemSpawned);
		powerupCollection = new SpawnablePooledItemCollection<ItemController>(powerupPrefabs.ToArray(), parent, this, layer, SinglePoolSize, PoolIncrement, true, OnItemSpawned);
		chargerEnemyCollection = new SpawnablePooledItemCollection<EnemyController>(chargerEnemyPrefabs, parent, this, layer, EnemyPoolSize, PoolIncrement, true);
		throwerEnemyCollection = new SpawnablePooledItemCollection<EnemyController>(throwerEnemyPrefabs, parent, this, layer, EnemyPoolSize, PoolIncrement, true);
		sideObjectCollection = new SpawnablePooledItemCollection<PoolableItem>(sideObjectPrefabs, parent, this, layer, DecorationPoolSize, PoolIncrement, true);
		mClutterCollection = new SpawnablePooledClutterCollection(clutterPrefabs, parent, this, layer, DecorationPoolSize, PoolIncrement, true);
		mTileDetailCollection = new SpawnablePooledItemCollection<TileDetailController>(new GameObject[] { tileDetailPrefab }, parent, this, layer, SinglePoolSize, PoolIncrement, true);

		// Bonus items go into itemCollection, from pools of their own.
		for (int i = 0; i < bonusItemPrefabs.Length; i++)
		{
			if (bonusItemPrefabs[i] != null)
				bonusItemPrefabs[i].GetComponent<ItemController>().AddSelfToPool<ItemController>(cachedTransform.parent.gameObject, ItemPoolSize, ItemPoolIncrement, true);
		}

		mBlankData = mLoadedData = new SegmentData(field.height, baseHeight);
		mNodePowerups = new ItemController[0];
		BuildScrollPath();
	}

	/// <summary>
	/// Clears the segment and spawns the contents of data. Half of the loads show the layout
	/// mirrored, through a flipped copy, so the shared data is never changed; with skipFlip set (a
	/// repeat of the data on display, a snapshot or blank data) data is used as it is. Broadcasts
	/// onNewSegmentLoaded once everything is in place.
	/// </summary>
	public void LoadSegment(SegmentData data, bool isBonusArea = false, bool skipFlip = false)
	{
		Init();
		ClearItems();

		if (!skipFlip && Extensions.CoinFlip())
		{
			data = data.DeepClone();
			data.FlipXPositions();
		}

		mLoadedData = data;
		SetFieldHeight(Mathf.RoundToInt(data.size * baseHeight));
		BuildScrollPath();
		mNodePowerups = new ItemController[data.powerupNodes.Count];

		SpawnLists(itemCollection, data.items, isBonusArea ? bonusItemPrefabs : itemCollection.itemPrefabs);
		SpawnLists(obstacleCollection, data.obstacles, obstaclePrefabs);
		SpawnLists(sideObjectCollection, data.sideObjects, sideObjectPrefabs);
		SpawnLists(mClutterCollection, data.groundClutter, clutterPrefabs);
		SpawnRandomly(badItemCollection, data.badItems);
		SpawnRandomly(chargerEnemyCollection, data.chargerEnemies);
		SpawnRandomly(throwerEnemyCollection, data.throwerEnemies);
		SpawnRandomly(bonusEntranceCollection, data.bonusNodes);

		Messenger.Broadcast<Segment>("onNewSegmentLoaded", this);
	}

	/// <summary>
	/// Sets the height of the field. A segment that has loaded nothing (a transition strip) gets
	/// blank data of that height, so its exit and path follow the strip.
	/// </summary>
	public void SetFieldHeight(int height)
	{
		Init();
		field.height = height;

		if (mLoadedData == mBlankData)
		{
			mBlankData = mLoadedData = new SegmentData(height, baseHeight);
			BuildScrollPath();
		}
	}

	public void RemoveTipBox()
	{
		Destroy(tipBox.gameObject);
		tipBox = null;
	}

	/// <summary>
	/// Returns everything spawned from the data to the pools. The tile detail stays, as it belongs
	/// to the ground sprite.
	/// </summary>
	public void ClearItems()
	{
		itemCollection.ClearItems();
		badItemCollection.ClearItems();
		obstacleCollection.ClearItems();
		bonusEntranceCollection.ClearItems();
		powerupCollection.ClearItems();
		chargerEnemyCollection.ClearItems();
		throwerEnemyCollection.ClearItems();
		sideObjectCollection.ClearItems();
		mClutterCollection.ClearItems();
	}

	/// <summary>
	/// Lays the tile detail over the field, showing only its sprite for background tile index.
	/// </summary>
	public void SpawnTileDetail(int index)
	{
		mTileDetailCollection.ClearItems();
		TileDetailController detail = mTileDetailCollection.SpawnItem(tileDetailPrefab, Vector2.zero);

		if (detail == null)
			return;

		for (int i = 0; i < detail.sprites.Length; i++)
			detail.sprites[i].enabled = i == index;
	}

	/// <summary>
	/// Spawns an item at a position local to the segment (and to the field, which sits at its
	/// origin).
	/// </summary>
	public ItemController SpawnItem(GameObject prefab, Vector2 localPosition)
	{
		return itemCollection.SpawnItem(prefab, localPosition);
	}

	/// <summary>
	/// Spawns a powerup on power-up node index of the loaded data.
	/// </summary>
	public void SpawnPowerup(GameObject prefab, int node)
	{
		ItemController powerup = powerupCollection.SpawnItem(prefab, mLoadedData.powerupNodes[node]);

		if (powerup == null)
			return;

		// A pooled copy may come back to this segment on another node.
		for (int i = 0; i < mNodePowerups.Length; i++)
		{
			if (mNodePowerups[i] == powerup)
				mNodePowerups[i] = null;
		}

		mNodePowerups[node] = powerup;
	}

	/// <summary>
	/// A node is free until a powerup spawned on it, and free again once that powerup has gone back
	/// to the pool.
	/// </summary>
	public bool IsPowerupIndexAvailable(int node)
	{
		ItemController powerup = mNodePowerups[node];
		return powerup == null || !powerup.isEnabled || powerup.parentSegment != this;
	}

	/// <summary>
	/// Puts a copy of prefab at the place of item index, which goes back to the pool.
	/// </summary>
	public ItemController ReplaceItem(int index, GameObject prefab)
	{
		List<ItemController> items = itemCollection.spawnedItems;
		ItemController oldItem = items[index];
		ItemController newItem = itemCollection.SpawnItem(prefab, oldItem.transform.localPosition);

		if (newItem != null)
		{
			// SpawnItem appended the copy; it takes the old item's place in the list instead.
			items.RemoveAt(items.Count - 1);
			items[index] = newItem;
			ReturnToPool(oldItem);
		}

		return newItem;
	}

	/// <summary>
	/// Takes bad item index out of the bad items (back to the pool) and spawns a copy of prefab at
	/// its place among the items.
	/// </summary>
	public ItemController ReplaceBadItem(int index, GameObject prefab)
	{
		List<ItemController> badItems = badItemCollection.spawnedItems;
		ItemController badItem = badItems[index];
		Vector3 position = badItem.transform.localPosition;

		badItems.RemoveAt(index);
		ReturnToPool(badItem);

		return itemCollection.SpawnItem(prefab, position);
	}

	/// <summary>
	/// Pools an item unless it already went back or was taken over elsewhere, as ClearItems does.
	/// </summary>
	private void ReturnToPool(ItemController item)
	{
		if (item.isEnabled && item.parentSegment == this)
			PoolableItem.ReturnCopyToPool<ItemController>(item);
	}

	/// <summary>
	/// Spawns sub-list N of lists from prefabs[N], leaving out sub-lists that have no prefab.
	/// </summary>
	private void SpawnLists<T>(SpawnablePooledItemCollection<T> collection, List<List<Vector2>> lists, GameObject[] prefabs) where T : PoolableItem
	{
		for (int i = 0; i < lists.Count && i < prefabs.Length; i++)
		{
			for (int j = 0; j < lists[i].Count; j++)
				collection.SpawnItem(prefabs[i], lists[i][j]);
		}
	}

	/// <summary>
	/// Spawns a random prefab of the collection at each position; nothing when it has none.
	/// </summary>
	private void SpawnRandomly<T>(SpawnablePooledItemCollection<T> collection, List<Vector2> positions) where T : PoolableItem
	{
		if (collection.itemPrefabs.Length == 0)
			return;

		for (int i = 0; i < positions.Count; i++)
			collection.SpawnRandomItem(positions[i]);
	}

	/// <summary>
	/// Hangs the item's spring on its spot of this segment and hands junk and bad items the panel
	/// they fly over once collected or knocked away.
	/// </summary>
	private void OnItemSpawned(ItemController item)
	{
		item.spring.connectedBody = mBody;
		item.spring.connectedAnchor = item.transform.localPosition;

		JunkController junk = item as JunkController;
		if (junk != null)
			junk.uiPanel = mScroller.uiPanel;

		BonusJunkController coin = item as BonusJunkController;
		if (coin != null)
			coin.uiPanel = mScroller.uiPanel;

		BadItemController badItem = item as BadItemController;
		if (badItem != null)
			badItem.uiPanel = mScroller.uiPanel;
	}

	/// <summary>
	/// Runs the scroll path from the entry node through the path nodes to the exit node, as a
	/// spline in world units from the segment origin (the path's own object sits there).
	/// </summary>
	private void BuildScrollPath()
	{
		List<Vector2> nodes = mLoadedData.pathNodes;
		Vector3[] points = new Vector3[nodes.Count + 2];

		points[0] = cachedTransform.TransformVector(mLoadedData.exitNodes.start);
		for (int i = 0; i < nodes.Count; i++)
			points[i + 1] = cachedTransform.TransformVector(nodes[i]);
		points[points.Length - 1] = cachedTransform.TransformVector(mLoadedData.exitNodes.end);

		if (scrollPath == null)
		{
			scrollPath = new VectorLine(name + " path", new List<Vector3>(), null, 1f, LineType.Continuous, Joins.Weld);
			scrollPath.rectTransform.parent = cachedTransform;
			scrollPath.rectTransform.localPosition = Vector3.zero;
		}

		scrollPath.MakeSpline(points, (points.Length - 1) * PathPointsPerSpan);
	}
}
