/*
 * Keeps the rate escalation overrides that belong to one standard rate override definition and
 * computes rates from them. The collection starts empty and already flagged as loaded, and it
 * takes its parent, timescale and undefined state from the definition. GetRate converts a period
 * to the internal timescale and keeps only the overrides whose period has a base date.
 * RateEscalationCalcHelper then picks the defining escalation and its period index and computes
 * the rate. Edits are passed to the definition, and a change to one item is raised again as a
 * change of every other item.
 */
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using System;
using System.Collections.Generic;

namespace VALNOTEC.ProPricer.Model
{
	#region RateEscalationOverrideCollection

	public sealed partial class RateEscalationOverrideCollection : ChildEntity<BusinessObject, RateEscalationOverrideCollection, RateEscalationOverride, RateEscalationData, RateEscalationDataBuffer, BOEditContext<RateEscalationDataBuffer>>.BMCollection, ITimescaleProvider
	{
		internal RateEscalationOverrideCollection(StandardRateOverrideDefinition definition)
			: base(definition.Parent)
		{
			Definition = definition;

			// Item storage starts with zero capacity, so a new collection holds no overrides.
			CoreInitializeItemStorage(0);

			// The collection is marked initialized and loaded at once, because its items are added
			// later rather than read in by a load step.
			this.SetStateFlags(StateFlags.Initialized | StateFlags.Loaded, true);
		}

		protected override void DemandPermissionsCore(PermissionSet items)
		{
			// Any permission demand on this collection is turned into the edit form of that demand
			// before the base check runs.
			base.DemandPermissionsCore(items.ToEdit());
		}

		public StandardRateOverrideDefinition Definition { get; }

		public TimeUnit Timescale => Definition.Timescale;

		public RateEscalationOverride Find(TimeFrame baseDate)
		{
			// The lookup runs while the workspace synchronization scope is held, and the using
			// block leaves the scope even if FindInternal throws.
			using (var scope = this.OpenSynchronizationScope())
				return this.FindInternal(baseDate);
		}

		internal TimeUnit InternalTimescale => Definition.InternalTimescale;

		#region Content Resolver

		protected override bool CoreIsUndefined()
		{
			return Definition.CoreIsUndefined();
		}
		#endregion

		#region Calculations

		/// <summary>
		/// Returns Rate.Undefined when no escalation defines the converted period; otherwise the
		/// rate is built from the defining escalation and the value computed at its period index.
		/// </summary>
		internal Rate GetRate(TimeFrame period)
		{
			// translate the period to the internal timescale
			var calcPeriod = period.ConvertTo(this.InternalTimescale);

			// get calc source
			var sourceEscs = this.GetCalcSourceEscalations();

			// get defining escalation and the corresponding period index
			if (!RateEscalationCalcHelper.FindDefiningEscalation(sourceEscs, calcPeriod, null, out IRateEscalationCore esc, out int escPeriod))
				return Rate.Undefined;

			// calculate and create result
			return new Rate(esc, RateEscalationCalcHelper.CalculateRate(esc, escPeriod, sourceEscs));
		}

		/// <summary>
		/// This is a lazy iterator, so it reads the items as they are when enumerated. Overrides
		/// without a base date are skipped and never take part in finding or calculating a rate.
		/// </summary>
		internal IEnumerable<IRateEscalationCore> GetCalcSourceEscalations()
		{
			foreach (var escalation in this.items)
			{
				if (escalation.DataBuffer.Period.BaseDate != null)
					yield return escalation;
			}
		}
		#endregion

		#region CoreCollection<RateEscalationOverride>

		protected override void OnEdited(BOCollectionEditEventArgs e)
		{
			// The definition is told about the edit before the base class raises its own edit
			// notification.
			this.Definition.EscalationsEdited(e);
			base.OnEdited(e);
		}

		protected override void OnChanged(CoreCollectionChangedEventArgs e)
		{
			base.OnChanged(e);

			var handler = onChanged;
			// Nothing more is done when there is no subscriber, when the change has no specific
			// item, or when there are fewer than two items, because then there is no other item to
			// notify.
			if (handler == null || e.Item == null || items.Count < 2)
				return;

			foreach (var item in this.items)
			{
				if (item == e.Item)
					continue;

				// this item has been changed because it defines the item's rate
				this.RaiseOnChanged(CoreCollectionChangedEventArgs.ItemChanged(item), false);
			}
		}
		#endregion
	}
	#endregion
}
