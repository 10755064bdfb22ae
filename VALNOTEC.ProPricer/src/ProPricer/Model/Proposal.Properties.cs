/*
 * Describes each editable or displayed property of a proposal as its own descriptor object, so
 * generic property code can read, validate, limit and write proposal fields without knowing the
 * proposal's layout. Each descriptor overrides hooks of its generic base type: CoreGetValue and
 * CoreSetValue move values between a proposal and its dataBuffer or its Set methods,
 * EnsureValidValue adds proposal-specific checks after the base checks, and the remaining hooks
 * supply limits, required flags, read-only rules and a security target. A descriptor holds no
 * per-proposal state, because every value lives in the proposal passed in, so one static instance
 * serves all proposals. The period unit, start date and end date descriptors share the proposal's
 * Period and PeriodUnit: changing the unit converts the period, and both dates take their unit
 * from it.
 */
namespace VALNOTEC.ProPricer.Model
{
    using VALNOTEC.ProPricer.Data;
    using VALNOTEC.ProPricer.Model.Core;
    using VALNOTEC.ProPricer.Model.General;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using System;
    using System.Diagnostics;

    partial class Proposal
    {
        #region Nested Types

        public abstract partial class Properties : BusinessObject.Properties
        {
            #region Constructors

            /// <summary>
            /// Base for the descriptors below; each is a singleton reached through GetDescriptor
            /// and has a private constructor.
            /// </summary>
            protected Properties()
            {
            }

            #endregion

            /// <summary>
            /// Maps the proposal name to dataBuffer.Name. This class has no GetSecurityTarget
            /// override, unlike most text descriptors in this class, so whatever the base type
            /// returns applies to the name.
            /// </summary>
            public sealed class NameProperty : BONamePropertyDescriptor<Proposal>
            {
                #region Fields

                /// <summary>
                /// One shared instance per property; callers compare descriptors and ids, so no
                /// other instance may be made.
                /// </summary>
                private static readonly NameProperty sharedDescriptor = new NameProperty();

                #endregion

                #region Constructors

                /// <summary>
                /// The attribute makes the debugger step over this accessor. The new modifier hides
                /// the inherited GetDescriptor so callers get the typed NameProperty without a
                /// cast.
                /// </summary>
                [DebuggerStepThrough]
                public static new NameProperty GetDescriptor()
                {
                    // The instance was built when the type was first initialized, so every call
                    // returns the same object.
                    return sharedDescriptor;
                }

                /// <summary>
                /// Private, so sharedDescriptor is the only instance the code can create.
                /// </summary>
                private NameProperty()
                {
                }

                #endregion

                #region Methods

                /// <summary>
                /// Returns the buffer field as it is, with no trimming or conversion in this
                /// descriptor.
                /// </summary>
                protected override BOPropertyValue<string> CoreGetValue(Proposal component)
                {
                    return component.dataBuffer.Name;
                }

                /// <summary>
                /// Only the raw Value of the wrapper is stored; nothing else the wrapper carries
                /// reaches the buffer.
                /// </summary>
                protected override void CoreSetValue(Proposal component, BOPropertyValue<string> value)
                {
                    component.dataBuffer.Name = value.Value;
                }

                /// <summary>
                /// The name is at most 40 characters.
                /// </summary>
                protected override int CoreGetMaxLength(IComponentContext context)
                {
                    // The same 40-character limit is used by the business unit and RFQ
                    // descriptors; a 41-character name is over the limit.
                    return 40;
                }

                #endregion
            }

            /// <summary>
            /// Maps the description to dataBuffer.Description. It sets no maximum length here, and
            /// its constructor passes no id to the base.
            /// </summary>
            public sealed class DescriptionProperty : BODescriptionPropertyDescriptor<Proposal>
            {
                #region Fields

                /// <summary>
                /// Shared instance returned by GetDescriptor; the private constructor keeps it the
                /// only one.
                /// </summary>
                private static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();

                #endregion

                #region Constructors

                [DebuggerStepThrough]
                public static new DescriptionProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private DescriptionProperty()
                {
                }

                #endregion

                #region Methods

