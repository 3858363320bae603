/*
 * When this scene starts, asks GameManager to load the main scene.
 */
using UnityEngine;

public class OBBLoadingManager : MonoBehaviour
{
	public UILabel displayLabel;
	
	private void Start()
	{	
		GameManager.Instance.LoadLevel("main");
	}
}
