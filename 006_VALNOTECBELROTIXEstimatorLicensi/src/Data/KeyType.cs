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
    }
}
