namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Data
{
    enum PlusManagedErrorCode
    {
        WebServiceFailed = 9101, 
    }
}