                protected override BOPropertyValue<string> CoreGetValue(Proposal component)
                {
                    // Reads the stored description directly from the buffer.
                    return component.dataBuffer.Description;
                }

                protected override void CoreSetValue(Proposal component, BOPropertyValue<string> value)
                {
                    // Writes straight into the buffer; no proposal method is involved, so no other
                    // field changes with it.
                    component.dataBuffer.Description = value.Value;
                }

                protected override SecurityTarget GetSecurityTarget()
                {
                    // General-info target, shared with the number, manager, business unit, RFQ,
                    // timescale, period unit, start, end, due date and resource decimals
                    // descriptors; only the owner uses the permission-info target.
                    return SecurityTarget.Proposal_GeneralInfo;
                }

                #endregion
            }

            /// <summary>
            /// Maps the version text to dataBuffer.Version and is the only text descriptor here
            /// that adds a character check to validation.
            /// </summary>
            public sealed class VersionProperty : BOPlainTextPropertyDescriptor<Proposal>
            {
                #region Fields

                /// <summary>
                /// Shared instance returned by GetDescriptor.
                /// </summary>
                private static readonly VersionProperty sharedDescriptor = new VersionProperty();

                #endregion

                #region Constructors

                [DebuggerStepThrough]
                public static new VersionProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                /// <summary>
                /// Unlike the name and description descriptors, this one passes its id to the base
                /// constructor explicitly.
                /// </summary>
                private VersionProperty()
                    : base(PropertyIds.Version)
                {
                }

                #endregion

                #region Methods

                /// <summary>
                /// The version is required and at most 20 characters.
                /// </summary>
                protected override int CoreGetMaxLength(IComponentContext context)
                {
                    // A 21-character version is over this limit; 20 characters is accepted.
                    return 20;
                }

                protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
                {
                    // The bool converts to the attribute type as a fixed value that holds for
                    // every proposal, unlike the Dynamic attribute the owner descriptor returns.
                    return true;
                }

                protected override BOPropertyValue<string> CoreGetValue(Proposal component)
                {
                    // Reads the stored version from the buffer.
                    return component.dataBuffer.Version;
                }

                protected override void CoreSetValue(Proposal component, BOPropertyValue<string> value)
                {
                    // Written only after EnsureValidValue below has accepted the value, if the
                    // base calls it before setting.
                    component.dataBuffer.Version = value.Value;
                }

                /// <summary>
                /// Base checks (required, length) run first, so the character check only sees
                /// values that already pass them.
                /// </summary>
                protected override void EnsureValidValue(Proposal component, BOPropertyValue<string> value)
                {
                    // The base call must stay first; moving EnsureValidChars above it would run
                    // the character check on values that may still fail the length or required
                    // rule.
                    base.EnsureValidValue(component, value);

                    // Check for printable ASCII characters only.

                    EnsureValidChars(component, value);
                }

                #endregion
            }

            /// <summary>
            /// The owner shows both a stored value and an actual value; the setter writes only the
            /// stored ProposalOwner.
            /// </summary>
            public sealed class OwnerProperty : BOReferencePropertyDescriptor<Proposal, User>
            {
                #region Fields

                /// <summary>
                /// Shared instance for the owner property; GetDescriptor has no DebuggerStepThrough
                /// attribute here.
                /// </summary>
                private static readonly OwnerProperty sharedDescriptor = new OwnerProperty();

                #endregion

                #region Constructors

                /// <summary>
                /// Hides the inherited accessor to return the typed owner descriptor.
                /// </summary>
                public static new OwnerProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                /// <summary>
                /// Passes PropertyIds.Owner so the base knows which property id this descriptor
                /// stands for.
                /// </summary>
                private OwnerProperty()
                    : base(PropertyIds.Owner)
                {
                }

                #endregion

                #region Methods

                /// <summary>
                /// Turns on the actual-value path, so CoreGetActualValue below is used alongside
                /// the stored value.
                /// </summary>
                protected override bool CoreSupportsActualValue()
                {
                    return true;
                }

                protected override BOPropertyValue<User> CoreGetActualValue(Proposal component)
                {
                    // ActualOwner is a separate buffer field from ProposalOwner; this descriptor
                    // reads it but never writes it.
                    return component.dataBuffer.ActualOwner;
                }

