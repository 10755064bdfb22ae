/*
 * Builds a fixed set of eight resource estimates from the values on Data and returns them as an
 * already-completed task, under the loader name "ResourceEstimate". Each estimate points at one of
 * the tasks T1 to T6 and one resource alias R1 to R8, and is dated at the start of its task's
 * period. Several estimates can share a task: T1 and T3 each carry two.
 */
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Reports.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Source
{

    [DataLoaderName("ResourceEstimate")]
    public class ProposalResourceEstimateInMemoryDataLoader : EstimatorDataLoader<IEnumerable<ResourceEstimate>>
    {
        protected override Task<IEnumerable<ResourceEstimate>> GetDataCore(EstimatorDataRuntimeContext context)
        {
            var list = new List<ResourceEstimate>();

            // Every row uses position 0, and its cost is ten times its amount (10 gives 100, 80
            // gives 800).
            Add(list, EntityId.NextId(), Data.PBS111Id, Data.T1Id, Data.R1AliasId, false, Data.T1Period.StartDate, 0, 10, 100);
            Add(list, EntityId.NextId(), Data.PBS111Id, Data.T1Id, Data.R2AliasId, false, Data.T1Period.StartDate, 0, 20, 200);
            Add(list, EntityId.NextId(), Data.PBS111Id, Data.T2Id, Data.R3AliasId, false, Data.T2Period.StartDate, 0, 30, 300);
            Add(list, EntityId.NextId(), Data.PBS112Id, Data.T3Id, Data.R4AliasId, false, Data.T3Period.StartDate, 0, 40, 400);
            Add(list, EntityId.NextId(), Data.PBS112Id, Data.T3Id, Data.R5AliasId, false, Data.T3Period.StartDate, 0, 50, 500);
            Add(list, EntityId.NextId(), Data.PBS12Id, Data.T4Id, Data.R6AliasId, false, Data.T4Period.StartDate, 0, 60, 600);
            Add(list, EntityId.NextId(), Data.PBS122Id, Data.T5Id, Data.R7AliasId, false, Data.T5Period.StartDate, 0, 70, 700);
            Add(list, EntityId.NextId(), Data.PBS211Id, Data.T6Id, Data.R8AliasId, false, Data.T6Period.StartDate, 0, 80, 800);

            // The namespace is spelled out because the imported Model namespace also holds a Task
            // type.
            return System.Threading.Tasks.Task.FromResult(list.AsEnumerable());
        }

        /// <summary>
        /// Builds one estimate and appends it to the caller's list. The alias argument becomes
        /// SourceId and the cost argument becomes DirectCost.
        /// </summary>
        private void Add(List<ResourceEstimate> list, Guid id, Guid pbs, Guid task, Guid alias, bool equivalentHeads,
            DateTime date, int position, double amount, double cost)
        {
            var estimate = new ResourceEstimate
            {
                Id = id,
                SourceId = alias,
                TaskId = task,
                Amount = amount,
                DirectCost = cost,
                Date = date,
                Position = position
            };

            list.Add(estimate);
        }
    }
}
