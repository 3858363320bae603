using System.Collections;
using UnityEngine;

/// <summary>
/// Clutter pool that also keeps spawned clutter apart from obstacles and other clutter.
/// </summary>
public class SpawnablePooledClutterCollection : SpawnablePooledItemCollection<ClutterController>
{
	public SpawnablePooledClutterCollection(GameObject[] itemsToPool, GameObject spawnParent, Segment parent, int layer, int capacity, int increment, bool expandable, System.Action<ClutterController> onItemSpawned = null) : base(itemsToPool, spawnParent, parent, layer, capacity, increment, expandable, onItemSpawned)
	{
	}

    /// <summary>
    /// Spawns a random combination of the clutter items over random positions within the segment.
    /// </summary>
    /// <param name="numItems">The number of items to spawn</param>
    /// <param name="repositionAttempts">Amount of times to try and reposition an item if it interferes with a physical clutter component</param>
    /// <returns>Coroutine wait until function for sub-coroutine usage</returns>
	public IEnumerator SpawnClutterItems(int numItems, int repositionAttempts = 50)
	{
		// Waits for a physics step and one more frame so colliders of newly placed items are in
		// place before overlap checks.
		yield return new WaitForFixedUpdate();
        yield return 0;

        // Positions the clutter with random positions and ensures they are not stacking on top of one another
        // Spawns Physical Distractions as far away from each other as possible
        int layerMask = 1 << LayerMask.NameToLayer("Field");
        Collider2D[] hits = new Collider2D[20];

        for (int i = 0; i < numItems; i++)
        {
            Vector2 position = Vector2.zero;
            GameObject clutter = itemPrefabs.GetRandomElement();
            CircleCollider2D collider = clutter.GetComponent<CircleCollider2D>();
            float toWorldMultiplier = UIRoot.list[0].transform.localScale.x;
            float radius = collider.radius * toWorldMultiplier;
            Vector2 colliderOffset = collider.offset;
            colliderOffset.x *= toWorldMultiplier;
            colliderOffset.y *= toWorldMultiplier;

            int attemptCounter = 0;

            while (attemptCounter < repositionAttempts)
            {
                // Get a random world position
                position = mParentSegment.field.cachedTransform.InverseTransformPoint(mParentSegment.scrollPath.rectTransform.position + mParentSegment.scrollPath.GetPoint3D01(Random.Range(0f, 1f)));
                position.x += Random.Range(-540, 540) * AspectRatio.GetFloatValue(AspectRatio.Ratio.r16x9) * AspectRatio.floatValue;
                int numHits = Physics2D.OverlapCircleNonAlloc((Vector2)mParentSegment.field.cachedTransform.TransformPoint(position) + colliderOffset, radius, hits, layerMask);

                bool hitObstacle = false;

                // Check for collisions with physical hazards
                for (int j = 0; j < numHits; ++j)
                {
                    GameObject go = hits[j].gameObject;

                    if (go.tag.Equals("Obstacle") || go.tag.Equals("Clutter"))
                    {
                        hitObstacle = true;
                        break;
                    }
                }

                if (!hitObstacle)
                    break;

                ++attemptCounter;

                // Yields after each rejected spot, so placing many items can take many frames.
                yield return 0;
            }

            // Spawn a random item from the list if the item doesnt have any physical
            // distractions or was sucessfully moved
            if (attemptCounter < repositionAttempts)
                SpawnItem(clutter, position);
        }
	}
}
