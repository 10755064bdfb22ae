/*
 * Manages the one ProposalDefaults object that a workspace owns, rather than a collection of
 * items. The base class reaches that object through a ref to the workspace field and initializes
 * it with both the workspace and this manager. This manager also holds four sub-managers, created
 * on demand, for default estimates, workflow roles, workflow steps and summary field definitions.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	/// <summary>
	/// BO#0049 : ProposalDefaults を扱う BO#0049 のエンティティを管理するリソースコレクタの機能を提供します。
	/// </summary>
	internal sealed class ProposalDefaultsManager : BOParentContentManager<Workspace, ProposalDefaults, ProposalDefaultsData>
	{
		private ProposalDefaultsManager() { }

		/// <summary>
		/// The single defaults object is stored on the workspace field, which is reached by
		/// reference.
		/// </summary>
		protected override ref ProposalDefaults GetItemRef(Workspace parent) => ref parent.proposalDefaults;
		protected override void InitializeItem(ProposalDefaults target, Workspace parent) => target.Initialize(parent, this);

		#region サブマネージャー

		/// <summary>
		/// Sub-managers are created on first access through GetSubManager.
		/// </summary>
		DefaultThreePointEstimateManager threePointEstimateManager;
		/// <summary>
		/// Hidden from the debugger, so inspecting this manager never runs the getter and never
		/// creates the sub-manager early.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		internal DefaultThreePointEstimateManager ThreePointEstimate => GetSubManager(ref threePointEstimateManager);

		/// <summary>
		/// Stays null until WorkflowRole is first read, like the other sub-manager fields here.
		/// </summary>
		DefaultWorkflowRoleManager workflowRoleManager;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		internal DefaultWorkflowRoleManager WorkflowRole => GetSubManager(ref workflowRoleManager);

		DefaultWorkflowStepManager workflowStepManager;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		internal DefaultWorkflowStepManager WorkflowStep => GetSubManager(ref workflowStepManager);

		DefaultSummaryFieldDefinitionManager summaryFieldDefinitionManager;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		internal DefaultSummaryFieldDefinitionManager SummaryFieldDefinition => GetSubManager(ref summaryFieldDefinitionManager);

		#endregion
	}
}
