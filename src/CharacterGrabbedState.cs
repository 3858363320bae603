/*
 * Drags a held character toward the touch that grabbed it and clamps it inside the owner's
 * movableArea. Only the touch stored in owner.touchID can move or release it. A release switches
 * to Follow or Dropped according to DebugSettings.followMode and broadcasts onCharacterDropped.
 */
using UnityEngine;

public class CharacterGrabbedState : CharacterState
{
	public float moveSpeed = 15;
	Camera mCam;

	public CharacterGrabbedState(Character owner, Camera camera, Rigidbody2D body) : base(owner, body)
	{
		mCam = camera;
		mBody = body;
	}

	public override void OnEnter ()
	{
		mBody.isKinematic = true;
	}
	
	public override void OnPress (bool pressed)
	{
		if(!pressed && owner.touchID == UICamera.currentTouchID)
		{
			if(DebugSettings.followMode == DebugSettings.CharacterFollowMode.FOLLOW_BEHIND)
			{
				owner.stateMachine.SetCurrentState("Follow");
			}
			else
			{
				owner.stateMachine.SetCurrentState("Dropped");
			}
			// -4 is stored in place of the released touch's ID, so that touch no longer matches
			// this character.
			owner.touchID = -4;
            
			Messenger.Broadcast("onCharacterDropped");
		}
	}

	public override void OnDrag (Vector2 delta)
	{
		if(UICamera.currentTouchID == owner.touchID)
		{
			owner.touchPos = UICamera.currentTouch.pos;
		}
	}
	
	public override void FixedUpdate()
	{	
		// The touch's screen point becomes a world point, then a point in the owner's local space,
		// and owner.touchOffset is added.
		Vector3 touchPoint = owner.cachedTransform.InverseTransformVector(mCam.ScreenToWorldPoint(owner.touchPos)) + (Vector3)owner.touchOffset;
		Vector3 diff = touchPoint - owner.cachedTransform.localPosition;

		
		// Each step covers moveSpeed * fixedDeltaTime of the gap, so at 15 with a 0.02 s step the
		// character moves 30% of the way.
		Vector3 newLocalPosition = owner.cachedTransform.localPosition + diff * moveSpeed * Time.fixedDeltaTime;
		
		// Clamp INSTEAD of using keep within bounds.
		Vector3 areaCentre = owner.movableArea.transform.localPosition;
		
		// The bounds lie half the area's width and height on each side of its local position, so a
		// centre x of 0 with width 400 allows -200 to 200.
		float minLeft = areaCentre.x + owner.movableArea.width * -0.5f;
		float maxRight = areaCentre.x + owner.movableArea.width * 0.5f;
		float maxTop = areaCentre.y + owner.movableArea.height * 0.5f;
		float minBottom = areaCentre.y + owner.movableArea.height * -0.5f;
		
		if(newLocalPosition.x < minLeft)
		{
			newLocalPosition.x = minLeft;
		}
		else if(newLocalPosition.x > maxRight)
		{
			newLocalPosition.x = maxRight;
		}
		
		if(newLocalPosition.y < minBottom)
		{
			newLocalPosition.y = minBottom;
		}
		else if(newLocalPosition.y > maxTop)
		{
			newLocalPosition.y = maxTop;
		}
		
		mBody.MovePosition((Vector2)owner.cachedTransform.TransformVector(newLocalPosition));
	}
}
