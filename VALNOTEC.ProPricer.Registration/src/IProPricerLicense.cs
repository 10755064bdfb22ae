/*
 * Describes a license file on disk: its installation and signature data, loading, validity check
 * and deletion, the system identifier and algorithm in use, and the last ActivateLicenseErrorCode
 * and PlusManagedErrorCode.
 */
using VALNOTEC.ProPricer.Registration;

namespace VALNOTEC.ProPricer.Registration
{
    using System;
    using com.softwarekey.Client.Licensing;

    internal interface IProPricerLicense
    {
        string InstallationID { get; }

        DateTime SignatureDate { get; }

        string LicenseFilePath { get; }

        bool LoadFile();

        bool IsValid();

        void DeleteLicenseFile();

        SystemIdentifier CurrentIdentifier { get; }

        SystemIdentifierAlgorithm CurrentAlgorithmIdentifier { get; }

        ActivateLicenseErrorCode LastErrorCode { get; }

        PlusManagedErrorCode LastErrorPManagedCode { get; }
    }
}
