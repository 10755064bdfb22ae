using System;

namespace VALNOTEC.ProPricer.Data.Core
{
	/// <summary>
	/// What a server command does, as reported to the listeners of data server actions.
	/// </summary>
	public enum DataServerActionType : Byte
	{
		Other              = 0,
		LoadData           = 1,
		OpenProposal       = 2,
		CheckUsage         = 3,
		ApplyModifications = 4,
	}
}
