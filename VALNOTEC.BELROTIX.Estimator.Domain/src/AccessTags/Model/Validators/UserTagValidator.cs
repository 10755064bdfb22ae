/*
 * Requires the acting user to hold a tag relevant to an update on the target. It passes at once
 * when any added tag is a user tag and lets every other node through.
 */
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model.Validators
{
    public sealed class UserTagValidator : TagValidator
    {
        public override void ValidateCore(ValidationRequest request)
        {
            // the used tags in an operation should always contain all the tags wanted to be added
            if (request.UserTags.Intersect(request.Info.Add).Any())
            {
                return;
            }

            if(request.Node.Component == request.Info.Component)
            {
                // Uses the target's tags after removal, or its master's when it has none. For
                // example, target {A,B} with remove {A} passes for user tags {B} and throws for
                // user tags {A}.
                EntityId[] superset = (request.Node.Component.Tags.Any() ? request.Node.Component.Tags : request.Master.Component.Tags)
                    .Select(t => t.Tag).Except(request.Info.Remove).ToArray();

                if(request.UserTags.Intersect(superset).Any())
                {
                    return;
                }

                throw new AssignNotSupportedByUserTagsException();
            }
        }
    }
}
