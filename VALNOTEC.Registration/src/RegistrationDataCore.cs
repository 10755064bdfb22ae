/*
 * Holds the stored registration state for a product key and keeps it in step with a key file: the
 * key, usage count, expiration date, last-seen date, and the expired and update-required flags.
 * Loading runs LoadData, then the subclass's LoadDataCore for the decrypted text, then an XML
 * parse and FillData. Saving builds XML through SaveRegistrationDataCore and hands it to the
 * subclass's SaveData. IncrementUsage, UpdateExpiredFlag and SetUpdateRequired reload the file
 * before changing a field. CheckStatus may persist an expired flag or the current date.
 */
using VALNOTEC.Registration.Key;
using VALNOTEC.Registration.Resources;
using System;
using System.IO;
using System.Xml;

namespace VALNOTEC.Registration
{
    public abstract class RegistrationDataCore<PKey, PInfo>
        where PKey : ProductKey<PInfo>
        where PInfo : ProductInformation
    {
        /// <summary>
        /// Both dates are written in this format, and FillData parses them back by splitting on '-'
        /// into year, month and day, so the two must match.
        /// </summary>
        protected const string DateFormat = "yyyy-MM-dd";
        /// <summary>
        /// Used as the encryption password unless a subclass overrides GetPasswordKey.
        /// </summary>
        private static readonly string keyPassword = "KEY_PASSWORD_PLACEHOLDER";

        protected abstract string LoadDataCore(string keyPath);
        protected abstract void SaveData(string data, string keyPath);
        public PKey CurrentKey { get; private set; }
        public int UsedCount { get; private set; }
        public DateTime ExpirationDate { get; private set; }
        public DateTime CurrentDate { get; private set; }
        public bool Expired { get; private set; }
        public bool IsRegistered { get; private set; }
        public bool NeedsUpdate { set; get; }

        /// <summary>
        /// Set by the constructor and by every successful save, so SaveTo moves later loads and
        /// saves to the new path.
        /// </summary>
        private string KeyPath { set; get; }

        public RegistrationDataCore()
        {
            CurrentKey = (PKey)Activator.CreateInstance(typeof(PKey));
            ExpirationDate = DateTime.Now;
            CurrentDate = DateTime.Now;
        }

        protected RegistrationDataCore(string keyPath)
            : this()
        {
            KeyPath = keyPath;

            // Without a file the object stays unregistered and the guarded update methods do
            // nothing. LoadData runs here before the derived constructor body, so the overrides it
            // calls must not depend on fields that body sets.
            if (File.Exists(keyPath))
            {
                LoadData(KeyPath);
            }
        }

        protected void IncrementUsage()
        {
            if (!IsRegistered) return;

            try
            {
                // Reloading first makes the increment start from the stored count and not from a
                // possibly stale value in memory.
                LoadData(KeyPath);

                UsedCount++;
                SaveRegistrationData(KeyPath);
            }
            catch (Exception ex)
            {
                throw new ProductKeyException(
                    RText.InvalidRegistrationFormat, ex);
            }
        }

        protected void UpdateExpiredFlag(bool flag)
        {
            if (!IsRegistered) return;

            try
            {
                LoadData(KeyPath);

                if (Expired == flag) return;

                Expired = flag;
                SaveRegistrationData(KeyPath);
            }
            catch
            {
                // Any failure, including a failed save, becomes a ProductKeyException without the
                // original exception attached.
                throw new ProductKeyException(
                    RText.InvalidRegistrationFormat);
            }
        }

        protected void UpdateCurrentDate()
        {
            if (!IsRegistered) return;

            try
            {
                // No reload here, so the whole in-memory state is written along with the new date.
                CurrentDate = DateTime.Now;
                SaveRegistrationData(KeyPath);
            }
            catch
            {
                throw new ProductKeyException(
                    RText.InvalidRegistrationFormat);
            }
        }

        public int GetRemainingDays()
        {
            KeyExpirationType et = GetExpirationType();
            if (et == KeyExpirationType.ExpirationDate || et == KeyExpirationType.FromStartDay)
            {
                // Subtracts today's midnight from the expiration date and keeps whole days,
                // truncated. An expiration 10 days and 14 hours after today's midnight gives 10,
                // and a past date gives a negative number. Other expiration types return 0.
                TimeSpan startTime = new TimeSpan(ExpirationDate.Ticks);
                TimeSpan endTime = new TimeSpan(DateTime.Now.Date.Ticks);
                return startTime.Subtract(endTime).Days;
            }

            return 0;
        }

        /// <summary>
        /// Checks run in order and the first match returns: the stored expired flag, missing key
        /// text, a last-seen date later than now, then the expiration rule. Only a Valid result
        /// records the current date, and an expiry found here is written to the file only when the
        /// object is registered.
        /// </summary>
        public ProductKeyStatus CheckStatus()
        {
            //if key expired return
            if (Expired) return ProductKeyStatus.Expired;

            if (string.IsNullOrEmpty(CurrentKey.ToString()))
            {
                return ProductKeyStatus.Invalid;
            }

            // A last-seen date after the current time counts as the clock having moved back, the
            // same test as IsSystemDateCorrupted, and the key is Invalid.
            if (CurrentDate > DateTime.Now)
            {
                return ProductKeyStatus.Invalid;
            }

            KeyExpirationType et = GetExpirationType();
            if (et == KeyExpirationType.ExpirationDate || et == KeyExpirationType.FromStartDay)
            {
                if (DateTime.Now >= ExpirationDate)
                {
                    UpdateExpiredFlag(true);
                    return ProductKeyStatus.Expired;
                }
            }
            else
            {
                // For ByUsage keys ExpirationCount is the usage limit, and UsedCount reaching it
                // expires the key.
                if (et == KeyExpirationType.ByUsage && UsedCount >= CurrentKey.Information.ExpirationCount)
                {
                    UpdateExpiredFlag(true);
                    return ProductKeyStatus.Expired;
                }
            }

            //update curdate
            UpdateCurrentDate();

            return ProductKeyStatus.Valid;
        }

        public bool IsSystemDateCorrupted()
        {
            // Dates loaded from the file carry no time part, so a stored day is only ahead of the
            // clock once it is a later day.
            return CurrentDate > DateTime.Now;
        }

        public void ChangeKey(PKey newKey)
        {
            CurrentKey = newKey;
            Expired = false;
            UsedCount = 0;
            ExpirationDate = System.DateTime.Now;
            CurrentDate = DateTime.Now;

            if (CurrentKey.Information.ExpirationType == KeyExpirationType.ExpirationDate)
            {
                ExpirationDate = CurrentKey.Information.ExpirationDate;
            }
            else if (CurrentKey.Information.ExpirationType == KeyExpirationType.FromStartDay)
            {
                // The days are counted from the moment of the change, time of day included: an
                // ExpirationCount of 30 gives now plus 30 days.
                ExpirationDate = System.DateTime.Now.AddDays(CurrentKey.Information.ExpirationCount);
            }
            else if (CurrentKey.Information.ExpirationType == KeyExpirationType.ByUsage)
            {
                UsedCount = CurrentKey.Information.ExpirationCount;
            }

            // Saving also marks the object registered; the CheckStatus result is discarded, but
            // the check can still persist an expired flag.
            SaveRegistrationData(KeyPath);
            CheckStatus();
        }

        /// <summary>
        /// Unlike the other update methods this has no registration check, so without a readable
        /// key file LoadData fails and a ProductKeyException is thrown.
        /// </summary>
        protected void SetUpdateRequired(bool flag)
        {
            try
            {
                LoadData(KeyPath);
                if (NeedsUpdate == flag) return;
                NeedsUpdate = flag;
                SaveRegistrationData(KeyPath);
            }
            catch
            {
                throw new ProductKeyException(
                    RText.InvalidRegistrationFormat);
            }
        }

        protected virtual string GetPasswordKey()
        {
            return keyPassword;
        }

        protected void LoadData(string keyPath)
        {
            XmlDocument xmldoc = new XmlDocument();
            try
            {
                string content = LoadDataCore(keyPath);

                xmldoc.LoadXml(content);

                //fill registration object
                FillData(xmldoc);
            }
            catch (Exception ex)
            {
                // Decrypt, header and parse errors all come out as one ProductKeyException whose
                // message ends with the inner message.
                throw new ProductKeyException(RText.InvalidSecurityEncryption + " " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Reads elements by XPath under the license root, so element order does not matter. key,
        /// usedcount, expdate and expired must be present; currdate may be empty and updaterequired
        /// may be missing, which keeps the values set earlier. Reading the key runs its checksum
        /// check again, and a bad key or number throws.
        /// </summary>
        private void FillData(XmlDocument xmldoc)
        {
            CurrentKey.ReadKey(xmldoc.SelectSingleNode("/license/key").InnerText);
            UsedCount = Int32.Parse(xmldoc.SelectSingleNode("/license/usedcount").InnerText);

            string ed = xmldoc.SelectSingleNode("/license/expdate").InnerText;

            string[] tr = ed.Split('-');
            int year = Int32.Parse(tr[0]);
            int month = Int32.Parse(tr[1]);
            int day = Int32.Parse(tr[2]);

            DateTime dt = new DateTime(year, month, day);
            ExpirationDate = dt;

            ed = xmldoc.SelectSingleNode("/license/currdate").InnerText;
            if (!string.IsNullOrEmpty(ed))
            {
                tr = ed.Split('-');
                year = Int32.Parse(tr[0]);
                month = Int32.Parse(tr[1]);
                day = Int32.Parse(tr[2]);

                dt = new DateTime(year, month, day);
                CurrentDate = dt;
            }

            Expired = string.Equals(xmldoc.SelectSingleNode("/license/expired").InnerText, "1");

            if (xmldoc.SelectSingleNode("/license/updaterequired") != null)
            {
                NeedsUpdate = string.Equals(xmldoc.SelectSingleNode("/license/updaterequired").InnerText, "1");
            }
            IsRegistered = true;
        }

        protected void SaveTo(string path)
        {
            SaveRegistrationData(path);
        }

        /// <summary>
        /// Override to add elements, and call the base to keep the six fields FillData reads; each
        /// value is stored in a CDATA section.
        /// </summary>
        protected virtual void SaveRegistrationDataCore(XmlNode licenseNode)
        {
            CreateItemNode(licenseNode, "key", CurrentKey.ToString());
            CreateItemNode(licenseNode, "expired", Expired ? "1" : "0");
            CreateItemNode(licenseNode, "expdate", ExpirationDate.ToString(DateFormat));
            CreateItemNode(licenseNode, "currdate", CurrentDate.ToString(DateFormat));
            CreateItemNode(licenseNode, "usedcount", UsedCount.ToString());
            CreateItemNode(licenseNode, "updaterequired", NeedsUpdate ? "1" : "0");
        }

        protected XmlDocument BuildXmlDocument()
        {
            //create xmldoc
            XmlDocument xmldoc = new XmlDocument();
            XmlNode licenseNode = CreateNode(xmldoc, "license");
            xmldoc.AppendChild(licenseNode);

            SaveRegistrationDataCore(licenseNode);
            return xmldoc;
        }

        /// <summary>
        /// Any failure is replaced by a FailedToRegisterKey exception that drops the cause. On
        /// success the object counts as registered even if nothing was loaded.
        /// </summary>
        private bool SaveRegistrationData(string keyPath)
        {
            try
            {
                XmlDocument xmldoc = BuildXmlDocument();

                KeyPath = keyPath;

                SaveData(xmldoc.OuterXml, keyPath);
            }
            catch
            {
                throw new ProductKeyException(RText.FailedToRegisterKey);
            }

            IsRegistered = true;
            return true;
        }

        protected void CreateItemNode(XmlNode parentNode, string name, string value)
        {
            XmlDocument xmldoc = parentNode.OwnerDocument;
            XmlNode dsNode = CreateNode(xmldoc, name);
            AppendDataNode(dsNode, xmldoc, value);
            parentNode.AppendChild(dsNode);
        }

        private XmlNode CreateNode(XmlDocument xmlDoc, string name)
        {
            return xmlDoc.CreateNode(XmlNodeType.Element, name, string.Empty);
        }

        private void AppendDataNode(XmlNode parent, XmlDocument xmlDoc, string value)
        {
            parent.AppendChild(xmlDoc.CreateCDataSection(value));
        }

        private void SetNodeInnerText(XmlDocument xmlDoc, string nodeName, string value)
        {
            xmlDoc.SelectSingleNode(string.Format("/license/{0}", nodeName)).InnerText = value;
        }

        private KeyExpirationType GetExpirationType()
        {
            //kind of expiration
            return CurrentKey.Information.ExpirationType;
        }
    }
}
