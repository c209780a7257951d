/*
 * Makes a SEERoot in a new temp folder, in the layout of the stand-ins, registers it in the registry
 * and gives the current user a profile with the given settings. The tests share the registry and
 * the library's singletons, so they run one at a time.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Microsoft.Win32;
using SEESRServerCommon.Logging;
using SEESRServerCommon.Server.Helpers;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SEESRServerCommon.Tests
{
	internal static class TestSEERoot
	{
		public static string Create(params (string ID, string Value)[] userSettings)
		{
			var seeRoot = Path.Combine(Path.GetTempPath(), "SEERoot-" + Guid.NewGuid().ToString("N"));
			var configFolder = Directory.CreateDirectory(Path.Combine(seeRoot, "ServerConfig", "Config")).FullName;
			Directory.CreateDirectory(Path.Combine(seeRoot, "ServerConfig", "Users"));
			WriteSettings(Path.Combine(configFolder, "SystemDefaultSettings.xml"), ("TE", "true"));
			File.WriteAllText(Path.Combine(configFolder, "DictPropConfig.xml"),
				"<DictPropConfig><DictationProperty ID=\"Author\"/><DictationProperty ID=\"SRStatus\"/></DictPropConfig>");
			WriteSettings(ProfilePath(seeRoot), userSettings);
			Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Zentevik\SpeechExec", "SEERoot", seeRoot);
			return seeRoot;
		}

		/// <summary>
		/// Creates a SEERoot and runs the common blocking preconditions on it, as a server does.
		/// </summary>
		public static string Start(params (string ID, string Value)[] userSettings)
		{
			var seeRoot = Create(userSettings);
			Assert.True(CheckCommonPreconditions());
			return seeRoot;
		}

		public static bool CheckCommonPreconditions()
		{
			return new PreconditionsHelper().CheckBlockingPreconditions(new EventLogger(), new CommonPreconditions().GetCommonPreconditionFunctions());
		}

		public static string ProfilePath(string seeRoot)
		{
			return Path.Combine(seeRoot, "ServerConfig", "Users", CommonPreconditions.GetWindowsUserName() + ".xml");
		}

		public static void WriteSettings(string fileName, params (string ID, string Value)[] settings)
		{
			new XElement("Settings", settings.Select(s => new XElement("Setting", new XAttribute("ID", s.ID), s.Value))).Save(fileName);
		}

		public static string ProfileList(params XElement[] profiles)
		{
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(new XElement("Profiles", profiles).ToString()));
		}

		public static string NewTempFolderPath()
		{
			return Path.Combine(Path.GetTempPath(), "SEESRTest-" + Guid.NewGuid().ToString("N"));
		}
	}
}
