/*
 * Named-state machine: states are registered under string keys, and a switch exits the current
 * state, records it as previous, then enters the new one.
 */
using UnityEngine;
using System.Collections.Generic;

public class StateMachine<T, U> where T : State<U> where U : class
{
	public T previousState { get; private set; }
	public T currentState { get; private set; }
	
	Dictionary<string, T> mStates;
	
	public StateMachine()
	{
		mStates = new Dictionary<string, T>();
	}
	
	public void AddState(string stateName, T state)
	{
		if(state == null)
		{
			Debug.LogError("Attempting to add null state named: \"" + stateName + "\"");
			return;
		}
		
		// A duplicate name keeps the first state and only logs a warning.
		if(!mStates.ContainsKey(stateName))
		{
			mStates.Add(stateName, state);
		}
		else
		{
			Debug.LogWarning("Attempting to add duplicate state name: \"" + stateName + "\"");
		}
	}
	
	public void RemoveState (string stateName)
	{
		mStates.Remove(stateName);
	}
	
	public T GetState (string stateName)
	{
		return mStates.ContainsKey(stateName) ? mStates[stateName] : null;
	}
	
	public void SetCurrentState(string stateName)
	{
		if(mStates.ContainsKey(stateName))
		{
			SetCurrentState(mStates[stateName]);
		}
		else
		{
			// An unknown name is logged and the current state is left unchanged.
			Debug.Log("Attempted to set invalid state: \"" + stateName + "\"");
		}
	}
	
	public void SetCurrentState(T state)
	{
		// The old state's OnExit runs before the new state's OnEnter, and previousState is updated
		// even when the same state is entered again.
		previousState = currentState;
		if(previousState != null)
		{
			previousState.OnExit();
		}
		currentState = state;
		currentState.OnEnter();
	}
	
	public void ReturnToPreviousState()
	{
		if(previousState != null)
		{
			// Returning swaps the two states, so calling this twice goes back and forth.
			SetCurrentState(previousState);
		}
	}
}
