/*
 * Removes its own game object as soon as it starts.
 */
using UnityEngine;

public class iAdController : MonoBehaviour
{
	void Start()
	{
		Destroy(gameObject);
	}
}
