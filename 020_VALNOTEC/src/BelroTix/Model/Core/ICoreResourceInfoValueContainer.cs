using VALNOTEC.BelroTix.Model.General;

namespace VALNOTEC.BelroTix.Model.Core
{
    /// <summary>
    /// Reads resource info map values and reports the broken-rule type of the container.
    /// </summary>
    internal interface ICoreResourceInfoValueContainer : IResourceInfoValueContainer, IBOComponent
    {
        object GetValue(ResourceInfoMapField field);
        BOBrokenRuleType GetBrokenRuleType();
    }
}
