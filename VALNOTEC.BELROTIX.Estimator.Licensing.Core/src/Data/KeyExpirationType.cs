/*
 * Ways a key can expire: not at all, a number of days after registration, on a fixed date, or
 * after a use count.
 */
namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Data
{
    public enum KeyExpirationType
    {
        None = 0,
        FromStartDay = 3,
        ExpirationDate = 6,
        ByUsage = 9,
    }
}
