/*
 * One endlessly scrolling parallax layer. Init places a clone of the widget behind the original
 * along the direction of travel. Update moves both copies each frame, and once the distance
 * covered reaches layerWidth, the copy that has moved ahead is placed behind the other and the two
 * swap roles.
 */
using UnityEngine;

[System.Serializable]
public class NGUIParallaxLayer
{
	public UIWidget layer;
	[Range(0f,359f)]
	public float direction;
	public float layerWidth;

	[Range(0f,2f)]
	public float speedMultiplier = 1f;

	UIWidget layer2;
	float mDistanceTravelled;
	Vector3 mVelocity;

	public void Init(GameObject parent)
	{
		mDistanceTravelled = 0f;
		// direction is in degrees clockwise from up: 0 moves the layer up, 90 moves it right.
		mVelocity = Quaternion.AngleAxis(-direction, Vector3.forward) * Vector3.up;

		layer2 = NGUITools.AddChild(parent, layer.gameObject).GetComponent<UIWidget>();
		// The 0.999 factor makes the two copies overlap by a thousandth of layerWidth, and the
		// same amount is subtracted from the distance at each wrap so the loop stays in step.
		layer2.transform.localPosition = layer.transform.localPosition - mVelocity * (layerWidth * 0.999f);
		layer2.transform.rotation = layer.transform.rotation;
	}

	public void Update(float speed, float deltaTime)
	{
		Vector3 movement = mVelocity * speed * deltaTime * speedMultiplier;
		layer.transform.localPosition += movement;
		layer2.transform.localPosition += movement;

		mDistanceTravelled += movement.magnitude;

		if (mDistanceTravelled >= layerWidth)
		{
			layer.transform.localPosition = layer2.transform.localPosition - mVelocity.normalized * layerWidth * 0.999f;

			UIWidget swap = layer2;
			layer2 = layer;
			layer = swap;

			mDistanceTravelled -= layerWidth * 0.999f;
		}
	}
}
