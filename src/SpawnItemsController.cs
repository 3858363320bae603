/*
 * Runs the spawn-items power-up. While it is active, two loops work alongside each other. One
 * swaps bad items below set heights for random item prefabs, checking the current and the next
 * segment on alternate frames. The other keeps spawning items at spots clear of obstacles. For the
 * first 0.8 s, spawns cluster near the pickup's collision point instead of along the top.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SpawnItemsController : TimedPowerupController
{
    [SerializeField, Header("Spawn Items Controller")] SegmentScroller scroller;

    Coroutine mBadItemCheckRoutine;
    Coroutine mSpawnItemsRoutine;

    /// <summary>
    /// True for 0.8 s after activation; SpawnItems uses it to choose where to place items.
    /// </summary>
    bool mJustStarted = true;

    protected override void Init()
    {
        mPickupType = Enums.PickupType.SPAWN_ITEMS;
        
        base.Init();
    }
    
    protected override void OnActivate ()
    {
        base.OnActivate();

        mBadItemCheckRoutine = StartCoroutine(CheckBadItems());
        mSpawnItemsRoutine = StartCoroutine(SpawnItems());

        mJustStarted = true;
        StartCoroutine(Extensions.DelayedAction(0.8f, () => { mJustStarted = false; } ));
    }
    
    protected override void OnDeactivate ()
    {
        StopCoroutine(mBadItemCheckRoutine);
        StopCoroutine(mSpawnItemsRoutine);
        base.OnDeactivate ();
    }

    IEnumerator CheckBadItems()
    {
        GameObject[] items = GameManager.Instance.fieldSettings.tileSet.itemPrefabs;
        while(true)
        {
            List<ItemController> currentItems = scroller.CurrentSegment.badItemCollection.spawnedItems;
            for(int i = 0; i < currentItems.Count; i++)
            {
                if(currentItems[i].transform.position.y < 1.1f)
                {
                    scroller.CurrentSegment.ReplaceBadItem(i, items.GetRandomElement());
                    // Steps back so that index i is checked again after the replacement.
                    i--;
                }
            }

            yield return 0;

            currentItems = scroller.NextSegment.badItemCollection.spawnedItems;
            for(int i = 0; i < currentItems.Count; i++)
            {
                // The next segment uses a higher cut-off (1.3) than the current one (1.1).
                if(currentItems[i].transform.position.y < 1.3f)
                {
                    scroller.NextSegment.ReplaceBadItem(i, items.GetRandomElement());
                    i--;
                }
            }

            yield return 0;
        }
    }

    IEnumerator SpawnItems()
    {
        GameObject[] items = GameManager.Instance.fieldSettings.tileSet.itemPrefabs;
        Collider2D[] hits = new Collider2D[5];
        int layerMask = 1 << LayerMask.NameToLayer("Field");
        float screenWidth = AspectRatio.GetWorldScreenWidth(AspectRatio.Ratio.r9x16) * 0.45f;

        while(true)
        {
            // Spawns into the next segment once its origin drops below y = 1, and otherwise into
            // the current one.
            Segment segment = scroller.NextSegment.cachedTransform.position.y < 1f ? scroller.NextSegment : scroller.CurrentSegment;

            int sanity = 0;
            bool safe = true;
            Vector2 pos;
            // Tries up to 11 positions, one per frame. If none is clear, nothing spawns this
            // round.
            do
            {
                yield return 0;

                safe = true;

                if(mJustStarted)
                {
                    // Early spawns land within 0.3 of the last collision on x. On y they fall in
                    // the top 70% of the gap between the higher character and 1. For example, with
                    // minY 0.2, y ranges from 0.44 to 1.
                    float minY = Mathf.Max(mCharacter1.cachedTransform.position.y, mCharacter2.cachedTransform.position.y);
                    float minX = Mathf.Max(-screenWidth, SpawnItemsPickupController.LastCollisionPosition.x - 0.3f);
                    float maxX = Mathf.Min(screenWidth, SpawnItemsPickupController.LastCollisionPosition.x + 0.3f);
                    pos = new Vector2(
                        Random.Range(minX, maxX),
                        Random.Range(minY + (1f-minY) * 0.3f, 1f));
                }
                else
                {
                    pos = new Vector2(Random.Range(-screenWidth, screenWidth), 1.1f);
                }
                

                // Any collider tagged Obstacle on the Field layer within 0.15 rules the spot out.
                int numHits = Physics2D.OverlapCircleNonAlloc(pos, 0.15f, hits, layerMask);
                for(int i = 0; i < numHits; i++)
                {
                    if(hits[i].CompareTag("Obstacle"))
                    {
                        safe = false;
                        break;
                    }
                }

                if(safe)
                    break;

            } while(sanity++ < 10);
            
            if(safe)
                segment.SpawnItem(items.GetRandomElement(), segment.cachedTransform.InverseTransformPoint(pos));
            
            yield return new WaitForSeconds(Random.Range(0.1f, 0.2f));
        }
    }
}
