/*
 * Groups a proposal's travel expense definitions in one list that starts empty, with a nullable
 * LastSync.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public sealed class TravelExpenseLibrarySnapshot : DataBaseSnapshot
    {
        public Guid ProposalId;
        public DateTime? LastSync;
        public IList<TravelExpenseDefinitionSnapshot> ExpenseDefinitions = new List<TravelExpenseDefinitionSnapshot>();
    }
}
