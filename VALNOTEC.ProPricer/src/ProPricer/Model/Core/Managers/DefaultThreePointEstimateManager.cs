/*
 * Manages the default three-point estimates stored under a ProposalDefaults object by binding its
 * threePointEstimates field to the generic business-entity manager. Before any items are built,
 * each incoming record set is reordered by Priority using one shared comparer.
 */
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	/// <summary>
	/// BO#0048 : DefaultThreePointEstimate を扱う BO#0048 のブロックを管理するリソースコレクタの機能を提供します。
	/// </summary>
	internal sealed class DefaultThreePointEstimateManager : EntityModels.BusinessEntity<ProposalDefaults, DefaultThreePointEstimateCollection, DefaultThreePointEstimate, DefaultThreePointEstimateData, DefaultThreePointEstimateDataBuffer, BOEditContext<DefaultThreePointEstimateDataBuffer>>.BMManager
	{
		private DefaultThreePointEstimateManager() { }

		protected override DefaultThreePointEstimateCollection GetCollectionValue(ProposalDefaults parent) => parent.threePointEstimates;
		protected override void SetCollectionValue(ProposalDefaults parent, DefaultThreePointEstimateCollection value) => parent.threePointEstimates = value;

		/// <summary>
		/// Estimates are ordered by priority, so the loader sorts records before building items.
		/// </summary>
		internal override bool IsOrderUpdateService => true;

		/// <summary>
		/// The container is passed by ref and sorted in place, so the loader reads the reordered
		/// records. Records with equal Priority compare as 0, so Algorithms.Sort decides their
		/// relative order.
		/// </summary>
		protected override void PrepareLoaderDataSet<TDataRecord>(ref DataContainer<TDataRecord> dataSet)
		{
			Algorithms.Sort(dataSet.Items, PriorityComparer<TDataRecord>.Instance);
		}

		sealed class PriorityComparer<TDataRecord> : System.Collections.Generic.IComparer<TDataRecord> where TDataRecord : struct, IDataRecord<DefaultThreePointEstimateData>, VALNOTEC.ProPricer.Data.IIdProvider, IDataUnit
		{
			/// <summary>
			/// A single stateless instance for each record type, so sorting never allocates a new
			/// comparer.
			/// </summary>
			public static readonly PriorityComparer<TDataRecord> Instance = new PriorityComparer<TDataRecord>();

			private PriorityComparer() { }

			/// <summary>
			/// Sorts ascending by Priority; for example priorities 5, 0, 2 load as 0, 2, 5.
			/// </summary>
			public int Compare(TDataRecord x, TDataRecord y) => x.Data.Priority.CompareTo(y.Data.Priority);
		}
	}
}
