using System;
using VALNOTEC.ProPricer.Client.Model.Core.Features;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.Security
{
    /// <summary>
    /// Security information for a regular report.
    /// </summary>
    internal sealed class RegularReportSecurityInfo : CoreEntitySecurityInfo
    {
        /// <summary>
        /// Gets the type of the business object to which we apply authorization.
        /// </summary>
        public sealed override Type GetItemType()
        {
            // Pins authorization to exactly this runtime type, and the sealed override keeps
            // subclasses from changing it.
            return typeof(RegularReport);
        }

        /// <summary>
        /// Gets the container type of the security container.
        /// </summary>
        public sealed override Type GetContainerType()
        {
            return typeof(RegularReportCollection);
        }

        /// <summary>
        /// Gets the collection containing all possible secured objects.
        /// </summary>
        /// <param name="context">The context.</param>
        public override BusinessObjectCollection GetCollection(IComponentContext context)
        {
            // Returns the workspace's live collection of regular reports, so every regular report
            // in the workspace is a candidate for securing.
            return context.Workspace.Reports.RegularReports;
        }

        /// <summary>
        /// Gets the feature id for the given entity.
        /// </summary>
        /// <param name="target">The target.</param>
        public override FeatureId GetFeatureId(BusinessEntity target)
        {
            // The direct cast throws InvalidCastException for anything other than a RegularReport,
            // so callers must route only this type here.
            var regReport = (RegularReport)target;
            return FeatureDescriptor.GetId(regReport);
        }

        /// <summary>
        /// Gets the default permissions for the given entity.
        /// </summary>
        /// <param name="target">The target.</param>
        public override PermissionSet GetItemSet(BusinessEntity target)
        {
            var rpt = (RegularReport)target;
            // System-sourced reports never get the base defaults; they are limited to access-only
            // permissions, while every other source type falls through to the base rules.
            if (rpt.SourceType == SourceType.System)
            {
                return PermissionSet.Access;
            }
            return base.GetItemSet(target);
        }
    }

    /// <summary>
    /// Security information for a batch report.
    /// </summary>
    internal sealed class BatchReportSecurityInfo : CoreEntitySecurityInfo
    {
        /// <summary>
        /// Gets the type of the business object to which we apply authorization.
        /// </summary>
        public sealed override Type GetItemType()
        {
            return typeof(BatchReport);
        }

        /// <summary>
        /// Gets the container type of the security container.
        /// </summary>
        public sealed override Type GetContainerType()
        {
            return typeof(BatchReportCollection);
        }

        /// <summary>
        /// Gets the collection containing all possible secured objects.
        /// </summary>
        /// <param name="context">The context.</param>
        public override BusinessObjectCollection GetCollection(IComponentContext context)
        {
            // Batch reports live in a separate collection from regular reports, so each kind is
            // secured independently.
            return context.Workspace.Reports.BatchReports;
        }

        /// <summary>
        /// Gets the feature id for the given entity.
        /// </summary>
        /// <param name="target">The target.</param>
        public override FeatureId GetFeatureId(BusinessEntity target)
        {
            // The direct cast throws for anything other than a BatchReport. Batch reports keep the
            // base default permissions, with no system-item exception.
            return FeatureDescriptor.GetId((BatchReport)target);
        }
    }
}
