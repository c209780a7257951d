/*
 * Creates the working folders for recognition jobs: a fixed jobs root below a given Windows folder
 * and, inside that root, one folder per job with a random six-character name. Every existence
 * check goes through CheckFolderExists, whose three-way result lets callers tell a missing folder
 * from a check that could not be made. Every creation goes through TryToCreateFolderSafe, which
 * turns exceptions into false.
 */
using Zentevik.GALNENIA.SpeechExec;
using SEESRServerCommon.Server.Enum;
using System;
using System.IO;
using System.Reflection;

namespace SEESRServerCommon.Server.Helpers
{
	public class InputFolderHelper
	{
		public static string GetSRJobsRootFolder(string windowsRootFolderPath)
		{
			Trace.LogEnter("InputFolderHelper", "GetSRJobsRootFolder");

			// If the argument is empty, Path.Combine returns the relative subpath unchanged.
			var retVal = Path.Combine(windowsRootFolderPath, "Zentevik Speech\\SRServer\\SRJobs");
			Trace.LogDebug("{0} returns: {1}", MethodBase.GetCurrentMethod().Name, retVal);
			return retVal;
		}

		public static bool TryToCreateSRJobsRootFolder(string dispatchedSRJobsRootFolder)
		{
			Trace.LogEnter("InputFolderHelper", "TryToCreateSRJobsRootFolder");

			// An existing root counts as success, while a failed query returns false without any
			// attempt to create the folder.
			switch (CheckFolderExists(dispatchedSRJobsRootFolder))
			{
				case FolderExistsResult.ExistsQueried:
					return true;
				case FolderExistsResult.NotExistsQueried:
					return TryToCreateFolderSafe(dispatchedSRJobsRootFolder);
				case FolderExistsResult.FailedToQuery:
				default:
					return false;
			}
		}

		public static string TryToCreateSRJobFolder(string dispatchedSRJobsRootFolder)
		{
			Trace.LogEnter("InputFolderHelper", "TryToCreateSRJobFolder");

			// Loops until it finds a free name: a name that is already taken only leads to another
			// random try, while a failed query or a failed create returns "".
			while (true)
			{
				var dispatchedSRJobFolder = Path.Combine(dispatchedSRJobsRootFolder, GenerateJobTempFolderName());

				switch (CheckFolderExists(dispatchedSRJobFolder))
				{
					case FolderExistsResult.ExistsQueried:
						continue;
					case FolderExistsResult.NotExistsQueried:
						if (!TryToCreateFolderSafe(dispatchedSRJobFolder))
						{
							return "";
						}

						return dispatchedSRJobFolder;
					case FolderExistsResult.FailedToQuery:
					default:
						return "";
				}
			}
		}

		public static bool TryToCreateFolderSafe(string folderPath)
		{
			Trace.LogEnter("InputFolderHelper", "TryToCreateFolderSafe");

			try
			{
				// CreateDirectory also creates any missing parent folders and succeeds when the
				// folder already exists.
				Directory.CreateDirectory(folderPath);
				return true;
			}
			catch (Exception ex)
			{
				Trace.LogError(ex);
				return false;
			}
		}

		private static FolderExistsResult CheckFolderExists(string folderPath)
		{
			Trace.LogEnter("InputFolderHelper", "CheckFolderExists");

			try
			{
				if (Directory.Exists(folderPath))
				{
					return FolderExistsResult.ExistsQueried;
				}
				else
				{
					return FolderExistsResult.NotExistsQueried;
				}
			}
			catch (Exception ex)
			{
				// Any exception is logged only at debug level and is reported as FailedToQuery.
				Trace.LogDebug(ex);
			}

			return FolderExistsResult.FailedToQuery;
		}

		private static string GenerateJobTempFolderName()
		{
			Trace.LogEnter("InputFolderHelper", "GenerateJobTempFolderName");

			// GetRandomFileName returns an 8.3 name such as "k3j9x2ab.q1z", so the six characters
			// come from the eight-character base part.
			return Path.GetRandomFileName().Substring(0, 6);
		}
	}
}
