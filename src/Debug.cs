/*
 * The game's log. Being in the global namespace, it is found before the UnityEngine.Debug that a
 * file imports with a top-level `using UnityEngine`. Log prints only in debug mode
 * (GameTotalManager turns it off); errors always print.
 */
public static class Debug
{
	private static bool debugMode = true;

	public static void SetEnableDebugMode(bool enable)
	{
		debugMode = enable;
	}

	public static void Log(object message)
	{
		if (debugMode)
		{
			UnityEngine.Debug.Log(message);
		}
	}

	public static void LogError(object message)
	{
		UnityEngine.Debug.LogError(message);
	}
}
