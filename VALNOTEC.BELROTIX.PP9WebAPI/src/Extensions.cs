namespace VALNOTEC.BELROTIX.PP9WebAPI
{
    using System;
    using System.IO;
    using DTOs;
    using ProPricer.Data;
    using ProPricer.Model;
    using ProPricer.Model.Pricing.Source;

    public static class Extensions
    {
        /// <summary>
        /// Gets the source using the specified algorithm.
        /// </summary>
        /// <param name="algo">The algo.</param>
        public static AlgorithmSource GetSource(this Algorithm algo)
        {
            return new AlgorithmSource(algo);
        }

        /// <summary>
        /// Gets the data.
        /// </summary>
        /// <param name="source">The source.</param>
        public static string GetData(this AlgorithmSource source)
        {
            var data = string.Empty;
            using (var stream = new MemoryStream())
            {
                source.Save(stream);
                // Rewind after Save, or ReadToEnd would start at the end of the stream and return
                // an empty string.
                stream.Position = 0;
                // Reads with StreamReader's default encoding. The reader is not disposed, and the
                // stream is released by the using block.
                data = new StreamReader(stream).ReadToEnd();
            }

            return data;
        }

        /// <summary>
        /// Determines whether [is number] [the specified legacy type].
        /// </summary>
        /// <param name="dataType">Type of the data.</param>
        public static bool IsNumber(this ResourceFieldDataType dataType)
        {
            // Only Number counts as a number. Any other data type returns false.
            return dataType == ResourceFieldDataType.Number;
        }

        /// <summary>
        /// Toes the enum value.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value">The value.</param>
        /// <exception cref="ArgumentNullException">Value cannot be empty.</exception>
        public static T ToEnumValue<T>(this string value)
        {
            // Null and empty are rejected before Enum.Parse. A name that is not in T still throws
            // ArgumentException from Enum.Parse.
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentNullException(typeof(T).ToString(), "Value cannot be empty.");
            }

            // Parsing ignores case, so "decimal" and "Decimal" give the same value.
            return (T)Enum.Parse(typeof(T), value, true);
        }

        /// <summary>
        /// Determines whether [has discrete distribution] [the specified spread].
        /// </summary>
        /// <param name="spread">The spread.</param>
        public static bool HasDiscreteDistribution(this SpreadDTO spread)
        {
            // A null or empty Method throws ArgumentNullException rather than returning false.
            return spread.Method.ToEnumValue<SpreadMethod>().IsDiscrete();
        }

        /// <summary>
        /// Returns the text, or an empty string when it is null or empty.
        /// </summary>
        /// <param name="text">The text.</param>
        public static string ToStringSafe(this string text)
        {
            // Only null becomes empty. Whitespace text is returned unchanged.
            if (!string.IsNullOrEmpty(text))
            {
                return text;
            }

            return string.Empty;
        }
    }
}
