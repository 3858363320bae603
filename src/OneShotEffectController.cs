/*
 * Base type for effects that are set up once with Init and then fired with Play.
 */
using UnityEngine;

public abstract class OneShotEffectController : MonoBehaviour
{
	public abstract void Init();
	public abstract void Play();
}
