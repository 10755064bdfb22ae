/*
 * Describes a proposal's calendar, pricing, process-log and currency settings as property
 * descriptors, most of them held in one shared static instance. Each descriptor maps a property id
 * to a field of the proposal's data buffer through CoreGetValue and CoreSetValue, and reports a
 * security target, either calendar info or pricing info. Some check a new value in
 * EnsureValidValue before it is set, running the base checks first and then a proposal-specific
 * rule. Others base their read-only state on another buffer field. The currency descriptor does
 * the most work: before a change it checks the exchange rate table or scans every assignment for
 * conflicting rates, and it runs a currency change operation before storing the new currency.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Operations;
using System;
using System.Linq;
using Core = VALNOTEC.ProPricer.Model.Core;
using DataBuffers = VALNOTEC.ProPricer.Model.Core.DataBuffers;
using EntityModels = VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model
{
    public sealed partial class Proposal : EntityModels.NamedEntity<Workspace, ProposalCollection, Proposal, ProposalData, DataBuffers.ProposalDataBuffer, Core.BOEditContext<DataBuffers.ProposalDataBuffer>>.BMObject, IComponentContext, IFolderItem, IBusinessObject, ICoreEditableObject, ICoreObject, ICoreComponent, ITrackableComponent, ISecureComponent, IBOComponent, INameProvider, ITimescaleProvider, ITimescaledPeriodProvider, IPeriodProvider, ITimescaledConstrainingPeriodProvider, IConstrainingPeriodProvider, IAccountingHoursProvider, ICurrencyProvider, IFlexShiftTarget, IAccessTagTarget, IAccessTagNode
    {
        public abstract partial class Properties : General.BusinessObject.Properties
        {
            #region FiscalYearStartMonthProperty
            public sealed partial class FiscalYearStartMonthProperty : Core.BOIntegerPropertyDescriptor<Proposal, byte>
            {
                /// <summary>
                /// The start month is stored as a byte in the buffer and handed back with no
                /// conversion.
                /// </summary>
                protected override BOPropertyValue<byte> CoreGetValue(Proposal component) { return component.dataBuffer.FiscalYearStart; }

                /// <summary>
                /// The base checks run first, so a value they reject never reaches the proposal's
                /// own rule. An exception from either check stops the set before CoreSetValue runs.
                /// </summary>
                protected override void EnsureValidValue(Proposal component, BOPropertyValue<byte> value)
                {
                    base.EnsureValidValue(component, value);
                    // The proposal decides whether its current content allows a different start
                    // month. It throws instead of returning a flag.
                    component.EnsureCanChangeFiscalYearStartMonth(value.Value);
                }
                /// <summary>
                /// The change goes through a proposal method instead of a direct buffer write, so
                /// the proposal controls how the stored start month is updated.
                /// </summary>
                protected override void CoreSetValue(Proposal component, BOPropertyValue<byte> value) { component.SetFiscalYearStartMonth(value.Value); }

                /// <summary>
                /// Both fiscal settings and every base date share the calendar-info security
                /// target, so one permission covers them together.
                /// </summary>
                protected override SecurityTarget GetSecurityTarget() => SecurityTarget.Proposal_CalendarInfo;

                private static readonly FiscalYearStartMonthProperty sharedDescriptor = new FiscalYearStartMonthProperty();
            }
            #endregion

            #region FiscalYearDefinitionProperty
            /// <summary>
            /// The fiscal year definition is an enum whose editability depends on the stored start
            /// month.
            /// </summary>
            public sealed class FiscalYearDefinitionProperty : Core.BOEnumPropertyDescriptor<Proposal, Data.FiscalYearDefinition>
            {
                public static FiscalYearDefinitionProperty GetDescriptor() => sharedDescriptor;

                private FiscalYearDefinitionProperty() : base(PropertyIds.FiscalYearDefinition) { }

                /// <summary>
                /// The context-level answer is wrapped as Dynamic, which pairs it with the
                /// per-component override below that gives the real answer for each proposal.
                /// </summary>
                protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) => BOPropertyAttribute.Dynamic(false);

                /// <summary>
                /// The definition is locked only while the stored start value is 1. For example, a
                /// start of 1 makes it read-only, while a start of 10 leaves it editable.
                /// </summary>
                protected override bool CoreIsReadOnly(Proposal component) => component.dataBuffer.FiscalYearStart == 1;

                protected override BOPropertyValue<Data.FiscalYearDefinition> CoreGetValue(Proposal component) { return component.dataBuffer.FiscalYearDefinition; }

                /// <summary>
                /// This follows the same order as the start month check: the base checks run first,
                /// then the proposal rule, which may throw.
                /// </summary>
                protected override void EnsureValidValue(Proposal component, BOPropertyValue<Data.FiscalYearDefinition> value)
                {
                    base.EnsureValidValue(component, value);
                    component.EnsureCanChangeFiscalYearDefinition(value.Value);
                }

                /// <summary>
                /// Like the start month, the value is written through a proposal method and never
                /// assigned straight into the buffer.
                /// </summary>
                protected override void CoreSetValue(Proposal component, BOPropertyValue<Data.FiscalYearDefinition> value) { component.SetFiscalYearDefinition(value.Value); }

                protected override SecurityTarget GetSecurityTarget() => SecurityTarget.Proposal_CalendarInfo;

                private static readonly FiscalYearDefinitionProperty sharedDescriptor = new FiscalYearDefinitionProperty();
            }
            #endregion

            #region AccountingHoursPerMonthProperty
            /// <summary>
            /// Accounting hours per month are stored as a nullable number in the buffer and exposed
            /// as a decimal property.
            /// </summary>
            public sealed class AccountingHoursPerMonthProperty : Core.BODecimalPropertyDescriptor<Proposal>
            {
                public static AccountingHoursPerMonthProperty GetDescriptor() => sharedDescriptor;

                private AccountingHoursPerMonthProperty() : base(PropertyIds.AccountingHoursPerMonth) { }

                /// <summary>
                /// Precision comes from the workspace system settings, so every proposal in one
                /// workspace reports the same number of decimals.
                /// </summary>
                protected override int? CoreGetPrecision(IComponentContext context) => context.Workspace.SystemSettings.AccountingHoursPrecision;

                /// <summary>
                /// The descriptor reports 1 and 744 as the bounds of allowed hours. The base
                /// descriptor applies them; this class adds no check of its own.
                /// </summary>
                protected override ValueRange<double> CoreGetRange(IComponentContext context) => Range(
                    1d
                    , 744d
                    );

                /// <summary>
                /// The buffer field is nullable. ToPropertyValue carries an unset value into the
                /// property value instead of substituting a number.
                /// </summary>
                protected override BOPropertyValue<double> CoreGetValue(Proposal component) { return component.dataBuffer.AccountingHoursPerMonth.ToPropertyValue(); }

                /// <summary>
                /// ToNullable makes the reverse conversion, so an unset property value is stored as
                /// null and a read afterwards returns unset again.
                /// </summary>
                protected override void CoreSetValue(Proposal component, BOPropertyValue<double> value) { component.dataBuffer.AccountingHoursPerMonth = value.ToNullable(); }

                protected override SecurityTarget GetSecurityTarget() => SecurityTarget.Proposal_CalendarInfo;

                private static readonly AccountingHoursPerMonthProperty sharedDescriptor = new AccountingHoursPerMonthProperty();
            }
            #endregion

            #region ContractTypeProperty
            /// <summary>
            /// The contract type is copied straight into the buffer. It has no proposal-specific
            /// validation and no read-only rule.
            /// </summary>
            public sealed class ContractTypeProperty : Core.BOEnumPropertyDescriptor<Proposal, ContractType>
            {
                [System.Diagnostics.DebuggerStepThrough]
                public static ContractTypeProperty GetDescriptor() => sharedDescriptor;

                private ContractTypeProperty() : base(PropertyIds.ContractType) { }

                protected override BOPropertyValue<ContractType> CoreGetValue(Proposal component) { return component.dataBuffer.ContractType; }

                protected override void CoreSetValue(Proposal component, BOPropertyValue<ContractType> value) { component.dataBuffer.ContractType = value.Value; }

                /// <summary>
                /// Contract type, profit type, the global profit factor and both process-log flags
                /// use the pricing-info security target instead of calendar info.
                /// </summary>
                protected override SecurityTarget GetSecurityTarget() => SecurityTarget.Proposal_PricingInfo;

                private static readonly ContractTypeProperty sharedDescriptor = new ContractTypeProperty();
            }
            #endregion

            #region ProfitTypeProperty
            /// <summary>
            /// The profit type follows the same plain read and write pattern as the contract type.
            /// </summary>
            public sealed class ProfitTypeProperty : Core.BOEnumPropertyDescriptor<Proposal, ProfitType>
            {
                [System.Diagnostics.DebuggerStepThrough]
                public static ProfitTypeProperty GetDescriptor() => sharedDescriptor;

                private ProfitTypeProperty() : base(PropertyIds.ProfitType) { }

                protected override BOPropertyValue<ProfitType> CoreGetValue(Proposal component) { return component.dataBuffer.ProfitType; }

                protected override void CoreSetValue(Proposal component, BOPropertyValue<ProfitType> value) { component.dataBuffer.ProfitType = value.Value; }

                protected override SecurityTarget GetSecurityTarget() => SecurityTarget.Proposal_PricingInfo;

                private static readonly ProfitTypeProperty sharedDescriptor = new ProfitTypeProperty();
            }
            #endregion

            #region GlobalProfitFactorProperty
            /// <summary>
            /// The global profit factor is stored nullable. The fee descriptor base supplies its
            /// formatting and limits.
            /// </summary>
            public sealed class GlobalProfitFactorProperty : Core.BOFeePropertyDescriptor<Proposal>
            {
                public static GlobalProfitFactorProperty GetDescriptor() => sharedDescriptor;

                private GlobalProfitFactorProperty() : base(PropertyIds.GlobalProfitFactor) { }

                /// <summary>
                /// An unset factor stays unset through ToPropertyValue. It is not turned into zero
                /// here.
                /// </summary>
                protected override BOPropertyValue<double> CoreGetValue(Proposal component) { return component.dataBuffer.GlobalProfitFactor.ToPropertyValue(); }

                protected override void CoreSetValue(Proposal component, BOPropertyValue<double> value) { component.dataBuffer.GlobalProfitFactor = value.ToNullable(); }

                protected override SecurityTarget GetSecurityTarget() => SecurityTarget.Proposal_PricingInfo;

                private static readonly GlobalProfitFactorProperty sharedDescriptor = new GlobalProfitFactorProperty();
            }
            #endregion

            #region Base Date Properties

            /// <summary>
            /// This is the base for the five rate base dates. Each subclass supplies only a
            /// reference to its own buffer field, so reading and writing always reach the same
            /// field.
            /// </summary>
            public abstract class BaseDatePropertyDescriptor : Core.BOSystemDatePropertyDescriptor<Proposal>
            {
                /// <summary>
                /// If the data model does not support a cost base date, all five properties are
                /// reported as undefined for every proposal.
                /// </summary>
                protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context) => (BOPropertyAttribute<bool>)!DataModel.SupportsCostBaseDate;

                protected BaseDatePropertyDescriptor(BOPropertyId id) : base(id) { }

                /// <summary>
                /// Every base date is expressed in whole months, whichever rate kind it belongs to.
                /// </summary>
                protected override TimeUnit CoreGetUnit(Proposal component)=> TimeUnit.Month;

                /// <summary>
                /// Reading goes through the same reference that writing uses, so a subclass cannot
                /// read one field and write another.
                /// </summary>
                protected override BOPropertyValue<TimeFrame> CoreGetValue(Proposal component) => GetRef(component).ToPropertyValue();

                /// <summary>
                /// The assignment goes through the returned reference into the buffer field itself.
                /// A plain value return would hand back a copy of the nullable struct, and the
                /// write would be lost.
                /// </summary>
                protected override void CoreSetValue(Proposal component, BOPropertyValue<TimeFrame> value) => GetRef(component) = value.ToNullable();

                /// <summary>
                /// Subclasses must return a reference to a field, written as ref
                /// component.dataBuffer.X, not a computed value.
                /// </summary>
                protected abstract ref TimeFrame? GetRef(Proposal component);
            }

            /// <summary>
            /// The exchange rate base date is bound to its own buffer field. Apart from that it
            /// inherits all behavior.
            /// </summary>
            public sealed class ExchangeRateBaseDateProperty : BaseDatePropertyDescriptor
            {
                public static ExchangeRateBaseDateProperty GetDescriptor() => sharedDescriptor;

                private ExchangeRateBaseDateProperty() : base(PropertyIds.ExchangeRateBaseDate) { }

                protected override ref TimeFrame? GetRef(Proposal component) => ref component.dataBuffer.ExchangeRateBaseDate;

                protected override SecurityTarget GetSecurityTarget() => SecurityTarget.Proposal_CalendarInfo;

                private static readonly ExchangeRateBaseDateProperty sharedDescriptor = new ExchangeRateBaseDateProperty();
            }

            /// <summary>
            /// The direct rate base date differs from its siblings only in the buffer field it
            /// points at.
            /// </summary>
            public sealed class DirectRateBaseDateProperty : BaseDatePropertyDescriptor
            {
                public static DirectRateBaseDateProperty GetDescriptor() => sharedDescriptor;

                private DirectRateBaseDateProperty() : base(PropertyIds.DirectRateBaseDate) { }

                protected override ref TimeFrame? GetRef(Proposal component) => ref component.dataBuffer.DirectRateBaseDate;

                protected override SecurityTarget GetSecurityTarget() => SecurityTarget.Proposal_CalendarInfo;

                private static readonly DirectRateBaseDateProperty sharedDescriptor = new DirectRateBaseDateProperty();
            }

            /// <summary>
            /// The burden rate base date is bound to the BurdenRateBaseDate field of the buffer.
            /// </summary>
            public sealed class BurdenRateBaseDateProperty : BaseDatePropertyDescriptor
            {
                public static BurdenRateBaseDateProperty GetDescriptor() => sharedDescriptor;

                private BurdenRateBaseDateProperty() : base(PropertyIds.BurdenRateBaseDate) { }

                protected override ref TimeFrame? GetRef(Proposal component) => ref component.dataBuffer.BurdenRateBaseDate;

                protected override SecurityTarget GetSecurityTarget() => SecurityTarget.Proposal_CalendarInfo;

                private static readonly BurdenRateBaseDateProperty sharedDescriptor = new BurdenRateBaseDateProperty();
            }

            /// <summary>
            /// The scheduled rate base date is bound to the ScheduledRateBaseDate field of the
            /// buffer.
            /// </summary>
            public sealed class ScheduledRateBaseDateProperty : BaseDatePropertyDescriptor
            {
                public static ScheduledRateBaseDateProperty GetDescriptor() => sharedDescriptor;

                private ScheduledRateBaseDateProperty() : base(PropertyIds.ScheduledRateBaseDate) { }

                protected override ref TimeFrame? GetRef(Proposal component) => ref component.dataBuffer.ScheduledRateBaseDate;

                protected override SecurityTarget GetSecurityTarget() => SecurityTarget.Proposal_CalendarInfo;

                private static readonly ScheduledRateBaseDateProperty sharedDescriptor = new ScheduledRateBaseDateProperty();
            }


            /// <summary>
            /// The escalation rate base date is bound to the EscalationRateBaseDate field of the
            /// buffer.
            /// </summary>
            public sealed class EscalationRateBaseDateProperty : BaseDatePropertyDescriptor
            {
                public static EscalationRateBaseDateProperty GetDescriptor() => sharedDescriptor;

                private EscalationRateBaseDateProperty() : base(PropertyIds.EscalationRateBaseDate) { }

                protected override ref TimeFrame? GetRef(Proposal component) => ref component.dataBuffer.EscalationRateBaseDate;

                protected override SecurityTarget GetSecurityTarget() => SecurityTarget.Proposal_CalendarInfo;

                private static readonly EscalationRateBaseDateProperty sharedDescriptor = new EscalationRateBaseDateProperty();
            }

            #endregion

            #region EnableProcessLogProperty
            /// <summary>
            /// The main process-log switch. The copy flag below reads this field to decide its own
            /// value and its read-only state.
            /// </summary>
            public sealed class EnableProcessLogProperty : Core.BOBooleanPropertyDescriptor<Proposal>
            {
                public static EnableProcessLogProperty GetDescriptor() => sharedDescriptor;

                private EnableProcessLogProperty() : base(PropertyIds.EnableProcessLog) { }

                protected override BOPropertyValue<bool> CoreGetValue(Proposal component) { return component.dataBuffer.EnableProcessLog; }

                protected override void CoreSetValue(Proposal component, BOPropertyValue<bool> value) { component.dataBuffer.EnableProcessLog = value.Value; }

                protected override SecurityTarget GetSecurityTarget() => SecurityTarget.Proposal_PricingInfo;

                private static readonly EnableProcessLogProperty sharedDescriptor = new EnableProcessLogProperty();
            }
            #endregion

            #region EnableProcessLogCopyProperty
            /// <summary>
            /// The copy flag depends on the main process-log flag, both for what it reports and for
            /// whether it can be edited.
            /// </summary>
            public sealed class EnableProcessLogCopyProperty : Core.BOBooleanPropertyDescriptor<Proposal>
            {
                public static EnableProcessLogCopyProperty GetDescriptor() => sharedDescriptor;

                /// <summary>
                /// At the context level the flag is reported as Dynamic(true), and the
                /// per-component override gives the actual state.
                /// </summary>
                protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) => BOPropertyAttribute.Dynamic(true);

                /// <summary>
                /// The copy flag can only be edited while process logging is enabled. It is
                /// read-only whenever the main flag is false.
                /// </summary>
                protected override bool CoreIsReadOnly(Proposal component) => !component.dataBuffer.EnableProcessLog;

                private EnableProcessLogCopyProperty() : base(PropertyIds.EnableProcessLogCopy) { }

                /// <summary>
                /// The reported value is the AND of both flags. For example, a stored copy of true
                /// with logging off reads as false, and switching logging back on shows true again.
                /// </summary>
                protected override BOPropertyValue<bool> CoreGetValue(Proposal component) { return component.dataBuffer.EnableProcessLogCopy && component.dataBuffer.EnableProcessLog; }

                /// <summary>
                /// The setter stores the raw flag without the AND, so a stored true survives while
                /// logging is switched off.
                /// </summary>
                protected override void CoreSetValue(Proposal component, BOPropertyValue<bool> value) { component.dataBuffer.EnableProcessLogCopy = value.Value; }

                protected override SecurityTarget GetSecurityTarget() => SecurityTarget.Proposal_PricingInfo;

                private static readonly EnableProcessLogCopyProperty sharedDescriptor = new EnableProcessLogCopyProperty();
            }
            #endregion

            #region CurrencyProperty
            public sealed partial class CurrencyProperty : Core.BOCurrencyPropertyDescriptorBase<Proposal>
            {
                [System.Diagnostics.DebuggerStepThrough]
                public static CurrencyProperty GetDescriptor() => sharedDescriptor;

                private CurrencyProperty() : base(PropertyIds.Currency) { }

                /// <summary>
                /// A proposal must always have a currency; the property can never be left empty.
                /// </summary>
                protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context) => true;

                protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) => BOPropertyAttribute.Dynamic(false);

                /// <summary>
                /// For a project item the currency is read-only, while other proposals can change
                /// it.
                /// </summary>
                protected override bool CoreIsReadOnly(Proposal component) => component.IsProjectItem;

                protected override BOPropertyValue<Currency> CoreGetValue(Proposal component) => component.dataBuffer.Currency;

                /// <summary>
                /// The change operation receives the old currency while the buffer still holds it.
                /// Writing the buffer first would pass the new currency as both the old and the new
                /// value.
                /// </summary>
                protected override void CoreSetValue(Proposal component, BOPropertyValue<Currency> value)
                {
                    ProposalCurrencyChangeOperation.Process(component, component.dataBuffer.Currency, value!.Value);
                    component.dataBuffer.Currency = value.Value;
                }

                /// <summary>
                /// There are two validation paths. With an exchange rate table, the table must
                /// support the currency and unique-key rules must hold. Without one, every rate
                /// source in the proposal is scanned for conflicts.
                /// </summary>
                protected override void EnsureValidValue(Proposal component, BOPropertyValue<Currency> value)
                {
                    base.EnsureValidValue(component, value);

                    var table = component.dataBuffer.ExchangeRateTable;

                    // With no exchange rate table, nothing can convert other rates, so any cost
                    // rate, scheduled rate or travel rate that would end up in the wrong currency
                    // blocks the change.
                    if (table is null)
                        ValidateRates(component, value!.Value);
                    else
                    {
                        // The table must list the new currency; otherwise the change is rejected
                        // with the not-in-table message.
                        if (!table.Supports(value!.Value))
                            throw BOPropertyExceptions.InvalidValue(component, this, value.Value, Core.BOPropertyExceptionMessage.Currency_NotInProposalExchangeRateTable, false);

                        // Unique-key rules are checked only on the exchange table path, after the
                        // table has accepted the currency.
                        ValidateUniqueKeyRules(component, value.Value);
                    }
                }

                /// <summary>
                /// The scan throws on the first conflict it finds and names the resource or travel
                /// involved, so at most one problem is reported per attempt.
                /// </summary>
                private void ValidateRates(Proposal component, Currency value)
                {
                    var directRateTable = component.dataBuffer.DirectRateTable;

                    var travelRateTable = component.dataBuffer.TravelRateTable;

                    // Travel rates count only when a travel rate table exists and its timescale is
                    // defined. Then the first travel assignment with a Travel set, in task order,
                    // blocks the change.
                    if (travelRateTable is not null && travelRateTable.InternalTimescale != TimeUnit.Undefined)
                    {
                        var travelAssignment = component.Tasks.items.SelectMany(item => item.Travels.items).FirstOrDefault(item => item.DataBuffer.Travel is not null);

                        if (travelAssignment is not null)
                            throw BOPropertyExceptions.InvalidValue(component, this, value, string.Format(Core.BOPropertyExceptionMessage.Proposal_TravelRatesNotInProposalCurrency, travelAssignment.DataBuffer.Travel!.Name), false);
                    }

                    var actualBandRateTable = component.dataBuffer.ActualBandRateTable;
                    // These are the bands whose rates in the actual band table have a cost rate
                    // type. The value is null when there is no actual band table.
                    var costRateBands = actualBandRateTable is not null ? new VALNOTEC.Core.Collections.Set<RateBand>(actualBandRateTable.Elements.items.Where(item => item.RateType!.IsCostRate()).Select(item => item.RateBand!)) : null;
                    // A direct rate element counts as a cost rate through its band when it has
                    // one, and through its own rate type only when it has none. The resources
                    // collected here are the ones whose cost rates would end up in a different
                    // currency from the proposal. Without a direct rate table no resource carries a
                    // cost rate, so the set is empty.
                    var costResources = new VALNOTEC.Core.Collections.Set<Resource>(directRateTable is not null ? directRateTable.Elements.ItemsCore().Where(item => item.GetRateBand() is not null ? costRateBands!.Contains(item.GetRateBand()!) : item.RateType!.IsCostRate()).Select(item => item.Resource!) : Enumerable.Empty<Resource>());

                    #region Autogroups
                    // Autogroup derivative resources are checked only while autogroups are applied
                    // to the proposal.
                    if (component.dataBuffer.ApplyAutogroups)
                    {
                        foreach (var autogroup in component.Autogroups.items)
                            foreach (var derivativeResource in autogroup.DerivativeResources.items)
                                ValidateRate(component, value, costResources, costRateBands, derivativeResource.DataBuffer.Resource, derivativeResource.DataBuffer.RateBand);
                    }
                    #endregion

                    #region Task Level
                    // Each task is checked in turn: resource and activity assignments, then
                    // travel, formula, resource set and resource group entries.
                    foreach (var task in component.Tasks.items)
                    {
                        #region Resource Assignments
                        foreach (var resourceAssignment in task.Resources.items)
                        {
                            ValidateRate(component, value, costResources, costRateBands, resourceAssignment.DataBuffer.Info);
                            // Any scheduled rate on a resource assignment blocks the change, even
                            // when its resource has no cost rate.
                            ValidateScheduledRate(component, value, resourceAssignment.DataBuffer);
                        }
                        #endregion
                        #region Activities
                        foreach (var activity in task.Activities.items)
                        foreach (var activityResource in activity.Resources.items)
                        {
                            ValidateRate(component, value, costResources, costRateBands, activityResource.DataBuffer.Info);
                            // Activity resources get the same two checks as plain resource
                            // assignments: cost rate and scheduled rate.
                            ValidateScheduledRate(component, value, activityResource.DataBuffer);
                        }
                        #endregion
                        #region Travel Assignment
                        // Each travel expense can override the travel assignment's resource and
                        // band. Where the expense leaves them null, the assignment's values are
                        // used.
                        foreach (var travelAssignment in task.Travels.items)
                        {
                            var info = travelAssignment.DataBuffer.ResourceAssignmentInfo;
                            var resource = info.Resource;
                            var rateBand = info.RateBand;

                            foreach (var expense in travelAssignment.DataBuffer.Expenses)
                            {
                                info = expense.ResourceAssignmentInfo;
                                // For example, an expense with a null resource and band B is
                                // checked as the assignment's resource with band B.
                                ValidateRate(component, value, costResources, costRateBands, info.Resource ?? resource, info.RateBand ?? rateBand);
                            }
                        }
                        #endregion
                        #region Formula Resource Assignments
                        foreach (var formulaAssignment in task.Formulas.items)
                        foreach (var formulaResourceAssignment in formulaAssignment.Resources.items)
                            ValidateRate(component, value, costResources, costRateBands, formulaResourceAssignment.DataBuffer.ResourceAssignmentInfo);
                        #endregion
                        #region Resource Set Resource Assignments
                        // GetAll is used here for resource sets, and for materials below, instead
                        // of items alone.
                        foreach (var resourceSetAssignment in task.ResourceSets.items.GetAll())
                        foreach (var resourceSetResourceAssignment in resourceSetAssignment.Resources.items)
                            ValidateRate(component, value, costResources, costRateBands, resourceSetResourceAssignment.DataBuffer.AssignmentInfo);
                        #endregion
                        #region Wizard Resource Set Derivative Resources
                        foreach (var resourceGroupAssignment in task.ResourceGroups.items)
                        foreach (var derivativeResource in resourceGroupAssignment.DerivativeResources.items)
                            ValidateRate(component, value, costResources, costRateBands, derivativeResource.DataBuffer.Resource, derivativeResource.DataBuffer.RateBand);
                        #endregion
                    }
                    #endregion

                    #region Materials
                    // Each material assignment is checked, and then each of its associated costs.
                    foreach (var materialAssignment in component.Materials.items.GetAll())
                    {
                        ValidateRate(component, value, costResources, costRateBands, materialAssignment.DataBuffer.ResourceAssignmentInfo);

                        foreach (var associatedCost in materialAssignment.AssociatedCosts.items)
                        ValidateRate(component, value, costResources, costRateBands, associatedCost.DataBuffer.ResourceAssignmentInfo);
                    }
                    #endregion
                }

                /// <summary>
                /// This overload only unpacks the resource and band from an assignment info buffer
                /// and passes them to the main check.
                /// </summary>
                private void ValidateRate(Proposal component, Currency value, VALNOTEC.Core.Collections.Set<Resource> costResources, VALNOTEC.Core.Collections.Set<RateBand> costRateBands, Core.DataBuffers.ResourceAssignmentInfoBuffer info)
                {
                    ValidateRate(component, value, costResources, costRateBands, info.Resource, info.RateBand);
                }

                private void ValidateRate(Proposal component, Currency value, VALNOTEC.Core.Collections.Set<Resource> costResources, VALNOTEC.Core.Collections.Set<RateBand> costRateBands, IBaseResource resource, RateBand? rateBand)
                {
                    // When a band is present, the band decides the result and the resource is
                    // ignored; otherwise the resource is looked up among the cost resources. For
                    // example, band B among the cost bands throws, naming the resource.
                    if (rateBand is not null ? costRateBands!.Contains(rateBand) : costResources.Contains((resource as Resource)!))
                        throw BOPropertyExceptions.InvalidValue(component, this, value, string.Format(Core.BOPropertyExceptionMessage.Proposal_ResourceRatesNotInProposalCurrency, resource!.Name), false);
                }

                /// <summary>
                /// Any non-null scheduled rate rejects the new currency. The message names the
                /// assignment's resource.
                /// </summary>
                private void ValidateScheduledRate(Proposal component, Currency value, Core.DataBuffers.ResourceAssignmentDataBuffer dataBuffer)
                {
                    if (dataBuffer.ScheduledRate is not null)
                        throw BOPropertyExceptions.InvalidValue(component, this, value, string.Format(Core.BOPropertyExceptionMessage.Proposal_ScheduledRatesNotInProposalCurrency, dataBuffer.Info.Resource!.Name), false);
                }

                /// <summary>
                /// This is the same rule as the overload above, written for the activity resource
                /// buffer type.
                /// </summary>
                private void ValidateScheduledRate(Proposal component, Currency value, Core.DataBuffers.ActivityResourceDataBuffer dataBuffer)
                {
                    if (dataBuffer.ScheduledRate is not null)
                        throw BOPropertyExceptions.InvalidValue(component, this, value, string.Format(Core.BOPropertyExceptionMessage.Proposal_ScheduledRatesNotInProposalCurrency, dataBuffer.Info.Resource!.Name), false);
                }

                /// <summary>
                /// A new validator is built on each call. A false result means the currency would
                /// cause a duplicate resource, and the change is rejected.
                /// </summary>
                private void ValidateUniqueKeyRules(Proposal component, Currency value)
                {
                    var v = new UniqueKeyRulesValidator();

                    if (!v.Validate(component, value))
                        throw BOPropertyExceptions.InvalidValue(component, this, value, Core.BOPropertyExceptionMessage.Proposal_CurrencyCausingDuplicateResource, false);
                }
            }
            #endregion
        }
    }
}
