/*
 * Runs startup checks supplied as delegates and logs their outcomes. Blocking checks run one after
 * another and are timed; they stop at the first failure, decide a true or false result, and also
 * send failures to the event log. Non-blocking checks each append any number of results to one
 * shared list; they all run and are only logged.
 */
using Zentevik.GALNENIA.SpeechExec;
using SEESRServerCommon.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SEESRServerCommon.Server.Helpers
{
	public class PreconditionsHelper
	{
		public PreconditionsHelper()
		{
			Trace.LogEnter("PreconditionsHelper", "PreconditionsHelper");
		}

		public bool CheckBlockingPreconditions(EventLogger eventLogger, Func<SRServerPrecondition>[] stepFunctions)
		{
			Trace.LogEnter("PreconditionsHelper", "CheckBlockingPreconditions");

			var preconditions = CollectBlockingPreconditions(stepFunctions);

			foreach (var p in preconditions)
			{
				// Produces, for example, "FAILURE: <name> [Start:<time> End:<time>]", with times
				// given to the millisecond.
				var message = p.Status.ToString().ToUpper() + ": " + p.Name + " [Start:" + p.StartTime.ToString("yyyy-MM-dd HH:mm:ss.fff") + " End:" + p.EndTime.ToString("yyyy-MM-dd HH:mm:ss.fff") + "]";

				if (p.Exception != null)
				{
					message += "\n\n" + p.Exception.ToString();
				}

				Trace.LogUsage(message);

				if (p.Status == PreconditionStatus.Failure && eventLogger != null)
				{
					eventLogger.LogError(message);
				}
			}

			// Collection stops at the first failure, so only the last entry can be a failure; an
			// empty step array returns true.
			if (preconditions.Any(x => x.Status == PreconditionStatus.Failure))
			{
				return false;
			}

			return true;
		}

		public void CheckNonBlockingPreconditions(Action<List<SRServerPrecondition>>[] stepFunctions)
		{
			Trace.LogEnter("PreconditionsHelper", "CheckNonBlockingPreconditions");

			var preconditions = CollectNonBlockingPreconditions(stepFunctions);

			foreach (var p in preconditions)
			{
				Trace.LogUsage(p.Status.ToString().ToUpper() + ": " + p.Name);

				if (p.Exception != null)
				{
					Trace.LogError(p.Exception.ToString());
				}
			}
		}

		private SRServerPrecondition[] CollectBlockingPreconditions(Func<SRServerPrecondition>[] stepFunctions)
		{
			Trace.LogEnter("PreconditionsHelper", "CollectBlockingPreconditions");

			var preconditions = new List<SRServerPrecondition>();

			foreach (Func<SRServerPrecondition> step in stepFunctions)
			{
				var startTime = DateTime.Now;
				// Each step must return a non-null result, because its times are set right after
				// the call.
				var c = step.Invoke();
				c.StartTime = startTime;
				c.EndTime = DateTime.Now;

				preconditions.Add(c);

				if (c.Status == PreconditionStatus.Failure)
				{
					break;
				}
			}

			return preconditions.ToArray();
		}

		private SRServerPrecondition[] CollectNonBlockingPreconditions(Action<List<SRServerPrecondition>>[] stepFunctions)
		{
			Trace.LogEnter("PreconditionsHelper", "CollectNonBlockingPreconditions");

			var preconditions = new List<SRServerPrecondition>();

			foreach (Action<List<SRServerPrecondition>> step in stepFunctions)
			{
				// All steps share the same list and can see earlier results. An exception thrown
				// by a step is not caught here and skips the remaining steps. StartTime and
				// EndTime stay at their default values.
				step.Invoke(preconditions);
			}

			return preconditions.ToArray();
		}
	}
}
