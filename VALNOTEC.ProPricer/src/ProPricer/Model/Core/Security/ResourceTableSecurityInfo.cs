using System;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.Security
{
    /// <summary>
    /// Security information for a resource table.
    /// </summary>
    internal sealed class ResourceTableSecurityInfo : CoreEntitySecurityInfo
    {
        /// <summary>
        /// Gets the type of the business object to which we apply authorization.
        /// </summary>
        public sealed override Type GetItemType()
        {
            // Resource summary tables are secured through their definition objects rather than any
            // computed table data.
            return typeof(ResourceSummaryDefinition);
        }

        /// <summary>
        /// Gets the container type of the security container.
        /// </summary>
        public sealed override Type GetContainerType()
        {
            return typeof(ResourceSummaryDefinitionCollection);
        }

        /// <summary>
        /// Gets the collection containing all possible secured objects.
        /// </summary>
        /// <param name="context">The context.</param>
        public override BusinessObjectCollection GetCollection(IComponentContext context)
        {
            // The definitions sit directly on the workspace, not under its reports.
            return context.Workspace.ResourceSummaryDefinitions;
        }

        /// <summary>
        /// Gets the default permissions for the given entity.
        /// </summary>
        /// <param name="target">The target.</param>
        public override PermissionSet GetItemSet(BusinessEntity target)
        {
            var rst = (ResourceSummaryDefinition)target;
            // Built-in system definitions are limited to access-only permissions; every other type
            // takes the base defaults. The direct cast above throws for anything other than a
            // ResourceSummaryDefinition.
            if (rst.Type == SourceType.System)
            {
                return PermissionSet.Access;
            }
            return base.GetItemSet(target);
        }
    }
}
