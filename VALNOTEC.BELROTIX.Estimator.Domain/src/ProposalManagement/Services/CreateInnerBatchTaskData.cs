/*
 * Carries the input for creating one task in a batch, in one of two scheduling forms: a duration
 * with an offset, or an optional start and end date.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class CreateInnerBatchTaskData
    {
        /// <summary>
        /// Duration form: id, PBS, name, duration and offset are required, and StartDate and
        /// EndDate stay null, so HasPeriod is false. Description, fields and profit fee may be
        /// null.
        /// </summary>
        public CreateInnerBatchTaskData(
            EntityId id,
            EntityId PBS,
            StandardName name,
            StandardText description,
            DurationValue duration,
            DurationOffset offset,
            System.Collections.Generic.KeyValuePair<Guid, object>[] fields,
            double? profitFee)
        {
            this.Id = id ?? throw new ArgumentNullException(nameof(id));
            this.PBS = PBS ?? throw new ArgumentNullException(nameof(PBS));
            this.Name = name ?? throw new ArgumentNullException(nameof(name));
            this.Duration = duration ?? throw new ArgumentNullException(nameof(duration));
            this.Offset = offset ?? throw new ArgumentNullException(nameof(offset));
            this.Description = description;
            this.Fields = fields;
            this.ProfitFee = profitFee;
        }

        /// <summary>
        /// Date form: only id, PBS and name are required. Duration and Offset stay null, so callers
        /// must read the dates instead, and either date may be null.
        /// </summary>
        public CreateInnerBatchTaskData(
            EntityId id,
            EntityId PBS,
            StandardName name,
            StandardText description,
            DateTime? startDate,
            DateTime? endDate,
            System.Collections.Generic.KeyValuePair<Guid, object>[] fields,
            double? profitFee)
        {
            this.Id = id ?? throw new ArgumentNullException(nameof(id));
            this.PBS = PBS ?? throw new ArgumentNullException(nameof(PBS));
            this.Name = name ?? throw new ArgumentNullException(nameof(name));
            this.StartDate = startDate;
            this.EndDate = endDate;
            this.Description = description;
            this.Fields = fields;
            this.ProfitFee = profitFee;
        }


        public EntityId Id { get; private set; }
        /// <summary>
        /// PBS and ProfitFee are the only properties settable after construction; a later PBS
        /// assignment is not null-checked like the constructor's.
        /// </summary>
        public EntityId PBS { get; set; }
        public StandardName Name { get; private set; }
        public StandardText Description { get; private set; }
        public DurationValue Duration { get; private set; }
        public DurationOffset Offset { get; private set; }
        public DateTime? StartDate { get; private set; }
        public DateTime? EndDate { get; private set; }
        public double? ProfitFee { get; set; }
        public System.Collections.Generic.KeyValuePair<Guid, object>[] Fields { get; private set; }

        /// <summary>
        /// True only when both dates are present, e.g. a start date with no end date gives false.
        /// </summary>
        public Boolean HasPeriod => this.StartDate.HasValue && this.EndDate.HasValue;
    }
}
