/*
 * Defines the property descriptors through which a proposal's bid currency, award probability,
 * target price, task and resource ID settings, numbered text fields, and report header and footer
 * text are read, written and checked. Each descriptor is a nested sealed class with one shared
 * instance returned by GetDescriptor, and its Core overrides read and write fields on the
 * proposal's dataBuffer. Required and read-only states are answered at two levels: a context-level
 * answer, often wrapped as dynamic, and a per-proposal overload that looks at buffer flags such as
 * UseBidCurrency or whether TaskIdType is text. Validation and setters throw property exceptions
 * for conflicting values, and some setters reset dependent state before storing the new value.
 */
using System;
using System.Linq;

using VALNOTEC.Core;
using VALNOTEC.ProPricer.Configuration;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Operations;

namespace VALNOTEC.ProPricer.Model
{
    public sealed partial class Proposal: NamedEntity<Workspace, ProposalCollection, Proposal, ProposalData, ProposalDataBuffer, BOEditContext<ProposalDataBuffer>>.BMObject,
        IComponentContext, INameProvider, ITimescaleProvider, ITimescaledPeriodProvider, IPeriodProvider, ITimescaledConstrainingPeriodProvider, IConstrainingPeriodProvider, IAccountingHoursProvider, ICurrencyProvider, IFlexShiftTarget, IAccessTagTarget
    {
        public new abstract partial class Properties: BusinessObject.Properties
        {
            /// <summary>
            /// Second currency of a proposal, used only while UseBidCurrency is set; the getter
            /// returns the buffer value even when the flag is off.
            /// </summary>
            public sealed class BidCurrencyProperty: BOCurrencyPropertyDescriptorBase<Proposal>
            {
                [System.Diagnostics.DebuggerStepThrough]
                public static BidCurrencyProperty GetDescriptor( ) { return sharedDescriptor; }

                private BidCurrencyProperty( ): base(PropertyIds.BidCurrency) { }

                /// <summary>
                /// The constructor is private and called only here, so GetDescriptor always hands
                /// out this single instance.
                /// </summary>
                private static readonly BidCurrencyProperty sharedDescriptor = new BidCurrencyProperty( );

                /// <summary>
                /// The context-level answer is wrapped as dynamic; for a concrete proposal the
                /// overload below decides, following UseBidCurrency.
                /// </summary>
                protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context) { return BOPropertyAttribute.Dynamic(true); }
                protected override bool CoreIsRequired(Proposal component) { return component.dataBuffer.UseBidCurrency; }

                protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) { return BOPropertyAttribute.Dynamic(true); }
                /// <summary>
                /// Exact inverse of the required rule: with UseBidCurrency off the field is neither
                /// required nor editable, with it on it is both.
                /// </summary>
                protected override bool CoreIsReadOnly(Proposal component) { return !component.dataBuffer.UseBidCurrency; }

                protected override BOPropertyValue<Currency> CoreGetValue(Proposal component)
                {
                    return component.dataBuffer.BidCurrency;
                }

                protected override void CoreSetValue(Proposal component, BOPropertyValue<Currency> value)
                {
                    component.dataBuffer.BidCurrency = value.Value;
                }

                protected override void EnsureValidValue(Proposal component, BOPropertyValue<Currency> value)
                {
                    // Base checks run first; the two rules below add proposal-specific constraints
                    // on top of them.
                    base.EnsureValidValue(component, value);

                    // A bid currency equal to the proposal's own currency is rejected. For
                    // example, if the proposal currency is X, choosing X throws.
                    if (value.Value == component.dataBuffer.Currency)
                        throw BOPropertyExceptions.InvalidValue(component, this, value.Value, BOExceptionMessage.Proposal_BidCurrencyEqualsCurrency, false);

                    // The currency must also be supported by the proposal's exchange rate table,
                    // otherwise the value is rejected with a different message.
                    if (!component.dataBuffer.ExchangeRateTable.Supports(value.Value))
                        throw BOPropertyExceptions.InvalidValue(component, this, value.Value, BOPropertyExceptionMessage.Currency_NotInProposalExchangeRateTable, false);
                }

                protected override SecurityTarget GetSecurityTarget()
                {
                    return SecurityTarget.Proposal_CurrencyInfo;
                }
            }

