using System;
using com.softwarekey.Client.Licensing;
using com.softwarekey.Client.Utils.SystemComponent;
using VALNOTEC.ProPricer.Registration.Configuration;

namespace VALNOTEC.ProPricer.Registration
{
    /// <summary>
    /// Implements a license that uses the machine name to identify the validation system.
    /// </summary>
    internal sealed class ProPricerConcurrentLicense : ProPricerLicenseCore
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProPricerConcurrentLicense"/> class.
        /// </summary>
        /// <param name="config">Object which contains the registration configuration information.</param>
        /// <param name="key">Key information.</param>
        /// <param name="licenseFilePath">License file path.</param>
        public ProPricerConcurrentLicense(LicenseConfiguration config, ProPricerProductKey key, String licenseFilePath)
            : base(config, key, licenseFilePath)
        { }

        /// <summary>
        /// Always binds to the computer name, even on virtual machines and terminal servers.
        /// </summary>
        protected override SystemIdentifierAlgorithm GetIdentifierAlgorithm()
        {
            return new ComputerNameIdentifierAlgorithm();
        }
    }

    /// <summary>
    /// Implements a license that identifies the validation system by the machine name or, on virtual machines and terminal servers, by the user name.
    /// </summary>
    internal sealed class ProPricerLicense : ProPricerLicenseCore
    {
        private const byte currentHeader = 1;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProPricerLicense"/> class.
        /// </summary>
        /// <param name="config">Object which contains the registration configuration information.</param>
        /// <param name="key">Key information.</param>
        /// <param name="licenseFilePath">License file path.</param>
        /// <param name="algorithmName">Name of the identifier algorithm.</param>
        public ProPricerLicense(LicenseConfiguration config, ProPricerProductKey key, String licenseFilePath, string algorithmName)
            :base(config, key, licenseFilePath, GetIdentifierAlgorithmByName(algorithmName))
        { }

        public ProPricerLicense(LicenseConfiguration config, ProPricerProductKey key, String licenseFilePath)
            : base(config, key, licenseFilePath)
        { }

        /// <summary>
        /// Copies the algorithm name from an older file into the current identifier file by
        /// decrypting it and encrypting it again. A missing file is not an error, but a file with
        /// an unknown header byte is.
        /// </summary>
        public static void TransferAlgorithmIdentifier(string previousFile)
        {
            if (!System.IO.File.Exists(previousFile))
            {//No license file whatsoever present, so don't worry.
                return;
            }

            string algorithm;

            //Read the algorithm name from the previous file.
            using (System.IO.FileStream file = new System.IO.FileStream(previousFile, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                // The file layout is one header byte, which must be currentHeader, followed by the
                // encrypted algorithm name as text.
                byte header = (byte)file.ReadByte();

                if (header == currentHeader)
                {
                    using (System.IO.StreamReader reader = new System.IO.StreamReader(file))
                    {
                        algorithm = reader.ReadToEnd(); //Reads the file with the algorithmName as content.
                    }
                }
                else
                {
                    throw new NotSupportedException(Resources.RegistrationStrings.InvalidAlgorithmFormat);
                }
            }

            SaveAlgorithmName(Data.Security.DataSecurity.Decrypt(algorithm));
        }

        protected override SystemIdentifierAlgorithm GetIdentifierAlgorithm()
        {
            // Once a name is stored, it wins over environment detection. That keeps the license
            // bound to the same identifier type if the environment later changes.
            if (System.IO.File.Exists(ProPricerRegistrationData.Paths.IdentifierAlgorithmPath))
            {
                return GetIdentifierAlgorithmFromFile();
            }
            else
            {//Since there is no identifier assigned, we need to select one based on environment.
                return SelectIdentifierAlgorithm();
            }
        }

        protected override void OnLicenseSaved()
        {
            // Records the identifier type that was actually used, so later runs skip
            // SelectIdentifierAlgorithm.
            SaveAlgorithmName(this.currentIdentifier.Type);
        }

        protected override void OnLicenseDeleted()
        {
            // Removing the stored name lets the next license choose its algorithm from the
            // environment again.
            System.IO.File.Delete(ProPricerRegistrationData.Paths.IdentifierAlgorithmPath);
        }

        protected override bool ValidateIdentifier()
        {
            if (base.ValidateIdentifier())
            {
                return true;
            }
            else
            {//might be a piracy case with the username, validate it.
                // When the normal check fails, it also accepts a license whose first authorized
                // identifier equals the current user name identifier. This covers licenses bound
                // by user name.
                SystemIdentifier pirateIdentifier = new UserNameIdentifierAlgorithm().GetIdentifiers()[0];
                return base.AuthorizedIdentifiers[0] == pirateIdentifier;
            }
        }

        #region Helpers

        private static void SaveAlgorithmName(string algorithmName)
        {
            try
            {
                string algorithmToSave = Data.Security.DataSecurity.Encrypt(algorithmName);

                using (System.IO.FileStream file = new System.IO.FileStream(ProPricerRegistrationData.Paths.IdentifierAlgorithmPath, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    // The header byte must come before the text. ReadAlgorithmName and
                    // TransferAlgorithmIdentifier reject any other first byte.
                    file.WriteByte(ProPricerLicense.currentHeader);

                    using (System.IO.StreamWriter writer = new System.IO.StreamWriter(file))
                    {
                        writer.WriteLine(algorithmToSave);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any I/O or encryption failure is reported as AlgorithmCouldNotBeSaved, with the
                // cause kept as the inner exception.
                throw new Exception(Resources.RegistrationStrings.AlgorithmCouldNotBeSaved, ex);
            }
        }

        private static string ReadAlgorithmName()
        {
            string algorithm;

            //Read the algorithm name from the local file.
            using (System.IO.FileStream file = new System.IO.FileStream(ProPricerRegistrationData.Paths.IdentifierAlgorithmPath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                byte header = (byte)file.ReadByte();

                if (header == ProPricerLicense.currentHeader)
                {
                    using (System.IO.StreamReader reader = new System.IO.StreamReader(file))
                    {
                        algorithm = reader.ReadToEnd(); //Reads the file with the algorithmName as content.
                    }
                }
                else
                {
                    throw new NotSupportedException(Resources.RegistrationStrings.InvalidAlgorithmFormat);
                }
            }

            return Data.Security.DataSecurity.Decrypt(algorithm);
        }

        private SystemIdentifierAlgorithm GetIdentifierAlgorithmFromFile()
        {
            // An unrecognised stored name returns null, which is reported as InvalidLocalIdAlgo
            // rather than silently falling back.
            SystemIdentifierAlgorithm algorithm = GetIdentifierAlgorithmByName(ReadAlgorithmName());

            if (algorithm == null)
            {
                throw new ProPricerActivationException(Resources.RegistrationStrings.InvalidLocalIdAlgo);
            }

            return algorithm;
        }

        private static SystemIdentifierAlgorithm GetIdentifierAlgorithmByName(string algorithmName)
        {
            // Matching ignores case. Only the computer name and user name types are known, and any
            // other name returns null.
            if (algorithmName.Equals(ComputerNameIdentifierTypeName, StringComparison.InvariantCultureIgnoreCase))
            {
                return new ComputerNameIdentifierAlgorithm();
            }
            else if (algorithmName.Equals(UserNameIdentifierTypeName, StringComparison.InvariantCultureIgnoreCase))
            {
                // The user name variant ignores case, so the same user typed differently still
                // matches.
                return new UserNameIgnoreCaseIdentifierAlgorithm();
            }

            return null;
        }

        private SystemIdentifierAlgorithm SelectIdentifierAlgorithm()
        {
            // Virtual machines and terminal server sessions can share or change the computer name,
            // so these environments bind to the user name instead.
            if (IsVirtualMachine() || IsTerminalServer())
            {
                return new UserNameIgnoreCaseIdentifierAlgorithm();
            }
            else
            {
                return new ComputerNameIdentifierAlgorithm();
            }
        }

        private bool IsVirtualMachine()
        {
            // A failed VirtualMachineValidation check is treated as running inside a virtual
            // machine.
            return (!(new VirtualMachineValidation(new SystemComponentInformation()).Validate()));
        }

        private bool IsTerminalServer()
        {
            return System.Windows.Forms.SystemInformation.TerminalServerSession;
        }

        #endregion

    }
}
