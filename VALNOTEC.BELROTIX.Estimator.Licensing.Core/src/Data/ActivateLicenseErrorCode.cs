namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Data
{
    public enum ActivateLicenseErrorCode
    {
        Success = 0,

        // Encryption errors (starting error code 5000)
        InvalidEncryptionId = 5000,
        EncryptionRequired = 5001,
        SignatureRequired = 5002,
        DecryptionFailure = 5003,
        VerificationFailure = 5004,

        // Input parameter errors (starting error code 5005)
        InvalidParameters = 5005, 

        // Input data errors (starting error code 5006)
        SecurityCheckFailure = 5006, 
        InvalidComputerId = 5007,
        InvalidActivationData = 5008, 

        // License errors (starting error code 5009)
        UnregisteredCustomer = 5009, 
        InvalidProductId = 5010, 
        InvalidProdOptionId = 5011, 
        InvalidProductVersion = 5012, 
        NoRemaningActivations = 5013, 
        InvalidOptionType = 5014, 
        DeactivatedInstallation = 5016, 
        InvalidLicenseStatus = 5017, 

        //Access errors (starting error code 5018)
        InvalidIPAddress = 5021, 
        InvalidSystemTime = 5022, 

        PLUSManagedAccessNotEnabled = 5023, 
        InvalidXmlDocument = 5024, 
    }
}