            /// <summary>
            /// Level setting that accompanies the bid currency; it follows the same required and
            /// read-only rules, driven by UseBidCurrency.
            /// </summary>
            public sealed class BidCurrencyLevelProperty: BOEnumPropertyDescriptor<Proposal, BidCurrencyLevel>
            {
                [System.Diagnostics.DebuggerStepThrough]
                public static BidCurrencyLevelProperty GetDescriptor( ) { return sharedDescriptor; }

                private BidCurrencyLevelProperty( ): base(PropertyIds.BidCurrencyLevel) { }

                private static readonly BidCurrencyLevelProperty sharedDescriptor = new BidCurrencyLevelProperty( );

                protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context) { return BOPropertyAttribute.Dynamic(true); }
                protected override bool CoreIsRequired(Proposal component) { return component.dataBuffer.UseBidCurrency; }

                protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) { return BOPropertyAttribute.Dynamic(true); }
                protected override bool CoreIsReadOnly(Proposal component) { return !component.dataBuffer.UseBidCurrency; }

                protected override BOPropertyValue<BidCurrencyLevel> CoreGetValue(Proposal component)
                {
                    // Unlike the bid currency getter, this hides the stored level by returning
                    // EmptyValue while bid currency is off. The buffer value itself is left
                    // unchanged, so it reappears if the flag is switched back on.
                    if (!component.dataBuffer.UseBidCurrency)
                        return EmptyValue;

                    return component.dataBuffer.BidCurrencyLevel;
                }

                protected override void CoreSetValue(Proposal component, BOPropertyValue<BidCurrencyLevel> value)
                {
                    component.dataBuffer.BidCurrencyLevel = value.Value;
                }

                protected override SecurityTarget GetSecurityTarget()
                {
                    return SecurityTarget.Proposal_CurrencyInfo;
                }
            }

            /// <summary>
            /// Probability of award, kept as a nullable double in the buffer so an empty value is
            /// possible.
            /// </summary>
            public sealed class AwardProbabilityProperty: BODecimalPropertyDescriptor<Proposal>
            {
                [System.Diagnostics.DebuggerStepThrough]
                public static AwardProbabilityProperty GetDescriptor( ) { return sharedDescriptor; }

                private AwardProbabilityProperty( ): base(PropertyIds.AwardProbability) { }

                private static readonly AwardProbabilityProperty sharedDescriptor = new AwardProbabilityProperty( );

                protected override ValueRange<double> CoreGetRange(IComponentContext context)
                {
                    // Both ends are allowed, so 0, 0.75 and 1 pass the range while 1.01 does not.
                    return Range(0d, 1d, RangeBounds.Inclusive);
                }

                protected override BOPropertyValue<double> CoreGetValue(Proposal component)
                {
                    // Converts the nullable buffer value to a property value; the setter below
                    // converts back with ToNullable, so an empty value round-trips as null.
                    return BOPropertyValue.ToPropertyValue(component.dataBuffer.AwardProbability);
                }

                protected override void CoreSetValue(Proposal component, BOPropertyValue<double> value)
                {
                    component.dataBuffer.AwardProbability = BOPropertyValue.ToNullable(value);
                }

                protected override SecurityTarget GetSecurityTarget()
                {
                    return SecurityTarget.Proposal_GeneralInfo;
                }
            }

            public sealed class TargetPriceProperty: BODecimalPropertyDescriptor<Proposal>
            {
                [System.Diagnostics.DebuggerStepThrough]
                public static TargetPriceProperty GetDescriptor( ) { return sharedDescriptor; }

                private TargetPriceProperty( ): base(PropertyIds.TargetPrice) { }

                private static readonly TargetPriceProperty sharedDescriptor = new TargetPriceProperty( );

                /// <summary>
                /// The price is expressed in the proposal's own Currency, not in the bid currency.
                /// </summary>
                protected override Optional<Currency> CoreGetCurrency(Proposal component)
                {
                    return component.Currency;
                }

                protected override BOPropertyValue<double> CoreGetValue(Proposal component)
                {
                    return BOPropertyValue.ToPropertyValue(component.dataBuffer.TargetPrice);
                }

                protected override void CoreSetValue(Proposal component, BOPropertyValue<double> value)
                {
                    component.dataBuffer.TargetPrice = BOPropertyValue.ToNullable(value);
                }

                protected override SecurityTarget GetSecurityTarget()
                {
                    return SecurityTarget.Proposal_GeneralInfo;
                }
            }

            /// <summary>
            /// Display label for task IDs: always required (a plain true, not dynamic), at most 20
            /// characters, and unique against the summary field definitions.
            /// </summary>
            public sealed class TaskIdLabelProperty: BOPlainTextPropertyDescriptor<Proposal>
            {
                public static TaskIdLabelProperty GetDescriptor( ) { return sharedDescriptor; }

                private TaskIdLabelProperty( ): base(PropertyIds.TaskIdLabel) { }

                private static readonly TaskIdLabelProperty sharedDescriptor = new TaskIdLabelProperty( );

                protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
                {
                    return true;
                }

                protected override int CoreGetMaxLength(IComponentContext context)
                {
                    return 20;
                }

                protected override BOPropertyValue<string> CoreGetValue(Proposal component)
                {
                    return component.dataBuffer.TaskIdLabel;
                }

                protected override void CoreSetValue(Proposal component, BOPropertyValue<string> value)
                {
                    component.dataBuffer.TaskIdLabel = value.Value;
                }

                protected override void EnsureValidValue(Proposal component, BOPropertyValue<string> value)
                {
                    base.EnsureValidValue(component, value);

                    // Looks up the proposed label among the proposal's summary field definitions;
                    // a non-null result means the label is already taken.
                    var conflict = component.SummaryFieldDefinitions.Find(value.Value);

                    if (conflict != null)
                    {
                        // The message names the conflicting definition through its
                        // ComponentDescription, so the user can see which field holds the label.
                        string message = ExceptionMessage.Format(BOExceptionMessage.UniquenessViolated, conflict.ComponentDescription);
                        throw new BOPropertyValueException(component, this, value, message);
                    }
                }

                protected override SecurityTarget GetSecurityTarget()
                {
                    return SecurityTarget.Proposal_SummaryFieldInfo;
                }
            }

            public sealed class TaskIdTypeProperty: BOEnumPropertyDescriptor<Proposal, NameType>
            {
                public static TaskIdTypeProperty GetDescriptor( ) { return sharedDescriptor; }

                private TaskIdTypeProperty( ): base(PropertyIds.TaskIdType) { }

                private static readonly TaskIdTypeProperty sharedDescriptor = new TaskIdTypeProperty( );

                /// <summary>
                /// NameType.None is excluded both here and in CoreSupports, so a task ID type can
                /// never be set to None.
                /// </summary>
                protected override bool IsDefined(NameType value)
                {
                    return value != NameType.None && base.IsDefined(value);
                }

                protected override bool CoreSupports(NameType value)
                {
                    return !value.IsNone();
                }

                protected override BOPropertyValue<NameType> CoreGetValue(Proposal component)
                {
                    return component.dataBuffer.TaskIdType;
                }

                protected override void CoreSetValue(Proposal component, BOPropertyValue<NameType> value)
                {
                    // Once the proposal has any task, the type is frozen. The check runs before
                    // any buffer change, so a rejected call leaves everything as it was.
                    if (component.Tasks.items.Count > 0)
                        throw new BOPropertyException(component, this, BOPropertyExceptionMessage.CannotChangeTaskIdType);

                    // The task auto-number is reset only when moving from an auto-number type to a
                    // non-auto-number type; moving between two auto-number types, or from a
                    // non-auto-number type, does not reset it.
                    if (component.dataBuffer.TaskIdType.IsAutoNumber() && !value.Value.IsAutoNumber())
                        component.ResetTaskAutoNumber();

                    component.dataBuffer.TaskIdType        = value.Value;
                    // Whatever the new type, sort type goes back to Numeric and max length back to
                    // 255. For example, a text type that was limited to 30 characters ends up at
                    // 255 after any type change.
                    component.dataBuffer.TaskIdSortType    = SummaryFieldSortType.Numeric;
                    component.dataBuffer.TaskIdMaxLength   = 255;
                }

                protected override SecurityTarget GetSecurityTarget()
                {
                    return SecurityTarget.Proposal_SummaryFieldInfo;
                }
            }

            public sealed class TaskIdSortTypeProperty: BOEnumPropertyDescriptor<Proposal, SummaryFieldSortType>
            {
                public static TaskIdSortTypeProperty GetDescriptor( ) { return sharedDescriptor; }

                private TaskIdSortTypeProperty( ): base(PropertyIds.TaskIdSortType) { }

                private static readonly TaskIdSortTypeProperty sharedDescriptor = new TaskIdSortTypeProperty( );

                /// <summary>
                /// An empty sort type is treated as SummaryFieldSortType.None.
                /// </summary>
                protected override SummaryFieldSortType? CoreGetEmptySubstitute()
                {
                    return SummaryFieldSortType.None;
                }

                protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
                {
                    // The context-level default is "not read-only" and is marked dynamic; per
                    // proposal, the overload below locks the field unless TaskIdType is text.
                    return BOPropertyAttribute.Dynamic(false);
                }

                protected override bool CoreIsReadOnly(Proposal component)
                {
                    return !component.dataBuffer.TaskIdType.IsText();
                }

                protected override BOPropertyValue<SummaryFieldSortType> CoreGetValue(Proposal component)
                {
                    return component.dataBuffer.TaskIdSortType;
                }

                protected override void CoreSetValue(Proposal component, BOPropertyValue<SummaryFieldSortType> value)
                {
                    component.dataBuffer.TaskIdSortType = value.Value;
                }

                protected override SecurityTarget GetSecurityTarget()
                {
                    return SecurityTarget.Proposal_SummaryFieldInfo;
                }
            }

            /// <summary>
            /// Maximum task ID length as a byte. It is editable only for text ID types, and its
            /// lower bound depends on the tasks that already exist.
            /// </summary>
            public sealed class TaskIdMaxLengthProperty: BOIntegerPropertyDescriptor<Proposal, byte>
            {
                public static TaskIdMaxLengthProperty GetDescriptor( ) { return sharedDescriptor; }

                private TaskIdMaxLengthProperty( ): base(PropertyIds.TaskIdMaxLength) { }

                private static readonly TaskIdMaxLengthProperty sharedDescriptor = new TaskIdMaxLengthProperty( );

                protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
                {
                    return true;
                }

                protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(false);
                }

                protected override bool CoreIsReadOnly(Proposal component)
                {
                    return !component.dataBuffer.TaskIdType.IsText();
                }

                protected override ValueRange<byte> CoreGetRange(IComponentContext context)
                {
                    // Without a specific proposal the allowed range is 1 to 255.
                    return Range(1, 255);
                }

                protected override ValueRange<byte> CoreGetRange(Proposal component)
                {
                    // For a given proposal the lower bound is raised so the limit can never be
                    // smaller than an existing task name.
                    return Range(GetMinLength(component), 255);
                }

                /// <summary>
                /// Computes the shortest allowed max length. It starts at 1, returns immediately
                /// for auto-number types, and otherwise takes the longest task name. Example: names
                /// "A1" and "ABC12" give 5, so the range becomes 5 to 255.
                /// </summary>
                private static byte GetMinLength(Proposal component)
                {
                    byte minLength = 1;

                    if (component.dataBuffer.TaskIdType.IsAutoNumber()) return minLength;

                    foreach (var task in component.Tasks.items)
                    {
                        byte  itemLength = (byte)task.DataBuffer.Name.Length;

                        if (minLength < itemLength)
                        {
                            // Stops scanning once 255 is reached, because a byte length cannot go
                            // higher and the result is already at the range's upper bound.
                            if ((minLength = itemLength) >= 255)
                            break;
                        }
                    }

                    return minLength;
                }

                protected override BOPropertyValue<byte> CoreGetValue(Proposal component)
                {
                    return component.dataBuffer.TaskIdMaxLength;
                }

                protected override void CoreSetValue(Proposal component, BOPropertyValue<byte> value)
                {
                    component.dataBuffer.TaskIdMaxLength = value.Value;
                }

                protected override SecurityTarget GetSecurityTarget()
                {
                    return SecurityTarget.Proposal_SummaryFieldInfo;
                }
            }

            /// <summary>
            /// Type of the resource IDs under tasks, with the same freeze and auto-number reset
            /// pattern as TaskIdTypeProperty, but applied to resources.
            /// </summary>
            public sealed class ResourceIdTypeProperty: BOEnumPropertyDescriptor<Proposal, NameType>
            {
                public static ResourceIdTypeProperty GetDescriptor( ) { return sharedDescriptor; }

                private ResourceIdTypeProperty( ): base(PropertyIds.ResourceIdType) { }

                private static readonly ResourceIdTypeProperty sharedDescriptor = new ResourceIdTypeProperty( );

                protected override BOPropertyValue<NameType> CoreGetValue(Proposal component)
                {
                    return component.dataBuffer.ResourceIdType;
                }

                protected override void CoreSetValue(Proposal component, BOPropertyValue<NameType> value)
                {
                    // The type is frozen as soon as any task holds at least one resource; tasks
                    // with no resources do not block the change.
                    if (component.Tasks.items.Any(task => task.Resources.items.Count > 0))
                        throw new BOPropertyException(component, this, BOPropertyExceptionMessage.CannotChangeResourceIdType);

                    // Leaving an auto-number type resets the resource auto-numbers of the tasks
                    // before the new type is stored.
                    if (component.dataBuffer.ResourceIdType.IsAutoNumber() && !value.Value.IsAutoNumber())
                        component.ResetTaskResourceAutoNumbers();

                    component.dataBuffer.ResourceIdType = value.Value;
                }

                protected override SecurityTarget GetSecurityTarget()
                {
                    return SecurityTarget.Proposal_TaskInputInfo;
                }
            }

            /// <summary>
            /// A family of numbered text fields sharing one base id. The unindexed shared
            /// descriptor stands for the whole family and holds no value, while each indexed
            /// descriptor addresses one slot in dataBuffer.TextFields.
            /// </summary>
            public sealed class TextFieldProperty: BOPlainTextPropertyDescriptor<Proposal>
            {
                public static readonly BOCorePropertyId BaseId = PropertyIds.Text;

                public static TextFieldProperty GetDescriptor( ) { return sharedDescriptor; }
                /// <summary>
                /// Builds a new descriptor on every call instead of caching one per index, so
                /// callers get a distinct instance each time.
                /// </summary>
                public static TextFieldProperty GetDescriptor(int index) { return new TextFieldProperty(BaseId.Indexed(index)); }

                /// <summary>
                /// Maps a property id back to a descriptor. The same base with no index gives the
                /// shared instance, the same base with an int index gives a new indexed instance,
                /// and anything else (another base or a non-int index) gives null.
                /// </summary>
                internal static TextFieldProperty TryGetDescriptor(BOPropertyId propertyId)
                {
                    if (propertyId.Base == BaseId)
                    {
                        if (!propertyId.HasIndex)               return GetDescriptor();
                        if (propertyId.HasIndexOfType<int>())   return new TextFieldProperty(propertyId);
                    }

                    return null;
                }

                private TextFieldProperty(BOPropertyId id): base(id) { }

                private static readonly TextFieldProperty sharedDescriptor = new TextFieldProperty(BaseId);

                public int? Index
                {
                    // Null for the unindexed family descriptor, otherwise the int index carried by
                    // the id.
                    get { return Id.HasIndex ? (int?)Id.GetIndexOfType<int>() : null; }
                }

                protected sealed override bool CoreSupportsValue( )
                {
                    // Only indexed descriptors carry a value; the family descriptor has none.
                    return Id.HasIndex;
                }

                protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
                {
                    // Read-only if the base says so, if the descriptor has no index, or if the
                    // workspace's ProposalDefaults marks the text field at this index as disabled.
                    // The HasIndex test comes before Index.Value, so Index.Value is never
                    // evaluated for the unindexed descriptor.
                    return base.CoreIsReadOnly(context) || !Id.HasIndex || !context.Workspace.ProposalDefaults.TextFields[Index.Value].Enabled;
                }

                protected override BOPropertyValue<string> CoreGetValue(Proposal component)
                {
                    // Uses Index.Value, so it depends on the descriptor being indexed; on the
                    // family descriptor Nullable.Value would throw InvalidOperationException.
                    return component.dataBuffer.TextFields[Index.Value];
                }

                protected override void CoreSetValue(Proposal component, BOPropertyValue<string> value)
                {
                    component.dataBuffer.TextFields[Index.Value] = value.Value;
                }
            }

            /// <summary>
            /// Four report header lines held as a string array.
            /// </summary>
            public sealed class RptHeadLinesProperty: BOPropertyDescriptor<Proposal, string[]>
            {
                [System.Diagnostics.DebuggerStepThrough]
                public static RptHeadLinesProperty GetDescriptor( ) { return sharedDescriptor; }

                private RptHeadLinesProperty( ): base(PropertyIds.RptHeadLines) { }

                private static readonly RptHeadLinesProperty sharedDescriptor = new RptHeadLinesProperty( );

                protected override BOPropertyValue<string[]> CoreGetValue(Proposal component)
                {
                    var items = new string[4];
                    // The getter copies the first four lines into a fresh array, so changing the
                    // returned array does not touch the buffer.
                    Array.Copy(component.dataBuffer.RptHeadLines, items, 4);
                    return items;
                }

                protected override void CoreSetValue(Proposal component, BOPropertyValue<string[]> value)
                {
                    // Rejects the whole set if GetMaxItemLength of the array is over 50, before
                    // anything is copied, so the buffer stays unchanged on failure.
                    if (value.Value.GetMaxItemLength() > 50)
                        throw new BOPropertyException(component, this);

                    // Exactly four elements are copied: any extra elements are ignored, and an
                    // array shorter than four makes Array.Copy throw ArgumentException.
                    Array.Copy(value.Value, component.dataBuffer.RptHeadLines, 4);
                }

                protected override SecurityTarget GetSecurityTarget()
                {
                    return SecurityTarget.Proposal_ReportHeaderInfo;
                }
            }

            /// <summary>
            /// Same four-line, 50-character rules as RptHeadLinesProperty, applied to the company
            /// header lines.
            /// </summary>
            public sealed class RptCompHeadLinesProperty: BOPropertyDescriptor<Proposal, string[]>
            {
                [System.Diagnostics.DebuggerStepThrough]
                public static RptCompHeadLinesProperty GetDescriptor( ) { return sharedDescriptor; }

                private RptCompHeadLinesProperty( ): base(PropertyIds.RptCompHeadLines) { }

                private static readonly RptCompHeadLinesProperty sharedDescriptor = new RptCompHeadLinesProperty( );

                protected override BOPropertyValue<string[]> CoreGetValue(Proposal component)
                {
                    var items = new string[4];
                    Array.Copy(component.dataBuffer.RptCompHeadLines, items, 4);
                    return items;
                }

                protected override void CoreSetValue(Proposal component, BOPropertyValue<string[]> value)
                {
                    if (value.Value.GetMaxItemLength() > 50)
                        throw new BOPropertyException(component, this);

                    Array.Copy(value.Value, component.dataBuffer.RptCompHeadLines, 4);
                }

                protected override SecurityTarget GetSecurityTarget()
                {
                    return SecurityTarget.Proposal_ReportHeaderInfo;
                }
            }

            /// <summary>
            /// Single footer text, stored as plain text with no trimming and a 250-character limit,
            /// even though its id is RptFootLines.
            /// </summary>
            public sealed class RptFooterProperty: BOTextPropertyDescriptor<Proposal>
            {
                [System.Diagnostics.DebuggerStepThrough]
                public static RptFooterProperty GetDescriptor( ) { return sharedDescriptor; }

                private RptFooterProperty( ): base(PropertyIds.RptFootLines) { }

                private static readonly RptFooterProperty sharedDescriptor = new RptFooterProperty( );

                public override TextFormatType FormatType
                {
                    get { return TextFormatType.Plain; }
                }

                public override TextTrimming Trimming
                {
                    get { return TextTrimming.None; }
                }

                protected override int CoreGetMaxLength(IComponentContext context)
                {
                    return 250;
                }

                protected override BOPropertyValue<string> CoreGetValue(Proposal component)
                {
                    return component.dataBuffer.RptFooter;
                }

                protected override void CoreSetValue(Proposal component, BOPropertyValue<string> value)
                {
                    component.dataBuffer.RptFooter = value.Value;
                }

                protected override SecurityTarget GetSecurityTarget()
                {
                    return SecurityTarget.Proposal_ReportFooterInfo;
                }
            }

            /// <summary>
            /// Plain boolean stored directly in the buffer; unlike the other descriptors here, it
            /// overrides no security target.
            /// </summary>
            public sealed class ApplyPSAProperty: BOBooleanPropertyDescriptor<Proposal>
            {
                [System.Diagnostics.DebuggerStepThrough]
                public static ApplyPSAProperty GetDescriptor( ) { return sharedDescriptor; }

                private ApplyPSAProperty( ): base(PropertyIds.ApplyPSA) { }

                private static readonly ApplyPSAProperty sharedDescriptor = new ApplyPSAProperty( );

                protected override BOPropertyValue<bool> CoreGetValue(Proposal component)
                {
                    return component.dataBuffer.ApplyPSA;
                }

                protected override void CoreSetValue(Proposal component, BOPropertyValue<bool> value)
                {
                    component.dataBuffer.ApplyPSA = value.Value;
                }
            }

            public sealed partial class PeoplePerCarProperty: BOIntegerPropertyDescriptor<Proposal, byte>
            {
                /// <summary>
                /// Hands out the single shared PeoplePerCarProperty instance, in the same way as
                /// the descriptors above.
                /// </summary>
                [System.Diagnostics.DebuggerStepThrough]
                public static PeoplePerCarProperty GetDescriptor( ) { return sharedDescriptor; }
            }

        }
    }
}
