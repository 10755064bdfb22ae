/*
 * Gives read-only access to registration files in the older format, marked by a first byte of 1.
 * Loading works like RegistrationData apart from the header value, and GetXmlContent returns the
 * loaded state rebuilt as XML. Saving always throws, so any base-class operation that saves, such
 * as ChangeKey or a CheckStatus that reaches UpdateCurrentDate, ends in a ProductKeyException.
 */
using VALNOTEC.Registration.Key;
using VALNOTEC.Registration.Resources;
using System;
using System.IO;

namespace VALNOTEC.Registration
{
    public class PreviousRegistrationData<PKey, PInfo> : RegistrationDataCore<PKey, PInfo>
        where PKey : ProductKey<PInfo>
        where PInfo : ProductInformation
    {
        private const byte previousHeader = 1;

        public PreviousRegistrationData(string keyPath) : base(keyPath)
        {

        }
        
        public string GetXmlContent()
        {
            return BuildXmlDocument().OuterXml;
        }

        protected override void SaveData(string data, string keyPath)
        {
            throw new InvalidOperationException(RText.SaveNotAvailableForPreviousVersions);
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
                // Any other first byte is rejected, including -1 for an empty file; the rest of
                // the stream is the encrypted text.
                if (info == previousHeader)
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
