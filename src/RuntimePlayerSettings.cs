/// <summary>
/// Holds the app identifier, version string and per-platform build numbers as read-only static
/// values for runtime use.
/// </summary>
static public class RuntimePlayerSettings
{
	static public readonly string bundleIdentifier = "com.sybelor.nastygoats";
	static public readonly string bundleVersion = "1.1.0";
	static public readonly string iOSBuildNumber = "4";
	static public readonly int androidVersionCode = 4;
}
