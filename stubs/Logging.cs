/*
 * Stand-in for the product's internal logging assemblies (Zentevik.GALNENIA.SpeechExec.Internal,
 * .Logging, .SELogging and .ExceptionManagement), which can't be had: only the members that Trace.cs
 * calls. Logger.GetLogger(name) writes every level, a line each (time, level, text), to <name>.log
 * in the temp folder.
 */
using System;
using System.IO;
using System.Linq;
using Zentevik.GALNENIA.SpeechExec.Internal.ExceptionManagement;
using Zentevik.GALNENIA.SpeechExec.Internal.SELogging;

namespace Zentevik.GALNENIA.SpeechExec.Internal
{
	public static class StartupTimeLogFlag
	{
		public static bool AssemblyInfoHasBeenLogged { get; set; }
	}

	public static class OSFriendlyNameHelper
	{
		private const string OSReleaseFile = "/etc/os-release";
		private const string PrettyNameKey = "PRETTY_NAME=";

		public static string FriendlyName
		{
			get
			{
				if (!File.Exists(OSReleaseFile))
				{
					return Environment.OSVersion.VersionString;
				}

				return File.ReadAllLines(OSReleaseFile)
					.Where(line => line.StartsWith(PrettyNameKey))
					.Select(line => line.Substring(PrettyNameKey.Length).Trim('"'))
					.FirstOrDefault() ?? Environment.OSVersion.VersionString;
			}
		}
	}

	/// <summary>
	/// Plain stand-in: a service has no display of its own, so its scale factor is that of 96 DPI.
	/// </summary>
	public static class DpiHelper
	{
		public static double GetScaleFactor(bool perMonitor)
		{
			return 1.0;
		}
	}
}

namespace Zentevik.GALNENIA.SpeechExec.Internal.SELogging
{
	public interface ILog
	{
		bool IsInfoEnabled { get; }
		bool IsDebugEnabled { get; }
		bool IsWarnEnabled { get; }
		bool IsErrorEnabled { get; }
		bool IsUsageLogEnabled { get; }

		void Fatal(string message);
		void Info(string message);
		void Debug(string message);
		void Warn(string message);
		void Error(string message);
		void UsageLog(string message);
	}
}

namespace Zentevik.GALNENIA.SpeechExec.Internal.Logging
{
	public static class Logger
	{
		private const string FallbackLoggerName = "SpeechExec";

		public static ILog GetLogger(string name)
		{
			return new FileLog(Path.Combine(Path.GetTempPath(), name + ".log"));
		}

		public static void LogError(string message)
		{
			GetLogger(FallbackLoggerName).Error(message);
		}

		public static void LogError(Exception exception)
		{
			LogError(ExceptionManager.ExceptionString(exception));
		}

		private class FileLog : ILog
		{
			private static readonly object s_writeLock = new object();
			private readonly string m_filePath;

			public FileLog(string filePath)
			{
				m_filePath = filePath;
			}

			public bool IsInfoEnabled => true;
			public bool IsDebugEnabled => true;
			public bool IsWarnEnabled => true;
			public bool IsErrorEnabled => true;
			public bool IsUsageLogEnabled => true;

			public void Fatal(string message) { Write("FATAL", message); }
			public void Info(string message) { Write("INFO", message); }
			public void Debug(string message) { Write("DEBUG", message); }
			public void Warn(string message) { Write("WARN", message); }
			public void Error(string message) { Write("ERROR", message); }
			public void UsageLog(string message) { Write("USAGE", message); }

			private void Write(string level, string message)
			{
				lock (s_writeLock)
				{
					File.AppendAllText(m_filePath, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {level} {message}{Environment.NewLine}");
				}
			}
		}
	}
}

namespace Zentevik.GALNENIA.SpeechExec.Internal.ExceptionManagement
{
	public static class ExceptionManager
	{
		public static string ExceptionString(Exception exception)
		{
			return exception.ToString();
		}

		public static void Publish(Exception exception)
		{
			Logging.Logger.LogError(exception);
		}
	}
}
