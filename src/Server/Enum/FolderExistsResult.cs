/*
 * Three outcomes of a folder check; NotExists only negates Exists, so it is true for both
 * NotExistsQueried and FailedToQuery.
 */
namespace SEESRServerCommon.Server.Enum
{
	internal enum FolderExistsResult
	{
		ExistsQueried,
		NotExistsQueried,
		FailedToQuery
	}

	internal static class FolderExistsResultExtensions
	{
		internal static bool Exists(this FolderExistsResult result)
		{
			return result == FolderExistsResult.ExistsQueried;
		}

		internal static bool NotExists(this FolderExistsResult result)
		{
			return !result.Exists();
		}
	}
}
