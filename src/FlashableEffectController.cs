/*
 * Base type for effects that can be played and stopped, and whose visuals can be shown or hidden
 * separately from playback.
 */
using UnityEngine;

public abstract class FlashableEffectController : MonoBehaviour
{
	public abstract void PlayEffects();
	public abstract void StopEffects();
	public abstract void SetRenderersEnabled(bool enabled);
}
