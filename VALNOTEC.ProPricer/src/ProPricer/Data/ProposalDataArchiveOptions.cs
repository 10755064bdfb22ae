/*
 * Combinable archive flags; DeleteAfter | Lock, for instance, stores 5.
 */
using System;

namespace VALNOTEC.ProPricer.Data {
	[Serializable]
	[Flags]
	internal enum ProposalDataArchiveOptions: Byte {
		None = 0,
		DeleteAfter = 1,
		IncludeFolders = 2,
		Lock = 4,
		IncludeFullTablesAndLibraries = 8,
	}
}
