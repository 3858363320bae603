/*
 * Base for character states: it holds the rigidbody and adds press and drag hooks that do nothing
 * unless overridden.
 */
using UnityEngine;

public abstract class CharacterState : State<Character> 
{
	protected UnityEngine.Rigidbody2D mBody;

	private CharacterState() {}

	public CharacterState(Character owner, Rigidbody2D body)
	{
		this.owner = owner;
		mBody = body;
	}

	public virtual void OnPress(bool pressed){}
	public virtual void OnDrag(Vector2 delta){}
}
