/*
 * Exercises the SR job folder helpers on fresh temp paths: the jobs root must exist before job
 * folders are made under it, each job folder is expected to be new and have a six-character name,
 * and root creation must answer false instead of throwing.
 */
using System.IO;
using SEESRServerCommon.Server.Helpers;
using Xunit;

namespace SEESRServerCommon.Tests
{
	public class InputFolderHelperTests
	{
		[Fact]
		public void TryToCreateSRJobFolder_GivesTwoDifferentNewFoldersUnderTheJobsRoot()
		{
			var jobsRoot = InputFolderHelper.GetSRJobsRootFolder(TestSEERoot.NewTempFolderPath());
			Assert.True(InputFolderHelper.TryToCreateSRJobsRootFolder(jobsRoot));

			var first = InputFolderHelper.TryToCreateSRJobFolder(jobsRoot);
			var second = InputFolderHelper.TryToCreateSRJobFolder(jobsRoot);

			Assert.NotEqual(first, second);
			Assert.All(new[] { first, second }, folder =>
			{
				Assert.True(Directory.Exists(folder));
				Assert.StartsWith(jobsRoot, folder);
				Assert.Equal(6, Path.GetFileName(folder).Length);
			});
		}

		[Fact]
		public void TryToCreateSRJobsRootFolder_IsFalseWhereTheFolderCannotBeMade()
		{
			var file = TestSEERoot.NewTempFolderPath();
			// A plain file at this path blocks any subfolder beneath it.
			File.WriteAllText(file, "");

			Assert.False(InputFolderHelper.TryToCreateSRJobsRootFolder(Path.Combine(file, "SRJobs")));
		}
	}
}
