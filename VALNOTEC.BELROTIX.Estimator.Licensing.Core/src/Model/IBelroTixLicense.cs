/*
 * Contract for a loaded license. LoadFile and IsValid return bool, and the two LastError
 * properties carry the ActivateLicenseErrorCode and PlusManagedErrorCode details. The interface is
 * left internal because PlusManagedErrorCode is internal, and a public interface could not expose
 * it.
 */
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Data;
using System;
using com.softwarekey.Client.Licensing;

namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Model
{
    interface IProPricerLicense
    {
        bool LoadFile();
        bool IsValid();

        string InstallationID { get; }
        int LicenseID { get; }
        DateTime SignatureDate { get; }
        DateTime ExpirationDate { get; }
        string LicenseContent { get; }
        int LicenseCounter { get; }
        
        SystemIdentifier CurrentIdentifier { get; }

        // Determines the criteria for obtaining the system identifier
        SystemIdentifierAlgorithm CurrentAlgorithmIdentifier{ get; }

        ActivateLicenseErrorCode LastErrorCode { get; }
        PlusManagedErrorCode LastErrorPManagedCode { get; }
    }
}
