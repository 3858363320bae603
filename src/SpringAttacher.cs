using UnityEngine;

/// <summary>
/// How an item hangs on its spring: the settings of its body and the stiffness of a spring of no
/// length. The segment that spawns the item ties the other end of the spring to the item's spot on
/// the ground, so the item scrolls with the ground and springs back when something pulls it.
/// </summary>
[System.Serializable]
public class SpringAttacher
{
	/// <summary>
	/// Settings the item's body starts with and gets back after a flight.
	/// </summary>
	public RigidbodySettings rigidbody = new RigidbodySettings();
	/// <summary>
	/// Oscillations per second of the spring.
	/// </summary>
	public float frequency = 4f;
	/// <summary>
	/// 0 bounces freely, 1 settles without overshooting.
	/// </summary>
	public float dampingRatio = 0.6f;

	/// <summary>
	/// Gives the object a Rigidbody2D with these settings and a SpringJoint2D, reusing ones it
	/// already carries.
	/// </summary>
	public void AttachSpring(GameObject go)
	{
		Rigidbody2D body = go.GetComponent<Rigidbody2D>();
		if (body == null)
			body = go.AddComponent<Rigidbody2D>();

		rigidbody.ApplySettings(body);

		SpringJoint2D spring = go.GetComponent<SpringJoint2D>();
		if (spring == null)
			spring = go.AddComponent<SpringJoint2D>();

		spring.distance = 0f;
		spring.frequency = frequency;
		spring.dampingRatio = dampingRatio;
	}
}
