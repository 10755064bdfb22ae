/*
 * A task custom field value for one definition, holding an optional list-value Guid or date.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public sealed class TaskCustomFieldValueSnapshot
    {
        public Guid Definition;
        public Guid? ListValue;
        public DateTime? Date;
    }
}
