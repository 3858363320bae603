/*
 * Character-select state: the body goes kinematic on entry and touch input is ignored.
 */
using UnityEngine;

public class CharacterSelectMenuItemState : CharacterState
{
	public CharacterSelectMenuItemState(Character owner, Rigidbody2D body) : base(owner, body)
	{
		mBody = body;
	}
	
	public override void OnEnter ()
	{
		mBody.isKinematic = true;
	}
}
