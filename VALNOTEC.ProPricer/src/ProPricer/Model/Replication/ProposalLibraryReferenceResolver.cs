/*
 * Walks a proposal's library references and records, per component type, which library entity id
 * maps to which resolved id, returning these as relocation tables sorted by type. The static
 * Execute caches the data buffer's rate, schedule, CER and resource set tables, resolves the
 * top-level references, then hands itself to the sub-entity manager. Every typed overload ends in
 * the generic Resolve, which records the old id before running its resolver, so a nested call that
 * reaches the same entity stops early. Where a cached table has an element for the entity,
 * resolution goes through that element; otherwise the matching service resolves the id.
 */
using System;
using System.Collections.Generic;

using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

using static VALNOTEC.Core.Collections.Algorithms;
using static VALNOTEC.ProPricer.Data.EntityId;

namespace VALNOTEC.ProPricer.Model.Replication
{
	// Imported here, inside the namespace, so that Linq's ToArray is found before the one of VALNOTEC.Core.Collections.
	using System.Linq;

	internal sealed class ProposalLibraryReferenceResolver
	{

		/// <summary>
		/// Source of Proposal and Services; the static Execute sets it before the instance Execute
		/// reads it.
		/// </summary>
		private LibraryReplicator replicator;
		/// <summary>
		/// One relocation table per component type, kept sorted ascending by the integer value of
		/// Type; within a table OldIds stays sorted and NewIds lines up with it row by row.
		/// </summary>
		private DequeBuffer<Data.Core.ReloTable> reloInfo;

		/// <summary>
		/// Copied from the replicator at the start of Execute; every resolver lambda reads it, so
		/// no Resolve call can run before that.
		/// </summary>
		private LibraryReplicator.ServiceProvider Services;

		private ExchangeRateTable     ExchangeRateTable;
		/// <summary>
		/// The three direct rate table slots in the order main, best case, worst case, with nulls
		/// and repeats removed; index 0 is whichever of these comes first.
		/// </summary>
		private IResourceRateTable[]  DirectRateTables;
		private BurdenRateTable[]     BurdenRateTables;
		private BandRateTable[]       BandRateTables;
		private FactorRateTable       FactorRateTable;
		private TravelRateTable       TravelRateTable;
		private WorkScheduleTable     WorkScheduleTable;
		private CerTable              CerTable;
		private ResourceSetTable      ResourceSetTable;

		/// <summary>
		/// Runs a full resolution on a fresh resolver and returns the relocation tables it built
		/// up.
		/// </summary>
		public static DequeBuffer<Data.Core.ReloTable> Execute(LibraryReplicator replicator)
		{
			var resolver = new ProposalLibraryReferenceResolver() { replicator = replicator };
			resolver.Execute();
			return resolver.reloInfo;
		}
		private ProposalLibraryReferenceResolver()
		{ }

