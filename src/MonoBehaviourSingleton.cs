/*
 * Lazy singleton for components. Instance returns the stored object; otherwise it finds one in the
 * scene, and if none exists it creates a new GameObject unless the application is quitting. Awake
 * keeps the first instance and destroys the GameObject of any later duplicate.
 */
using UnityEngine;

public class MonoBehaviourSingleton<T> : MonoBehaviour where T : UnityEngine.Component 
{
	private static T mInstance;
	static bool mShuttingDown = false;

	public static T Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = FindObjectOfType<T>();

                // Object wasn't found, so create one.
                if(mInstance == null && !mShuttingDown)
				{
                    GameObject go = new GameObject(typeof(T).ToString());
                    mInstance = go.AddComponent<T>();
                }
            }

            return mInstance;
        }
    }

	public virtual void OnApplicationQuit () {
        mShuttingDown = true;
    }

	public virtual bool Awake()
	{
		if(mInstance == null || mInstance == this)
		{
			mInstance = this as T;
			return true;
		}

		Destroy(gameObject);
		return false;
	}
}
