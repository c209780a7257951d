/*
 * The start and stop contract that a service implementation provides.
 */
namespace SEESRServerCommon.Server
{
	public interface ISRServiceFunctionality
	{
		void Start();
		void Stop();
	}
}