		/// <summary>
		/// All table fields are filled before any Resolve call, because the element-based ResolveId
		/// methods and Resolve(Currency) read them.
		/// </summary>
		private void Execute()
		{
			Services = replicator.Services;

			var proposal   = replicator.Proposal;
			var dataBuffer = proposal.DataBuffer;

			// Since all code has been implemented up till now, the caches will be transferred.
			// Also, it's guarenteed they contain all replicable references.
			// Therefore, we will not need to go find library elements by id, only by name.

			// Since we are matching on name only, we will select all rate tables, even if they aren't in use by the TC.
			// This also has a minor performance benefit, in that we only need to transfer the TC's cache once instead of all caches.

			ExchangeRateTable    = dataBuffer.ExchangeRateTable;

			// Dropping nulls and repeated tables keeps each table from being searched twice while
			// keeping the slot order, so index 0 is the main table whenever the main table is set.
			DirectRateTables     = new IResourceRateTable[] { dataBuffer.DirectRateTable, dataBuffer.TPEBestCaseDirectRateTable, dataBuffer.TPEWorstCaseDirectRateTable }
			                       .Where(table => table != null)
			                       .Distinct()
			                       .ToArray();

			BurdenRateTables     = new BurdenRateTable[] { dataBuffer.ActualBurdenRateTable, dataBuffer.TPEBestCaseActualBurdenRateTable, dataBuffer.TPEWorstCaseActualBurdenRateTable }
			                       .Where(table => table != null)
			                       .Distinct()
			                       .ToArray();

			BandRateTables       = new BandRateTable[] { dataBuffer.ActualBandRateTable, dataBuffer.TPEBestCaseActualBandRateTable, dataBuffer.TPEWorstCaseActualBandRateTable }
			                       .Where(table => table != null)
			                       .Distinct()
			                       .ToArray();

			FactorRateTable      = dataBuffer.FactorRateTable;
			TravelRateTable      = dataBuffer.TravelRateTable;
			WorkScheduleTable    = dataBuffer.WorkScheduleTable;
			CerTable             = dataBuffer.CerTable;
			ResourceSetTable     = dataBuffer.ResourceSetTable;

			// Libary resolution always applies standard, and then derivative behavior.
			// So (for example), if a material references a resource, it must be resolved too.

			Resolve(ExchangeRateTable);
			// Currencies get no relocation row of their own; Resolve(Currency) only resolves their
			// exchange rate table element, so ExchangeRateTable has to be cached first.
			Resolve(proposal.Library.Currency);
			Resolve(dataBuffer.Currency);
			Resolve(dataBuffer.BidCurrency);
			Resolve(dataBuffer.Calendar);

			foreach (var table in DirectRateTables)
				Resolve(table);

			foreach (var table in BurdenRateTables)
				Resolve(table);

			foreach (var table in BandRateTables)
				Resolve(table);

			// The scheduled rate table is not cached, since no element lookup below searches it.
			Resolve(dataBuffer.ScheduledRateTable);
			Resolve(FactorRateTable);
			Resolve(TravelRateTable);
			Resolve(WorkScheduleTable);
			Resolve(CerTable);
			Resolve(ResourceSetTable);
			Resolve(dataBuffer.Curve);

			// Runs last, so every reference that the sub-entity manager resolves through this
			// instance finds all cached tables already set.
			proposal.SubEntityManager.ResolveReferences(this);
		}

		public void Resolve(AccountingCalendar source)        => Resolve(source, CoreComponentType.AccountingCalendar, (r, s) => r.Services.AccountingCalendar.ResolveId(s));
		/// <summary>
		/// Null curves and system curves are skipped, so neither gets a relocation row.
		/// </summary>
		public void Resolve(Curve source)                     { if (source == null || source.Type == Data.CurveType.System) return; Resolve(source, CoreComponentType.Curve, (r, s) => r.Services.Curve.ResolveId(s)); }

		public void Resolve(ResourceClass source)             => Resolve(source, CoreComponentType.ResourceClass, (r, s) => r.Services.ResourceClass.ResolveId(s));
		public void Resolve(WorkSchedule source)              => Resolve(source, CoreComponentType.WorkSchedule, (r, s) => r.ResolveId(s));
		public void Resolve(ResourceGroup source)             => Resolve(source, CoreComponentType.ResourceGroup, (r, s) => r.ResolveId(s));
		public void Resolve(ResourceSet source)               => Resolve(source, CoreComponentType.ResourceSet, (r, s) => r.ResolveId(s));

		/// <summary>
		/// If the cached work schedule table has an element for this schedule, the element is
		/// resolved and the id of its WorkSchedule is returned; otherwise the work schedule service
		/// resolves the id directly.
		/// </summary>
		private EntityId ResolveId(WorkSchedule source)
		{
			var workScheduleTable = WorkScheduleTable;
			if (workScheduleTable != null)
			{
				var element = workScheduleTable.Elements.Find(source);
				if (element != null)
					return this.Services.WorkScheduleTableElement.Resolve(element).WorkSchedule.Id;
			}
			return Services.WorkSchedule.ResolveId(source);
		}

		/// <summary>
		/// Same pattern as the work schedule lookup, searching the cached CER table and taking the
		/// ResourceGroup of the resolved element.
		/// </summary>
		private EntityId ResolveId(ResourceGroup source)
		{
			var cerTable = CerTable;
			if (cerTable != null)
			{
				var element = cerTable.Elements.Find(source);
				if (element != null)
					return this.Services.CerTableElement.Resolve(element).ResourceGroup.Id;
			}
			return Services.ResourceGroup.ResolveId(source);
		}

