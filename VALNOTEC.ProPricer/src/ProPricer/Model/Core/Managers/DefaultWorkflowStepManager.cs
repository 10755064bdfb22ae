/*
 * Manages the default workflow steps on ProposalDefaults, as the role manager does, but hooks
 * loading. Before records become items, the data set is sorted by step type and then by position,
 * so item order is set the same way whatever order storage returned. It also overrides
 * IsOrderUpdateService to true for the inherited manager code.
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
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	using Element = DefaultWorkflowStep;  // Ease sub-managers generic type referral without hurting usage elegancy.

	sealed class DefaultWorkflowStepManager: UniqueNamedEntity<ProposalDefaults, DefaultWorkflowStepCollection, DefaultWorkflowStep, DefaultWorkflowStepData, DefaultWorkflowStepDataBuffer, BOEditContext<DefaultWorkflowStepDataBuffer>>.BMManager
	{
		#region Constructor(s)
		DefaultWorkflowStepManager() {}
		#endregion


		#region Abstraction Implementation
		protected override DefaultWorkflowStepCollection GetCollectionValue(ProposalDefaults parent) { return parent.workflowSteps; }
		protected override void SetCollectionValue(ProposalDefaults parent, DefaultWorkflowStepCollection value) { parent.workflowSteps = value; }
		#endregion


		#region Loader
		// Sort for ensuring order properties of the items gets set in a consistent order independent of the order they were loaded.
		protected override void PrepareLoaderDataSet<TDataRecord>(ref DataContainer<TDataRecord> dataSet)
		{
			Algorithms.Sort<TDataRecord>(dataSet.Items, OrderComparer<TDataRecord>.Instance); // Must use a stable sort.
		}

		internal override bool IsOrderUpdateService { get { return true; } }

		sealed class OrderComparer<TDataRecord>: IComparer<TDataRecord>
			where TDataRecord: struct, IDataRecord<DefaultWorkflowStepData>, IIdProvider, IDataUnit
		{
			OrderComparer() {}
			/// <summary>
			/// One shared comparer per record type; it keeps no fields, so a single instance serves
			/// every sort.
			/// </summary>
			public static readonly OrderComparer<TDataRecord> Instance = new OrderComparer<TDataRecord>();

			public int Compare(TDataRecord x, TDataRecord y)
			{
				// Compares by Type as an int, then by Position. Records (Type 2, Pos 1), (Type 1,
				// Pos 5) and (Type 1, Pos 3) sort to (1,3), (1,5), (2,1), and records equal in
				// both keep their loaded order.
				int comparison = ((int)x.Data.Type).CompareTo((int)y.Data.Type);
				return comparison != 0 ? comparison : x.Data.Position.CompareTo(y.Data.Position);
			}
		}
		#endregion
	}
}
