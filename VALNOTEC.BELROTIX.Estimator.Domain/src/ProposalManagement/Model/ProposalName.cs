/*
 * Pairs a proposal name with a version as a value object whose equality uses both parts, and whose
 * text form is "Name, Ver. Version". The constructor validates both strings through shared
 * specifications before storing them, so no instance holds an empty or over-long part.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Specifications;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class ProposalName : ValueObject<ProposalName>
    {
        /// <summary>
        /// Validation runs before either property is assigned, so a failed check throws and leaves
        /// no partly built value.
        /// </summary>
        public ProposalName(string name, string version)
        {
            ValidateName(name);
            ValidateVersion(version);
            this.Name = name;
            this.Version = version;
        }

        public string Name { get; private set;  }
        public string Version { get; private set; }

        public override string ToString()
        {
            return $"{this.Name}, Ver. {this.Version}";
        }

        /// <summary>
        /// The checks run in order, and the first one that matches throws: empty, over the length
        /// limit, invalid characters, then wrapped in parentheses.
        /// </summary>
        private void ValidateName(string value)
        {
            if (CommonPropertySpecifications.GetTextValueIsNullOrEmptySpecification().IsSatisfiedBy(value))
                throw new ArgumentNullException("Name can not be null.");

            if (CommonPropertySpecifications.GetNameHasReachedMaxLengthSpecification(40).IsSatisfiedBy(value))
                throw new ArgumentOutOfRangeException("Name is too long (Max. Length: 40).");

            if (CommonPropertySpecifications.GetTextHasInvalidCharactersSpecification().IsSatisfiedBy(value))
                throw new ArgumentException("Name can not have '' character");

            if (CommonPropertySpecifications.GetTextIsContainedWithinParentesisSpecification().IsSatisfiedBy(value))
                throw new ArgumentException("Name can not be contained whitin parentesis");
        }

        /// <summary>
        /// Versions use a limit of 20 instead of 40 and have no parentheses check, so a version
        /// wrapped in parentheses passes.
        /// </summary>
        private void ValidateVersion(string value)
        {
            if (CommonPropertySpecifications.GetTextValueIsNullOrEmptySpecification().IsSatisfiedBy(value))
                throw new ArgumentNullException("Version can not be null.");

            if (CommonPropertySpecifications.GetNameHasReachedMaxLengthSpecification(20).IsSatisfiedBy(value))
                throw new ArgumentOutOfRangeException("Version is too long (Max. Length: 20).");

            if (CommonPropertySpecifications.GetTextHasInvalidCharactersSpecification().IsSatisfiedBy(value))
                throw new ArgumentException("Version can not have '' character");
        }

        /// <summary>
        /// Name and Version are both listed, so two names are equal only when both strings match.
        /// </summary>
        protected override IEnumerable<object> GetValueObjectAttributes()
        {
            return new List<object> {
                this.Name,
                this.Version
            };
        }
    }
}
