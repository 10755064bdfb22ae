/*
 * Manages the AccessTag collection of a Workspace and reads and writes it through the workspace's
 * accessTags field. It reports that order updates are supported. Before loaded records become
 * entities, PrepareLoaderDataSet sorts them by each record's InternalPosition, so the collection
 * is built in stored order.
 */
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	/// <summary>
	/// BO#0050 : AccessTag を扱う BO#0050 のブロックを管理するリソースコレクタの機能を提供します。
	/// </summary>
	internal sealed class AccessTagManager : EntityModels.BusinessEntity<Workspace, AccessTagCollection, AccessTag, AccessTagData, AccessTagDataBuffer, BOEditContext<AccessTagDataBuffer>>.BMManager
	{
		private AccessTagManager() { }

		protected override void Initialize()
		{
			base.Initialize();
		}

		protected override AccessTagCollection GetCollectionValue(Workspace parent) => parent.accessTags;
		protected override void SetCollectionValue(Workspace parent, AccessTagCollection value) => parent.accessTags = value;

		internal override bool IsOrderUpdateService => true;

		/// <summary>
		/// Reorders dataSet.Items in ascending InternalPosition. Records arriving with positions 3,
		/// 1, 2 are handed on as 1, 2, 3.
		/// </summary>
		protected override void PrepareLoaderDataSet<TDataRecord>(ref DataContainer<TDataRecord> dataSet)
		{
			VALNOTEC.Core.Collections.Algorithms.Sort(dataSet.Items, OrderComparer<TDataRecord>.Instance);
		}

		sealed class OrderComparer<TDataRecord> : System.Collections.Generic.IComparer<TDataRecord> where TDataRecord : struct, IDataRecord<AccessTagData>, VALNOTEC.ProPricer.Data.IIdProvider, IDataUnit
		{
			public static readonly OrderComparer<TDataRecord> Instance = new OrderComparer<TDataRecord>();

			private OrderComparer() { }

			/// <summary>
			/// Compares only InternalPosition, so two records with the same position count as equal
			/// to the sort.
			/// </summary>
			public int Compare(TDataRecord x, TDataRecord y) => x.Data.InternalPosition.CompareTo(y.Data.InternalPosition);
		}
	}
}
