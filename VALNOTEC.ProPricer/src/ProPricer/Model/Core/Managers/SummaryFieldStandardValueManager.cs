/*
 * Manages the standard value list of each SummaryFieldDefinition in a proposal and is reached
 * through SummaryFieldDefinitionManager.StandardValue. It uses the same data and buffer types as
 * DefaultSummaryFieldStandardValueManager, differing only in the definition and list types.
 */
namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	using VALNOTEC.ProPricer.Data;
	using VALNOTEC.ProPricer.Data.Core;
	using VALNOTEC.ProPricer.Data.Core.DTO;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Model.Core.EntityModels;

    internal sealed class SummaryFieldStandardValueManager : BusinessEntity<SummaryFieldDefinition,
                                                               SummaryFieldStandardValueList,
                                                               SummaryFieldStandardValue,
                                                               SummaryFieldStandardValueData,
                                                               SummaryFieldStandardValueDataBuffer,
                                                               BOEditContext<SummaryFieldStandardValueDataBuffer>>.BMManager 
	{
		private SummaryFieldStandardValueManager() { }
	
		/// <summary>
		/// Returns the definition's valueList field as stored. The setter below writes the same
		/// field, so the pair stays consistent.
		/// </summary>
		protected override SummaryFieldStandardValueList GetCollectionValue(SummaryFieldDefinition parent) 
		{
			return parent.valueList;
		}		

		protected override void SetCollectionValue(SummaryFieldDefinition parent, SummaryFieldStandardValueList value) 
		{
			parent.valueList = value;
		}
	}
}
