// Part of a plain stand-in of the Unity engine: Screen, whose size the host sets.
namespace UnityEngine
{
	/// <summary>The screen in pixels; 1080 x 1920 (portrait) unless the host sets another size.</summary>
	public static class Screen
	{
		public static int width { get; private set; } = 1080;
		public static int height { get; private set; } = 1920;

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
		}
	}
}
