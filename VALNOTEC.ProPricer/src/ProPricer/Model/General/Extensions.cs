/*
 * Extensions for rate tables, proposal overrides, permissions, workflow recipients and folder
 * paths. Each GetOverride looks up the item in one of the proposal's override collections, and
 * each GetDescription prefers that override's ActualDescription over the item's own. Workflow
 * recipients come from the roles of a step, unless the task assigns a specific user to a role.
 * Folder paths are built root-to-leaf with backslashes by a builder that is reused through one
 * cached instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core;

namespace VALNOTEC.ProPricer.Model.General
{
    public static partial class Extensions
    {
        #region General

        /// <summary>
        /// True only when the container exists and has a current table.
        /// </summary>
        public static bool HasCurrent(this ICurrentTableContainer target)
        {
            return target != null && target.Current != null;
        }

        public static bool IsOutOfDate(this ICurrentTable target)
        {
            // Out of date means the table isn't current while its container does have a current
            // table; a table whose container has none is never out of date.
            return target != null && !target.IsCurrent && target.Container.HasCurrent();
        }

        #endregion General

        #region Resource Assignment

        public static ScheduledRateTableElement GetScheduledRate(this IResourceAssignment source)
        {
            // Assignments that don't implement IScheduledRateTarget have no scheduled rate,
            // discount or actual discount, so all three getters return null for them.
            var target = source as IScheduledRateTarget;
            return target == null ? null : target.ScheduledRate;
        }

        public static double? GetDiscount(this IResourceAssignment source)
        {
            var target = source as IScheduledRateTarget;
            return target == null ? (double?)null : target.Discount;
        }

        public static double? GetActualDiscount(this IResourceAssignment source)
        {
            var target = source as IScheduledRateTarget;
            return target == null ? (double?)null : target.ActualDiscount;
        }

        #endregion Resource Assignment

        #region Resource Group Assignment

        public static IResourceGroupAssignmentDefinitionCollection<IResourceGroupAssignmentDefinition> AsResourceGroupAssignmentDefinition<T>(this IResourceGroupAssignmentDefinitionCollection<T> source) where T : class, IResourceGroupAssignmentDefinition
        {
            return source;
        }

        #endregion Resource Group Assignment

        #region Resource Group Assignment Derivative Resource

        public static FactorRateTableElement GetFactorRateProvider(this IResourceGroupAssignmentDerivativeResourceDefinition source)
        {
            // Null when the proposal has no factor rate table or no entry for the actual factor.
            return source.ParentProposal.FactorRateTable?.Elements.Find(source.ActualFactor);
        }

        #endregion Resource Group Assignment Derivative Resource

        #region Resource Spread

        public static ResourceSpreadInfo GetSpread(this ResourceGroupBaseLevel level, IResourceAssignment source)
        {
            // A level with an undefined type never yields a spread.
            if (level.Type.IsUndefined())
                return null;

            // Equivalent-heads levels use the equivalent-heads spread, and all other levels use
            // the regular spread.
            var x = level.Type.IsEquivalentHeads() ? source.EquivalentHeadsSpread : source.Spread;
            // The spread is returned only when it is defined and its AmountLevel is at or below
            // the level's Value. For example, Value 3 accepts AmountLevel 2 and rejects 4.
            return !x.IsUndefined() && x.AmountLevel <= level.Value ? x : null;
        }

        #endregion Resource Spread

        #region Proposal Factor

        public static ProposalFactorResolver GetFactorResolver(this IResourceGroupAssignmentDerivativeResourceDefinition source)
        {
            // The resolver receives both the actual and the default factor, together with the
            // owning proposal.
            return new ProposalFactorResolver(source.GetProposal(), source.ActualFactor, source.DefaultFactor);
        }

        #endregion Proposal Factor

        #region BaseObject

        public static void DemandAccessPermission(this ISecureComponent target)
        {
            target.DemandPermissions(PermissionSet.Access);
        }

        public static void DemandPermissions(this ISecureComponent target, PermissionSet items)
        {
            // A CoreComponent carries out its own check; any other component is tested against its
            // GetPermissions result and throws ComponentSecurityException when not every requested
            // permission is allowed.
            CoreComponent c = target as CoreComponent;
            if (c != null)
            {
                c.DemandPermissions(items);
                return;
            }

            if (!target.GetPermissions().AllowAll(items))
                throw new ComponentSecurityException(items, target);
        }

        #endregion BaseObject

        #region Component Context

        public static PermissionSet GetPermissions(this IComponentContext context, SecurityTarget target)
        {
            // These four helpers all pass the context to the workspace's security manager, which
            // decides the permissions.
            return context.Workspace.SecurityManager.GetPermissions(target, context);
        }

        public static PermissionSet GetCollectionPermissions(this IComponentContext context, SecurityTarget target)
        {
            return context.Workspace.SecurityManager.GetCollectionPermissions(target, context);
        }

        public static void DemandPermissions(this IComponentContext context, SecurityTarget target, PermissionSet items)
        {
            context.Workspace.SecurityManager.DemandPermissions(target, items, context);
        }

        public static void DemandCollectionPermissions(this IComponentContext context, SecurityTarget target, PermissionSet items)
        {
            context.Workspace.SecurityManager.DemandCollectionPermissions(target, items, context);
        }

        #endregion Component Context

        #region Resource Rate Table Item

        public static IResourceInfoValue AsResouceInfoValue<T>(this T source) where T : class, IResourceInfoValue
        {
            return source;
        }

        public static ICoreCollection<IResourceInfoValue> AsResouceInfoValue<T>(this ICoreCollection<T> source) where T : class, IResourceInfoValue
        {
            return source;
        }

        public static ICoreCollection<IResourceInfoValue> AsResouceInfoValue(this ICoreCollection<IResourceRateTableElement> source)
        {
            // An explicit cast, checked at run time; it throws InvalidCastException if the
            // collection does not also implement the IResourceInfoValue form.
            return (ICoreCollection<IResourceInfoValue>)source;
        }

        public static ICoreCollection<IResourceInfoValue> AsResouceInfoValue(this ICoreCollection<IResourceFieldStandardValue> source)
        {
            return source;
        }

        #endregion Resource Rate Table Item

        #region Task - Notification

        public static IEnumerable<WorkflowRole> GetAssociatedRoles(this WorkflowStep target)
        {
            // Role entries without a role are skipped.
            return target.Roles.items.Select(item => item.Role).Where(item => item != null);
        }

        public static IEnumerable<User> GetAssociatedUsers(this WorkflowRole target)
        {
            return target.Users.items.Select(item => item.User).Where(item => item != null);
        }

        public static SetBuffer<User> GetAssociatedUsers(this WorkflowStep target)
        {
            // Combines the users of every role of the step into a set, so a user who holds several
            // roles appears once.
            return target.GetAssociatedRoles().SelectMany(item => item.GetAssociatedUsers()).ToSetBuffer();
        }

        public static IEnumerable<User> GetAssociatedUsers(this Task target, WorkflowRole role)
        {
            var item = target.GetWorkflowRoleUser(role);
            // A user assigned to this role on the task replaces the role's whole user list.
            return item == null ? role.GetAssociatedUsers() : Iterators.Single(item.User);
        }

        public static SetBuffer<User> GetAssociatedUsers(this Task target)
        {
            // Runs inside an accessible scope, for the task's current workflow step.
            using (Workspace.SynchronizationScope scope = target.OpenAccessibleScope())
            {
                SetBuffer<User> users = new SetBuffer<User>(0);
                foreach (WorkflowRole role in target.WorkflowStatus.Step.GetAssociatedRoles())
                {
                    // For each role of the step, takes either the user the task assigns to that
                    // role or all of the role's users; the set removes duplicates.
                    WorkflowRoleUser item = target.GetWorkflowRoleUser(role);
                    if (item != null)
                        users.Put(item.User);
                    else
                        users.Put(role.GetAssociatedUsers());
                }
                return users;
            }
        }

        public static EmailTargetSet GetNotifyInfo(this WorkflowStep step, Task task)
        {
            // A step without Notify produces the shared empty set.
            if (!step.Notify)
                return EmailTargetSet.Empty;

            // The task's users are all added as To recipients. Each notification entry of the step
            // then adds its role's users, with that entry's address bar type.
            return new EmailTargetSet(task.GetAssociatedUsers().Select(user => new EmailTarget(user, NotificationAddressBarType.To))
                                     .Concat(step.Notifications.items.SelectMany(info => info.Role.GetAssociatedUsers(), (info, user) => new EmailTarget(user, info.AddressBarType))), true);
        }

        #endregion Task - Notification

        #region Folder

        /// <summary>
        /// Builds backslash-separated folder paths using a StringBuilder. One instance is cached:
        /// taking it empties the slot, and callers who find it taken create their own. On release
        /// an instance is stored only if the slot is empty, so at most one is kept.
        /// </summary>
        private sealed class FolderPathBuilder
        {
            private const char PathSeparator = '\\';

            private static readonly string RootPath = PathSeparator.ToString();

            private static FolderPathBuilder cachedInstance;

            private readonly StringBuilder sb = new StringBuilder();

            private FolderPathBuilder() { }

            public static string BuildFullPath(Folder folder, bool includeCategory, bool includeSubcategory)
            {
                // A null folder gives the root path when no category is wanted, but is an error
                // when a category is wanted.
                if (folder == null)
                    return !includeCategory ? RootPath : throw new ArgumentNullException(nameof(folder));

                var builder = GetInstance();
                if (includeCategory)
                    builder.AppendPath(folder.Category, includeSubcategory);

                // Each folder name is preceded by a separator. For example, A containing B gives
                // "\A\B", or "Category\A\B" when a category is included.
                builder.AppendPath(folder);

                return builder.GetResultAndRelease();
            }

            public static string BuildPath(IFolderItem item, bool includeCategory, bool includeSubcategory)
            {
                if (item == null)
                    throw new ArgumentNullException(nameof(item));

                // The path ends at the item's parent folder; the item's own name is not added.
                Folder parent = item.ParentFolder;
                // With no parent and no category, the result is an empty string, not the root
                // separator.
                if (parent == null && !includeCategory)
                    return string.Empty;

                var builder = GetInstance();
                if (includeCategory)
                    builder.AppendPath(item.ParentFolderType, includeSubcategory);

                builder.AppendPath(parent);

                return builder.GetResultAndRelease();
            }

            private void AppendPath(FolderCategory category, bool includeSubcategory)
            {
                if (includeSubcategory)
                {
                    string subcategory = GetSubcategory(category);
                    if (subcategory != null)
                        sb.Append(subcategory).Append(PathSeparator);
                }

                // The category text is the localized display entry named "FolderCategory_"
                // followed by the enum name.
                sb.Append(DataEnumDisplay.GetEntry("FolderCategory_" + EnumDescriptor.GetName(category)).Value);
            }

            private static string GetSubcategory(FolderCategory category)
            {
                // Proposals and projects have no subcategory; escalation rate tables and products
                // go under Material; every other category goes under Rates Tables.
                switch (category)
                {
                    default:
                        return DataEnumDisplay.FolderSubcategory_RatesTables;
                    case FolderCategory.Proposal:
                    case FolderCategory.Project:
                        return null;
                    case FolderCategory.EscalationRateTable:
                    case FolderCategory.Product:
                        return DataEnumDisplay.FolderSubcategory_Material;
                }
            }

            private void AppendPath(Folder folder)
            {
                if (folder == null)
                    return;

                // Recursing first puts ancestors before the folder, so the names come out from
                // root to leaf.
                AppendPath(folder.ParentFolder);
                sb.Append(PathSeparator).Append(folder.Name);
            }

            private static FolderPathBuilder GetInstance()
            {
                return Interlocked.Exchange(ref cachedInstance, null) ?? new FolderPathBuilder();
            }

            private string GetResultAndRelease()
            {
                string result = sb.ToString();
                // The buffer is cleared before the instance is returned to the cache, so the next
                // caller starts with an empty buffer.
                sb.Clear();

                // The instance is stored only if the slot is still empty; if another caller
                // already returned one, this one is not kept.
                Interlocked.CompareExchange(ref cachedInstance, this, null);
                return result;
            }
        }

        public static string GetFullPath(this Folder folder)
        {
            // The folder chain only, with no category prefix; a null folder gives the root path.
            return FolderPathBuilder.BuildFullPath(folder, false, false);
        }

        public static string GetCompletePath(this Folder folder, bool includeSubcategory = false)
        {
            return FolderPathBuilder.BuildFullPath(folder, true, includeSubcategory);
        }

        /// <summary>
        /// Unlike the folder methods, this includes the category and subcategory unless told
        /// otherwise.
        /// </summary>
        public static string GetPath(this IFolderItem item, bool includeCategory = true, bool includeSubcategory = true)
        {
            return FolderPathBuilder.BuildPath(item, includeCategory, includeSubcategory);
        }

        #endregion Folder

        #region Band Rate

        public static string GetDescription(this RateBand source, Proposal target)
        {
            BandRateOverride decorator = source.GetOverride(target);
            // The proposal's override description wins; otherwise the band's own description or
            // its default is used.
            return decorator != null ? decorator.ActualDescription : source.GetDescriptionOrDefault();
        }

        public static BandRateOverride GetOverride(this RateBand source, Proposal target)
        {
            // Null when the band or the proposal is null, or when the proposal has no override for
            // this band.
            return source == null ? null : target?.BandRateOverrides.Find(source);
        }

        #endregion Band Rate

        #region Burden

        public static string GetDescription(this BurdenPool source, Proposal target)
        {
            BurdenRateOverride decorator = source.GetOverride(target);
            return decorator != null ? decorator.ActualDescription : source.GetDescriptionOrDefault();
        }

        public static BurdenRateOverride GetOverride(this BurdenPool source, Proposal target)
        {
            // The same lookup pattern as the band override, against the proposal's burden rate
            // overrides.
            return source == null ? null : target?.BurdenRateOverrides.Find(source);
        }

        #endregion Burden

        #region Exchange Rate

        public static ExchangeRateOverride GetOverride(this Currency source, Proposal target)
        {
            return source == null ? null : target?.ExchangeRateOverrides.Find(source);
        }

        #endregion Exchange Rate

        #region Factor

        public static string GetDescription(this Factor source, Proposal target)
        {
            var decorator = source.GetOverride(target);
            return decorator == null ? source.GetDescriptionOrDefault() : decorator.ActualDescription;
        }

        public static FactorRateOverride GetOverride(this Factor source, Proposal target)
        {
            // Null when the factor or the proposal is null, or when there is no override for this
            // factor.
            return source == null ? null : target?.FactorRateOverrides.Find(source);
        }

        #endregion Factor

        #region ResourceGroup

        /// <summary>
        /// The same stack-based pre-order walk as the material version, descending into each
        /// assignment's ResourceSets.
        /// </summary>
        public static IEnumerable<ResourceSetAssignment> GetAll(this IEnumerable<ResourceSetAssignment> source)
        {
            var stack = new DequeBuffer<IEnumerator<ResourceSetAssignment>>();
            var e = source.GetEnumerator();
            while (true)
            {
                if (e.MoveNext())
                {
                    yield return e.Current;
                    stack.AddToBack(e);
                    e = e.Current.ResourceSets.Items().GetEnumerator();
                }
                else if (stack.Count == 0)
                {
                    break;
                }
                else
                {
                    e = stack.RemoveFromBack();
                }
            }
        }

        #endregion ResourceGroup

        #region Resource

        public static DirectRateOverride GetOverride(this Resource source, Proposal target)
        {
            // Looks up the proposal's direct rate override for the resource; a null resource or
            // proposal gives null.
            return source == null ? null : target?.DirectRateOverrides.Find(source);
        }

        #endregion Resource

        #region ScheduledRate

        public static string GetDescription(this ScheduledRateTableElement source, Proposal target)
        {
            var decorator = source.GetOverride(target);
            return decorator == null ? source.GetDescriptionOrDefault() : decorator.ActualDescription;
        }

        public static double GetDiscount(this ScheduledRateTableElement source, Proposal target)
        {
            ScheduledRateOverride decorator = source.GetOverride(target);
            // An override's ActualDiscount replaces the element's Discount; without an override,
            // the element's own value is used.
            return decorator == null ? source.Discount : decorator.ActualDiscount;
        }

        public static ScheduledRateOverride GetOverride(this ScheduledRateTableElement source, Proposal target)
        {
            return source == null ? null : target?.ScheduledRateOverrides.Find(source);
        }

        #endregion ScheduledRate

        #region Travel

        public static string GetDescription(this Travel source, Proposal target)
        {
            TravelRateOverride decorator = source.GetOverride(target);
            return decorator != null ? decorator.ActualDescription : source.GetDescriptionOrDefault();
        }

        public static TravelRateOverride GetOverride(this Travel source, Proposal target)
        {
            // Null when the travel item or the proposal is null, or when the proposal has no
            // override for this travel item.
            return source == null ? null : target?.TravelRateOverrides.Find(source);
        }

        #endregion Travel
    }
}
