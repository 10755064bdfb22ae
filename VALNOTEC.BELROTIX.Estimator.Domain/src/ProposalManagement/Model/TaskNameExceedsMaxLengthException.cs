/*
 * Reports a task name longer than the allowed maximum and keeps both values for the message and
 * for callers.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class TaskNameExceedsMaxLengthException : EstimatorException
    {
        public TaskNameExceedsMaxLengthException(StandardName name, StandardMaxLength maxLength) : base(null)
        {
            // Both are required because GetMessage reads each Value.
            if (name == null) { throw new ArgumentNullException(nameof(name)); }
            if (maxLength == null) { throw new ArgumentNullException(nameof(maxLength)); }

            Name = name;
            MaxLength = maxLength;
        }

        public StandardName Name { get; private set; }
        public StandardMaxLength MaxLength { get; private set; }

        protected override string GetMessage()
        {
            // For example, name "Design" with a maximum of 4 gives "'Design' exceeds length of 4."
            return $"'{Name.Value}' exceeds length of {MaxLength.Value}.";
        }
    }
}
