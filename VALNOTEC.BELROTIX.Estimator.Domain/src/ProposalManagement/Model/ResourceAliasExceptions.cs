using System;

using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    /// <summary>
    /// Raised when an alias fails verification; the message is the verification's reason.
    /// </summary>
    public abstract class ResourceAliasVerificationException : EstimatorException
    {
        public ResourceAliasVerificationException(ResourceAlias alias, ResourceAliasVerificationResult verification)
        {
            Alias = alias ?? throw new ArgumentNullException(nameof(alias));
            Verification = verification ?? throw new ArgumentNullException(nameof(verification));
        }

        public ResourceAlias Alias { get; private set; }

        public ResourceAliasVerificationResult Verification { get; private set; }

        protected override string GetMessage()
        {
            return Verification.GetReason();
        }
    }

    public sealed class ResourceAliasDuplicatedException : ResourceAliasVerificationException
    {
        public ResourceAliasDuplicatedException(ResourceAlias alias, ResourceAliasVerificationResult verification) : base(alias, verification)
        {
        }
    }

    public sealed class ResourceAliasNotFoundException : EstimatorException
    {
        public ResourceAliasNotFoundException(EntityId id)
        {
            Id = id ?? throw new ArgumentNullException(nameof(id));
        }

        public EntityId Id { get; private set; }

        protected override string GetMessage()
        {
            return $"Resource Alias '{Id.Value}' not found";
        }
    }

    public sealed class ResourceAliasNameNotFoundException : EstimatorException
    {
        public ResourceAliasNameNotFoundException(string name) : base(null)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
        }

        public string Name { get; private set; }

        protected override string GetMessage()
        {
            return $"Resource Alias '{Name}' not found.";
        }
    }
}
