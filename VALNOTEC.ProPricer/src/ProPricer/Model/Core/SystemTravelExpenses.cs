/*
 * Fixed table of the six built-in travel expense kinds, looked up either by position or by
 * TravelExpenseType. Lookup by type turns the enum value straight into an array index, so the
 * table order and the enum values must stay aligned.
 */
using System;

using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.Core
{
    internal static class SystemTravelExpenses
    {
        /// <summary>
        ///             Порядок типов расходов на поездки соответствует диапазону значений
        ///             <see cref="TravelExpenseType"/>,
        ///             то есть элементом с индексом 0 описывается вид <see cref="TravelExpenseType.Airfare"/> и т. д.
        /// </summary>
        internal static readonly SystemTravelExpense[] items = new[]
            {
                new SystemTravelExpense(new Guid("3460eca2-c6e3-e611-8bd0-408d5c70a658"), TravelExpenseType.Airfare, TravelExpenseQtyFormula.People),
                new SystemTravelExpense(new Guid("3560eca2-c6e3-e611-8bd0-408d5c70a658"), TravelExpenseType.PerDiem, TravelExpenseQtyFormula.PeopleDays),
                new SystemTravelExpense(new Guid("3660eca2-c6e3-e611-8bd0-408d5c70a658"), TravelExpenseType.RentalCar, TravelExpenseQtyFormula.RentalCar),
                new SystemTravelExpense(new Guid("3760eca2-c6e3-e611-8bd0-408d5c70a658"), TravelExpenseType.Mileage, TravelExpenseQtyFormula.Zero),

                new SystemTravelExpense(new Guid("3860eca2-c6e3-e611-8bd0-408d5c70a658"), TravelExpenseType.Hotel, TravelExpenseQtyFormula.PeopleDaysExceptLast),
                new SystemTravelExpense(new Guid("3960eca2-c6e3-e611-8bd0-408d5c70a658"), TravelExpenseType.Miscellaneous, TravelExpenseQtyFormula.Zero)
            };

        public static int Count
        {
            get { return SystemTravelExpenses.items.Length; }
        }

        /// <summary>
        /// The index must lie in 0 to Count - 1; any other value throws IndexOutOfRangeException.
        /// </summary>
        public static SystemTravelExpense Item(int index)
        {
            return SystemTravelExpenses.items[index];
        }

        public static int IndexOf(TravelExpenseType type)
        {
            // Airfare must have the value 1 for its entry at index 0 to be found, and later values
            // must follow without gaps. For example, the sixth value maps to index 5,
            // Miscellaneous, and a value of 0 would give -1.
            return (int)type - 1;
        }

        /// <summary>
        /// Goes through IndexOf, so a type outside the table's range throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static SystemTravelExpense Item(TravelExpenseType type)
        {
            return SystemTravelExpenses.items[SystemTravelExpenses.IndexOf(type)];
        }
    }
}
