/*
 * Same shape as the component snapshot without proposal, container or kind: a user identifier, its
 * source and its tag links.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Data.AccessTags
{
    public sealed class TaggableUserSnapshot
    {
        //--- Full state.

        public Guid Id;
        
        public Guid Source;
        
        public IList<TagInfoSnapshot> Tags;
    }
}
