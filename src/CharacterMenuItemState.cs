/*
 * Menu-item state: the body goes kinematic on entry and touches are ignored.
 */
using UnityEngine;

public class CharacterMenuItemState : CharacterState
{
	public CharacterMenuItemState(Character owner, Rigidbody2D body) : base(owner, body)
	{
		mBody = body;
	}

	public override void OnEnter ()
	{
		mBody.isKinematic = true;
	}
}
