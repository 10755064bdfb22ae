/*
 * Exception for a PBS identifier mismatch that hands the expected and received identifiers to the
 * base mismatch exception.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class PBSMismatchException : EntityMismatchException
    {
        public PBSMismatchException(EntityId expected, EntityId recevied) : base(expected, recevied) { }
        /// <summary>
        /// Overrides the base message hook with fixed text that does not include either identifier.
        /// </summary>
        protected override string GetMessage()
        {
            return "PBS Mismatch";
        }
    }
}
