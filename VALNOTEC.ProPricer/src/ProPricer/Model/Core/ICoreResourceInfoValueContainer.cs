/*
 * Internal contract that reads an untyped value for a ResourceInfoMapField and reports a
 * broken-rule type.
 */
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
    internal interface ICoreResourceInfoValueContainer : IResourceInfoValueContainer, IBOComponent
    {
        object GetValue(ResourceInfoMapField field);
        BOBrokenRuleType GetBrokenRuleType();
    }
}
