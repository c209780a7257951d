/*
 * Plain stand-in for the product's analytics assembly (SpeechExec.Analytics), which can't be had and
 * sends events to an analytics service. Once initialized as enabled, each tracked event (app, name,
 * properties) becomes a line of SEETelemetry.log in the temp folder, written by
 * TelemetryFlushingTask.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace SpeechExec.Analytics
{
	public enum TelemetryClientApp
	{
		SRServer
	}

	public static class SEETelemetryConstants
	{
		public const string SEETelemetryEvent_SRServerStarted = "SRServerStarted";
	}

	public static class SEETelemetry
	{
		private static readonly object s_trackLock = new object();
		private static TelemetryClientApp s_clientApp;
		private static bool s_enabled;

		public static Task TelemetryFlushingTask { get; private set; }

		public static void Initialize(TelemetryClientApp clientApp, bool enabled)
		{
			s_clientApp = clientApp;
			s_enabled = enabled;
		}

		public static void TrackEvent(string eventName, params (string Key, object Value)[] properties)
		{
			if (!s_enabled)
			{
				return;
			}

			var line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {s_clientApp} {eventName} "
				+ string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)) + Environment.NewLine;
			var logFile = Path.Combine(Path.GetTempPath(), "SEETelemetry.log");
			lock (s_trackLock)
			{
				TelemetryFlushingTask = (TelemetryFlushingTask ?? Task.CompletedTask)
					.ContinueWith(previous => File.AppendAllText(logFile, line));
			}
		}
	}
}
