/*
 * Produces random salts whose length is chosen between bounds fixed at construction. The salt
 * bytes are filled from the cryptographic random number generator.
 */
using System;
using System.Security.Cryptography;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Cryptography
{
    public sealed class SaltGenerator
    {
        private int min;

        private int max;

        public SaltGenerator(int min, int max)
        {
            // Both bounds must be positive and min may not exceed max, otherwise construction
            // throws.
            if (min <= 0)
            {
                throw new ArgumentOutOfRangeException("min should be greater than zero");
            }

            if (max <= 0)
            {
                throw new ArgumentOutOfRangeException("max should be greater than zero");
            }

            if (min > max)
            {
                throw new ArgumentOutOfRangeException($"Min: {min}, Max: {max}");
            }

            this.min = min;
            this.max = max;
        }

        public byte[] GetSalt()
        {
            var random = new Random();
            // Random.Next excludes its upper bound, so the length runs from min to max - 1. When
            // the two are equal, for example 16 and 16, it returns 16.
            var saltBytes = new byte[random.Next(this.min, this.max)];

            using (var rngCsp = RandomNumberGenerator.Create())
            {
                rngCsp.GetBytes(saltBytes);
            }

            return saltBytes;
        }
    }
}
