// Stand-in for the SmartBeat crash-reporting SDK (no reporting here): it keeps what it is told.
namespace SmartBeat
{
	public static class SmartBeat
	{
		public static string appKey, userId, debugLogTag, logRedirectTag;
		public static bool enabled, screenshotEnabled, logEnabled, paused;

		public static void init(string key, bool enable) { appKey = key; enabled = enable; }
		public static void enableScreenshot() { screenshotEnabled = true; }
		public static void enableLog() { logEnabled = true; }
		public static void enableDebugLog(string tag) { debugLogTag = tag; }
		public static void enableLogRedirect(string tag) { logRedirectTag = tag; }
		public static void onPause(bool pause) { paused = pause; }
		public static void setUserId(string id) { userId = id; }
	}
}
