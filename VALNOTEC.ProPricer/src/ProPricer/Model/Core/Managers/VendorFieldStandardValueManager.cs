/*
 * Manages the standard value list of a VendorFieldDefinition and is reached through
 * VendorFieldDefinitionManager.StandardValue. It uses the shared CustomFieldStandardValueData and
 * its buffer. Its only work is mapping the generic BusinessEntity manager onto parent.valueList.
 */
namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	using VALNOTEC.ProPricer.Data;
	using VALNOTEC.ProPricer.Data.Core;
	using VALNOTEC.ProPricer.Data.Core.DTO;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Model.Core.EntityModels;

    internal sealed class VendorFieldStandardValueManager : BusinessEntity<VendorFieldDefinition,
                                                                 VendorFieldStandardValueList,
                                                                 VendorFieldStandardValue,
                                                                 CustomFieldStandardValueData,
                                                                 CustomFieldStandardValueDataBuffer,
                                                                 BOEditContext<CustomFieldStandardValueDataBuffer>>.BMManager 
	{
		private VendorFieldStandardValueManager() { }
	
		/// <summary>
		/// Reads the definition's valueList as stored. The setter below targets the same field, so
		/// a value set is the value read back.
		/// </summary>
		protected override VendorFieldStandardValueList GetCollectionValue(VendorFieldDefinition parent) 
		{
			return parent.valueList;
		}		

		protected override void SetCollectionValue(VendorFieldDefinition parent, VendorFieldStandardValueList value) 
		{
			parent.valueList = value;
		}
	}
}
