/*
 * An exception type with only a parameterless constructor, so it carries no message of its own.
 */
using System;

namespace SEESRServerCommon.Server.Exceptions
{
	public class PreconditionFailedException : Exception
	{
		public PreconditionFailedException()
		{

		}
	}
}
