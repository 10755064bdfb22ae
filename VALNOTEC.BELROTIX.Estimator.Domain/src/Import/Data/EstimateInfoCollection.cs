/*
 * Ordered list of alias estimates for an import. The two Add overloads pick the estimate type by
 * their fifth argument: a distribution creates an EstimateInfo, and a value array creates a
 * DiscreteEstimateInfo. Duplicates are kept, and searches by task id scan the list in insertion
 * order.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    public sealed class EstimateInfoCollection : IEnumerable<IAliasEstimateInfo>
    {
        #region Constructor

        public EstimateInfoCollection()
        {
            this.estimates = new List<IAliasEstimateInfo>();
        }

        #endregion



        #region Public Methods

        /// <summary>
        /// Any validation failure in EstimateInfo's constructor propagates, and nothing is added to
        /// the list.
        /// </summary>
        public void Add(Guid id, PBSInfo pbs, TaskInfo task, AliasInfo alias, EstimateDistributionInfo distribution, Boolean isEquivalentHeads, Double? fee)
        {
            var estimate = EstimateInfo.Factory.Create(id, pbs, task, alias, distribution, isEquivalentHeads, fee);
            this.estimates.Add(estimate);
        }

        /// <summary>
        /// Overload resolution on the array argument routes here, creating the discrete estimate
        /// type instead of EstimateInfo.
        /// </summary>
        public void Add(Guid id, PBSInfo pbs, TaskInfo task, AliasInfo alias, KeyValuePair<Int32, Double>[] values, Boolean isEquivalentHeads, Double? fee)
        {
            var estimate = DiscreteEstimateInfo.Factory.Create(id, pbs, task, alias, values, isEquivalentHeads, fee);
            this.estimates.Add(estimate);
        }

        /// <summary>
        /// Returns the earliest estimate added for the task, or null; FindAll yields every match
        /// when a task has several.
        /// </summary>
        public IAliasEstimateInfo Find(Guid task)
        {
            return this.estimates.FirstOrDefault(e => e.Task.Id == task);
        }

        /// <summary>
        /// This is a lazy iterator: the list is only walked when the result is enumerated. Adding
        /// estimates during that enumeration makes the List enumerator throw.
        /// </summary>
        public IEnumerable<IAliasEstimateInfo> FindAll(Guid task)
        {
            foreach (var estimate in this.estimates)
            {
                if (estimate.Task.Id == task)
                {
                    yield return estimate;
                }
            }
        }

        #endregion



        #region Private Fields

        private IList<IAliasEstimateInfo> estimates;

        public int Count
        {
            get
            {
                return this.estimates.Count;
            }
        }

        #endregion



        #region IEnumerable Implementation

        /// <see cref="IEnumerable{T}."/>
        public IEnumerator<IAliasEstimateInfo> GetEnumerator()
        {
            return this.estimates.GetEnumerator();
        }

        /// <see cref="IEnumerable{T}."/>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion
    }
}
