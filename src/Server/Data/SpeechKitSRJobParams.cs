/*
 * Parameter set for one recognition job: the job id, dictation file paths, audio length, service
 * connection values, an encryption flag and a document token. It also holds a wait time before a
 * window is closed after a session ends.
 */
using System;

namespace SEESRServerCommon.Server.Data
{
	public class SpeechKitSRJobParams
	{
		private long m_waitMillisecondsAfterSessionCloseBeforeClosingWindow = 10000;

		public string JobID { get; set; }
		public string OriginalDictationFullFileSpec { get; set; }
		public string SourceDictationFullFileSpec { get; set; }
		public int AudioLengthInSeconds { get; set; }
		public string SpeechKitServiceUrl { get; set; }
		public string SpeechKitOrganizationToken { get; set; }
		public string SpeechKitProfileName { get; set; }
		public string SpeechKitLanguage { get; set; }
		public string SpeechKitTopic { get; set; }
		public bool IsEncrypted { get; set; }
		public string DocumentToken { get; set; }

		public long WaitMillisecondsAfterSessionCloseBeforeClosingWindow
		{
			get
			{
				return m_waitMillisecondsAfterSessionCloseBeforeClosingWindow;
			}
			internal set
			{
				// Clamped to at least 1, so setting 0 or -5 stores 1; only code in this assembly
				// can set it, and it starts at 10000.
				m_waitMillisecondsAfterSessionCloseBeforeClosingWindow = Math.Max(1, value);
			}
		}
	}
}
