/*
 * Defines the numeric outcome codes for license activation and the kind of code operation;
 * IProPricerLicense.LastErrorCode reports an ActivateLicenseErrorCode.
 */
namespace VALNOTEC.ProPricer.Registration
{
    internal enum ActivateLicenseErrorCode
    {
        /// <summary>
        /// Zero means success; every failure code lies between 0x1388 and 0x13a0, and some values
        /// in that band, such as 0x1397, are unassigned.
        /// </summary>
        Success = 0x0,
        InvalidEncryptionId = 0x1388,
        EncryptionRequired = 0x1389,
        SignatureRequired = 0x138a,
        DecryptionFailure = 0x138b,
        VerificationFailure = 0x138c,
        InvalidParameters = 0x138d,
        SecurityCheckFailure = 0x138e,
        InvalidComputerId = 0x138f,
        InvalidActivationData = 0x1390,
        UnregisteredCustomer = 0x1391,
        InvalidProductId = 0x1392,
        InvalidProdOptionId = 0x1393,
        InvalidProductVersion = 0x1394,
        NoRemaningActivations = 0x1395,
        InvalidOptionType = 0x1396,
        DeactivatedInstallation = 0x1398,
        InvalidLicenseStatus = 0x1399,
        InvalidIPAddress = 0x139d,
        InvalidSystemTime = 0x139e,
        PLUSManagedAccessNotEnabled = 0x139f,
        InvalidXmlDocument = 0x13a0
    }

    /// <summary>
    /// The members are 0, 0xf and 0x2d, not consecutive, so an integer cast to this type matches a
    /// member only if it equals one of those values.
    /// </summary>
    internal enum CodeProcessType
    {
        Activation = 0x0,
        Validation = 0xf,
        Deactivation = 0x2d
    }
}