                protected override BOPropertyValue<User> CoreGetValue(Proposal component)
                {
                    // The stored owner, which is the value the setter below changes.
                    return component.dataBuffer.ProposalOwner;
                }

                protected override void CoreSetValue(Proposal component, BOPropertyValue<User> value)
                {
                    // Assigns only ProposalOwner; ActualOwner is left as it was.
                    component.dataBuffer.ProposalOwner = value.Value;
                }

                /// <summary>
                /// Dynamic means read-only is decided per proposal by the overload below, not fixed
                /// for every proposal.
                /// </summary>
                protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
                {
                    // Returning plain true here would make the owner read-only for every proposal,
                    // as the creator is.
                    return BOPropertyAttribute.Dynamic(true);
                }

                /// <summary>
                /// Read-only only when the current user owns but did not create the proposal and
                /// has limited proposal access. For example, a limited user who was given ownership
                /// cannot pass it on, but the creator can.
                /// </summary>
                protected override bool CoreIsReadOnly(Proposal component)
                {
                    // The current user is read from the proposal's parent once and then compared
                    // with both the creator and the owner.
                    User currentUser = component.Parent.CurrentUser;

                    // Trace: user B owns a proposal created by user A and has limited access; for
                    // B, B differs from the creator, equals the owner and is limited, so
                    // read-only. For A the first test is false, so editable.
                    // HasLimitedProposalAccess is only called once the first two tests pass.
                    return currentUser != component.CreatorInternal && currentUser == component.OwnerInternal && currentUser.HasLimitedProposalAccess();
                }

                protected override SecurityTarget GetSecurityTarget()
                {
                    // Owner changes fall under the permission-info target, not the general-info
                    // target used by most other descriptors.
                    return SecurityTarget.Proposal_PermissionInfo;
                }

                #endregion
            }

            /// <summary>
            /// No setter and always read-only; the creator is set elsewhere.
            /// </summary>
            public sealed class CreatorProperty : BOReferencePropertyDescriptor<Proposal, User>
            {
                #region Fields

                /// <summary>
                /// Shared instance for the creator property.
                /// </summary>
                private static readonly CreatorProperty sharedDescriptor = new CreatorProperty();

                #endregion

                #region Constructors

                /// <summary>
                /// Hides the inherited accessor to return the typed creator descriptor.
                /// </summary>
                public static new CreatorProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                /// <summary>
                /// Passes PropertyIds.Creator to the base.
                /// </summary>
                private CreatorProperty()
                    : base(PropertyIds.Creator)
                {
                }

                #endregion

                #region Methods

                protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
                {
                    // Fixed for every context; there is no per-proposal overload here, so the
                    // creator cannot become editable through this descriptor.
                    return true;
                }

                protected override BOPropertyValue<User> CoreGetValue(Proposal component)
                {
                    // Reads through the DataBuffer property, where the other descriptors here read
                    // the dataBuffer field.
                    return component.DataBuffer.Creator;
                }

                #endregion
            }

            /// <summary>
            /// Exposes the creation date read-only in effect, since it overrides only CoreGetValue
            /// and no setter.
            /// </summary>
            public sealed class CreationDateProperty : BODateTimeInfoPropertyDescriptor<Proposal>
            {
                #region Fields

                /// <summary>
                /// Shared instance for the creation date.
                /// </summary>
                private static readonly CreationDateProperty sharedDescriptor = new CreationDateProperty();

                #endregion

                #region Constructors

                /// <summary>
                /// Hides the inherited accessor to return the typed creation date descriptor.
                /// </summary>
                public static new CreationDateProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                /// <summary>
                /// Passes PropertyIds.CreationDate to the base.
                /// </summary>
                private CreationDateProperty()
                    : base(PropertyIds.CreationDate)
                {
                }

                #endregion

                #region Methods

                protected override BOPropertyValue<DateTime> CoreGetValue(Proposal component)
                {
                    // The stored creation date is returned directly from the buffer.
                    return component.dataBuffer.CreationDate;
                }

                #endregion
            }

