/*
 * Contract that tells whether a validation rule of type TRule is critical.
 */
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
    internal interface IBORuleController<TRule> where TRule : BOValidationRule
    {
        bool IsCriticalRule();
    }
}
