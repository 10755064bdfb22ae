/*
 * Describes a task within a breakdown node, with a quantity, an optional fee, a duration and
 * custom field values in a list that starts empty.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public sealed class TaskSnapshot
    {
        public Guid Id;
        public Guid Proposal;
        public Guid ProposalBreakdownStructure;
        public string Name;
        public string Description;
        public DurationSnapshot Duration;
        public int Quantity;
        public double? Fee;
        public IList<TaskCustomFieldValueSnapshot> TaskCustomFieldValues = new List<TaskCustomFieldValueSnapshot>();

        /// <summary>
        /// Has the same three int fields as SpreadSnapshot.DurationSnapshot but is a separate type.
        /// </summary>
        public sealed class DurationSnapshot
        {
            public int Constraint;
            public int Offset;
            public int Duration;
        }
    }
}
