/*
 * Delegate that computes a PermissionSet from permission info and a secure component.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;
namespace VALNOTEC.ProPricer.Model.Core.Security
{
    internal delegate PermissionSet PermissionProvider(ICorePermissionInfo source, ISecureComponent component);
}
