/*
 * Exception that carries one task custom field list value and reports that it is in use, building
 * its message from that value's name in GetMessage.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class CustomTaskFieldRequiredValueIsUsedException : EstimatorException
    {
        public CustomTaskFieldRequiredValueIsUsedException(TaskCustomFieldDefinitionListValue value)
            : base(null)
        {
            // Rejecting null here matters because GetMessage reads Value.Name.Value without any
            // guard.
            if (value == null) throw new ArgumentNullException(nameof(value));

            Value = value;
        }

        public TaskCustomFieldDefinitionListValue Value { get; private set; }

        protected override string GetMessage()
        {
            return $"Custom Task Field Value '{Value.Name.Value}' is used";
        }
    }
}
