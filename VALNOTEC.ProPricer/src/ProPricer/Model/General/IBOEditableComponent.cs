/*
 * Internal component contract that adds a parameterless EnsureIsEditing call.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;

namespace VALNOTEC.ProPricer.Model.General
{
    internal interface IBOEditableComponent: IBOComponent
    {
        void EnsureIsEditing();
    }
}
