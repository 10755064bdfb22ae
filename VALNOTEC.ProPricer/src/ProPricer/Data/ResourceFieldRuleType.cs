using System;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.General;

namespace VALNOTEC.ProPricer.Data {
	/// <summary>Defines the conditions that must be met by a subcontractor in order to receive the associated resource fields data.</summary>
	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum ResourceFieldRuleType: Byte {
		/// <summary>No resource field rule (the associated resource fields data is always applicable).</summary>
		None = 0,
		/// <summary>Determines the regular expression pattern that must be matched by the subcontractor source.</summary>
		Match = 1,
	}
}
