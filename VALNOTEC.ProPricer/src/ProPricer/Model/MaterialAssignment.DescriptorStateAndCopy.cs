/*
 * Holds part of a material assignment entity: its data section flags, its validation rules, a
 * resource-info adapter, a property descriptor lookup, a bit-packed cached state, and its copy,
 * currency, library reference and cost-change hooks. CopyTo rewrites exported content for the
 * target. It picks a task, a name and a sign for quantities, then imports the result. CopyToCore
 * runs CopyTo inside an edit of the target, then copies associated costs and recurses into child
 * elements. Cost-info changes go down to children and into a refresh set, while extended list
 * price invalidation walks up through parent materials. ProposalExchangeRateProvider turns the
 * assignment's currency into either a fixed rate or a per-period lookup.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Operations;
using VALNOTEC.ProPricer.Model.Replication;
using System;
using MaterialAssignmentData = VALNOTEC.ProPricer.Data.Core.DTO.MaterialAssignmentData;
using CoreDataFlags = VALNOTEC.ProPricer.Data.Core.CoreDataFlags;

namespace VALNOTEC.ProPricer.Model
{
    public sealed partial class MaterialAssignment: BusinessEntity<Proposal, MaterialAssignmentCollection, MaterialAssignment, MaterialAssignmentData, MaterialAssignmentDataBuffer, MaterialAssignmentEditContext>.BMObject, IBaseMaterial, ICustomFieldContainer, IStandardObject, ITimescaledConstrainingPeriodProvider, IResourceAssignment, ITaskInfoProvider, IFlexShiftTarget, ICopyProcessor<MaterialAssignment, CopyOptions>, ICopyable<MaterialAssignment>, IProposalCurrencyChangeTarget, ILibraryReferenceContainer
    {
        /// <summary>
        /// Each public constant maps directly onto a CoreDataFlags section. LinkedData is a
        /// property evaluated on each access and returns Master1.
        /// </summary>
        internal new sealed class DataFlags: BusinessEntity.DataFlags
        {
            public const CoreDataFlags CustomFields     = CoreDataFlags.CustomFields;
            public const CoreDataFlags ResourceFields   = CoreDataFlags.ResourceFields;
            public const CoreDataFlags PrpResourceFields= CoreDataFlags.PrpResourceFields;
            public const CoreDataFlags SpreadInfo       = CoreDataFlags.SpreadInfo;
            public const CoreDataFlags Distribution     = CoreDataFlags.Distribution;
            public const CoreDataFlags FYFactors        = CoreDataFlags.FYFactors;
            /// <summary>
            /// Union of Master with all six sections declared above, so passing All requests every
            /// section this entity knows about.
            /// </summary>
            internal const CoreDataFlags All            = CoreDataFlags.Master|CoreDataFlags.ResourceFields|CoreDataFlags.PrpResourceFields|
                                                          CoreDataFlags.SpreadInfo|CoreDataFlags.CustomFields|CoreDataFlags.Distribution|CoreDataFlags.FYFactors;
            internal static CoreDataFlags LinkedData => CoreDataFlags.Master1;
        }

        /// <summary>
        /// Static array shared by every instance. Both rules given AdditionalDependency =
        /// ResourceDependency are also re-evaluated when that dependency changes, not only when
        /// their own property does.
        /// </summary>
        private static readonly BOValidationRule[] rules = new BOValidationRule[]
        {
            new BORequiredPropertyRule(NameProperty.GetDescriptor()),
            new RequiredMaterialRule(),
            new BORequiredPropertyRule(ResourceAssignmentInfo.ResourceProperty.GetDescriptor()) { AdditionalDependency = ResourceDependency },
            new UniqueNameRule(),
            new UniqueMaterialRule(),
            new BOPeriodRule(SpreadInfo.StartDateProperty.GetDescriptor(), SpreadInfo.EndDateProperty.GetDescriptor()),
            new BOProposalResourceRule(ResourceAssignmentInfo.ResourceProperty.GetDescriptor(), ResourceAssignmentInfo.RateBandProperty.GetDescriptor(), true),
            new ResourceAssignmentInfo.ResourceInfoMapRule() { AdditionalDependency = ResourceDependency },
            new BOProposalRateBandRule(ResourceAssignmentInfo.RateBandProperty.GetDescriptor()),
            new BOProposalBurdenPoolRule(ResourceAssignmentInfo.BurdenPoolProperty.GetDescriptor()),
            new BOFiscalYearFactorPeriodRule(),
            new BOFiscalYearFactorSumRule(),
            new DiscreteSpreadTotalAmountRule(),
        };

        /// <summary>
        /// Adapter whose every Core getter and setter reads or writes
        /// Owner.dataBuffer.ResourceAssignmentInfo. The info object keeps no values of its own, so
        /// buffer state is the only source of truth.
        /// </summary>
        private sealed class TaskResourceAssignmentInfo: ResourceAssignmentInfo
        {
            public TaskResourceAssignmentInfo(MaterialAssignment owner): base(owner)
            {
            }

            /// <summary>
            /// The cast is sound because the only constructor accepts a MaterialAssignment as
            /// owner.
            /// </summary>
            public new MaterialAssignment Owner => (MaterialAssignment)owner;

            internal override IBaseResource GetResourceCore() => Owner.dataBuffer.ResourceAssignmentInfo.Resource;
            internal override BurdenPool GetBurdenPoolCore() => Owner.dataBuffer.ResourceAssignmentInfo.BurdenPool;
            internal override double? GetFeeCore() => Owner.dataBuffer.ResourceAssignmentInfo.Fee;
            internal override RateBand GetRateBandCore() => Owner.dataBuffer.ResourceAssignmentInfo.RateBand;
            internal override IResourceFieldStandardValue GetResourceFieldCore(int fieldIndex) => Owner.dataBuffer.ResourceAssignmentInfo.ResourceFields.GetValue(fieldIndex);
            internal override IResourceFieldStandardValue GetFieldCore(int fieldIndex) => Owner.dataBuffer.ResourceAssignmentInfo.Fields.GetValue(fieldIndex);
            internal override AccountingCalendar GetCalendarCore() => Owner.dataBuffer.ResourceAssignmentInfo.Calendar;
            internal override Currency GetCurrencyCore() => Owner.dataBuffer.ResourceAssignmentInfo.Currency;
            /// <summary>
            /// The direct currency getter returns null here, while GetCurrencyCore still reads the
            /// currency held in the buffer.
            /// </summary>
            internal override Currency GetCurrency() => null;

            internal override void SetResourceCore(IBaseResource value) => Owner.dataBuffer.ResourceAssignmentInfo.Resource = value;
            internal override void SetBurdenPoolCore(BurdenPool value) => Owner.dataBuffer.ResourceAssignmentInfo.BurdenPool = value;
            internal override void SetFeeCore(double? value) => Owner.dataBuffer.ResourceAssignmentInfo.Fee = value;
            internal override void SetRateBandCore(RateBand value) => Owner.dataBuffer.ResourceAssignmentInfo.RateBand = value;
            internal override void SetCalendarCore(AccountingCalendar value) => Owner.dataBuffer.ResourceAssignmentInfo.Calendar = value;
            internal override void SetResourceFieldCore(int fieldIndex, IResourceFieldStandardValue value) => Owner.dataBuffer.ResourceAssignmentInfo.ResourceFields.SetValue(fieldIndex, value);
            internal override void SetFieldCore(int fieldIndex, IResourceFieldStandardValue value) => Owner.dataBuffer.ResourceAssignmentInfo.Fields.SetValue(fieldIndex, value);

            /// <summary>
            /// Defaults are written only into ResourceFields, not into Fields. The filter decides
            /// which field definitions receive a default.
            /// </summary>
            protected override void ApplyResourceFieldDefaults(IResourceFieldDefaultValueProvider provider, Func<IResourceFieldDefinition, bool> filter)
            {
                Owner.dataBuffer.ResourceAssignmentInfo.ResourceFields.InitializeDefaults(provider, filter);
            }

            /// <summary>
            /// Currency cannot be edited through this info object.
            /// </summary>
            protected override bool IsCurrencyReadOnly() => true;
            /// <summary>
            /// Whether a resource is required follows the owner's HasToValidateResource result.
            /// </summary>
            protected override bool IsResourceRequired() => Owner.HasToValidateResource();
        }

        /// <summary>
        /// Resolves a property id by checking candidates one after another and returning the first
        /// match. Resource-info ids are tried before the override group and spread ids after the
        /// price group. Any id not matched falls through to the base descriptor.
        /// </summary>
        private sealed class Descriptor : BODescriptor
        {
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                if(propertyId==PropertyIds.Task       ) return TaskProperty.GetDescriptor();
                if(propertyId==PropertyIds.Name       ) return NameProperty.GetDescriptor();
                if(propertyId==PropertyIds.Description) return DescriptionProperty.GetDescriptor();

                if(propertyId==PropertyIds.Material       ) return MaterialProperty.GetDescriptor();
                if(propertyId==PropertyIds.MaterialName   ) return MaterialNameProperty.GetDescriptor();
                if(propertyId==PropertyIds.MaterialDescription) return MaterialDescriptionProperty.GetDescriptor();
                if(propertyId==PropertyIds.PartNumber     ) return PartNumberProperty.GetDescriptor();
                if(propertyId==PropertyIds.UnitOfMeasure  ) return UnitOfMeasureProperty.GetDescriptor();
                if(propertyId==PropertyIds.Currency       ) return CurrencyProperty.GetDescriptor();

                IBOPropertyDescriptor descriptor;
                // TryGetDescriptor yields null for ids it does not own, which lets the chain
                // continue to the checks below.
                if((descriptor=ResourceAssignmentInfo.TryGetDescriptor(propertyId))!=null) return descriptor;

                if(propertyId==PropertyIds.Override   ) return OverrideProperty.GetDescriptor();
                if(propertyId==PropertyIds.Protected  ) return ProtectedProperty.GetDescriptor();
                if(propertyId==PropertyIds.Comments   ) return CommentsProperty.GetDescriptor();
                
                    if(propertyId==PropertyIds.BaseUnitCost    ) return BaseUnitCostProperty.GetDescriptor();
                    if(propertyId==PropertyIds.CostSource      ) return CostSourceProperty.GetDescriptor();
                    if(propertyId==PropertyIds.MatCostSource   ) return MatCostSourceProperty.GetDescriptor();
                    if(propertyId==PropertyIds.CostRule        ) return CostRuleProperty.GetDescriptor();
                if(propertyId==PropertyIds.MatCostRule     ) return MatCostRuleProperty.GetDescriptor();

                if(propertyId==PropertyIds.UnitQty          ) return UnitQtyProperty.GetDescriptor();
                // Some ids map to properties with different names: DeliveryShipQty to
                // ShipQtyProperty, MfgYieldFactor to MfgYieldPercentProperty, AdjustedUpgradeQty
                // to AdjUpgradeQtyProperty. Keep these pairings when editing.
                if(propertyId==PropertyIds.DeliveryShipQty  ) return ShipQtyProperty.GetDescriptor();
                if(propertyId==PropertyIds.UpgradeQty       ) return UpgradeQtyProperty.GetDescriptor();
                if(propertyId==PropertyIds.InventoryQty     ) return InventoryQtyProperty.GetDescriptor();
                if(propertyId==PropertyIds.AdjustedUpgradeQty) return AdjUpgradeQtyProperty.GetDescriptor();
                if(propertyId==PropertyIds.MfgYieldFactor   ) return MfgYieldPercentProperty.GetDescriptor();
                if(propertyId==PropertyIds.MfgYieldQty      ) return MfgYieldQtyProperty.GetDescriptor();
                if(propertyId==PropertyIds.MfgStartQty      ) return MfgStartQtyProperty.GetDescriptor();
                if(propertyId==PropertyIds.DestructiveEvalQty) return DestructiveEvalQtyProperty.GetDescriptor();
                if(propertyId==PropertyIds.TotalMfgStartQty ) return TotalMfgStartQtyProperty.GetDescriptor();

                if(propertyId==PropertyIds.TotalCost       ) return TotalCostProperty.GetDescriptor();
                if(propertyId==PropertyIds.UnitCost        ) return UnitCostProperty.GetDescriptor();
                if(propertyId==PropertyIds.EscalationFactor) return EscalationFactorProperty.GetDescriptor();
                    if(propertyId==PropertyIds.VolumeFactor) return VolumeFactorProperty.GetDescriptor();
                    if(propertyId==PropertyIds.TargetFactor) return TargetFactorProperty.GetDescriptor();
                if(propertyId==PropertyIds.UnitListCost    ) return UnitListCostProperty.GetDescriptor();
                if(propertyId==PropertyIds.ExtendedListPrice) return ExtendedListPriceProperty.GetDescriptor();
                if(propertyId==PropertyIds.UnitPrice       ) return UnitPriceProperty.GetDescriptor();
                if(propertyId==PropertyIds.TotalPrice      ) return TotalPriceProperty.GetDescriptor();

                // Spread ids are tried last before the base fallback, so an id matched earlier
                // never reaches SpreadInfo.
                if((descriptor=SpreadInfo.TryGetDescriptor(propertyId))!=null) return descriptor;

                return base.GetPropertyDescriptor(propertyId);
            }
        }

        private sealed partial class RequiredMaterialRule: BOValidationRule
        {
            /// <summary>
            /// The rule is re-run when either Material or MaterialName changes.
            /// </summary>
            protected override bool CoreIsDependentOf(BOPropertyId propertyId) =>
                propertyId.IsAnyOf(PropertyIds.Material, PropertyIds.MaterialName);
        }

        /// <summary>
        /// Cached per-instance values plus validity bits. Because this is a struct, flag setters
        /// must be applied to the field itself. Changing a local copy leaves the owner's state
        /// untouched.
        /// </summary>
        internal struct DataState
        {
            public Task Task;
            public double ParentShipQty;
            public double ParentTotQty;
            public double TotalCost;
            public double ExtendedListPrice;
            public double EscalationFactor;
            public double? TotalPrice;

            /// <summary>
            /// Eight single-bit values, bits 0 through 7, packed into a 16-bit field.
            /// </summary>
            [Flags]
            private enum Flags: short
            {
                CostProvider            = 1<<0,
                UnitCostValid           = 1<<1,
                InactiveElement         = 1<<2,
                TaskMaterialAssignment  = 1<<3,
                TotalCostValid          = 1<<4,
                EscalationFactorValid   = 1<<5,
                ExtendedListPriceValid  = 1<<6,
                TotalPriceValid         = 1<<7,
            }

            private Flags flags;

            /// <summary>
            /// True when any bit of the given mask is set. With these single-bit values, that means
            /// the named flag.
            /// </summary>
            private bool GetFlag(Flags flag) => (flags&flag)!=0;
            /// <summary>
            /// Sets or clears only the given bits. For example, flags 0b0011 with
            /// SetFlag(UnitCostValid,false) becomes 0b0001.
            /// </summary>
            private void SetFlag(Flags flag, bool value)
            {
                if(value) flags|=flag;
                else      flags&=~flag;
            }

            public bool IsCostProvider            { get => GetFlag(Flags.CostProvider); set => SetFlag(Flags.CostProvider, value); }
            public bool IsUnitCostValid           { get => GetFlag(Flags.UnitCostValid); set => SetFlag(Flags.UnitCostValid, value); }
            public bool IsInactiveElement         { get => GetFlag(Flags.InactiveElement); set => SetFlag(Flags.InactiveElement, value); }
            /// <summary>
            /// Derived without a stored bit: true only for an active element that is a cost
            /// provider.
            /// </summary>
            public bool IsPriceProvider           => !IsInactiveElement && IsCostProvider;
            public bool IsTaskMaterialAssignment  { get => GetFlag(Flags.TaskMaterialAssignment); set => SetFlag(Flags.TaskMaterialAssignment, value); }
            public bool IsTotalCostValid          { get => GetFlag(Flags.TotalCostValid); set => SetFlag(Flags.TotalCostValid, value); }
            public bool IsEscalationFactorValid   { get => GetFlag(Flags.EscalationFactorValid); set => SetFlag(Flags.EscalationFactorValid, value); }
            public bool IsExtendedListPriceValid  { get => GetFlag(Flags.ExtendedListPriceValid); set => SetFlag(Flags.ExtendedListPriceValid, value); }
            public bool IsTotalPriceValid         { get => GetFlag(Flags.TotalPriceValid); set => SetFlag(Flags.TotalPriceValid, value); }
        }

        #region Copy

        /// <summary>
        /// Does nothing unless options.Content is set. Otherwise it exports this assignment's
        /// content, adjusts task id, name and quantity signs, and imports the result into the
        /// target.
        /// </summary>
        void ICopyProcessor<MaterialAssignment, CopyOptions>.CopyTo(MaterialAssignment target, CopyOptions options)
        {
            if(!options.Content)
                return;

            // The copy operation comes from the target's edit context. The flag it returns, kept
            // as contextChange, chooses between the two paths below for task, name and proposal
            // fields.
            var copyOperation = target.editContext.GetService<TaskCopyOperation>();
            var contextChange = copyOperation.EnsureCorrectContext(this, target);

            var data=ExportContent();

            var targetTask=target.Task;

            // Without a source task the target gets none. With a context change or no parent
            // product, the target keeps its own task and periods are made compatible with the
            // source spread. Otherwise a task of the same name is looked up in the target proposal
            // and dropped if it is a summary task or its period does not include the spread's
            // effective period.
            if(Task!=null)
            {
                if(contextChange || parentProduct==null)
                    TaskCopyOperation.EnsureCompatiblePeriods(targetTask.Period, Spread.GetEffectivePeriodInternal(), target);
                else
                {
                    targetTask=copyOperation.TargetProposal.Tasks.Find(Task.Name);
                    if(targetTask!=null&&(targetTask.Type==TaskType.Summary||!targetTask.Period.Includes(Spread.GetEffectivePeriodInternal())))
                        targetTask=null;
                }
            }
            else
                targetTask=null;

            // The resolved task, or its absence, is written into the exported data so that import
            // attaches the copy accordingly.
            if(targetTask!=null)
                data.PrpTaskId=targetTask.Id;
            else
                data.PrpTaskId=null;

            // A name is computed only when the context stays the same. With a task and appending,
            // the name is made unique among assignments of that task; with a task but no
            // appending, the source name is kept; with no task, it is made unique across the
            // target.
            string newName=null;
            if(!contextChange)
            {
                copyOperation.TrySetInfoProperties(ResourceAssignmentInfo, target.ResourceAssignmentInfo, false);
                copyOperation.EnsureValidTargetCurrency(target, Currency);

                // Field items are cleared from the exported data before import. SetProposalFields
                // runs after import to fill them for the target.
                data.ResourceAssignmentInfo.Identity.Fields.Data.Items.Clear();
                    
                if(targetTask!=null)
                    newName=copyOperation.AppendElements() ?
                            target.GenerateName(Name, item => item.Task==targetTask) : Name;
                else
                    newName=target.GenerateName(Name);
            }

            // A subtractive merge negates quantities, so ShipQty 5 is imported as -5 and the
            // spread is negated the same way.
            if(copyOperation.SubtractiveMerge())
            {
                data.ShipQty=-data.ShipQty;
                TaskCopyOperation.Negate(ref data.Spread);
            }

            target.ImportContent(data, CoreDataFlags.None);

            if(!contextChange)
            {
                copyOperation.SetProposalFields(ResourceAssignmentInfo, target.ResourceAssignmentInfo);
                // The rename is applied only when the new name differs from the source buffer's
                // name.
                if(newName!=null && newName!=dataBuffer.Name)
                    target.Name=newName;
            }

            // A non-root target that has a task re-applies its owner's amount to its spread after
            // import.
            if(!target.IsRoot()&&target.HasTask())
                target.Spread.ApplyOwnersAmount();
        }
        #endregion

        /// <summary>
        /// Copies this assignment, then its associated costs, then its child elements into target.
        /// Returns false when the content copy fails and a copy operation absorbed the error; in
        /// that case costs and elements are skipped.
        /// </summary>
        internal bool CopyToCore(MaterialAssignment target)
        {
            // Taken from the current edit client and may be null, in which case every error is
            // rethrown.
            var copyOperation=General.EditClient.Current.GetService<TaskCopyOperation>();

            try{                
                target.ProcessElements=false;
                CopyTo(target);

                // A product material with a task cannot be copied when fiscal-year factor
                // parameters differ. The exception is caught below, which cancels the target edit.
                if(copyOperation!=null && !copyOperation.SameFYFactorParams && target.IsProductMaterial() && target.Task!=null)
                    throw new BOException(target, BOExceptionMessage.Merge_CannotCopyProductMaterial_DifferentFYFactors);

                // Runs only for targets that are not new.
                if(!target.IsNew())
                    target.ResetMaterialContentCore();
                target.EndEdit(null);
            }
            catch(Exception ex)
            {
                // Cancelling comes first so the target is left out of edit before the error is
                // rethrown or reported.
                target.CancelEdit(null);
                if(copyOperation==null) throw;
                copyOperation.OnException(ex, this);
                return false;
            }

            // Reported only for non-product materials whose copy received a different name.
            if(copyOperation!=null && !IsProductMaterial() && Name!=target.Name)
                copyOperation.OnDuplicateAdded(this, target);

            // Each cost gets its own add-and-edit. A failing cost is cancelled and reported, and
            // the loop moves on to the next one.
            foreach(var sourceCost in AssociatedCosts.items)
            {
                var targetCost=target.AssociatedCosts.AddNew(null);
                try{
                    sourceCost.CopyTo(targetCost);
                    targetCost.EndEdit(null);
                }
                catch(Exception ex)
                {
                    targetCost.CancelEdit(null);
                    if(copyOperation==null) throw;
                    copyOperation.OnException(ex, sourceCost);
                }
            }

            // Recurses for each child. The returned flag is ignored, so a failed child does not
            // stop its siblings.
            foreach(var element in Elements.items)
                element.CopyToCore(target.Elements.AddNew(null));

            return true;
        }

        #region IProposalCurrencyChangeTarget

        /// <summary>
        /// True only for an assignment with no currency of its own, a non-zero unit cost, and
        /// cost-provider status.
        /// </summary>
        bool IProposalCurrencyChangeTarget.NeedsChange() =>
            dataBuffer.Currency==null && dataBuffer.UnitCost.HasValue && dataBuffer.UnitCost.Value!=0 && dataBuffer.IsCostProvider();

        void IProposalCurrencyChangeTarget.Change(ProposalCurrencyChangeOperation operation)
        {
            // Converts the unit cost to the new proposal currency. For example, 10 at rate 1.25
            // gives 12.5, rounded to 14 decimals. It reads UnitCost.Value, which NeedsChange
            // confirms has a value.
            SetBaseUnitCost(PPMath.Round(dataBuffer.UnitCost.Value*operation.GetExchangeRate(),14));
        }
        #endregion

        #region ILibraryReferenceContainer
        /// <summary>
        /// Resolves the material, custom fields and cost source first, then delegates to the
        /// resource info and the spread.
        /// </summary>
        void ILibraryReferenceContainer.ResolveReferences(ProposalLibraryReferenceResolver resolver)
        {
            resolver.Resolve(dataBuffer.Material);
            resolver.Resolve(CustomFields);
            resolver.Resolve(dataBuffer.MatCostSource);
            ResourceAssignmentInfo.ResolveReferences(resolver);
            Spread.ResolveReferences(resolver);
        }
        #endregion

        /// <summary>
        /// Stops when Update(this) returns false, skipping refresh queueing, cost invalidation,
        /// propagation to children and the change notification.
        /// </summary>
        internal void OnCostInfoChanged(CostInfoChangeContext changeContext)
        {
            if(!changeContext.Update(this))
                return;

            OnCostInfoChangedCore(changeContext);
            InvalidateCosts();
            if(children!=null)
                children.OnCostInfoChanged(changeContext);
            OnChangedCore(false, false, false, true);
        }

        /// <summary>
        /// Queues the parent collection for refresh, and also the task's material assignment list
        /// when a task is set.
        /// </summary>
        private void OnCostInfoChangedCore(CostInfoChangeContext changeContext)
        {
            changeContext.RefreshSet.Put(parentCollection);
            if(dataState.Task!=null)
                changeContext.RefreshSet.Put(dataState.Task.materialAssignments);
        }

        /// <summary>
        /// Refresh queueing follows Update. The upward walk happens only when the extended list
        /// price was still marked valid: the flag is cleared, then the parent is notified. A root
        /// or an already-invalid node ends the walk.
        /// </summary>
        internal void OnExtendedListPriceChanged(CostInfoChangeContext changeContext)
        {
            if(changeContext.Update(this))
                OnCostInfoChangedCore(changeContext);

            if(dataState.IsExtendedListPriceValid)
            {
                dataState.IsExtendedListPriceValid=false;
                if(!IsRoot())
                    ParentMaterial.OnExtendedListPriceChanged(changeContext);
            }
        }

        /// <summary>
        /// Supplies exchange rates from this assignment's currency to the proposal currency, as
        /// either a fixed value or a per-period lookup.
        /// </summary>
        private class ProposalExchangeRateProvider
        {
            /// <summary>
            /// Shared fixed-rate instances: 0 when no exchange table exists, 1 when no conversion
            /// is needed.
            /// </summary>
            private static readonly ProposalExchangeRateProvider invalid = new ProposalExchangeRateProvider(0);
            private static readonly ProposalExchangeRateProvider rateOfOne = new ProposalExchangeRateProvider(1);

            private bool isConstant;
            private double constantRate;
            private Proposal proposal;
            private Currency sourceCurrency;

            /// <summary>
            /// Case order: no own currency, or the proposal's currency, gives a rate of 1. No table
            /// gives 0. A table with Undefined timescale gives one fixed rate. Anything else gives
            /// a provider that queries the proposal per period.
            /// </summary>
            public static ProposalExchangeRateProvider GetInstance(MaterialAssignment owner)
            {
                var sourceCurrency=owner.Currency;
                var proposal=owner.ParentProposal;

                var refCurrency=proposal.Currency;
                if(sourceCurrency==null || refCurrency==sourceCurrency)
                    return rateOfOne;

                var table=proposal.ExchangeRateTable;

                if(table==null)
                    return invalid;

                if(table.Timescale==TimeUnit.Undefined)
                    return new ProposalExchangeRateProvider(proposal.GetExchangeRate(sourceCurrency, refCurrency, null));

                return new ProposalExchangeRateProvider(proposal, sourceCurrency);
            }

            private ProposalExchangeRateProvider(Proposal proposal, Currency sourceCurrency)
            {
                this.proposal=proposal;
                this.sourceCurrency=sourceCurrency;
            }

            private ProposalExchangeRateProvider(double constantRate)
            {
                isConstant=true;
                this.constantRate=constantRate;
            }

            /// <summary>
            /// A fixed provider ignores period; otherwise the proposal is asked with a null target
            /// currency and the given period.
            /// </summary>
            public double GetRate(TimeFrame period)
            {
                if(isConstant)
                    return constantRate;

                return proposal.GetExchangeRate(sourceCurrency, null, period);
            }

            /// <summary>
            /// True for all fixed forms, including the zero-rate one, so ConstantRate is what tells
            /// an invalid provider apart from a real rate.
            /// </summary>
            public bool IsConstant => isConstant;
            public double ConstantRate => constantRate;

            /// <summary>
            /// Same lookup as GetRate but with no period, for use when no period applies.
            /// </summary>
            public double GetDefaultRate()
            {
                if(isConstant)
                    return constantRate;

                return proposal.GetExchangeRate(sourceCurrency, null, null);
            }
        }
    }
}
