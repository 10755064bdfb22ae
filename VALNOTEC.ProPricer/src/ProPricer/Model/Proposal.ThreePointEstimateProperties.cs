/*
 * Defines the editable property descriptors for a proposal's three-point-estimate settings, plus
 * several other proposal-level attributes such as burden cap per head, labor display, curve and
 * material cost rule set. Each descriptor is a singleton that reads and writes one field of the
 * proposal's data buffer and checks values before they are stored. The best-case and worst-case
 * rate-table descriptors share abstract bases. These bases decide when a table is undefined or
 * read-only and reject tables whose type or burden algorithm does not match the proposal's main
 * tables. When a scenario's direct rate table changes, the matching band descriptor is told, so it
 * can drop a band override that is no longer allowed.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Operations;
using System;

namespace VALNOTEC.ProPricer.Model
{
    public sealed partial class Proposal : NamedEntity<Workspace, ProposalCollection, Proposal, ProposalData, ProposalDataBuffer, BOEditContext<ProposalDataBuffer>>.BMObject, IFlexShiftTarget, IAccessTagTarget
    {
        public abstract new partial class Properties : BusinessObject.Properties
        {
            public sealed partial class ProposalQuantityProperty : BOPlainTextPropertyDescriptor<Proposal>
            {
                /// <summary>
                /// One shared instance serves every proposal; descriptors hold no per-proposal
                /// state and always reach the proposal through the component argument.
                /// </summary>
                private static readonly ProposalQuantityProperty sharedDescriptor = new ProposalQuantityProperty();

                protected override void CoreSetValue(Proposal component, BOPropertyValue<string> value)
                {
                    // Only the raw payload is copied into the buffer, so whatever the descriptor
                    // base accepted before calling this becomes the stored quantity text.
                    component.dataBuffer.ProposalQuantity = value.Value;
                }

                protected override SecurityTarget GetSecurityTarget() => SecurityTarget.Proposal_GeneralInfo;
            }

            #region Three Point Estimate

            /// <summary>
            /// Flag that turns three-point estimating on for the proposal; it is stored as a plain
            /// boolean in the buffer with no extra validation here.
            /// </summary>
            public sealed class EnableThreePointEstimateProperty : BOBooleanPropertyDescriptor<Proposal>
            {
                private static readonly EnableThreePointEstimateProperty sharedDescriptor = new EnableThreePointEstimateProperty();

                /// <summary>
                /// Callers obtain the descriptor through this accessor because the constructor is
                /// private, which keeps the same pattern used by every descriptor below.
                /// </summary>
                public static EnableThreePointEstimateProperty GetDescriptor() => sharedDescriptor;

                private EnableThreePointEstimateProperty()
                    : base(PropertyIds.EnableThreePointEstimate)
                {
                }

                protected override BOPropertyValue<bool> CoreGetValue(Proposal component)
                {
                    return component.dataBuffer.EnableThreePointEstimate;
                }

                protected override void CoreSetValue(Proposal component, BOPropertyValue<bool> value)
                {
                    component.dataBuffer.EnableThreePointEstimate = value.Value;
                }

                /// <summary>
                /// Shares the three-point-estimate security target with the two factor descriptors,
                /// so all three fall under the same access rule.
                /// </summary>
                protected override SecurityTarget GetSecurityTarget() => SecurityTarget.Proposal_ThreePointEstimateInfo;
            }

            /// <summary>
            /// Factor applied for the best-case scenario, stored directly in the buffer as a
            /// double.
            /// </summary>
            public sealed class TPEBestCaseFactorProperty : BOFactorPropertyDescriptor<Proposal>
            {
                private static readonly TPEBestCaseFactorProperty sharedDescriptor = new TPEBestCaseFactorProperty();

                public static TPEBestCaseFactorProperty GetDescriptor() => sharedDescriptor;

                private TPEBestCaseFactorProperty()
                    : base(PropertyIds.BestCaseFactor)
                {
                }

                /// <summary>
                /// Allowed range is 0 to 1, and the bound flag names only the maximum as included,
                /// so 1 is valid while 0 itself is not; for example 0.85 is accepted and 1.2 is
                /// outside the range.
                /// </summary>
                protected override ValueRange<double> CoreGetRange(IComponentContext context) => Range(0, 1, RangeBounds.IncludeMax);

                protected override BOPropertyValue<double> CoreGetValue(Proposal component)
                {
                    // The buffer holds a plain double, so it is wrapped into a property value
                    // before being returned.
                    return component.dataBuffer.BestCaseFactor.ToPropertyValue();
                }

                protected override void CoreSetValue(Proposal component, BOPropertyValue<double> value)
                {
                    component.dataBuffer.BestCaseFactor = value.Value;
                }

                protected override SecurityTarget GetSecurityTarget() => SecurityTarget.Proposal_ThreePointEstimateInfo;
            }

            /// <summary>
            /// Factor applied for the worst-case scenario; it mirrors the best-case descriptor
            /// except for its range.
            /// </summary>
            public sealed class TPEWorstCaseFactorProperty : BOFactorPropertyDescriptor<Proposal>
            {
                private static readonly TPEWorstCaseFactorProperty sharedDescriptor = new TPEWorstCaseFactorProperty();

                public static TPEWorstCaseFactorProperty GetDescriptor() => sharedDescriptor;

                private TPEWorstCaseFactorProperty()
                    : base(PropertyIds.WorstCaseFactor)
                {
                }

                /// <summary>
                /// Both ends are inclusive, so any value from 1 through 999 is accepted; 1 means no
                /// increase and 1.5 means half again as much, while 0.9 is rejected.
                /// </summary>
                protected override ValueRange<double> CoreGetRange(IComponentContext context) => Range(1, 999, RangeBounds.Inclusive);

                protected override BOPropertyValue<double> CoreGetValue(Proposal component)
                {
                    return component.dataBuffer.WorstCaseFactor.ToPropertyValue();
                }

                protected override void CoreSetValue(Proposal component, BOPropertyValue<double> value)
                {
                    component.dataBuffer.WorstCaseFactor = value.Value;
                }

                protected override SecurityTarget GetSecurityTarget() => SecurityTarget.Proposal_ThreePointEstimateInfo;
            }

            /// <summary>
            /// Common base for the best-case and worst-case direct, band and burden rate-table
            /// references, fixing their data availability, definedness, read-only behaviour and
            /// security target.
            /// </summary>
            public abstract class TPERateTableProperty<TTable> : BOReferencePropertyDescriptor<Proposal, TTable>
                where TTable : class, IBusinessObject
            {
                private protected TPERateTableProperty(BOPropertyId id)
                    : base(id)
                {
                }

                /// <summary>
                /// The data-available flags are sealed at Master1 for all rate-table descriptors,
                /// so subclasses cannot widen or narrow them.
                /// </summary>
                protected sealed override CoreDataFlags CoreDataAvailableFlags => CoreDataFlags.Master1;

                /// <summary>
                /// When the data model lacks three-point-estimate rate table support, the property
                /// is reported as undefined rather than merely empty.
                /// </summary>
                protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
                {
                    return !DataModel.SupportsTPERateTable;
                }

                /// <summary>
                /// Returns a dynamic true, which makes read-only status depend on each proposal,
                /// decided by the per-component overload below rather than being fixed for the
                /// whole context.
                /// </summary>
                protected sealed override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(true);
                }

                /// <summary>
                /// A proposal without a main direct rate table cannot edit its scenario tables; the
                /// band subclass replaces this rule with its own.
                /// </summary>
                protected override bool CoreIsReadOnly(Proposal component)
                {
                    return component.dataBuffer.DirectRateTable == null;
                }

                /// <summary>
                /// Each descriptor reports both a stored value and an actual value, and the
                /// subclasses supply both from separate buffer fields.
                /// </summary>
                protected sealed override bool CoreSupportsActualValue() => true;

                protected sealed override SecurityTarget GetSecurityTarget() => SecurityTarget.Proposal_ThreePointEstimateRateInfo;
            }

            /// <summary>
            /// Base for the scenario direct rate tables; subclasses provide only the buffer
            /// accessors and the band descriptor they are paired with.
            /// </summary>
            public abstract class TPEDirectRateTableProperty : TPERateTableProperty<IResourceRateTable>
            {
                private protected TPEDirectRateTableProperty(BOPropertyId id)
                    : base(id)
                {
                }

                protected sealed override BOPropertyValue<IResourceRateTable> CoreGetActualValue(Proposal component)
                {
                    return GetActualValue(component.dataBuffer).ToPropertyValue();
                }

                protected sealed override BOPropertyValue<IResourceRateTable> CoreGetValue(Proposal component)
                {
                    return GetValue(component.dataBuffer).ToPropertyValue();
                }

                /// <summary>
                /// Base validation runs first, and the checks below apply only when a table is
                /// supplied, so clearing the value with no table skips them.
                /// </summary>
                protected sealed override void EnsureValidValue(Proposal component, BOPropertyValue<IResourceRateTable> value)
                {
                    base.EnsureValidValue(component, value);

                    if (value.HasValue)
                    {
                        IResourceRateTable newValue = value.Value;

                        // The new table must match the proposal's main direct table in being fully
                        // burdened or not; for example a fully burdened best-case table against a
                        // non-fully-burdened main table is rejected with the table's name.
                        if (newValue.Type.IsFullyBurdened() != component.dataBuffer.DirectRateTable.Type.IsFullyBurdened())
                        {
                            throw new BOPropertyException(component, this, ExceptionMessage.Format(BOPropertyExceptionMessage.TPEDirectRateTable_IncompatibleType, newValue.Name));
                        }

                        // The direct table's own burden table must use the same algorithm as the
                        // proposal's actual burden table; the error names the offending table, its
                        // burden table and the proposal's burden table.
                        if (newValue.BurdenRateTable.Algorithm != component.dataBuffer.ActualBurdenRateTable.Algorithm)
                        {
                            throw new BOPropertyException(component, this, ExceptionMessage.Format(BOPropertyExceptionMessage.TPEDirectRateTable_AlgorithmDiffers, newValue.Name, newValue.BurdenRateTable.Name, component.dataBuffer.ActualBurdenRateTable.Name));
                        }
                    }
                }

                /// <summary>
                /// The value is stored before the band descriptor is notified, so the band check
                /// sees the updated buffer state.
                /// </summary>
                protected sealed override void CoreSetValue(Proposal component, BOPropertyValue<IResourceRateTable> value)
                {
                    SetValue(component.dataBuffer, value.Value);

                    // Lets the paired band descriptor clear its override if the buffer no longer
                    // allows one after this change.
                    GetBandTableProperty().OnDirectRateTablePropertyChanged(component);
                }

                /// <summary>
                /// Actual value and stored value come from separate buffer fields, which lets a
                /// scenario show an effective table even when none is stored.
                /// </summary>
                protected abstract IResourceRateTable GetActualValue(ProposalDataBuffer source);
                protected abstract IResourceRateTable GetValue(ProposalDataBuffer source);
                protected abstract void SetValue(ProposalDataBuffer target, IResourceRateTable value);

                /// <summary>
                /// Pairs each direct descriptor with its band descriptor; best-case returns the
                /// best-case band and worst-case returns the worst-case band.
                /// </summary>
                protected abstract TPEBandRateTableProperty GetBandTableProperty();
            }

            /// <summary>
            /// Base for the scenario band rate tables, which act as overrides that are only
            /// editable when a default band table exists.
            /// </summary>
            public abstract class TPEBandRateTableProperty : TPERateTableProperty<BandRateTable>
            {
                private protected TPEBandRateTableProperty(BOPropertyId id)
                    : base(id)
                {
                }

                /// <summary>
                /// Undefined when either rate bands or three-point-estimate rate tables are
                /// unsupported; both features must be present.
                /// </summary>
                protected sealed override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
                {
                    return !DataModel.SupportsRateBand || !DataModel.SupportsTPERateTable;
                }

                /// <summary>
                /// Replaces the base rule based on the direct table: the band table is read-only
                /// exactly when no override is supported for this proposal.
                /// </summary>
                protected sealed override bool CoreIsReadOnly(Proposal component)
                {
                    return !SupportsOverride(component.dataBuffer);
                }

                protected sealed override BOPropertyValue<BandRateTable> CoreGetActualValue(Proposal component)
                {
                    return GetActualValue(component.dataBuffer);
                }

                protected sealed override BOPropertyValue<BandRateTable> CoreGetValue(Proposal component)
                {
                    return GetValue(component.dataBuffer);
                }

                protected sealed override void CoreSetValue(Proposal component, BOPropertyValue<BandRateTable> value)
                {
                    SetValue(component.dataBuffer, value.Value);
                }

                /// <summary>
                /// Called after a scenario direct table is set; it clears a stored band override
                /// only when one exists and overrides are no longer supported, leaving a null or
                /// still-valid value untouched.
                /// </summary>
                internal void OnDirectRateTablePropertyChanged(Proposal component)
                {
                    var target = component.dataBuffer;

                    if (GetValue(target) != null && !SupportsOverride(target))
                    {
                        SetValue(target, null);
                    }
                }

                /// <summary>
                /// Overrides are supported when either the proposal's general default band table or
                /// the scenario-specific default band table is present; with both null the band
                /// property is read-only and any stored override gets cleared.
                /// </summary>
                protected bool SupportsOverride(ProposalDataBuffer source)
                {
                    return source.DefaultBandRateTable != null
                        || GetDefaultValue(source) != null;
                }

                protected abstract BandRateTable GetActualValue(ProposalDataBuffer source);
                protected abstract BandRateTable GetDefaultValue(ProposalDataBuffer source);
                protected abstract BandRateTable GetValue(ProposalDataBuffer source);
                protected abstract void SetValue(ProposalDataBuffer target, BandRateTable value);
            }

            /// <summary>
            /// Base for the scenario burden tables; it keeps the inherited read-only rule, so these
            /// are not editable when the proposal has no main direct table.
            /// </summary>
            public abstract class TPEBurdenRateTableProperty : TPERateTableProperty<BurdenRateTable>
            {
                private protected TPEBurdenRateTableProperty(BOPropertyId id)
                    : base(id)
                {
                }

                protected sealed override void EnsureValidValue(Proposal component, BOPropertyValue<BurdenRateTable> value)
                {
                    base.EnsureValidValue(component, value);

                    // A supplied burden table must use the same algorithm as the proposal's actual
                    // burden table; with no value supplied the check is skipped.
                    if (value.HasValue && value.Value.Algorithm != component.dataBuffer.ActualBurdenRateTable.Algorithm)
                    {
                        throw new BOPropertyException(component, this, ExceptionMessage.Format(BOPropertyExceptionMessage.TPEBurdenRateTable_AlgorithmDiffers, value.Value.Name, component.dataBuffer.ActualBurdenRateTable.Name));
                    }
                }
            }

            /// <summary>
            /// Best-case direct rate table, bound to the best-case fields of the buffer.
            /// </summary>
            public sealed class TPEBestCaseDirectRateTableProperty : TPEDirectRateTableProperty
            {
                private static readonly TPEBestCaseDirectRateTableProperty sharedDescriptor = new TPEBestCaseDirectRateTableProperty();

                public static TPEBestCaseDirectRateTableProperty GetDescriptor() => sharedDescriptor;

                private TPEBestCaseDirectRateTableProperty()
                    : base(PropertyIds.TPEBestCaseDirectRateTable)
                {
                }

                /// <summary>
                /// The actual value comes from a separate field, so it can differ from the stored
                /// best-case table read on the next line.
                /// </summary>
                protected override IResourceRateTable GetActualValue(ProposalDataBuffer source) => source.TPEBestCaseActualDirectRateTable;
                protected override IResourceRateTable GetValue(ProposalDataBuffer source) => source.TPEBestCaseDirectRateTable;
                protected override void SetValue(ProposalDataBuffer target, IResourceRateTable value) => target.TPEBestCaseDirectRateTable = value;

                /// <summary>
                /// Setting this table notifies the best-case band descriptor, which may then clear
                /// the best-case band override.
                /// </summary>
                protected override TPEBandRateTableProperty GetBandTableProperty() => TPEBestCaseBandRateTableProperty.GetDescriptor();
            }

            /// <summary>
            /// Best-case band rate table; its override is editable only while a general or
            /// best-case default band table exists.
            /// </summary>
            public sealed class TPEBestCaseBandRateTableProperty : TPEBandRateTableProperty
            {
                private static readonly TPEBestCaseBandRateTableProperty sharedDescriptor = new TPEBestCaseBandRateTableProperty();

                public static TPEBestCaseBandRateTableProperty GetDescriptor() => sharedDescriptor;

                private TPEBestCaseBandRateTableProperty()
                    : base(PropertyIds.TPEBestCaseBandRateTable)
                {
                }

                protected override BandRateTable GetValue(ProposalDataBuffer source) => source.TPEBestCaseBandRateTable;
                protected override void SetValue(ProposalDataBuffer target, BandRateTable value) => target.TPEBestCaseBandRateTable = value;

                /// <summary>
                /// The best-case default band table is one of the two inputs to the override check
                /// in the base.
                /// </summary>
                protected override BandRateTable GetDefaultValue(ProposalDataBuffer source) => source.TPEBestCaseDefaultBandRateTable;
                /// <summary>
                /// The actual value shown is the effective best-case band table, kept apart from
                /// the stored override.
                /// </summary>
                protected override BandRateTable GetActualValue(ProposalDataBuffer source) => source.TPEBestCaseEffectiveBandRateTable;
            }

            /// <summary>
            /// Best-case burden rate table; the algorithm check comes from the base, and these
            /// accessors map to the best-case buffer fields.
            /// </summary>
            public sealed class TPEBestCaseBurdenRateTableProperty : TPEBurdenRateTableProperty
            {
                private static readonly TPEBestCaseBurdenRateTableProperty sharedDescriptor = new TPEBestCaseBurdenRateTableProperty();

                public static TPEBestCaseBurdenRateTableProperty GetDescriptor() => sharedDescriptor;

                private TPEBestCaseBurdenRateTableProperty()
                    : base(PropertyIds.TPEBestCaseBurdenRateTable)
                {
                }

                /// <summary>
                /// The actual value is the effective best-case burden table, while the stored value
                /// on the next line is the override itself.
                /// </summary>
                protected override BOPropertyValue<BurdenRateTable> CoreGetActualValue(Proposal component) { return component.dataBuffer.TPEBestCaseEffectiveBurdenRateTable; }
                protected override BOPropertyValue<BurdenRateTable> CoreGetValue      (Proposal component) { return component.dataBuffer.TPEBestCaseBurdenRateTable; }
                protected override void                             CoreSetValue      (Proposal component, BOPropertyValue<BurdenRateTable> value) { component.dataBuffer.TPEBestCaseBurdenRateTable = value.Value; }
            }

            /// <summary>
            /// Worst-case direct rate table, mirroring the best-case descriptor with the worst-case
            /// buffer fields and band pairing.
            /// </summary>
            public sealed class TPEWorstCaseDirectRateTableProperty : TPEDirectRateTableProperty
            {
                private static readonly TPEWorstCaseDirectRateTableProperty sharedDescriptor = new TPEWorstCaseDirectRateTableProperty();

                public static TPEWorstCaseDirectRateTableProperty GetDescriptor() => sharedDescriptor;

                private TPEWorstCaseDirectRateTableProperty()
                    : base(PropertyIds.TPEWorstCaseDirectRateTable)
                {
                }

                protected override IResourceRateTable GetActualValue(ProposalDataBuffer source) => source.TPEWorstCaseActualDirectRateTable;
                protected override IResourceRateTable GetValue(ProposalDataBuffer source) => source.TPEWorstCaseDirectRateTable;
                protected override void SetValue(ProposalDataBuffer target, IResourceRateTable value) => target.TPEWorstCaseDirectRateTable = value;

                protected override TPEBandRateTableProperty GetBandTableProperty() => TPEWorstCaseBandRateTableProperty.GetDescriptor();
            }

            /// <summary>
            /// Worst-case band rate table, mirroring the best-case band descriptor with the
            /// worst-case default and effective fields.
            /// </summary>
            public sealed class TPEWorstCaseBandRateTableProperty : TPEBandRateTableProperty
            {
                private static readonly TPEWorstCaseBandRateTableProperty sharedDescriptor = new TPEWorstCaseBandRateTableProperty();

                public static TPEWorstCaseBandRateTableProperty GetDescriptor() => sharedDescriptor;

                private TPEWorstCaseBandRateTableProperty()
                    : base(PropertyIds.TPEWorstCaseBandRateTable)
                {
                }

                protected override BandRateTable GetValue(ProposalDataBuffer source) => source.TPEWorstCaseBandRateTable;
                protected override void SetValue(ProposalDataBuffer target, BandRateTable value) => target.TPEWorstCaseBandRateTable = value;

                protected override BandRateTable GetDefaultValue(ProposalDataBuffer source) => source.TPEWorstCaseDefaultBandRateTable;
                protected override BandRateTable GetActualValue(ProposalDataBuffer source) => source.TPEWorstCaseEffectiveBandRateTable;
            }

            /// <summary>
            /// Worst-case burden rate table, mirroring the best-case burden descriptor with the
            /// worst-case buffer fields.
            /// </summary>
            public sealed class TPEWorstCaseBurdenRateTableProperty : TPEBurdenRateTableProperty
            {
                private static readonly TPEWorstCaseBurdenRateTableProperty sharedDescriptor = new TPEWorstCaseBurdenRateTableProperty();

                public static TPEWorstCaseBurdenRateTableProperty GetDescriptor() => sharedDescriptor;

                private TPEWorstCaseBurdenRateTableProperty()
                    : base(PropertyIds.TPEWorstCaseBurdenRateTable)
                {
                }

                protected override BOPropertyValue<BurdenRateTable> CoreGetActualValue(Proposal component) { return component.dataBuffer.TPEWorstCaseEffectiveBurdenRateTable; }
                protected override BOPropertyValue<BurdenRateTable> CoreGetValue      (Proposal component) { return component.dataBuffer.TPEWorstCaseBurdenRateTable; }
                protected override void                             CoreSetValue      (Proposal component, BOPropertyValue<BurdenRateTable> value) { component.dataBuffer.TPEWorstCaseBurdenRateTable = value.Value; } 
            }

            #endregion

            /// <summary>
            /// Flag for capping burden per head, available only when the data model supports burden
            /// caps.
            /// </summary>
            public sealed class BurdenCapPerHeadProperty : BOBooleanPropertyDescriptor<Proposal>
            {
                private static readonly BurdenCapPerHeadProperty sharedDescriptor = new BurdenCapPerHeadProperty();

                public static BurdenCapPerHeadProperty GetDescriptor() => sharedDescriptor;

                private BurdenCapPerHeadProperty()
                    : base(PropertyIds.BurdenCapPerHead)
                {
                }

                protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
                {
                    return !DataModel.SupportsBurdenCap;
                }

                protected override BOPropertyValue<bool> CoreGetValue(Proposal component)
                {
                    return component.dataBuffer.BurdenCapPerHead;
                }

                protected override void CoreSetValue(Proposal component, BOPropertyValue<bool> value)
                {
                    component.dataBuffer.BurdenCapPerHead = value.Value;
                }

                /// <summary>
                /// Turning the flag off is always allowed; turning it on needs a yearly rate-card
                /// timescale, so with a monthly timescale true is rejected and false passes.
                /// </summary>
                protected override void EnsureValidValue(Proposal component, BOPropertyValue<bool> value)
                {
                    base.EnsureValidValue(component, value);

                    if (!value.Value) return;

                    // Reads the proposal's internal rate-card timescale as it stands at validation
                    // time.
                    if (component.RateCardTimescaleInternal != TimeUnit.Year)
                    {
                        throw BOPropertyExceptions.InvalidValue(component, this, value.Value, BOPropertyExceptionMessage.Proposal_CapPerHeadOnNonAnnualTimescale);
                    }
                }

                protected override SecurityTarget GetSecurityTarget() => SecurityTarget.Proposal_PricingInfo;
            }

            #region Additional Master Attributes

            /// <summary>
            /// Enum setting for how labor resources are displayed for the proposal.
            /// </summary>
            public sealed class LaborResDisplayProperty : BOEnumPropertyDescriptor<Proposal, LaborResDisplay>
            {
                private static readonly LaborResDisplayProperty sharedDescriptor = new LaborResDisplayProperty();

                public static LaborResDisplayProperty GetDescriptor() => sharedDescriptor;

                private LaborResDisplayProperty()
                    : base(PropertyIds.LaborResDisplay)
                {
                }

                protected override BOPropertyValue<LaborResDisplay> CoreGetValue(Proposal component)
                {
                    return component.dataBuffer.LaborResDisplay;
                }

                protected override void CoreSetValue(Proposal component, BOPropertyValue<LaborResDisplay> value)
                {
                    component.dataBuffer.LaborResDisplay = value.Value;
                }

                /// <summary>
                /// Every enum member except Undefined is accepted, so Undefined cannot be stored
                /// through this descriptor.
                /// </summary>
                protected override bool CoreSupports(LaborResDisplay value) => (value != LaborResDisplay.Undefined);

                protected override SecurityTarget GetSecurityTarget() => SecurityTarget.Proposal_TaskInputInfo;
            }

            /// <summary>
            /// Reference to the proposal's curve, reported under the same Master1 data flags as the
            /// rate tables.
            /// </summary>
            public sealed class CurveProperty : BOReferencePropertyDescriptor<Proposal, Curve>
            {
                private static readonly CurveProperty sharedDescriptor = new CurveProperty();

                public static CurveProperty GetDescriptor() => sharedDescriptor;

                private CurveProperty()
                    : base(PropertyIds.Curve)
                {
                }

                protected override CoreDataFlags CoreDataAvailableFlags => CoreDataFlags.Master1;

                protected override BOPropertyValue<Curve> CoreGetValue(Proposal component)
                {
                    return component.dataBuffer.Curve;
                }

                protected override void CoreSetValue(Proposal component, BOPropertyValue<Curve> value)
                {
                    component.dataBuffer.Curve = value.Value;
                }

                protected override SecurityTarget GetSecurityTarget() => SecurityTarget.Proposal_TaskInputInfo;
            }

            /// <summary>
            /// Reference to the proposal's material cost rule set, also under Master1 data flags,
            /// with its own material consolidation security target.
            /// </summary>
            public sealed class MaterialCostRuleSetProperty : BOReferencePropertyDescriptor<Proposal, MaterialCostRuleSet>
            {
                private static readonly MaterialCostRuleSetProperty sharedDescriptor = new MaterialCostRuleSetProperty();

                public static MaterialCostRuleSetProperty GetDescriptor() => sharedDescriptor;

                private MaterialCostRuleSetProperty()
                    : base(PropertyIds.MaterialCostRuleSet)
                {
                }

                protected override CoreDataFlags CoreDataAvailableFlags => CoreDataFlags.Master1;

                protected override BOPropertyValue<MaterialCostRuleSet> CoreGetValue(Proposal component)
                {
                    return component.dataBuffer.MaterialCostRuleSet;
                }

                protected override void CoreSetValue(Proposal component, BOPropertyValue<MaterialCostRuleSet> value)
                {
                    component.dataBuffer.MaterialCostRuleSet = value.Value;
                }

                protected override SecurityTarget GetSecurityTarget() => SecurityTarget.Proposal_MaterialConsolidationInfo;
            }

            #endregion                
        }

        private static partial class RateTableChangeHelper
        {
            /// <summary>
            /// Checks a proposed direct table together with the proposal's current burden and band
            /// tables by passing them to the four-argument overload.
            /// </summary>
            public static void ValidateChange(Proposal target, IResourceRateTable directRateTable)
            {
                ValidateChange(target, directRateTable, target.dataBuffer.BurdenRateTable, target.dataBuffer.BandRateTable);
            }

            /// <summary>
            /// Checks a proposed burden table together with the proposal's current direct and band
            /// tables by passing them to the same four-argument overload.
            /// </summary>
            public static void ValidateChange(Proposal target, BurdenRateTable burdenRateTable)
            {
                ValidateChange(target, target.dataBuffer.DirectRateTable, burdenRateTable, target.dataBuffer.BandRateTable);
            }
        }
    }
}
