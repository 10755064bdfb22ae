/*
 * Base for text providers backed by a ResourceManager: keys are looked up in PPInfo's culture and
 * each result is passed through PPTextTranslator.
 */
using System;
using System.Resources;

namespace VALNOTEC.ProPricer.General
{
    [System.Diagnostics.DebuggerStepThrough]
    public abstract class SRTextProvider : ITextProvider
    {
        protected ResourceManager resourceManager;

        protected SRTextProvider(ResourceManager resourceManager)
        {
            if (resourceManager == null)
                throw new ArgumentNullException(nameof(resourceManager));

            this.resourceManager = resourceManager;
        }

        public string GetValue(string key)
        {
            if (key == null)
                throw new ArgumentNullException(nameof(key));

            return GetValueCore(key);
        }

        /// <summary>
        /// When the product variant is not Generic, a variant-specific key is tried first, so for
        /// variant value 2 "Title" becomes "Title_2", and the plain key is used when that lookup
        /// returns null.
        /// </summary>
        protected virtual string GetValueCore(string key)
        {
            string text = null;

            if (PPInfo.CustomVersion != CustomVersion.Generic)
                text = GetResourceString(MakeCustomVersionKey(key));

            if (text == null)
                text = GetResourceString(key);

            return text;
        }

        protected string GetResourceString(string key)
        {
            // A missing key gives null from GetString, and Translate returns null unchanged, which
            // is what lets GetValueCore fall back.
            return PPTextTranslator.Current.Translate(resourceManager.GetString(key, PPInfo.ActualCulture)).text;
        }

        protected static string MakeCustomVersionKey(string baseKey)
        {
            // "D" formats the enum as its number, not its name.
            return baseKey + "_" + PPInfo.CustomVersion.ToString("D");
        }
    }
}
