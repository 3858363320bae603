/*
 * Boots the main scene and loads segment data. Checks that the number of tip segments matches the
 * localized tutorial text count, that a tip lookup returns the same object each time, and that
 * every difficulty in the field's range gives a segment of that difficulty with items.
 */
using UnityEngine;
using Xunit;

public class SegmentDataTests
{
	[Fact]
	public void SegmentsLoadOncePerDifficultyWithATipForEveryTutorialText()
	{
		Fresh.Boot("main");
		SegmentDataLoader.LoadSegmentData();
		FieldSettings settings = GameManager.Instance.fieldSettings;

		Assert.Equal(int.Parse(Localization.Get("TUTORIAL_TEXT_COUNT")), SegmentDataLoader.tipSegmentCount);
		Assert.Same(SegmentDataLoader.GetTipSegment(0), SegmentDataLoader.GetTipSegment(0));
		for (int difficulty = settings.minumumDifficulty; difficulty <= settings.maximumDifficulty; difficulty++)
		{
			SegmentData segment = SegmentDataLoader.GetRandomSegment(difficulty);
			Assert.Equal(difficulty, segment.difficulty);
			Assert.NotEmpty(segment.items);
		}
		Assert.NotEmpty(SegmentDataLoader.GetBonusAreaSegment().items);
	}
}
