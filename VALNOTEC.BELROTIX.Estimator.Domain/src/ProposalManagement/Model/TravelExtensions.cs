/*
 * Extension predicates on TravelExpenseType. Each compares the value with one enum member, so
 * callers can test expense kinds without writing out equality checks.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public static class TravelExtensions
    {
        public static bool IsAirfare(this TravelExpenseType target) =>
            target == TravelExpenseType.Airfare;

        public static bool IsPerDiem(this TravelExpenseType target) =>
            target == TravelExpenseType.PerDiem;

        public static bool IsRentalCar(this TravelExpenseType target) =>
            target == TravelExpenseType.RentalCar;

        public static bool IsMileage(this TravelExpenseType target) =>
            target == TravelExpenseType.Mileage;

        public static bool IsHotel(this TravelExpenseType target) =>
            target == TravelExpenseType.Hotel;

        public static bool IsMiscellaneous(this TravelExpenseType target) =>
            target == TravelExpenseType.Miscellaneous;

        /// <summary>
        /// Defined as "not UserDefined", so any other value counts as system defined, including
        /// members not covered by the predicates above. IsSystemDefined and IsUserDefined are exact
        /// complements.
        /// </summary>
        public static bool IsSystemDefined(this TravelExpenseType target) =>
            target != TravelExpenseType.UserDefined;

        public static bool IsUserDefined(this TravelExpenseType target) =>
            target == TravelExpenseType.UserDefined;
    }
}
