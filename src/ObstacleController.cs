/*
 * Obstacle that ends the run when a Character-layer collider enters it, unless the first spawned
 * character ignores obstacle collisions. Inside a bonus area, the hit only records the position.
 * Otherwise it broadcasts onGameOver, breaks the rope at the hit point and collects the goats. For
 * a pit, the character falls toward the nearest collider; for a pool, the character is hidden and
 * a splash is spawned.
 */
using UnityEngine;

public class ObstacleController : ItemController {
	public enum ObstacleType {
		PIT,
		POOL
	}

	[Header("Obstacle Controller")]
	[SerializeField]
	protected ObstacleType type;
	
	[SerializeField]
	private UISpriteAnimation splashPrefab;

	protected int mCharacterLayer;

	public override void Init() {
		// Cached layer index that each trigger compares against the entering object's layer.
		mCharacterLayer = LayerMask.NameToLayer("Character");
		base.Init();
	}

	public override void OnTriggerEnter2D(Collider2D other) {
		if(other != null && other.name == "ComboBreaker") {
			return;
		}
		if(other.gameObject.layer == mCharacterLayer && !CharacterSpawner.Current.spawnedCharacter1.ignoresObstacleCollisions) {
			// Starts from the first collider, then keeps whichever collider's bounds center is
			// nearest by squared distance, skipping colliders tagged Bridge.
			Collider2D closestCollider = mColliders[0];
			float closestSqrMagnitude = (mColliders[0].bounds.center - other.bounds.center).sqrMagnitude;
			for(int i = 0; i < mColliders.Length; i++) {
				if(mColliders[i].CompareTag("Bridge")) {
					continue;
				}
				float sqrMagnitude = (mColliders[i].bounds.center - other.bounds.center).sqrMagnitude;
				if(sqrMagnitude < closestSqrMagnitude) {
					closestCollider = mColliders[i];
					closestSqrMagnitude = sqrMagnitude;
				}
			}

			if(BonusAreaTransition.InBonusArea) {
				BonusAreaTransition.HitObstacle = other.transform.position;
			}
			else {
				Messenger.Broadcast("onGameOver");
				Rope.Current.Break(other.transform.position, true, false);

				if(type == ObstacleType.PIT) {
					Character character = other.GetComponentInParent<Character>();
					// The fall direction runs from the character toward the center of the nearest
					// collider.
					character.FallDownHole(closestCollider.bounds.center - other.transform.position);
					character.didHitObstacle = true;
					
					AudioClipManager.Instance.PlayEffect(GameManager.Instance.environmentHazardPit, true);
				}
				else if(type == ObstacleType.POOL) {
					Character character = other.GetComponentInParent<Character>();
					character.SetIsVisible(false);
					character.didHitObstacle = true;

					GameObject splashObj = NGUITools.AddChild(gameObject, splashPrefab.gameObject);
					splashObj.transform.position = other.transform.position;

					AudioClipManager.Instance.PlayEffect(GameManager.Instance.environmentHazardJurassic, true);
				}

				FarmerController.instance.CollectGoats(true);
			}
		}
	}
}
