using System;

namespace VALNOTEC.ProPricer.Data.Core {
	/// <summary>
	/// Scope flags combine by bitwise OR, so a test for one operation must mask the bit rather than
	/// compare for equality.
	/// </summary>
	[Flags]
	internal enum DataScope: Int32 {
		/// <summary>
		/// Zero means no operation; a flags test against None always succeeds, so test the other
		/// bits instead.
		/// </summary>
		None   = 0,
		Create = 1,
		Read   = 2,
		Update = 4,
		/// <summary>
		/// Modify is Create | Update (1 + 4 = 5) and leaves out Read, so a Modify scope does not
		/// grant reading.
		/// </summary>
		Modify = 5,

		/// <summary>
		/// All is Create | Read | Update (1 + 2 + 4 = 7); a new operation bit must also be added
		/// here.
		/// </summary>
		All = 7,
	}

	/// <summary>Defines data container selector values.</summary>
	[Serializable]
	[Flags]
	public enum CoreDataFlags: Int32 {
		/// <summary>Specifies entity master data.</summary>
		Master = 1,
		/// <summary>Specifies type-specific resource fields.</summary>
		ResourceFields = 2,
		/// <summary>Specifies type-specific proposal resource fields.</summary>
		PrpResourceFields = 4,
		/// <summary>Specifies spread info for budget adjustments.</summary>
		SpreadInfo = 8,
		/// <summary>Specifies access tags.</summary>
		AccessTags = 16,

		/// <summary>Specifies master data selector 1.</summary>
		Master1 = 65536,
		/// <summary>Specifies master data selector 2.</summary>
		Master2 = 131072,
		/// <summary>Specifies master data selector 3.</summary>
		Master3 = 262144,
		/// <summary>Specifies master data selector 4.</summary>
		Master4 = 524288,
		/// <summary>Specifies master data selector 5.</summary>
		Master5 = 1048576,
		/// <summary>Specifies master data selector 6.</summary>
		Master6 = 2097152,
		/// <summary>Specifies master data selector 7.</summary>
		Master7 = 4194304,
		/// <summary>Specifies master data selector 8.</summary>
		Master8 = 8388608,

		/// <summary>Specifies entity detail data.</summary>
		Detail = 256,
		/// <summary>Specifies custom fields for all entities in hierarchy.</summary>
		CustomFields = 512,
		/// <summary>Specifies period distribution for budgets and tables.</summary>
		Distribution = 1024,
		/// <summary>Specifies exchange rates data used with fiscal year periods.</summary>
		FYFactors = 2048,

		/// <summary>Specifies detail data selector 1.</summary>
		Detail1 = 16777216,
		/// <summary>Specifies detail data selector 2.</summary>
		Detail2 = 33554432,
		/// <summary>Specifies detail data selector 3.</summary>
		Detail3 = 67108864,
		/// <summary>Specifies detail data selector 4.</summary>
		Detail4 = 134217728,
		/// <summary>Specifies detail data selector 5.</summary>
		Detail5 = 268435456,
		/// <summary>Specifies detail data selector 6.</summary>
		Detail6 = 536870912,
		/// <summary>Specifies detail data selector 7.</summary>
		Detail7 = 1073741824,
		/// <summary>Specifies detail data selector 8.</summary>
		Detail8 = unchecked((int)0x80000000),

		/// <summary>Specifies nothing.</summary>
		None = 0,
		/// <summary>Specifies all master data.</summary>
		AllMaster = Master1 | Master2 | Master3 | Master4 | Master5 | Master6 | Master7 | Master8
		 | 0x000000FF,
		/// <summary>Specifies all detail data.</summary>
		AllDetail = Detail1 | Detail2 | Detail3 | Detail4 | Detail5 | Detail6 | Detail7 | Detail8
		 | 0x0000FF00,
		/// <summary>Specifies everything.</summary>
		All = unchecked((int)0xFFFFFFFF),
	}

	/// <summary>
	/// Each member is the bit position of the same-named CoreDataFlags value, so 1 &lt;&lt; index
	/// gives the flag. For example, Detail at index 8 gives 256, and Master1 at index 16 gives
	/// 65536.
	/// </summary>
	internal enum CoreDataFlagIndex: Byte {
		/// <summary>Specifies entity master data.</summary>
		Master = 0,
		/// <summary>Specifies type-specific resource fields.</summary>
		ResourceFields,
		/// <summary>Specifies type-specific proposal resource fields.</summary>
		PrpResourceFields,
		/// <summary>Specifies spread info for budget adjustments.</summary>
		SpreadInfo,
		/// <summary>Specifies access tags.</summary>
		AccessTags,
		/// <summary>
		/// The reserved members fill bits 5 to 7 so that Detail stays at bit 8; removing them would
		/// shift every later index.
		/// </summary>
		MasterReserved2,
		MasterReserved3,
		MasterReserved4,

		/// <summary>Specifies entity detail data.</summary>
		Detail,
		/// <summary>Specifies custom fields for all entities in hierarchy.</summary>
		CustomFields,
		/// <summary>Specifies period distribution for budgets and tables.</summary>
		Distribution,
		/// <summary>Specifies exchange rates data used with fiscal year periods.</summary>
		FYFactors,
		/// <summary>
		/// These fill bits 12 to 15 so that Master1 stays at bit 16, matching CoreDataFlags.
		/// </summary>
		DetailReserved2,
		DetailReserved3,
		DetailReserved4,
		DetailReserved5,

		/// <summary>Specifies master data selector 1.</summary>
		Master1,
		/// <summary>Specifies master data selector 2.</summary>
		Master2,
		/// <summary>Specifies master data selector 3.</summary>
		Master3,
		/// <summary>Specifies master data selector 4.</summary>
		Master4,
		/// <summary>Specifies master data selector 5.</summary>
		Master5,
		/// <summary>Specifies master data selector 6.</summary>
		Master6,
		/// <summary>Specifies master data selector 7.</summary>
		Master7,
		/// <summary>Specifies master data selector 8.</summary>
		Master8,

		/// <summary>Specifies detail data selector 1.</summary>
		Detail1,
		/// <summary>Specifies detail data selector 2.</summary>
		Detail2,
		/// <summary>Specifies detail data selector 3.</summary>
		Detail3,
		/// <summary>Specifies detail data selector 4.</summary>
		Detail4,
		/// <summary>Specifies detail data selector 5.</summary>
		Detail5,
		/// <summary>Specifies detail data selector 6.</summary>
		Detail6,
		/// <summary>Specifies detail data selector 7.</summary>
		Detail7,
		/// <summary>Specifies detail data selector 8.</summary>
		Detail8
	}
}
