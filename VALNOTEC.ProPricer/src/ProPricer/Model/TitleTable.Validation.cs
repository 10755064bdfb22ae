using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;

namespace VALNOTEC.ProPricer.Model
{
    public sealed partial class TitleTable
    {
        /// <summary>
        /// Shared by every table instance. The name must be present and unique among its siblings.
        /// </summary>
        private static readonly BOValidationRule[] rules = new BOValidationRule[]
        {
            new BORequiredPropertyRule(NameProperty.GetDescriptor()),
            new BOUniqueNameRule(NameProperty.GetDescriptor())
        };

        /// <summary>
        /// Returns all validation rules for the current title table object.
        /// </summary>
        /// <returns>A sequence containing all input validation rules.</returns>
        protected override BOValidationRule[] GetValidationRules()
        {
            return rules;
        }
    }
}
