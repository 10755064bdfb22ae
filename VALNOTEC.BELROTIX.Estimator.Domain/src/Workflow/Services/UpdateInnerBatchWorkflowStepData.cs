/*
 * Carries one submitted step for the batch update as read-only values; only the id and name are
 * required, and the rest are passed on unchecked.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Services
{
    using System;
    using System.Collections.Generic;
    using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

    public sealed class UpdateInnerBatchWorkflowStepData
    {
        public UpdateInnerBatchWorkflowStepData(EntityId id, StandardName name, StandardText description, int position,
            bool autoLock, DateTime? dueDate, IEnumerable<EntityId> associatedUsers)
        {
            this.Id = id ?? throw new ArgumentNullException(nameof(id));
            this.Name = name ?? throw new ArgumentNullException(nameof(name));
            this.Description = description;
            this.AutoLock = autoLock;
            this.DueDate = dueDate;
            // May be null, which the batch service treats as no associated users.
            this.AssociatedUsers = associatedUsers;
            this.Position = position;
        }

        public EntityId Id { get; private set; }

        public StandardName Name { get; private set; }

        public StandardText Description { get; private set; }

        public bool AutoLock { get; private set; }

        public DateTime? DueDate { get; private set; }

        public IEnumerable<EntityId> AssociatedUsers { get; private set; }

        /// <summary>
        /// The batch service compares this with the batch size to mark the last step and rejects
        /// repeated positions.
        /// </summary>
        public int Position { get; private set; }
    }
}
