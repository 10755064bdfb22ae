/*
 * A concurrent license that uses the caller's machine-identifier algorithm; loading, activation,
 * refresh and validation all come from the shared license core.
 */
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Configuration;
using com.softwarekey.Client.Licensing;

namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Model
{
    /// <summary>
    /// Represents a Concurrent ProPricer license.
    /// </summary>
    internal sealed class ProPricerConcurrentLicense : ProPricerLicenseCore
    {
        private SystemIdentifierAlgorithm algorithm;

        public ProPricerConcurrentLicense(LicenseConfiguration config, ProPricerProductKey key, string data, SystemIdentifierAlgorithm algorithm)
            : base(config, key, data, algorithm)
        {
            this.algorithm = algorithm;
        }

        /// <summary>
        /// Returns the algorithm stored by the constructor, which is the same instance the base
        /// constructor registers whenever it is given a non-null one.
        /// </summary>
        protected override SystemIdentifierAlgorithm GetIdentifierAlgorithm()
        {
            return this.algorithm;
        }
    }
}