            /// <summary>
            /// Exposes the modification date with no setter override.
            /// </summary>
            public sealed class ModificationDateProperty : BODateTimeInfoPropertyDescriptor<Proposal>
            {
                #region Fields

                /// <summary>
                /// Shared instance for the modification date.
                /// </summary>
                private static readonly ModificationDateProperty sharedDescriptor = new ModificationDateProperty();

                #endregion

                #region Constructors

                /// <summary>
                /// Hides the inherited accessor to return the typed modification date descriptor.
                /// </summary>
                public static new ModificationDateProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                /// <summary>
                /// Passes PropertyIds.ModificationDate to the base.
                /// </summary>
                private ModificationDateProperty()
                    : base(PropertyIds.ModificationDate)
                {
                }

                #endregion

                #region Methods

                /// <summary>
                /// Read through the proposal instead of the buffer, so the value may be derived and
                /// not a stored field.
                /// </summary>
                protected override BOPropertyValue<DateTime> CoreGetValue(Proposal component)
                {
                    return component.GetModificationDate();
                }

                #endregion
            }

            /// <summary>
            /// Exposes the lock date with no setter override.
            /// </summary>
            public sealed class LockDateProperty : BODateTimeInfoPropertyDescriptor<Proposal>
            {
                #region Fields

                /// <summary>
                /// Shared instance for the lock date.
                /// </summary>
                private static readonly LockDateProperty sharedDescriptor = new LockDateProperty();

                #endregion

                #region Constructors

                /// <summary>
                /// Hides the inherited accessor to return the typed lock date descriptor.
                /// </summary>
                public static new LockDateProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                /// <summary>
                /// Passes PropertyIds.LockDate to the base.
                /// </summary>
                private LockDateProperty()
                    : base(PropertyIds.LockDate)
                {
                }

                #endregion

                #region Methods

                /// <summary>
                /// The lock date is converted, so an unset lock date can still yield a property
                /// value.
                /// </summary>
                protected override BOPropertyValue<DateTime> CoreGetValue(Proposal component)
                {
                    return component.dataBuffer.LockDate.ToPropertyValue();
                }

                #endregion
            }

            /// <summary>
            /// Maps the proposal number to dataBuffer.Number; it overrides no maximum length, so
            /// any limit comes from the base type.
            /// </summary>
            public sealed class NumberProperty : BOPlainTextPropertyDescriptor<Proposal>
            {
                #region Fields

                /// <summary>
                /// Shared instance for the number.
                /// </summary>
                private static readonly NumberProperty sharedDescriptor = new NumberProperty();

                #endregion

                #region Constructors

                /// <summary>
                /// The debugger steps over this accessor.
                /// </summary>
                [DebuggerStepThrough]
                public static new NumberProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private NumberProperty()
                    : base(PropertyIds.Number)
                {
                }

                #endregion

                #region Methods

                protected override BOPropertyValue<string> CoreGetValue(Proposal component)
                {
                    // Reads the stored number directly.
                    return component.dataBuffer.Number;
                }

                protected override void CoreSetValue(Proposal component, BOPropertyValue<string> value)
                {
                    // Writes the number into the buffer with no proposal-level check.
                    component.dataBuffer.Number = value.Value;
                }

                protected override SecurityTarget GetSecurityTarget()
                {
                    // General-info target, like the other descriptive fields.
                    return SecurityTarget.Proposal_GeneralInfo;
                }

                #endregion
            }

            /// <summary>
            /// Maps the manager text to dataBuffer.Manager; no length limit is set in this
            /// descriptor.
            /// </summary>
            public sealed class ManagerProperty : BOPlainTextPropertyDescriptor<Proposal>
            {
                #region Fields

                /// <summary>
                /// Shared instance for the manager.
                /// </summary>
                private static readonly ManagerProperty sharedDescriptor = new ManagerProperty();

                #endregion

                #region Constructors

                [DebuggerStepThrough]
                public static new ManagerProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private ManagerProperty()
                    : base(PropertyIds.Manager)
                {
                }

                #endregion

                #region Methods

