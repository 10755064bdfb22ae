/*
 * Proposal group key that orders by name as NameGroupKey does, breaks ties by version, and prints
 * through DataUtils.GetProposalFullName of both.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime
{
    using VALNOTEC.BELROTIX.Reports.Data.Runtime;

    public class ProposalGroupKey : NameGroupKey
    {
        public ProposalGroupKey(string name, string version)
            :base(name)
        {
            Version = version;
        }

        public string Version { get; }

        protected override int CompareToCore(GroupKey other)
        {
            // A key that is not a ProposalGroupKey, even a plain NameGroupKey, sorts after this
            // one.
            if (!(other is ProposalGroupKey otherKey))
                return -1;

            var result = base.CompareToCore(otherKey);

            if (result == 0)
                result = Version.CompareTo(otherKey.Version);

            return result;
        }

        protected override string ToStringCore()
        {
            return DataUtils.GetProposalFullName(Name, Version);
        }
    }
}
