/*
 * Stores the current concurrent-key configuration as one header byte followed by text encrypted
 * with GetPasswordKey, and can take over the configuration and license files of a
 * PreviousConcurrentManager. The constructor sets ConcurrentConfigPath before RefreshKeys because
 * the base class loads from that path through LoadConfigCore, which writes an empty <keys></keys>
 * file on first use. Writes always use header 2, while reads accept 1 or 2.
 */
namespace VALNOTEC.ProPricer.Registration.Concurrent
{
    using System;
    using System.IO;
    using VALNOTEC.Registration;
    using VALNOTEC.ProPricer.Registration;
    using VALNOTEC.ProPricer.Registration.Resources;

    internal sealed class ConcurrentManager : ConcurrentManagerCore
    {
        private static readonly string configurationFileName = "ConcurrentConfig.binx";
        private const byte previousHeader = 1;
        private const byte currentHeader = 2;

        protected override string ConcurrentFileName
        {
            get { return configurationFileName; }
        }

        public ConcurrentManager()
        {
            ConcurrentConfigPath = Path.Combine(ConcurrentManagerCore.CurrentDirectory, ConcurrentFileName);
            RefreshKeys();
        }

        /// <summary>
        /// FileMode.Create truncates an existing file, so each save replaces the whole
        /// configuration; any failure, including encryption, is traced and rethrown as
        /// InvalidDataException with the original exception inside.
        /// </summary>
        protected override void SaveConfigCore(string path, string data)
        {
            try
            {
                string encryptedData = RegistrationSecurity.EncryptData(data, GetPasswordKey());

                using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                    fs.WriteByte(currentHeader);

                    using (StreamWriter writer = new StreamWriter(fs))
                    {
                        writer.WriteLine(encryptedData);
                    }
                }
            }
            catch (System.Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message);
                throw new InvalidDataException(RegistrationStrings.ConfigCouldNotBeSaved, ex);
            }
        }

        protected override string LoadConfigCore(string path)
        {
            if (!File.Exists(path))
            {
                CreateNewConfig(path);
            }

            return LoadConfigData();
        }

        private string LoadConfigData()
        {
            string encryptedData;
            using (FileStream fs = new FileStream(ConcurrentConfigPath, FileMode.Open, FileAccess.Read))
            {
                // ReadByte returns -1 on an empty file, and the byte cast turns that into 255,
                // which matches neither header and raises NotSupportedException.
                int header = (byte)fs.ReadByte();

                if (header == currentHeader || header == previousHeader)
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

        private void CreateNewConfig(string path)
        {
            SaveConfigCore(path, "<keys></keys>");
        }

        /// <summary>
        /// Requires a Licenses folder beside the old configuration file, or throws
        /// DirectoryNotFoundException before any data moves, although ActivationPath may already
        /// have been created.
        /// </summary>
        public void TransferLicense(PreviousConcurrentManager previousManager)
        {
            if (!System.IO.Directory.Exists(ConcurrentManagerCore.ActivationPath))
            {
                System.IO.Directory.CreateDirectory(ConcurrentManagerCore.ActivationPath);
            }

            string licencePath = Path.Combine(
                System.IO.Directory.GetParent(previousManager.ConcurrentConfigPath).FullName,
                licenseFolderName);

            if (!System.IO.Directory.Exists(licencePath))
            {
                throw new DirectoryNotFoundException(RegistrationStrings.ConcurrentPathNotFound);
            }

            // The key list is saved and reloaded before any file moves, so a move that fails later
            // leaves the new configuration in place.
            SaveConfigCore(ConcurrentConfigPath, previousManager.GetXmlContent());
            RefreshKeys();

            foreach (string licensePath in System.IO.Directory.GetFiles(licencePath))
            {
                // ReadWrite access with FileShare.Read makes the open throw if another process has
                // the file open for writing, and FileShare.Delete lets File.Move rename it while
                // this handle is open. A file of the same name already in ActivationPath makes
                // File.Move throw.
                using (FileStream fs = new FileStream(licensePath, FileMode.Open, FileAccess.ReadWrite, FileShare.Read | FileShare.Delete))
                {
                    string renamePath = Path.Combine(ConcurrentManagerCore.ActivationPath, Path.GetFileName(licensePath));
                    System.IO.File.Move(licensePath, renamePath);
                }
            }

            // Deleting the old configuration is best effort; any failure is ignored.
            try
            {
                using (FileStream fs = new FileStream(previousManager.ConcurrentConfigPath, FileMode.Open, FileAccess.ReadWrite, FileShare.Delete))
                {
                    System.IO.File.Delete(previousManager.ConcurrentConfigPath);
                }
            }
            catch { }
        }
    }
}
