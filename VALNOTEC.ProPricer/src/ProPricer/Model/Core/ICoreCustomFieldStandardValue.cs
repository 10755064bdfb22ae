using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
    /// <summary>
    /// A standard value of a custom field as the model's own code sees it.
    /// </summary>
    internal interface ICoreCustomFieldStandardValue : ICustomFieldStandardValue
    {
    }
}
