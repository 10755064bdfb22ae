/*
 * Carries the inputs for creating one task: a name, either a duration with an offset or a fixed
 * period, and a function that gives each custom field's raw value. The two constructors match the
 * two scheduling modes. HasPeriod tells them apart, because only the period constructor sets
 * Period and only the other constructor sets DurationValue and Offset.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class CreateTaskInfo
    {
        public CreateTaskInfo(StandardName name, DurationValue durationValue, DurationOffset offset, Func<TaskCustomFieldDefinition, string> getRawValue = null)
        {
            if (name == null)
                throw new ArgumentNullException(nameof(name));

            if (durationValue == null)
                throw new ArgumentNullException(nameof(durationValue));

            if (offset == null)
                throw new ArgumentNullException(nameof(offset));

            Name = name;
            DurationValue = durationValue;
            Offset = offset;
            // Defaults to a function returning null, so GetRawValue can be called without a null
            // check.
            GetRawValue = getRawValue ?? ((d) => null);
        }

        public CreateTaskInfo(StandardName name, Period period, Func<TaskCustomFieldDefinition, string> getRawValue = null)
        {
            if (name == null)
                throw new ArgumentNullException(nameof(name));

            if (period == null)
                throw new ArgumentNullException(nameof(period));

            Name = name;
            Period = period;
            GetRawValue = getRawValue ?? ((d) => null);
        }

        public StandardName Name { get; private set; }
        public DurationValue DurationValue { get; private set; }
        public DurationOffset Offset { get; private set; }
        public Period Period { get; private set; }
        public Func<TaskCustomFieldDefinition, string> GetRawValue { get; private set; }
        public bool HasPeriod { get => Period != null; }
    }
}
