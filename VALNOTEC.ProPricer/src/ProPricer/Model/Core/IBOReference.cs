/*
 * Contract for a reference held by an owner object. It reports whether the reference is active and
 * whether a target may be deleted, and it reacts when a target's references are cleared.
 */
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
    internal interface IBOReference
    {
        BusinessObject Owner { get; }
        bool IsActive { get; }
        bool AllowDeleteReferenced(BusinessObject target);
        void OnClearTargetReferences(BusinessObject target);
    }
}