                protected override BOPropertyValue<string> CoreGetValue(Proposal component)
                {
                    // Reads the stored manager text.
                    return component.dataBuffer.Manager;
                }

                protected override void CoreSetValue(Proposal component, BOPropertyValue<string> value)
                {
                    // Writes the manager text directly into the buffer.
                    component.dataBuffer.Manager = value.Value;
                }

                protected override SecurityTarget GetSecurityTarget()
                {
                    // General-info target.
                    return SecurityTarget.Proposal_GeneralInfo;
                }

                #endregion
            }

            /// <summary>
            /// Maps the business unit text to dataBuffer.BusinessUnit.
            /// </summary>
            public sealed class BusinessUnitProperty : BOPlainTextPropertyDescriptor<Proposal>
            {
                #region Fields

                /// <summary>
                /// Shared instance for the business unit.
                /// </summary>
                private static readonly BusinessUnitProperty sharedDescriptor = new BusinessUnitProperty();

                #endregion

                #region Constructors

                [DebuggerStepThrough]
                public static new BusinessUnitProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private BusinessUnitProperty()
                    : base(PropertyIds.BusinessUnit)
                {
                }

                #endregion

                #region Methods

                protected override int CoreGetMaxLength(IComponentContext context)
                {
                    // Same 40-character limit as the name and RFQ.
                    return 40;
                }

                protected override BOPropertyValue<string> CoreGetValue(Proposal component)
                {
                    // Reads the stored business unit.
                    return component.dataBuffer.BusinessUnit;
                }

                protected override void CoreSetValue(Proposal component, BOPropertyValue<string> value)
                {
                    // Writes the business unit directly into the buffer.
                    component.dataBuffer.BusinessUnit = value.Value;
                }

                protected override SecurityTarget GetSecurityTarget()
                {
                    // General-info target.
                    return SecurityTarget.Proposal_GeneralInfo;
                }

                #endregion
            }

            /// <summary>
            /// Maps the RFQ text to dataBuffer.RFQ.
            /// </summary>
            public sealed class RFQProperty : BOPlainTextPropertyDescriptor<Proposal>
            {
                #region Fields

                /// <summary>
                /// Shared instance for the RFQ.
                /// </summary>
                private static readonly RFQProperty sharedDescriptor = new RFQProperty();

                #endregion

                #region Constructors

                [DebuggerStepThrough]
                public static new RFQProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private RFQProperty()
                    : base(PropertyIds.RFQ)
                {
                }

                #endregion

                #region Methods

                protected override int CoreGetMaxLength(IComponentContext context)
                {
                    // Same 40-character limit as the name and business unit.
                    return 40;
                }

                protected override BOPropertyValue<string> CoreGetValue(Proposal component)
                {
                    // Reads the stored RFQ text.
                    return component.dataBuffer.RFQ;
                }

                protected override void CoreSetValue(Proposal component, BOPropertyValue<string> value)
                {
                    // Writes the RFQ text directly into the buffer.
                    component.dataBuffer.RFQ = value.Value;
                }

                protected override SecurityTarget GetSecurityTarget()
                {
                    // General-info target.
                    return SecurityTarget.Proposal_GeneralInfo;
                }

                #endregion
            }

            /// <summary>
            /// Exposes the timescale as a PeriodUnit enum; note this is a different enum from the
            /// TimeUnit used by the period unit descriptor.
            /// </summary>
            public sealed class TimescaleProperty : BOEnumPropertyDescriptor<Proposal, PeriodUnit>
            {
                #region Fields

                /// <summary>
                /// Shared instance for the timescale.
                /// </summary>
                private static readonly TimescaleProperty sharedDescriptor = new TimescaleProperty();

                #endregion

                #region Constructors

                public static new TimescaleProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private TimescaleProperty()
                    : base(PropertyIds.Timescale)
                {
                }

                #endregion

                #region Methods

                protected override BOPropertyValue<PeriodUnit> CoreGetValue(Proposal component)
                {
                    // Reads TimescaledPeriodUnit from the buffer; the setter below does not assign
                    // this field itself but goes through SetTimescale.
                    return component.dataBuffer.TimescaledPeriodUnit;
                }

