/*
 * Caches resource aliases per PBS node, enriching each one with its library resource and its
 * direct-rate and rate-band rows. The bulk path keys aliases by their ProposalBreakdownStructure,
 * and the single path queries the repository by PBS.
 */
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Services
{
	public sealed class ResourceAliasCache : ItemsCacheHelper<EntityId, ResourceAliasInfo>
	{
		IResourceAliasRepository aliasRepository;
		ResourceLibrary resourceLibrary;
		DirectRateTable directRateTable;

		public ResourceAliasCache(IResourceAliasRepository aliasRepository, ResourceLibrary resourceLibrary, DirectRateTable directRateTable) : base()
		{
			this.aliasRepository = aliasRepository;
			this.resourceLibrary = resourceLibrary;
			this.directRateTable = directRateTable;
		}

		protected override async Task<IEnumerable<ResourceAliasInfo>> GetAllItems(EntityId proposalId)
		{
			var result = await aliasRepository.FindAllAsync(proposalId);
			// Select is deferred, so Transform runs only when the sequence is enumerated; on the
			// bulk path, the base class's GroupBy triggers it.
			return result.Select(Transform);
		}

		protected override EntityId GetTargetKey(ResourceAliasInfo item)
		{
			return item.Alias.ProposalBreakdownStructure;
		}

		protected override async Task<IEnumerable<ResourceAliasInfo>> GetItems(EntityId pbs)
		{
			var result = await aliasRepository.FindByPBSAsync(pbs, null);
			return result.Select(Transform);
		}


		private ResourceAliasInfo Transform(ResourceAlias alias)
		{
            // Rate rows are matched on the alias identity's resource and rate band, taking the
            // first hit. If there is no rate band table or no match, the element is null.
            return new ResourceAliasInfo()
            {
				Alias = alias,
				Resource = resourceLibrary.GetResourceBy(alias.Identity.Resource),
				ResourceElement = directRateTable.GetElements().FirstOrDefault(r => r.Resource == alias.Identity.Resource),
				RateBandElement = directRateTable.RateBandTable?.GetElements().FirstOrDefault(rb=> rb.RateBand == alias.Identity.RateBand)
			};
		}
	}
}
