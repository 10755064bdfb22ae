/*
 * Exception that carries a LogonInfo with its message; only code in the same assembly can create
 * it.
 */
using System;

using VALNOTEC.ProPricer.General;

namespace VALNOTEC.ProPricer.Data
{
	public sealed class LogonException : ProPricerException
	{
		internal LogonException(LogonInfo info, String message) : base(message)
		{
			this.Info = info;
		}


		public LogonInfo Info { get; private set; }
	}
}
