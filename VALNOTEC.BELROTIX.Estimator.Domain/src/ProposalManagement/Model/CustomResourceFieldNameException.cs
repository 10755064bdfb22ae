/*
 * Base for exceptions about a rejected custom field name. It stores the name, and each subclass
 * supplies only a reason. GetMessage puts that reason after the quoted name.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public abstract class CustomResourceFieldNameException : EstimatorException
    {
        protected abstract string GetReason();

        public CustomResourceFieldNameException(LocalResourceCustomFieldName name)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            this.Name = name;
        }

        public LocalResourceCustomFieldName Name { get; private set; }

        /// <summary>
        /// With the subclass below and the name Cost, this yields "'Cost' exists as Source Resource
        /// Field".
        /// </summary>
        protected override string GetMessage() => $"'{this.Name.Value}' {this.GetReason()}";
    }

    public sealed class CustomResourceFieldNameExistsAsSourceResourceFieldNameException : CustomResourceFieldNameException
    {
        public CustomResourceFieldNameExistsAsSourceResourceFieldNameException(LocalResourceCustomFieldName name) : base(name) { }

        protected override string GetReason() => "exists as Source Resource Field";
    }
}
