/*
 * Manages the ProposalSelection collection of a Workspace, holding SelectionData items edited
 * through a selection edit context and bound to the workspace's proposalSelections field. Loading,
 * editing and indexing come from the generic BMManager base.
 */
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	/// <summary>
	/// BO#0020 : ProposalSelection を扱う BO#0020 のブロックを管理するリソースコレクタの機能を提供します。
	/// </summary>
	internal sealed class ProposalSelectionManager : EntityModels.BusinessEntity<Workspace, ProposalSelectionCollection, ProposalSelection, SelectionData, SelectionDataBuffer, SelectionEditContext<SelectionDataBuffer>>.BMManager
	{
		private ProposalSelectionManager() { }

		protected override ProposalSelectionCollection GetCollectionValue(Workspace parent) => parent.proposalSelections;
		protected override void SetCollectionValue(Workspace parent, ProposalSelectionCollection value) => parent.proposalSelections = value;
	}
}
