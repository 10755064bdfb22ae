/*
 * Rejects any update that adds a tag its master lacks: with master tags {A,B}, adding {B,C} throws
 * because C is missing.
 */
using System;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model.Validators
{
    public sealed class CompatibleTagValidator : TagValidator
    {
        public override void ValidateCore(ValidationRequest request)
        {
            if(request.Info.Add.Except(request.Master.Component.Tags.Select(t => t.Tag)).Any())
            {
                throw new InvalidOperationException("Container must have all tags selected");
            }
        }
    }
}
