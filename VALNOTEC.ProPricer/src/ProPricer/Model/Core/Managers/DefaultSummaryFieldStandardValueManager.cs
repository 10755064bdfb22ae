/*
 * Handles the standard value list that hangs off each DefaultSummaryFieldDefinition and is reached
 * through the StandardValue property of DefaultSummaryFieldDefinitionManager. It shares
 * SummaryFieldStandardValueData and its buffer with SummaryFieldStandardValueManager. The two
 * differ only in the parent and list types they bind to.
 */
namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	using VALNOTEC.ProPricer.Data;
	using VALNOTEC.ProPricer.Data.Core;
	using VALNOTEC.ProPricer.Data.Core.DTO;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Model.Core.EntityModels;

    internal sealed class DefaultSummaryFieldStandardValueManager : BusinessEntity<DefaultSummaryFieldDefinition,
                                                                      DefaultSummaryFieldStandardValueList,
                                                                      DefaultSummaryFieldStandardValue,
                                                                      SummaryFieldStandardValueData,
                                                                      SummaryFieldStandardValueDataBuffer,
                                                                      BOEditContext<SummaryFieldStandardValueDataBuffer>>.BMManager 
	{
		private DefaultSummaryFieldStandardValueManager() { }
	
		/// <summary>
		/// Reads the definition's valueList field directly. The other standard value managers use
		/// the same field name on their own definition types.
		/// </summary>
		protected override DefaultSummaryFieldStandardValueList GetCollectionValue(DefaultSummaryFieldDefinition parent) 
		{
			return parent.valueList;
		}		

		protected override void SetCollectionValue(DefaultSummaryFieldDefinition parent, DefaultSummaryFieldStandardValueList value) 
		{
			parent.valueList = value;
		}
	}
}
