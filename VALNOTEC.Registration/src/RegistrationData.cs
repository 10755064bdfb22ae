/*
 * Reads and writes the current registration file format: one header byte of 2 followed by the
 * encrypted registration XML as Base64 text. SaveData encrypts with the password from
 * GetPasswordKey and overwrites the file. LoadDataCore checks the header and then decrypts. Files
 * with any other header, including the older format, are refused.
 */
using System;
using VALNOTEC.Registration.Key;
using VALNOTEC.Registration.Resources;
using System.IO;

namespace VALNOTEC.Registration
{
    public class RegistrationData<PKey, PInfo> : RegistrationDataCore<PKey, PInfo>
        where PKey : ProductKey<PInfo>
        where PInfo : ProductInformation
    {
        private const byte currentHeader = 2;

        public RegistrationData(string keyPath) : base(keyPath)
        {

        }

        protected override void SaveData(string data, string keyPath)
        {
            try
            {
                string encrypted = RegistrationSecurity.EncryptData(data, GetPasswordKey());

                using (FileStream fs = new FileStream(keyPath, FileMode.Create, FileAccess.Write))
                {
                    // The header byte is written raw before the text writer opens, and
                    // GetEncryptedData reads it back with ReadByte before handing the rest of the
                    // stream to a StreamReader.
                    fs.WriteByte(currentHeader);
                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        // WriteLine adds a line break after the Base64 text; ReadToEnd brings it
                        // back, and Base64 decoding ignores the whitespace.
                        sw.WriteLine(encrypted);
                    }
                }
            }
            catch (Exception ex)
            {
                // SaveRegistrationData catches this and replaces it with its own message.
                throw new ProductKeyException(RText.KeyCouldNotBeSaved, ex);
            }
        }

        protected override string LoadDataCore(string keyPath)
        {
            string encData = GetEncryptedData(keyPath);

            if (string.IsNullOrEmpty(encData))
            {
                throw new Exception(RText.InvalidRegistrationFormat);
            }

            string data = RegistrationSecurity.DecryptData(encData, GetPasswordKey());

            return data;
        }

        private static string GetEncryptedData(string keyPath)
        {
            string data;

            using (FileStream fs = new FileStream(keyPath, FileMode.Open, FileAccess.Read))
            {
                int info = fs.ReadByte();
                if (info == currentHeader)
                {
                    using (StreamReader str = new StreamReader(fs))
                    {
                        data = str.ReadToEnd();
                    }
                }
                else
                {
                    throw new NotSupportedException(RText.InvalidRegistrationFormat);
                }
            }

            return data;
        }
    }
}
