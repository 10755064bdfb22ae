/*
 * Creates a ResourceAlias with a caller-given id and name inside the aggregate described by
 * aggregateInfo. The alias is tied to a ResourceIdentity and tagged with a ResourceAliasType.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
	public interface ICreateResourceAliasService
	{
		Task<ResourceAlias> CreateAsync(EntityId id, ResourceAliasAggregateInfo aggregateInfo, StandardName name, ResourceIdentity identity, ResourceAliasType aliasType);
	}
}
