/*
 * The first time a collider on the Character layer enters the trigger, it plays the impact and
 * smoke particles, a sound and a farmer taunt. It hides the fence sprite and collider 0.3 seconds
 * later and destroys the whole object 3 seconds after that. mTriggered makes sure this happens
 * only once.
 */
using UnityEngine;
using System.Collections;

public class FenceBreakController : MonoBehaviour
{
	[SerializeField]
	ParticleSystem smokeParticleSystem;

	[SerializeField]
	ParticleSystem[] impactParticleSystems;

	[SerializeField]
	UISprite fenceSprite;

	[SerializeField]
	Collider2D fenceCollider;

	bool mTriggered;

	void OnTriggerEnter2D(Collider2D other)
	{
		if (!mTriggered && other.gameObject.layer == LayerMask.NameToLayer("Character"))
		{
			for (int i = 0; i < impactParticleSystems.Length; i++)
				impactParticleSystems[i].Play();

			smokeParticleSystem.Play();
			StartCoroutine(HideFence());
			mTriggered = true;
			AudioClipManager.Instance.PlayEffect("nggs_fencebreaksv1", usePriorityPlayback : true);
			FarmerController.Taunt(fence : true);
		}
	}

	IEnumerator HideFence()
	{
		yield return new WaitForSeconds(0.3f);
		fenceSprite.alpha = 0f;
		fenceCollider.enabled = false;

		yield return new WaitForSeconds(3f);
		NGUITools.Destroy(gameObject);
	}
}
