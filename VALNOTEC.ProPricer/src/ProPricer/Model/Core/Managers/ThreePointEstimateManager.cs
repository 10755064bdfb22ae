/*
 * Manages a Proposal's three-point estimates through its threePointEstimates field and keeps them
 * ordered by priority. Before the base loader processes a data set, the records are sorted by
 * ascending Priority, so the estimates are loaded in priority order. The manager also reports
 * itself as an order update service.
 */
using System.Collections.Generic;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	internal sealed class ThreePointEstimateManager :
		BusinessEntity<Proposal, ThreePointEstimateCollection,
			ThreePointEstimate, ThreePointEstimateData,
			ThreePointEstimateDataBuffer, BOEditContext<ThreePointEstimateDataBuffer>>.BMManager
	{
		private ThreePointEstimateManager() { }

		protected override ThreePointEstimateCollection GetCollectionValue(Proposal parent) => parent.threePointEstimates;

		protected override void SetCollectionValue(Proposal parent, ThreePointEstimateCollection value) => parent.threePointEstimates = value;

		internal override bool IsOrderUpdateService => true;

		protected override void PrepareLoaderDataSet<TDataRecord>(ref DataContainer<TDataRecord> dataSet)
		{
			// The sort works in place on the container's items. For example, priorities 3, 1 and 2
			// end up as 1, 2 and 3. How equal priorities are ordered is left to Algorithms.Sort.
			Algorithms.Sort(dataSet.Items, PriorityComparer<TDataRecord>.Instance);
		}

		private sealed class PriorityComparer<TDataRecord> : IComparer<TDataRecord>
			where TDataRecord : struct, IDataRecord<ThreePointEstimateData>, IIdProvider, IDataUnit
		{
			private PriorityComparer() { }

			public int Compare(TDataRecord x, TDataRecord y)
			{
				return x.Data.Priority.CompareTo(y.Data.Priority);
			}

			/// <summary>
			/// One shared comparer per record type. The private constructor means this static field
			/// is the only instance.
			/// </summary>
			public static readonly PriorityComparer<TDataRecord> Instance = new PriorityComparer<TDataRecord>();
		}
	}
}
