/*
 * Frozen state that still tracks grabbing but never moves the character. A press starts a grab and
 * a release by the same touch ends it, each broadcasting an event. The grabbed property reports
 * whether a touch is held.
 */
using UnityEngine;

public class CharacterPausedState : CharacterState
{
	public bool grabbed { get { return mGrabbed; } }

	bool mGrabbed;

	public CharacterPausedState(Character owner, Rigidbody2D body) : base(owner, body)
	{
		mBody = body;
	}

	public override void OnEnter ()
	{
		mBody.isKinematic = true;
		// A character paused while it was being dragged stays grabbed.
		mGrabbed = owner.stateMachine.previousState is CharacterGrabbedState;
	}
	
	public override void OnPress (bool pressed)
	{
		if(pressed && !mGrabbed)
		{
			owner.touchID = UICamera.currentTouchID;
			owner.touchPos = UICamera.currentTouch.pos;
			mGrabbed = true;
			Messenger.Broadcast("onCharacterGrabbed");
		}
		else if(mGrabbed && !pressed && owner.touchID == UICamera.currentTouchID)
		{
			mGrabbed = false;
			owner.touchID = -4;
			Messenger.Broadcast("onCharacterDropped");
		}
	}
	
	public override void OnDrag (Vector2 delta)
	{
		if(mGrabbed && owner.touchID == UICamera.currentTouchID)
		{
			owner.touchPos = UICamera.currentTouch.pos;
		}
	}
}
