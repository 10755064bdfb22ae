/*
 * Holds one access tag's identifier, name and description as plain public fields.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Data.AccessTags
{
    public sealed class AccessTagSnapshot
    {
        //--- Full state.

        public Guid Id;
        
        public string Name;

        public string Description;
    }
}
