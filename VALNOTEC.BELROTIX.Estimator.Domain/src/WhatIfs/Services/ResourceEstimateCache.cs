/*
 * Feeds the generic base cache with resource estimates from the repository, keyed by each
 * estimate's task identifier; the overrides load a whole proposal, pick the key for an item, and
 * load one task's estimates.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Services
{
	/// <summary>
	/// Caches resource estimates by task.
	/// </summary>
	public sealed class ResourceEstimateCache : ItemsCacheHelper<EntityId, ResourceEstimate>
	{
		IResourceEstimateRepository repository;

		public ResourceEstimateCache(IResourceEstimateRepository repository) : base()
		{
			this.repository = repository;
		}

		/// <summary>
		/// Returns the repository result for the proposal as is, without materialising it as
		/// GetItems does.
		/// </summary>
		protected async override Task<IEnumerable<ResourceEstimate>> GetAllItems(EntityId proposalId)
		{
			return await repository.FindAllAsync(proposalId);
		}

		/// <summary>
		/// The key must match the task identifier GetItems takes.
		/// </summary>
		protected override EntityId GetTargetKey(ResourceEstimate item)
		{
			return item.Task;
		}

		protected async override Task<IEnumerable<ResourceEstimate>> GetItems(EntityId task)
		{
			var items = await repository.FindByTaskAsync(task);
			// Materialised so the cached list is not enumerated from the repository result again.
			return items.ToList();
		}
	}
}
