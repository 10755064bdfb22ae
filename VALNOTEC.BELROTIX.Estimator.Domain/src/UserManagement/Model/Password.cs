/*
 * Salted password hash value object with two entry points. Create validates plain text, generates
 * a salt and hashes the text with it. Load rebuilds the value from stored hash and salt bytes
 * without hashing again. Equality compares the hash bytes and the salt bytes one by one.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Cryptography;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using static VALNOTEC.BELROTIX.Estimator.SharedKernel.Specifications.CommonPropertySpecifications;

namespace VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model
{
    public sealed class Password : ValueObject<Password>
    {

        /// <summary>
        /// Reached only through Create; empty text is rejected before any salt is generated.
        /// </summary>
        private Password(string password)
        {

            Validate(password);

            // The salt is assigned before the hash because ComputeHash is given this.Salt; the
            // hash would otherwise be computed with a null salt.
            this.Salt = new SaltGenerator(8, 8).GetSalt();
            this.Hash = ComputeHash(password, this.Salt);
        }

        /// <summary>
        /// Reached only through Load; both arrays are required, and the bytes are kept as given
        /// without rehashing.
        /// </summary>
        private Password(byte[] hash, byte[] salt)
        {

            if (hash == null)
            {

                throw new ArgumentNullException(nameof(hash));

            }

            if (salt == null)
            {

                throw new ArgumentNullException(nameof(salt));

            }

            this.Hash = hash;
            this.Salt = salt;

        }

        public byte[] Hash { get; private set; }

        public byte[] Salt { get; private set; }

        private void Validate(string password)
        {

            if (GetTextValueIsNullOrEmptySpecification().IsSatisfiedBy(password))
            {

                throw new ArgumentNullException(String.Format("{0} is required.", "Password"));

            }
        }

        private byte[] ComputeHash(string password, byte[] salt)
        {

            return new HashGenerator().ComputeHash(password, salt);

        }

        protected override IEnumerable<object> GetValueObjectAttributes()
        {

            return new List<object> { this.Hash, this.Salt };

        }

        /// <summary>
        /// Two passwords are equal only if both the hash and the salt have the same length and the
        /// same bytes. The same hash stored with a different salt is therefore not equal; a null
        /// argument returns false.
        /// </summary>
        public override Boolean Equals(Password obj)
        {

            if (obj == null)
            {

                return false;

            }

            if (obj.Hash.Length != this.Hash.Length || obj.Salt.Length != this.Salt.Length)
            {

                return false;

            }

            for (int i = 0; i < this.Hash.Length; i++)
            {

                if (obj.Hash[i] != this.Hash[i])
                {

                    return false;

                }

            }

            for (int i = 0; i < this.Salt.Length; i++)
            {

                if (obj.Salt[i] != this.Salt[i])
                {

                    return false;

                }

            }

            return true;

        }

        public static Password Create(string password)
        {

            return new Password(password);

        }


        public static Password Load(byte[] hash, byte[] salt)
        {

            return new Password(hash, salt);

        }

    }
}
