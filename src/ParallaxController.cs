/*
 * Initialises each parallax layer under this object in Start and moves every layer each frame at
 * currentSpeed. currentSpeed starts at defaultSpeed and can be changed at runtime.
 */
using UnityEngine;

public class ParallaxController : MonoBehaviour
{
	public float defaultSpeed;
	public NGUIParallaxLayer[] layers;

	float mSpeed;
	public float currentSpeed { get { return mSpeed; } set { mSpeed = value; } }

	void Start()
	{
		for (int i = 0; i < layers.Length; i++)
		{
			layers[i].Init(gameObject);
		}

		mSpeed = defaultSpeed;
	}

	void Update()
	{
		for (int i = 0; i < layers.Length; i++)
		{
			layers[i].Update(mSpeed, Time.deltaTime);
		}
	}
}
