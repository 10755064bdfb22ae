/*
 * Defines the status values a product key can report.
 */
namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Data
{
    public enum ProductKeyStatus
    {
        Invalid = 0,
        Valid = 1,
        Expired = 2,
        /// <summary>
        /// OK is an alias of Valid, so both compare equal as 1.
        /// </summary>
        OK = Valid,
    }
}
