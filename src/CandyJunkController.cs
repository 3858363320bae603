/*
 * Junk that sparkles while active and, when eaten, raises the candy total and shows it on a
 * counter label.
 */
using System.Globalization;
using UnityEngine;

public class CandyJunkController : JunkController
{
	[SerializeField] private ParticleSystem sparkleEffect;
	
	[HideInInspector] public UILabel counterLabel;
	
	public override void OnEnterPool()
	{
		sparkleEffect.Stop();
		
		base.OnEnterPool();
	}
	
	public override void OnLeavePool()
	{
		base.OnLeavePool();
		
		sparkleEffect.Play();
	}
	
	protected override void EatJunk ()
	{
		GameData.collectedCandy++;
		// "N0" formats with group separators and no decimals, for example 1234 as "1,234" in
		// English cultures.
		counterLabel.text = GameData.collectedCandy.ToString("N0", CultureInfo.CurrentCultureInfo);
		
		sparkleEffect.Stop();
		
		base.EatJunk ();
	}
}
