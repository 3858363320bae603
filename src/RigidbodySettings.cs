using UnityEngine;

/// <summary>
/// The body settings that flying items change and get back afterwards, applied to a Rigidbody2D
/// in one call. The field is seen from above, so there is no gravity by default.
/// </summary>
[System.Serializable]
public class RigidbodySettings
{
	public float mass = 1f;
	public float drag = 2f;
	public float gravityScale = 0f;
	public RigidbodyInterpolation2D interpolation = RigidbodyInterpolation2D.None;

	public void ApplySettings(Rigidbody2D body)
	{
		body.mass = mass;
		body.drag = drag;
		body.gravityScale = gravityScale;
		body.interpolation = interpolation;
	}
}
