/*
 * Applies culture-specific phrase replacements loaded from a resource table in which each entry
 * pairs an invariant phrase with its translation. The constructor keeps only pairs whose
 * translation differs, longest phrase first, and Current caches one translator, rebuilding it when
 * PPInfo's culture changes. Translate scans a string, substitutes occurrences of the phrases and
 * reports whether anything changed; SRTextProvider passes every resource string through it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Resources;

namespace VALNOTEC.ProPricer.General
{
    public sealed class PPTextTranslator
    {
        private PPTextTranslator(CultureInfo culture)
        {
            var similarities = new List<(string from, string to)>();

            var resourceManager = new ResourceManager("VALNOTEC.ProPricer.Client.Resources.PPTextTranslatorSR", typeof(PPTextTranslator).Assembly);
            // The invariant set is enumerated for the keys and source phrases; GetString then
            // resolves each key for the target culture, falling back to parent cultures and the
            // invariant value where a translation is missing.
            var enumerator = resourceManager.GetResourceSet(CultureInfo.InvariantCulture, true, true).GetEnumerator();

            while (enumerator.MoveNext())
            {
                var key = (string)enumerator.Key;
                var invariant = (string)enumerator.Value;
                var translated = resourceManager.GetString(key, culture);

                if (invariant != translated)
                    similarities.Add((invariant, translated));
            }

            resourceManager.ReleaseAllResources();

            Culture = culture;
            // Longest phrases first, so that at a given position a longer phrase wins over a
            // shorter one it starts with: "Save as" is replaced before "Save".
            Items = similarities.OrderByDescending(e => e.from.Length).ToArray();
        }

        public static PPTextTranslator Current
        {
            get
            {
                var result = current;

                // The whole resource table is reloaded whenever PPInfo's culture no longer matches
                // the culture the cached translator was built for.
                if (result == null || result.Culture != PPInfo.ActualCulture)
                    current = result = new PPTextTranslator(PPInfo.ActualCulture);

                return result;
            }
        }

        /// <summary>
        /// A null or empty source is returned unchanged with changed false.
        /// </summary>
        public (bool changed, string text) Translate(string source)
        {
            bool changed = false;
            string target = source;

            if (Items.Length > 0 && !String.IsNullOrEmpty(source))
            {
                // At each position the phrases are tried in order and compared character by
                // character, case-sensitively. After a match the remaining phrases are still tried
                // at the same offset against the replaced text, and scanning resumes right after
                // the inserted translation. With ("Save as", "Sauver sous") and ("Save",
                // "Sauver"), "Save as file" becomes "Sauver sous file".
                for (int i = 0; i < target.Length;)
                {
                    int offset = i++;
                    int left = target.Length - offset;

                    for (int x = 0; x < Items.Length; x++)
                    {
                        string from = Items[x].from;
                        int count = from.Length;

                        if (count > left)
                            continue;

                        bool match = true;
                        for (int j = 0; j < count; j++)
                        {
                            if (target[offset + j] != from[j])
                            {
                                match = false;
                                break;
                            }
                        }

                        if (match)
                        {
                            var to = Items[x].to;
                            target = target.Substring(0, offset) + to + target.Substring(offset + count);
                            // left is recomputed because the translation may be longer or shorter
                            // than the phrase it replaced.
                            left = target.Length - offset;

                            i = offset + to.Length;
                            changed = true;
                        }
                    }
                }
            }

            return (changed, target);
        }

        #region Fields

        private static PPTextTranslator current;

        private readonly CultureInfo Culture;
        private readonly (string from, string to)[] Items;

        #endregion Fields
    }
}
