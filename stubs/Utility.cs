/*
 * Stand-in for the product's utility and shared assemblies (Zentevik.GALNENIA.SpeechExec.Common
 * .Enums, .Utility and .Shared), which can't be had: only the members that SEESRServerCommon calls,
 * each doing the plain real thing on the file system.
 */
using System;
using System.Globalization;
using System.IO;
using Zentevik.GALNENIA.SpeechExec.Common.Enums;
using Zentevik.GALNENIA.SpeechExec.Common.GroupSettings;

namespace Zentevik.GALNENIA.SpeechExec.Common.Enums
{
	/// <summary>
	/// Levels of subfolders below a watched folder; the value is the setting's number.
	/// </summary>
	public enum FileSystemWatcherSubfolderHierarchyLevelsEnum
	{
	}

	public enum SEERootDirElementEnum
	{
	}

	public enum FileExistsCheckMethod
	{
		NetFramework
	}
}

namespace Zentevik.GALNENIA.SpeechExec.Common.Utility
{
	public static class DirectoryHelper
	{
		public static bool CommonFastFileExists(string fileName, FileExistsCheckMethod checkMethod)
		{
			return File.Exists(fileName);
		}
	}

	public static class SEERootDirHelper
	{
		/// <summary>
		/// Throws when SEERoot, its ServerConfig/Config or its ServerConfig/Users folder is missing, whatever
		/// element and flags are asked for.
		/// </summary>
		public static void ValidateSEERootDirectoryElement(string seeRoot, SEERootDirElementEnum element, int checkFlags)
		{
			foreach (var folder in new[] { seeRoot, GroupSettingsManager.GetConfigDirectoryPath(seeRoot), GroupSettingsManager.GetUsersDirectoryPath(seeRoot) })
			{
				if (!Directory.Exists(folder))
				{
					throw new DirectoryNotFoundException("SEERoot folder not found: " + folder);
				}
			}
		}
	}

	public static class NumberHelper
	{
		public static string intToInnerString(int value)
		{
			return value.ToString(CultureInfo.InvariantCulture);
		}
	}
}

namespace Zentevik.GALNENIA.SpeechExec.Shared
{
	public static class InputFolderValidator
	{
		/// <summary>
		/// False for an empty or missing folder, else true when a probe file can be written and
		/// deleted there.
		/// </summary>
		public static bool CheckInputFolderValidity(string folderPath)
		{
			if (string.IsNullOrEmpty(folderPath) || !Directory.Exists(folderPath))
			{
				return false;
			}

			var probeFile = Path.Combine(folderPath, Path.GetRandomFileName());
			try
			{
				File.WriteAllText(probeFile, "");
				File.Delete(probeFile);
				return true;
			}
			catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
			{
				return false;
			}
		}
	}
}
