/*
 * Groups error messages by key, keeping every message added under the same key in one list.
 */
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Contract.Errors
{
    public class PP9WebApiErrorCollection : Dictionary<string, List<string>>
    {
        public void Add(string key, string value)
        {
            List<string> errorListForKey = null;
            // The first message for a key creates its list and later ones append to it, so a
            // repeated key never throws.
            if (!TryGetValue(key, out errorListForKey))
            {
                errorListForKey = new List<string>();
                base.Add(key, errorListForKey);
            }
            errorListForKey.Add(value);
        }
    }
}
