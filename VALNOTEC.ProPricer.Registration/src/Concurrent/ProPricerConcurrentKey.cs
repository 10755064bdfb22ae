/*
 * Wraps one concurrent product key. It parses the key text, attaches a ProPricerActivation bound
 * to a per-edition file under the Licenses folder, validates the key and records its activation
 * date. Construction does not throw; any failure is kept in Error, which
 * ConcurrentManagerCore.LoadKeysCore checks before adding the key.
 */
using System;
using System.IO;
using VALNOTEC.Core;
using VALNOTEC.Registration.Key;
using VALNOTEC.ProPricer.Registration;

namespace VALNOTEC.ProPricer.Registration.Concurrent
{
    internal class ProPricerConcurrentKey : IIdProvider<KeyEditionType>
    {
        public ProPricerConcurrentKey(string key, DateTime date)
        {
            // ActivationDate is set even when SetData failed, so a key with an Error still carries
            // the given date.
            SetData(key, null);
            ActivationDate = date;
        }

        public ProPricerConcurrentKey(string key, string date)
        {
            SetData(key, date);
        }

        public override string ToString()
        {
            return Key.ToString();
        }

        private void SetData(string key, string date)
        {
            try
            {
                // The steps run in order and stop at the first exception, so after a failure Key,
                // ActivationContext or Status may be unset.
                Key = ProPricerProductKey.GenerateFromKey(key);
                ActivationContext = new ProPricerActivation(GetActivationPath(), Key);

                UpdateStatus();

                if (date != null)
                {
                    ActivationDate = DateTime.Parse(date);
                }
            }
            catch (System.Exception ex)
            {
                Error = ex;
            }
        }

        private string GetActivationPath()
        {
            if (!System.IO.Directory.Exists(ConcurrentManagerCore.ActivationPath))
            {
                System.IO.Directory.CreateDirectory(ConcurrentManagerCore.ActivationPath);
            }

            // With an edition code X the file is PP_MEBL_X.ppak under ActivationPath; the
            // directory is created above as a side effect.
            string fileName = string.Format("PP_MEBL_{0}.ppak", Key.Information.GetEditionCode());
            return Path.Combine(ConcurrentManagerCore.ActivationPath, fileName);
        }

        public void UpdateStatus()
        {
            Status = new ProPricerConcurrentKeyValidation().Validate(Key);
        }

        public System.Exception Error { get; private set; }

        public ProPricerProductKey Key { get; private set; }

        public DateTime ActivationDate { get; private set; }

        public ProPricerActivation ActivationContext { get; private set; }

        /// <summary>
        /// Serves as the lookup key in ConcurrentManagerCore's key set.
        /// </summary>
        public KeyEditionType Id
        {
            get { return Key.Information.Edition; }
        }

        public ProductKeyStatus Status { get; private set; }

        public int LicenseCount
        {
            get
            {
                if (ActivationContext != null)
                {
                    return ActivationContext.LicenseCount;
                }

                // -1 means no activation context exists, as when SetData failed before creating
                // it.
                return -1;
            }
        }
    }
}