                /// <summary>
                /// Only Year up to Month; values outside that range are never offered.
                /// </summary>
                protected override bool CoreSupports(PeriodUnit value)
                {
                    // The test depends on the numeric order of PeriodUnit members, so any member
                    // declared between Year and Month is also accepted, and adding one there
                    // widens the choices.
                    return value >= VALNOTEC.ProPricer.Data.PeriodUnit.Year && value <= VALNOTEC.ProPricer.Data.PeriodUnit.Month;
                }

                /// <summary>
                /// The base check runs first so an unsupported unit is rejected before the proposal
                /// checks whether its data allows the change.
                /// </summary>
                protected override void EnsureValidValue(Proposal component, BOPropertyValue<PeriodUnit> value)
                {
                    base.EnsureValidValue(component, value);
                    // Gets the unwrapped unit and runs only after the base check has accepted it.
                    component.EnsureCanChangeTimescale(value.Value);
                }

                /// <summary>
                /// Goes through SetTimescale instead of writing the buffer, so dependent data
                /// changes with the timescale.
                /// </summary>
                protected override void CoreSetValue(Proposal component, BOPropertyValue<PeriodUnit> value)
                {
                    // Assigning TimescaledPeriodUnit here directly would skip whatever
                    // SetTimescale changes along with it.
                    component.SetTimescale(value.Value);
                }

                protected override SecurityTarget GetSecurityTarget()
                {
                    // General-info target.
                    return SecurityTarget.Proposal_GeneralInfo;
                }

                #endregion
            }

            /// <summary>
            /// Exposes the unit in which the proposal's period and dates are counted, as a
            /// TimeUnit.
            /// </summary>
            public sealed class PeriodUnitProperty : BOEnumPropertyDescriptor<Proposal, TimeUnit>
            {
                #region Fields

                /// <summary>
                /// Shared instance for the period unit.
                /// </summary>
                private static readonly PeriodUnitProperty sharedDescriptor = new PeriodUnitProperty();

                #endregion

                #region Constructors

                public static new PeriodUnitProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private PeriodUnitProperty()
                    : base(PropertyIds.PeriodUnit)
                {
                }

                #endregion

                #region Methods

                protected override BOPropertyValue<TimeUnit> CoreGetValue(Proposal component)
                {
                    // Reads the stored unit; the start and end date descriptors read the same
                    // field for their own unit.
                    return component.dataBuffer.PeriodUnit;
                }

                /// <summary>
                /// Only months and days are allowed as the period unit.
                /// </summary>
                protected override bool CoreSupports(TimeUnit value)
                {
                    // TimeUnit.Month or TimeUnit.Day returns true; every other member returns
                    // false.
                    return value == TimeUnit.Month || value == TimeUnit.Day;
                }

                /// <summary>
                /// The unit cannot change once any task or resource allocation exists, since their
                /// periods are held in the current unit.
                /// </summary>
                protected override void EnsureValidValue(Proposal component, BOPropertyValue<TimeUnit> value)
                {
                    base.EnsureValidValue(component, value);

                    // Tasks are checked before resource allocations, so a proposal with both gets
                    // the tasks message.
                    if (component.Tasks.CoreCount > 0)
                    {
                        throw new BOPropertyException(component, this, BOPropertyExceptionMessage.Proposal_PeriodUnit_HasTasks);
                    }

                    // Reached only when there are no tasks; any resource allocation then blocks
                    // the change.
                    if (component.ResourceAllocations.CoreCount > 0)
                    {
                        throw new BOPropertyException(component, this, BOPropertyExceptionMessage.Proposal_PeriodUnit_HasResourceAllocations);
                    }
                }

                /// <summary>
                /// The unit is written before the period is converted, and the existing period is
                /// converted to the new unit so both stay in step, e.g. a month-based period
                /// becomes the same span counted in days.
                /// </summary>
                protected override void CoreSetValue(Proposal component, BOPropertyValue<TimeUnit> value)
                {
                    component.dataBuffer.PeriodUnit = value.Value;
                    // ConvertTo works on the period still stored, before SetPeriod replaces it;
                    // the result goes through the proposal's SetPeriod instead of being assigned
                    // to dataBuffer.Period.
                    component.SetPeriod(component.dataBuffer.Period.ConvertTo(value.Value));
                }

