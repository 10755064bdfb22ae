using VALNOTEC.BelroTix.Data.Core.DTO;
using VALNOTEC.BelroTix.Model.Core.DataBuffers;
using VALNOTEC.BelroTix.Model.Core.EditContexts;

namespace VALNOTEC.BelroTix.Model.Core.Managers
{
	/// <summary>
	/// BO#0059 : ArchiveJob を扱う BO#0059 のブロックを管理するリソースコレクタの機能を提供します。
	/// </summary>
	internal sealed class ArchiveJobManager : EntityModels.BusinessEntity<Workspace, ArchiveJobCollection, ArchiveJob, ArchiveJobData, ArchiveJobDataBuffer, SelectionEditContext<ArchiveJobDataBuffer>>.BMManager
	{
		private ArchiveJobManager() { }

		/// <summary>
		/// Archive jobs hang off the workspace collection field.
		/// </summary>
		protected override ArchiveJobCollection GetCollectionValue(Workspace parent) => parent.archiveJobs;
		protected override void SetCollectionValue(Workspace parent, ArchiveJobCollection value) => parent.archiveJobs = value;
	}
}
