using UnityEngine;

public class ConfigManagerTest : MonoBehaviour 
{
	void Start () 
	{
	 	#if UNITY_IOS
		Debug.Log("ConfigManagerTest: UNITY_IOS");
		#elif UNITY_ANDROID
		Debug.Log("ConfigManagerTest: UNITY_ANDROID");
		#else
		Debug.LogError("ConfigManagerTest: Unknown Platform");
		#endif

		if (Debug.isDebugBuild)
			Debug.Log("Unity: This is a debug build");
		else
			Debug.Log("Unity: This is not a debug build");
	}
}
