/*
 * Copies a ResourceAlias into the aggregate described by aggregateInfo under a new id, name and
 * ResourceIdentity. copyEstimates chooses whether estimates come along, and supportDuplicates
 * defaults to false.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
	public interface ICopyResourceAliasService
	{
		#region Methods

		Task<ResourceAlias> CopyAsync(
			ResourceAlias sourceAlias,
			ResourceAliasAggregateInfo aggregateInfo,
			EntityId targetId,
			StandardName targetName,
			ResourceIdentity targetIdentity,
			bool copyEstimates,
			bool supportDuplicates = false);

		#endregion
	}
}
