/*
 * Internal error codes that a license reports through LastErrorPManagedCode; zero is not a member.
 */
namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Data
{
    enum PlusManagedErrorCode
    {
        LicenseInvalidated = 9005,
        WebServiceFailed = 9101, 
    }
}
