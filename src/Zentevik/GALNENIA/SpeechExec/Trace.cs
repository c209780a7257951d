/*
 * Static trace facade over a single module logger, obtained in the static constructor for this
 * assembly's name. Every method first checks that the logger exists and that its level (Info,
 * Debug, Warn, Error or usage) is enabled, so a disabled level costs only that check. Before their
 * first entry, most methods write a cached startup banner once per process. Error methods fall
 * back to Logger.LogError when the module logger cannot take the entry. The methods ending in C
 * get the calling member's name through CallerMemberName.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Zentevik.GALNENIA.SpeechExec.Internal;
using Zentevik.GALNENIA.SpeechExec.Internal.ExceptionManagement;
using Zentevik.GALNENIA.SpeechExec.Internal.Logging;
using Zentevik.GALNENIA.SpeechExec.Internal.SELogging;

namespace Zentevik.GALNENIA.SpeechExec
{
	/// <summary>
	/// Trace class.
	/// </summary>
	[ExcludeFromCodeCoverage]
	internal class Trace
	{
		#region Constants

		#endregion

		#region Static

		// logger interface to the underlying logging service
		private static ILog ModuleLogger = null;

		/// <summary>
		/// Static constructor
		/// </summary>
		static Trace()
		{
			// The logger is fetched before the try block, so it is set even when building the
			// banner fails.
			ModuleLogger = Logger.GetLogger(typeof(Trace).Assembly.GetName().Name);
			try
			{
				Assembly asm = Assembly.GetEntryAssembly();
				// GetEntryAssembly returns null when no managed entry point started the process,
				// for example when unmanaged code hosts it; the executing assembly is used in that
				// case.
				asm = asm ?? Assembly.GetExecutingAssembly();
				if (asm != null)
				{
					AssemblyName name = asm.GetName();
					m_sStartupInfo = Environment.NewLine
					+ "*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-" + Environment.NewLine
					+ "Entry assembly: " + name.Name + Environment.NewLine
					+ "File version  : " + name.Version + $"{Environment.NewLine}OS            : {Environment.OSVersion}, {OSFriendlyNameHelper.FriendlyName}"
					+ GetSensitiveInformation()
					+ $"{Environment.NewLine}DPI scaling   : {(int)(DpiHelper.GetScaleFactor(false) * 100)}%" + Environment.NewLine
					+ "*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-*-\n";
				}
			}
			catch
			{
				// Complete silence - the application has to function even if logging doesn't...
			}
		}

		#endregion

		#region Public functions

		#region Logging
		// starup info cached because log file is initialized after the startup info has been logged
		private static string m_sStartupInfo = "";

		private static string GetSensitiveInformation()
		{
			return Environment.NewLine + "Workstation   : " + Environment.MachineName + Environment.NewLine + "User name     : " + Environment.UserDomainName + @"\" + Environment.UserName;
		}

		/// <summary>
		/// Log the supplied message at Info level
		/// </summary>
		/// <param name="message">Message to be logged</param>
		internal static void Log(string message)
		{
			// Writes an Info-level entry, with the banner first if it has not yet been written.
			if (ModuleLogger != null && ModuleLogger.IsInfoEnabled)
			{
				innerLogStartupInfo();
				innerLogInfo(message);
			}
		}

		/// <summary>
		/// Log calls to be used from a function
		/// </summary>
		/// <param name="functionName">Function caller name</param>
		/// <param name="message">Trace message</param>
		internal static void LogC(string message, [System.Runtime.CompilerServices.CallerMemberName] string functionName = "")
		{
			if (ModuleLogger != null && ModuleLogger.IsInfoEnabled)
			{
				innerLogStartupInfo();
				// Called from a method named Start, LogC("ready") writes "Start - ready".
				innerLogInfo(functionName + " - " + message);
			}
		}

		/// <summary>
		/// Log function start call to be called from a function
		/// </summary>
		/// <param name="functionName">Function caller name</param>
		internal static void LogCBegin([System.Runtime.CompilerServices.CallerMemberName] string functionName = "")
		{
			if (ModuleLogger != null && ModuleLogger.IsInfoEnabled)
			{
				innerLogStartupInfo();
				// Writes "<caller> - BEGIN", and the matching LogCEnd below writes "<caller> -
				// END".
				innerLogInfo(functionName + " - " + "BEGIN");
			}
		}

		/// <summary>
		/// Log function end call to be called from a function
		/// </summary>
		/// <param name="functionName">Function caller name</param>
		internal static void LogCEnd([System.Runtime.CompilerServices.CallerMemberName] string functionName = "")
		{
			if (ModuleLogger != null && ModuleLogger.IsInfoEnabled)
			{
				innerLogStartupInfo();
				innerLogInfo(functionName + " - " + "END");
			}
		}

		/// <summary>
		/// Log the return value of a function, to be called from that function
		/// </summary>
		/// <param name="message">Return value to be logged</param>
		internal static T LogCWithReturnValuePrefix<T>(T message, [System.Runtime.CompilerServices.CallerMemberName] string functionName = "")
		{
			// Returns the value unchanged, so it can wrap a return expression: return
			// Trace.LogCWithReturnValuePrefix(5) inside Start logs "Start return value: 5" and
			// returns 5, and it still returns 5 when logging is off.
			if (ModuleLogger != null && ModuleLogger.IsInfoEnabled)
			{
				innerLogStartupInfo();
				innerLogInfo(string.Format("{0} return value: {1}", functionName, message));
			}

			return message;
		}

		/// <summary>
		/// Log the return value of a function at Debug level, to be called from that function
		/// </summary>
		/// <param name="message">Return value to be logged</param>
		internal static void LogDebugCWithReturnValuePrefix<T>(T message, [System.Runtime.CompilerServices.CallerMemberName] string functionName = "")
		{
			// Same message at Debug level, but this one returns nothing, so it cannot wrap a
			// return expression.
			if (ModuleLogger != null && ModuleLogger.IsDebugEnabled)
			{
				innerLogStartupInfo();
				innerLogDebug(string.Format("{0} return value: {1}", functionName, message));
			}
		}

		private static void innerLogStartupInfo()
		{
			// The static flag is set before the write, so the banner is tried at most once even if
			// the write fails.
			if (StartupTimeLogFlag.AssemblyInfoHasBeenLogged)
			{
				return;
			}

			StartupTimeLogFlag.AssemblyInfoHasBeenLogged = true;
			if (ModuleLogger != null)
			{
				// The banner is written at Fatal level.
				ModuleLogger.Fatal(m_sStartupInfo);
			}
		}

		private static void innerLogInfo(string message)
		{
			if (ModuleLogger != null)
			{
				ModuleLogger.Info(message);
			}
		}

		private static void innerLogDebug(string message)
		{
			if (ModuleLogger != null)
			{
				ModuleLogger.Debug(message);
			}
		}

		/// <summary>
		/// Logs a message to the UserLog at level Information
		/// </summary>
		/// <param name="message">message to log</param>
		internal static void LogUsage(string message)
		{
			// Controlled by the logger's separate usage-log switch rather than by the Info level,
			// but it still triggers the banner.
			if (ModuleLogger != null && ModuleLogger.IsUsageLogEnabled)
			{
				innerLogStartupInfo();
				ModuleLogger.UsageLog(message);
			}
		}

		/// <summary>
		/// Check whether is is enabled
		/// </summary>
		/// <returns>True to indecate that logging is enaled, false otherwise</returns>
		internal static bool IsLogEnabled()
		{
			// Reports only the Info level, so Debug or Error can be on while this returns false.
			if (ModuleLogger == null || !ModuleLogger.IsInfoEnabled)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Log warning message
		/// </summary>
		/// <param name="message">Destination error message</param>
		internal static void LogWarning(string message)
		{
			// Unlike the other writers, this method does not trigger the startup banner.
			if (ModuleLogger != null && ModuleLogger.IsWarnEnabled)
			{
				ModuleLogger.Warn(message);
			}
		}

		/// <summary>
		/// Log error as string
		/// </summary>
		/// <param name="functionName">Function caller name</param>
		/// <param name="exception">Exception to be reported</param>
		internal static void LogErrorC(Exception exception, [System.Runtime.CompilerServices.CallerMemberName] string functionName = "")
		{
			// A null exception logs "<no error message provided>" and then no exception details.
			string strMessage = exception?.Message ?? "<no error message provided>";
			LogErrorC(strMessage, exception, functionName);
		}

		/// <summary>
		/// Log error as string from a function
		/// </summary>
		/// <param name="functionName">Function caller name</param>
		/// <param name="message">Destination message</param>
		/// <param name="exception">Exception to be reported</param>
		internal static void LogErrorC(string message, Exception exception = null, [System.Runtime.CompilerServices.CallerMemberName] string functionName = "")
		{
			// When the logger is missing or Error is off, only the bare message reaches
			// Logger.LogError, and the caller's name and the exception details are dropped.
			if (ModuleLogger != null && ModuleLogger.IsErrorEnabled)
			{
				innerLogStartupInfo();
				ModuleLogger.Error(functionName + " - " + message);
				if (exception != null)
				{
					ModuleLogger.Error(ExceptionManager.ExceptionString(exception));
				}
			}
			else
			{
				Logger.LogError(message);
			}
		}

		/// <summary>
		/// Log error message
		/// </summary>
		/// <param name="message">Destination error message</param>
		internal static void LogError(string message, Exception exception = null)
		{
			// Same fallback as LogErrorC but without the caller prefix; when present, the
			// exception text goes out as a second Error entry after the message.
			if (ModuleLogger != null && ModuleLogger.IsErrorEnabled)
			{
				innerLogStartupInfo();
				ModuleLogger.Error(message);
				if (exception != null)
				{
					ModuleLogger.Error(ExceptionManager.ExceptionString(exception));
				}
			}
			else
			{
				Logger.LogError(message);
			}
		}

		/// <summary>
		/// Check whether is Error is enabled
		/// </summary>
		/// <returns>True to indicate that Error logging is enaled, false otherwise</returns>
		internal static bool IsLogErrorEnabled()
		{
			if (ModuleLogger == null || !ModuleLogger.IsErrorEnabled)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// InitLog application error
		/// </summary>
		/// <param name="ex">exception description</param>
		internal static void LogError(Exception ex)
		{
			// Logs the exception text formatted by ExceptionManager; on the fallback path the
			// exception object itself is passed to Logger.LogError.
			if (ModuleLogger != null && ModuleLogger.IsErrorEnabled)
			{
				innerLogStartupInfo();
				ModuleLogger.Error(ExceptionManager.ExceptionString(ex));
			}
			else
			{
				Logger.LogError(ex);
			}
		}

		/// <summary>
		/// Logs a function call
		/// </summary>
		/// <param name="ClassName">Class name</param>
		/// <param name="functionName">The name of the function/method that is called</param>
		/// <param name="argumentFormat">format string for arguments</param>
		/// <param name="args">A sting.Format compatible list of arguments that will be logged</param>
		internal static void LogEnter(string ClassName, string functionName, string argumentFormat, params object[] args)
		{
			if (ModuleLogger != null && ModuleLogger.IsDebugEnabled)
			{
				innerLogStartupInfo();
				var strArgs = "";

				try
				{
					// A format error, for example "{1}" with only one argument, is printed to the
					// debug output and the console, and the entry is still written with empty
					// arguments.
					strArgs = string.Format(argumentFormat ?? "", args);
				}
				catch (Exception localException)
				{
					System.Diagnostics.Debug.Print(localException.ToString());	// output in the Output window of your IDE
					Console.WriteLine(localException.ToString());	// for TestLab
				}
				try
				{
					// Produces "ClassName.functionName(args)"; for example,
					// LogEnter("InputFolderHelper", "CheckFolderExists", "{0}", path) gives
					// "InputFolderHelper.CheckFolderExists(<path>)".
					ModuleLogger.Debug(string.Format("{0}.{1}({2})", ClassName, functionName, strArgs));
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Logs a function call
		/// </summary>
		/// <param name="loggedParameterInfo">Parameter information to be logged</param>
		/// <param name="ClassName">Class the currently processed function/method belongs to</param>
		/// <param name="functionName">The name of the function/method that is called</param>
		internal static void LogEnterC(string loggedParameterInfo = "", string ClassName = "", [System.Runtime.CompilerServices.CallerMemberName] string functionName = "")
		{
			if (ModuleLogger != null && ModuleLogger.IsDebugEnabled)
			{
				innerLogStartupInfo();
				try
				{
					// With the default ClassName the entry starts with a dot, as in ".Start(x=1)".
					ModuleLogger.Debug(string.Format("{0}.{1}({2})", ClassName, functionName, loggedParameterInfo));
				}
				catch
				{
					// Complete silence - the application has to function even if logging doesn't...
				}
			}
		}

		/// <summary>
		/// Logs a function call
		/// </summary>
		/// <param name="ClassName">Class name</param>
		/// <param name="functionName">The name of the function/method that is called</param>
		internal static void LogEnter(string ClassName, string functionName)
		{
			if (ModuleLogger != null && ModuleLogger.IsDebugEnabled)
			{
				innerLogStartupInfo();
				// This is the two-argument form that InputFolderHelper uses, writing for example
				// "InputFolderHelper.CheckFolderExists()".
				ModuleLogger.Debug(string.Format("{0}.{1}()", ClassName, functionName));
			}
		}

		/// <summary>
		/// Logs a function return
		/// </summary>
		/// <param name="ClassName">Class name</param>
		/// <param name="functionName">The name of the function/method that is called</param>
		/// <param name="argumentFormat">format string for arguments</param>
		/// <param name="args">A sting.Format compatible list of arguments that will be logged</param>
		internal static void LogReturn(string ClassName, string functionName, string argumentFormat = null, params object[] args)
		{
			if (ModuleLogger != null && ModuleLogger.IsDebugEnabled)
			{
				innerLogStartupInfo();
				try
				{
					var strArgs = "";

					try
					{
						// Same formatting and error handling as LogEnter, so a return entry has
						// the same ClassName.functionName(args) shape.
						strArgs = string.Format(argumentFormat ?? "", args);
					}
					catch (Exception localException)
					{
						System.Diagnostics.Debug.Print(localException.ToString());	// output in the Output window of your IDE
						Console.WriteLine(localException.ToString());	// for TestLab
					}

					ModuleLogger.Debug(string.Format("{0}.{1}({2})", ClassName, functionName, strArgs));
				}
				catch
				{
					// Complete silence - the application has to function even if logging doesn't...
				}
			}
		}

		/// <summary>
		/// Log debug message
		/// </summary>
		/// <param name="format">message format</param>
		/// <param name="args">message args</param>
		internal static void LogDebug(string format, params object[] args)
		{
			if (ModuleLogger != null && ModuleLogger.IsDebugEnabled)
			{
				innerLogStartupInfo();
				// Without arguments the text is written as it is, so a message containing braces
				// never goes through string.Format; with arguments, the call in
				// GetSRJobsRootFolder logs "GetSRJobsRootFolder returns: <path>".
				if (args.Length != 0)
				{
					ModuleLogger.Debug(string.Format(format, args));
				}
				else
				{
					ModuleLogger.Debug(format);
				}
			}
		}

		/// <summary>
		/// Log debug message
		/// </summary>
		/// <param name="ex">exception to be dumped in log</param>
		internal static void LogDebug(Exception ex)
		{
			if (ModuleLogger != null && ModuleLogger.IsDebugEnabled)
			{
				innerLogStartupInfo();
				// Writes the whole exception through ExceptionManager at Debug level;
				// CheckFolderExists uses this for checks that throw.
				ModuleLogger.Debug(ExceptionManager.ExceptionString(ex));
			}
		}
		#endregion

		#region Exception Handling
		/// <summary>
		/// Publishes an exception
		/// </summary>
		/// <remarks>The published exceptions will be subjected to the behavior that is configied for the respective exceptions they are point to (under xxx.exe.config)</remarks>
		/// <param name="exception">Exception under published</param>
		internal static void PublishException(Exception exception)
		{
			// There is no level check or banner here; publishing is left entirely to
			// ExceptionManager.
			ExceptionManager.Publish(exception);
		}
		#endregion

		#endregion
	}
}
