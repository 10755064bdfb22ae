using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Services
{
    /// <summary>
    /// Represents the information used to update the access tags of a component
    /// </summary>
    public sealed class UpdateAccessTagsInfo
    {
        private TaggableComponent component;
        private List<EntityId> add;
        private List<EntityId> remove;

        /// <summary>
        /// Initializes a new instance of the information
        /// </summary>
        /// <param name="component">Component</param>
        /// <param name="add">Identifiers of the tags to add</param>
        /// <param name="remove">Identifiers of the tag to remove</param>
        public UpdateAccessTagsInfo(TaggableComponent component, IEnumerable<EntityId> add, IEnumerable<EntityId> remove)
        {
            // The component is kept as the same reference that was passed in.
            this.component = component;
            // Both lists are copied, so later changes to the caller's sequences do not affect this
            // info; a null sequence throws ArgumentNullException.
            this.add = new List<EntityId>(add);
            this.remove = new List<EntityId>(remove);
        }

        /// <summary>
        /// Gets the component
        /// </summary>
        public TaggableComponent Component => component;

        /// <summary>
        /// Gets the identifiers of the tags to add
        /// </summary>
        public IEnumerable<EntityId> Add => add;

        /// <summary>
        /// Gets the identifiers of the tags to remove
        /// </summary>
        public IEnumerable<EntityId> Remove => remove;
    }
}
