/*
 * Passes play, stop and visibility calls to a single particle controller.
 */
using UnityEngine;

public class VacuumEffectController : FlashableEffectController
{
    [SerializeField]
    GenericParticleEffectController particleController;
    [SerializeField]
    ParticleAttractor particleAttractor;


    void Awake()
    {
        // The attractor starts disabled, so particles move without its pull unless it is enabled
        // somewhere else.
        particleAttractor.enabled = false;
    }

    public override void PlayEffects()
    {
        particleController.PlayEffects();
    }

    public override void StopEffects()
    {
        particleController.StopEffects();
    }

    public override void SetRenderersEnabled(bool enabled)
    {
        particleController.SetRenderersEnabled(enabled);
    }
}
