/*
 * On Awake, publishes this object's UISprite in the static Current field. The last instance to
 * wake overwrites it.
 */
using UnityEngine;

[RequireComponent(typeof(UISprite))]
public class CoinBankCoinSprite : MonoBehaviour 
{
	public static UISprite Current;
	
	private UISprite coinSprite;
	
	private void Awake()
	{
		coinSprite = GetComponent<UISprite>();
		
		Current = coinSprite;
	}
}
