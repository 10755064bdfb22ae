/*
 * Holds the decoded fields of a key; ProductKey creates a concrete subtype with its parameterless
 * constructor, and the key's abstract encode and decode steps fill or read these values.
 */
using System;

namespace VALNOTEC.Registration.Key
{
    public abstract class ProductInformation
    {
        public KeyLicenseType LicenseType { get; set; }
        public int LicensesCount { get; set; }
        public KeyType Type { get; set; }
        public KeyExpirationType ExpirationType { get; set; }
        public DateTime ExpirationDate { get; set; }
        public int ExpirationCount { get; set; }
    }
}
