/*
 * Mirrors TravelExpenseQtyFormula's codes, except that 5 is absent and 1 is named
 * PeopleMultiplyDays rather than PeopleDays.
 */
namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public enum TravelMiscQtyFormula : byte
    {
        //--- System constants.
        Zero = 0,

        PeopleMultiplyDays = 1,

        One = 2,

        People = 3,

        Days = 4,

        /// <summary>
        /// Jumps from 4 to 6, so casting 5 to this enum gives an unnamed value.
        /// </summary>
        PeopleDaysExceptLast = 6,

        FirstAndLastDays = 7,

        DaysExceptFirstAndLast = 8,

        PeopleFirstAndLastDays = 9,

        PeopleDaysExceptFirstAndLast = 10
    }
}
