/*
 * Manages the ArchiveJob collection of a Workspace by binding it to the workspace's archiveJobs
 * field, and edits items through a selection edit context; everything else comes from the generic
 * BMManager base.
 */
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	/// <summary>
	/// BO#0059 : ArchiveJob を扱う BO#0059 のブロックを管理するリソースコレクタの機能を提供します。
	/// </summary>
	internal sealed class ArchiveJobManager : EntityModels.BusinessEntity<Workspace, ArchiveJobCollection, ArchiveJob, ArchiveJobData, ArchiveJobDataBuffer, SelectionEditContext<ArchiveJobDataBuffer>>.BMManager
	{
		private ArchiveJobManager() { }

		protected override ArchiveJobCollection GetCollectionValue(Workspace parent) => parent.archiveJobs;
		protected override void SetCollectionValue(Workspace parent, ArchiveJobCollection value) => parent.archiveJobs = value;
	}
}
