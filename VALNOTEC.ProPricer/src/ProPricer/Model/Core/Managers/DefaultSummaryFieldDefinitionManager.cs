/*
 * Manages the summary field definitions held by ProposalDefaults through the generic
 * BusinessEntity manager, mapped onto parent.summaryFieldDefinitions. It switches the order-update
 * flag on and exposes a child manager for each definition's standard values. The two classes form
 * a parent and child pair: the definitions are handled here, and their value lists in
 * DefaultSummaryFieldStandardValueManager.
 */
namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	using VALNOTEC.ProPricer.Data;
	using VALNOTEC.ProPricer.Data.Core;
	using VALNOTEC.ProPricer.Data.Core.DTO;
	using System.Diagnostics;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Model.Core.EntityModels;

    internal sealed class DefaultSummaryFieldDefinitionManager : BusinessEntity<ProposalDefaults,
                                                                   DefaultSummaryFieldDefinitionCollection,
                                                                   DefaultSummaryFieldDefinition,
                                                                   DefaultSummaryFieldDefinitionData,
                                                                   DefaultSummaryFieldDefinitionDataBuffer,
                                                                   BOEditContext<DefaultSummaryFieldDefinitionDataBuffer>>.BMManager 
	{
		/// <summary>
		/// Backing field for the StandardValue property. This class never assigns it directly and
		/// only passes it by reference to GetSubManager.
		/// </summary>
		private DefaultSummaryFieldStandardValueManager standardValueManager;

		private DefaultSummaryFieldDefinitionManager() { }
	
		protected override DefaultSummaryFieldDefinitionCollection GetCollectionValue(ProposalDefaults parent) 
		{
			return parent.summaryFieldDefinitions;
		}		

		protected override void SetCollectionValue(ProposalDefaults parent, DefaultSummaryFieldDefinitionCollection value) 
		{
			parent.summaryFieldDefinitions = value;
		}

		/// <summary>
		/// Returns true unconditionally, unlike the managers that leave this base member untouched.
		/// </summary>
		internal override bool IsOrderUpdateService
		{
			get { return true; }
		}
		

		#region Sub Managers
		/// <summary>
		/// Gives access to the DefaultSummaryFieldStandardValue manager. For usages see <see cref="VALNOTEC.ProPricer.Model.Core.EntityModels.ProposalDefaults_SummaryFieldStandardValueList"/> class.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal DefaultSummaryFieldStandardValueManager StandardValue
		{
			[DebuggerStepThrough]
			get { return GetSubManager(ref standardValueManager); }
		}
		#endregion
	}
}
