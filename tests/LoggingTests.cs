/*
 * Checks the logging and threading helpers through their visible effects: an event log entry,
 * lines in the trace log file in the temp folder, and a thread's name.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using SEESRServerCommon.Logging;
using SEESRServerCommon.Threading;
using Xunit;

namespace SEESRServerCommon.Tests
{
	public class LoggingTests
	{
		[Fact]
		public void EventLogger_WritesAnErrorEntryUnderSourceSEESRService()
		{
			// Sends Mono's event log to a local store in a fresh folder, so the entry read back
			// comes from this test alone.
			Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + TestSEERoot.NewTempFolderPath());
			var message = "SR server failure " + Guid.NewGuid();

			new EventLogger().LogError(message);

			// Single fails if the Guid-tagged message was written zero times or more than once.
			var entry = new EventLog("Application").Entries.Cast<EventLogEntry>().Single(e => e.Message.Trim() == message);
			Assert.Equal("SEESRService", entry.Source);
			Assert.Equal(EventLogEntryType.Error, entry.EntryType);
		}

		[Fact]
		public void Trace_ReachesTheModuleLogFile()
		{
			var marker = Guid.NewGuid().ToString("N");

			Zentevik.GALNENIA.SpeechExec.Trace.LogEnter("LoggingTests", marker);
			Zentevik.GALNENIA.SpeechExec.Trace.LogError("failed " + marker, new InvalidOperationException("cause " + marker));

			var traceLog = File.ReadAllText(Path.Combine(Path.GetTempPath(), "SEESRServerCommon.log"));
			Assert.Contains($"DEBUG LoggingTests.{marker}()", traceLog);
			Assert.Contains($"ERROR failed {marker}", traceLog);
			Assert.Contains($"InvalidOperationException: cause {marker}", traceLog);
		}

		[Fact]
		public void ChangeName_RenamesTheThreadAndReturnsTheOldName()
		{
			var thread = new Thread(() => { });

			// A thread created without a name has a null Name, so the old name returned is null.
			Assert.Null(new ChangeThreadProperties(thread).changeName("SRServerWorker"));
			Assert.Equal("SRServerWorker", thread.Name);
		}
	}
}
