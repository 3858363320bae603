/*
 * Creates a T on the first read of Instance and returns that stored value afterwards.
 */
using UnityEngine;

public class Singleton<T> where T : new()
{
	private static T mInstance;
	
	public static T Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new T();
            }

            return mInstance;
        }
    }
}
