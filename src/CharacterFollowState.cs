/*
 * Moves a released character toward the character at the other end of the rope, shifted by
 * followOffset, after a half-second pause. OnEnter picks the target and starts the delay,
 * FixedUpdate eases toward the target each physics step, and a press hands control to Grabbed.
 */
using UnityEngine;
using System.Collections;

public class CharacterFollowState : CharacterState
{
	public float moveSpeed = 10f;
	public Vector2 followOffset { get; set; }

	Character followTarget;
	float mSpeed;
	Coroutine mDelay;
	
	public CharacterFollowState(Character owner, Rigidbody2D body, Vector2 followOffset) : base(owner, body)
	{
        this.followOffset = followOffset;
	}
	
	public override void OnEnter ()
	{
        Character head = Rope.Current.head.GetComponentInChildren<Character>();
        Character tail = Rope.Current.tail.GetComponentInChildren<Character>();
		// If the owner is the head, the tail is followed; in every other case the head is
		// followed.
		followTarget = (this.owner == head) ? tail : head;
		// Two characters cannot follow each other, so if the target is already following, this one
		// drops instead.
		if(followTarget.stateMachine.currentState is CharacterFollowState)
		{
			owner.stateMachine.SetCurrentState("Dropped");
			return;
		}

		mBody.isKinematic = true;
		// Speed stays zero until DelayFollow sets it, so the character holds still for the delay.
		mSpeed = 0;
		mDelay = owner.StartCoroutine(DelayFollow(0.5f));
	}

	public override void OnExit ()
	{
		// Stopping the pending delay keeps it from setting mSpeed early if the state is entered
		// again.
		if(mDelay != null)
		{
			owner.StopCoroutine(mDelay);
		}
		mDelay = null;
	}
	
	public override void OnPress(bool pressed)
	{
		if(pressed)
		{
			owner.touchID = UICamera.currentTouchID;
			owner.touchPos = UICamera.currentTouch.pos;

            owner.stateMachine.SetCurrentState("Grabbed");
            Messenger.Broadcast("onCharacterGrabbed");
		}
	}
	
	public override void OnDrag (Vector2 delta)
	{
		// The owner's touchPos tracks the touch that is dragging the target.
		if(followTarget.touchID == UICamera.currentTouchID)
		{
			owner.touchPos = UICamera.currentTouch.pos;
		}
	}

	public override void FixedUpdate ()
	{
		Vector3 diff = followTarget.cachedTransform.localPosition + (Vector3)followOffset - owner.cachedTransform.localPosition;
		
		// The speed factor runs from 40% to 100% of mSpeed. With mSpeed 10 and a gap of 0.1
		// Screen.width, Clamp01(0.4) gives Lerp(4, 10, 0.4) = 6.4, and gaps of 0.7 Screen.width or
		// more get full speed.
		float currentSpeed = Mathf.Lerp(mSpeed * 0.4f, mSpeed, Mathf.Clamp01(diff.magnitude / Screen.width + 0.3f));
		
		// Each step covers a fraction of the remaining gap, so motion slows as the target gets
		// close.
		Vector3 newLocalPosition = owner.cachedTransform.localPosition + diff * currentSpeed * Time.fixedDeltaTime;
		
		mBody.MovePosition((Vector2)owner.cachedTransform.TransformVector(newLocalPosition));
	}
	
	IEnumerator DelayFollow(float delay)
	{
		yield return new WaitForSeconds(delay);
        mSpeed = moveSpeed;
		mDelay = null;
	}
}
