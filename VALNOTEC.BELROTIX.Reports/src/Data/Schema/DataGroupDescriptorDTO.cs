/*
 * Serializable mirrors of a group descriptor and its hierarchy keys. A null HierarchicalInfo marks
 * a non-hierarchical group. Fields must be non-null for the converter to read the group back.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Reports.Data.Schema
{
	//
	// Used to transfer information between app domains
	// 
	[Serializable]
	public class DataGroupDescriptorDTO
	{
		public string Name { get; set; }
		public string DisplayName { get; set; }

		public List<DataFieldDescriptorDTO> Fields { get; set; }

		public HierarchicalInfoDTO HierarchicalInfo { get; set; }

		public DataGroupDescriptorDTO() { }
	}

	[Serializable]
	public class HierarchicalInfoDTO
	{
		public DataFieldDescriptorDTO Key { get; set; }
		public DataFieldDescriptorDTO ParentKey { get; set; }

		public HierarchicalInfoDTO() { }
	}
}