		/// <summary>
		/// Same pattern again, searching the cached resource set table and taking the ResourceSet
		/// of the resolved element.
		/// </summary>
		private EntityId ResolveId(ResourceSet source)
		{
			var resourceSetTable = ResourceSetTable;
			if (resourceSetTable != null)
			{
				var element = resourceSetTable.Elements.Find(source);
				if (element != null)
					return this.Services.ResourceSetTableElement.Resolve(element).ResourceSet.Id;
			}
			return Services.ResourceSet.ResolveId(source);
		}

		public void Resolve(Product source)                   => Resolve(source, CoreComponentType.Product, (r, s) => r.Services.Product.ResolveId(s));
		public void Resolve(IMaterial source)                 => Resolve(source, CoreComponentType.Material, (r, s) => r.Services.ResolveId(s));

		/// <summary>
		/// Empty values are skipped. For any other value, the definition and standard value are
		/// resolved only when the owner is a proposal-specific material assignment or the value is
		/// an override, so a plain inherited value adds no rows. The casts throw if a key or
		/// standard value is of another type; a null standard value casts to null and is skipped by
		/// the generic Resolve.
		/// </summary>
		public void Resolve(CustomFieldCollection source)
		{
			var isOverridable = source.Parent is MaterialAssignment assignment && assignment.IsProposalSpecific();

			foreach (var entry in source)
			{
				var value = entry.Value.GetValueOrDefault();
				if (value.Type == CustomFieldValueType.Empty)
					continue;

				if (isOverridable || value.IsOverride)
				{
					this.Resolve((MaterialFieldDefinition) entry.Key);
					this.Resolve((MaterialFieldStandardValue) value.StandardValue);
				}
			}
		}
		private void Resolve(MaterialFieldDefinition source) => Resolve(source, CoreComponentType.MaterialFieldDefinition, (r, s) => r.Services.MaterialFieldDefinition.ResolveId(s));
		private void Resolve(MaterialFieldStandardValue source) => Resolve(source, CoreComponentType.MaterialFieldStandardValue, (r, s) => r.Services.MaterialFieldStandardValue.ResolveId(s));

		public void Resolve(IMaterialCostSource source)       => Resolve(source, CoreComponentType.Quote, (r, s) => r.Services.ResolveId(s));

		/// <summary>
		/// Every resource rate table and every element of one shares the DirectRateTable and
		/// DirectRateTableElement relocation tables, whichever slot it came from.
		/// </summary>
		public void Resolve(IResourceRateTable source)        => Resolve(source, CoreComponentType.DirectRateTable, (r, s) => r.Services.ResolveId(s));
		private void Resolve(IResourceRateTableElement source) => Resolve(source, CoreComponentType.DirectRateTableElement, (r, s) => r.Services.ResolveId(s));

		public void Resolve(BurdenRateTable source)           => Resolve(source, CoreComponentType.BurdenRateTable, (r, s) => r.Services.BurdenRateTable.ResolveId(s));
		public void Resolve(BandRateTable source)             => Resolve(source, CoreComponentType.BandRateTable, (r, s) => r.Services.BandRateTable.ResolveId(s));
		public void Resolve(ScheduledRateTable source)        => Resolve(source, CoreComponentType.ScheduledRateTable, (r, s) => r.Services.ScheduledRateTable.ResolveId(s));
		public void Resolve(ScheduledRateTableElement source) => Resolve(source, CoreComponentType.ScheduledRateTableElement, (r, s) => r.Services.ScheduledRateTableElement.ResolveId(s));
		public void Resolve(FactorRateTable source)           => Resolve(source, CoreComponentType.FactorRateTable, (r, s) => r.Services.FactorRateTable.ResolveId(s));
		public void Resolve(ExchangeRateTable source)         => Resolve(source, CoreComponentType.ExchangeRateTable, (r, s) => r.Services.ExchangeRateTable.ResolveId(s));
		public void Resolve(TravelRateTable source)           => Resolve(source, CoreComponentType.TravelRateTable, (r, s) => r.Services.TravelRateTable.ResolveId(s));
		public void Resolve(WorkScheduleTable source)         => Resolve(source, CoreComponentType.WorkScheduleTable, (r, s) => r.Services.WorkScheduleTable.ResolveId(s));
		public void Resolve(CerTable source)                  => Resolve(source, CoreComponentType.CerTable, (r, s) => r.Services.CerTable.ResolveId(s));
		public void Resolve(ResourceSetTable source)          => Resolve(source, CoreComponentType.ResourceSetTable, (r, s) => r.Services.ResourceSetTable.ResolveId(s));
		public void Resolve(TitleTable source)                => Resolve(source, CoreComponentType.TitleTable, (r, s) => r.Services.TitleTable.ResolveId(s));

