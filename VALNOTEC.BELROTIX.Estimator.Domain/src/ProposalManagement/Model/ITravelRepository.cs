/*
 * Declares the storage contract for Travel items, plus an InfoType enum. Travels are looked up by
 * name or by PBS within a proposal, counted per PBS, and created or updated one at a time or in
 * batches. Five queries return referenced ids that no travel uses.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
	/// <summary>
	/// Adds travel-specific queries to the shared IRepository&lt;Travel&gt; contract.
	/// </summary>
	public interface ITravelRepository : IRepository<Travel>
	{
		#region Methods

		System.Threading.Tasks.Task CreateBatchAsync(IEnumerable<Travel> travels);
		System.Threading.Tasks.Task CreateAsync(Travel travel);
		/// <summary>
		/// ExistsAsync and FindByNameAsync key a travel by the pair of a PBS id and a StandardName.
		/// </summary>
		Task<bool> ExistsAsync(EntityId pbs, StandardName name);
		Task<Travel> FindByNameAsync(EntityId pbs, StandardName name);
		Task<IEnumerable<Travel>> FindByPBSAsync(EntityId pbs);
		Task<IEnumerable<Travel>> FindAllAsync(EntityId proposal);
		Task<IEnumerable<Travel>> FindAllByTravelsAsync(EntityId proposal, IEnumerable<EntityId> travels);
		/// <summary>
		/// The five GetUnused queries share one shape. Each takes a proposal id, a set of
		/// conflicted ids and an optional source id that defaults to null, and returns EntityIds.
		/// </summary>
		Task<IEnumerable<EntityId>> GetUnusedDestinationIdsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds, EntityId sourceId = null);
		Task<IEnumerable<EntityId>> GetUnusedResourceIdsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds, EntityId sourceId = null);
		Task<IEnumerable<EntityId>> GetUnusedIndirectPoolIdsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds, EntityId sourceId = null);
		Task<IEnumerable<EntityId>> GetUnusedRateBandIdsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds, EntityId sourceId = null);
		Task<IEnumerable<EntityId>> GetUnusedResourceFieldValueIdsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds, EntityId sourceId = null);
		Task<int> GetTravelCountAsync(EntityId pbs);
		System.Threading.Tasks.Task UpdateAsync(Travel travel);
		System.Threading.Tasks.Task UpdateBatchAsync(IEnumerable<Travel> travels);

		#endregion
	}

	/// <summary>
	/// Values are set explicitly, so reordering members leaves the stored numbers unchanged.
	/// </summary>
	public enum InfoType
	{
		Resource = 0,
		IndirectPool = 1,
		RateBand = 2,
		AccountingCalendar = 3,
	}
}
