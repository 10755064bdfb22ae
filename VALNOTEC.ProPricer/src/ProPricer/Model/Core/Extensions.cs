/*
 * Internal extension methods used across the model: casts from public interfaces to their core
 * forms and data buffers, matching of filters against CER table elements, base-period calculation
 * for resource group assignments, fan-out of change notifications to the resource info maps of
 * proposals, and a guarded copy between business entities. The notification helpers share one
 * pattern: the supplied action runs only for proposals whose resourceInfoMap is not null.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using System.ComponentModel.Design;
using System.ComponentModel;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Registration;
using VALNOTEC.ProPricer.Model.Operations;
using VALNOTEC.ProPricer.Model.Core.Security;

namespace VALNOTEC.ProPricer.Model.Core
{
    internal static class Extensions
    {
        #region CoreExtensions

        /// <summary>
        /// Passes null as the discount when scheduledRate is null, and otherwise the target's
        /// current Discount.
        /// </summary>
        internal static void Update(this ICoreScheduledRateTarget target, ScheduledRateTableElement scheduledRate)
        {
            target.Update(scheduledRate, scheduledRate == null ? (double?)null : target.Discount);
        }

        #endregion Core Extensions

        #region General.IResourceGroupAssignment

        /// <summary>
        /// Plain casts of the component's data buffer; a component holding another buffer type
        /// makes the cast throw InvalidCastException.
        /// </summary>
        internal static ResourceGroupAssignmentDefinitionDataBuffer GetDataBuffer(this IResourceGroupAssignmentDefinition source)
        {
            return (ResourceGroupAssignmentDefinitionDataBuffer)source.Component.DataBuffer;
        }

        internal static ResourceGroupAssignmentDefinitionDataBuffer.DerivativeResource GetDataBuffer(this IResourceGroupAssignmentDerivativeResourceDefinition source)
        {
            return (ResourceGroupAssignmentDefinitionDataBuffer.DerivativeResource)source.Component.DataBuffer;
        }

        internal static Resource GetResource(this IResourceGroupAssignmentDerivativeResourceDefinition source)
        {
            return source.GetDataBuffer().Resource;
        }

        internal static ICoreResourceGroupAssignmentDefinition ToCore(this IResourceGroupAssignmentDefinition source)
        {
            return (ICoreResourceGroupAssignmentDefinition)source;
        }

        internal static ICoreResourceGroupAssignmentDerivativeResourceDefinition ToCore(this IResourceGroupAssignmentDerivativeResourceDefinition source)
        {
            return (ICoreResourceGroupAssignmentDerivativeResourceDefinition)source;
        }

        /// <summary>
        /// Views the target's buffer as a CER table element filter item and compares it with the
        /// source buffer by data equality, not by reference.
        /// </summary>
        internal static bool Matches(this ResourceGroupAssignmentBaseFilterItem target, CerTableElementBaseFilterItem source)
        {
            return ((CerTableElementDataBuffer.BaseFilterItem)target.DataBuffer).DataEquals(source.DataBuffer);
        }

        /// <summary>
        /// A derivative resource matches when it names the same Resource and its resource fields
        /// are data-equal to those of the source element.
        /// </summary>
        internal static bool Matches(this IResourceGroupAssignmentDerivativeResourceDefinition target, CerTableElementDerivativeElement source)
        {
            var data = target.GetDataBuffer();
            return data.Resource == source.DataBuffer.Resource && data.ResourceFields.DataEquals(source.DataBuffer.ResourceFields);
        }

        #endregion

        #region General.IResourceGroupAssignment

        /// <summary>
        /// Only ResourceGroupAssignment instances carry a base filter period; any other definition
        /// yields TimePeriod.Undefined.
        /// </summary>
        internal static TimePeriod GetBasePeriodFilter(this IResourceGroupAssignmentDefinition source)
        {
            if (source is ResourceGroupAssignment)
            {
                return ((ResourceGroupAssignment)source).BaseFilterPeriodInternal;
            }
            else
            {
                return TimePeriod.Undefined;
            }
        }

        /// <summary>
        /// Starts from the parent's timescaled period, collapses a period without duration to its
        /// start point so that End equals Start, and narrows it by intersecting with the source's
        /// filter period only when that period has limits.
        /// </summary>
        internal static TimePeriod GetBasePeriod(this IResourceGroupAssignment source)
        {
            var sourcePeriod = source.Parent.TimescaledPeriodInternal;

            if (!sourcePeriod.HasDuration)
                sourcePeriod.End = sourcePeriod.Start;

            var filterPeriod = GetBasePeriodFilter(source.Source);

            if (filterPeriod.HasLimits)
                sourcePeriod = sourcePeriod.Intersect(filterPeriod);

            return sourcePeriod;
        }

        #endregion

        #region User

        /// <summary>
        /// Looks up the user's permissions for folder items through the folder security descriptor.
        /// </summary>
        internal static PermissionSet GetFolderPermissions(this User user)
        {
            return user.PermissionInfo.DataBuffer.GetItemPermissions(SecurityDescriptor.GetInfo(SecurityTarget.Folder));
        }

        #endregion

        #region ResourceInfoMap

        /// <summary>
        /// Requires the value to be a BusinessObject; otherwise the cast throws.
        /// </summary>
        internal static bool IsNew(this IResourceInfoValue source)
        {
            return ((BusinessObject)source).IsNew();
        }

        #endregion

        #region IResourceRateTableElementCollection

        /// <summary>
        /// Picks the concrete collection from the parent rate table's type: Direct and Composite
        /// map to their own collections, and any other type is cast to
        /// TMRateTableElementCollection.
        /// </summary>
        internal static IResourceInfoValue Resolve(this IResourceRateTableElementCollection<IResourceRateTableElement> source, EntityId id)
        {
            var rateTableType = source.Parent.Type;

            if (rateTableType == DirectRateTableType.Direct)
            {
                return ((DirectRateTableElementCollection)source).Resolve(id);
            }
            else if (rateTableType == DirectRateTableType.Composite)
            {
                return ((CompositeRateTableElementCollection)source).Resolve(id);
            }
            else
            {
                return ((TMRateTableElementCollection)source).Resolve(id);
            }
        }

        #endregion

        #region Library notification

        /// <summary>
        /// For a library that is not global, only its parent proposal is considered, and only if
        /// that proposal still points at this library. For a global library, every proposal in the
        /// workspace's open set that uses it is visited. In both cases the action runs only where a
        /// resourceInfoMap exists.
        /// </summary>
        internal static void NotifyOpenResourceInfoMaps<TArgs>(this Library library, TArgs args, Action<ResourceInfoMap, TArgs> action)
        {
            if (!library.IsGlobal)
            {
                var proposal = library.ParentProposal;

                // Make sure this library belongs to its parent proposal:
                if (proposal.Library != library)
                    return;

                // Call if proposal open:
                var map = proposal.resourceInfoMap;
                if(map != null)
                    action(map, args);
            }
            else
			{
                var proposals = library.ParentWorkspace.proposals;
                if (proposals == null)
                    return;

                foreach(var proposal in proposals.openSet)
                {
                    // Verify that this proposal uses this global library:
                    if (proposal.Library != library)
                        continue;

                    // Call if proposal open:
                    var map = proposal.resourceInfoMap;
                    if(map != null)
						action(map, args);
                }
            }
        }
        #endregion

        #region ResourceInfoMap notification

        /// <summary>
        /// Unreferenced components return at once; otherwise each active reference owned by a
        /// Proposal has its map notified, and references with other owners are skipped.
        /// </summary>
        internal static void NotifyReferencingResourceInfoMaps<TArgs>(this BusinessObject component, TArgs args, Action<ResourceInfoMap, TArgs> action)
        {
            if (!component.IsReferenced())
                return;

            foreach (var reference in component.ReferenceManager.GetActiveReferences(component))
            {
                var proposal = reference.Owner as Proposal;

                if (proposal == null)
                    continue;

                var map = proposal.resourceInfoMap;
                if (map != null)
                {
                    action(map, args);
                }
            }
        }

        internal static void NotifyResourceInfoMap<TArgs>(this Proposal proposal, TArgs args, Action<ResourceInfoMap, TArgs> action)
        {
            // Call if proposal open:
            var map = proposal.resourceInfoMap;
            if (map != null)
                action(map, args);
        }

        #endregion

        #region BusinessObjectCollection AlgorithmChanged notification

        /// <summary>
        /// Forwards the context to every item of the collection in collection order.
        /// </summary>
        public static void OnAlgorithmChanged<T>(this BusinessObjectCollection<T> target, AlgorithmChangedContext context) where T : BusinessObject, IAlgorithmChangeHandler
        {
            foreach (var item in target.items)
                item.OnAlgorithmChanged(context);
        }

        #endregion

        #region BNode extensions

        public static T GetNext<T>(this T source) where T : BusinessObject, IBOPrimaryKeyNode<T>
        {
            return source.NextNode;
        }

        public static void SetNext<T>(this T source, T value) where T : BusinessObject, IBOPrimaryKeyNode<T>
        {
            source.NextNode = value;
        }

        #endregion

        #region Synchronization extensions

        /// <summary>
        /// The scope comes from the workspace of the component's context; the caller must dispose
        /// it, as DoCopyTo does with using.
        /// </summary>
        internal static Workspace.SynchronizationScope OpenSynchronizationScope(this ICoreComponent component)
        {
            return component.ComponentContext.Workspace.OpenSynchronizationScope();
        }

        #endregion

        #region Copy extensions

        /// <summary>
        /// Runs inside a synchronization scope. It checks the arguments, rejects copying an entity
        /// onto itself, and requires the source to be accessible and persistent and the target to
        /// be editing. It then opens the source for CopyTo and closes it in finally, even if CopyTo
        /// throws. With options.Content set, the target's edit context records the source.
        /// </summary>
        internal static void DoCopyTo<TObject, TOptions>(this TObject source, TObject target, TOptions options) where TObject : BusinessEntity, ICopyProcessor<TObject, TOptions> where TOptions : CopyOptions
        {
            using (var scope = source.OpenSynchronizationScope())
            {

                if (target == null)
                    throw new ArgumentNullException(nameof(target));

                if (options == null)
                    throw new ArgumentNullException(nameof(options));

                if (target == source)
                    throw new InvalidOperationException();

                source.EnsureIsAccessible();
                source.EnsureStateCondition(source.IsPersistent());
                target.EnsureIsEditing();
                source.Open();

                try
                {
                    source.CopyTo(target, options);

                    if (options.Content)
                        target.EditContext.CopySource = source;
                }
                finally
                {
                    source.Close();
                }
            }
        }

        #endregion

        /// <summary>
        /// Throws InvalidOperationException when the two components belong to different component
        /// contexts; the same context passes silently.
        /// </summary>
        internal static void EnsureSameComponentContext<TObject>(this TObject target, TObject other) where TObject : ICoreComponent
        {
            if (target.ComponentContext != other.ComponentContext)
                throw new System.InvalidOperationException();
        }

        /// <summary>
        /// A component whose Component does not implement IBORuleController for this rule type
        /// counts as critical; otherwise the controller decides.
        /// </summary>
        internal static bool IsCriticalRule<TRule>(this IBOComponent target) where TRule : BOValidationRule
        {
            var controller = target.Component as IBORuleController<TRule>;
            if (controller == null)
                return true;
            return controller.IsCriticalRule();
        }
    }
}
