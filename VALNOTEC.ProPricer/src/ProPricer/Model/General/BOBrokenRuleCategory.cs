/*
 * Three categories: Object, SingleProperty and PropertySet; the default zero value is Object.
 */
namespace VALNOTEC.ProPricer.Model.General
{
    public enum BOBrokenRuleCategory
    { Object, SingleProperty, PropertySet }
}
