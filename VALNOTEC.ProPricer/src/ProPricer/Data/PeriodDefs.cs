using System;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Data.Core;

namespace VALNOTEC.ProPricer.Data {
	/// <summary>Defines period types for schedule table period definitions.</summary>
	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum PeriodType: Byte {
		/// <summary>Gregorian Calendar.</summary>
		Calendar,
		/// <summary>Fiscal Calendar.</summary>
		Fiscal,
	}

	/// <summary>Defines supported units for schedule table period definitions.</summary>
	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum PeriodUnit: Byte {
		/// <summary>No unit specified.</summary>
		Undefined = 0,
		/// <summary>Supports a calendar year.</summary>
		Year = 1,
		/// <summary>Supports a fiscal year.</summary>
		FiscalYear = 2,
		/// <summary>Supports a calendar quarter.</summary>
		Quarter = 3,
		/// <summary>Supports a calendar month.</summary>
		Month = 4,
	}
}
