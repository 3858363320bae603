/*
 * Runs the convert powerup. While it is active, it checks the current and next segments on
 * alternating frames. Each bad item that has dropped below a fixed world height is replaced with a
 * random item prefab from the tile set. Each replacement plays a pooled lightning effect at the
 * item, a vignette flash, both edge bolts and the lightning sound. Init builds the lightning pool
 * and the two side bolts only when convert is among the available pickups.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Extra;

public class ConvertController : TimedEffectPowerupController<GenericParticleEffectController>
{
    [SerializeField] [Header("Convert Controller")]
    private SegmentScroller scroller;

    [SerializeField] private PlayTweenEffectController lightningEffect;
    
    [SerializeField] private GameObject sideBoltPrefab;
    
    [SerializeField] private VignettePulse vignettePulse;
    [SerializeField] private float         screenFlashDuration;
    [SerializeField] private Color         screenFlashColor;

    /// <summary>
    /// Handle to UpdateConvertItems, so only that routine stops on deactivate. The pool-return
    /// routines keep running, so effects still go back to the pool after the powerup ends.
    /// </summary>
    private Coroutine  mConvertRoutine;
    private TweenAlpha mLeftSideBolt;
    private TweenAlpha mRightSideBolt;

    protected override void Init()
    {
        // Set before base.Init, which reads it to decide whether to spawn the character effects.
        mPickupType = Enums.PickupType.CONVERT;
        base.Init();

        if ((GameData.availablePickups & Enums.PickupType.CONVERT) == Enums.PickupType.CONVERT)
        {
            lightningEffect.AddSelfToPool<PlayTweenEffectController>(
                scroller.gameObject                 , 
                20                                  ,
                10                                  ,
                true);

            // Both bolts are children of the vignette's parent. The left one pivots on its left
            // edge, and the right one is mirrored and pivots on its right edge.
            mLeftSideBolt = NGUITools.AddChild(vignettePulse.transform.parent.gameObject, sideBoltPrefab).GetComponent<TweenAlpha>();
            mLeftSideBolt.GetComponent<UISprite>().pivot = UIWidget.Pivot.Left;

            mRightSideBolt = NGUITools.AddChild(vignettePulse.transform.parent.gameObject, sideBoltPrefab).GetComponent<TweenAlpha>();
            UISprite rightSprite = mRightSideBolt.GetComponent<UISprite>();

            rightSprite.pivot = UIWidget.Pivot.Right;
            rightSprite.flip  = UIBasicSprite.Flip.Horizontally;

            // Half the world width of a 9:16 screen, so the bolts sit at -edge and +edge on x.
            float edge = AspectRatio.GetWorldScreenWidth(AspectRatio.Ratio.r9x16) * 0.5f;

            mLeftSideBolt.transform.position  = new Vector3(-edge, 0f, 0f);
            mRightSideBolt.transform.position = new Vector3(edge , 0f, 0f);

            // Sampling at 0 puts each bolt tween in its start state before any conversion plays
            // it.
            mLeftSideBolt.Sample (0f, false);
            mRightSideBolt.Sample(0f, false);
        }
    }

    protected override void OnActivate()
    {
        base.OnActivate();
        mConvertRoutine = StartCoroutine(UpdateConvertItems());
    }

    protected override void OnDeactivate()
    {
        if (mConvertRoutine != null)
            StopCoroutine(mConvertRoutine);

        mConvertRoutine = null;
        
        base.OnDeactivate();
    }

    private IEnumerator UpdateConvertItems()
    {
        while (true)
        {
            // Handles one segment per frame: current, then next, then repeats.
            ConvertBadItemsForSegment(scroller.CurrentSegment);
            yield return 0;

            ConvertBadItemsForSegment(scroller.NextSegment);
            yield return 0;
        }
    }

    private void ConvertBadItemsForSegment(Segment segment)
    {
        List<ItemController> items = segment.badItemCollection.spawnedItems;

        for (int j = 0; j < items.Count; ++j)
        {
            // World y threshold. Items above it are left alone until they scroll below it.
            if (items[j].transform.position.y < 0.85f)
            {
                PlayTweenEffectController effect =
                    lightningEffect.GetCopyFromPool<PlayTweenEffectController>();

                // Placed beside the item in the same parent, one depth above it, so it draws on
                // top.
                effect.transform.parent = items[j].transform.parent;
                NGUITools.MarkParentAsChanged(effect.gameObject);

                effect.sprite.depth = items[j].sprite.depth + 1;
                
                effect.transform.localPosition = items[j].transform.localPosition;

                // Effects right of x = 0 get an angle between -45 and -135 degrees, and the rest
                // get an angle between 45 and 135.
                if (effect.transform.position.x > 0f)
                    effect.transform.rotation =
                        Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(-45f, -135f));
                else
                    effect.transform.rotation =
                        Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(45f, 135f));

                effect.PlayEffect();

                vignettePulse.PlayPulse(screenFlashDuration, screenFlashColor, false, false);

                // Zeroing tweenFactor restarts each bolt from its start even mid-tween. Several
                // conversions in one frame restart it once per item.
                mLeftSideBolt.tweenFactor = 0f;
                mLeftSideBolt.PlayForward();

                mRightSideBolt.tweenFactor = 0f;
                mRightSideBolt.PlayForward();

                segment.ReplaceBadItem(j, GameManager.Instance.fieldSettings.tileSet.itemPrefabs.GetRandomElement());
                AudioClipManager.Instance.PlayEffect(GameManager.Instance.lightningSound, true);

                StartCoroutine(ReturnEffectOnceComplete(effect));
            }
        }
    }

    private IEnumerator ReturnEffectOnceComplete(PlayTweenEffectController effect)
    {
        // Waits effect.duration in scaled time before handing the effect back to the pool.
        yield return new WaitForSeconds(effect.duration);

        PoolableItem.ReturnCopyToPool(effect);
    }
}
