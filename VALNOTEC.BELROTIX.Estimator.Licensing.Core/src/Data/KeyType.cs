using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Helpers;

namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Data
{
    public enum KeyType
    {
        Invalid = 0,        //A key with this type is invalid and cannot be applied to a product.   
        Evaluation = 10,
        SecureSite = 12,
        Lease = 14,
        Full = 15,

        // The same key types under the names the authorization server checks.
        Demo = Evaluation,
        AbsoluteTimeRestriction = SecureSite,
        Trial = Lease,
        Offline = Lease,
        UnLimitedOffline = Full,
        trial = Lease,
        workstation = Full,
        additional_workstation = Lease,
        standard = Full,
    }
}
