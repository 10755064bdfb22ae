using System;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Data.Core;

namespace VALNOTEC.ProPricer.Data {
	/// <summary>
	/// The one-character delimiters a system setting may use. The setting stores the delimiter's
	/// display text, not the number, so the members keep the names of their display keys
	/// ("ASCIIDelimeters_&lt;name&gt;"), spelling included.
	/// </summary>
	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum ASCIIDelimeters {
		asteriks,
		circ,
		colon,
		plus,
		smalltilde,
	}
}
