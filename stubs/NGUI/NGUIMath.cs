// Part of a plain stand-in of the NGUI plug-in: NGUIMath, small maths helpers.

/// <summary>Small maths helpers.</summary>
public static class NGUIMath
{
	/// <summary>
	/// <paramref name="val"/> wrapped into 0 .. <paramref name="max"/> - 1 (5 of 3 gives 2, -1 of 3
	/// gives 2); 0 when <paramref name="max"/> is below 1.
	/// </summary>
	public static int RepeatIndex(int val, int max)
	{
		if (max < 1)
		{
			return 0;
		}
		val %= max;
		return val < 0 ? val + max : val;
	}
}
