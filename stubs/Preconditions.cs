/*
 * Stand-in for the product's Core.Extensions assembly, which can't be had: the argument check that
 * SRServerMainBase calls.
 */
using System;

namespace Zentevik.GALNENIA.SpeechExec.Core.Extensions.Preconditions
{
	public static class Precondition
	{
		public static void RequireNonZero(uint value)
		{
			if (value == 0)
			{
				throw new ArgumentOutOfRangeException(nameof(value), value, "The value must not be zero.");
			}
		}
	}
}
