/*
 * Exception for a PBS element looked up by name and not found. The constructor rejects a null
 * name, and Name is only set there, so GetMessage always has text to embed.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class PBSNameNotFoundException : EstimatorException
    {
        public PBSNameNotFoundException(string name) : base(null)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            Name = name;
        }

        public string Name { get; private set; }

        protected override string GetMessage() => $"PBS Element '{Name}' not found.";
    }
}
