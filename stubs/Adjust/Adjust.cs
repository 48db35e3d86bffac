// Stand-in for the Adjust attribution SDK, com.adjust.sdk (nothing is sent): it keeps the config it was
// started with and the events it was asked to track. There is no Adjust device id or advertising id here.
using System;
using System.Collections.Generic;

namespace com.adjust.sdk
{
	public enum AdjustEnvironment { Sandbox, Production }

	public class AdjustConfig
	{
		public readonly string appToken;
		public readonly AdjustEnvironment environment;
		public readonly bool allowSuppressLogLevel;
		public AdjustConfig(string appToken, AdjustEnvironment environment, bool allowSuppressLogLevel)
		{
			this.appToken = appToken; this.environment = environment; this.allowSuppressLogLevel = allowSuppressLogLevel;
		}
	}

	public class AdjustEvent
	{
		public readonly string eventToken;
		public double revenue;
		public string currency;
		public AdjustEvent(string eventToken) { this.eventToken = eventToken; }
		public void setRevenue(double amount, string currency) { revenue = amount; this.currency = currency; }
	}

	public static class Adjust
	{
		public static AdjustConfig config;
		public static readonly List<AdjustEvent> trackedEvents = new List<AdjustEvent>();

		public static void start(AdjustConfig adjustConfig) { config = adjustConfig; }
		public static void trackEvent(AdjustEvent adjustEvent) { trackedEvents.Add(adjustEvent); }
		public static string getAdid() { return ""; }
		public static void getGoogleAdId(Action<string> onDeviceIdsRead) { onDeviceIdsRead(""); }
	}
}