                protected override SecurityTarget GetSecurityTarget()
                {
                    // General-info target.
                    return SecurityTarget.Proposal_GeneralInfo;
                }

                #endregion
            }

            /// <summary>
            /// Exposes the start of the proposal's period as a TimeFrame.
            /// </summary>
            public sealed class StartDateProperty : BOSystemDatePropertyDescriptor<Proposal>
            {
                #region Fields

                /// <summary>
                /// Shared instance for the start date.
                /// </summary>
                private static readonly StartDateProperty sharedDescriptor = new StartDateProperty();

                #endregion

                #region Constructors

                public static new StartDateProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private StartDateProperty()
                    : base(PropertyIds.StartDate)
                {
                }

                #endregion

                #region Methods

                protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
                {
                    // Required for every context, as are the end and due dates.
                    return true;
                }

                /// <summary>
                /// Start and end dates take their unit from the proposal's period unit, so their
                /// accuracy follows that setting.
                /// </summary>
                protected override TimeUnit CoreGetUnit(Proposal component)
                {
                    return component.dataBuffer.PeriodUnit;
                }

                protected override BOPropertyValue<TimeFrame> CoreGetValue(Proposal component)
                {
                    // Takes Start from the stored Period and converts it into the property value
                    // type.
                    return component.dataBuffer.Period.Start.ToPropertyValue();
                }

                /// <summary>
                /// Whether the start can move depends on the proposal's contents, which the
                /// proposal itself checks after the base checks pass.
                /// </summary>
                protected override void EnsureValidValue(Proposal component, BOPropertyValue<TimeFrame> value)
                {
                    base.EnsureValidValue(component, value);
                    // The proposal-level check receives the new start only after the base checks
                    // pass.
                    component.EnsureCanChangeStartDate(value.Value);
                }

                protected override void CoreSetValue(Proposal component, BOPropertyValue<TimeFrame> value)
                {
                    // Goes through SetStartDate so the proposal changes the period itself, not
                    // just one buffer field.
                    component.SetStartDate(value.Value);
                }

                protected override SecurityTarget GetSecurityTarget()
                {
                    // General-info target.
                    return SecurityTarget.Proposal_GeneralInfo;
                }

                #endregion
            }

            /// <summary>
            /// Exposes the end of the proposal's period as a TimeFrame; unlike the start date it
            /// has no EnsureValidValue override.
            /// </summary>
            public sealed class EndDateProperty : BOSystemDatePropertyDescriptor<Proposal>
            {
                #region Fields

                /// <summary>
                /// Shared instance for the end date.
                /// </summary>
                private static readonly EndDateProperty sharedDescriptor = new EndDateProperty();

                #endregion

                #region Constructors

                public static new EndDateProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private EndDateProperty()
                    : base(PropertyIds.EndDate)
                {
                }

                #endregion

                #region Methods

                protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
                {
                    // Required for every context.
                    return true;
                }

                protected override TimeUnit CoreGetUnit(Proposal component)
                {
                    // Same unit as the start date, so both ends of the period are counted alike.
                    return component.dataBuffer.PeriodUnit;
                }

                protected override BOPropertyValue<TimeFrame> CoreGetValue(Proposal component)
                {
                    // Takes End from the stored Period and converts it into the property value
                    // type.
                    return component.dataBuffer.Period.End.ToPropertyValue();
                }

                /// <summary>
                /// The end date has no extra check here; SetEndDate keeps the period consistent.
                /// </summary>
                protected override void CoreSetValue(Proposal component, BOPropertyValue<TimeFrame> value)
                {
                    component.SetEndDate(value.Value);
                }

                protected override SecurityTarget GetSecurityTarget()
                {
                    // General-info target.
                    return SecurityTarget.Proposal_GeneralInfo;
                }

                #endregion
            }

            //---------------------------------------------------------------------------------------------

            public sealed class DueDateProperty : BOSystemDatePropertyDescriptor<Proposal>
            {
                #region Fields

