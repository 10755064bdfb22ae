/*
 * Builds and reads the dash-separated codes of a challenge-and-response activation exchange. On
 * the client, the first private constructor builds a challenge key. If the activation is already
 * activated, the key is built from the installation ID, the process type and a session value;
 * otherwise it is built from the license ID and two user codes. The user's typed response is then
 * checked by part count and a trailing checksum before its values are stored. On the issuing side,
 * the string constructor parses a challenge, and SetActivationCode or SetValidationCode composes
 * the response. Both sides write the entry assembly's version as a single character followed by
 * the build number times three.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reflection;

using com.softwarekey.Client.Compatibility.ProtectionPLUS4;

using VALNOTEC.ProPricer.Data.Security;
using VALNOTEC.ProPricer.Registration.Configuration;
using VALNOTEC.ProPricer.Registration.Resources;
using VALNOTEC.Registration;

namespace VALNOTEC.ProPricer.Registration
{
    /// <summary>
    /// Responsible for activation code creation and validation.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1036:OverrideMethodsOnComparableTypes")]
    public sealed class ProPricerActivationCode
    {
        #region Constants

        /// <summary>
        /// The build number is multiplied by this when a challenge is written and divided by it
        /// when one is read, so build 120 travels as 360 and reads back as 120.
        /// </summary>
        private const int BuildModifier = 3;
        /// <summary>
        /// Subtracted from the major and minor digits joined as one number before they become a
        /// character, and added back when reading: version 9.0 gives 90 - 28 = 62, which is '&gt;',
        /// and '&gt;' reads back as 90.
        /// </summary>
        private const int VersionBaseOffSet = 28;

        /// <summary>
        /// Upper bound for Random.Next, so the random prefix of an edition id is a number from 1 to
        /// 16.
        /// </summary>
        private const int MaxPermitedCodeValue = 16;

        /// <summary>
        /// An edition value is read back from the last three characters of its part. For example,
        /// edition 42 is padded to "042", gets the prefix 7 to form "7042", and reads back as 42.
        /// </summary>
        private const int MaxEditionCodeLength = 3;

        /// <summary>
        /// A four-part challenge ends with the version part; the three-part form has none, so
        /// ReadFullVersion leaves Version and Build at zero.
        /// </summary>
        private const int MaxActivationChallengeKeyParts = 4;
        private const int MaxOldActivationChallengeKeyParts = 3;

        /// <summary>
        /// The installation ID fills parts 0 to 5 of this challenge; the process type, session
        /// value and version follow at parts 6, 7 and 8.
        /// </summary>
        private const int MaxInstallationChallengeKeyParts = 9;
        private const int MaxOldInstallationChallengeKeyParts = 8;

        /// <summary>
        /// Both response readers also accept nine parts; in that form the license count part is
        /// absent.
        /// </summary>
        private const int MaxActivationCodeParts = 10;
        private const int MaxInstallationCodeParts = 5;

        /// <summary>
        /// The installation ID is cut from the code by characters, not by parts. The last five
        /// characters, which are the dash and the checksum digits, are dropped before the checksum
        /// is recomputed.
        /// </summary>
        private const int InstallationIDMaxLenght = 31;
        private const int CheckSumMaxLenght = 5;

        /// <summary>
        /// Part indexes in a ten-part activation response; in the nine-part form the edition id
        /// moves to index 7.
        /// </summary>
        private const int ActivationKeyPosition = 6;
        private const int LicenseCounterValuePosition = 7;
        private const int EditionEncryptionValuePosition = 8;

        /// <summary>
        /// Part indexes in an installation-based challenge key.
        /// </summary>
        private const int InstallationProcessTypePosition = 6;
        private const int InstallationUserCodePosition = 7;

        /// <summary>
        /// Part indexes in a validation response: ID metadata, session user code, hexadecimal
        /// license count, edition id, and then the checksum.
        /// </summary>
        private const int InstallationResponseMetaDataCodePosition = 0;
        private const int InstallationResponseUserCodePosition = 1;
        private const int InstallationResponseLicenseCountPosition = 2;
        private const int InstallationResponseEditionCodePosition = 3;

        /// <summary>
        /// The character offset to take from each installation ID part. For example, a first part
        /// "ABCDE" gives 'C' at offset 2.
        /// </summary>
        private static readonly int[] InstallationIDMetaDataPositions = new int[] { 2, 4, 1, 3, 3, 0 };

        #endregion

        /// <summary>
        /// The license is set only by the client-side constructor; activationCode and editionCode
        /// are filled when a response is read.
        /// </summary>
        ProPricerLicenseCore license;
        int activationCode;
        int editionCode;
        /// <summary>
        /// Taken from a validation response and compared in ValidateCode with the metadata of this
        /// object's own InstallationID.
        /// </summary>
        private string installationIDMetaData;

        #region Properties

        /// <summary>
        /// Chooses which challenge reader the string constructor runs and which branch ValidateCode
        /// takes.
        /// </summary>
        internal CodeProcessType ProcessType { get; private set; }

        /// <summary>Gets the challenge key for this activation attempt to display to the user.</summary>
        public string ChallengeKey { get; private set; }

        /// <summary>Gets the number of licenses granted by the response activation code. 0 (zero) if license has no count restrictions.</summary>
        public int LicenseCount { get; private set; }

        internal string InstallationID { get; private set; }

        internal string ActivationResponseCode { get; private set; }

        /// <summary>
        /// In activation, both user codes come from the challenge. In validation, UserCode1 comes
        /// from the challenge session and UserCode2 from the response, and ValidateCode requires
        /// them to be equal.
        /// </summary>
        internal int LicenseID { get; private set; }
        internal int UserCode1 { get; private set; }
        internal int UserCode2 { get; private set; }

        /// <summary>
        /// Version and Build stay 0 when the challenge has no version part, and the response
        /// builders then leave out the license count.
        /// </summary>
        internal int Version { get; private set; }
        internal int Build { get; private set; }

        /// <summary>
        /// Set only by the client-side constructor; ValidateCode uses it to look up the option
        /// seeds.
        /// </summary>
        internal ProPricerProductKey Key { get; private set; }

        #endregion

        internal static ProPricerActivationCode CreateChallengeActivationCode(ProPricerActivation activation, CodeProcessType type)
        {
            return new ProPricerActivationCode(activation, type);
        }

        /// <summary>
        /// Client side: an activated installation gets a challenge keyed on its installation ID,
        /// while a new one gets a challenge keyed on its license ID.
        /// </summary>
        private ProPricerActivationCode(ProPricerActivation activation, CodeProcessType type)
        {
            this.ProcessType = type;

            if (activation.IsActivated)
                this.ChallengeKey = CreateInstallationIdBasedChallengeKey(activation, type);
            else
                this.ChallengeKey = CreateActivationChallengeKey(activation);

            this.Key = activation.key;
        }

        /// <summary>
        /// Builds a four-part key. For example, license ID 1234, user codes 567 and 890, and
        /// version 9.0 build 120 give "1234-567-890-&gt;360".
        /// </summary>
        private string CreateActivationChallengeKey(ProPricerActivation activation)
        {
            this.license = activation.license;
            
            //reserve 1 part for the LicenseID
            this.LicenseID = activation.key.Information.LicenseId;

            //serve 1 part for user key 1
            UserCode1 = PLUS4Methods.GenerateUserCode1Value();

            //serve 1 part for user key 2
            UserCode2 = PLUS4Methods.GenerateUserCode2Value(this.license.CurrentIdentifiers);

            // The version and build come from the entry assembly, and the issuing side reads them
            // back through ReadFullVersion.
            Version version = Assembly.GetEntryAssembly().GetName().Version;

            //Transform the previously stored VersionModifier into the letterCode used inside challenge key.
            int versionCode = Convert.ToInt32(string.Format("{0}{1}", version.Major, version.Minor)) - VersionBaseOffSet;

            //Create and return the initial challenge key.
            return string.Format("{0}-{1}-{2}-{3}{4}", this.LicenseID, this.UserCode1, this.UserCode2, Convert.ToChar(versionCode), version.Build * BuildModifier);
        }

        /// <summary>
        /// The installation ID already holds six dash-separated parts, so this key has nine parts
        /// in total.
        /// </summary>
        private string CreateInstallationIdBasedChallengeKey(ProPricerActivation activation, CodeProcessType type)
        {
            this.license = activation.license;

            this.InstallationID = activation.GetInstallationID();

            UserCode1 = PLUS4Methods.GenerateUserCode1Value();
            // The reader divides this by 4 to recover UserCode1; the long multiplier keeps the
            // product from overflowing int. For example, 1000 is sent as 4000.
            long session = UserCode1 * 4L;

            Version version = Assembly.GetEntryAssembly().GetName().Version;

            //Transform the previously stored VersionModifier into the letterCode used inside challenge key.
            int versionCode = Convert.ToInt32(string.Format("{0}{1}", version.Major, version.Minor)) - VersionBaseOffSet;

            //Create and return the initial challenge key.
            return string.Format("{0}-{1}-{2}-{3}{4}", this.InstallationID, (int)type, session, Convert.ToChar(versionCode), version.Build * BuildModifier);
        }

        #region Response Code Handling

        /// <summary>
        /// Responsible for launching the validation of the entered response code.
        /// </summary>
        /// <param name="activationCode">Activation code.</param>
        public void SetResponseActivationCode(string activationCode)
        {
            // Null, empty or dash-less input is rejected here with its own message before any
            // splitting.
            this.ValidateResponseCode(activationCode);

            // This also stores InstallationID, the activation key, the edition code and, when
            // present, LicenseCount, which ValidateCode and ValidateEditionCode later read.
            ReadActivationCodeResponse(activationCode);
        }

        /// <summary>
        /// Responsible for launching the validation of the entered validation response code.
        /// </summary>
        /// <param name="validationCode">Validation code.</param>
        public void SetResponseRefreshCode(string validationCode)
        {
            this.ValidateResponseCode(validationCode);

            // The response is parsed as a validation response, which ValidateCode later checks
            // against this object's installation ID and session user code.
            ReadInstallationResponse(validationCode, CodeProcessType.Validation);
        }

        private void ValidateResponseCode(string responseCode)
        {
            if (string.IsNullOrEmpty(responseCode))
            {
                throw new ProPricerActivationException(RegistrationStrings.ActivationCode_Required);
            }
            else if (!responseCode.Contains("-"))
            {//The Code does not have a minimal format.
                throw new ProPricerActivationException(RegistrationStrings.ActivationCode_Invalid);
            }
        }

        private void ReadActivationCodeResponse(string activationCode)
        {
            // RemoveEmptyEntries collapses doubled dashes, so "A--B" counts as two parts.
            string[] activationCodeParts = activationCode.Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries);

            // A true value here means the code has no license count part, so LicenseCount keeps
            // its current value.
            bool acceptsLicenseCount = activationCodeParts.Length == 9;

            if (!acceptsLicenseCount && activationCodeParts.Length != MaxActivationCodeParts)
            {//The invalid code has a different format.
                throw new ProPricerActivationException(RegistrationStrings.ActivationCode_Invalid);
            }

            try
            {
                this.InstallationID = activationCode.Substring(0, InstallationIDMaxLenght);

                // The last part is the checksum. It is compared with the checksum recomputed over
                // the code without its last five characters, the same way the response builders
                // compute it.
                int checkSum = Convert.ToInt32(activationCodeParts[activationCodeParts.Length - 1]);

                //Validation of Checksum integrity
                if (RegistrationUtils.CalculateBaseCheckSum(activationCode.Substring(0, activationCode.Length - CheckSumMaxLenght), new int[] { }, false) != checkSum)
                {//The Code has been modified entirely or partially
                    throw new ProPricerActivationException(RegistrationStrings.ActivationCode_IntegrityCheckFailed);
                }

                //Optional validation of license count.
                if (!acceptsLicenseCount)
                {
                    // The count is written in hexadecimal, so "1A" means 26.
                    LicenseCount = int.Parse(activationCodeParts[LicenseCounterValuePosition], System.Globalization.NumberStyles.HexNumber);
                }

                //Reading the activation key.
                this.activationCode = Convert.ToInt32(activationCodeParts[ActivationKeyPosition]);

                //Obtaining the editionID
                this.editionCode = ReadEditionEncryptionId(activationCodeParts[acceptsLicenseCount ? 7 : 8]);
            }
            catch (Exception ex)
            {
                // Every failure inside the try, including the integrity check and any parse or
                // substring error, reaches the caller as ActivationCode_Invalid with the original
                // exception as the inner exception.
                throw new ProPricerActivationException(RegistrationStrings.ActivationCode_Invalid, ex);
            }
        }

        private void ReadInstallationResponse(string activationCode, CodeProcessType type)
        {
            string[] activationCodeParts = activationCode.Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries);

            // As in the activation reader, nine parts means the license count part is absent; any
            // other count except five is rejected.
            bool acceptsLicenseCount = activationCodeParts.Length == 9;

            if (!acceptsLicenseCount && activationCodeParts.Length != MaxInstallationCodeParts)
            {//The invalid code has a different format.
                throw new ProPricerActivationException(RegistrationStrings.ActivationCode_Invalid);
            }

            try
            {
                // The checksum is checked the same way as in ReadActivationCodeResponse.
                int checkSum = Convert.ToInt32(activationCodeParts[activationCodeParts.Length - 1]);

                //Validation of Checksum integrity
                if (RegistrationUtils.CalculateBaseCheckSum(activationCode.Substring(0, activationCode.Length - CheckSumMaxLenght), new int[] { }, false) != checkSum)
                {//The Code has been modified entirely or partially
                    throw new ProPricerActivationException(RegistrationStrings.ActivationCode_IntegrityCheckFailed);
                }

                //Reading the ID metadata
                this.installationIDMetaData = activationCodeParts[InstallationResponseMetaDataCodePosition];

                //Reading the session user code.
                this.UserCode2 = Convert.ToInt32(activationCodeParts[InstallationResponseUserCodePosition]);

                //Optional validation of license count.
                if (!acceptsLicenseCount)
                {
                    // The count is hexadecimal, matching licenseCounter.ToString("X") in
                    // SetValidationCode.
                    this.LicenseCount = int.Parse(activationCodeParts[InstallationResponseLicenseCountPosition], System.Globalization.NumberStyles.HexNumber);
                }

                //Obtaining the editionID
                this.editionCode = ReadEditionEncryptionId(activationCodeParts[acceptsLicenseCount ? 2 : 3]);
            }
            catch (Exception ex)
            {
                // Integrity and parse failures are rewrapped as ActivationCode_Invalid here as
                // well.
                throw new ProPricerActivationException(RegistrationStrings.ActivationCode_Invalid, ex);
            }
        }

        #endregion

        #region Challenge Code Handling

        internal static ProPricerActivationCode CreateResponseActivationCode(string challengeKey, CodeProcessType type)
        {
            return new ProPricerActivationCode(challengeKey, type);
        }

        /// <summary>
        /// Issuing side: the process type picks the challenge layout. Activation expects the
        /// license-based key, and any other type expects the installation-ID-based key.
        /// </summary>
        private ProPricerActivationCode(string challengeKey, CodeProcessType type)
        {
            this.ProcessType = type;

            if (type == CodeProcessType.Activation)
                this.ReadActivationChallengeKey(challengeKey);
            else
                this.ReadInstallationIdBasedChallengeKey(challengeKey);
        }

        private void ReadActivationChallengeKey(string challengeKey)
        {
            //Code presented in the challenge is invalid.
            if (!challengeKey.Contains("-"))
            {
                // The message is filled with the expected activation code format.
                throw new ProPricerActivationException(string.Format(RegistrationStrings.ChallengeKey_InvalidFormat, RegistrationStrings.ActivationCodeFormat));
            }

            string[] challengeParts = challengeKey.Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries);

            //Code presented in the challenge is invalid.
            if (challengeParts.Length != MaxActivationChallengeKeyParts && challengeParts.Length != MaxOldActivationChallengeKeyParts)
            {//NOT FOUND in the valid code catalog.
                // Three-part and four-part keys are both accepted; only a four-part key carries a
                // version.
                throw new ProPricerActivationException(string.Format(RegistrationStrings.ChallengeKey_InvalidFormat, RegistrationStrings.ActivationCodeFormat));
            }

            try
            {
                //Reading the License ID, User Code 1 and User Code 2 values
                this.LicenseID = Convert.ToInt32(challengeParts[0]);
                this.UserCode1 = Convert.ToInt32(challengeParts[1]);
                this.UserCode2 = Convert.ToInt32(challengeParts[2]);

                // Reads the last part as the version only when the key has all four parts.
                ReadFullVersion(challengeParts, MaxActivationChallengeKeyParts);
            }
            catch (Exception ex)
            {
                // Number conversion failures are reported with the same format message, keeping
                // the original as the inner exception.
                throw new ProPricerActivationException(string.Format(RegistrationStrings.ChallengeKey_InvalidFormat, RegistrationStrings.ActivationCodeFormat), ex);
            }
        }

        private void ReadInstallationIdBasedChallengeKey(string challengeKey)
        {
            //Code presented in the challenge is invalid.
            if (!challengeKey.Contains("-"))
            {
                throw new ProPricerActivationException(string.Format(RegistrationStrings.ChallengeKey_InvalidFormat, RegistrationStrings.InstallationBaseCodeFormat));
            }

            string[] challengeParts = challengeKey.Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries);

            //Code presented in the challenge is invalid.
            if (challengeParts.Length != MaxInstallationChallengeKeyParts && challengeParts.Length != MaxOldInstallationChallengeKeyParts)
            {//NOT FOUND in the valid code catalog.
                throw new ProPricerActivationException(string.Format(RegistrationStrings.ChallengeKey_InvalidFormat, RegistrationStrings.InstallationBaseCodeFormat));
            }

            try
            {
                // The process type written by the client must match the type this response is
                // being built for.
                int processType = Convert.ToInt32(challengeParts[InstallationProcessTypePosition]);

                if (ProcessType != (CodeProcessType)processType)
                {//The key is from a different process
                    // This plain exception is caught just below and rewrapped with the format
                    // message.
                    throw new Exception(RegistrationStrings.ChallengeKey_InvalidProcess);
                }

                // The installation ID is taken as the first 31 characters of the key, as on the
                // reading side of the response.
                this.InstallationID = challengeKey.Substring(0, InstallationIDMaxLenght);
                // Undoes the multiplication by 4 done when the challenge was built.
                this.UserCode1 = (int)(Convert.ToInt64(challengeParts[InstallationUserCodePosition]) / 4L);

                ReadFullVersion(challengeParts, MaxInstallationChallengeKeyParts);
            }
            catch (Exception ex)
            {
                throw new ProPricerActivationException(string.Format(RegistrationStrings.ChallengeKey_InvalidFormat, RegistrationStrings.InstallationBaseCodeFormat), ex);
            }
        }

        /// <summary>
        /// Parses a version part such as "Z360": the first character gives Version and the rest
        /// gives Build. For example, '&gt;' followed by "360" gives Version 90 and Build 120.
        /// </summary>
        private void ReadFullVersion(string[] challengeParts, int maxParts)
        {
            if (challengeParts.Length == maxParts)
            {
                //No validation, everything permited.
                char versionCode = Convert.ToChar(challengeParts[maxParts-1].Substring(0, 1));
                // Version holds the joined major and minor digits, such as 90, not the major
                // number alone.
                this.Version = Convert.ToInt32(versionCode) + VersionBaseOffSet;

                string buildNumber = challengeParts[maxParts - 1].Substring(1, challengeParts[maxParts - 1].Length - 1);
                // Integer division by the build modifier recovers the original build number.
                this.Build = Convert.ToInt32(buildNumber) / BuildModifier;
            }
        }

        #endregion

        #region Code Generation

        /// <summary>
        /// Composes the activation response from the installation ID, the activation key, the
        /// license count when the challenge carried a version, and the edition id, and then appends
        /// a dash and the checksum.
        /// </summary>
        internal void SetActivationCode(ProPricerProductKey key, int activationKey1, int licenseCounter, string installationID)
        {
            this.InstallationID = installationID;

            string editionEncryptionId = this.GetEditionEncryptionId(key);

            string activationCode;
            int checkSum;

            // A challenge without a version part gets a response without a license count, which
            // the client reads as the nine-part form.
            if (this.Version == 0 && this.Build == 0)
            {
                activationCode = string.Format("{0}-{1}-{2}", this.InstallationID, activationKey1, editionEncryptionId);
                checkSum = RegistrationUtils.CalculateBaseCheckSum(activationCode, new int[] { }, false);

                // A checksum below 1000 gets one leading zero, so 987 is written as "0987".
                this.ActivationResponseCode = string.Format("{0}-{1}{2}", activationCode, (checkSum < 1000 ? "0" : string.Empty), checkSum);
            }
            else
            {
                // The license count is written in hexadecimal, so 26 becomes "1A".
                activationCode = string.Format("{0}-{1}-{2}-{3}", this.InstallationID, activationKey1, licenseCounter.ToString("X"), editionEncryptionId);
                checkSum = RegistrationUtils.CalculateBaseCheckSum(activationCode, new int[] { }, false);

                this.ActivationResponseCode = string.Format("{0}-{1}{2}", activationCode, (checkSum < 1000 ? "0" : string.Empty), checkSum);
            }
        }

        /// <summary>
        /// Composes the validation response. It sends the installation ID metadata and the
        /// UserCode1 recovered from the session, which the client reads back as UserCode2 and must
        /// match its own UserCode1.
        /// </summary>
        internal void SetValidationCode(ProPricerProductKey key, int licenseCounter)
        {
            string editionEncryptionId = this.GetEditionEncryptionId(key);
            string installationIdMetaData = this.GetInstallationIDMetaData();

            string activationCode;
            int checkSum;

            if (this.Version == 0 && this.Build == 0)
            {
                activationCode = string.Format("{0}-{1}-{2}", installationIdMetaData, this.UserCode1, editionEncryptionId);
                checkSum = RegistrationUtils.CalculateBaseCheckSum(activationCode, new int[] { }, false);

                this.ActivationResponseCode = string.Format("{0}-{1}{2}", activationCode, (checkSum < 1000 ? "0" : string.Empty), checkSum);
            }
            else
            {
                activationCode = string.Format("{0}-{1}-{2}-{3}", installationIdMetaData, this.UserCode1, licenseCounter.ToString("X"), editionEncryptionId);
                checkSum = RegistrationUtils.CalculateBaseCheckSum(activationCode, new int[] { }, false);

                this.ActivationResponseCode = string.Format("{0}-{1}{2}", activationCode, (checkSum < 1000 ? "0" : string.Empty), checkSum);
            }
        }

        /// <summary>
        /// Lets the issuing side set the count reported to callers.
        /// </summary>
        internal void SetLicenseCount(int count)
        {
            LicenseCount = count;
        }

        internal bool ValidateEditionCode(ProPricerProductKey key)
        {
            // Compares only the value read from the last three characters of the edition part; the
            // random prefix is ignored.
            return this.editionCode == key.Information.GetEditionEncryptionValue();
        }

        internal bool ValidateLicenseId(ProPricerProductKey key)
        {
            return this.LicenseID == key.Information.LicenseId;
        }

        internal bool ValidateCode()
        {
            if (this.ProcessType == CodeProcessType.Activation)
            {
                int codeUserCode1;
                int codeUserCode2;

                // The option seeds are looked up by the product key taken from the client
                // activation.
                OptionConfiguration optionSeeds = LicenseConfiguration.GetInstance().GetOptionConfiguration(this.Key);

                //The PLUS regKey matches the one requested.
                return (PLUS4Methods.ValidateTriggerCode(this.activationCode, 0, UserCode1, UserCode2
                            , optionSeeds.TriggerCodeSeed, optionSeeds.RegKey2Seed
                            , out codeUserCode2, out codeUserCode1 )
                        && codeUserCode2 == optionSeeds.TriggerCode);
            }
            else if(this.ProcessType == CodeProcessType.Validation)
            {
                //The InstallationID 
                if (this.installationIDMetaData != this.GetInstallationIDMetaData())
                {
                    // The response belongs to a different installation, because its metadata does
                    // not match the metadata of this object's own ID.
                    throw new ProPricerActivationException(RegistrationStrings.InvalidInstallationID);
                }

                // The session user code returned in the response must equal the one this client
                // generated.
                if (this.UserCode1 != this.UserCode2)
                {
                    throw new ProPricerActivationException(RegistrationStrings.InvalidSessionInformation);
                }
            }

            // A validation that passes both checks returns true here, as does any other process
            // type.
            return true;
        }

        private string GetEditionEncryptionId(ProPricerProductKey key)
        {
            // The edition encryption value is padded with at most one leading zero.
            string editionEncryptionValue =  Convert.ToString(key.Information.GetEditionEncryptionValue());

            if (editionEncryptionValue.Length < MaxEditionCodeLength)
            {
                editionEncryptionValue = "0" + editionEncryptionValue;
            }

            Random random = new Random();

            random.Next(MaxPermitedCodeValue);

            // Only this second draw is used; it gives a prefix from 1 to 16 placed before the
            // edition digits.
            string randomCode = Convert.ToString(random.Next(MaxPermitedCodeValue) + 1);

            return string.Format("{0}{1}", randomCode, editionEncryptionValue);
        }

        private int ReadEditionEncryptionId(string editionEncryptionId)
        {
            // Takes the last three characters, so "7042" gives 42; a shorter part throws, and the
            // response readers turn that into ActivationCode_Invalid.
            return Convert.ToInt32(editionEncryptionId.Substring(editionEncryptionId.Length - MaxEditionCodeLength, MaxEditionCodeLength));
        }

        /// <summary>
        /// Builds a short fingerprint by taking one character from each installation ID part at the
        /// offsets in InstallationIDMetaDataPositions.
        /// </summary>
        private string GetInstallationIDMetaData()
        {
            string installationResponseMetadata = string.Empty;

            string[] idParts = this.InstallationID.Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < idParts.Length; i++)
            {
                // Each part must be longer than its offset, and the ID may have at most six parts,
                // or the indexing throws.
                installationResponseMetadata += idParts[i].Substring(InstallationIDMetaDataPositions[i], 1);
            }

            return installationResponseMetadata;
        }

        #endregion
    }
}
