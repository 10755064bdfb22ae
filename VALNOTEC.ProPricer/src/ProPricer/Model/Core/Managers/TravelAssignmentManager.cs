/*
 * Manages the travel assignments of a Task and keeps them in step with two outside sources: the
 * proposal's travel settings and the library's travel expense definitions. On Initialize it caches
 * the qty formula of each user-defined expense definition and subscribes to the definition
 * collection. It then copies the proposal and rate-table settings into its properties and
 * registers with the proposal root manager. Later callbacks refresh these caches and tell each
 * TravelAssignment in the primary key index only when a cached value changed. Dispose undoes both
 * subscriptions.
 */
using System;
using System.Collections.Generic;

using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	using Element = TravelAssignment;  // Ease sub-managers generic type referral without hurting usage elegancy.

	using EditContext = BOSpreadEditContext<TravelAssignmentDataBuffer>;

	
	sealed class TravelAssignmentManager: UniqueNamedEntity<Task, TravelAssignmentCollection, TravelAssignment, TravelAssignmentData, TravelAssignmentDataBuffer, BOSpreadEditContext<TravelAssignmentDataBuffer>>.BMManager, IProposalChangeListener, ITravelExpenseDefinitionChangeListener
	{
		// Members
		MapBuffer<TravelExpenseDefinition, TravelExpenseQtyFormula> userDefinedQtyFormulaInfo = new MapBuffer<TravelExpenseDefinition, TravelExpenseQtyFormula>(0);


		#region Constructor(s)
		TravelAssignmentManager() {}
		#endregion

		#region Properties
		/// <summary>
		/// Explicit cast: the root manager must be a ProposalEntityManager, else
		/// InvalidCastException; Proposal and the listener registration depend on it.
		/// </summary>
		internal new ProposalEntityManager RootManager { get { return (ProposalEntityManager)base.RootManager; } }
		#endregion

		internal Proposal Proposal { get { return this.RootManager.Item; } }
		/// <summary>
		/// Set in Initialize and cleared in Dispose; the null check in Dispose covers the case
		/// where Initialize never got this far.
		/// </summary>
		internal TravelExpenseDefinitionCollection ExpenseDefinitions { get; private set; }

		#region Events Handlers
		protected override void Initialize()
		{
			base.Initialize();
			// userDefinedQtyFormulaInfo, seeded just below, maps each user-defined expense
			// definition to the qty formula last seen for it. Only these definitions are tracked.
			this.ExpenseDefinitions = this.Proposal.Library.TravelExpenseDefinitions;
			// The following initalization codes must be executed before registering for item change.
			foreach (TravelExpenseDefinition item in this.ExpenseDefinitions.items)
				if (item.Type.IsUserDefined())
					userDefinedQtyFormulaInfo.Add(item, item.DataBuffer.QtyFormula);
			// Subscribed only after the map is filled, so a definition event arriving from now on
			// finds every existing user-defined definition already cached.
			this.ExpenseDefinitions.changeListeners.Add(this);

			// The cached settings start at their default values, so this first call copies the
			// proposal values whenever any of them differs. Its return value is ignored and
			// OnSettingsChanged is not called here.
			UpdateProposalSettings();
			
			this.RootManager.RegisterChangeListener(this);
		}
		
		internal override void Dispose()
		{
			if (this.ExpenseDefinitions != null)
			{
				this.ExpenseDefinitions.changeListeners.Remove(this);
				this.ExpenseDefinitions = null;
			}
			this.RootManager.UnregisterChangeListener(this);
			base.Dispose();
		}

		public bool EnableWeeklyRate { get; private set; }
		/// <summary>
		/// Derived, not stored: true only when both the multi-qty flag and the weekly rate flag are
		/// set. The monthly pair below works the same way.
		/// </summary>
		public bool EnableWeeklyQty { get { return EnableMultiQty && EnableWeeklyRate; } }
		public bool EnableMultiQty { get; private set; }
		public double DaysPerWeek { get; private set; }

		public bool EnableMonthlyRate { get; private set; }
		public bool EnableMonthlyQty { get { return EnableMultiQty && EnableMonthlyRate; } }
		public double DaysPerMonth { get; private set; }

		public byte PeoplePerCar { get; private set; }
		public TravelMiscQtyFormula MiscQtyFormula { get; private set; }

		public double PerDiemSingleDay { get; private set; }
		public double PerDiemFirstDay { get; private set; }
		public double PerDiemLastDay { get; private set; }
		public bool AutoProtectTripEdits { get; private set; }
		public TravelRateTable TravelRateTable { get; private set; }

		// Returns true if any changes to the proposals were made.
		bool UpdateProposalSettings()
		{
			ProposalDataBuffer proposal = this.Proposal.DataBuffer;
			// Change test: proposal-level values are compared first, and rate-table values only
			// while a cached table exists. The weekly and monthly qty checks use the derived
			// properties. Any difference recopies everything and returns true.
			if (this.PeoplePerCar != proposal.PeoplePerCar || this.MiscQtyFormula != proposal.MiscQtyFormula || this.AutoProtectTripEdits != proposal.AutoProtectTripEdits || this.PerDiemSingleDay != proposal.PerDiemSingleDay || this.PerDiemFirstDay != proposal.PerDiemFirstDay || this.PerDiemLastDay != proposal.PerDiemLastDay || this.TravelRateTable != proposal.TravelRateTable || (this.TravelRateTable != null && (this.EnableWeeklyRate != this.TravelRateTable.EnableWeeklyRentalCarRate || this.EnableWeeklyQty != this.TravelRateTable.EnableWeeklyRentalCarQty || this.DaysPerWeek != this.TravelRateTable.DaysPerWeek || this.EnableMonthlyRate != this.TravelRateTable.EnableMonthlyRentalCarRate || this.EnableMonthlyQty != this.TravelRateTable.EnableMonthlyRentalCarQty || this.DaysPerMonth != this.TravelRateTable.DaysPerMonth)))
			{
				this.PeoplePerCar = proposal.PeoplePerCar;
				this.MiscQtyFormula = proposal.MiscQtyFormula;
				this.PerDiemSingleDay = proposal.PerDiemSingleDay;
				this.PerDiemFirstDay = proposal.PerDiemFirstDay;
				this.PerDiemLastDay = proposal.PerDiemLastDay;
				this.AutoProtectTripEdits = proposal.AutoProtectTripEdits;
				this.TravelRateTable = proposal.TravelRateTable;

				// With no rate table the three flags are cleared, while DaysPerWeek and
				// DaysPerMonth keep their last values.
				if (this.TravelRateTable != null)
				{
					this.EnableWeeklyRate = this.TravelRateTable.EnableWeeklyRentalCarRate;
					this.EnableMultiQty = this.TravelRateTable.EnableMultiRentalCarQty;
					this.DaysPerWeek = this.TravelRateTable.DaysPerWeek;
					this.EnableMonthlyRate = this.TravelRateTable.EnableMonthlyRentalCarRate;
					this.DaysPerMonth = this.TravelRateTable.DaysPerMonth;
				}
				else
					this.EnableWeeklyRate = this.EnableMonthlyRate = this.EnableMultiQty = false;
				return true;
			}
			return false;
		}
		void IProposalChangeListener.OnProposalChanged()
		{
			// Assignments are told only when UpdateProposalSettings found a difference, so
			// proposal edits that leave these settings alone cause no per-assignment work.
			if (this.UpdateProposalSettings())
				this.OnSettingsChanged();
		}
		void OnSettingsChanged()
		{
			foreach (TravelAssignment item in this.primaryKeyIndex)
				item.OnSettingsChanged();
		}

		public TravelExpenseQtyFormula GetExpenseQtyFormula(TravelExpenseDefinition expense)
		{
			// Miscellaneous expenses take the proposal-wide MiscQtyFormula cast to
			// TravelExpenseQtyFormula; every other type uses its own definition's QtyFormula.
			if (expense.Type.IsMiscellaneous()) return (TravelExpenseQtyFormula)this.MiscQtyFormula;
			return expense.DataBuffer.QtyFormula;
		}

		#region ITravelExpenseDefinitionChangeListener Members
		void ITravelExpenseDefinitionChangeListener.OnAttached(TravelExpenseDefinition source)
		{
			// Definitions that are not user-defined are neither cached nor announced, the same
			// filter used when the cache was seeded.
			if (!source.Type.IsUserDefined())
				return;
			this.userDefinedQtyFormulaInfo[source] = source.DataBuffer.QtyFormula;
			foreach (TravelAssignment item in this.primaryKeyIndex)
				item.OnUserDefinedExpenseAttached(source);
		}
		void ITravelExpenseDefinitionChangeListener.OnDetached(TravelExpenseDefinition source)
		{
			if (!source.Type.IsUserDefined())
				return;
			// Drops the cache entry before telling each assignment that the definition is gone.
			this.userDefinedQtyFormulaInfo.Remove(source);
			foreach (TravelAssignment item in this.primaryKeyIndex)
				item.OnUserDefinedExpenseDetached(source);
		}
		void ITravelExpenseDefinitionChangeListener.OnChanged(TravelExpenseDefinition source)
		{
			if (!source.Type.IsUserDefined())
				return;
			TravelExpenseQtyFormula qtyFormula = source.DataBuffer.QtyFormula;
			// A definition cached with formula A that raises OnChanged still holding A returns
			// before notifying anyone. If it now holds B, the entry becomes B and each assignment
			// gets OnUserDefinedExpenseQtyFormulaChanged. A definition missing from the cache is
			// added and announced.
			int index = this.userDefinedQtyFormulaInfo.IndexOfKey(source);
			if (index < 0)
				this.userDefinedQtyFormulaInfo.Add(source, qtyFormula);
			else
			{
				if (this.userDefinedQtyFormulaInfo.GetAt(index).Value == qtyFormula)
					return;
				this.userDefinedQtyFormulaInfo.SetValueAt(index, qtyFormula);
			}
			foreach (TravelAssignment item in this.primaryKeyIndex)
				item.OnUserDefinedExpenseQtyFormulaChanged(source);
		}
		#endregion
		#endregion


		#region Abstraction Implementation
		protected override TravelAssignmentCollection GetCollectionValue(Task parent) { return parent.travels; }
		protected override void SetCollectionValue(Task parent, TravelAssignmentCollection value) { parent.travels = value; }
		#endregion
	}
}
