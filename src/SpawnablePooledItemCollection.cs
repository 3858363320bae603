using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A memory pool of clutter items that can be spawned within a segment.
/// This class is a wrapper around the ObjectPool class.
/// </summary>
public class SpawnablePooledItemCollection<T> where T : PoolableItem
{
    protected Segment mParentSegment;
    private GameObject mParentGameObject;
    private int mLayer;
    private System.Action<T> mOnItemSpawnedDelegate;

    public SpawnablePooledItemCollection(GameObject[] itemsToPool, GameObject spawnParent, Segment parentSegment, int layer, int capacity, int increment, bool expandable, System.Action<T> onItemSpawned = null)
    {
        spawnedItems = new List<T>();
        itemPrefabs = itemsToPool;
        mParentSegment = parentSegment;
        mParentGameObject = spawnParent;
        mLayer = layer;
        mOnItemSpawnedDelegate = onItemSpawned;

        for (int i = 0; i < itemPrefabs.Length; ++i)
        {
            if (itemPrefabs[i] != null)
                itemPrefabs[i].GetComponent<T>().AddSelfToPool<T>(parentSegment.cachedTransform.parent.gameObject, capacity, increment, expandable);
        }
    }

    /// <summary>
    /// List of prefab objects in this collection.
    /// </summary>
    /// <value>The item prefabs.</value>
    public GameObject[] itemPrefabs { get; private set; }

    /// <summary>
    /// List of spawned items that are currently living on the segment.
    /// </summary>
    /// <value>The spawned items.</value>
    public List<T> spawnedItems { get; private set; }

    /// <summary>
    /// Spawns an item randomly in the collection.
    /// </summary>
    /// <param name="position">Position.</param>
    public virtual T SpawnRandomItem(Vector2 position)
    {
        return SpawnItem(itemPrefabs.GetRandomElement(), position);
    }

    /// <summary>
    /// Spawns the item located within the collection.
    /// </summary>
    /// <param name="itemPrefab">The prefab of the item to spawn.</param>
    /// <param name="position">Local position of the spawned item.</param>
    public virtual T SpawnItem(GameObject itemPrefab, Vector2 position)
    {
        if (itemPrefab == null)
            return null;

        // Returns null, without changing the list, when the pool has nothing under that prefab
        // name.
        T spawnedItem = ObjectPool.Instance.GetObject<T>(itemPrefab.name);

        if (spawnedItem == null)
            return null;

        NGUITools.SetLayer(spawnedItem.gameObject, mLayer);
        spawnedItem.transform.parent = mParentGameObject.transform;
        spawnedItem.parentSegment = mParentSegment;
        // Lets NGUI widgets find their new panel after the reparent, before they are placed.
        NGUITools.MarkParentAsChanged(spawnedItem.gameObject);
        spawnedItem.transform.localPosition = position;

        spawnedItems.Add(spawnedItem);

        if (mOnItemSpawnedDelegate != null)
        {
            mOnItemSpawnedDelegate(spawnedItem);
        }

        return spawnedItem;
    }

    /// <summary>
    /// Clears out all elements of the spawned list.
    /// </summary>
    public void ClearItems()
    {
        // Items that were taken over by another segment or already disabled are only dropped from
        // the list here, not returned to the pool.
        for (int i = 0; i < spawnedItems.Count; ++i)
        {
            // make sure the clutter is actually spawned from this segment
            if (spawnedItems[i].parentSegment == mParentSegment && spawnedItems[i].isEnabled)
                ObjectPool.Instance.ReturnObject(spawnedItems[i].name, spawnedItems[i]);
        }

        spawnedItems.Clear();
    }

    /// <summary>
    /// Clears out all spawned items of the original segment that are within the bounds of the ui panel.
    /// </summary>
    public void ClearOnScreenItems()
    {
        // Return all of the spawned items within range onto the pool
        for (int i = 0; i < spawnedItems.Count; ++i)
        {
            if (spawnedItems[i].parentSegment == mParentSegment && spawnedItems[i].isEnabled)
            {
                UIWidget widget = spawnedItems[i].GetComponent<UIWidget>();

                if (widget == null)
                    continue;

                Vector3[] worldCorners = widget.worldCorners;

                // If it is within the screen bounds return it to the pool
                if (worldCorners[0].y <= 1f && worldCorners[1].y >= -1f)
                {
                    ObjectPool.Instance.ReturnObject(spawnedItems[i].name, spawnedItems[i]);
                    // Steps back on the assumption that returning to the pool removes the entry
                    // from this list.
                    --i;
                }
            }
        }
    }

    /// <summary>
    /// Removes items from the pool below the top of the screen.
    /// </summary>
    public void ClearItemsBelowTopOfScreen()
    {
        // Return all of the spawned items goin out of range onto the pool
        for (int i = 0; i < spawnedItems.Count; ++i)
        {
            if (spawnedItems[i].parentSegment == mParentSegment && spawnedItems[i].isEnabled)
            {
                UIWidget widget = spawnedItems[i].GetComponent<UIWidget>();

                if (widget == null)
                    continue;

                Vector3[] worldCorners = widget.worldCorners;

                if (worldCorners[0].y <= 1f)
                {
                    ObjectPool.Instance.ReturnObject(spawnedItems[i].name, spawnedItems[i]);
                    --i;
                }
            }
        }
    }

    public void DespawnItemAtIndex(int index)
    {
        if (index >= 0 && index < spawnedItems.Count)
        {
            ObjectPool.Instance.ReturnObject(spawnedItems[index].name, spawnedItems[index]);
            spawnedItems.RemoveAt(index);
        }
    }
}
