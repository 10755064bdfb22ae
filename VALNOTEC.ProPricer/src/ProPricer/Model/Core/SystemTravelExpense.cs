/*
 * Immutable description of one built-in travel expense kind: its fixed entity id, its expense type
 * and the formula that gives its quantity; the internal constructor limits creation to this
 * assembly.
 */
using System;

using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.Core
{
    /// <summary>
    ///             Описание системных видов расходов на поездки.
    /// </summary>
    internal sealed class SystemTravelExpense
    {
        public readonly EntityId Id;
        public readonly TravelExpenseType Type;
        public readonly TravelExpenseQtyFormula QtyFormula;

        internal SystemTravelExpense(EntityId id, TravelExpenseType type, TravelExpenseQtyFormula qtyFormula)
        {
            this.Id = id;
            this.Type = type;
            this.QtyFormula = qtyFormula;
        }
    }
}
