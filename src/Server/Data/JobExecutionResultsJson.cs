/*
 * Holds the single integer return value of an executed job.
 */
namespace SEESRServerCommon.Server.Data
{
	public class JobExecutionResultsJson
	{
		public int RealReturnValue { get; set; }
	}
}
