/*
 * Travel expense categories coded 1 to 7, with UserDefined last; the default 0 matches none.
 */
namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public enum TravelExpenseType : byte
    {
        //--- System constants.
        Airfare     = 1,
        PerDiem     = 2,
        RentalCar   = 3,
        Mileage     = 4,
        Hotel       = 5,
        Miscellaneous = 6,
        UserDefined   = 7
    }
}
