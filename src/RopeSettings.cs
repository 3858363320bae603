using UnityEngine;

/// <summary>
/// Look and physics of the rope between the goats (and of the net's second rope).
/// </summary>
public class RopeSettings : ScriptableObject
{
	/// <summary>
	/// Links between head and tail; at least 3 (segments - 1 nodes, mass split over segments - 2).
	/// </summary>
	public int segments = 8;
	/// <summary>
	/// Rope length beyond the head-to-tail distance, in world units.
	/// </summary>
	public float slack = 60f;
	/// <summary>
	/// Line width in UI pixels.
	/// </summary>
	public float width = 24f;

	public Texture texture;
	public Texture chainTexture;
	public Material material;

	public Color defaultColor = Color.white;
	public Color netColor = new Color(0.6f, 0.85f, 1f, 1f);
	public Color chainColor = new Color(0.75f, 0.75f, 0.8f, 1f);

	public ExtendedAudioClip snapSoundEffect;

	/// <summary>
	/// Settings of the rope nodes; mass is the whole rope's, shared by the nodes.
	/// </summary>
	public RigidbodySettings rigidbody = new RigidbodySettings();
}
