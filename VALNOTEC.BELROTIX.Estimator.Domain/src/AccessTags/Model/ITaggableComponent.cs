/*
 * Describes a tag carrier: ITagProvider exposes its tags, and ITaggableComponent adds the source
 * entity id and component type that results are matched on.
 */
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model
{
    public interface ITagProvider
    {
        IEnumerable<TagInfo> Tags { get; }
    }

    public interface ITaggableComponent : ITagProvider
    {
        EntityId Source { get; }
        ComponentType Type { get; }
    }
}
