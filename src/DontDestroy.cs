/*
 * On Awake, keeps its GameObject alive across scene loads.
 */
using UnityEngine;

public class DontDestroy : MonoBehaviour
{
	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}
}
