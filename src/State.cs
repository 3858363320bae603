/*
 * Base for states owned by a T, with empty enter, exit, update and physics-step hooks for
 * subclasses to override.
 */
using UnityEngine;

public abstract class State<T> where T : class
{
	protected T owner;
	
	protected State(){}
	
	public State(T owner)
	{
		this.owner = owner;
	}
	
	public virtual void OnEnter(){}
	public virtual void OnExit(){}
	public virtual void Update(){}
	public virtual void FixedUpdate(){}
}
