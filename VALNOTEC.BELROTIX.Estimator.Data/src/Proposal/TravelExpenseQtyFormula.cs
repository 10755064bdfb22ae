/*
 * Byte codes 0 to 10 naming how a travel expense quantity is counted from people and days.
 */
namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public enum TravelExpenseQtyFormula : byte
    {    
        Zero = 0,

        PeopleDays = 1,

        One = 2,

        People = 3,

        Days = 4,

        /// <summary>
        /// RentalCar, 5, is the one code TravelMiscQtyFormula lacks.
        /// </summary>
        RentalCar = 5,

        PeopleDaysExceptLast = 6,

        FirstAndLastDays = 7,

        DaysExceptFirstAndLast = 8,

        PeopleFirstAndLastDays = 9,

        PeopleDaysExceptFirstAndLast = 10
    }
}
