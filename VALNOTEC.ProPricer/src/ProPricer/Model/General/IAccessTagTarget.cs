/*
 * Access tag node whose tags are read as an AccessTagSet and set from a SetBuffer of AccessTag.
 */
using VALNOTEC.Core.Collections;
namespace VALNOTEC.ProPricer.Model.General
{
    public interface IAccessTagTarget : IAccessTagNode
    {
        AccessTagSet AccessTags { get; }
        void SetAccessTags(SetBuffer<AccessTag> accessTags);
    }
}
