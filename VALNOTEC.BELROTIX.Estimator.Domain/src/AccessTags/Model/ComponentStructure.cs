/*
 * Holder that groups a target TaggableComponent, a master component and a sequence of further
 * components, exposing all three read-only.
 */
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model
{
    public sealed class ComponentStructure
    {
        private TaggableComponent target;
        private TaggableComponent master;
        private IEnumerable<TaggableComponent> components;

        /// <summary>
        /// No argument is checked for null, and the components sequence is stored as given rather
        /// than copied, so a lazily evaluated sequence is evaluated again on each enumeration.
        /// </summary>
        public ComponentStructure(
            TaggableComponent target,
            TaggableComponent master, 
            IEnumerable<TaggableComponent> components)
        {
            this.target = target;
            this.master = master;
            this.components = components;
        }

        public TaggableComponent Target => target;
        public TaggableComponent Master => master;
        public IEnumerable<TaggableComponent> Components => components;
    }
}
