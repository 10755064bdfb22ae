/*
 * Models one material line within a proposal, either under a product or nested under another
 * material, and works out its costs and prices. Public properties mostly read and write through
 * static property descriptors, while the cost-source and cost-rule setters write the data buffer
 * directly, inside a synchronization scope and an active edit. Derived values (total cost,
 * extended list price, total price, average escalation factor) are cached in dataState with
 * validity flags, and InvalidateCosts and InvalidateTotalCost clear those caches. A cost provider
 * prices itself from its base unit cost, factors, spread and exchange rates. An assignment that is
 * not a cost provider sums its children's results instead.
 */
namespace VALNOTEC.ProPricer.Model
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using VALNOTEC.ProPricer.Data;
    using VALNOTEC.ProPricer.Data.Core.DTO;
    using VALNOTEC.ProPricer.General;
    using VALNOTEC.ProPricer.Model.Core;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Model.Core.EditContexts;
    using VALNOTEC.ProPricer.Model.Core.EntityModels;
    using VALNOTEC.ProPricer.Model.General;
    using VALNOTEC.ProPricer.Model.Operations;
    using VALNOTEC.ProPricer.Model.Replication;

    public sealed partial class MaterialAssignment : BusinessEntity<Proposal, MaterialAssignmentCollection, MaterialAssignment, MaterialAssignmentData, MaterialAssignmentDataBuffer, MaterialAssignmentEditContext>.BMObject, IBaseMaterial,
        IResourceAssignment, IResourceAssignmentSource, ITaskInfoProvider, IFlexShiftTarget, ICopyProcessor<MaterialAssignment,
            Model.Operations.CopyOptions>, ICopyable<MaterialAssignment>, IProposalCurrencyChangeTarget, ILibraryReferenceContainer
    {
        /// <summary>
        /// Like the other descriptor-backed properties below, get and set go through the shared
        /// static descriptor, not straight to dataBuffer, so every caller gets the same handling.
        /// </summary>
        public bool LinkTask
        {
            get => LinkTaskProperty.GetDescriptor().GetValue(this);
            set => LinkTaskProperty.GetDescriptor().SetValue(this, value);
        }

        public bool LinkSpread
        {
            get => LinkSpreadProperty.GetDescriptor().GetValue(this);
            set => LinkSpreadProperty.GetDescriptor().SetValue(this, value);
        }

        public bool LinkFYFactors
        {
            get => LinkFYFactorsProperty.GetDescriptor().GetValue(this);
            set => LinkFYFactorsProperty.GetDescriptor().SetValue(this, value);
        }

        public bool Protected
        {
            get => ProtectedProperty.GetDescriptor().GetValue(this);
            set => ProtectedProperty.GetDescriptor().SetValue(this, value);
        }

        public string Comments
        {
            get => CommentsProperty.GetDescriptor().GetValue(this);
            set => CommentsProperty.GetDescriptor().SetValue(this, value);
        }

        /// <summary>
        /// dataBuffer.Currency is null when the base unit cost is already stored in the proposal
        /// currency (see SetBaseUnitCost); a non-null value means the cost is kept in that foreign
        /// currency.
        /// </summary>
        public Currency Currency
        {
            get => CurrencyProperty.GetDescriptor().GetActualValue(this);
            set => CurrencyProperty.GetDescriptor().SetValue(this, value);
        }

        public double BaseUnitCost
        {
            get => BaseUnitCostProperty.GetDescriptor().GetValue(this);
            set => BaseUnitCostProperty.GetDescriptor().SetValue(this, value);
        }

        /// <summary>
        /// Returns null for assignments that are not cost providers, because their cost comes from
        /// their children rather than a base unit cost. Otherwise it pairs BaseUnitCost with
        /// Currency.
        /// </summary>
        public CurrencyAmount GetBaseUnitCost()
        {
            using (Core.Extensions.OpenSynchronizationScope(this))
            {
                this.EnsureIsAccessible();
                return this.dataBuffer.IsCostProvider() ? new CurrencyAmount(this.BaseUnitCost, this.Currency) : null;
            }
        }

        public double EscalationFactor
        {
            get => EscalationFactorProperty.GetDescriptor().GetValue(this);
            set => EscalationFactorProperty.GetDescriptor().SetValue(this, value);
        }

        public double VolumeFactor
        {
            get => VolumeFactorProperty.GetDescriptor().GetValue(this);
            set => VolumeFactorProperty.GetDescriptor().SetValue(this, value);
        }

        public double TargetFactor
        {
            get => TargetFactorProperty.GetDescriptor().GetValue(this);
            set => TargetFactorProperty.GetDescriptor().SetValue(this, value);
        }

        public double UnitCost
        {
            get => UnitCostProperty.GetDescriptor().GetValue(this);
            set => UnitCostProperty.GetDescriptor().SetValue(this, value);
        }

        public double UnitListCost => UnitListCostProperty.GetDescriptor().GetValue(this);

        public double? UnitPrice => UnitPriceProperty.GetDescriptor().GetValueOrDefault(this);

        public string CostSource
        {
            get => CostSourceProperty.GetDescriptor().GetValue(this);
            set => CostSourceProperty.GetDescriptor().SetValue(this, value);
        }

        public IMaterialCostSource MaterialCostSource
        {
            get => MatCostSourceProperty.GetDescriptor().GetValue(this);
            set => MatCostSourceProperty.GetDescriptor().SetValue(this, value);
        }

        /// <summary>
        /// Read straight from the buffer; the value is written only by the SetCostInfo overloads or
        /// cleared by ClearCostInfo.
        /// </summary>
        public double? CostSourceFromQuantity
        {
            get
            {
                this.EnsureIsAccessible();
                return this.dataBuffer.FromQty;
            }
        }

        public double? CostSourceToQuantity
        {
            get
            {
                this.EnsureIsAccessible();
                return this.dataBuffer.ToQty;
            }
        }

        /// <summary>
        /// The second SetCostInfo overload sets this to true whenever a to-quantity was given; the
        /// first copies the source detail's Override flag.
        /// </summary>
        public bool CostSourceToQuantityOverride
        {
            get
            {
                this.EnsureIsAccessible();
                return this.dataBuffer.ToQtyOvrd;
            }
        }

        public string CostRule
        {
            get => CostRuleProperty.GetDescriptor().GetValue(this);
            set => CostRuleProperty.GetDescriptor().SetValue(this, value);
        }

        public MaterialCostRule MaterialCostRule
        {
            get => MatCostRuleProperty.GetDescriptor().GetValue(this);
            set => MatCostRuleProperty.GetDescriptor().SetValue(this, value);
        }

        public double UnitQty
        {
            get => UnitQtyProperty.GetDescriptor().GetValue(this);
            set => UnitQtyProperty.GetDescriptor().SetValue(this, value);
        }

        public double ShipQty
        {
            get => ShipQtyProperty.GetDescriptor().GetValue(this);
            set => ShipQtyProperty.GetDescriptor().SetValue(this, value);
        }

        public double UpgradeQty
        {
            get => UpgradeQtyProperty.GetDescriptor().GetValue(this);
            set => UpgradeQtyProperty.GetDescriptor().SetValue(this, value);
        }

        public double InventoryQty
        {
            get => InventoryQtyProperty.GetDescriptor().GetValue(this);
            set => InventoryQtyProperty.GetDescriptor().SetValue(this, value);
        }

        public double AdjUpgradeQty
        {
            get => AdjUpgradeQtyProperty.GetDescriptor().GetValue(this);
            set => AdjUpgradeQtyProperty.GetDescriptor().SetValue(this, value);
        }

        public double MfgYieldPercent
        {
            get => MfgYieldPercentProperty.GetDescriptor().GetValue(this);
            set => MfgYieldPercentProperty.GetDescriptor().SetValue(this, value);
        }

        public double MfgYieldQty
        {
            get => MfgYieldQtyProperty.GetDescriptor().GetValue(this);
            set => MfgYieldQtyProperty.GetDescriptor().SetValue(this, value);
        }

        public double MfgStartQty
        {
            get => MfgStartQtyProperty.GetDescriptor().GetValue(this);
            set => MfgStartQtyProperty.GetDescriptor().SetValue(this, value);
        }

        public double DestructiveEvalQty
        {
            get => DestructiveEvalQtyProperty.GetDescriptor().GetValue(this);
            set => DestructiveEvalQtyProperty.GetDescriptor().SetValue(this, value);
        }

        public double TotalMfgStartQty
        {
            get => TotalMfgStartQtyProperty.GetDescriptor().GetValue(this);
            set => TotalMfgStartQtyProperty.GetDescriptor().SetValue(this, value);
        }

        public double TotalCost
        {
            get => TotalCostProperty.GetDescriptor().GetValue(this);
            set => TotalCostProperty.GetDescriptor().SetValue(this, value);
        }

        public double ExtendedListPrice => ExtendedListPriceProperty.GetDescriptor().GetValue(this);

        public double? TotalPrice => TotalPriceProperty.GetDescriptor().GetValueOrDefault(this);

        public VALNOTEC.ProPricer.Model.General.ResourceAssignmentInfo ResourceAssignmentInfo => new TaskResourceAssignmentInfo(this);

        /// <summary>
        /// Resolved through the collection manager on each access rather than held in a field.
        /// </summary>
        public MaterialAssignmentCollection Elements => this.parentCollection.Manager.ResolveSubCollection(this);

        public MaterialAssignmentInputMode InputMode
        {
            get
            {
                this.EnsureIsAccessible();
                return this.dataBuffer.InputMode;
            }
        }

        /// <summary>
        /// Outside an edit this always reads true; the flag lives on the edit context, so it can
        /// only be set during an edit.
        /// </summary>
        public bool ProcessElements
        {
            get => !this.IsEditing() || this.editContext.ProcessElements;
            set
            {
                this.EnsureIsEditing();
                this.editContext.ProcessElements = value;
            }
        }

        /// <summary>
        /// Null when the assignment is not under a product, so IBaseMaterial consumers must handle
        /// a missing product.
        /// </summary>
        Product IBaseMaterial.Product
        {
            get
            {
                ProductAssignment parentProduct = this.ParentProduct;
                return parentProduct == null ? null : parentProduct.Product;
            }
        }

        string IBaseMaterial.Name => this.MaterialName;

        string IBaseMaterial.Description => this.MaterialDescription;

        VALNOTEC.ProPricer.Model.General.IBaseResource IBaseMaterial.Resource => this.ResourceAssignmentInfo.Resource;

        IResourceFieldCollection IBaseMaterial.ResourceFields => this.ResourceAssignmentInfo.ResourceFields;

        CustomFieldCollection IBaseMaterial.CustomFields => this.CustomFields;

        /// <summary>
        /// True when the descriptor reports the base unit cost as defined, regardless of its
        /// numeric value (zero counts as a cost).
        /// </summary>
        bool IBaseMaterial.HasUnitCost => BaseUnitCostProperty.GetDescriptor().IsUndefined(this) == false;

        double IBaseMaterial.UnitCost => this.BaseUnitCost;

        /// <summary>
        /// Applies a structured cost source detail and optional rule. A null source clears all cost
        /// source and rule data, and it is rejected if a rule or unit cost is passed with it. A
        /// non-null source must belong to this assignment's material and be in a currency the
        /// proposal supports. The unit cost defaults to the source's own unit cost. Factors are
        /// reset in both cases, so earlier overrides do not carry over.
        /// </summary>
        public void SetCostInfo(
            MaterialCostSourceDetail source,
            MaterialCostRule rule,
            double? unitCost = null,
            bool convertToProposalCurrency = false)
        {
            using (Core.Extensions.OpenSynchronizationScope(this))
            {
                this.EnsureIsEditing();
                if (source == null)
                {
                    if (rule != null || unitCost.HasValue)
                    {
                        throw new ArgumentException();
                    }
                    this.ClearCostInfo(true, true);
                    this.ClearCostRuleInfo(true, true);
                }
                else
                {
                    // source.Parent.Parent must be the buffer's material, meaning the detail's
                    // cost source hangs off this exact material.
                    if (source.Parent.Parent != this.dataBuffer.Material || !this.ParentProposal.Supports(source.Currency))
                    {
                        throw new ArgumentException();
                    }
                    // Only the free-text fields are cleared here because the structured source,
                    // range and rule are overwritten immediately below.
                    this.ClearCostInfo(false, true);
                    this.ClearCostRuleInfo(false, true);
                    this.dataBuffer.MatCostRule = rule;
                    this.dataBuffer.MatCostSource = source.Parent;
                    this.dataBuffer.FromQty = source.FromQty;
                    this.dataBuffer.ToQty = source.ToQty;
                    this.dataBuffer.ToQtyOvrd = source.Override;
                    // convertToProposalCurrency forces conversion into the proposal currency even
                    // when the proposal allows multiple currencies.
                    SetBaseUnitCost(unitCost ?? source.UnitCost, source.Currency, convertToProposalCurrency);
                }
                this.ResetFactors();
                this.ContentChanged();
            }
        }

        /// <summary>
        /// Sets cost source and rule either as free text or as structured objects. Any existing
        /// source and rule data are replaced rather than merged. A structured source is allowed
        /// only for Buy materials that are cost providers. A structured rule is allowed only
        /// together with a structured source.
        /// </summary>
        public void SetCostInfo(
            IMaterialCostSource materialCostSource,
            string costSource,
            double? costSourceFromQuantity,
            double? costSourceToQuantity,
            MaterialCostRule materialCostRule,
            string costRule,
            double baseUnitCost)
        {
            using (Core.Extensions.OpenSynchronizationScope(this))
            {
                this.EnsureIsAccessible();
                this.EnsureIsEditing();
                // Both flags are taken before any clearing, so they describe the assignment as it
                // is and not the partly reset buffer.
                var isCostProvider = this.dataBuffer.IsCostProvider();
                var isBuyMaterial = isCostProvider && this.dataBuffer.Material != null &&
                    this.dataBuffer.Material.MakeBuy == MakeBuy.Buy;
                this.ClearCostInfo(true, true);
                if (materialCostSource == null)
                {
                    // Free text is trimmed; null stays null.
                    this.dataBuffer.CostSource = costSource != null ? costSource.Trim() : null;
                }
                else
                {
                    if (!isBuyMaterial)
                    {
                        throw new ProPricerException(BOExceptionMessage.MaterialAssignment_CannotApplyMaterialCostSource);
                    }
                    if (materialCostSource.Parent != this.dataBuffer.Material)
                    {
                        throw new ArgumentException();
                    }
                    this.dataBuffer.MatCostSource = materialCostSource;
                    if (costSourceFromQuantity.HasValue)
                    {
                        // The from-quantity must be at least 0 with no upper limit. For example,
                        // from -1 is rejected, from 10 to 5 is rejected, and from 5 with no
                        // to-quantity is accepted.
                        var valueRange = new ValueRange<double>(0.0, null, RangeBounds.Inclusive);
                        if (!valueRange.Contains(costSourceFromQuantity.Value))
                        {
                            throw new ProPricerException(ExceptionMessage.Format(BOExceptionMessage.FieldValueOutOfRange,
                                BOPropertyDescription.CostSourceFromQuantity.Value, valueRange.ToString()));
                        }
                        if (costSourceToQuantity.HasValue && costSourceFromQuantity.Value > costSourceToQuantity.Value)
                        {
                            throw new ProPricerException(ExceptionMessage.Format(BOExceptionMessage.StartEnd.Value,
                                BOPropertyDescription.CostSourceFromQuantity.Value,
                                BOPropertyDescription.CostSourceToQuantity.Value));
                        }
                    }
                    this.dataBuffer.FromQty = costSourceFromQuantity;
                    this.dataBuffer.ToQty = costSourceToQuantity;
                    // The override flag simply records whether a to-quantity was supplied.
                    this.dataBuffer.ToQtyOvrd = costSourceToQuantity.HasValue;
                }
                this.ClearCostRuleInfo(true, true);
                if (materialCostRule == null)
                {
                    this.dataBuffer.CostRule = costRule != null ? costRule.Trim() : null;
                }
                else
                {
                    // A structured rule without a structured source in the same call is refused.
                    if (materialCostSource == null)
                    {
                        throw new ProPricerException(BOExceptionMessage.MaterialAssignment_CannotApplyMaterialCostRule);
                    }
                    this.dataBuffer.MatCostRule = materialCostRule;
                }
                // Assignments that are not cost providers keep the new source and rule data, but
                // no base unit cost is written, since their cost is derived from children.
                if (!isCostProvider)
                {
                    return;
                }
                // This overload stores the value as given and leaves dataBuffer.Currency
                // untouched, so the number is read in whatever currency the buffer already holds.
                this.SetBaseUnitCost(baseUnitCost);
            }
        }

        /// <summary>
        /// The two flags are independent: source drops the structured rule object, and text drops
        /// the free-text CostRule string.
        /// </summary>
        private void ClearCostRuleInfo(bool source, bool text)
        {
            if (source)
            {
                this.dataBuffer.MatCostRule = null;
            }
            if (!text)
            {
                return;
            }
            this.dataBuffer.CostRule = null;
        }

        /// <summary>
        /// source drops the structured cost source together with its quantity range and override
        /// flag; text drops only the free-text CostSource string.
        /// </summary>
        private void ClearCostInfo(bool source, bool text)
        {
            if (source)
            {
                this.dataBuffer.MatCostSource = null;
                this.dataBuffer.FromQty = new double?();
                this.dataBuffer.ToQty = new double?();
                this.dataBuffer.ToQtyOvrd = false;
            }
            if (!text)
            {
                return;
            }
            this.dataBuffer.CostSource = null;
        }

        /// <summary>
        /// Sets the three stored factor overrides back to null and then invalidates cached costs,
        /// so every derived value is recomputed with the cleared factors.
        /// </summary>
        private void ResetFactors()
        {
            this.dataBuffer.EscalationFactor = new double?();
            this.dataBuffer.TargetFactor = new double?();
            this.dataBuffer.VolumeFactor = new double?();
            this.InvalidateCosts();
        }

        public VALNOTEC.ProPricer.Model.General.CoreObject Parent => this.ParentObject;

        /// <summary>
        /// The parent is resolved in order: the parent material, then the owning product, then the
        /// collection's parent.
        /// </summary>
        protected override VALNOTEC.ProPricer.Model.General.CoreObject GetParentObject() =>
            this.ParentMaterial ?? (VALNOTEC.ProPricer.Model.General.CoreObject)this.parentProduct ?? this.parentCollection.Parent;

        public MaterialAssignment ParentMaterial => this.parentCollection.ParentMaterial;

        public ProductAssignment ParentProduct => this.parentProduct;

        public bool IsRoot() => this.parentCollection.IsRoot();

        public bool IsTaskRoot()
        {
            using (Core.Extensions.OpenSynchronizationScope(this))
            {
                this.EnsureIsAccessible();
                return this.IsTaskRootCore();
            }
        }

        /// <summary>
        /// Returns true when there is no parent material. If there is one, it returns false when
        /// the assignment is linked to its parent's task, or when any ancestor material has the
        /// same task. For example, with A(T1) &gt; B(T2) &gt; C(T1), B is a task root, but C is not
        /// because A shares T1.
        /// </summary>
        internal bool IsTaskRootCore()
        {
            MaterialAssignment parentMaterial = this.ParentMaterial;
            if (parentMaterial != null)
            {
                if (this.LinkTaskCore)
                {
                    return false;
                }
                do
                {
                    if (parentMaterial.dataState.Task == this.dataState.Task)
                    {
                        return false;
                    }
                    MaterialAssignment materialAssignment;
                    parentMaterial = materialAssignment = parentMaterial.ParentMaterial;
                }
                while (parentMaterial != null);
            }
            return true;
        }

        public bool IsProductMaterial() => this.parentProduct != null;

        /// <summary>
        /// A product root is a product material that sits at the top level of its collection.
        /// </summary>
        public bool IsProductRoot() => this.IsProductMaterial() && this.IsRoot();

        public bool IsProposalSpecific()
        {
            using (Core.Extensions.OpenSynchronizationScope(this))
            {
                this.EnsureIsAccessible();
                return this.dataBuffer.IsProposalSpecific();
            }
        }

        /// <summary>
        /// Proposal-specific data is only offered for top-level assignments that are not under a
        /// product.
        /// </summary>
        public bool SupportsProposalSpecific() => !this.IsProductMaterial() && this.IsRoot();

        public bool IsInactiveElement() => this.dataState.IsInactiveElement;

        /// <summary>
        /// These Core accessors read and write the buffer directly, bypassing the descriptors, for
        /// internal use where descriptor handling is not wanted.
        /// </summary>
        private bool LinkSpreadCore
        {
            get => this.dataBuffer.LinkSpread;
            set => this.dataBuffer.LinkSpread = value;
        }

        private bool LinkFYFactorsCore
        {
            get => this.dataBuffer.LinkFYFactors;
            set => this.dataBuffer.LinkFYFactors = value;
        }

        private bool LinkTaskCore
        {
            get => this.dataBuffer.LinkTask;
            set => this.dataBuffer.LinkTask = value;
        }

        internal int GetQtyPrecision() => this.ParentWorkspace.SystemSettings.MaterialQtyPrecision;

        /// <summary>
        /// Runs after quantity data changes. When there is a task, a continuous (non-discrete)
        /// spread is rescaled to the owner's amount. A discrete spread is re-applied only for a
        /// root in Direct input mode, or for a child that has LinkSpread set; otherwise a discrete
        /// spread is left as it is. Costs are invalidated and a content change is raised in every
        /// case.
        /// </summary>
        private void OnQuantityDataChanged()
        {
            if (this.HasTask())
            {
                SpreadInfo spread = this.Spread;
                if (!spread.Method.IsDiscrete())
                {
                    spread.AdjustToOwnersAmount();
                }
                else if (this.IsRoot() ? this.dataBuffer.InputMode == MaterialAssignmentInputMode.Direct : this.LinkSpreadCore)
                {
                    spread.ApplyOwnersAmount();
                }
            }
            this.InvalidateCosts();
            this.ContentChanged();
        }

        /// <summary>
        /// With original set during an edit, this returns the unit quantity from before the edit,
        /// or 0 for a new object; otherwise it returns the current buffer value.
        /// </summary>
        private double GetUnitQty(bool original) => !original || !this.IsEditing() ? this.dataBuffer.UnitQty : (this.IsNew() ? 0.0 : this.editContext.OriginalDataBuffer.UnitQty);

        /// <summary>
        /// With per-period escalation there is no single stored factor, so an average is derived
        /// from the resulting unit cost.
        /// </summary>
        private double GetEscalationFactor() => this.dataBuffer.PerPeriodEscalationFactors() ? this.GetAverageEscalationFactor() : this.dataBuffer.GetEscalationFactor();

        /// <summary>
        /// Back-solves the factor as unitCost / (base × target × volume) and caches it until costs
        /// are invalidated. For example, with a base of 10, factors of 1 and a unit cost of 12, the
        /// result is 1.2. A zero denominator yields 1.0 to avoid dividing by zero.
        /// </summary>
        private double GetAverageEscalationFactor()
        {
            if (!this.dataState.IsEscalationFactorValid)
            {
                double num = this.GetProposalBaseUnitCost() * this.dataBuffer.GetTargetFactor() * this.dataBuffer.GetVolumeFactor();
                this.dataState.EscalationFactor = num == 0.0 ? 1.0 : this.GetUnitCost() / num;
                this.dataState.IsEscalationFactorValid = true;
            }
            return this.dataState.EscalationFactor;
        }

        private void SetEscalationFactor(double? escalationFactor)
        {
            this.dataBuffer.EscalationFactor = escalationFactor;
            this.InvalidateCosts();
        }

        /// <summary>
        /// Uses three cases. If TotalMfgStartQty is non-zero, the result is total cost / quantity,
        /// so 100 / 4 = 25. Otherwise, an assignment that is not a cost provider sums child UnitQty
        /// × child unit cost. A cost provider uses the base cost in proposal currency × escalation
        /// × target × volume.
        /// </summary>
        private double GetUnitCost()
        {
            double totalMfgStartQty = this.dataBuffer.TotalMfgStartQty;
            if (totalMfgStartQty != 0.0)
                return this.GetTotalCost() / totalMfgStartQty;
            if (!this.dataBuffer.IsCostProvider())
                return this.GetChildrenCost((Func<MaterialAssignment, double>)(child => child.dataBuffer.UnitQty * child.GetUnitCost()));
            return this.GetProposalBaseUnitCost() * this.dataBuffer.GetEscalationFactor() * this.dataBuffer.GetTargetFactor() *
                this.dataBuffer.GetVolumeFactor();
        }

        /// <summary>
        /// Divides the extended list price by the start quantity; with a zero quantity it falls
        /// back to the unit cost.
        /// </summary>
        private double GetUnitListCost()
        {
            double totalMfgStartQty = this.dataBuffer.TotalMfgStartQty;
            return totalMfgStartQty != 0.0 ? this.GetExtendedListPrice() / totalMfgStartQty : this.GetUnitCost();
        }

        /// <summary>
        /// With a non-zero quantity, the result is null when the total price is null. With a zero
        /// quantity, cost providers give null, while other assignments combine the children's
        /// UnitQty × unit price with MathUtils.Add starting from null. Unlike the double overload,
        /// children with zero UnitQty are not skipped here.
        /// </summary>
        private double? GetUnitPrice()
        {
            double totalMfgStartQty = this.dataBuffer.TotalMfgStartQty;
            if (totalMfgStartQty != 0.0)
                return this.GetTotalPrice().HasValue ? new double?(this.GetTotalPrice().GetValueOrDefault() / totalMfgStartQty) : new double?();
            return this.dataBuffer.IsCostProvider() ? new double?() : this.GetChildrenCost((Func<MaterialAssignment, double?>)(child =>
            {
                double unitQty = child.dataBuffer.UnitQty;
                double? unitPrice = child.GetUnitPrice();
                return !unitPrice.HasValue ? new double?() : new double?(unitQty * unitPrice.GetValueOrDefault());
            }));
        }

        /// <summary>
        /// Callers rely on a unit cost having been set, because a null UnitCost makes .Value throw
        /// InvalidOperationException.
        /// </summary>
        private double GetBaseUnitCostValue() => this.dataBuffer.UnitCost.Value;

        /// <summary>
        /// Converts with the proposal only when a foreign currency is stored; a null currency means
        /// the value is already in the proposal currency.
        /// </summary>
        private double GetProposalBaseUnitCost()
        {
            double baseUnitCostValue = this.GetBaseUnitCostValue();
            if (this.dataBuffer.Currency != null)
                baseUnitCostValue = this.ParentProposal.Convert(baseUnitCostValue, this.dataBuffer.Currency);
            return baseUnitCostValue;
        }

        /// <summary>
        /// Returns 0 when there are no children. Children with zero UnitQty are skipped, so they
        /// add nothing even if the extractor would return a non-zero value.
        /// </summary>
        private double GetChildrenCost(Func<MaterialAssignment, double> costExtractor)
        {
            double num = 0.0;
            if (this.children != null && this.children.CoreCount != 0)
            {
                foreach (MaterialAssignment child in this.children.items)
                {
                    if (child.dataBuffer.UnitQty != 0.0)
                        num += costExtractor(child);
                }
            }
            return num;
        }

        private double? GetChildrenCost(Func<MaterialAssignment, double?> costExtractor)
        {
            double? nullable = new double?();
            if (this.children != null && this.children.CoreCount != 0)
            {
                foreach (MaterialAssignment child in this.children.items)
                    nullable = VALNOTEC.Core.MathUtils.Add(nullable, costExtractor(child));
            }
            return nullable;
        }

        /// <summary>
        /// An existing assignment whose material was not changed during the edit keeps its current
        /// effective unit cost, stored in proposal currency. Otherwise the material's own unit cost
        /// is taken in the material's currency if the proposal supports it, or 0 if it does not.
        /// For existing objects this reads the edit context, so it needs an active edit.
        /// </summary>
        private void InitializeBaseUnitCost()
        {
            if (!this.IsNew() && this.dataBuffer.Material == this.editContext.OriginalDataBuffer.Material)
            {
                this.SetBaseUnitCostCore(this.GetUnitCost(), (Currency)null);
            }
            else
            {
                IMaterial material = this.dataBuffer.Material;
                Currency currency = ((ICurrencyProvider)material).Currency;
                if (this.ParentProposal.Supports(currency))
                    this.SetBaseUnitCost(material.UnitCost, currency);
                else
                    this.SetBaseUnitCostCore(0.0, (Currency)null);
            }
        }

        /// <summary>
        /// Three cases. If the currency matches the proposal's, the value is stored with a null
        /// currency. For a multi-currency proposal without forceConvert, the value is kept in its
        /// own currency. Otherwise it is converted and stored with a null currency. For example,
        /// 100 EUR on a USD multi-currency proposal is kept as 100 EUR, but with forceConvert it
        /// becomes the converted USD amount.
        /// </summary>
        private void SetBaseUnitCost(double value, Currency currency, bool forceConvert = false)
        {
            Proposal parentProposal = this.ParentProposal;
            if (parentProposal.Currency == currency)
                this.SetBaseUnitCostCore(value, (Currency)null);
            else if (!forceConvert && parentProposal.UseMultiCurrency)
                this.SetBaseUnitCostCore(value, currency);
            else
                this.SetBaseUnitCostCore(parentProposal.Convert(value, currency), (Currency)null);
        }

        private void SetBaseUnitCostCore(double value, Currency currency)
        {
            this.dataBuffer.Currency = currency;
            this.SetBaseUnitCost(value);
        }

        /// <summary>
        /// Marks the unit cost valid and clears only the cached total cost through
        /// InvalidateTotalCost.
        /// </summary>
        private void SetBaseUnitCost(double value)
        {
            this.dataBuffer.UnitCost = new double?(value);
            this.dataState.IsUnitCostValid = true;
            this.InvalidateTotalCost();
        }

        /// <summary>
        /// Cached until invalidated. An assignment that is not a cost provider sums its children's
        /// total costs, skipping zero-quantity children. A cost provider uses the raw buffer unit
        /// cost, which may be in a foreign currency, together with the exchange rate provider, then
        /// multiplies the result by target × volume. For example, unit 10 × quantity 5 × escalation
        /// 1.1 × rate 1 × target 1 × volume 0.9 = 49.5.
        /// </summary>
        private double GetTotalCost()
        {
            if (!this.dataState.IsTotalCostValid)
            {
                double totalCost;
                if (!this.dataBuffer.IsCostProvider())
                {
                    totalCost = this.GetChildrenCost((Func<MaterialAssignment, double>)(child => child.GetTotalCost()));
                }
                else
                {
                    MaterialAssignment.ProposalExchangeRateProvider instance = MaterialAssignment.ProposalExchangeRateProvider.GetInstance(this);
                    // With per-period escalation and a task, each period's escalated cost is
                    // weighted by that period's spread amount and exchange rate.
                    if (this.dataBuffer.PerPeriodEscalationFactors() && this.dataBuffer.Task != null)
                    {
                        totalCost = 0.0;
                        foreach (KeyValuePair<TimeFrame, double> keyValuePair in this.DirectSpread)
                            totalCost += this.GetEscalatedCost(keyValuePair.Key) * keyValuePair.Value * instance.GetRate(keyValuePair.Key);
                    }
                    else if (instance.IsConstant || this.dataBuffer.Task == null)
                    {
                        totalCost = this.dataBuffer.UnitCost.Value * this.dataBuffer.TotalMfgStartQty * this.dataBuffer.GetEscalationFactor() * instance.GetDefaultRate();
                    }
                    else
                    {
                        // Otherwise the escalation is constant but the rates vary by period, so
                        // the unit cost × escalation is spread over the periods.
                        double constantFactor = this.dataBuffer.UnitCost.Value * this.dataBuffer.GetEscalationFactor();
                        totalCost = Enumerable.Sum<KeyValuePair<TimeFrame, double>>((IEnumerable<KeyValuePair<TimeFrame, double>>)this.DirectSpread,
                            (Func<KeyValuePair<TimeFrame, double>, double>)(period => constantFactor * period.Value * instance.GetRate(period.Key)));
                    }
                    totalCost *= this.dataBuffer.GetTargetFactor() * this.dataBuffer.GetVolumeFactor();
                }
                this.dataState.TotalCost = totalCost;
                this.dataState.IsTotalCostValid = true;
            }
            return this.dataState.TotalCost;
        }

        /// <summary>
        /// Cached until invalidated. The base is the provider's total cost, or the children's
        /// extended list prices summed. When a task is set, the direct cost of each associated cost
        /// flagged LinkQty is added; a null cost info adds nothing.
        /// </summary>
        private double GetExtendedListPrice()
        {
            if (!this.dataState.IsExtendedListPriceValid)
            {
                double listPrice;
                if (!this.dataBuffer.IsCostProvider())
                {
                    listPrice = this.GetChildrenCost((Func<MaterialAssignment, double>)(child => child.GetExtendedListPrice()));
                }
                else
                {
                    listPrice = this.GetTotalCost();
                }
                if (this.dataState.Task != null && this.associatedCosts != null && this.associatedCosts.CoreCount != 0)
                {
                    Model.Core.CallaTiaManager manager = this.ParentProposal.PriceManager;
                    foreach (MaterialAssignmentAssociatedCost associatedCost in this.associatedCosts.items)
                    {
                        if (associatedCost.DataBuffer.LinkQty)
                        {
                            Model.General.CostInfo cost = manager.GetCost(associatedCost, null, null, BurdenBaseInfo.None, true, EstimateType.MostLikely);
                            if (cost != null)
                                listPrice += cost.DirectCost;
                        }
                    }
                }
                this.dataState.ExtendedListPrice = listPrice;
                this.dataState.IsExtendedListPriceValid = true;
            }
            return this.dataState.ExtendedListPrice;
        }

        /// <summary>
        /// Cached until invalidated, and a null result is cached too. An assignment that is not a
        /// cost provider sums its children's prices. A cost provider gets a price only when it is a
        /// task resource assignment and the proposal's algorithm has a total price element. In that
        /// case the price is the burdened cost at that element's position. Any other cost provider
        /// stays null.
        /// </summary>
        private double? GetTotalPrice()
        {
            if (!this.dataState.IsTotalPriceValid)
            {
                double? nullable = new double?();
                if (!this.dataBuffer.IsCostProvider())
                    nullable = this.GetChildrenCost((Func<MaterialAssignment, double?>)(child => child.GetTotalPrice()));
                else if (this.IsTaskResourceAssignment)
                {
                    int num;
                    // -1 marks a missing algorithm or total price element, so the position check
                    // below leaves the price null.
                    if (!(this.ParentProposal.Algorithm?.TotalPriceElement?.Position).HasValue)
                        num = -1;
                    else
                        num = (this.ParentProposal.Algorithm?.TotalPriceElement?.Position).GetValueOrDefault();
                    int position = num;
                    if (position >= 0)
                    {
                        Model.General.CostInfo cost = this.GetCost(null, null, BurdenBaseInfo.None, true, EstimateType.MostLikely);
                        if (cost != null)
                            nullable = new double?(cost.BurdenCost(position));
                    }
                }
                this.dataState.TotalPrice = nullable;
                this.dataState.IsTotalPriceValid = true;
            }
            return this.dataState.TotalPrice;
        }
    }
}
