/*
 * Compares a component's current tags with a requested full set of tag ids. It returns the ids to
 * add and the current ids to remove, and it refuses an empty request, which would leave the
 * component with no tags.
 */
using System;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;


namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Services
{
    public sealed class TaggableProcessHelperService : ITaggableProcessHelperService
    {
        public UpdateAccessTagsInfo GetModifications(TaggableComponent component, System.Collections.Generic.IEnumerable<EntityId> tags)
        {
            if(component == null)
            {
                throw new ArgumentNullException(nameof(component));
            }
            if(tags == null)
            {
                throw new ArgumentNullException(nameof(tags));
            }
            if(tags.Count() == 0)
            {
                throw new UnableToRemoveAllTagsException(
                    component.Type
                );
            }

            var notSet = component.Tags.Select(
                t => t.Tag
            ).ToList();
            var toAdd = new System.Collections.Generic.List<EntityId>();
            // notSet starts as the current tag ids and loses each requested one, so what remains
            // are the current tags to remove. Example: current A and B with requested B and C give
            // toAdd C and remove A.
            foreach(var tag in tags)
            {
                if(!notSet.Contains(tag))
                {
                    toAdd.Add(tag);
                }
                notSet.Remove(tag);
            }
            return new UpdateAccessTagsInfo(
                component,
                toAdd, 
                notSet
            );
        }
    }
}
