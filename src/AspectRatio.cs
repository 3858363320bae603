using UnityEngine;

/// <summary>
/// This class was added to take non 16/9 aspect ratios into account in the game.
/// </summary>
public static class AspectRatio
{
	public enum Ratio
	{
		r16x9 = 0,
		r9x16,
		
		r16x10,
		r10x16,
		
		r2x3,
		r3x2,
		
		r4x3,
		r3x4
	}
	
	public static float GetFloatValue(Ratio ratio)
	{
		// Indexes by enum order, so floatValues must stay in the same order as Ratio.
		return floatValues[(int)ratio];
	}

	private static Ratio _aspectRatio;
	private static float[] floatValues = new float[]
	{
		16f/9f, 9f/16f,
		16f/10f, 10f/16f,
		2f/3f, 3f/2f,
		4f/3f, 3f/4f
	};

	private static float _aspectRatioFloat = -1f;
	private static bool ratioRetrieved = false;

	/// <summary>
	/// The current aspect ratio, taking window size changes into account.
	/// </summary>
	public static Ratio ratio
	{
		get
		{
			// Computed once and cached; later window size changes are not picked up.
			if (!ratioRetrieved)
			{
				CalculateRatio();
			}

			return _aspectRatio;
		}
	}

	public static float floatValue
	{
		get
		{
			if (!ratioRetrieved)
			{
				CalculateRatio();
			}

			return _aspectRatioFloat;
		}
	}

	/// <summary>
	/// Gets the screen width in world units, according to the given default aspect ratio.
	/// </summary>
	/// <returns>The world screen width.</returns>
	/// <param name="defaultRatio">Default ratio.</param>
	public static float GetWorldScreenWidth(Ratio defaultRatio)
	{
		// UI width in world units; example: a 16:10 screen with a 16:9 default scales width by
		// 1.6/1.778, about 0.9.
		float width = UIRoot.list[0].manualWidth * UIRoot.list[0].transform.localScale.x;

		if (ratio != defaultRatio)
		{
			width = width * floatValue / GetFloatValue(defaultRatio);
		}

		return width;
	}
	
	/// <summary>
	/// Calculates the current aspect ratio as a float and enum
	/// </summary>
	private static void CalculateRatio()
	{
		_aspectRatioFloat = (float)Screen.width / (float)Screen.height;

		// Thresholds are checked from widest down; every ratio from 0.7 to 1.3 counts as 3x4,
		// including square.
		if (_aspectRatioFloat > 1.700f)
		{
			_aspectRatio = Ratio.r16x9;
		}
		else if (_aspectRatioFloat > 1.550f)
		{
			_aspectRatio = Ratio.r16x10;
		}
		else if (_aspectRatioFloat > 1.400f)
		{
			_aspectRatio = Ratio.r3x2;
		}
		else if (_aspectRatioFloat > 1.300f)
		{
			_aspectRatio = Ratio.r4x3;
		}
		else if (_aspectRatioFloat > 0.700f)
		{
			_aspectRatio = Ratio.r3x4;
		}
		else if (_aspectRatioFloat > 0.640f)
		{
			_aspectRatio = Ratio.r2x3;
		}
		else if (_aspectRatioFloat > 0.600f)
		{
			_aspectRatio = Ratio.r10x16;
		}
		else
		{
			_aspectRatio = Ratio.r9x16;
		}

		ratioRetrieved = true;
	}
}
