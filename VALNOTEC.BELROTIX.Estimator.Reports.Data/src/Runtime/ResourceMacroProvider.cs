/*
 * Macro provider for Model.Resource sources; each field a macro names is read from the resource
 * through the shared ResourceValueReader.Instance.
 */
using VALNOTEC.BELROTIX.Reports.Data.Runtime;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime
{
    public class ResourceMacroProvider : DataGroupMacroProvider<Model.Resource>
    {
        public ResourceMacroProvider(string expression, DataGroup targetGroup)
            :base(expression, targetGroup)
        {
        }

        protected override DataValue GetValue(DataField field, Model.Resource source)
        {
            return ResourceValueReader.Instance.ReadValue(field, source);
        }
    }
}
