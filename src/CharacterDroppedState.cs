/*
 * Idle state for a released character: on entry the body goes kinematic, and a new press claims
 * the touch, switches to Grabbed and broadcasts onCharacterGrabbed.
 */
using UnityEngine;

public class CharacterDroppedState : CharacterState
{
	public CharacterDroppedState(Character owner, Rigidbody2D body) : base(owner, body)
	{
		mBody = body;
	}

	public override void OnEnter ()
	{
		mBody.isKinematic = true;
	}
	
	public override void OnPress (bool pressed)
	{
		if(pressed)
		{
			owner.touchID = UICamera.currentTouchID;
			owner.touchPos = UICamera.currentTouch.pos;

            owner.stateMachine.SetCurrentState("Grabbed");
            Messenger.Broadcast("onCharacterGrabbed");
		}
	}
}
