/*
 * Drives a minimal SRServerMainBase subclass to test the Start/Stop handshake, the constructor's
 * wait-time guard and start-event telemetry. TestSRServer loops on its own thread until the
 * inherited stop token is cancelled, then calls RunDeinitialize. Its slow DeinitializeSteps shows
 * whether Stop waits for that work.
 */
using System;
using System.IO;
using System.Threading;
using SEESRServerCommon.Server;
using SEESRServerCommon.Server.Helpers;
using Xunit;

namespace SEESRServerCommon.Tests
{
	public class ServerTests
	{
		private class TestSRServer : SRServerMainBase
		{
			public bool Deinitialized { get; private set; }

			public TestSRServer(uint waitLoopTimeMilliseconds) : base(waitLoopTimeMilliseconds)
			{
			}

			public void TrackStartEvent(params (string Key, object Value)[] telemetryProperties)
			{
				InitializeTelemetryAndTrackStartEvent(telemetryProperties);
			}

			protected override void StartService()
			{
				new Thread(() =>
				{
					while (!m_serviceStoptokenSource.IsCancellationRequested)
					{
						waitLoop();
					}
					RunDeinitialize();
				}).Start();
			}

			protected override void DeinitializeSteps()
			{
				// Without the delay, Stop could return before Deinitialized is set even if it did
				// not wait.
				Thread.Sleep(300);
				Deinitialized = true;
			}
		}

		[Fact]
		public void Stop_ReturnsOnlyAfterTheWorkerRanDeinitializeSteps()
		{
			var server = new TestSRServer(10);
			server.Start();
			server.Stop();
			Assert.True(server.Deinitialized);
		}

		[Fact]
		public void Constructor_RefusesAWaitLoopTimeOfZero()
		{
			// A wait time of 0 is refused in the constructor, so waitLoop is never built with a
			// zero wait.
			Assert.Throws<ArgumentOutOfRangeException>(() => new TestSRServer(0));
		}

		[Fact]
		public void StartEvent_IsWrittenToTheTelemetryLogByStop()
		{
			TestSEERoot.Create();
			// Only the SEERoot registry check runs here, not the full set of common preconditions.
			new CommonPreconditions().CheckSEERootInRegistry();
			var telemetryLog = Path.Combine(Path.GetTempPath(), "SEETelemetry.log");
			// Removing any earlier log means the later Contains can only match a line written in
			// this run.
			File.Delete(telemetryLog);
			var server = new TestSRServer(10);
			server.Start();

			server.TrackStartEvent(("SREngine", "SpeechKit"));
			server.Stop();

			Assert.Contains("SRServer SRServerStarted SREngine=SpeechKit", File.ReadAllText(telemetryLog));
		}

		[Fact]
		public void StartEvent_FailureIsLoggedNotThrown()
		{
			// With SystemDefaultSettings.xml missing, TrackStartEvent is expected to write an
			// error naming that file to the trace log instead of throwing.
			var systemDefaultSettingsFile = Path.Combine(TestSEERoot.Create(), "ServerConfig", "Config", "SystemDefaultSettings.xml");
			File.Delete(systemDefaultSettingsFile);
			new CommonPreconditions().CheckSEERootInRegistry();

			new TestSRServer(10).TrackStartEvent(("SREngine", "SpeechKit"));

			Assert.Contains(systemDefaultSettingsFile, File.ReadAllText(Path.Combine(Path.GetTempPath(), "SEESRServerCommon.log")));
		}
	}
}
