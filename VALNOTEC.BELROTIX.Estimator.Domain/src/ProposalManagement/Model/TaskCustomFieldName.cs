/*
 * Value object for a custom task field name whose maximum-length hook for the NameValue base
 * returns 20, with an implicit conversion from string.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model {
    public sealed class TaskCustomFieldName : NameValue<TaskCustomFieldName> {
        public TaskCustomFieldName(string value) : base(value) { }
        protected override byte GetMaxLength() { return 20; }

        public static implicit operator TaskCustomFieldName(string value) { return new TaskCustomFieldName(value); }
    }
}
