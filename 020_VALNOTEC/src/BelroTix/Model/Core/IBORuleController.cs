using VALNOTEC.BelroTix.Model.General;

namespace VALNOTEC.BelroTix.Model.Core
{
    /// <summary>
    /// Control hooks for a validation rule type.
    /// </summary>
    internal interface IBORuleController<TRule> where TRule : BOValidationRule
    {
        bool IsCriticalRule();
    }
}
