/*
 * Describes the Proposal's pricing, calendar, workflow and task-option settings as property
 * descriptors. Each descriptor is one shared instance, built once in a static field behind a
 * private constructor. Each maps one field of the proposal's dataBuffer through CoreGetValue and
 * CoreSetValue and names the SecurityTarget that guards it. Several descriptors read fields that
 * other descriptors write. ScheduledRateTable decides whether the discount and decimals are
 * defined and clears them when removed, DirectRateTable makes the autogroup and allocation flags
 * read-only when absent, EnableWorkflow gates notifications, and EnableActivities gates the
 * labor-only option. Validation runs in EnsureValidValue, and the override cleanup for a
 * rate-table change runs in OnSetValueRequest.
 */
namespace VALNOTEC.ProPricer.Model
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using VALNOTEC.Core;
    using VALNOTEC.Core.Collections;
    using VALNOTEC.ProPricer.Data;
    using VALNOTEC.ProPricer.Data.Core;
    using VALNOTEC.ProPricer.Data.Core.DTO;
    using VALNOTEC.ProPricer.Model;
    using VALNOTEC.ProPricer.Model.Core;
    using VALNOTEC.ProPricer.Model.General;
    using VALNOTEC.ProPricer.Model.Operations;

    public sealed partial class Proposal
    {
        public new abstract partial class Properties : BusinessObject.Properties
        {
            public sealed partial class ResourceSetTableProperty : BOReferencePropertyDescriptor<Proposal, ResourceSetTable>
            {
                /// <summary>
                /// Rejects a resource set table that doesn't cover every resource set used by the
                /// proposal's task assignments. The base checks run first so that their errors win.
                /// </summary>
                protected override void EnsureValidValue(Proposal component, BOPropertyValue<ResourceSetTable> value)
                {
                    base.EnsureValidValue(component, value);

                    // The coverage check only applies once the proposal already holds a table.
                    // While the stored table is null, any value is accepted here, including
                    // another null.
                    if (component.dataBuffer.ResourceSetTable == null)
                    {
                        return;
                    }

                    var valueOrDefault = value.Value;

                    // Clearing the table is refused as long as any task assignment still uses a
                    // resource set. The message names the first set the query yields. With no
                    // assignments, clearing is allowed.
                    if (valueOrDefault == null)
                    {
                        var resourceSet = GetUsedResourceSets(component)
                            .FirstOrDefault();

                        if (resourceSet != null)
                        {
                            throw new BOPropertyException(component, this, string.Format(CultureInfo.CurrentCulture, BOPropertyExceptionMessage.ResourceSetTableCannotBeBlank, resourceSet.Name));
                        }

                        return;
                    }

                    // The table's resource sets are loaded lazily, on the first used set only. The
                    // table is never opened when nothing is assigned, and it is opened at most
                    // once per validation.
                    var tableResourceSets = default(SetBuffer<ResourceSet>);
                    var tableResourceSetsChecked = false;

                    // Example: the tasks use sets {A, B} and the new table holds only {A}. The
                    // first pass opens the table, builds {A} and accepts A. The second pass finds
                    // no B and throws, naming B.
                    foreach (var resourceSet in GetUsedResourceSets(component))
                    {
                        if (!tableResourceSetsChecked)
                        {
                            // Elements is read only between Open and Close. The finally block
                            // closes the table even when building the set throws. In that case the
                            // flag stays false and the exception leaves the loop.
                            valueOrDefault.Open();

                            try
                            {
                                // Elements are collapsed into a set of their ResourceSet values,
                                // so repeated entries count once and each Contains check is a set
                                // lookup.
                                tableResourceSets = valueOrDefault.Elements.items.Select(_ => _.ResourceSet).ToSetBuffer();
                                tableResourceSetsChecked = true;
                            }
                            finally
                            {
                                valueOrDefault.Close();
                            }
                        }

                        if (!tableResourceSets.Contains(resourceSet))
                        {
                            throw new BOPropertyException(component, this, string.Format(CultureInfo.CurrentCulture, BOPropertyExceptionMessage.ResourceSetTableNotEquivalent, resourceSet.Name));
                        }
                    }
                }
                
                /// <summary>
                /// Returns the stored table reference. An unset field comes back through
                /// BOPropertyValue's conversion from the field.
                /// </summary>
                protected override BOPropertyValue<ResourceSetTable> CoreGetValue(Proposal component)
                {
                    return component.dataBuffer.ResourceSetTable;
                }

                /// <summary>
                /// Stores the value as given. Coverage and the blank check live in
                /// EnsureValidValue.
                /// </summary>
                protected override void CoreSetValue(Proposal component, BOPropertyValue<ResourceSetTable> value)
                {
                    component.dataBuffer.ResourceSetTable = value.Value;
                }

                /// <summary>
                /// Edits to this table fall under the pricing-info permission, like the
                /// scheduled-rate descriptors below.
                /// </summary>
                protected sealed override SecurityTarget GetSecurityTarget()
                {
                    return SecurityTarget.Proposal_PricingInfo;
                }

                /// <summary>
                /// Flattens the resource-set assignments of all tasks into their distinct resource
                /// sets. The query is deferred, so each enumeration reads the current tasks.
                /// FirstOrDefault stops at the first match instead of scanning everything.
                /// </summary>
                private static IEnumerable<ResourceSet> GetUsedResourceSets(Proposal target)
                {
                    return target
                        .Tasks
                        .ItemsCore()
                        .ResourceSetAssignments()
                        .GetAll()
                        .Select(_ => _.ResourceSet)
                        .Distinct();
                }
                /// <summary>
                /// The one instance of this descriptor, created when the type is first initialized.
                /// </summary>
                private static readonly ResourceSetTableProperty sharedDescriptor = new ResourceSetTableProperty();
            }

            public sealed class ScheduledRateTableProperty : BOReferencePropertyDescriptor<Proposal, ScheduledRateTable>
            {
                /// <summary>
                /// Hands out the single shared instance. The private constructor below keeps it the
                /// only one.
                /// </summary>
                [DebuggerStepThrough]
                public static ScheduledRateTableProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private ScheduledRateTableProperty() : base(PropertyIds.ScheduledRateTable)
                {
                }

                /// <summary>
                /// Declares Master1 as this property's core data flags, the same value
                /// CalendarProperty uses.
                /// </summary>
                protected override CoreDataFlags CoreDataAvailableFlags => CoreDataFlags.Master1;

                protected override BOPropertyValue<ScheduledRateTable> CoreGetValue(Proposal component)
                {
                    return component.dataBuffer.ScheduledRateTable;
                }

                /// <summary>
                /// Removing the table also nulls the discount and decimals, so no stale values
                /// remain while those two report undefined. Example: table T with discount 0.1 and
                /// decimals 2, then set to no value; both fields become null, and they are not
                /// restored if a table is set again.
                /// </summary>
                protected override void CoreSetValue(Proposal component, BOPropertyValue<ScheduledRateTable> value)
                {
                    component.dataBuffer.ScheduledRateTable = value.Value;

                    if (!value.HasValue)
                    {
                        component.dataBuffer.ScheduledRateDiscount = null;
                        component.dataBuffer.ScheduledRateDecimals = null;
                    }
                }

                /// <summary>
                /// For an existing proposal, removes rate overrides that a table change leaves
                /// stale. The old table comes from OriginalDataBuffer, so the comparison is against
                /// the table as loaded and not against an earlier edit in the same session. New
                /// proposals skip this step entirely.
                /// </summary>
                protected override void OnSetValueRequest(Proposal component, BOPropertyValue<ScheduledRateTable> value)
                {
                    base.OnSetValueRequest(component, value);

                    if (component.IsNew())
                    {
                        return;
                    }

                    // The OpenScope keeps the new table open while the override helpers run, and
                    // its disposal at the end of the using block undoes the open.
                    using (var open = new OpenScope())
                    {
                        var oldRateTable = component.EditContext.OriginalDataBuffer.ScheduledRateTable;
                        var newRateTable = value.GetValueOrDefault();

                        if (newRateTable != null)
                        {
                            open.Open(newRateTable);
                        }

                        // The object cast makes this a reference comparison. There are four cases.
                        // No original table: nothing happens. The same instance: nothing happens.
                        // The table is removed: all scheduled rate table overrides are removed. A
                        // different table: only the overrides the helper finds against the new
                        // table are removed.
                        if (!component.IsNew() && oldRateTable != null && (object)oldRateTable != newRateTable)
                        {
                            if (newRateTable == null)
                            {
                                RemoveOverridesHelper.RemoveScheduledRateTableOverrides(component);
                            }
                            else
                            {
                                RemoveOverridesHelper.RemoveScheduledRateOverrides(component, newRateTable);
                            }
                        }
                    }
                }

                protected sealed override SecurityTarget GetSecurityTarget()
                {
                    return SecurityTarget.Proposal_PricingInfo;
                }

                private static readonly ScheduledRateTableProperty sharedDescriptor = new ScheduledRateTableProperty();
            }

            public sealed class ScheduledRateDiscountProperty : BODecimalPropertyDescriptor<Proposal>
            {
                [DebuggerStepThrough]
                public static ScheduledRateDiscountProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private ScheduledRateDiscountProperty() : base(PropertyIds.Discount)
                {
                }

                /// <summary>
                /// Works with the per-proposal overload below, which decides whether the discount
                /// is undefined for a given proposal.
                /// </summary>
                protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(true);
                }

                /// <summary>
                /// The discount only means something alongside a scheduled rate table. Without one,
                /// it reports undefined, and the table setter has already nulled it.
                /// </summary>
                protected override bool CoreIsUndefined(Proposal component)
                {
                    return component.dataBuffer.ScheduledRateTable == null;
                }

                /// <summary>
                /// Accepts 0 through 1 with both ends allowed. Example: 0, 0.125 and 1 pass, while
                /// -0.01 and 1.5 fall outside the range.
                /// </summary>
                protected override ValueRange<double> CoreGetRange(IComponentContext context)
                {
                    return Range(0, 1, RangeBounds.Inclusive);
                }

                /// <summary>
                /// Reports a precision of 6 for this decimal property.
                /// </summary>
                protected override int? CoreGetPrecision(IComponentContext context)
                {
                    return 6;
                }
                
                protected override BOPropertyValue<double> CoreGetValue(Proposal component)
                {
                    // The field is nullable. A null field becomes a property value with no value,
                    // so an unset discount reads as empty rather than 0.
                    return BOPropertyValue.ToPropertyValue(component.dataBuffer.ScheduledRateDiscount);
                }

                protected override void CoreSetValue(Proposal component, BOPropertyValue<double> value)
                {
                    // Converts back the other way: a value-less property value is stored as null.
                    component.dataBuffer.ScheduledRateDiscount = BOPropertyValue.ToNullable(value);
                }

                protected sealed override SecurityTarget GetSecurityTarget()
                {
                    return SecurityTarget.Proposal_PricingInfo;
                }

                private static readonly ScheduledRateDiscountProperty sharedDescriptor = new ScheduledRateDiscountProperty();
            }

            public sealed class ScheduledRateDecimalsProperty : BOIntegerPropertyDescriptor<Proposal, byte>
            {
                [DebuggerStepThrough]
                public static ScheduledRateDecimalsProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private ScheduledRateDecimalsProperty() : base(PropertyIds.ScheduledRateDecimals)
                {
                }

                /// <summary>
                /// Works with the per-proposal overload below, which decides whether the decimals
                /// setting is undefined.
                /// </summary>
                protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(true);
                }

                /// <summary>
                /// Undefined under the same condition as the discount: there is no scheduled rate
                /// table.
                /// </summary>
                protected override bool CoreIsUndefined(Proposal component)
                {
                    return component.dataBuffer.ScheduledRateTable == null;
                }

                protected override ValueRange<byte> CoreGetRange(IComponentContext context)
                {
                    // Byte range 0 through 6 inclusive. For example, 6 is accepted and 7 is not.
                    return Range((byte)0, (byte)6, RangeBounds.Inclusive);
                }
                
                protected override BOPropertyValue<byte> CoreGetValue(Proposal component)
                {
                    // The nullable byte field maps to an empty property value when unset.
                    return BOPropertyValue.ToPropertyValue(component.dataBuffer.ScheduledRateDecimals);
                }

                protected override void CoreSetValue(Proposal component, BOPropertyValue<byte> value)
                {
                    component.dataBuffer.ScheduledRateDecimals = BOPropertyValue.ToNullable(value);
                }

                protected sealed override SecurityTarget GetSecurityTarget()
                {
                    return SecurityTarget.Proposal_PricingInfo;
                }

                private static readonly ScheduledRateDecimalsProperty sharedDescriptor = new ScheduledRateDecimalsProperty();
            }

            public sealed class CalendarProperty : BOCalendarPropertyDescriptor<Proposal>
            {
                public static CalendarProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                /// <summary>
                /// The base receives null where the other descriptors pass a PropertyIds entry.
                /// </summary>
                private CalendarProperty() : base(null)
                {
                }

                /// <summary>
                /// Sealed here so derived types can't change the Master1 flags.
                /// </summary>
                protected sealed override CoreDataFlags CoreDataAvailableFlags => CoreDataFlags.Master1;

                protected override BOPropertyValue<AccountingCalendar> CoreGetValue(Proposal component)
                {
                    return component.dataBuffer.Calendar;
                }

                protected override void CoreSetValue(Proposal component, BOPropertyValue<AccountingCalendar> value)
                {
                    component.dataBuffer.Calendar = value.Value;
                }

                protected sealed override SecurityTarget GetSecurityTarget()
                {
                    // The calendar is guarded by its own calendar-info permission rather than the
                    // pricing one.
                    return SecurityTarget.Proposal_CalendarInfo;
                }

                private static readonly CalendarProperty sharedDescriptor = new CalendarProperty();
            }

            public sealed class ApplyAutogroupsProperty : BOBooleanPropertyDescriptor<Proposal>
            {
                public static ApplyAutogroupsProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private ApplyAutogroupsProperty() : base(PropertyIds.ApplyAutogroups)
                {
                }

                /// <summary>
                /// Paired with the per-proposal overload below, which decides read-only per
                /// proposal.
                /// </summary>
                protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(true);
                }

                /// <summary>
                /// Autogroups can only be toggled while the proposal has a direct rate table.
                /// Without one, the flag is read-only.
                /// </summary>
                protected override bool CoreIsReadOnly(Proposal component)
                {
                    return component.dataBuffer.DirectRateTable == null;
                }

                protected override BOPropertyValue<bool> CoreGetValue(Proposal component)
                {
                    return component.dataBuffer.ApplyAutogroups;
                }

                /// <summary>
                /// Only a switch from false to true runs the activation check. Setting true again,
                /// or switching off, skips it.
                /// </summary>
                protected override void CoreSetValue(Proposal component, BOPropertyValue<bool> value)
                {
                    if (!component.dataBuffer.ApplyAutogroups && value.Value)
                    {
                        // The check runs before the field is written. If it throws, the stored
                        // flag stays false.
                        component.Autogroups.EnsureCanActivate();
                    }

                    component.dataBuffer.ApplyAutogroups = value.Value;
                }

                protected sealed override SecurityTarget GetSecurityTarget()
                {
                    return SecurityTarget.Proposal_CerInfo;
                }

                private static readonly ApplyAutogroupsProperty sharedDescriptor = new ApplyAutogroupsProperty();
            }

            public sealed class ApplyResourceAllocationsProperty : BOBooleanPropertyDescriptor<Proposal>
            {
                public static ApplyResourceAllocationsProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private ApplyResourceAllocationsProperty() : base(PropertyIds.ApplyResourceAllocations)
                {
                }

                /// <summary>
                /// Paired with the per-proposal overload below, which makes the flag read-only per
                /// proposal.
                /// </summary>
                protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(true);
                }

                /// <summary>
                /// The same gate as ApplyAutogroups: without a direct rate table, allocations can't
                /// be toggled.
                /// </summary>
                protected override bool CoreIsReadOnly(Proposal component)
                {
                    return component.dataBuffer.DirectRateTable == null;
                }

                protected override BOPropertyValue<bool> CoreGetValue(Proposal component)
                {
                    return component.dataBuffer.ApplyResourceAllocations;
                }

                protected override void CoreSetValue(Proposal component, BOPropertyValue<bool> value)
                {
                    // Unlike ApplyAutogroups, turning allocations on runs no activation check.
                    component.dataBuffer.ApplyResourceAllocations = value.Value;
                }

                protected sealed override SecurityTarget GetSecurityTarget()
                {
                    return SecurityTarget.Proposal_ResourceAllocationInfo;
                }

                private static readonly ApplyResourceAllocationsProperty sharedDescriptor = new ApplyResourceAllocationsProperty();
            }

            public sealed class ApplyTaskSecurityProperty : BOBooleanPropertyDescriptor<Proposal>
            {
                public static ApplyTaskSecurityProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private ApplyTaskSecurityProperty() : base(PropertyIds.ApplyTaskSecurity)
                {
                }

                /// <summary>
                /// A plain flag with no read-only, undefined or validation rules in this
                /// descriptor.
                /// </summary>
                protected override BOPropertyValue<bool> CoreGetValue(Proposal component)
                {
                    return component.dataBuffer.ApplyTaskSecurity;
                }

                protected override void CoreSetValue(Proposal component, BOPropertyValue<bool> value)
                {
                    component.dataBuffer.ApplyTaskSecurity = value.Value;
                }

                /// <summary>
                /// This override is not sealed, unlike most of the others in this set.
                /// </summary>
                protected override SecurityTarget GetSecurityTarget()
                {
                    return SecurityTarget.Proposal_TaskPermissionInfo;
                }

                private static readonly ApplyTaskSecurityProperty sharedDescriptor = new ApplyTaskSecurityProperty();
            }

            public sealed class EnableActivitiesProperty : BOBooleanPropertyDescriptor<Proposal>
            {
                public static EnableActivitiesProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private EnableActivitiesProperty() : base(PropertyIds.EnableActivities)
                {
                }

                protected override BOPropertyValue<bool> CoreGetValue(Proposal component)
                {
                    return component.dataBuffer.EnableActivities;
                }

                protected override void CoreSetValue(Proposal component, BOPropertyValue<bool> value)
                {
                    component.dataBuffer.EnableActivities = value.Value;
                }

                /// <summary>
                /// Turning activities on is always allowed. Turning them off is refused while any
                /// task still has an activity. Example: with one activity present, false throws
                /// Proposal_CannotDisableActivities; after that activity is removed, false is
                /// accepted.
                /// </summary>
                protected override void EnsureValidValue(Proposal component, BOPropertyValue<bool> value)
                {
                    base.EnsureValidValue(component, value);

                    if (value.Value)
                    {
                        return;
                    }

                    // The check scans activities across all task items, and Any stops at the first
                    // one found.
                    if (component.Tasks.items.Activities().Any())
                    {
                        throw BOPropertyExceptions.InvalidValue(component, this, value.Value,
                            BOPropertyExceptionMessage.Proposal_CannotDisableActivities, false);
                    }
                }

                protected override SecurityTarget GetSecurityTarget()
                {
                    return SecurityTarget.Proposal_TaskInputInfo;
                }

                private static readonly EnableActivitiesProperty sharedDescriptor = new EnableActivitiesProperty();
            }

            public sealed class EnableWorkflowProperty : BOBooleanPropertyDescriptor<Proposal>
            {
                public static EnableWorkflowProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private EnableWorkflowProperty() : base(PropertyIds.EnableWorkflow)
                {
                }

                /// <summary>
                /// EnableWorkflow also decides whether the notifications flag below is defined.
                /// </summary>
                protected override BOPropertyValue<bool> CoreGetValue(Proposal component)
                {
                    return component.dataBuffer.EnableWorkflow;
                }

                /// <summary>
                /// Turning workflow off does not clear EnableWorkflowNotifications in this setter.
                /// Only that flag's undefined state changes.
                /// </summary>
                protected override void CoreSetValue(Proposal component, BOPropertyValue<bool> value)
                {
                    component.dataBuffer.EnableWorkflow = value.Value;
                }

                protected sealed override SecurityTarget GetSecurityTarget()
                {
                    return SecurityTarget.Proposal_WorkflowInfo;
                }

                private static readonly EnableWorkflowProperty sharedDescriptor = new EnableWorkflowProperty();
            }

            public sealed class EnableWorkflowNotificationsProperty : BOBooleanPropertyDescriptor<Proposal>
            {
                public static EnableWorkflowNotificationsProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private EnableWorkflowNotificationsProperty() : base(PropertyIds.EnableWorkflowNotifications)
                {
                }

                /// <summary>
                /// Paired with the per-proposal overload below, which decides undefinedness from
                /// the workflow flag.
                /// </summary>
                protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(true);
                }

                protected override bool CoreIsUndefined(Proposal component)
                {
                    // Notifications are reported undefined whenever workflow is off, whatever
                    // value is stored.
                    return !component.dataBuffer.EnableWorkflow;
                }

                protected override BOPropertyValue<bool> CoreGetValue(Proposal component)
                {
                    return component.dataBuffer.EnableWorkflowNotifications;
                }

                protected override void CoreSetValue(Proposal component, BOPropertyValue<bool> value)
                {
                    component.dataBuffer.EnableWorkflowNotifications = value.Value;
                }

                protected sealed override SecurityTarget GetSecurityTarget()
                {
                    return SecurityTarget.Proposal_WorkflowInfo;
                }

                private static readonly EnableWorkflowNotificationsProperty sharedDescriptor = new EnableWorkflowNotificationsProperty();
            }

            public sealed class ActivitiesLimitToLaborProperty : BOBooleanPropertyDescriptor<Proposal>
            {
                public static ActivitiesLimitToLaborProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private ActivitiesLimitToLaborProperty() : base(PropertyIds.ActivitiesLimitToLabor)
                {
                }

                protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(true);
                }

                /// <summary>
                /// Limiting activities to labor can only be edited while activities are enabled.
                /// </summary>
                protected override bool CoreIsReadOnly(Proposal component)
                {
                    return !component.dataBuffer.EnableActivities;
                }

                protected override BOPropertyValue<bool> CoreGetValue(Proposal component)
                {
                    return component.dataBuffer.ActivitiesLimitToLabor;
                }

                protected override void CoreSetValue(Proposal component, BOPropertyValue<bool> value)
                {
                    component.dataBuffer.ActivitiesLimitToLabor = value.Value;
                }

                /// <summary>
                /// Switching the limit off is always allowed. Switching it on is refused if any
                /// activity resource is not of Labor type. Example: activities using one Labor
                /// resource and one non-Labor resource make true throw, while all-Labor resources
                /// pass.
                /// </summary>
                protected override void EnsureValidValue(Proposal component, BOPropertyValue<bool> value)
                {
                    base.EnsureValidValue(component, value);

                    if (!value.Value)
                    {
                        return;
                    }

                    // Any returns on the first resource whose type differs from
                    // ResourceType.Labor, so the cost depends on where the first such resource
                    // appears.
                    if (component.Tasks.items.ActivityResources().Any(r => r.Info.Resource.Type != ResourceType.Labor))
                    {
                        throw BOPropertyExceptions.InvalidValue(component, this, value.Value,
                            BOPropertyExceptionMessage.Proposal_CannotLimitActivitiesToLabor, false);
                    }
                }

                protected sealed override SecurityTarget GetSecurityTarget()
                {
                    return SecurityTarget.Proposal_TaskInputInfo;
                }

                private static readonly ActivitiesLimitToLaborProperty sharedDescriptor = new ActivitiesLimitToLaborProperty();
            }

            public sealed class FormulaDifferenceValidationProperty : BOEnumPropertyDescriptor<Proposal, FormulaDifferenceValidation>
            {
                public static FormulaDifferenceValidationProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private FormulaDifferenceValidationProperty() : base(PropertyIds.FormulaDifferenceValidation)
                {
                }

                /// <summary>
                /// Passes the stored enum straight through, with no range or read-only rules of its
                /// own.
                /// </summary>
                protected override BOPropertyValue<FormulaDifferenceValidation> CoreGetValue(Proposal component)
                {
                    return component.dataBuffer.FormulaDifferenceValidation;
                }

                protected override void CoreSetValue(Proposal component, BOPropertyValue<FormulaDifferenceValidation> value)
                {
                    component.dataBuffer.FormulaDifferenceValidation = value.Value;
                }

                protected override SecurityTarget GetSecurityTarget()
                {
                    return SecurityTarget.Proposal_TaskInputInfo;
                }

                private static readonly FormulaDifferenceValidationProperty sharedDescriptor = new FormulaDifferenceValidationProperty();
            }

            public sealed class TrackingStatusProperty : BOEnumPropertyDescriptor<Proposal, TrackingStatus>
            {
                public static TrackingStatusProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private TrackingStatusProperty() : base(PropertyIds.TrackingStatus)
                {
                }

                /// <summary>
                /// Passes the stored tracking status straight through. It is guarded by the
                /// general-info permission.
                /// </summary>
                protected override BOPropertyValue<TrackingStatus> CoreGetValue(Proposal component)
                {
                    return component.dataBuffer.TrackingStatus;
                }

                protected override void CoreSetValue(Proposal component, BOPropertyValue<TrackingStatus> value)
                {
                    component.dataBuffer.TrackingStatus = value.Value;
                }

                protected sealed override SecurityTarget GetSecurityTarget()
                {
                    return SecurityTarget.Proposal_GeneralInfo;
                }

                private static readonly TrackingStatusProperty sharedDescriptor = new TrackingStatusProperty();
            }

            public sealed class ProposalGroupingProperty : BOPlainTextPropertyDescriptor<Proposal>
            {
                [DebuggerStepThrough]
                public static ProposalGroupingProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private ProposalGroupingProperty() : base(PropertyIds.ProposalGrouping)
                {
                }

                /// <summary>
                /// Reads the grouping text exactly as stored.
                /// </summary>
                protected override BOPropertyValue<string> CoreGetValue(Proposal component)
                {
                    return component.dataBuffer.ProposalGrouping;
                }

                /// <summary>
                /// Stores the text as given. This descriptor adds no validation or trimming.
                /// </summary>
                protected override void CoreSetValue(Proposal component, BOPropertyValue<string> value)
                {
                    component.dataBuffer.ProposalGrouping = value.Value;
                }

                protected sealed override SecurityTarget GetSecurityTarget()
                {
                    return SecurityTarget.Proposal_GeneralInfo;
                }

                private static readonly ProposalGroupingProperty sharedDescriptor = new ProposalGroupingProperty();
            }

            public sealed partial class ProposalQuantityProperty : BOPlainTextPropertyDescriptor<Proposal>
            {
                [DebuggerStepThrough]
                public static ProposalQuantityProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private ProposalQuantityProperty() : base(PropertyIds.ProposalQuantity)
                {
                }

                /// <summary>
                /// Reads the quantity text exactly as stored in the buffer.
                /// </summary>
                protected override BOPropertyValue<string> CoreGetValue(Proposal component)
                {
                    return component.dataBuffer.ProposalQuantity;
                }
            }
        }
    }
}
