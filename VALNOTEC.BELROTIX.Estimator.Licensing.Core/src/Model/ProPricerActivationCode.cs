using System;
using System.Globalization;
using com.softwarekey.Client.Compatibility.ProtectionPLUS4;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Configuration;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Data;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Helpers;

namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Model
{
    /// <summary>
    /// This class is the object representation of ProPricer's generated activation codes.
    /// Provides behavior specific to ProPricer activation codes.
    /// </summary>
    public sealed class ProPricerActivationCode
    {
        /// <summary>
        /// Represents the max length of a checksum value. Ex: From a key to a checksum = B5C75-A50EA-D463E-FBEF8-EFA29
        /// </summary>
        private const int CheckSumMaxLenght = 5;

        /// <summary>
        /// Represents the position of the activation code in the generated
        /// key. The position value can be confirmed by looking at a key
        /// generated with the activation code. For example: C67CF-OK22J-16A-A324-1-BBLCI-C76DB,
        /// and with this key we can identify the activation code in position six.
        /// IMPORTANT: Positions starts with 0.
        /// </summary>
        private const int ActivationKeyPosition = 6;

        /// <summary>
        /// Represents the ending code appended to the generated challenge keys.
        /// </summary>
        private const string EndingCode = "A324";

        /// <summary>
        /// Represents the position of the edition encryption value in the generated activation
        /// code.
        /// IMPORTANT: Positions starts with 0.
        /// </summary>
        private const int EditionEncryptionValuePosition = 8;

        /// <summary>
        /// Represents the max length of an installation ID. We will receive something like:
        /// 5H6V-48B9S-58CG0-0H6V9-3O
        /// </summary>
        private const int InstallationIDMaxLenght = 31;

        /// <summary>
        /// Represents the position of the country code in the generated
        /// response installation code. The position value can be confirmed
        /// by looking at a key generated with the ending code.
        /// For example: 5HV69SHC50G00-4C53H-2-1-3B3E0-A324-A324-0-E4
        /// and with this key we can identify the Country code in position three.
        /// IMPORTANT: Positions starts with 0.
        /// </summary>
        private const int InstallationResponseEditionCodePosition = 3;

        /// <summary>
        /// Represents the position of the license count in the generated
        /// response installation code. The position value can be confirmed
        /// by looking at a key generated with the ending code.
        /// For example: 5HV69SHC50G00-4C53H-2-1-3B3E0-A324-A324-0-E4
        /// and with this key we can identify the license count in position two.
        /// IMPORTANT: Positions starts with 0.
        /// </summary>
        private const int InstallationResponseLicenseCountPosition = 2;

        /// <summary>
        /// Represents the position of the meta data in the generated
        /// response installation code. The position value can be confirmed
        /// by looking at a key generated with the ending code.
        /// For example: 5HV69SHC50G00-4C53H-2-1-3B3E0-A324-A324-0-E4
        /// and with this key we can identify the meta data in position zero.
        /// IMPORTANT: Positions starts with 0.
        /// </summary>
        private const int InstallationResponseMetaDataCodePosition = 0;

        /// <summary>
        /// Represents the position of the user code in the generated
        /// response installation code. The position value can be confirmed
        /// by looking at a key generated with the ending code.
        /// For example: 5HV69SHC50G00-4C53H-2-1-3B3E0-A324-A324-0-E4
        /// and with this key we can identify the user code two in position one.
        /// IMPORTANT: Positions starts with 0.
        /// </summary>
        private const int InstallationResponseUserCodePosition = 1;

        /// <summary>
        /// Represents the position of the license count value in the generated activation
        /// code.
        /// For example: 5HV69-SHC50-G00009-KGL35-2E033-0DDC9-0A324-0A30A-5EB8-FBFAB-A324-4E0-1-F26
        /// and with this key we can identify the user code one in position seven.
        /// IMPORTANT: Positions starts with 0.
        /// </summary>
        private const int LicenseCounterValuePosition = 7;

        /// <summary>
        /// Represents the max number of parts we are expecting on a Challenge
        /// key.
        /// </summary>
        private const int MaxActivationChallengeKeyParts = 4;

        /// <summary>
        /// Represents the max number of parts we are expecting on an
        /// activation code. For example:
        /// 5HV69-SHC50-G00009-KGL35-2E033-0DDC9-0A324-0A30A-5EB8-FBFAB
        /// </summary>
        private const int MaxActivationCodeParts = 10;

        /// <summary>
        /// Represents the max number of parts we are expecting on an
        /// activation code edition code.
        /// 0A324-0A30A-5EB8-FBFAB-A324-4E0-1-F26
        /// F26
        /// </summary>
        private const int MaxEditionCodeLength = 3;

        /// <summary>
        /// Represents the max number of parts we are expecting on an
        /// installation ID code. For example:
        /// 5HV69SHC50G00-4C53H-2-1-3B3E0-A324-A324-0-E4
        /// </summary>
        private const int MaxInstallationCodeParts = 5;

        /// <summary>
        /// Represents the max number of parts we are expecting on a Challenge
        /// key.
        /// </summary>
        private const int MaxOldActivationChallengeKeyParts = 3;

        /// <summary>
        /// Max permitted code value.
        /// </summary>
        private const int MaxPermitedCodeValue = 16;

        /// <summary>
        /// Represents the ProPricer license.
        /// </summary>
        private ProPricerLicenseCore license;

        /// <summary>
        /// Represents the value of the activation code value read from the activation code key.
        /// </summary>
        private int activationCode;

        /// <summary>
        /// Represents the edition code read from the activation response code.
        /// </summary>
        private int editionCode;

        /// <summary>
        /// Represents the meta data part of the installation ID.
        /// </summary>
        private string installationIDMetaData;

        /// <summary>
        /// List will hold the installation ID meta data position values.
        /// </summary>
        private static readonly int[] InstallationIDMetaDataPositions =
            {
                2,
                4,
                1,
                3,
                3,
                0
            };

        /// <summary>
        /// Gets the Type of agent value
        /// </summary>
        public CodeProcessType? ProcessType { get; private set; }

        /// <summary>
        /// Gets the generated challenge key value.
        /// </summary>
        public string ChallengeKey { get; private set; }

        /// <summary>
        /// Gets the license count value.
        /// </summary>
        public int LicenseCount { get; private set; }

        /// <summary>
        /// Gets the installation ID value.
        /// </summary>
        internal string InstallationID { get; private set; }

        /// <summary>
        /// Gets the response activation code value (read from server).
        /// </summary>
        internal string ActivationResponseCode { get; private set; }

        internal string ActivationOldResponseCode { get; private set; }

        /// <summary>
        /// Gets the license ID value.
        /// </summary>
        internal int LicenseID { get; private set; }

        /// <summary>
        /// Gets the user code one value.
        /// </summary>
        internal int UserCode1 { get; private set; }

        /// <summary>
        /// Gets the user code two value.
        /// </summary>
        internal int UserCode2 { get; private set; }

        /// <summary>
        /// Gets the Key associated to this activation code.
        /// </summary>
        internal ProPricerProductKey Key { get; private set; }

        /// <summary>
        /// Public initialized.
        /// </summary>
        public ProPricerActivationCode()
        {
            this.activationCode = 0;
            this.editionCode = 0;
        }

        /// <summary>
        /// Gets the instance of the ProPricerActivationCode to
        /// initialize all current ProPricerActivationCode values.
        /// </summary>
        /// <param name="activation">objeto that contains the activation values.</param>
        /// <param name="type">Type of agent.</param>
        public void Initialize(ProPricerActivation activation, CodeProcessType type)
        {
            this.ProcessType = type;

            this.ChallengeKey = activation.IsActivated
                                    ? this.CreateInstallationIdBasedChallengeKey(activation, type)
                                    : this.CreateActivationChallengeKey(activation);

            this.Key = activation.key;
        }

        /// <summary>
        /// Creates the activation challenge key for activating the license.
        /// </summary>
        /// <param name="activation">objeto that contains the activation values.</param>
        /// <returns>Activation challenge key for activating the license.</returns>
        private string CreateActivationChallengeKey(ProPricerActivation activation)
        {
            this.license = activation.license;

            this.LicenseID = activation.key.Info.LicenseId;
            this.UserCode1 = PLUS4Methods.GenerateUserCode1Value();
            this.UserCode2 = PLUS4Methods.GenerateUserCode2Value(this.license.CurrentIdentifiers);

            return string.Format("{0}-{1}-{2}-{3}", this.LicenseID, this.UserCode1, this.UserCode2, EndingCode);
        }

        /// <summary>
        /// Creates an installation ID based on challenge key to request de activation.
        /// </summary>
        /// <param name="activation">objeto that contains the activation values.</param>
        /// <param name="type">Type of agent.</param>
        /// <returns>Activation challenge key for activating the license.</returns>
        private string CreateInstallationIdBasedChallengeKey(ProPricerActivation activation, CodeProcessType type)
        {
            this.license = activation.license;
            this.InstallationID = activation.GetInstallationID();
            this.UserCode1 = PLUS4Methods.GenerateUserCode1Value();

            var secondValue = this.UserCode1 * 4L;

            return string.Format("{0}-{1}-{2}-{3}", this.InstallationID, (int)type, secondValue, EndingCode);
        }

        /// <summary>
        /// Gets the Activation Response code value and read them into separate values.
        /// </summary>
        /// <param name="activationCode">Activation response code that will be read.</param>
        public void SetResponseActivationCode(string activationCode)
        {
            this.ValidateResponseCode(activationCode);

            this.ReadActivationCodeResponse(activationCode);
        }

        /// <summary>
        /// Gets the Validate check update Response code value and read them into separate values.
        /// </summary>
        /// <param name="validationCode">Refresh response code that will be read.</param>
        public void SetResponseRefreshCode(string validationCode)
        {
            this.ValidateResponseCode(validationCode);

            this.ReadInstallationResponse(validationCode, CodeProcessType.Validation);
        }

        /// <summary>
        /// Validates the response code received.
        /// </summary>
        /// <param name="responseCode">Response code to be validated.</param>
        private void ValidateResponseCode(string responseCode)
        {
            if (string.IsNullOrEmpty(responseCode))
            {
                throw new BelroTixActivationException(RegistrationStrings.ActivationCode_Required);
            }

            // The response code has to have a dash. Im using it to split the code.
            if (!responseCode.Contains("-"))
            {
                throw new BelroTixActivationException(RegistrationStrings.ActivationCode_Invalid);
            }
        }

        /// <summary>
        /// Reads the server response Activation Code and will process the values assigning them to individual fields.
        /// </summary>
        /// <param name="activationCode">Response Activation Code to be read.</param>
        private void ReadActivationCodeResponse(string activationCode)
        {
            var parts = activationCode.Split(new[] { "-" }, StringSplitOptions.RemoveEmptyEntries);
            var isv9 = parts.Length == 9;

            if (!isv9 && parts.Length != MaxActivationCodeParts)
            {
                throw new BelroTixActivationException(RegistrationStrings.ActivationCode_Invalid);
            }

            try
            {
                this.InstallationID = activationCode.Substring(0, InstallationIDMaxLenght);

                var realCheckSum = Convert.ToInt32(parts[parts.Length - 1]);
                var calculatedCheckSum = RegistrationUtils.CalculateBaseCheckSum(
                    activationCode.Substring(0, activationCode.Length - CheckSumMaxLenght),
                    new int[0],
                    false);

                if (calculatedCheckSum != realCheckSum)
                {
                    throw new BelroTixActivationException(RegistrationStrings.ActivationCode_IntegrityCheckFailed);
                }

                if (!isv9)
                {
                    this.LicenseCount = int.Parse(parts[LicenseCounterValuePosition], NumberStyles.HexNumber);
                }

                this.activationCode = Convert.ToInt32(parts[ActivationKeyPosition]);
                this.editionCode = this.ReadEditionEncryptionId(parts[EditionEncryptionValuePosition - (isv9 ? 1 : 0)]);
            }
            catch (Exception e)
            {
                throw new BelroTixActivationException(RegistrationStrings.ActivationCode_Invalid, e);
            }
        }

        /// <summary>
        /// Reads the server response Validation Code and will process the values assigning them to individual fields.
        /// </summary>
        /// <param name="activationCode">Response Validation Code to be read.</param>
        /// <param name="type">Type of agent.</param>
        private void ReadInstallationResponse(string activationCode, CodeProcessType type)
        {
            var parts = activationCode.Split(new[] { "-" }, StringSplitOptions.RemoveEmptyEntries);
            var isv9 = parts.Length == 9;

            if (!isv9 && parts.Length != MaxInstallationCodeParts)
            {
                throw new BelroTixActivationException(RegistrationStrings.ActivationCode_Invalid);
            }

            try
            {
                var realCheckSum = Convert.ToInt32(parts[parts.Length - 1]);
                var calculatedCheckSum = RegistrationUtils.CalculateBaseCheckSum(
                    activationCode.Substring(0, activationCode.Length - CheckSumMaxLenght),
                    new int[0],
                    false);

                if (calculatedCheckSum != realCheckSum)
                {
                    throw new BelroTixActivationException(RegistrationStrings.ActivationCode_IntegrityCheckFailed);
                }

                this.installationIDMetaData = parts[InstallationResponseMetaDataCodePosition];
                this.UserCode2 = Convert.ToInt32(parts[InstallationResponseUserCodePosition]);

                if (!isv9)
                {
                    this.LicenseCount = int.Parse(
                        parts[InstallationResponseLicenseCountPosition],
                        NumberStyles.HexNumber);
                }

                this.editionCode = this.ReadEditionEncryptionId(
                    parts[InstallationResponseEditionCodePosition - (isv9 ? 1 : 0)]);
            }
            catch (Exception e)
            {
                throw new BelroTixActivationException(RegistrationStrings.ActivationCode_Invalid, e);
            }
        }

        /// <summary>
        /// Sets the license count.
        /// </summary>
        /// <param name="count">Value will be assigned.</param>
        internal void SetLicenseCount(int count)
        {
            this.LicenseCount = count;
        }

        /// <summary>
        /// validates edition code.
        /// </summary>
        /// <param name="key">Object that contains key info.</param>
        /// <returns>true if valid | false otherwise.</returns>
        internal bool ValidateEditionCode(ProPricerProductKey key)
        {
            return this.editionCode == key.Info.GetEditionEncryptionValue();
        }

        /// <summary>
        /// Validates license ID.
        /// </summary>
        /// <param name="key">Object that contains key info.</param>
        /// <returns>true if valid | false otherwise.</returns>
        internal bool ValidateLicenseId(ProPricerProductKey key)
        {
            return this.LicenseID == key.Info.LicenseId;
        }

        /// <summary>
        /// Validates if the Server response code is valid.
        /// </summary>
        /// <returns>true if valid | false otherwise.</returns>
        internal bool ValidateCode()
        {
            if (this.ProcessType == CodeProcessType.Activation)
            {
                var userCode2 = -1;
                var triggerCode = -1;

                var options = LicenseConfiguration.GetInstance().GetOptionConfiguration(this.Key);
                return PLUS4Methods.ValidateTriggerCode(
                    this.activationCode,
                    0,
                    this.UserCode1,
                    this.UserCode2,
                    options.TriggerCodeSeed,
                    options.RegKey2Seed,
                    out triggerCode,
                    out userCode2) && triggerCode == options.TriggerCode;

            }

            if (this.ProcessType == CodeProcessType.Validation)
            {
                if (this.installationIDMetaData != this.GetInstallationIDMetaData())
                {
                    throw new BelroTixActivationException(RegistrationStrings.InvalidInstallationID);
                }

                if (this.UserCode1 != this.UserCode2)
                {
                    throw new BelroTixActivationException(RegistrationStrings.InvalidSessionInformation);
                }
            }

            return this.ProcessType == CodeProcessType.Validation;
        }

        /// <summary>
        /// Gets the edition encryption id.
        /// </summary>
        /// <param name="key">Product key.</param>
        /// <returns>Edition encryption id value.</returns>
        private string GetEditionEncryptionId(ProPricerProductKey key)
        {
            var editionEncryptionId = Convert.ToString(key.Info.GetEditionEncryptionValue());

            if (editionEncryptionId.Length < MaxEditionCodeLength)
            {
                editionEncryptionId = "0" + editionEncryptionId;
            }

            var randNumFill = new Random();
            randNumFill.Next(MaxPermitedCodeValue);
            var randomNumber = Convert.ToString(randNumFill.Next(MaxPermitedCodeValue) + 1);

            return string.Format("{0}{1}", randomNumber, editionEncryptionId);
        }

        /// <summary>
        /// Reads the edition encryption id from a response code.
        /// </summary>
        /// <param name="editionEncryptionId">Edition encryption id value from a response code.</param>
        /// <returns>Integer value that represents the edition encryption id.</returns>
        private int ReadEditionEncryptionId(string editionEncryptionId)
        {
            return Convert.ToInt32(
                editionEncryptionId.Substring(editionEncryptionId.Length - MaxEditionCodeLength, MaxEditionCodeLength));
        }

        /// <summary>
        /// Combine meta data installation ID into a string.
        /// </summary>
        /// <returns>Concatenated meta data installation ID.</returns>
        private string GetInstallationIDMetaData()
        {
            var installationIDMetaData = string.Empty;

            var chunks = this.InstallationID.Split(new[] { "-" }, StringSplitOptions.RemoveEmptyEntries);

            for (var i = 0; i < chunks.Length; i++)
            {
                installationIDMetaData += chunks[i].Substring(InstallationIDMetaDataPositions[i], 1);
            }
            return installationIDMetaData;
        }
    }
}
