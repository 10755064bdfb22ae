/*
 * Exception with no data and a fixed message, signalling that an access tag cannot be deleted
 * because it is in use.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model
{
    public sealed class AccessTagIsUsedException : EstimatorException
    {
        public AccessTagIsUsedException()
            : base()
        {
        }

        protected override string GetMessage()
            => $"Unable to delete. The access tag is currently being used.";
    }
}
