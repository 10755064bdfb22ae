/*
 * A group key that orders task custom fields first by proposal Id and then by name, and prints as
 * "proposal: name".
 */
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime.DataGroupReaders
{
    public class TaskCustomFieldGroupKey : NameGroupKey
    {
        public TaskCustomFieldGroupKey(Guid proposal, string name)
            : base(name)
        {
            ProposalId = proposal;
        }

        public Guid ProposalId { get; }

        protected override int CompareToCore(GroupKey other)
        {
            // Any other kind of key sorts after this one.
            if (!(other is TaskCustomFieldGroupKey o))
            {
                return -1;
            }

            var result = this.ProposalId.CompareTo(o.ProposalId);
            if (result == 0)
            {
                // The name comparison from the base key only decides the order when the two
                // proposal Ids are equal.
                result = base.CompareToCore(o);
            }

            return result;
        }

        protected override string ToStringCore() =>
            string.Format(@"{0}: {1}",
                ProposalId,
                Name);
    }
}
