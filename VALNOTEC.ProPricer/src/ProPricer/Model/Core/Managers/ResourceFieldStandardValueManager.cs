/*
 * Manages the standard value list of a ResourceFieldDefinition and is reached through the Value
 * property of ResourceFieldDefinitionManager. It only tells the generic BusinessEntity manager
 * that the list is stored in parent.valueList.
 */
namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	using VALNOTEC.ProPricer.Data;
	using VALNOTEC.ProPricer.Data.Core;
	using VALNOTEC.ProPricer.Data.Core.DTO;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Model.Core.EntityModels;

    internal sealed class ResourceFieldStandardValueManager : BusinessEntity<ResourceFieldDefinition,
                                                                ResourceFieldStandardValueList,
                                                                ResourceFieldStandardValue,
                                                                ResourceFieldStandardValueData,
                                                                ResourceFieldStandardValueDataBuffer,
                                                                BOEditContext<ResourceFieldStandardValueDataBuffer>>.BMManager 
	{
		private ResourceFieldStandardValueManager() { }
	
		protected override ResourceFieldStandardValueList GetCollectionValue(ResourceFieldDefinition parent) 
		{
			return parent.valueList;
		}		

		/// <summary>
		/// Swaps the definition's list reference in one assignment. Nothing is done with the
		/// previous list in this method.
		/// </summary>
		protected override void SetCollectionValue(ResourceFieldDefinition parent, ResourceFieldStandardValueList value) 
		{
			parent.valueList = value;
		}
	}
}
