/*
 * Serializable set of password policy settings: whether enforcement is on, change period,
 * complexity, and the minimum count for each kind of character, set only within the assembly.
 */
using System;

namespace VALNOTEC.ProPricer.Data
{
	[Serializable]
	public sealed class SecurityInfo
	{
		internal SecurityInfo()
		{
		}


		public Boolean EnforcementEnabled { get; internal set; }

		public Int32 ChangePeriod { get; internal set; }

		public Boolean ApplyComplexity { get; internal set; }

		public Int32 PasswordMinLength { get; internal set; }

		public Int32 PasswordMinUpper { get; internal set; }

		public Int32 PasswordMinLower { get; internal set; }

		public Int32 PasswordMinNumber { get; internal set; }

		public Int32 PasswordMinSpecial { get; internal set; }
	}
}
