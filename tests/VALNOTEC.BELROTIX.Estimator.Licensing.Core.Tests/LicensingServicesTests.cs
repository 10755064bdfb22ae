/*
 * Tests the licensing services on their refusal paths and on challenge-key creation. Key parsing
 * is exercised through RegisterLicenseService with three bad inputs, each raising its own
 * exception type. Challenge keys come from an initialized ProPricerActivationCode. Online and
 * by-code activation are built from StoredRegistration and the algorithm string. The by-code tests
 * resolve the activation code from a small ServiceCollection so that a test can initialize it
 * beforehand or leave it uninitialized.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Data;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Model;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Services;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Xunit;

namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Tests
{
    /// <summary>
    /// The licensing services as the authorization server calls them. No key here passes the product-key check:
    /// the EstimatorFLEX key carries a licence count of 0, which registration refuses.
    /// </summary>
    public class LicensingServicesTests
    {
        private const string NoLicencesKey = "A600B0E-0180FB0-C0C090E-120034F";
        private const string WrongChecksumKey = "A600B0E-0180FB0-C0C080E-120034F";
        private const string OtherEditionKey = "A600B00-0180EB0-C0C570E-120034F";
        private const string Algorithm = "127.0.0.1_estimator";
        private const string ActivationCode = "10000-20000-30000-40000-50000-60000-12345-5-1239-0071";

        // The registration as the authorization server reads it back from its table.
        private static RegistrationInfo StoredRegistration()
        {
            // Fresh id per call with ProductKeyStatus.Invalid. The key type is stored as text, so
            // KeyType.Full goes in through ToString.
            return new RegistrationInfo(EntityId.NextId(), NoLicencesKey, 0, DateTime.MinValue, DateTime.Now,
                false, false, true, KeyType.Full.ToString(), ProductKeyStatus.Invalid);
        }

        [Fact]
        public void KeyWithWrongChecksumIsRefused()
        {
            // A checksum failure raises InvalidProductKeyException, a different type from the
            // edition and format failures below.
            Assert.Throws<InvalidProductKeyException>(() => new RegisterLicenseService().Create(WrongChecksumKey));
        }

        [Fact]
        public void KeyOfAnotherEditionIsRefused()
        {
            var error = Assert.Throws<BelroTixActivationException>(() => new RegisterLicenseService().Create(OtherEditionKey));
            Assert.Equal(RegistrationStrings.Registration_KeyNotValid, error.Message);
        }

        [Fact]
        public void MalformedKeyTextIsRefused()
        {
            // Text not in key form raises RedundancyProductKeyException.
            Assert.Throws<RedundancyProductKeyException>(() => new RegisterLicenseService().Create("THIS-IS-NOT-A-PRODUCT-KEY"));
        }

        [Fact]
        public void ChallengeKeyIsCreatedForAKey()
        {
            // Takes the parsed key, the stored registration and the algorithm string; the second
            // argument is null.
            var activation = new ProPricerActivation(ProPricerProductKey.Factory.Create(NoLicencesKey), null, StoredRegistration(), Algorithm);
            var code = new ProPricerActivationCode();

            // Must run before ChallengeKey is read; it also sets ProcessType.
            code.Initialize(activation, CodeProcessType.Activation);

            var parts = code.ChallengeKey.Split('-');
            // Four hyphen-separated groups; the first and last are pinned to exact values for this
            // key and algorithm.
            Assert.Equal(4, parts.Length);
            Assert.Equal("12345678", parts[0]);
            Assert.Equal("A324", parts[3]);
            Assert.Equal(CodeProcessType.Activation, code.ProcessType);
        }

        [Fact]
        public void OnlineActivationIsRefusedWithItsError()
        {
            var error = Assert.Throws<BelroTixActivationException>(
                () => new ActivateLicenseOnLineService().Activate(StoredRegistration(), Algorithm));
            // Two resource strings joined by a single space.
            Assert.Equal(RegistrationStrings.LicenseNotActivated + " " + RegistrationStrings.WebServiceFailed, error.Message);
        }

        [Fact]
        public void ActivationByCodeIsRefused()
        {
            // Registered as a singleton, so the instance initialized below is the one every later
            // resolution from this provider returns.
            var provider = new ServiceCollection().AddSingleton<ProPricerActivationCode>().BuildServiceProvider();
            var registration = StoredRegistration();
            provider.GetRequiredService<ProPricerActivationCode>().Initialize(
                new ProPricerActivation(ProPricerProductKey.Factory.Create(NoLicencesKey), null, registration, Algorithm),
                CodeProcessType.Activation);

            var error = Assert.Throws<BelroTixActivationException>(
                () => new ActivateLicenseByCodeService(provider).Activate(registration, ActivationCode, Algorithm));
            Assert.Equal(RegistrationStrings.ActivationCode_ValidationFailed, error.Message);
        }

        [Fact]
        public void ActivationByCodeWithoutChallengeIsRefused()
        {
            // The singleton is never initialized here, yet the refusal message matches the
            // initialized case.
            var provider = new ServiceCollection().AddSingleton<ProPricerActivationCode>().BuildServiceProvider();

            var error = Assert.Throws<BelroTixActivationException>(
                () => new ActivateLicenseByCodeService(provider).Activate(StoredRegistration(), ActivationCode, Algorithm));
            Assert.Equal(RegistrationStrings.ActivationCode_ValidationFailed, error.Message);
        }
    }
}
