/*
 * River obstacle that fires the base obstacle hit at most once per pool cycle. The hit happens
 * when a character touches the obstacle while it is on neither the boat nor the bridge. Entering
 * the pool clears that flag, disables the boat and restores the boat and bridge positions. Leaving
 * the pool enables the boat.
 */
using UnityEngine;

public class RiverBoatObstacleController : ObstacleController {
	[Header("River Boat Obstacle Controller")]
	[SerializeField]
	private RiverBoat boat;

	[SerializeField]
	private CharacterCollidedFlag boatFlag;

	[SerializeField]
	private CharacterCollidedFlag bridgeFlag;
	
	private bool mCollided = false;
	
	private Vector3 mOriginalBoatPos;
	private Vector3 mOriginalBridgePos;

	public override void Init() {
		base.Init();
		
		// Captured once so that each pool entry can undo the boat's movement and the bridge's
		// position.
		mOriginalBoatPos = boat.transform.localPosition;
		mOriginalBridgePos = bridgeFlag.transform.localPosition;
	}

	public override void OnTriggerEnter2D(Collider2D other) {
		if(!mCollided) {
			CheckCollision(other);
		}
	}

	/// <summary>
	/// Checking on stay as well catches a character that remains in the river after leaving the
	/// boat or the bridge.
	/// </summary>
	void OnTriggerStay2D(Collider2D other) {
		if(!mCollided) {
			CheckCollision(other);
		}
	}
	
	void CheckCollision(Collider2D other) {
		Character character = other.GetComponentInParent<Character>();
		if(character != null && !boatFlag.IsCharacterColliding(character) && !bridgeFlag.IsCharacterColliding(character)) {
			// Set before the base call so later stay events cannot trigger a second hit.
			mCollided = true;
			base.OnTriggerEnter2D(other);
		}
	}

	public override void OnEnterPool() {
		mCollided = false;
		boat.Disable();
		boat.transform.localPosition = mOriginalBoatPos;
		bridgeFlag.transform.localPosition = mOriginalBridgePos;
		base.OnEnterPool();
	}

	public override void OnLeavePool() {
		base.OnLeavePool();
		boat.Enable();
	}
}
