/*
 * Stops a removal-only update from stripping every tag from a node other than the target.
 */
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model.Validators
{
    public sealed class EmptyTagValidator : TagValidator
    {
        public override void ValidateCore(ValidationRequest request)
        {
            // The target may be emptied, but another node with tags {A} and a removal of {A}, with
            // nothing added, throws.
            if(request.Node.Component == request.Info.Component)
            {
                return;
            }

            // only validate removal
            if(!request.Info.Add.Any() && request.Node.Component.Tags.Any())
            {
                if(!request.Node.Component.Tags.Select(t => t.Tag).Except(request.Info.Remove).Any())
                {
                    throw new UnableToRemoveTagException();
                }
            }
        }
    }
}
