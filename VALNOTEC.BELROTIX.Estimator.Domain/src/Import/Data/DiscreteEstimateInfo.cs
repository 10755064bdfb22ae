/*
 * Records one discrete estimate: the PBS, task and alias it applies to, a set of integer-keyed
 * values, an equivalent-heads flag and an optional fee. IsDiscrete always returns true.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Core;
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    public sealed class DiscreteEstimateInfo : BaseInfo, IAliasEstimateInfo
    {
        private DiscreteEstimateInfo(Guid id,
            PBSInfo pbs,
            TaskInfo task,
            AliasInfo alias,
            KeyValuePair<int, double>[] values,
            bool isEquivalentHeads,
            double? fee)
            : base(id)
        {
            // A null PBS, task or alias raises ArgumentException, and a null values array raises
            // ArgumentNullException. An empty array is allowed, and a null fee means no fee.
            PBS = pbs ?? throw new ArgumentException("pbs");
            Task = task ?? throw new ArgumentException("task");
            Alias = alias ?? throw new ArgumentException("alias");
            Values = values ?? throw new ArgumentNullException("values");
            IsEquivalentHeads = isEquivalentHeads;
            Fee = fee;
        }

        public PBSInfo PBS { get; private set; }
        public TaskInfo Task { get; private set; }
        public AliasInfo Alias { get; private set; }
        /// <summary>
        /// Each pair holds an integer key and its amount; the array is kept exactly as passed.
        /// </summary>
        public KeyValuePair<int, double>[] Values { get; private set; }
        public bool IsEquivalentHeads { get; private set; }
        public bool IsDiscrete { get { return true; } }
        public double? Fee { get; private set; }

        public static class Factory
        {
            public static DiscreteEstimateInfo Create(Guid id,
                PBSInfo pbs,
                TaskInfo task,
                AliasInfo alias,
                KeyValuePair<int, double>[] values,
                bool isEquivalentHeads,
                double? fee)
            {
                return new DiscreteEstimateInfo(id, pbs, task, alias, values, isEquivalentHeads, fee);
            }
        }
    }
}
