/*
 * Collection type for archive jobs, closed over the same Selection generic arguments as
 * ArchiveJob. It declares only a private constructor, so all of its collection behavior comes from
 * the base class.
 */
using System.Diagnostics.CodeAnalysis;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;
using DTO = VALNOTEC.ProPricer.Data.Core.DTO;
using Opt = VALNOTEC.ProPricer.Data.ProposalDataArchiveOptions;
using Sel = VALNOTEC.ProPricer.Model.General.Selection;

namespace VALNOTEC.ProPricer.Model
{
	/// <summary>
	/// Business Collection class for Archive Selection
	/// </summary>
	public sealed class ArchiveJobCollection :
		Core.EntityModels.Selection<Workspace, ArchiveJobCollection, ArchiveJob, DTO.ArchiveJobData, Core.DataBuffers.ArchiveJobDataBuffer>.BMCollection
	{
		#region Construction

		private ArchiveJobCollection() { }

		#endregion
	}
}
