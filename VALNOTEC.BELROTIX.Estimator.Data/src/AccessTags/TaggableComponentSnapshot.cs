/*
 * Describes a tagged item: its identifier, source, proposal and container, its ComponentType, and
 * the TagInfoSnapshot list linking it to tags.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Data.AccessTags
{
    public sealed class TaggableComponentSnapshot
    {   
        //--- Full state.

        public Guid Id;

        public Guid Source;

        /// <summary>
        /// Proposal and Container are nullable, so either may be absent for a component.
        /// </summary>
        public Guid? Proposal;

        public Guid? Container;

        public ComponentType ComponentType;

        public IList<TagInfoSnapshot> Tags;
    }
}
