/*
 * Raises a resource alias verification failure carrying a fixed message that the resource already
 * exists in the PBS element.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

    public sealed class CopyResourceAliasDuplicatedException : ResourceAliasVerificationException
    {
        public CopyResourceAliasDuplicatedException(ResourceAlias alias, ResourceAliasVerificationResult verification) : base(alias, verification)
        {
        }

        /// <summary>
        /// The text stays constant, whatever alias and verification result reached the constructor.
        /// </summary>
        protected override string GetMessage()
        {
            return "That resource already exists in the PBS element. The new name and resource information must be unique.";
        }
    }
}