		public void Resolve(Title source)                     => Resolve(source, CoreComponentType.Title, (r, s) => r.Services.Title.ResolveId(s));

		public void Resolve(IResourceFieldCollection source)
		{
			foreach (var entry in source)
				this.Resolve(entry.Value);
		}
		/// <summary>
		/// A fixed value resolves only its standard value, any other entry that is not Any resolves
		/// only the field definition, and Any entries add nothing.
		/// </summary>
		public void Resolve(IResourceFieldsFilter source)
		{
			foreach (var entry in source)
			{
				var value = entry.Value;

				if (value.IsValue)
					Resolve(value.Value);
				else if (!value.IsAny)
					Resolve(entry.Key);
			}
		}
		/// <summary>
		/// A set value resolves only that value; with no value, a rule other than None resolves the
		/// field definition, and None adds nothing.
		/// </summary>
		public void Resolve(IResourceFieldsRule source)
		{
			foreach (var entry in source)
			{
				var value = entry.Value;

				if (value.Value != null)
					Resolve(value.Value);
				else if (value.Rule != ResourceFieldRuleType.None)
					Resolve(entry.Key);
			}
		}
		/// <summary>
		/// These casts throw InvalidCastException when the interface is backed by another type.
		/// </summary>
		private void Resolve(IResourceFieldDefinition source)             => Resolve((ResourceFieldDefinition) source);
		public  void Resolve(ResourceFieldDefinition source)              => Resolve(source, CoreComponentType.ResourceFieldDefinition, (r, s) => r.Services.ResourceFieldDefinition.ResolveId(s));
		private void Resolve(IResourceFieldStandardValue source)          => Resolve((ResourceFieldStandardValue) source);
		public  void Resolve(ResourceFieldStandardValue source)           => Resolve(source, CoreComponentType.ResourceFieldStandardValue, (r, s) => r.Services.ResourceFieldStandardValue.ResolveId(s));

		/// <summary>
		/// Only rate table elements and standard values carry library references here; any other
		/// kind of value is ignored.
		/// </summary>
		public void Resolve(IResourceInfoValue source)
		{
			if (source is IResourceRateTableElement rateElement)
				Resolve(rateElement);
			else if (source is ResourceFieldStandardValue standardValue)
				Resolve(standardValue);
		}

		public void Resolve(Resource source)                  => Resolve(source, CoreComponentType.Resource, (r, s) => r.ResolveId(s));

		/// <summary>
		/// Every direct rate table that lists the resource has its element, rate currency and rate
		/// band resolved, but only the first table in DirectRateTables supplies the id. For
		/// example, with main null and the resource in the best and worst case tables, the array is
		/// [best, worst], so the best case element's resource id is returned. If no table lists the
		/// resource, the resource service resolves it.
		/// </summary>
		private EntityId ResolveId(Resource source)
		{
			// If any of the direct rate sheets reference this resource, we should resolve it.
			// If it is referenced on more than one, it resolves to the one on the actual rate sheet.

			EntityId? resolvedResourceId = null;

			IResourceRateTableElement element, resolvedElement;

			for (int i = 0; i < DirectRateTables.Length; ++i)
			{
				element = DirectRateTables[i].Elements.Find(source);
				if (element != null)
				{
					Resolve(element.RateCurrency);
					Resolve(element.GetRateBand());
					Resolve(element);

					// The service resolves the element to its counterpart, whose Resource gives
					// the id used when this is table 0.
					resolvedElement = Services.Resolve(element);

					if (i == 0)
						resolvedResourceId = resolvedElement.Resource.Id;
				}
			}

			return resolvedResourceId ?? Services.Resource.ResolveId(source);
		}

