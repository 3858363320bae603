/*
 * Singleton that keeps its surviving instance alive across scene loads.
 */
using UnityEngine;

public class PersistentMonoBehaviourSingleton<T> : MonoBehaviourSingleton<T> where T : UnityEngine.Component 
{
	public override bool Awake()
	{
		if(!base.Awake()) return false;

		DontDestroyOnLoad(gameObject);
		return true;
	}
}
