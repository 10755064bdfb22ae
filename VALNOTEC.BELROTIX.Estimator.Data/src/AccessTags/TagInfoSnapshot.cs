/*
 * Links one component Guid to one tag Guid; both taggable snapshots hold lists of these.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Data.AccessTags
{
    public sealed class TagInfoSnapshot
    {
        //--- Full state.

        public Guid Component;
        
        public Guid Tag;
    }
}
