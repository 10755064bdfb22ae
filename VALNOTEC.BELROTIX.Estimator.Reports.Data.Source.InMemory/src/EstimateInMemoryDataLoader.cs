/*
 * Builds flat estimate rows for reports by loading breakdown nodes, tasks, resources and resource
 * estimates through other in-memory loaders and joining them. Each breakdown node yields at least
 * one row: a bare node row if it has no tasks, a node-and-task row for each task without
 * estimates, and one full row per estimate. Rows follow node order, then task order within a node,
 * then estimate order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Source
{
    /// <summary>
    /// Registered under the name EstimateData instead of the type name.
    /// </summary>
    [DataLoaderName("EstimateData")]
    public class EstimateInMemoryDataLoader : EstimatorDataLoader<IEnumerable<ProposalResourceEstimateData>>
    {
        protected override async Task<IEnumerable<ProposalResourceEstimateData>> GetDataCore(EstimatorDataRuntimeContext context)
        {
            // Each load is awaited before the next starts, so the five loads run one after
            // another.
            await GetProposal(context);

            var pbsData = await GetPBS(context);

            var tasks = await GetTasks(context);

            // Keyed by SourceId for the per-estimate lookup below; ToDictionary throws if two
            // resources share a SourceId.
            var resources = (await GetResources(context)).ToDictionary(i => i.SourceId);

            var estimates = await GetResourceEstimates(context);

            List<ProposalResourceEstimateData> result = new List<ProposalResourceEstimateData>();
            foreach (var pbs in pbsData)
            {
                // Tasks whose PBSId matches no loaded node never reach the result.
                var pbsTasks = tasks.Where(t => t.PBSId == pbs.Id);
                if (!pbsTasks.Any())
                {
                    result.Add(new ProposalResourceEstimateData
                                   {
                                       PBS = pbs
                                   });
                }
                else
                {
                    foreach (var task in pbsTasks)
                    {
                        // Example: a node with tasks A and B, where A has three estimates and B
                        // none, gives four rows, three full rows for A and one task-only row for
                        // B.
                        var taskEstimates = estimates.Where(e => e.TaskId == task.Id);
                        if (!taskEstimates.Any())
                        {
                            result.Add(new ProposalResourceEstimateData
                                           {
                                               PBS = pbs,
                                               Task = task
                                           });
                        }
                        else
                        {
                            foreach (var taskEstimate in taskEstimates)
                            {
                                // The indexer throws KeyNotFoundException when an estimate's
                                // SourceId has no matching resource, which fails the whole load.
                                result.Add(new ProposalResourceEstimateData
                                               {
                                                   PBS = pbs,
                                                   Task = task,
                                                   Resource = resources[taskEstimate.SourceId],
                                                   Estimate = taskEstimate
                                               });
                            }
                        }
                    }
                }
            }

            return result;
        }

        private async Task<Proposal> GetProposal(EstimatorDataRuntimeContext context)
        {
            // LoadData takes the result type and the supplying loader type, so each helper only
            // pins which loader provides that part.
            return await LoadData<Proposal, ProposalInMemoryDataLoader>(context);
        }

        private async Task<IEnumerable<ProposalBreakdownStructure>> GetPBS(EstimatorDataRuntimeContext context)
        {
            return await LoadData<IEnumerable<ProposalBreakdownStructure>, ProposalBreakdownStructureInMemoryDataLoader>(context);
        }

        private async Task<IEnumerable<Model.Task>> GetTasks(EstimatorDataRuntimeContext context)
        {
            return await LoadData<IEnumerable<Model.Task>, ProposalTaskInMemoryDataLoader>(context);
        }

        private async Task<IEnumerable<Resource>> GetResources(EstimatorDataRuntimeContext context)
        {
            return await LoadData<IEnumerable<Resource>, ProposalResourceInMemoryDataLoader>(context);
        }

        private async Task<IEnumerable<ResourceEstimate>> GetResourceEstimates(EstimatorDataRuntimeContext context)
        {
            return await LoadData<IEnumerable<ResourceEstimate>, ProposalResourceEstimateInMemoryDataLoader>(context);
        }

    }
}
