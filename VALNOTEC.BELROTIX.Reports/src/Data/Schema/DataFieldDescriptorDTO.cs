/*
 * Serializable property bags that mirror a field descriptor and its calculation info, filled and
 * read by DataStructureConverter. For Sum and HierarchicalSum, the converter casts to the derived
 * DTO that carries group and field names.
 */
using System;
using VALNOTEC.BELROTIX.Reports.Descriptors.Fields;

namespace VALNOTEC.BELROTIX.Reports.Data.Schema
{
	[Serializable]
	public class DataFieldDescriptorDTO
	{
		public string Name { get; set; }
		public string DisplayName { get; set; }
		public DataValueType ValueType { get; set; }

		/// <summary>
		/// Must be non-null when read back, since the converter reads its Type.
		/// </summary>
		public FieldValueCalculationInfoDTO CalculationInfo { get; set; }

		public DataFieldDescriptorDTO() { }
	}

	[Serializable]
	public class FieldValueCalculationInfoDTO
	{
		public DataFieldValueCalculationType Type { get; set; }

		public FieldValueCalculationInfoDTO() { }
	}

	[Serializable]
	public class SumFieldValueCalculationInfoDTO : FieldValueCalculationInfoDTO
	{
		public string GroupName { get; set; }
		public string FieldName { get; set; }

		public SumFieldValueCalculationInfoDTO() { }
	}
}
