/*
 * Lists how a key expires; every name after ByUsage is an alias for 3, 6 or 9.
 */
namespace VALNOTEC.Registration.Key
{
    public enum KeyExpirationType
    {
        None = 0,
        FromStartDay = 3,
        ExpirationDate = 6,
        ByUsage = 9,
        Days = FromStartDay,
        LicensesCountWithDayCounts = FromStartDay,
        Date = ExpirationDate,
        Count = ByUsage,
        Counter = ByUsage
    }
}
