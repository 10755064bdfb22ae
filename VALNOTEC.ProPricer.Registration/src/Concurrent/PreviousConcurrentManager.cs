/*
 * Reads a configuration file in the older format, marked by header byte 1, so
 * ConcurrentManager.TransferLicense can take its keys and XML. SaveConfigCore always throws, so an
 * AddKey or RemoveKey on this class that reaches the save step returns false through its catch,
 * after the in-memory document has already changed. Both constructors load only when the file
 * exists; otherwise no document or key set is created and IsLoaded stays false.
 */
using System;
using System.IO;
using VALNOTEC.Registration;
using VALNOTEC.ProPricer.Registration;
using VALNOTEC.ProPricer.Registration.Resources;

namespace VALNOTEC.ProPricer.Registration.Concurrent
{
    internal sealed class PreviousConcurrentManager : ConcurrentManagerCore
    {
        public static readonly string ConfigurationFileName = "ConcurrentConfig.binx";
        private const byte currentHeader = 1;

        protected override string ConcurrentFileName
        {
            get { return ConfigurationFileName; }
        }

        public PreviousConcurrentManager()
        {
            ConcurrentConfigPath = Path.Combine(ConcurrentManagerCore.CurrentDirectory, ConcurrentFileName);

            if (File.Exists(ConcurrentConfigPath))
            {
                RefreshKeys();
            }
        }

        /// <summary>
        /// Allows the old file to be anywhere; TransferLicense looks for the Licenses folder beside
        /// this path.
        /// </summary>
        public PreviousConcurrentManager(string configPath)
        {
            ConcurrentConfigPath = configPath;

            if (File.Exists(ConcurrentConfigPath))
            {
                RefreshKeys();
            }
        }

        protected override void SaveConfigCore(string path, string data)
        {
            throw new InvalidOperationException(RegistrationStrings.SaveNotAvailableForPreviousConfigurations);
        }

        protected override string LoadConfigCore(string path)
        {
            // The path argument is ignored; LoadConfigData always reads ConcurrentConfigPath.
            return LoadConfigData();
        }

        private string LoadConfigData()
        {
            string encryptedData;
            using (FileStream fs = new FileStream(ConcurrentConfigPath, FileMode.Open, FileAccess.Read))
            {
                // Only header 1 is accepted, so a file already saved by ConcurrentManager with
                // header 2 raises NotSupportedException.
                int header = (byte)fs.ReadByte();

                if (header == currentHeader)
                {
                    using (StreamReader reader = new StreamReader(fs))
                    {
                        encryptedData = reader.ReadToEnd();
                    }
                }
                else
                {
                    throw new NotSupportedException(RegistrationStrings.InvalidRegistrationData);
                }
            }

            return RegistrationSecurity.DecryptData(encryptedData, GetPasswordKey());
        }

        public string GetXmlContent()
        {
            return GetXmlConfig();
        }
    }
}
