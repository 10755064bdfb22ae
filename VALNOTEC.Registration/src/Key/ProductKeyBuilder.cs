/*
 * Static factory for key objects: Read parses a key string into a new PKey and Create encodes
 * information into one. Both need PKey to have a public parameterless constructor.
 */
using System;

namespace VALNOTEC.Registration.Key
{
    public class ProductKeyBuilder<PKey, PInfo>
        where PKey : ProductKey<PInfo>
        where PInfo : ProductInformation
    {
        public static PKey Read(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                // Null or empty input gives null instead of an exception.
                return default(PKey);
            }

            PKey productInf = (PKey)Activator.CreateInstance(typeof(PKey));
            try
            {
                productInf.ReadKey(key);
            }
            catch (ProductKeyException)
            {
                // Key exceptions pass through unchanged; any other failure is wrapped with the
                // message "Invalid Key.".
                throw;
            }
            catch (Exception ex)
            {
                throw new ProductKeyException("Invalid Key.", ex);
            }

            return productInf;
        }

        public static PKey Create(PInfo information)
        {
            PKey key = (PKey)Activator.CreateInstance(typeof(PKey));

            key.Generate(information);

            return key;
        }
    }
}
