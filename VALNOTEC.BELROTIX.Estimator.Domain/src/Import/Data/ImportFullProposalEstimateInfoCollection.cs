/*
 * Holds imported alias estimates in insertion order and lets callers look them up by task. Each
 * Add overload builds one estimate through a factory and appends it: the first builds it from a
 * distribution, the second from discrete period values. No duplicate check is made, so one task
 * can carry several estimates.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
	public sealed class ImportFullProposalEstimateInfoCollection : IEnumerable<IImportFullProposalAliasEstimateInfo>
    {
        IList<IImportFullProposalAliasEstimateInfo> estimates = null;

        public ImportFullProposalEstimateInfoCollection()
        {
            estimates = new List<IImportFullProposalAliasEstimateInfo>();
        }

        public int Count => estimates.Count;

        public void Add(Guid id, PBSInfo pbs, TaskInfo task, ImportFullProposalAliasInfo alias, EstimateDistributionInfo distribution, bool isEquivalentHeads, double? fee)
        {
            var estimate = ImportFullProposalEstimateInfo.Factory.Create(id, pbs, task, alias, distribution, isEquivalentHeads, fee);
            estimates.Add(estimate);
        }

        public void Add(Guid id, PBSInfo pbs, TaskInfo task, ImportFullProposalAliasInfo alias, KeyValuePair<int, double>[] values, bool isEquivalentHeads, double? fee)
        {
            var estimate = ImportFullProposalDiscreteEstimateInfo.Factory.Create(id, pbs, task, alias, values, isEquivalentHeads, fee);
            estimates.Add(estimate);
        }

        /// <summary>
        /// Returns the first estimate added for the task id, or null when none matches; FindAll
        /// returns every match instead.
        /// </summary>
        public IImportFullProposalAliasEstimateInfo Find(Guid task)
        {
            return estimates.FirstOrDefault(e => e.Task.Id == task);
        }

        /// <summary>
        /// Matches are yielded lazily while the list is walked, so adding to this collection before
        /// the caller finishes iterating makes the list enumerator throw.
        /// </summary>
        public IEnumerable<IImportFullProposalAliasEstimateInfo> FindAll(Guid task)
        {
            foreach (var estimate in estimates)
            {
                if (estimate.Task.Id != task)
                    continue;

                yield return estimate;
            }
        }

        public IEnumerator<IImportFullProposalAliasEstimateInfo> GetEnumerator()
        {
            return estimates.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
