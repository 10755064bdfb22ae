/*
 * Ties WorkflowStep entities to their owning Proposal through workflowSteps. Unlike the other
 * managers here, it overrides PrepareLoaderDataSet to sort the loader's records by step type and
 * then by position. It also reports true for the base's IsOrderUpdateService flag.
 */
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using System;
using System.Collections.Generic;
using System.Data;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
    using DataTable = System.Data.DataTable;

    internal sealed class WorkflowStepManager :
        BusinessEntity<Proposal, WorkflowStepCollection, WorkflowStep, VALNOTEC.ProPricer.Data.Core.DTO.WorkflowStepData, VALNOTEC.ProPricer.Model.Core.DataBuffers.WorkflowStepDataBuffer, BOEditContext<VALNOTEC.ProPricer.Model.Core.DataBuffers.WorkflowStepDataBuffer>>.BMManager
    {
        private WorkflowStepManager() { }

        protected override WorkflowStepCollection GetCollectionValue(Proposal parent)
        { return parent.workflowSteps; }
        protected override void SetCollectionValue(Proposal parent, WorkflowStepCollection value)
        { parent.workflowSteps = value; }

        protected override void PrepareLoaderDataSet<TDataRecord>(ref DataContainer<TDataRecord> dataSet)
        {
            // Example: records with (Type, Position) of (2, 1), (1, 5) and (1, 3) come out as (1,
            // 3), (1, 5), (2, 1).
            dataSet.Items.Sort(OrderComparer<TDataRecord>.Instance);
        }
        
        internal override bool IsOrderUpdateService { get { return true; } }

        private sealed class OrderComparer<TDataRecord>: IComparer<TDataRecord>
            where TDataRecord: struct, IDataRecord<VALNOTEC.ProPricer.Data.Core.DTO.WorkflowStepData>, IIdProvider, IDataUnit
        {
            private OrderComparer() { }

            public int Compare(TDataRecord x, TDataRecord y)
            {
                // Type is compared by its byte value; Position breaks ties only when the types
                // match.
                int typeDiff = ((byte)x.Data.Type).CompareTo((byte)y.Data.Type);
                return typeDiff == 0? x.Data.Position.CompareTo(y.Data.Position): typeDiff;
            }

            /// <summary>
            /// One shared comparer per record type; the private constructor makes this the only
            /// instance.
            /// </summary>
            public static readonly OrderComparer<TDataRecord> Instance = new OrderComparer<TDataRecord>();
        }
    }
}
