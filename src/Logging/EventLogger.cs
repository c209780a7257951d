/*
 * Writes error messages to the Windows event log under a fixed source name; any exception while
 * writing is swallowed, so callers carry on.
 */
using System;
using System.Diagnostics;

namespace SEESRServerCommon.Logging
{
	public class EventLogger
	{
		private const string SRServerSourceName = "SEESRService"; //This must match with .reg file which registers the event source for eventlog.

		public void LogError(string message)
		{
			try
			{
				EventLog.WriteEntry(SRServerSourceName,
										message,
										EventLogEntryType.Error);
			}
			catch (Exception)
			{
			}
		}
	}
}
