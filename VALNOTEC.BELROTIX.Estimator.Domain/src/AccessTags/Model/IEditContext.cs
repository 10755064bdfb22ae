/*
 * Records the taggable components marked updated or deleted during an edit, each together with its
 * component type, and returns them either all together or filtered by a single type.
 */
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model
{
    public interface IEditContext
    {
        void MarkUpdated(TaggableComponent aggregate, ComponentType type);
        IEnumerable<TaggableComponent> GetUpdated();
        IEnumerable<TaggableComponent> GetUpdated(ComponentType type);
        void MarkDeleted(TaggableComponent aggregate, ComponentType type);
        IEnumerable<TaggableComponent> GetDeleted();
        IEnumerable<TaggableComponent> GetDeleted(ComponentType type);
    }
}
