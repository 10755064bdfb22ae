/*
 * Extension methods over the pricing object model. They cover access checks that compare a user
 * with a proposal's or project's creator and owner by reference, and flattening queries over tasks
 * and their assignments. They also cover cost lookups that go to the proposal's price manager,
 * detecting which assemblies use a material, and editing a batch of core objects under locks with
 * rollback. Property reads treat an undefined value as empty. Rate-table filters resolve their
 * tables on first use. GetUsing, IsUsing, GetTotals and AllItems each open and close their own
 * scope or tracking around the reads they make.
 */
using VALNOTEC.Core.Collections;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.ProPricer.Model.General
{
    public static partial class Extensions
    {
        #region User

        /// <summary>
        /// Looks for an ILoggableClient through GetService, which asks this client and then each
        /// parent in turn; if no client in the chain provides one, logging counts as disabled.
        /// </summary>
        internal static bool EnableLog(this IEditClient client)
        {
            var c = client.GetService<ILoggableClient>();
            return c == null ? false : c.EnableLog;
        }

        #endregion
        #region User

        /// <summary>
        /// Only the exact instance stored as the parent's CurrentUser counts; a different object
        /// describing the same user gives false. A null user gives false without touching Parent.
        /// </summary>
        public static bool IsCurrentUser(this User user)
        {
            return user != null && ReferenceEquals(user, user.Parent.CurrentUser);
        }

        /// <summary>
        /// Reference identity against the proposal's internal creator; a null user or null proposal
        /// gives false.
        /// </summary>
        public static bool IsCreatorOf(this User user, Proposal proposal)
        {
            return user != null && proposal != null && ReferenceEquals(user, proposal.CreatorInternal);
        }

        /// <summary>
        /// Calling the extension on a null user is legal in C#, so a null user reaches IsCreatorOf
        /// and yields false instead of throwing.
        /// </summary>
        public static bool IsCreatedBy(this Proposal proposal, User user)
        {
            return user.IsCreatorOf(proposal);
        }

        /// <summary>
        /// Compares with ActualOwnerInternal, while IsCreatorOrOwnerOf reads OwnerInternal, so the
        /// two methods look at different owner properties.
        /// </summary>
        public static bool IsOwnerOf(this User user, Proposal proposal)
        {
            return user != null && proposal != null && ReferenceEquals(user, proposal.ActualOwnerInternal);
        }

        public static bool IsOwnedBy(this Proposal proposal, User user)
        {
            return user.IsOwnerOf(proposal);
        }

        /// <summary>
        /// True when the user is the creator or the stored owner (OwnerInternal) by reference; used
        /// by both HasFullAccessFor and HasLimitedAccessFor.
        /// </summary>
        public static bool IsCreatorOrOwnerOf(this User user, Proposal proposal)
        {
            return user != null && proposal != null && (ReferenceEquals(user, proposal.CreatorInternal) || ReferenceEquals(user, proposal.OwnerInternal));
        }

        public static bool IsCreatedOrOwnedBy(this Proposal proposal, User user)
        {
            return user.IsCreatorOrOwnerOf(proposal);
        }

        /// <summary>
        /// Projects are checked against their creator only; there is no owner check for projects
        /// here.
        /// </summary>
        public static bool IsCreatorOf(this User user, Project project)
        {
            return user != null && project != null && (ReferenceEquals(user, project.CreatorInternal));
        }

        public static bool IsCreatedBy(this Project project, User user)
        {
            return user.IsCreatorOf(project);
        }

        /// <summary>
        /// A null role gives false. A role holds one ProposalAccess value, so it can't pass both
        /// this check and HasLimitedProposalAccess.
        /// </summary>
        public static bool HasFullProposalAccess(this Role role)
        {
            return role != null && role.ProposalAccess == ProposalAccessLevel.Full;
        }

        public static bool HasLimitedProposalAccess(this Role role)
        {
            return role != null && role.ProposalAccess == ProposalAccessLevel.Limited;
        }

        /// <summary>
        /// A null user gives false; a user whose Role is null also gives false, because the role
        /// overload handles null.
        /// </summary>
        public static bool HasFullProposalAccess(this User user)
        {
            return user != null && user.Role.HasFullProposalAccess();
        }

        public static bool HasLimitedProposalAccess(this User user)
        {
            return user != null && user.Role.HasLimitedProposalAccess();
        }

        /// <summary>
        /// Full access comes from creating or owning the proposal, or from a role with Full
        /// proposal access. For example, a Limited-role user who created the proposal still gets
        /// full access here.
        /// </summary>
        public static bool HasFullAccessFor(this User user, Proposal proposal)
        {
            return user != null && proposal != null && (user.IsCreatorOrOwnerOf(proposal) || user.HasFullProposalAccess());
        }

        /// <summary>
        /// Limited access needs all three: not creator, not owner, and a Limited role. Together
        /// with HasFullAccessFor, at most one of the two is true for a pair; both are false for a
        /// non-creator whose role is neither Full nor Limited.
        /// </summary>
        public static bool HasLimitedAccessFor(this User user, Proposal proposal)
        {
            return user != null && proposal != null && !user.IsCreatorOrOwnerOf(proposal) && user.HasLimitedProposalAccess();
        }


        #endregion User

        #region MaterialAssignment

        /// <summary>
        /// The cast of null makes the call bind to the collection's AddNew overload that takes a
        /// MaterialAssignment, rather than back to this parameterless extension.
        /// </summary>
        public static MaterialAssignment AddNew(this TaskMaterialAssignmentCollection target)
        {
            return target.AddNew((MaterialAssignment)null);
        }

        /// <summary>
        /// Depth-first, pre-order walk of a material assignment tree without recursion. Each item
        /// is yielded before its Elements. The current enumerator is parked on a deque used as a
        /// stack while the children are walked. For example, roots A and B, with A holding A1,
        /// yield A, A1, B.
        /// </summary>
        public static IEnumerable<MaterialAssignment> GetAll(this IEnumerable<MaterialAssignment> source)
        {
            var stack = new DequeBuffer<IEnumerator<MaterialAssignment>>();
            var e = source.GetEnumerator();
            while (true)
            {
                if (e.MoveNext())
                {
                    // The parent enumerator is parked without being advanced, so when the children
                    // run out, its next MoveNext moves on to the sibling.
                    yield return e.Current;
                    stack.AddToBack(e);
                    // Children are read through Items() with no arguments, so the same collection
                    // filtering applies at every level.
                    e = e.Current.Elements.Items().GetEnumerator();
                }
                else if (stack.Count == 0)
                {
                    break;
                }
                else
                {
                    // Children exhausted: resume the parked parent enumerator at the item after
                    // the one whose children were just walked.
                    e = stack.RemoveFromBack();
                }
            }
        }

        /// <summary>
        /// Collects the distinct, non-null cost sources of the given assignments only; to cover
        /// nested elements as well, pass the result of GetAll.
        /// </summary>
        public static SetBuffer<IMaterialCostSource> GetCostSourceSet(this IEnumerable<MaterialAssignment> source)
        {
            return source.Select(item => item.MaterialCostSource).Where(item => item != null).ToSetBuffer();
        }

        #endregion MaterialAssignment

        #region Report

        /// <summary>
        /// Returns the same instance typed with IReport elements. The implicit conversion compiles
        /// only because the collection interface is covariant in T.
        /// </summary>
        public static IReportCollection<IReport> AsReport<T>(this IReportCollection<T> source) where T : class, IReport
        {
            return source;
        }

        #endregion Report

        #region Cost
        #region IResourceAssignment

        /// <summary>
        /// The price manager is reached through the assignment's task and that task's parent; every
        /// GetCost overload and GetCostAuditInfo routes through it.
        /// </summary>
        private static CallaTiaManager GetPriceManager(this IResourceAssignment target)
        {
            return target.Task.Parent.PriceManager;
        }

        /// <summary>
        /// The GetCost overloads differ only in how the time range is given: a predicate over time
        /// frames, a TimePeriod, a SparseTimePeriod or one TimeFrame. A null periodFilter is passed
        /// on unchanged, and the price manager decides what it means. By default the calls use no
        /// currency override, no burden base, validation and the most-likely estimate.
        /// </summary>
        public static CostInfo GetCost(this IResourceAssignment target, Func<TimeFrame, bool> periodFilter = null, Currency currency = null, BurdenBaseInfo burdenBaseInfo = BurdenBaseInfo.None, bool ensureValid = true, EstimateType type = EstimateType.MostLikely)
        {
            return target.GetPriceManager().GetCost(target, periodFilter, currency, burdenBaseInfo, ensureValid, type);
        }

        public static CostInfo GetCost(this IResourceAssignment target, TimePeriod period, Currency currency = null, BurdenBaseInfo burdenBaseInfo = BurdenBaseInfo.None, bool ensureValid = true, EstimateType type = EstimateType.MostLikely)
        {
            return target.GetPriceManager().GetCost(target, period, currency, burdenBaseInfo, ensureValid, type);
        }

        public static CostInfo GetCost(this IResourceAssignment target, SparseTimePeriod period, Currency currency = null, BurdenBaseInfo burdenBaseInfo = BurdenBaseInfo.None, bool ensureValid = true, EstimateType type = EstimateType.MostLikely)
        {
            return target.GetPriceManager().GetCost(target, period, currency, burdenBaseInfo, ensureValid, type);
        }

        public static CostInfo GetCost(this IResourceAssignment target, TimeFrame period, Currency currency = null, BurdenBaseInfo burdenBaseInfo = BurdenBaseInfo.None, bool ensureValid = true, EstimateType type = EstimateType.MostLikely)
        {
            return target.GetPriceManager().GetCost(target, period, currency, burdenBaseInfo, ensureValid, type);
        }

        /// <summary>
        /// Audit details for a single time frame, from the same price manager as the cost values.
        /// </summary>
        public static CostAuditInfo GetCostAuditInfo(this IResourceAssignment target, TimeFrame period)
        {
            return target.GetPriceManager().GetCostAuditInfo(target, period);
        }

        #endregion IResourceAssignment
        #endregion Cost

        #region Task

        /// <summary>
        /// Keeps only tasks of type Regular; Summary tasks and any other type are dropped.
        /// </summary>
        public static IEnumerable<Task> Regular(this IEnumerable<Task> source)
        {
            return source.Where(item => item.Type == TaskType.Regular);
        }

        /// <summary>
        /// Keeps only Summary tasks; the complement of Regular only when those are the only two
        /// types present.
        /// </summary>
        public static IEnumerable<Task> Summary(this IEnumerable<Task> source)
        {
            return source.Where(item => item.Type == TaskType.Summary);
        }
        #endregion Task

        #region ResourceField

        /// <summary>
        /// Library-wide field definitions come first, then the proposal's own, with no removal of
        /// duplicates.
        /// </summary>
        public static IEnumerable<IResourceFieldDefinition> ResourceFields(this Proposal source)
        {
            return source.Library.ResourceFieldDefinitions.Items().Concat<IResourceFieldDefinition>(source.ResourceFieldDefinitions.Items());
        }

        /// <summary>
        /// Adds the two collections' Count values instead of enumerating ResourceFields, so it
        /// reads Count rather than what Items() would return.
        /// </summary>
        public static int ResourceFieldCount(this Proposal source)
        {
            return source.Library.ResourceFieldDefinitions.Count + source.ResourceFieldDefinitions.Count;
        }

        /// <summary>
        /// Flattens the direct resource assignments of every task; the unrestricted flag is passed
        /// straight to Items.
        /// </summary>
        public static IEnumerable<ResourceAssignment> Resources(this IEnumerable<Task> source, bool unrestricted = false)
        {
            return source.SelectMany(item => item.Resources.Items(unrestricted));
        }

        public static IEnumerable<Activity> Activities(this IEnumerable<Task> source, bool unrestricted = false)
        {
            return source.SelectMany(item => item.Activities.Items(unrestricted));
        }

        /// <summary>
        /// Walks activities and then each activity's resources, passing the same unrestricted flag
        /// at both levels.
        /// </summary>
        public static IEnumerable<ActivityResource> ActivityResources(this Task source, bool unrestricted = false)
        {
            return source.Activities.Items(unrestricted).SelectMany(item => item.Resources.Items(unrestricted));
        }

        public static IEnumerable<ActivityResource> ActivityResources(this IEnumerable<Task> source, bool unrestricted = false)
        {
            return source.SelectMany(item => item.ActivityResources(unrestricted));
        }

        /// <summary>
        /// For one task, the direct resources come first, followed by the resources of all its
        /// activities, all typed as editable assignments.
        /// </summary>
        public static IEnumerable<IEditableResourceAssignment> EditableResources(this Task source, bool unrestricted = false)
        {
            return source.Resources.Items(unrestricted).Concat<IEditableResourceAssignment>(source.ActivityResources(unrestricted));
        }

        public static IEnumerable<IEditableResourceAssignment> EditableResources(this IEnumerable<Task> source, bool unrestricted = false)
        {
            return source.SelectMany(item => item.EditableResources(unrestricted));
        }

        public static IEnumerable<IResourceAssignment> ResourceAssignments(this IEnumerable<Task> source, bool unrestricted = false)
        {
            // Reads each task's ResourceAssignments collection, which is separate from the
            // Resources collection used by the Resources overload above.
            return source.SelectMany(item => item.ResourceAssignments.Items(unrestricted));
        }

        public static IEnumerable<IResourceAssignment> AsResourceAssignment(this IEnumerable<IResourceAssignment> source)
        {
            return source;
        }

        public static IEnumerable<IEditableResourceAssignment> AsEditableResourceAssignment(this IEnumerable<IEditableResourceAssignment> source)
        {
            return source;
        }

        /// <summary>
        /// Keeps duplicates. A null Resource, or one whose type is not Resource, becomes null
        /// through the as cast and is filtered out.
        /// </summary>
        public static IEnumerable<Resource> Resources(this IEnumerable<IResourceAssignment> source)
        {
            return source.Select(item => item.Info.Resource as Resource).Where(item => item != null);
        }

        /// <summary>
        /// The same projection as Resources, collected into a SetBuffer so that each resource
        /// appears once.
        /// </summary>
        public static SetBuffer<Resource> GetResourceSet(this IEnumerable<IResourceAssignment> source)
        {
            return source.Resources().ToSetBuffer();
        }

        /// <summary>
        /// Editable assignments need their own projection here, because Resources is declared only
        /// for IResourceAssignment sequences; the null and type filtering are the same.
        /// </summary>
        public static SetBuffer<Resource> GetResourceSet(this IEnumerable<IEditableResourceAssignment> source)
        {
            return source.Select(item => item.Info.Resource as Resource).Where(item => item != null).ToSetBuffer();
        }

        public static IEnumerable<MaterialAssignment> MaterialAssignments(this IEnumerable<Task> source, bool unrestricted = false)
        {
            return source.SelectMany(item => item.MaterialAssignments.Items(unrestricted));
        }

        public static IEnumerable<TravelAssignment> TravelAssignments(this IEnumerable<Task> source, bool unrestricted = false)
        {
            return source.SelectMany(item => item.Travels.Items(unrestricted));
        }

        public static IEnumerable<FormulaAssignment> FormulaAssignments(this IEnumerable<Task> source, bool unrestricted = false)
        {
            return source.SelectMany(item => item.Formulas.Items(unrestricted));
        }

        public static IEnumerable<ResourceGroupAssignment> ResourceGroupAssignments(this IEnumerable<Task> source, bool unrestricted = false)
        {
            return source.SelectMany(item => item.ResourceGroups.Items(unrestricted));
        }

        public static IEnumerable<IResourceGroupAssignment> AllResourceGroupAssignments(this IEnumerable<Task> source, bool unrestricted = false)
        {
            return source.SelectMany(item => item.ResourceGroupAssignments.Items(unrestricted));
        }

        public static IEnumerable<ResourceSetAssignment> ResourceSetAssignments(this IEnumerable<Task> source, bool unrestricted = false)
        {
            return source.SelectMany(item => item.ResourceSets.Items(unrestricted));
        }

        /// <summary>
        /// An assignment has actuals if it holds at least one cost actual or its spread reports
        /// any.
        /// </summary>
        public static bool AnyActuals(this ResourceAssignment source)
        {
            return source.CostActuals.Count != 0 || source.Spread.AnyActuals();
        }

        /// <summary>
        /// Stops at the first assignment that has actuals; an empty sequence gives false.
        /// </summary>
        public static bool AnyActuals(this IEnumerable<ResourceAssignment> source)
        {
            return source.Any(item => item.AnyActuals());
        }
        #endregion ResourceField

        #region WorkSchedule

        /// <summary>
        /// Goes through the assignment's Info, so the same undefined and null handling applies as
        /// in the ResourceAssignmentInfo overload.
        /// </summary>
        public static WorkSchedule GetWorkSchedule(this IResourceAssignment source)
        {
            return source.Info.GetWorkSchedule();
        }

        public static WorkSchedule GetWorkSchedule(this ResourceAssignmentInfo source)
        {
            // Reads through the property descriptor's GetValueOrDefault. A null info or an
            // undefined WorkSchedule property gives the empty property value instead of reading
            // the property.
            return ((BOPropertyDescriptor<ResourceAssignmentInfo, WorkSchedule>)ResourceAssignmentInfo.WorkScheduleProperty.GetDescriptor()).GetValueOrDefault(source);
        }

        #endregion WorkSchedule

        #region ResourceFieldStandardValue
        public static string GetText(this IResourceFieldStandardValue target)
        {
            // A null entry gives null text, not an empty string.
            if (target == null)
                return null;

            // Whether the numeric or the text value is used depends on the parent field
            // definition's data type, not on the value itself.
            if (target.Parent.DataType == ResourceFieldDataType.Number)
            {
                double numericValue = target.NumericValue;

                // The format is "n" followed by the field's Decimals, using the current culture.
                // For example, Decimals 2 and value 1234.5 give "n2", which gives "1,234.50" under
                // an en-US culture.
                return numericValue.ToString("n" + target.Parent.Decimals.ToString());
            }

            return target.TextValue;
        }

        #endregion
        #region IResourceFieldDefaultValue

        /// <summary>
        /// If there is a resource, the resource itself supplies the defaults; if not, the library's
        /// field definitions do.
        /// </summary>
        public static IResourceFieldDefaultValueProvider GetResourceFieldDefaultValueProvider(this Library library, Resource target)
        {
            return (IResourceFieldDefaultValueProvider)target ?? library.ResourceFieldDefinitions;
        }

        public static IResourceFieldDefaultValueProvider GetResourceFieldDefaultValueProvider(this Proposal proposal, IBaseResource target)
        {
            // A base resource that is not a Resource becomes null through the as cast, so the
            // Resource overload falls back to the library definitions.
            return GetResourceFieldDefaultValueProvider(proposal, target as Resource);
        }

        /// <summary>
        /// Order of preference: the resource's entry in the proposal's direct rate table, then the
        /// resource itself, then the library's field definitions when there is no resource.
        /// </summary>
        public static IResourceFieldDefaultValueProvider GetResourceFieldDefaultValueProvider(this Proposal proposal, Resource target)
        {
            if (target != null)
            {
                // If the proposal has no DirectRateTable, the ?. makes the entry null, and the
                // resource itself is used.
                IResourceRateTableElement directRateTableElement = proposal.DirectRateTable?.Elements.Find(target);
                return directRateTableElement != null ? (IResourceFieldDefaultValueProvider)directRateTableElement : target;
            }

            return proposal.Library.ResourceFieldDefinitions;
        }

        #endregion IResourceFieldDefaultValue

        #region SummaryFieldValue

        public static ISummaryFieldValue AsSummaryFieldValue(this ISummaryFieldValue source)
        {
            return source;
        }

        public static IEnumerable<ISummaryFieldValue> Values(this ISummaryFieldValueList<ISummaryFieldValue> source)
        {
            // Returns ItemsCore, which is Items(true, true), with both flags set.
            return source.ItemsCore();
        }

        #endregion SummaryFieldValue

        #region BandRateTable

        public static IResourceRateTableCollection<IResourceRateTable> AsResourceRateTable<T>(this IResourceRateTableCollection<T> source) where T : class, IResourceRateTable
        {
            return source;
        }

        /// <summary>
        /// A table that doesn't implement IBandRateTableProvider, or a null table, gives null.
        /// </summary>
        public static BandRateTable GetBandRateTable(this IResourceRateTable source)
        {
            var provider = source as IBandRateTableProvider;
            return provider?.BandRateTable;
        }

        #endregion BandRateTable

        #region BandRateTableElement

        public static IResourceRateTableElementCollection<IResourceRateTableElement> AsResourceRateTableElement<T>(this IResourceRateTableElementCollection<T> source) where T : class, IResourceRateTableElement
        {
            return source;
        }

        #endregion BandRateTableElement

        #region RateBand

        public static RateBand GetRateBand(this IResourceRateTableElement source)
        {
            // An element that doesn't implement IRateBandProvider becomes null through the as
            // cast; the provider overload accepts null and returns null.
            return (source as IRateBandProvider).GetRateBand();
        }

        public static RateBand GetRateBand(this IRateBandProvider source)
        {
            return source?.RateBand;
        }

        #endregion RateBand

        #region Material

        public static IMaterialCollection<IMaterial> AsMaterial<T>(this IMaterialCollection<T> source) where T : class, IMaterial
        {
            return source;
        }

        /// <summary>
        /// Yields the assemblies of this library that contain the material, either directly or
        /// through nested assemblies. A null material, or one from another parent library, yields
        /// nothing. Nothing runs until the sequence is enumerated.
        /// </summary>
        public static IEnumerable<Assembly> GetUsing(this AssemblyLibrary source, IMaterial material)
        {
            if (material != null && ReferenceEquals(((ICoreComponent)material).ParentLibrary, source.ParentLibrary))
            {
                var helper = new MaterialUsageHelper(material);
                // The library's items are loaded and scanned inside an accessible scope. The scope
                // closes before any result is yielded, so callers iterate with no scope held.
                using (source.OpenAccessibleScope())
                {
                    source.EnsureIsLoaded();

                    // Each Check call fills the helper's memo, so assemblies shared by several
                    // parents are examined only once during the scan.
                    foreach (Assembly item in source.items)
                        helper.Check(item);
                }

                // The memo also holds assemblies reached through nesting, so only those found true
                // that belong directly to this library's collection are yielded.
                foreach (var pair in helper.Sources)
                {
                    if (pair.Value && ReferenceEquals(pair.Key.ParentCollection, source))
                        yield return pair.Key;
                }
            }
        }

        /// <summary>
        /// Memoized recursive search for whether an assembly contains Target, directly or through
        /// nested assemblies. Target is the material being looked for. Sources records the result
        /// for each assembly already checked.
        /// </summary>
        private struct MaterialUsageHelper
        {
            public IMaterial Target;
            public MapBuffer<Assembly, bool> Sources;

            public MaterialUsageHelper(IMaterial target)
            {
                this.Target = target;
                this.Sources = new MapBuffer<Assembly, bool>(0);
            }

            public bool Check(Assembly source)
            {
                bool result = false;
                // The target assembly itself answers false and is not stored. An assembly that is
                // already in Sources returns its stored result without being searched again.
                if (!ReferenceEquals(source, Target) && !Sources.TryGetValue(source, out result))
                {
                    // A direct element that references the target settles the result at once.
                    if (source.Elements.Find(Target) != null)
                        result = true;
                    else
                    {
                        // Otherwise each element that holds an assembly is searched in turn, and
                        // the first one that contains the target ends the loop.
                        foreach (AssemblyElement item in source.Elements.items)
                        {
                            var assembly = item.Material as Assembly;
                            if (assembly != null && Check(assembly))
                            {
                                result = true;
                                break;
                            }
                        }
                    }
                    // Both true and false results are stored, so a sub-assembly shared by several
                    // parents is searched only once per helper.
                    Sources.Add(source, result);
                }
                return result;
            }
        }

        /// <summary>
        /// False for a null material, for the assembly itself, or for a material from another
        /// parent library; otherwise a fresh helper searches inside an accessible scope.
        /// </summary>
        public static bool IsUsing(this Assembly source, IMaterial material)
        {
            using (source.OpenAccessibleScope())
            {
                return material != null && !ReferenceEquals(material, source) && ReferenceEquals(((ICoreComponent)material).ParentLibrary, source.ParentLibrary)
                    ? new MaterialUsageHelper(material).Check(source)
                    : false;
            }
        }

        public static bool IsUsedBy(this IMaterial source, Assembly assembly)
        {
            // A null assembly gives false; otherwise the same as assembly.IsUsing(source).
            return assembly != null && assembly.IsUsing(source);
        }

        #endregion Material

        #region MaterialCostSource

        public static IMaterialCostSourceCollection<IMaterialCostSource> AsMaterialCostSource<T>(this IMaterialCostSourceCollection<T> source) where T : class, IMaterialCostSource
        {
            return source;
        }

        #endregion MaterialCostSource

        #region TextTemplate

        public static ITextTemplateCollection<ITextTemplate> AsTextTemplate<T>(this ITextTemplateCollection<T> source) where T : class, ITextTemplate
        {
            return source;
        }

        public static ITextTemplateCollection<ITextTemplate> TextTemplates(this Library library, TaskTextCategory type)
        {
            // Only the SOW category picks the SOW templates; every other category value falls
            // through to the BOE templates.
            switch (type)
            {
                default:
                    return library.BOETextTemplates;

                case TaskTextCategory.SOW:
                    return library.SOWTextTemplates.AsTextTemplate();
            }
        }

        #endregion TextTemplate

        #region Component Context

        public static IComponentContext GetRootContext(this IComponentContext target)
        {
            // Uses the proposal when the context has one, otherwise the workspace.
            return (IComponentContext)target.Proposal ?? target.Workspace;
        }

        #endregion Component Context

        #region IEditClient

        /// <summary>
        /// Follows Parent links to the topmost edit client and returns that client's Client.
        /// </summary>
        internal static IClient GetRootClient(this IEditClient source)
        {
            var target = source;
            while (target.Parent != null)
                target = target.Parent;
            return target.Client;
        }

        /// <summary>
        /// Asks this client first, then each parent in turn, and stops at the first non-null
        /// service; if none provides it, or the source is null, the result is null.
        /// </summary>
        internal static T GetService<T>(this IEditClient source) where T : class
        {
            T service = null;
            for (var client = source; client != null && (service = client.GetServiceCore<T>()) == null; client = client.Parent)
                ;
            return service;
        }

        /// <summary>
        /// Substitutes the shared EditClient.Default when no client is given.
        /// </summary>
        internal static IEditClient GetValueOrDefault(this IEditClient source)
        {
            return source ?? EditClient.Default;
        }

        internal static IClient GetValueOrDefault(this IClient source)
        {
            // The IClient fallback comes from the same default edit client, so both fallbacks
            // agree.
            return source ?? EditClient.Default.Client;
        }

        #endregion IEditClient

        #region CoreObject

        internal static void EnsureIsAccessible(this ICoreComponent target)
        {
            // Forwards to the underlying component, which decides whether the object is
            // accessible.
            target.Component.EnsureIsAccessible();
        }

        internal static DataManager GetDataManager(this ICoreComponent target)
        {
            return target.Component.DataManager;
        }

        internal static LobStorageManager GetLobManager(this ICoreComponent target)
        {
            return target.Component.LobManager;
        }

        /// <summary>
        /// Checks the New state flag on the underlying component; IsEditing checks the Editing flag
        /// in the same way.
        /// </summary>
        public static bool IsNew(this ICoreObject target)
        {
            return target.Component.StateIs(StateFlags.New);
        }

        public static bool IsEditing(this ICoreObject target)
        {
            return target.Component.StateIs(StateFlags.Editing);
        }

        internal static bool IsDataAvailable(this ICoreObject target, CoreDataFlags dataNeeded)
        {
            // This method and the data-availability helpers below cast to CoreEditableObject; an
            // ICoreObject of another type throws InvalidCastException.
            return ((CoreEditableObject)target).IsDataAvailable(dataNeeded);
        }

        internal static void EnsureDataIsAvailable(this ICoreObject target, CoreDataFlags dataNeeded)
        {
            ((CoreEditableObject)target).EnsureDataIsAvailable(dataNeeded);
        }

        internal static void SetDataAvailable(this ICoreObject target, CoreDataFlags dataAvailable)
        {
            ((CoreEditableObject)target).SetDataAvailable(dataAvailable);
        }

        internal static bool CanLoadContent(this ICoreObject target)
        {
            // Whether content can be loaded is decided by the underlying component.
            return target.Component.CanLoadContent();
        }

        internal static void InvalidateRules(this ICoreObject target)
        {
            ((CoreEditableObject)target).ValidationManager.Invalidate();
        }

        internal static void InvalidateRules(this ICoreObject target, BOPropertyId propertyId)
        {
            ((CoreEditableObject)target).ValidationManager.Invalidate(propertyId);
        }

        #endregion CoreObject

        #region IBOComponent

        public static CoreObject GetComponent(this IBOComponent target)
        {
            return target.Component;
        }

        public static IComponentContext GetContext(this IBOComponent target)
        {
            // The component's context is cast to IComponentContext; GetWorkspace, GetLibrary and
            // GetProposal all read from it.
            return (IComponentContext)target.Component.ComponentContext;
        }

        public static Workspace GetWorkspace(this IBOComponent target)
        {
            return target.GetContext().Workspace;
        }

        public static Library GetLibrary(this IBOComponent target)
        {
            return target.GetContext().Library;
        }

        public static Proposal GetProposal(this IBOComponent target)
        {
            return target.GetContext().Proposal;
        }

        public static bool IsAccessible(this IBOComponent target)
        {
            // Accessibility is decided by the underlying component.
            return target.Component.IsAccessible();
        }

        internal static Workspace.SynchronizationScope OpenAccessibleScope(this IBOComponent target)
        {
            // The returned scope should be disposed, as the using blocks in GetUsing and IsUsing
            // do.
            return target.Component.OpenAccessibleScope();
        }

        internal static void EnsureIsEditing(this IBOComponent target)
        {
            (target as IBOEditableComponent ?? (IBOEditableComponent)target.Component).EnsureIsEditing();
        }

        /// <summary>
        /// Starts editing a batch of objects. Duplicates are removed, an empty batch returns null,
        /// and a null client becomes EditClient.Current. All edit locks are placed first, then
        /// BeginEdit is called on each object, with rollback on failure. The returned disposable is
        /// the lock set, which can also be null.
        /// </summary>
        public static IDisposable BeginEdit<T>(this IEnumerable<T> targets, IEditClient client = null) where T : class, ICoreEditableObject
        {
            // Only a null sequence throws; an empty one returns null, and a using statement
            // accepts that.
            if (targets == null)
                throw new ArgumentNullException(nameof(targets));

            var elements = targets.ToSetBuffer();
            if (elements.Count == 0)
                return null;

            if (client == null)
                client = EditClient.Current;

            var request = new LockRequest();
            for (int elementIndex = 0; elementIndex < elements.Count; elementIndex++)
            {
                var component = elements.GetAt(elementIndex).Component;
                // Each element must be user-accessible and not already editing. This is checked
                // for every element before any lock is placed, so a bad element fails before
                // anything is locked.
                component.EnsureStateCondition(component.IsUserAccessibleInternal() && !component.IsEditing());
                component.PutEditLock(ref request);
            }
            // All lock requests go through the first element's data manager in one PutLocks call.
            // If no element added a request, there is nothing to place and locks stays null.
            var locks = (request.Count == 0) ? null : elements.GetAt(0).Component.DataManager.PutLocks(request);

            // Counts the successful BeginEdit calls, so a rollback cancels only the edits that
            // actually started.
            int finished = 0;
            try
            {
                for (int elementIndex = 0; elementIndex < elements.Count; elementIndex++)
                {
                    elements.GetAt(elementIndex).BeginEdit(client);
                    finished++;
                }
            }
            catch
            {
                // Cancels the started edits in reverse order, using the IClient of the edit
                // client.
                for (int elementIndex = finished - 1; elementIndex >= 0; elementIndex--)
                    elements.GetAt(elementIndex).CancelEdit(client.Client);

                // Releases every lock placed for the batch before the original exception is
                // rethrown.
                DisposeHelper.Dispose(ref locks);

                throw;
            }
            return locks;
        }

        #endregion IBOComponent
        #region CoreCollectionChange

        public static bool IsItemAdded(this CoreCollectionChangeReason source)
        {
            return source == CoreCollectionChangeReason.ItemAdded;
        }

        public static bool IsItemRemoved(this CoreCollectionChangeReason source)
        {
            return source == CoreCollectionChangeReason.ItemRemoved;
        }

        public static bool IsItemChanged(this CoreCollectionChangeReason source)
        {
            return source == CoreCollectionChangeReason.ItemChanged;
        }

        public static bool IsRefresh(this CoreCollectionChangeReason source)
        {
            return source == CoreCollectionChangeReason.Refresh;
        }

        public static bool IsReset(this CoreCollectionChangeReason source)
        {
            return source == CoreCollectionChangeReason.Reset;
        }

        #endregion CoreCollectionChange

        #region CoreCollection

        public static bool IsAccessible(this ICoreObservableCollection source)
        {
            // A collection that isn't a component always counts as accessible.
            var component = source as ICoreComponent;
            return component == null || component.IsAccessible();
        }

        /// <summary>
        /// Calls each handler separately and discards any exception, so a failing handler does not
        /// stop the ones after it. A null delegate throws NullReferenceException at
        /// GetInvocationList.
        /// </summary>
        internal static void SafeInvoke(this CoreCollectionChangedEventHandler source, ICoreObservableCollection sender, CoreCollectionChangedEventArgs e)
        {
            Delegate[] invocationList = source.GetInvocationList();
            for (int i = 0; i < invocationList.Length; i++)
            {
                var item = (CoreCollectionChangedEventHandler)invocationList[i];
                try
                {
                    item.Invoke(sender, e);
                }
                catch { }
            }
        }

        /// <summary>
        /// The same isolation as the collection-event version; every handler receives
        /// EventArgs.Empty.
        /// </summary>
        internal static void SafeInvoke(this EventHandler source, object sender)
        {
            Delegate[] invocationList = source.GetInvocationList();
            for (int i = 0; i < invocationList.Length; i++)
            {
                var item = (EventHandler)invocationList[i];
                try
                {
                    item.Invoke(sender, EventArgs.Empty);
                }
                catch { }
            }
        }
        #endregion CoreCollection

        #region CoreComponent

        /// <summary>
        /// Checks the starting component itself first, then each ancestor, and returns the nearest
        /// one of type T, or null if none matches.
        /// </summary>
        public static T FirstNodeOfType<T>(this CoreComponent first) where T : class
        {
            for (CoreComponent current = first; current != null; current = current.Parent)
            {
                T result = current as T;
                if (result != null)
                    return result;
            }
            return default(T);
        }

        public static bool IsChildOf(this CoreComponent target, CoreObject test)
        {
            // The search starts at target's parent, so a component is never counted as its own
            // child; a match at any depth counts, and nulls give false.
            if (target != null && test != null)
            {
                for (CoreObject node = target.Parent; node != null; node = node.Parent)
                    if (ReferenceEquals(node, test))
                        return true;
            }
            return false;
        }

        /// <summary>
        /// True for any ancestor, not only the direct parent.
        /// </summary>
        public static bool IsParentOf(this CoreObject target, CoreComponent test)
        {
            return test.IsChildOf(target);
        }

        #endregion CoreComponent
        #region CoreCollection

        internal static IEnumerable<T> ItemsCore<T>(this ICoreCollection<T> source) where T : class
        {
            // ItemsCore passes true for both flags, ItemsToCopy passes true for the first flag
            // only, and AllItemsCore passes true for both flags of AllItems.
            return source.Items(true, true);
        }

        internal static IEnumerable<T> ItemsToCopy<T>(this ICoreCollection<T> source) where T : class
        {
            return source.Items(true);
        }

        internal static IEnumerable<T> AllItemsCore<T>(this ICoreCollection<T> source) where T : class
        {
            return source.AllItems(true, true);
        }

        /// <summary>
        /// Keeps the collection's tracking open while it is being enumerated. Open runs only when
        /// enumeration starts, and Close runs in finally once enumeration ends or the enumerator is
        /// disposed. The cast throws InvalidCastException for a collection that isn't an
        /// ITrackableComponent.
        /// </summary>
        public static IEnumerable<T> AllItems<T>(this ICoreCollection<T> source, bool unrestricted = false, bool includeHidden = false) where T : class
        {
            ((ITrackableComponent)source).Open();

            try
            {
                foreach (T item in source.Items(unrestricted, includeHidden))
                    yield return item;
            }
            finally
            {
                ((ITrackableComponent)source).Close();
            }
        }

        #endregion CoreCollection
        #region BusinessObject

        public static T AddNew<T>(this BusinessObjectCollection<T> target) where T : BusinessObject
        {
            // The cast of null binds to the collection's own AddNew(IEditClient) overload, not to
            // this extension.
            return target.AddNew((IEditClient)null);
        }

        #endregion BusinessObject

        #region BusinessProperty

        public static TValue GetValueOrDefault<TValue>(this IBOPropertyDescriptor<TValue> source, IBOComponent component) where TValue : class
        {
            // A null component or an undefined property gives the empty value's GetValueOrDefault;
            // in every other case the property's value is read.
            return (component == null || source.IsUndefined(component) ? BOPropertyValue<TValue>.Empty : source.GetPropertyValue(component)).GetValueOrDefault();
        }

        public static TValue? GetValueOrDefault<TValue>(this IBOValueTypePropertyDescriptor<TValue> source, IBOComponent component) where TValue : struct
        {
            // Value-type properties return null, not default(TValue), for a null component or an
            // undefined property, so callers can tell "unset" apart from zero.
            return component == null || source.IsUndefined(component) ? (TValue?)null : source.GetNullableValue(component);
        }

        public static TValue GetValueOrDefault<TObject, TValue>(this BOPropertyDescriptor<TObject, TValue> source, TObject component) where TObject : class, IBOComponent where TValue : class
        {
            return (component == null || source.IsUndefined(component) ? BOPropertyValue<TValue>.Empty : source.GetPropertyValue(component)).GetValueOrDefault();
        }

        public static TValue? GetValueOrDefault<TObject, TValue>(this BOValueTypePropertyDescriptor<TObject, TValue> source, TObject component) where TObject : class, IBOComponent where TValue : struct
        {
            return component == null || source.IsUndefined(component) ? (TValue?)null : source.GetNullableValue(component);
        }

        public static TValue GetActualValueOrDefault<TObject, TValue>(this BOPropertyDescriptor<TObject, TValue> source, TObject component) where TObject : class, IBOComponent where TValue : class
        {
            // The same as GetValueOrDefault, except that it reads GetActualPropertyValue.
            return (component == null || source.IsUndefined(component) ? BOPropertyValue<TValue>.Empty : source.GetActualPropertyValue(component)).GetValueOrDefault();
        }

        #endregion BusinessProperty
        #region CustomFieldDefinition

        public static ICustomFieldDefinitionCollection<ICustomFieldDefinition> AsCustomFieldDefinition<T>(this ICustomFieldDefinitionCollection<T> source) where T : class, ICustomFieldDefinition
        {
            return source;
        }

        #endregion CustomFieldDefinition

        #region AccountingHours

        internal static double GetAvailableHoursCore(this ResourceAssignmentInfo source, TimePeriod period)
        {
            // Hours come from the info's accounting-hours provider, through the overload below.
            return source.GetAccountingHoursProvider().GetAvailableHoursCore(period);
        }

        /// <summary>
        /// Adds the available hours of each month that GetMonthPeriodInfo returns, each multiplied
        /// by the weight paired with it. For example, weights 0.5 and 1.0 on months with 160 and
        /// 168 hours give 80 + 168 = 248. An undefined period gives 0.
        /// </summary>
        internal static double GetAvailableHoursCore(this IAccountingHoursProvider source, TimePeriod period)
        {
            if (!period.IsDefined)
                return 0;

            double result = 0;
            foreach (var pair in period.GetMonthPeriodInfo())
            {
                result += source.GetAvailableHours(pair.Item1) * pair.Item2;
            }
            return result;
        }

        /// <summary>
        /// Asks this provider for the frame's hours, and on a null answer moves to its
        /// BaseProvider, until some provider returns a value.
        /// </summary>
        internal static double GetAvailableHours(this IAccountingHoursProvider source, TimeFrame period)
        {
            while (true)
            {
                double? result = source.GetHours(period);
                if (result.HasValue)
                    return result.Value;

                source = source.BaseProvider;
            }
        }

        #endregion AccountingHours

        #region Proposal

        /// <summary>
        /// Adds up hours, direct cost and price over every resource assignment of the proposal's
        /// tasks, with the proposal held open and always closed again in finally. Without an
        /// algorithm, the totals are empty, in the proposal's currency.
        /// </summary>
        public static ProposalTotals GetTotals(this Proposal source)
        {
            source.Open();

            try
            {
                var result = new ProposalTotals(source.Currency);
                var algorithm = source.Algorithm;
                if (algorithm == null)
                    return result;

                // The total-price element's position is the cut-off that decides which burden
                // positions count towards price.
                int preBTLPosition = algorithm.TotalPriceElement.Position;
                foreach (var item in source.Tasks.Items().ResourceAssignments())
                {
                    var info = item.Info;
                    // Hours count only for hourly rate types whose spread amount level is -2 or
                    // lower.
                    bool isHours = info.RateType == RateType.Hours && item.Spread.AmountLevel <= -2;
                    int btlPosition = info.BTLPosition;
                    var spreadInfo = item.Spread;
                    int amountLevel = spreadInfo.AmountLevel;
                    // Direct cost counts when the BTL position is below 0 and the amount level is
                    // -1 or lower. Price counts when both are below or at the cut-off. For
                    // example, with cut-off 5, BTL position 3 and amount level 2, only price is
                    // added.
                    bool hasPrice = btlPosition < 0 && amountLevel <= -1;
                    bool hasBCost = btlPosition < preBTLPosition && amountLevel <= preBTLPosition;
                    if (isHours)
                        result.Hours += spreadInfo.TotalAmount;

                    if (hasPrice || hasBCost)
                    {
                        // The cost is computed only when it is needed, with GetCost's defaults,
                        // and a null cost adds nothing.
                        var cost = item.GetCost();
                        if (cost != null)
                        {
                            if (hasPrice)
                                result.DirectCost = result.DirectCost + cost.DirectCost;

                            if (hasBCost)
                                result.Price = result.Price + cost.BurdenCost(preBTLPosition);
                        }
                    }
                }

                return result;
            }
            finally
            {
                source.Close();
            }
        }

        #endregion Proposal
        #region Table

        public static Func<IResourceRateTable, bool> GetResourceRateTableFilter(this Proposal target)
        {
            // Each filter matches a table only if it is the same instance as one the proposal
            // holds in the listed slots.
            return target.TableFilter(p => new IResourceRateTable[] { p.DirectRateTable, p.TPEBestCaseDirectRateTable, p.TPEWorstCaseDirectRateTable });
        }

        public static Func<BandRateTable, bool> GetBandRateTableFilter(this Proposal target)
        {
            return target.TableFilter(p => new BandRateTable[] { p.ActualBandRateTable, p.TPEBestCaseActualBandRateTable, p.TPEWorstCaseActualBandRateTable,
                p.DefaultBandRateTable, p.DataBuffer.TPEBestCaseDefaultBandRateTable, p.DataBuffer.TPEWorstCaseDefaultBandRateTable });
        }

        public static Func<BurdenRateTable, bool> GetBurdenRateTableFilter(this Proposal target)
        {
            return target.TableFilter(p => new BurdenRateTable[] { p.ActualBurdenRateTable, p.TPEBestCaseActualBurdenRateTable, p.TPEWorstCaseActualBurdenRateTable,
                p.DefaultBurdenRateTable, p.DataBuffer.TPEBestCaseDefaultBurdenRateTable, p.DataBuffer.TPEWorstCaseDefaultBurdenRateTable });
        }

        public static Func<ExchangeRateTable, bool> GetExchangeRateTableFilter(this Proposal target)
        {
            return target.TableFilter(p => p.ExchangeRateTable);
        }

        public static Func<FactorRateTable, bool> GetFactorRateTableFilter(this Proposal target)
        {
            return target.TableFilter(p => p.FactorRateTable);
        }

        public static Func<ScheduledRateTable, bool> GetScheduledRateTableFilter(this Proposal target)
        {
            return target.TableFilter(p => p.ScheduledRateTable);
        }

        public static Func<TravelRateTable, bool> GetTravelRateTableFilter(this Proposal target)
        {
            return target.TableFilter(p => p.TravelRateTable);
        }

        public static Func<CerTable, bool> GetCerTableFilter(this Proposal target)
        {
            return target.TableFilter(p => p.CerTable);
        }

        public static Func<ResourceSetTable, bool> GetResourceSetTableFilter(this Proposal target)
        {
            return target.TableFilter(p => p.ResourceSetTable);
        }

        public static Func<WorkScheduleTable, bool> GetWorkScheduleTableFilter(this Proposal target)
        {
            return target.TableFilter(p => p.WorkScheduleTable);
        }

        private static Func<T, bool> TableFilter<T>(this Proposal target, Func<Proposal, T> tableSelector) where T : class
        {
            // The selector runs on the first call only, and its result is kept in the closure, so
            // later changes to the proposal's tables are not seen by a filter that already exists.
            Func<T, bool> filter = null;
            return table =>
            {
                if (filter == null)
                    filter = tableSelector(target).MatchRef();
                return filter(table);
            };
        }

        private static Func<T, bool> TableFilter<T>(this Proposal target, Func<Proposal, T[]> tableSelector) where T : class
        {
            Func<T, bool> filter = null;
            return table =>
            {
                if (filter == null)
                    filter = tableSelector(target).MatchRef();
                return filter(table);
            };
        }

        /// <summary>
        /// Matches the same instance only, so a null table matches null.
        /// </summary>
        private static Func<T, bool> MatchRef<T>(this T value) where T : class
        {
            return item => ReferenceEquals(item, value);
        }

        /// <summary>
        /// Matches any instance of the array.
        /// </summary>
        private static Func<T, bool> MatchRef<T>(this T[] values) where T : class
        {
            // Array.IndexOf uses the default equality comparer, whereas the single-value overload
            // uses ReferenceEquals.
            return item => Array.IndexOf(values, item) >= 0;
        }

        #endregion Table

        #region ICurrencyProvider

        public static string GetSymbol(this Currency target)
        {
            // A null currency gives an empty string rather than null.
            return target == null ? string.Empty : target.Symbol;
        }

        public static string GetCurrencySymbol(this ICurrencyProvider target)
        {
            // A null Currency gives an empty symbol through GetSymbol; the provider itself must
            // not be null.
            return target.Currency.GetSymbol();
        }

        #endregion ICurrencyProvider
    }
}
