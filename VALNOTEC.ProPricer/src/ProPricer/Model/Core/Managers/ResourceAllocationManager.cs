/*
 * Manages the resource allocations of a proposal, stored in the proposal's resourceAllocations
 * field. Before the base loader builds entities, PrepareLoaderDataSet sorts the incoming records
 * by their CalculationOrder value using a shared comparer. As a result, allocations are loaded in
 * calculation order rather than in the order the server sent them. The manager also reports itself
 * as an order-update service.
 */
using System ;
using System.Collections.Generic ;
using System.Data ;

using VALNOTEC.Core ;
using VALNOTEC.Core.Collections ;
using VALNOTEC.ProPricer ;
using VALNOTEC.ProPricer.Model ;
using VALNOTEC.ProPricer.Model.Core ;
using VALNOTEC.ProPricer.Model.Core.EntityModels ;
using VALNOTEC.ProPricer.Model.Core.DataBuffers ;
using VALNOTEC.ProPricer.Model.Core.EditContexts ;
using VALNOTEC.ProPricer.Data ;
using VALNOTEC.ProPricer.Data.Core ;
using VALNOTEC.ProPricer.Data.Core.DTO ;
using static VALNOTEC.ProPricer.Data.Core.ServerCommand ;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
    internal sealed class ResourceAllocationManager : BusinessEntity<Proposal, ResourceAllocationCollection, ResourceAllocation, ResourceAllocationData, ResourceAllocationDataBuffer, BOEditContext<ResourceAllocationDataBuffer>>.BMManager
    {
        private ResourceAllocationManager()
        {
        }

        protected override ResourceAllocationCollection GetCollectionValue(Proposal parent)
        {
            return parent.resourceAllocations;
        }

        protected override void SetCollectionValue(Proposal parent, ResourceAllocationCollection value)
        {
            parent.resourceAllocations = value;
        }

        internal override bool IsOrderUpdateService
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Sorts the loader records in place, ascending by CalculationOrder; for example, records
        /// with orders 3, 1, 2 arrive at the loader as 1, 2, 3.
        /// </summary>
        protected override void PrepareLoaderDataSet<TDataRecord>(ref DataContainer<TDataRecord> dataSet)
        {
            dataSet.Items.Sort(CalculationOrderComparer<TDataRecord>.Instance);
        }

        /// <summary>
        /// Compares two records only by the CalculationOrder of their data, so records with equal
        /// orders compare as equal. The constraint limits it to struct records that carry
        /// ResourceAllocationData.
        /// </summary>
        private sealed class CalculationOrderComparer<TDataRecord> : IComparer<TDataRecord> where TDataRecord : struct, IDataRecord<ResourceAllocationData>
        {
            private CalculationOrderComparer()
            {
            }

            public int Compare(TDataRecord x, TDataRecord y)
            {
                return x.Data.CalculationOrder.CompareTo(y.Data.CalculationOrder);
            }

            /// <summary>
            /// A single shared instance exists for each record type; the private constructor
            /// prevents any other instance from being created.
            /// </summary>
            public static readonly CalculationOrderComparer<TDataRecord> Instance = new CalculationOrderComparer<TDataRecord>();
        }
    }
}
