/*
 * Three levels; the default zero value is Error, so an unset field reads as Error.
 */
namespace VALNOTEC.ProPricer.Model.General
{
    public enum BOBrokenRuleType
    { Error, Warning, Info }
}