                /// <summary>
                /// Shared instance for the due date.
                /// </summary>
                private static readonly DueDateProperty sharedDescriptor = new DueDateProperty();

                #endregion

                #region Constructors

                [DebuggerStepThrough]
                public static new DueDateProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private DueDateProperty()
                    : base(PropertyIds.DueDate)
                {
                }

                #endregion

                #region Methods

                protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
                {
                    // Required for every context.
                    return true;
                }

                /// <summary>
                /// The due date is always to the day, whatever the proposal's period unit.
                /// </summary>
                protected override TimeUnit CoreGetUnit(IComponentContext context)
                {
                    // Overrides the context-based overload, unlike the start and end dates, which
                    // override the per-proposal one, so no proposal is consulted.
                    return TimeUnit.Day;
                }

                protected override BOPropertyValue<TimeFrame> CoreGetValue(Proposal component)
                {
                    // Read from its own buffer field, not from Period.
                    return component.dataBuffer.DueDate;
                }

                protected override void CoreSetValue(Proposal component, BOPropertyValue<TimeFrame> value)
                {
                    // Written straight to the buffer; no proposal check or period update follows.
                    component.dataBuffer.DueDate = value.Value;
                }

                protected override SecurityTarget GetSecurityTarget()
                {
                    // General-info target.
                    return SecurityTarget.Proposal_GeneralInfo;
                }

                #endregion
            }

            /// <summary>
            /// Exposes how many decimals resource values use, held as a byte.
            /// </summary>
            public sealed class ResourceDecimalsProperty : BOIntegerPropertyDescriptor<Proposal, byte>
            {
                #region Fields

                /// <summary>
                /// Shared instance for resource decimals.
                /// </summary>
                private static readonly ResourceDecimalsProperty sharedDescriptor = new ResourceDecimalsProperty();

                #endregion

                #region Constructors

                [DebuggerStepThrough]
                public static new ResourceDecimalsProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private ResourceDecimalsProperty()
                    : base(PropertyIds.ResourceDecimals)
                {
                }

                #endregion

                #region Methods

                protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
                {
                    // Required for every context.
                    return true;
                }

                /// <summary>
                /// From 0 to 12 decimal places, both ends included.
                /// </summary>
                protected override ValueRange<byte> CoreGetRange(IComponentContext context)
                {
                    // Trace: 0 and 12 pass, 13 fails; the byte type already rules out negative
                    // values.
                    return Range(0, 12, RangeBounds.Inclusive);
                }

                protected override BOPropertyValue<byte> CoreGetValue(Proposal component)
                {
                    // Reads the stored decimals count.
                    return component.dataBuffer.ResourceDecimals;
                }

                protected override void CoreSetValue(Proposal component, BOPropertyValue<byte> value)
                {
                    // Written straight to the buffer; no existing values are rounded by this
                    // descriptor.
                    component.dataBuffer.ResourceDecimals = value.Value;
                }

                protected override SecurityTarget GetSecurityTarget()
                {
                    // General-info target.
                    return SecurityTarget.Proposal_GeneralInfo;
                }

                #endregion
            }

            public sealed partial class FiscalYearStartMonthProperty : BOIntegerPropertyDescriptor<Proposal, byte>
            {
                #region Constructors

                /// <summary>
                /// The shared instance is declared in another part of this partial class.
                /// </summary>
                public static new FiscalYearStartMonthProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                /// <summary>
                /// Passes PropertyIds.FiscalYearStart, an id whose name differs from the class
                /// name.
                /// </summary>
                private FiscalYearStartMonthProperty()
                    : base(PropertyIds.FiscalYearStart)
                {
                }

                #endregion

                #region Methods

                protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
                {
                    // Required for every context.
                    return true;
                }

                /// <summary>
                /// A month number from 1 to 12, both ends included.
                /// </summary>
                protected override ValueRange<byte> CoreGetRange(IComponentContext context)
                {
                    // Trace: 1 and 12 pass; 0 and 13 fall outside the range.
                    return Range(1, 12, RangeBounds.Inclusive);
                }

                #endregion
            }

            //---------------------------------------------------------------------------------------------
        }

        #endregion
    }
}
