/*
 * Pairs a job's parameter object with a file path string.
 */
namespace SEESRServerCommon.Server.Data
{
	public class SpeechKitSRJob
	{
		public SpeechKitSRJobParams JsonObject { get; set; }
		public string JsonFilePath { get; set; }
	}
}
