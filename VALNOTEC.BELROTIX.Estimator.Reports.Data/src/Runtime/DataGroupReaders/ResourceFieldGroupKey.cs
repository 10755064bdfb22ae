/*
 * Extends the name key with a proposal id, so the same name under different proposals gives
 * different keys. Keys order by proposal id first and by name second, and their text form is the
 * id, a colon and the name.
 */
using System;

using VALNOTEC.BELROTIX.Reports.Data.Runtime;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime.DataGroupReaders
{
    public class ResourceFieldGroupKey : NameGroupKey
    {
        public ResourceFieldGroupKey(Guid proposal, string name) : base(name)
        {
            ProposalId = proposal;
        }

        #region GroupKey implementation

        protected override int CompareToCore(GroupKey other)
        {
            // Against a key of any other type, a plain NameGroupKey included, this returns -1.
            if (!(other is ResourceFieldGroupKey typedKey))
            {
                return -1;
            }

            var result = ProposalId.CompareTo(typedKey.ProposalId);
            if (result == 0)
            {
                // The name comparison runs only when the proposal ids are equal.
                result = base.CompareToCore(typedKey);
            }

            return result;
        }

        protected override string ToStringCore()
        {
            return $"{ProposalId}: {Name}";
        }

        #endregion

        public Guid ProposalId { get; }
    }
}
