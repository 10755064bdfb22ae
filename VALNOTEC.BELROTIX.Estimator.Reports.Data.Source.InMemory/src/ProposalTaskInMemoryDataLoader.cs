/*
 * Supplies six fixed tasks, T1 to T6, under the loader name "Task". Each task is tied to a PBS
 * entry on Data and spans that task's period. Tasks can share a PBS entry: T1 and T2 both sit
 * under PBS111. The list is wrapped in an already-completed task, so no asynchronous work takes
 * place and callers get the data at once. Ids, names, descriptions and periods all come from Data,
 * so these rows line up with the resource estimates that reference the same task ids.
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
    [DataLoaderName("Task")]
    public class ProposalTaskInMemoryDataLoader : EstimatorDataLoader<IEnumerable<Model.Task>>
    {
        protected override Task<IEnumerable<Model.Task>> GetDataCore(EstimatorDataRuntimeContext context)
        {
            var list = new List<Model.Task>();

            // Duration is the period's GetDuration() result cast to int; if that result has a
            // fractional part, the cast truncates it toward zero (4.7 becomes 4) rather than
            // rounding.
            Add(list, Data.PBS111Id, Data.T1Id, Data.T1Name, Data.T1Description, Data.T1Period.StartDate, Data.T1Period.EndDate, (int)Data.T1Period.GetDuration());
            Add(list, Data.PBS111Id, Data.T2Id, Data.T2Name, Data.T2Description, Data.T2Period.StartDate, Data.T2Period.EndDate, (int)Data.T2Period.GetDuration());
            Add(list, Data.PBS112Id, Data.T3Id, Data.T3Name, Data.T3Description, Data.T3Period.StartDate, Data.T3Period.EndDate, (int)Data.T3Period.GetDuration());
            Add(list, Data.PBS12Id, Data.T4Id, Data.T4Name, Data.T4Description, Data.T4Period.StartDate, Data.T4Period.EndDate, (int)Data.T4Period.GetDuration());
            Add(list, Data.PBS122Id, Data.T5Id, Data.T5Name, Data.T5Description, Data.T5Period.StartDate, Data.T5Period.EndDate, (int)Data.T5Period.GetDuration());
            Add(list, Data.PBS211Id, Data.T6Id, Data.T6Name, Data.T6Description, Data.T6Period.StartDate, Data.T6Period.EndDate, (int)Data.T6Period.GetDuration());

            return System.Threading.Tasks.Task.FromResult(list.AsEnumerable());
        }

        /// <summary>
        /// boe and sow default to null, and none of the calls above pass them, so every task here
        /// has null BOE and SOW.
        /// </summary>
        private void Add(List<Model.Task> list, EntityId pbs, EntityId id, string name, string description, DateTime startDate,
            DateTime endDate, int duration, string boe = null, string sow = null)
        {
            var task = new Model.Task
            {
                PBSId = pbs,
                Id = id,
                Name = name,
                Description = description,
                StartDate = startDate,
                EndDate = endDate,
                Duration = duration,
                BOE = boe,
                SOW = sow
            };

            list.Add(task);
        }
    }
}
