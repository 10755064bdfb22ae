/*
 * Defines the exceptions raised when a permission demand fails. The abstract base records the
 * demanded PermissionSet. One subclass records the SecurityTarget that was refused, and the other
 * records the refused component. Each subclass builds its message in a static GetMessage that runs
 * as part of the base constructor call, before the subclass assigns its own property.
 */
using VALNOTEC.ProPricer.Model.General;
namespace VALNOTEC.ProPricer.Model
{
    using VALNOTEC.ProPricer.Data;
    using VALNOTEC.ProPricer.General;
    using VALNOTEC.ProPricer.Model.Core;

    /// <summary>
    /// Describes an access violation.
    /// </summary>
    public abstract class CoreSecurityException : ProPricerException
    {
        /// <summary>
        /// Internal, so only this assembly can raise these exceptions, with the message already
        /// composed by the subclass.
        /// </summary>
        internal CoreSecurityException(PermissionSet demand, string message)
            : base(message)
        {
            Demand = demand;
        }

        /// <summary>
        /// Gets the required permission set.
        /// </summary>
        public PermissionSet Demand
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// Describes an access violation of a component.
    /// </summary>
    public sealed class TargetSecurityException : CoreSecurityException
    {
        /// <summary>
        /// The message is built from the demand and target before Target is assigned.
        /// </summary>
        internal TargetSecurityException(PermissionSet demand, SecurityTarget target)
            : base(demand, GetMessage(demand, target))
        {
            Target = target;
        }

        /// <summary>
        /// Gets the specific role that the violated component represents.
        /// </summary>
        public SecurityTarget Target
        {
            get;
            private set;
        }

        private static string GetMessage(PermissionSet demand, SecurityTarget target)
        {
            // Only a demand exactly equal to Add, Edit or Delete gets the matching message; any
            // other value falls through to default.
            switch (demand)
            {
                case PermissionSet.Add:
                    return BOExceptionMessage.SecurityExceptionMessage_AddComponent;

                case PermissionSet.Edit:
                    return BOExceptionMessage.SecurityExceptionMessage_EditComponent;

                case PermissionSet.Delete:
                    return BOExceptionMessage.SecurityExceptionMessage_DeleteComponent;

                default:
                    Core.Security.SecurityTargetInfo info = Core.Security.SecurityDescriptor.GetInfo(target);
                    // Targets described as an item, container or entity get the component-access
                    // message; all other targets get the operation-access message.
                    if (info.ItemType != null || info.ContainerType != null || info.EntityInfo != null)
                        return BOExceptionMessage.SecurityExceptionMessage_AccessComponent;

                    return BOExceptionMessage.SecurityExceptionMessage_AccessOperation;
            }
        }
    }

    /// <summary>
    /// Describes an access violation of a component.
    /// </summary>
    public sealed class ComponentSecurityException : CoreSecurityException
    {
        internal ComponentSecurityException(PermissionSet demand, ISecureComponent component)
            : base(demand, GetMessage(demand, component))
        {
            Component = component;
        }

        /// <summary>
        /// Gets the component.
        /// </summary>
        public ISecureComponent Component
        {
            get;
            private set;
        }

        private static string GetMessage(PermissionSet demand, ISecureComponent target)
        {
            // Same dispatch as for targets, except that Add on a folder names the folder's
            // complete path and Add on a folder collection reports a folder-creation refusal.
            switch (demand)
            {
                case PermissionSet.Add:
                    if (target is Folder)
                        return string.Format(BOExceptionMessage.SecurityExceptionMessage_AddFolderContent, ((Folder)target).GetCompletePath(false));

                    if (target is FolderCollection)
                        return BOExceptionMessage.SecurityExceptionMessage_AddFolder;

                    return BOExceptionMessage.SecurityExceptionMessage_AddComponent;

                case PermissionSet.Edit:
                    return BOExceptionMessage.SecurityExceptionMessage_EditComponent;

                case PermissionSet.Delete:
                    return BOExceptionMessage.SecurityExceptionMessage_DeleteComponent;

                default:
                    // For any other demand, a folder target likewise gets a message formatted with
                    // its complete path.
                    if (target is Folder)
                        return string.Format(BOExceptionMessage.SecurityExceptionMessage_AccessFolderContent, ((Folder)target).GetCompletePath(false));

                    return BOExceptionMessage.SecurityExceptionMessage_AccessComponent;
            }
        }
    }
}
