using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Reports.Data.Schema
{
	//
	// Used to transfer information between app domains
	// 
	[Serializable]
	public class DataSourceStructureDTO
	{
		public string Name { get; set; }

		/// <summary>
		/// Each group maps to its child collections. DataGroupDescriptorDTO does not override
		/// Equals, so keys match by reference.
		/// </summary>
		public Dictionary<DataGroupDescriptorDTO, List<DataGroupDescriptorDTO>> Structure { get; set; }

		public DataGroupDescriptorDTO TopGroup { get; set; }

		public DataSourceStructureDTO() { }
	}
}
