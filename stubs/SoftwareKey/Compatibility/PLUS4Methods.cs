// Stands in for com.softwarekey.Client.Compatibility.ProtectionPLUS4.PLUS4Methods of the SoftwareKey licence client.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using com.softwarekey.Client.Licensing;

namespace com.softwarekey.Client.Compatibility.ProtectionPLUS4
{
    /// <summary>
    /// Protection PLUS 4 style user codes (the numbers a challenge key carries) and trigger codes.
    /// </summary>
    public static class PLUS4Methods
    {
        private const int MaxCode = 999999999;

        /// <summary>A fresh random user code 1 for one request.</summary>
        public static int GenerateUserCode1Value()
        {
            var bytes = new byte[4];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(bytes);
            }

            return (int)(BitConverter.ToUInt32(bytes, 0) % MaxCode) + 1;
        }

        /// <summary>User code 2: derived from the identifiers of this system, the same on each call.</summary>
        public static int GenerateUserCode2Value(List<SystemIdentifier> identifiers)
        {
            var text = new StringBuilder();
            foreach (var identifier in identifiers)
            {
                text.Append(identifier.Type).Append(':').Append(identifier.Hash).Append(';');
            }

            using (var sha = SHA256.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(text.ToString()));
                return (int)(BitConverter.ToUInt32(hash, 0) % MaxCode) + 1;
            }
        }

        /// <summary>
        /// Trigger codes are issued by the licence server from the author's seeds; this client cannot confirm one,
        /// so every code is refused.
        /// </summary>
        public static bool ValidateTriggerCode(int triggerCodeValue, int regKey2Value, int userCode1, int userCode2,
            int triggerCodeSeed, int regKey2Seed, out int triggerCode, out int regKey2)
        {
            triggerCode = 0;
            regKey2 = 0;
            return false;
        }
    }
}
