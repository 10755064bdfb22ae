/*
 * A resource with a name and description, and its type, class and input type held as strings.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public sealed class ResourceSnapshot : DataBaseSnapshot
    {
        public String Name;
        public String Description;
        public String Type;
        public String Class;
        public String InputType;
    }
}
