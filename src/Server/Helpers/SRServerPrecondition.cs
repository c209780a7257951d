/*
 * Holds the result of one startup check: its name, status and optional exception, fixed at
 * construction, plus start and end times that PreconditionsHelper stamps around the check.
 */
using System;

namespace SEESRServerCommon.Server.Helpers
{
	public enum PreconditionStatus
	{
		/// <summary>
		/// Failure is zero, so default(PreconditionStatus) is Failure.
		/// </summary>
		Failure = 0,
		Success = 1,
	}

	public class SRServerPrecondition
	{
		public string Name { get; private set; }
		public PreconditionStatus Status { get; private set; }
		public Exception Exception { get; private set; }
		public DateTime StartTime { get; set; }
		public DateTime EndTime { get; set; }

		public SRServerPrecondition(string name, PreconditionStatus status, Exception exception = null)
		{
			Name = name;
			Status = status;
			Exception = exception;
		}
	}
}