		public void Resolve(BurdenPool source)
			=> Resolve(source, CoreComponentType.BurdenPool, (r, s) => r.ResolveId(s));
		/// <summary>
		/// Same first-table-wins rule as for resources, over the burden rate tables; burden
		/// elements have no currency or band to resolve.
		/// </summary>
		private EntityId ResolveId(BurdenPool source)
		{
			EntityId? resolvedBurdenId = null;

			BurdenRateTableElement element, resolvedElement;

			for (int i = 0; i < BurdenRateTables.Length; ++i)
			{
				element = BurdenRateTables[i].Elements.Find(source);
				if (element != null)
				{
					resolvedElement = Services.BurdenRateTableElement.Resolve(element);

					if (i == 0)
						resolvedBurdenId = resolvedElement.BurdenPool.Id;
				}
			}

			return resolvedBurdenId ?? Services.BurdenPool.ResolveId(source);
		}

		public void Resolve(RateBand source)
			=> Resolve(source, CoreComponentType.RateBand, (r, s) => r.ResolveId(s));

		/// <summary>
		/// Same first-table-wins rule over the band rate tables, also resolving each found
		/// element's rate currency.
		/// </summary>
		private EntityId ResolveId(RateBand source)
		{
			EntityId? resolvedRateBandId = null;

			BandRateTableElement element, resolvedElement;

			for (int i = 0; i < BandRateTables.Length; ++i)
			{
				element = BandRateTables[i].Elements.Find(source);
				if (element != null)
				{
					Resolve(element.RateCurrency);

					resolvedElement = Services.BandRateTableElement.Resolve(element);

					if (i == 0)
						resolvedRateBandId = resolvedElement.RateBand.Id;
				}
			}

			return resolvedRateBandId ?? Services.RateBand.ResolveId(source);
		}

		/// <summary>
		/// Nothing is recorded for a null currency, when no exchange rate table is cached, or for
		/// the table's base currency; otherwise only the currency's exchange rate element, if the
		/// table has one, is resolved.
		/// </summary>
		public void Resolve(Currency source)
		{
			if (source == null)
				return;

			var exchangeRateTable = ExchangeRateTable;
			if (exchangeRateTable == null || source == exchangeRateTable.BaseCurrency)
				return;

			ExchangeRateTableElement element = exchangeRateTable.Elements.Find(source);
			if (element != null)
				this.Services.ExchangeRateTableElement.Resolve(element);
		}

		public void Resolve(Factor source) => Resolve(source, CoreComponentType.Factor, (r, s) => r.ResolveId(s));

		/// <summary>
		/// If the cached factor rate table has an element for the factor, the element is resolved
		/// and the id of its Factor is returned; otherwise the factor service resolves the id.
		/// </summary>
		private EntityId ResolveId(Factor source)
		{
			var factorRateTable = FactorRateTable;
			if (factorRateTable != null)
			{
				var element = factorRateTable.Elements.Find(source);
				if (element != null)
					return this.Services.FactorRateTableElement.Resolve(element).Factor.Id;
			}
			return Services.Factor.ResolveId(source);
		}

		/// <summary>
		/// System-defined expense types are skipped and get no relocation row.
		/// </summary>
		public void Resolve(TravelExpenseDefinition source)
		{
			if (source.Type.IsSystemDefined())
				return;

			Resolve(source, CoreComponentType.TravelExpenseDefinition, (r, s) => r.Services.TravelExpenseDefinition.ResolveId(s));
		}

		public void Resolve(Travel source) => Resolve(source, CoreComponentType.Travel, (r, s) => r.ResolveId(s));

		/// <summary>
		/// If the cached travel rate table has an element for this travel, the element is resolved
		/// and its Travel id is returned; otherwise the travel service resolves the id.
		/// </summary>
		private EntityId ResolveId(Travel source)
		{
			var travelRateTable = TravelRateTable;
			if (travelRateTable != null)
			{
				var element = travelRateTable.Elements.Find(source);
				if (element != null)
					return this.Services.TravelRateTableElement.Resolve(element).Travel.Id;
			}
			return Services.Travel.ResolveId(source);
		}

