/*
 * Stand-in for the product's settings assembly (Zentevik.GALNENIA.SpeechExec.Common), which can't
 * be had: SEERoot from the registry, the group settings paths below it, and the repository's
 * telemetry flag. Only the members that SEESRServerCommon calls.
 */
using System.IO;
using Microsoft.Win32;
using Zentevik.GALNENIA.SpeechExec.Common.GroupSettings;
using Zentevik.GALNENIA.SpeechExec.Common.SystemSettings;

namespace Zentevik.GALNENIA.SpeechExec.Common.SystemSettings
{
	public enum WorklistAppType
	{
		Common
	}

	public enum enWorklistUserRoleEnum
	{
		WorklistUserRole_All
	}

	public class CommonRegistrySettings
	{
		private const string SpeechExecKeyName = @"HKEY_LOCAL_MACHINE\SOFTWARE\Zentevik\SpeechExec";

		public static CommonRegistrySettings CommonInstance { get; private set; }

		public string SEERoot { get; private set; }

		/// <summary>
		/// Reads SEERoot from the registry; the stand-in needs none of the options.
		/// </summary>
		public static void initialize(bool writable, WorklistAppType appType, enWorklistUserRoleEnum userRole, bool live)
		{
			CommonInstance = new CommonRegistrySettings
			{
				SEERoot = Registry.GetValue(SpeechExecKeyName, "SEERoot", null) as string
			};
		}
	}
}

namespace Zentevik.GALNENIA.SpeechExec.Common.SystemSettings.Enterprise
{
	public class ReadOnlyRepositorySettings
	{
		public ReadOnlyRepositorySettings(string seeRoot)
		{
			string telemetryEnabled;
			UserSettings.SettingsFile.Read(GroupSettingsManager.GetSystemDefaultSettingsFile(seeRoot))
				.TryGetValue("TE", out telemetryEnabled);
			TE = telemetryEnabled != null && bool.Parse(telemetryEnabled);
		}

		public bool TE { get; private set; }
	}
}

namespace Zentevik.GALNENIA.SpeechExec.Common.GroupSettings
{
	public class GroupSettingsManager
	{
		public static GroupSettingsManager I { get; private set; }

		public string SystemDefaultSettingsFile { get; private set; }
		public string DictPropConfigFile { get; private set; }
		public string SupportedAudioFormatsFile { get; private set; }
		public string CentralUserConfigDirectoryPath { get; private set; }

		public static void Initialize()
		{
			var seeRoot = CommonRegistrySettings.CommonInstance.SEERoot;
			I = new GroupSettingsManager
			{
				SystemDefaultSettingsFile = GetSystemDefaultSettingsFile(seeRoot),
				DictPropConfigFile = Path.Combine(GetConfigDirectoryPath(seeRoot), "DictPropConfig.xml"),
				SupportedAudioFormatsFile = Path.Combine(GetConfigDirectoryPath(seeRoot), "SupportedAudioFormats.xml"),
				CentralUserConfigDirectoryPath = GetUsersDirectoryPath(seeRoot)
			};
		}

		internal static string GetConfigDirectoryPath(string seeRoot)
		{
			return Path.Combine(seeRoot, "ServerConfig", "Config");
		}

		internal static string GetUsersDirectoryPath(string seeRoot)
		{
			return Path.Combine(seeRoot, "ServerConfig", "Users");
		}

		internal static string GetSystemDefaultSettingsFile(string seeRoot)
		{
			return Path.Combine(GetConfigDirectoryPath(seeRoot), "SystemDefaultSettings.xml");
		}
	}
}

namespace Zentevik.GALNENIA.SpeechExec.Common
{
	public class AppType
	{
		public static AppType I { get; } = new AppType();

		/// <summary>
		/// The stand-in's settings don't depend on the application type, so there is nothing to record.
		/// </summary>
		public void SetAppTypeAndRoleForCommon(WorklistAppType appType, bool isServer, bool isCommon)
		{
		}
	}

	public static class SpeechExecEnvironment
	{
		/// <summary>
		/// GroupSettingsManager already gives these paths to every stand-in that reads them, so there
		/// is nothing to record.
		/// </summary>
		public static void initialize(string systemDefaultSettingsFile, string dictPropConfigFile,
			string supportedAudioFormatsFile, string centralUserConfigDirectoryPath, string userName)
		{
		}
	}
}
