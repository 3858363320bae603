/*
 * Drives a hoverboard sprite together with hover and background particle systems. Playing shows
 * all three and starts both systems, and stopping hides them and stops the systems. boardSprite
 * exposes the hoverboard sprite to other code.
 */
using UnityEngine;

public class HoverEffectController : FlashableEffectController
{
    [SerializeField]
    UISprite hoverboardSprite;
    [SerializeField]
    ParticleSystem backgroundParticles;
    [SerializeField]
    ParticleSystem hoverParticles;

    Renderer mHoverParticleRenderer;
    Renderer mBgParticleRenderer;

    public UISprite boardSprite { get { return hoverboardSprite; } }

    void Awake()
    {
        mHoverParticleRenderer = hoverParticles.GetComponent<Renderer>();
        mBgParticleRenderer = backgroundParticles.GetComponent<Renderer>();
    }

    public override void PlayEffects()
    {
        SetRenderersEnabled(true);
        hoverParticles.Play();
        backgroundParticles.Play();
    }

    public override void StopEffects()
    {
        SetRenderersEnabled(false);
        hoverParticles.Stop();
        backgroundParticles.Stop();
    }

    /// <summary>
    /// Visibility uses the sprite's alpha and the renderers' enabled flags, so it does not change
    /// whether the particles are playing.
    /// </summary>
    public override void SetRenderersEnabled(bool enabled)
    {
        hoverboardSprite.alpha = enabled ? 1f : 0f;
        mHoverParticleRenderer.enabled = enabled;
        mBgParticleRenderer.enabled = enabled;
    }
}