		/// <summary>
		/// Both template kinds share the TextData relocation table. SOW templates are cast to
		/// SOWTextTemplate and every other category to BOETextTemplate; the cast throws if the
		/// object is not that type.
		/// </summary>
		public void Resolve(ITextTemplate source)
		{
			if (source.Type == Data.TaskTextCategory.SOW)
				Resolve((SOWTextTemplate) source, CoreComponentType.TextData, (r, s) => r.Services.SOWTextTemplate.ResolveId(s));
			else
				Resolve((BOETextTemplate) source, CoreComponentType.TextData, (r, s) => r.Services.BOETextTemplate.ResolveId(s));
		}

		/// <summary>
		/// Finds or inserts the type's table at its sorted position, then looks up the source id.
		/// An id already present, either resolved or still in progress, returns at once, and this
		/// is what ends cycles. Otherwise the id is inserted with a Null placeholder before the
		/// resolver runs, so nested calls see it.
		/// </summary>
		private void Resolve<TEntity>(TEntity source, CoreComponentType type, Func<ProposalLibraryReferenceResolver, TEntity, Data.EntityId> resolver)
			where TEntity : class, Data.IIdProvider
		{
			if (source == null)
				return;

			int tableIndex;

			// FindTable returns the insertion point on a miss, so inserting there keeps reloInfo
			// sorted by type.
			if (!FindTable(type, out tableIndex))
				reloInfo.Insert(tableIndex, new Data.Core.ReloTable() { Type = type });

			ref var table = ref reloInfo[tableIndex];

			var sourceId = source.Id;

			// On a miss, rowIndex is the position that keeps OldIds sorted.
			if (table.OldIds.BinarySearch(sourceId, out int rowIndex))
				return;

			table.OldIds.Insert(rowIndex, sourceId);
			// The Null placeholder keeps NewIds the same length as OldIds and row-aligned with it
			// until the real id is written below.
			table.NewIds.Insert(rowIndex, EntityId.Null);

			// The resolver can call back into Resolve, which may insert tables ahead of this one
			// and rows ahead of this row, so both saved indexes can now be stale.
			var resolvedId = resolver(this, source);

			// Any table can be pushed down by any others during the resolution we just kicked off.
			// But the rows are guarenteed to stick in their respective table.

			ref var resolvedTable = ref reloInfo[tableIndex];

			// For example, if this table sat at index 2 and a nested call inserted a table with a
			// smaller type at index 0, index 2 now holds another type, so the table is found again
			// by type.
			if (resolvedTable.Type != type)
			{
				FindTable(type, out tableIndex);
				resolvedTable = ref reloInfo[tableIndex];
			}

			// For example, if the id went in at row 3 and a nested call added a smaller id to this
			// table, the id is now at row 4, so it is searched for again.
			if (resolvedTable.OldIds[rowIndex] != sourceId)
				resolvedTable.OldIds.BinarySearch(sourceId, out rowIndex);

			resolvedTable.NewIds[rowIndex] = resolvedId;
		}

		/// <summary>
		/// Binary search over reloInfo by integer type value. It returns true with the matching
		/// index, or false with min as the insertion point. For types [2, 5, 9] and type 7, the
		/// search ends with min 2, between 5 and 9. An empty buffer gives index 0.
		/// </summary>
		private bool FindTable(CoreComponentType type, out int index)
		{
			var tableCount = reloInfo.Count;

			var min = 0;
			var max = tableCount - 1;

			while (min <= max)
			{
				var i = MathUtils.Median(min, max);

				// Using the CompareTo interface does not work. If you determine it is a match but it isn't, you'll enter a scenario where you are missing a table and are overwriting someone elses.
				var d = ((int) reloInfo[i].Type).CompareTo((int) type);

				if (d == 0)
				{
					index = i;
					return true;
				}
				else if (d < 0)
					min = i + 1;
				else
					max = i - 1;
			}

			index = min;
			return false;
		}

	}

}
