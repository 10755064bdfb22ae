/*
 * Pairs a text provider with a key and resolves the text lazily, so each read of Value asks the
 * provider again and reflects the culture in effect at that moment.
 */
using VALNOTEC.Core;

namespace VALNOTEC.ProPricer.General
{
    [System.Diagnostics.DebuggerDisplay("Key: {Key} Value: {Value}")]
    [System.Diagnostics.DebuggerStepThrough]
    public struct TextEntry : IKeyValueProvider<string, string>
    {
        public TextEntry(ITextProvider provider, string key)
        {
            if (provider == null)
                throw new System.ArgumentNullException(nameof(provider));

            if (key == null)
                throw new System.ArgumentNullException(nameof(key));

            this.provider = provider;
            this.key = key;
        }

        public ITextProvider Provider => provider;

        public string Key => key;

        /// <summary>
        /// Fetches the text to test it, so HasValue followed by a Value read costs two lookups.
        /// </summary>
        public bool HasValue => (Value != null);

        /// <summary>
        /// default(TextEntry) skips the constructor checks and has no provider, so Value is null
        /// then.
        /// </summary>
        public string Value => (provider != null) ? provider.GetValue(key) : null;

        public override string ToString() => Value;

        public static implicit operator string(TextEntry value) => value.Value;

        private readonly ITextProvider provider;
        private readonly string key;
    }
}
