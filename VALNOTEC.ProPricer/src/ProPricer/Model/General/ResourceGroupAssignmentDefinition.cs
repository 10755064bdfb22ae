/*
 * Defines the abstract resource group assignment entity, with its resource group, base level and
 * factor properties, the validation rules for them, and a BaseFilter that decides which resource
 * assignments count as the group's base. BaseFilter.Create sorts the base filter items into
 * include and exclude sets. Items with identical field criteria are grouped, and each group
 * becomes a tree of predicate objects: resource, class and type alternatives joined by OR, then
 * joined by AND with every field criterion. For some parents, calculation-order and
 * allocation-position checks are added to the tree. BaseFilter.Matches then runs the tree against
 * one assignment through a FilterContext that loads each value lazily, at most once, and shares it
 * with every node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;

namespace VALNOTEC.ProPricer.Model.General
{
    using Core;
    using Rules;

    public abstract class ResourceGroupAssignmentDefinition : BusinessEntity
    {
        /// <summary>
        /// The internal constructor keeps derived entity classes inside this assembly.
        /// </summary>
        internal ResourceGroupAssignmentDefinition()
        {
        }

        /// <summary>
        /// The two detail flags select the derivative resources and the base filter items;
        /// AllDetails and All hide the base definitions so that both details are included.
        /// </summary>
        internal abstract class DataFlags : BusinessEntity.DataFlags
        {
            internal const CoreDataFlags DerivativeResources = CoreDataFlags.Detail1;
            internal const CoreDataFlags BaseFilterItems = CoreDataFlags.Detail2;
            internal new const CoreDataFlags AllDetails = CoreDataFlags.Detail1 | CoreDataFlags.Detail2;
            internal new const CoreDataFlags All = CoreDataFlags.Master | AllDetails;
        }

        internal abstract class Descriptor : BODescriptor
        {
            /// <summary>
            /// Each of the three own property ids resolves to its shared singleton descriptor; any
            /// other id is left to the base descriptor.
            /// </summary>
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                if (propertyId == PropertyIds.ResourceGroup)
                    return Properties.ResourceGroupProperty.GetDescriptor();
                if (propertyId == PropertyIds.BaseLevel)
                    return Properties.BaseLevelProperty.GetDescriptor();
                if (propertyId == PropertyIds.Factor)
                    return Properties.FactorProperty.GetDescriptor();

                return base.GetPropertyDescriptor(propertyId);
            }
        }

        public abstract class Rules
        {
            internal Rules()
            {
            }

            /// <summary>
            /// Created once and shared by every instance: two required-value checks, the factor
            /// check, the base level code check, and two checks that the base and derivative
            /// collections are not empty.
            /// </summary>
            static readonly BOValidationRule[] rules = new BOValidationRule[]
                {
                    new BORequiredPropertyRule(Properties.ResourceGroupProperty.GetDescriptor()),
                    new BORequiredPropertyRule(Properties.BaseLevelProperty.GetDescriptor()),
                    new BOProposalFactorRule(Properties.FactorProperty.GetDescriptor()),
                    new AppropriateBaseLevelRule(),
                    new BaseElementRequiredRule(),
                    new DerivativeElementRequiredRule()
                };

            internal static BOValidationRule[] GetRules() => rules;

            /// <summary>
            /// Checks that the base level holds a recognized code; CoreIsDependentOf limits
            /// re-evaluation to changes of BaseLevel.
            /// </summary>
            public sealed class AppropriateBaseLevelRule : BOValidationRule
            {
                protected override bool CoreIsDependentOf(BOPropertyId propertyId)
                {
                    return propertyId.IsAnyOf(PropertyIds.BaseLevel);
                }

                /// <summary>
                /// Reads the stored base level from the data buffer; on failure it marks BaseLevel
                /// invalid, and criticality follows the component's setting for this rule type.
                /// </summary>
                internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
                {
                    var target = (IResourceGroupAssignmentDefinition)component;
                    if (Validate(target, target.GetDataBuffer().BaseLevel, out errorInfo.Message))
                        return true;

                    errorInfo.InvalidProperties.Add(PropertyIds.BaseLevel, BOPropertyDescription.BaseLevel);
                    errorInfo.IsCritical = component.IsCriticalRule<AppropriateBaseLevelRule>();

                    return false;
                }

                /// <summary>
                /// Static so that BaseLevelProperty can apply the same check to a value before it
                /// is stored. Three fixed codes pass in any letter case (e.g. "eh" matches the
                /// second check); any other value passes only if the parent proposal's algorithm
                /// has a burden cost element with that code. When Algorithm is null the ?. chain
                /// yields null, so only the fixed codes are accepted.
                /// </summary>
                internal static bool Validate(IResourceGroupAssignmentDefinition target, string value, out string errorMessage)
                {
                    errorMessage = null;

                    if (value.Equals("HR", StringComparison.OrdinalIgnoreCase))
                        return true;

                    if (value.Equals("EH", StringComparison.OrdinalIgnoreCase))
                        return true;

                    if (value.Equals("DD", StringComparison.OrdinalIgnoreCase))
                        return true;

                    if (target.ParentProposal.Algorithm?.BurdenCostElements.FindCode(value) != null)
                        return true;

                    // errorMessage stays null on every successful path and is set only here.
                    errorMessage = BOPropertyExceptionMessage.Group_InvalidBurdenElement;
                    return false;
                }
            }

            /// <summary>
            /// Requires at least one item counted by PermanentItemCount in the base filter
            /// collection; the rule re-runs when Bases changes.
            /// </summary>
            public sealed class BaseElementRequiredRule : BOValidationRule
            {
                internal BaseElementRequiredRule()
                {
                }

                protected override bool CoreIsDependentOf(BOPropertyId propertyId)
                {
                    return propertyId.IsAnyOf(PropertyIds.Bases);
                }

                internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
                {
                    var assignment = (IResourceGroupAssignmentDefinition)component;
                    if (assignment.BaseFilterItems.PermanentItemCount != 0)
                        return true;

                    // IsCritical is not touched here, so it keeps whatever value the caller's
                    // errorInfo carries.
                    errorInfo.Message = BOExceptionMessage.ResourceGroup_BasesRequired;
                    errorInfo.InvalidProperties.Add(PropertyIds.Bases, BOPropertyDescription.Bases);

                    return false;
                }
            }

            /// <summary>
            /// Requires at least one permanent derivative resource; the rule re-runs when
            /// Derivatives changes.
            /// </summary>
            public sealed class DerivativeElementRequiredRule : BOValidationRule
            {
                internal DerivativeElementRequiredRule()
                {
                }

                protected override bool CoreIsDependentOf(BOPropertyId propertyId)
                {
                    return propertyId.IsAnyOf(PropertyIds.Derivatives);
                }

                internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
                {
                    var assignment = (IResourceGroupAssignmentDefinition)component;
                    // The cast to IBusinessObjectCollection is what gives access to the underlying
                    // component and its PermanentItemCount.
                    if (((IBusinessObjectCollection)assignment.DerivativeResources).Component.PermanentItemCount != 0)
                        return true;

                    errorInfo.Message = BOExceptionMessage.ResourceGroup_DerivativesRequired;
                    errorInfo.InvalidProperties.Add(PropertyIds.Derivatives, BOPropertyDescription.Derivatives);

                    return false;
                }
            }
        }

        public new abstract class Properties : BusinessObject.Properties
        {
            internal Properties()
            {
            }

            /// <summary>
            /// Singleton descriptor for the referenced resource group: always required, read from
            /// the data buffer, and written through the core object rather than by direct
            /// assignment.
            /// </summary>
            public sealed class ResourceGroupProperty : BOReferencePropertyDescriptor<IResourceGroupAssignmentDefinition, ResourceGroup>
            {
                static readonly ResourceGroupProperty sharedDescriptor = new ResourceGroupProperty();

                public static ResourceGroupProperty GetDescriptor() => sharedDescriptor;

                private ResourceGroupProperty() : base(PropertyIds.ResourceGroup)
                {
                }

                protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context) => true;

                protected override void EnsureValidValue(IResourceGroupAssignmentDefinition component, BOPropertyValue<ResourceGroup> value)
                {
                    // The base checks run first; then the group must have an entry in the
                    // proposal's table, otherwise the set throws before CoreSetValue is reached.
                    base.EnsureValidValue(component, value);
                    if (component.ToCore().GetTableElement(value.Value) == null)
                        throw new BOPropertyException(component, this, BOPropertyExceptionMessage.ResGroup_NotInProposalCerTable);
                }

                protected override BOPropertyValue<ResourceGroup> CoreGetValue(IResourceGroupAssignmentDefinition component) => component.GetDataBuffer().ResourceGroup;

                protected override void CoreSetValue(IResourceGroupAssignmentDefinition component, BOPropertyValue<ResourceGroup> value)
                {
                    // Unlike BaseLevel and Factor, the write goes through SetResourceGroup on the
                    // core object and not through the data buffer.
                    component.ToCore().SetResourceGroup(value.Value);
                }
            }

            /// <summary>
            /// Singleton descriptor for the base level text: always required, read from and written
            /// straight to the data buffer.
            /// </summary>
            public sealed class BaseLevelProperty : BOPlainTextPropertyDescriptor<IResourceGroupAssignmentDefinition>
            {
                static readonly BaseLevelProperty sharedDescriptor = new BaseLevelProperty();
                public static BaseLevelProperty GetDescriptor() => sharedDescriptor;

                private BaseLevelProperty() : base(PropertyIds.BaseLevel)
                {
                }

                protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context) => true;

                protected override BOPropertyValue<string> CoreGetValue(IResourceGroupAssignmentDefinition component) => component.GetDataBuffer().BaseLevel;

                protected override void CoreSetValue(IResourceGroupAssignmentDefinition component, BOPropertyValue<string> value)
                {
                    var dataBuffer = component.GetDataBuffer();
                    dataBuffer.BaseLevel = value.Value;
                }

                /// <summary>
                /// The set-time check applies only when AppropriateBaseLevelRule is critical for
                /// this component. Otherwise an unknown code is stored, and the rule reports it
                /// later as a non-critical error.
                /// </summary>
                protected override void EnsureValidValue(IResourceGroupAssignmentDefinition component, BOPropertyValue<string> value)
                {
                    base.EnsureValidValue(component, value);

                    string message;
                    if (component.IsCriticalRule<Rules.AppropriateBaseLevelRule>() && !Rules.AppropriateBaseLevelRule.Validate(component, value.Value, out message))
                        throw BOPropertyExceptions.InvalidValue(component, this, value.Value, message);
                }
            }

            /// <summary>
            /// Singleton descriptor for the factor; validation comes from the proposal factor base
            /// descriptor and from BOProposalFactorRule, and reads and writes use the data buffer
            /// directly.
            /// </summary>
            public sealed class FactorProperty : BOProposalFactorPropertyDescriptor<IResourceGroupAssignmentDefinition>
            {
                static readonly FactorProperty sharedDescriptor = new FactorProperty();
                public static FactorProperty GetDescriptor() => sharedDescriptor;

                private FactorProperty() : base(PropertyIds.Factor)
                {
                }

                protected override BOPropertyValue<Factor> CoreGetValue(IResourceGroupAssignmentDefinition component) => component.GetDataBuffer().Factor;

                protected override void CoreSetValue(IResourceGroupAssignmentDefinition component, BOPropertyValue<Factor> value)
                {
                    var dataBuffer = component.GetDataBuffer();
                    dataBuffer.Factor = value.Value;
                }
            }
        }

        /// <summary>
        /// Compiled base-item predicate. The None instance keeps filter null, so CanMatch is false
        /// and Matches rejects every assignment.
        /// </summary>
        internal sealed class BaseFilter
        {
            public static readonly BaseFilter None = new BaseFilter();

            /// <summary>
            /// Grouping key for base filter items: two items fall into the same group when they
            /// carry equal non-Any resource field and assignment field filters.
            /// </summary>
            struct FilterGroupKey : IEquatable<FilterGroupKey>
            {
                public DequeBuffer<KeyValuePair<IResourceFieldDefinition, ResourceFieldValueFilter>> ResourceFields;
                public DequeBuffer<KeyValuePair<IResourceFieldDefinition, ResourceFieldValueFilter>> ResourceAssignmentFields;

                #region Operations

                private int hashCode;

                public FilterGroupKey(ResourceGroupAssignmentBaseFilterItem source)
                {
                    // Assigning default first is required because a struct constructor must set
                    // every field, hashCode included, before it can call the instance method Fill.
                    this = default;
                    Fill(out ResourceFields, source.ResourceFields);
                    Fill(out ResourceAssignmentFields, source.ResourceAssignmentFields);
                }

                /// <summary>
                /// Copies only the criteria that restrict something (IsAny entries are skipped).
                /// The buffer is sized by source.Count as an upper bound. Each kept value filter is
                /// XORed into hashCode, so the hash does not depend on entry order and does not
                /// include the field; Equals tells apart keys whose hashes collide.
                /// </summary>
                private void Fill(out DequeBuffer<KeyValuePair<IResourceFieldDefinition, ResourceFieldValueFilter>> target, IResourceFieldsFilter source)
                {
                    target = new DequeBuffer<KeyValuePair<IResourceFieldDefinition, ResourceFieldValueFilter>>(source.Count);
                    foreach (var pair in source)
                    {
                        if (pair.Value.IsAny)
                            continue;

                        var source2 = pair.Value;
                        target.Add(KeyValuePair.Create(pair.Key, source2));
                        hashCode ^= source2.GetHashCode();
                    }
                }

                #endregion

                #region IEquatable<FilterGroupKey> Members

                /// <summary>
                /// GroupBy's default comparer uses this IEquatable implementation together with
                /// GetHashCode, so this is what decides grouping.
                /// </summary>
                public bool Equals(FilterGroupKey other)
                {
                    return ResourceFields.Equals(other.ResourceFields) && ResourceAssignmentFields.Equals(other.ResourceAssignmentFields);
                }

                #endregion

                #region Object Overrides

                public override int GetHashCode() => hashCode;

                public override bool Equals(object obj) => base.Equals(obj);

                #endregion
            }

            /// <summary>
            /// Per-assignment state for one Matches call. It is passed by ref through the whole
            /// filter tree so every node sees the values already loaded; a by-value copy would
            /// reload them in each node.
            /// </summary>
            struct FilterContext
            {
                private IResourceAssignment assignment;
                private CacheFlags flags;

                private ResourceAssignmentInfo info;
                private IBaseResource resource;
                private ResourceClass resourceClass;
                private ResourceType resourceType;

                private MapBuffer<IResourceFieldDefinition, IResourceFieldStandardValue> fieldBuffer;

                /// <summary>
                /// One bit per cached member. A separate flag is needed because a loaded value may
                /// itself be null or default and could not mark "not loaded yet".
                /// </summary>
                [Flags]
                private enum CacheFlags
                {
                    Info = 0x01,
                    Resource = 0x02,
                    ResourceClass = 0x04,
                    ResourceType = 0x08
                }

                /// <summary>
                /// Starts with no flags set and no field buffer, so nothing is read from the
                /// assignment until a filter asks for it.
                /// </summary>
                public FilterContext(IResourceAssignment assignment)
                {
                    this = default;
                    this.assignment = assignment;
                }

                public IResourceAssignment Assignment => assignment;

                /// <summary>
                /// Loaded from the assignment on first access; Resource, ResourceClass and the
                /// field readers all go through this cached copy.
                /// </summary>
                public ResourceAssignmentInfo Info
                {
                    get
                    {
                        if ((flags & CacheFlags.Info) == 0)
                        {
                            info = Assignment.Info;
                            flags |= CacheFlags.Info;
                        }
                        return info;
                    }
                }

                public IBaseResource Resource
                {
                    get
                    {
                        // Resource is cached because it is accessed several time per item
                        if ((flags & CacheFlags.Resource) == 0)
                        {
                            resource = Info.Resource;
                            flags |= CacheFlags.Resource;
                        }
                        return resource;
                    }
                }

                public ResourceClass ResourceClass
                {
                    get
                    {
                        // Resource class is accessed for each group of items so we cache it
                        if ((flags & CacheFlags.ResourceClass) == 0)
                        {
                            resourceClass = Info.ResourceClass;
                            flags |= CacheFlags.ResourceClass;
                        }
                        return resourceClass;
                    }
                }

                /// <summary>
                /// Derived from Resource, so reading the type also loads and caches the resource
                /// and the info.
                /// </summary>
                public ResourceType ResourceType
                {
                    get
                    {
                        // Resource & type are accessed for each group of items so we cache it
                        if ((flags & CacheFlags.ResourceType) == 0)
                        {
                            resourceType = Resource.Type;
                            flags |= CacheFlags.ResourceType;
                        }
                        return resourceType;
                    }
                }

                /// <summary>
                /// Reads the value through GetResourceField on the info; the assignment-level
                /// variant below differs only in using GetField.
                /// </summary>
                public IResourceFieldStandardValue ResourceField(IResourceFieldDefinition field)
                {
                    return GetValue(field, (target, index) => target.GetResourceField(index));
                }

                public IResourceFieldStandardValue ResourceAssignmentField(IResourceFieldDefinition field)
                {
                    return GetValue(field, (target, index) => target.GetField(index));
                }

                /// <summary>
                /// A null KeyComparer marks a buffer not yet created, so the map is allocated only
                /// when a field filter actually runs. Each field is read once per context; an
                /// inaccessible field is cached as null and passed to the match function as such.
                /// </summary>
                private IResourceFieldStandardValue GetValue(IResourceFieldDefinition field, Func<ResourceAssignmentInfo, int, IResourceFieldStandardValue> valueReader)
                {
                    if (fieldBuffer.KeyComparer == null)
                        fieldBuffer = new MapBuffer<IResourceFieldDefinition, IResourceFieldStandardValue>(0);

                    if (!fieldBuffer.TryGetValue(field, out var value))
                        fieldBuffer.Add(field, value = field.IsAccessible() ? valueReader(Info, field.Position) : null);

                    return value;
                }
            }

            /// <summary>
            /// Immutable predicate nodes. The shared Any and None instances are compared by
            /// reference, which lets the factories below fold constant branches away.
            /// </summary>
            abstract class Filter
            {
                public static readonly Filter Any = new AnyFilter();
                public static readonly Filter None = new NoneFilter();

                public abstract bool Matches(ref FilterContext context);

                #region Nested Classes

                sealed class ResourceFilter : Filter
                {
                    public IBaseResource value;

                    public override bool Matches(ref FilterContext context)
                    {
                        return context.Resource == value;
                    }
                }

                sealed class ResourceSetFilter : Filter
                {
                    public SetBuffer<IBaseResource> valueSet;

                    public override bool Matches(ref FilterContext context)
                    {
                        return valueSet.Contains(context.Resource);
                    }
                }

                sealed class ResourceClassFilter : Filter
                {
                    public ResourceClass value;

                    public override bool Matches(ref FilterContext context)
                    {
                        return context.ResourceClass == value;
                    }
                }

                sealed class ResourceClassSetFilter : Filter
                {
                    public SetBuffer<ResourceClass> valueSet;

                    public override bool Matches(ref FilterContext context)
                    {
                        return valueSet.Contains(context.ResourceClass);
                    }
                }

                sealed class ResourceTypeFilter : Filter
                {
                    public ResourceType value;

                    public override bool Matches(ref FilterContext context)
                    {
                        return context.ResourceType == value;
                    }
                }

                sealed class ResourceTypeSetFilter : Filter
                {
                    public SetBuffer<ResourceType> valueSet;

                    public override bool Matches(ref FilterContext context)
                    {
                        return valueSet.Contains(context.ResourceType);
                    }
                }

                sealed class ResourceFieldFilter : Filter
                {
                    private readonly IResourceFieldDefinition field;
                    private readonly Func<IResourceFieldStandardValue, bool> matchFunc;

                    public ResourceFieldFilter(IResourceFieldDefinition field, ResourceFieldValueFilter value)
                    {
                        this.field = field;
                        matchFunc = value.CreateMatchFunc();
                    }

                    public override bool Matches(ref FilterContext context) => matchFunc(context.ResourceField(field));
                }

                sealed class ResourceAssignmentFieldFilter : Filter
                {
                    private readonly IResourceFieldDefinition field;
                    private readonly Func<IResourceFieldStandardValue, bool> matchFunc;

                    public ResourceAssignmentFieldFilter(IResourceFieldDefinition field, ResourceFieldValueFilter value)
                    {
                        this.field = field;
                        matchFunc = value.CreateMatchFunc();
                    }

                    public override bool Matches(ref FilterContext context) => matchFunc(context.ResourceAssignmentField(field));
                }

                /// <summary>
                /// Limits group-derived assignments to groups computed earlier; sources that are
                /// not group assignments always pass. Example with this definition at priority 2,
                /// order 5: a group at priority 1, order 9 passes; priority 2, order 3 passes;
                /// priority 3 fails; the definition itself fails.
                /// </summary>
                sealed class CalculationOrderFilter : Filter
                {
                    public IResourceGroupAssignmentDefinition source;

                    public override bool Matches(ref FilterContext context)
                    {
                        var sourceAssignment = context.Assignment.Source as IResourceGroupAssignment;
                        if (sourceAssignment == null)
                            return true;

                        var definition = sourceAssignment.Source;
                        if (definition == source)
                            return false;

                        var priority1 = definition.CalculationPriority;
                        var priority2 = source.CalculationPriority;
                        return priority1 < priority2 || (priority1 == priority2 && definition.CalculationOrder < source.CalculationOrder);
                    }
                }

                /// <summary>
                /// Allocations pass only when positioned before groups; any other source passes.
                /// </summary>
                sealed class ResourceAllocationFilter : Filter
                {
                    private ResourceAllocationFilter()
                    {
                    }

                    public override bool Matches(ref FilterContext context)
                    {
                        if (!(context.Assignment.Source is ResourceAllocation source))
                            return true;

                        return source.DataBuffer.Position == ResourceAllocationPosition.BeforeGroups;
                    }

                    public static readonly ResourceAllocationFilter Instance = new ResourceAllocationFilter();
                }

                /// <summary>
                /// The &amp;&amp; short-circuit means the right side, and any context values it
                /// alone would load, is skipped when the left side fails.
                /// </summary>
                sealed class AndFilter : Filter
                {
                    public Filter left;
                    public Filter right;

                    public override bool Matches(ref FilterContext context)
                    {
                        return left.Matches(ref context) && right.Matches(ref context);
                    }
                }

                /// <summary>
                /// The || short-circuit skips the right side once the left side matches.
                /// </summary>
                sealed class OrFilter : Filter
                {
                    public Filter left;
                    public Filter right;

                    public override bool Matches(ref FilterContext context)
                    {
                        return left.Matches(ref context) || right.Matches(ref context);
                    }
                }

                sealed class NotFilter : Filter
                {
                    public Filter source;

                    public override bool Matches(ref FilterContext context)
                    {
                        return !source.Matches(ref context);
                    }
                }

                sealed class AnyFilter : Filter
                {
                    public override bool Matches(ref FilterContext context)
                    {
                        return true;
                    }
                }

                sealed class NoneFilter : Filter
                {
                    public override bool Matches(ref FilterContext context)
                    {
                        return false;
                    }
                }

                #endregion

                #region Filter Factory

                /// <summary>
                /// Returns the shared instance, since this filter has no state.
                /// </summary>
                public static Filter ResourceAllocation() => ResourceAllocationFilter.Instance;

                public static Filter CalculationOrder(IResourceGroupAssignmentDefinition source) => new CalculationOrderFilter
                {
                    source = source
                };

                public static Filter Resource(IBaseResource value) => new ResourceFilter
                {
                    value = value
                };

                /// <summary>
                /// Two or more values use a set lookup; a single value uses a plain equality filter
                /// built from element 0. CreateFilter calls this only with non-empty sets.
                /// </summary>
                public static Filter Resource(SetBuffer<IBaseResource> valueSet)
                {
                    if (valueSet.Count >= 2)
                        return new ResourceSetFilter { valueSet = valueSet };

                    return Resource(valueSet.GetAt(0));
                }

                public static Filter ResourceClass(ResourceClass value) => new ResourceClassFilter
                {
                    value = value
                };

                public static Filter ResourceClass(SetBuffer<ResourceClass> valueSet)
                {
                    if (valueSet.Count >= 2)
                        return new ResourceClassSetFilter { valueSet = valueSet };

                    return ResourceClass(valueSet.GetAt(0));
                }

                public static Filter ResourceType(ResourceType value) => new ResourceTypeFilter
                {
                    value = value
                };

                public static Filter ResourceType(SetBuffer<ResourceType> valueSet)
                {
                    if (valueSet.Count >= 2)
                        return new ResourceTypeSetFilter { valueSet = valueSet };

                    return ResourceType(valueSet.GetAt(0));
                }

                public static Filter ResourceField(IResourceFieldDefinition field, ResourceFieldValueFilter value)
                {
                    return new ResourceFieldFilter(field, value);
                }

                public static Filter ResourceAssignmentField(IResourceFieldDefinition field, ResourceFieldValueFilter value)
                {
                    return new ResourceAssignmentFieldFilter(field, value);
                }

                /// <summary>
                /// None absorbs and Any is the identity, so And(Any, X) returns X itself with no
                /// allocation, and And(None, X) returns None.
                /// </summary>
                public static Filter And(Filter left, Filter right)
                {
                    if (left == None || right == None)
                        return None;

                    if (left == Any)
                        return right;

                    if (right == Any)
                        return left;

                    return new AndFilter
                    {
                        left = left,
                        right = right
                    };
                }

                /// <summary>
                /// Any absorbs and None is the identity; CreateFilter depends on this when it
                /// starts from None and ORs in each part.
                /// </summary>
                public static Filter Or(Filter left, Filter right)
                {
                    if (left == Any || right == Any)
                        return Any;

                    if (left == None)
                        return right;

                    if (right == None)
                        return left;

                    return new OrFilter
                    {
                        left = left,
                        right = right
                    };
                }

                /// <summary>
                /// Constant inputs flip to the other constant, which keeps the identity checks in
                /// Create and And working.
                /// </summary>
                public static Filter Not(Filter source)
                {
                    if (source == Any)
                        return None;

                    if (source == None)
                        return Any;

                    return new NotFilter
                    {
                        source = source
                    };
                }

                #endregion
            }

            private Filter filter;

            #region Construction

            private BaseFilter()
            {
            }

            /// <summary>
            /// No exclude items: the include filter alone. Only exclude items: everything not
            /// excluded matches. Both: not excluded and included. Neither: the shared None
            /// instance, so an empty collection matches nothing.
            /// </summary>
            public static BaseFilter Create(ResourceGroupAssignmentBaseFilterItemCollection source)
            {
                var includedFilter = CreateFilter(from item in source.items where item.Action.IsInclude() select item);
                var excludedFilter = CreateFilter(from item in source.items where item.Action.IsExclude() select item);

                Filter filter;
                if (excludedFilter == Filter.None) filter = includedFilter;
                else if (includedFilter == Filter.None) filter = Filter.Not(excludedFilter);
                else filter = Filter.And(Filter.Not(excludedFilter), includedFilter);

                if (filter == Filter.None)
                    return None;

                // The ordering checks are added when the parent is not a ResourceGroupAssignment
                // or its task is Regular; for other task types only the item criteria apply.
                var assignment = source.Parent as ResourceGroupAssignment;
                if (assignment == null || assignment.Parent.Type == TaskType.Regular)
                {
                    // Applied in two steps so the final tree tests allocation position first, then
                    // calculation order, then the item criteria.
                    filter = Filter.And(Filter.CalculationOrder(source.Parent), filter);
                    filter = Filter.And(Filter.ResourceAllocation(), filter);
                }

                return new BaseFilter { filter = filter };
            }

            /// <summary>
            /// Items with the same field criteria are merged: their resource, class and type
            /// alternatives are ORed, the result is ANDed with all the field criteria, and the
            /// groups are ORed together. Example: A (type T1, field F=x), B (resource R, F=x) and C
            /// (class K, no field) give ((Type T1 or Resource R) and F=x) or Class K.
            /// </summary>
            private static Filter CreateFilter(IEnumerable<ResourceGroupAssignmentBaseFilterItem> source)
            {
                var result = Filter.None;
                foreach (var group in source.GroupBy(item => new FilterGroupKey(item)))
                {
                    var resourceSet = new SetBuffer<IBaseResource>(0);
                    var resourceClassSet = new SetBuffer<ResourceClass>(0);
                    var resourceTypeSet = new SetBuffer<ResourceType>(0);

                    // Resource filters
                    var filter1 = Filter.None;
                    foreach (var item in group)
                    {
                        var category = item.Category;
                        if (category.IsType())
                        {
                            resourceTypeSet.Put(item.ResourceType);
                            continue;
                        }
                        if (category.IsClass())
                        {
                            resourceClassSet.Put(item.ResourceClass);
                            continue;
                        }

                        // A non-type, non-class item whose resource is Any makes the group's
                        // resource part Any and stops the loop; type and class values collected
                        // before it are then dropped by the check below.
                        var value1 = item.Resource;
                        if (value1.IsAny)
                        {
                            filter1 = Filter.Any; // (resourceType or resourceClass or resourceField or resourceAssignmentField) && Any is satisfied with Any
                            break;
                        }

                        resourceSet.Put(value1.Value);
                    }

                    // Because filter1 starts as None, the first non-empty set becomes the filter
                    // itself, and later sets are ORed on in the order type, resource, class.
                    if (!ReferenceEquals(filter1, Filter.Any))
                    {
                        if (resourceTypeSet.Count != 0)
                            filter1 = Filter.Or(filter1, Filter.ResourceType(resourceTypeSet));
                        if (resourceSet.Count != 0)
                            filter1 = Filter.Or(filter1, Filter.Resource(resourceSet));
                        if (resourceClassSet.Count != 0)
                            filter1 = Filter.Or(filter1, Filter.ResourceClass(resourceClassSet));
                    }

                    // Field filters
                    var filter2 = Filter.Any;
                    // filter2 starts at Any, so a group with no field criteria reduces to filter1
                    // alone.
                    var keys = group.Key;

                    foreach (var field in keys.ResourceFields)
                        filter2 = Filter.And(filter2, Filter.ResourceField(field.Key, field.Value));

                    foreach (var field in keys.ResourceAssignmentFields)
                        filter2 = Filter.And(filter2, Filter.ResourceAssignmentField(field.Key, field.Value));

                    // Once the accumulated result is Any, ORing in more groups cannot change it,
                    // so the remaining groups are skipped.
                    result = Filter.Or(result, Filter.And(filter1, filter2));
                    if (ReferenceEquals(result, Filter.Any))
                        break;
                }
                return result;
            }

            #endregion

            #region Matching

            /// <summary>
            /// False only for the None instance; Create sets a non-null filter on every other path.
            /// </summary>
            public bool CanMatch => filter != null;

            /// <summary>
            /// Before the tree runs, assignments with inaccessible info or no resource are
            /// rejected. Both values stay cached in the context, so the filters that read them do
            /// not load them again.
            /// </summary>
            public bool Matches(IResourceAssignment source)
            {
                if (filter == null)
                    return false;

                var context = new FilterContext(source);

                var info = context.Info;
                if (!info.IsAccessible())
                    return false;

                var resource = context.Resource;
                if (resource == null)
                    return false;

                return filter.Matches(ref context);
            }
            #endregion
        }
    }
}
