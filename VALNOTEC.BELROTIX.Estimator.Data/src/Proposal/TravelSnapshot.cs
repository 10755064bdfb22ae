/*
 * Describes a travel entry in a breakdown node with a destination reference, a resource identity,
 * a timestamp and expenses that each carry their own identity.
 */
using VALNOTEC.ProPricer.Data;
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public sealed class TravelExpenseSnapshot
    {
        public Guid ExpenseId;
        public ResourceIdentitySnapshot Identity;
    }

    public sealed class TravelSnapshot
    {
        public Guid Id;
        public Guid Proposal;
        public Guid ProposalBreakdownStructure;
        public string Name;
        public DestinationSnapshot Destination;
        public ResourceIdentitySnapshot Identity;
        public DateTime Timestamp;
        /// <summary>
        /// Starts empty, while Destination and Identity stay null until assigned.
        /// </summary>
        public IList<TravelExpenseSnapshot> Expenses = new List<TravelExpenseSnapshot>();

        /// <summary>
        /// A destination reference made of a nullable Id and a Conflicted flag set explicitly to
        /// false.
        /// </summary>
        public sealed class DestinationSnapshot
        {
            public Guid? Id;
            public bool Conflicted = false;
        }
    }
}
