/*
 * Tests product key validation through ProPricerKeyUtils and ISProPricerRegistration, and
 * registration data saved to a file, using malformed keys, keys that fail their checks, a key
 * built with a past expiry date and a corrupt registration file.
 */
using System;
using System.IO;
using VALNOTEC.ProPricer.Registration;
using VALNOTEC.Registration.Key;
using Xunit;

namespace VALNOTEC.Registration.Tests
{
    public class ProductKeyTests
    {
        // A key in the product's own format whose date has passed, so it can never be accepted.
        private static string ExpiredKey()
        {
            // ProductKeyBuilder packs these fields into a key; the contractor edition matters for
            // the full validation test below.
            var info = new ProPricerInformation
            {
                Edition = KeyEditionType.Contractor,
                LicenseId = 12345678,
                Password = "ABCDEF",
                LicenseType = KeyLicenseType.Single,
                LicensesCount = 1,
                Type = KeyType.Commercial,
                ExpirationType = KeyExpirationType.Date,
                ExpirationDate = new DateTime(2015, 1, 1)
            };
            return ProductKeyBuilder<ProPricerProductKey, ProPricerInformation>.Create(info).ToString();
        }

        [Fact]
        public void MalformedKeyIsRefused()
        {
            var registration = new ISProPricerRegistration();
            registration.Validate("ABCDE-12345");

            Assert.False(registration.IsValid);
            Assert.True(registration.HasError);
            // The same text makes the registration object record an error, but makes
            // ProPricerKeyUtils throw.
            Assert.Throws<ProductKeyException>(() => ProPricerKeyUtils.Validate("ABCDE-12345"));
        }

        [Fact]
        public void KeyWithoutCheckDigitsFailsTheRedundancyCheck()
        {
            var error = Assert.Throws<ProductKeyException>(() => ProPricerKeyUtils.Validate("00000-000000-000000-00000-000000"));
            Assert.Equal("Redundancy check failed.", error.Message);
        }

        [Fact]
        public void KeyWithWrongCheckDigitsFailsVerification()
        {
            // The message differs from the one in the previous test, so the two checks fail
            // separately.
            var error = Assert.Throws<ProductKeyException>(() => ProPricerKeyUtils.Validate("00000-000005-000000-00000-000000"));
            Assert.Equal("Invalid product key, verification failed.", error.Message);
        }

        [Fact]
        public void ExpiredKeyIsRefused()
        {
            var key = ExpiredKey();

            // Without full validation the key passes its checks and is reported as Expired rather
            // than thrown out as invalid.
            Assert.Equal(ProductKeyStatus.Expired, ProPricerKeyUtils.Validate(key));
            var registration = new ISProPricerRegistration();
            registration.Validate(key);
            Assert.False(registration.IsValid);
        }

        [Fact]
        public void KeyOfAnotherEditionIsRefusedBeforeItsDate()
        {
            // With full validation the same key is reported as InvalidKey, not Expired, so the
            // full check fails it before expiry is reported.
            Assert.Equal(ProductKeyStatus.InvalidKey, ProPricerKeyUtils.Validate(ExpiredKey(), fullValidation: true));
        }

        [Fact]
        public void RegisteredExpiredKeyStaysExpired()
        {
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                var data = ProPricerRegistrationData.GetRegistrationData(path);
                // The key is saved to the temporary path, and a second load from that path must
                // read it back as registered but expired.
                data.ChangeKey(ProPricerProductKey.GenerateFromKey(ExpiredKey()));

                var reloaded = ProPricerRegistrationData.GetRegistrationData(path);
                Assert.True(reloaded.IsRegistered);
                Assert.True(reloaded.Expired);
                Assert.Equal(ProductKeyStatus.Expired, reloaded.CheckStatus());
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void CorruptRegistrationFileIsRefused()
        {
            var path = Path.GetTempFileName();
            try
            {
                // Loading a short arbitrary file must throw ProductKeyException rather than yield
                // registration data.
                File.WriteAllBytes(path, new byte[] { 2, (byte)'x', (byte)'y' });
                Assert.Throws<ProductKeyException>(() => ProPricerRegistrationData.GetRegistrationData(path));
            }
            finally
            {
                // GetTempFileName creates the file, so it is deleted in finally even when the
                // assertion fails.
                File.Delete(path);
            }
        }
    }
}
