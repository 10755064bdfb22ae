/*
 * Serializable record of a user name and a duration that only code inside its assembly can set.
 */
using System;

namespace VALNOTEC.ProPricer.Data
{
	[Serializable]
	public sealed class ConcurrentUsageInfo
	{
		internal ConcurrentUsageInfo()
		{
		}


		public String UserName { get; internal set; }

		public TimeSpan Duration { get; internal set; }
	}
}
