/*
 * Base link of a validator chain: Validate runs this link's ValidateCore, then hands the same
 * request to its successor, so an exception stops the chain.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model.Validators
{
    public abstract class TagValidator
    {
        private TagValidator successor;
        public abstract void ValidateCore(ValidationRequest request);

        public void Validate(ValidationRequest request)
        {
            ValidateCore(request);

            if(successor != null)
            {
                successor.Validate(request);
            }
        }

        public void SetSuccessor(TagValidator successor)
        {
            if (successor == null)
            {
                throw new ArgumentNullException(nameof(successor));
            }

            // Setting the same successor again throws; a different one replaces the current one.
            if (this.successor == successor)
            {
                throw new InvalidOperationException();
            }

            this.successor = successor;
        }
    }
}
