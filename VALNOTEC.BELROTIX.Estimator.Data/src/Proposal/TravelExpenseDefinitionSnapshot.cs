/*
 * A travel expense definition with a name, a position, an expense type and a default quantity
 * formula.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public sealed class TravelExpenseDefinitionSnapshot : DataBaseSnapshot
    {
        public String Name;
        public Int32 Position;
        public TravelExpenseType Type;
        public TravelExpenseQtyFormula DefaultQuantityFormula;
    }
}
