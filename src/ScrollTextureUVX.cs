/*
 * Scrolls a UITexture's UV rect sideways at scrollSpeed per second, wrapping x back by 1; destroys
 * itself without a texture.
 */
using UnityEngine;

public class ScrollTextureUVX : MonoBehaviour
{
	[SerializeField]
	private UITexture texture;
	[SerializeField]
	private float scrollSpeed;
	
	private void Awake ()
	{
		if( this.texture == null )
		{
			Object.Destroy (this);
			return;
		}
	}
	
	private void Update ()
	{
		Rect uvRect = this.texture.uvRect;
		
		uvRect.x += scrollSpeed * Time.smoothDeltaTime;
		
		if( uvRect.x >= 1 )
			uvRect.x--;

		this.texture.uvRect = uvRect;
	}
}
