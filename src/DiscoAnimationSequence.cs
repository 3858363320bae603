using UnityEngine;

/// <summary>
/// One run of a disco animation, played a step at a time: step k first clears the frames that
/// clearFrames pairs with k (back to the floor's unlit colour), then lights frame frames[k] of the
/// animation. The sequence lasts nextSequenceFrame steps, or one step per frame when that is 0, so
/// steps past the last frame can still clear.
/// </summary>
public class DiscoAnimationSequence
{
	private int mNextSequenceFrame;
	private int[] mFrames;
	private Pair<int, int>[] mClearFrames;

	public DiscoAnimationSequence(int nextSequenceFrame, int[] frames, Pair<int, int>[] clearFrames)
	{
		mNextSequenceFrame = nextSequenceFrame;
		mFrames = frames;
		mClearFrames = clearFrames;
	}

	/// <summary>
	/// Number of steps before the next sequence starts.
	/// </summary>
	public int length
	{
		get
		{
			return mNextSequenceFrame > 0 ? mNextSequenceFrame : mFrames.Length;
		}
	}

	/// <summary>
	/// Paints one step on the floor; frames holds the animation's frames, each a list of tile
	/// coordinates.
	/// </summary>
	public void PaintStep(int step, Pair<int, int>[][] frames, DiscoFloor floor, Color color)
	{
		for (int i = 0; i < mClearFrames.Length; i++)
		{
			if (mClearFrames[i].first == step)
				PaintFrame(frames[mClearFrames[i].second], floor, floor.defaultColor);
		}

		if (step < mFrames.Length)
			PaintFrame(frames[mFrames[step]], floor, color);
	}

	private static void PaintFrame(Pair<int, int>[] tiles, DiscoFloor floor, Color color)
	{
		for (int i = 0; i < tiles.Length; i++)
			floor.SetTileColor(tiles[i].first, tiles[i].second, color);
	}
}
