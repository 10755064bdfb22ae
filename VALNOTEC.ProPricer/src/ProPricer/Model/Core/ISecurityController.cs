/*
 * Single void method taking a component and a PermissionSet, so any refusal cannot come back as a
 * return value.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;
namespace VALNOTEC.ProPricer.Model.Core
{
    internal interface ISecurityController
    {
        void DemandPermissions(CoreComponent component, PermissionSet items);
    }
}
