/*
 * Holds a material assignment: descriptive text, cost factors, quantities, links to a task, a
 * material and its cost source and rule, plus custom fields and resource assignment info. Boolean
 * options and the input mode are packed into one flag set. The Link* options are stored inverted
 * as override bits. Derived quantities chain from upgrade quantity to inventory-adjusted quantity
 * to manufacturing start quantity, rounded to the owner's quantity precision. Custom field base
 * values come from the linked library material's buffer, and a proposal-specific assignment has
 * none.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
    public sealed class MaterialAssignmentDataBuffer : BOStandardDataBuffer, ICustomFieldBaseValueProvider
    {
        #region fields

        /// <summary>
        /// Custom field values, bound to the library's material field definitions in Initialize.
        /// </summary>
        internal CustomFieldCollectionBuffer CustomFields;
        internal string MaterialName;
        internal string MaterialDescription;
        internal string PartNumber;
        internal string UnitOfMeasure;
        internal ResourceAssignmentInfoBuffer ResourceAssignmentInfo;
        internal string Comments;
        internal SpreadBuffer Spread;
        internal double? UnitCost;
        internal double? EscalationFactor;
        internal double? TargetFactor;
        internal double? VolumeFactor;

        internal string CostSource;
        /// <summary>
        /// Stored behind MatCostSource, which assigns through SetReferenceField.
        /// </summary>
        internal IMaterialCostSource matCostSource;
        internal string CostRule;
        /// <summary>
        /// Stored behind MatCostRule, which assigns through SetReferenceField.
        /// </summary>
        internal MaterialCostRule matCostRule;

        internal double? FromQty;
        internal double? ToQty;
        internal double UnitQty;
        internal double ShipQty;
        internal double InventoryQty;
        /// <summary>
        /// Divisor for the start quantity. The default of 1 leaves the quantity unchanged apart
        /// from rounding.
        /// </summary>
        internal double MfgYieldPercent = 1f;
        internal double DestructiveEvalQty;
        internal string Text1;
        internal string Text2;
        internal string Text3;
        internal string Text4;

        /// <summary>
        /// Packed bits behind InputMode, Override, Protected, ToQtyOvrd and the three Link
        /// properties.
        /// </summary>
        internal MaterialAssignmentFlags Flags;

        internal FYFactorsHolder FYFactors;

        private Task task;
        private IMaterial material;

        #endregion

        #region property access methods

        internal new MaterialAssignment Owner { get { return (MaterialAssignment)base.Owner; } }

        internal Task Task
        {
            get { return task; }
            // Forwards a new task to the owner's edit context, when one exists, before storing it.
            // Assigning the same task does neither.
            set
            {
                if (task == value)
                    return;

                MaterialAssignmentEditContext editContext = Owner.EditContext;
                if (editContext != null)
                    editContext.Task = value;

                task = value;
            }
        }

        internal IMaterial Material
        {
            [global::System.Diagnostics.DebuggerStepThrough]
            get { return material; }
            [global::System.Diagnostics.DebuggerStepThrough]
            set { SetReferenceField(ref material, value); }
        }

        /// <summary>
        /// Not stored here, but read from and written to the resource assignment info.
        /// </summary>
        internal Currency Currency
        {
            get { return ResourceAssignmentInfo.Currency; }
            set { ResourceAssignmentInfo.Currency = value; }
        }

        public IMaterialCostSource MatCostSource
        {
            get { return matCostSource; }
            set { SetReferenceField(ref matCostSource, value); }
        }

        public MaterialCostRule MatCostRule
        {
            get { return matCostRule; }
            set { SetReferenceField(ref matCostRule, value); }
        }

        #endregion

        #region private support methods

        bool GetFlag(MaterialAssignmentFlags flag)
        {
            return (Flags & flag) != 0;
        }

        /// <summary>
        /// ORs the flag in for true and masks it out for false, so other bits are kept.
        /// </summary>
        void SetFlag(MaterialAssignmentFlags flag, bool value)
        {
            if (value)
                Flags |= flag;
            else
                Flags &= ~flag;
        }

        #endregion

        #region constructor

        public MaterialAssignmentDataBuffer() {}

        #endregion

        #region data buffer implementation

        /// <summary>
        /// Sets the input mode to Distribution by setting the InputModeDistributed bit. Spread
        /// needs the typed Owner, so it comes after base.Initialize.
        /// </summary>
        internal override void Initialize(BusinessObject owner)
        {
            base.Initialize(owner);

            CustomFields.Initialize(this, owner.ComponentContext.Library.MaterialFieldDefinitions);
            InputMode = MaterialAssignmentInputMode.Distribution;
            ResourceAssignmentInfo.Initialize(this);
            Spread = new SpreadBuffer(Owner);
        }

        /// <summary>
        /// After the base clone step, it re-binds the custom fields and assignment info to this
        /// buffer and gives the clone its own spread and factors. Spread and FYFactors must not be
        /// null here.
        /// </summary>
        protected override void InitializeClone()
        {
            base.InitializeClone();
            CustomFields.InitializeClone(this);
            ResourceAssignmentInfo.InitializeClone(this);
            Spread = Spread.Clone();
            FYFactors = FYFactors.Clone();
        }

        internal override void Dispose()
        {
            CustomFields.Dispose();
            ResourceAssignmentInfo.Dispose();

            base.Dispose();
        }

        #endregion

        /// <summary>
        /// An assignment with no linked library material exists only in the proposal.
        /// </summary>
        internal bool IsProposalSpecific()
        {
            return Material == null;
        }

        internal MaterialAssignmentInputMode InputMode
        {
            // The InputModeDistributed bit set means Distribution, and clear means Direct.
            get { return GetFlag(MaterialAssignmentFlags.InputModeDistributed) ? MaterialAssignmentInputMode.Distribution : MaterialAssignmentInputMode.Direct; }
            set { SetFlag(MaterialAssignmentFlags.InputModeDistributed, value == MaterialAssignmentInputMode.Distribution); }
        }

        internal bool Override
        {
            get { return GetFlag(MaterialAssignmentFlags.Override); }
            set { SetFlag(MaterialAssignmentFlags.Override, value); }
        }

        internal bool Protected
        {
            get { return GetFlag(MaterialAssignmentFlags.Protected); }
            set { SetFlag(MaterialAssignmentFlags.Protected, value); }
        }

        internal bool ToQtyOvrd
        {
            get { return GetFlag(MaterialAssignmentFlags.ToQtyOvrd); }
            set { SetFlag(MaterialAssignmentFlags.ToQtyOvrd, value); }
        }

        /// <summary>
        /// Link properties are the inverse of their override bits, so a cleared Flags value means
        /// every link is on.
        /// </summary>
        internal bool LinkTask
        {
            get { return !GetFlag(MaterialAssignmentFlags.OvrdTask); }
            set { SetFlag(MaterialAssignmentFlags.OvrdTask, !value); }
        }

        internal bool LinkSpread
        {
            get { return !GetFlag(MaterialAssignmentFlags.OvrdSpread); }
            set { SetFlag(MaterialAssignmentFlags.OvrdSpread, !value); }
        }

        internal bool LinkFYFactors
        {
            get { return !GetFlag(MaterialAssignmentFlags.OvrdYearPercent); }
            set { SetFlag(MaterialAssignmentFlags.OvrdYearPercent, !value); }
        }

        /// <summary>
        /// Sets all three override bits, which unlinks task, spread and fiscal-year factors
        /// together.
        /// </summary>
        internal void ClearLinks()
        {
            LinkTask = LinkSpread = LinkFYFactors = false;
        }

        /// <summary>
        /// Without a material, an empty or null name gives Undefined and any other name gives Part.
        /// Otherwise the type comes from the material.
        /// </summary>
        internal MaterialType Type
        {
            get
            {
                if (Material == null)
                {
                    return string.IsNullOrEmpty(MaterialName) ? MaterialType.Undefined : MaterialType.Part;
                }
                else
                {
                    return Material.Type;
                }
            }
        }

        /// <summary>
        /// Every non-assembly is a cost provider, and an assembly is one only when Override is set.
        /// </summary>
        internal bool IsCostProvider()
        {
            return Type != MaterialType.Assembly || Override;
        }

        internal double GetEscalationFactor()
        {
            // An unset factor counts as 1, so it does not scale the cost. The same holds for the
            // target and volume factors.
            return EscalationFactor ?? 1;
        }

        /// <summary>
        /// A cost source with an escalation rate escalates every period on its own, so the
        /// assignment has no single escalation factor.
        /// </summary>
        internal bool PerPeriodEscalationFactors()
        {
            return MatCostSource != null && ((IMaterialCostSourceClass)MatCostSource).DataBuffer.EscalationRate != null;
        }

        internal double GetTargetFactor()
        {
            return TargetFactor ?? 1;
        }

        internal double GetVolumeFactor()
        {
            return VolumeFactor ?? 1;
        }
        private int QtyPrecision => Owner.GetQtyPrecision();

        /// <summary>
        /// A root uses its own ShipQty. A child multiplies the parent's ship quantity by UnitQty
        /// without rounding, e.g. 4 × 2.5 = 10.
        /// </summary>
        internal double TotalShipQty => Owner.IsRoot() ? ShipQty : Owner.dataState.ParentShipQty * UnitQty;

        /// <summary>
        /// Unlike TotalShipQty, the child product is rounded to the owner's quantity precision: a
        /// parent total of 3 and a UnitQty of 2.5 give 7.5, then rounded.
        /// </summary>
        internal double UpgradeQty => Owner.IsRoot() ? ShipQty : PPMath.Round(Owner.dataState.ParentTotQty * UnitQty, QtyPrecision);

        /// <summary>
        /// Inventory already on hand reduces what must be upgraded. For example, 7.5 − 2 = 5.5.
        /// </summary>
        internal double AdjUpgradeQty => UpgradeQty - InventoryQty;

        internal double MfgStartQty => CalcMfgStartQty(AdjUpgradeQty);

        /// <summary>
        /// Divides by the yield fraction and rounds. For example, 90 / 0.9 = 100.
        /// </summary>
        private double CalcMfgStartQty(double adjUpgradeQty) => PPMath.Round(adjUpgradeQty / MfgYieldPercent, QtyPrecision);

        internal double MfgYieldQty
        {
            // Extra units started to cover yield loss. With an adjusted quantity of 90 and a yield
            // of 0.9, this is 100 − 90 = 10.
            get
            {
                double adjUpgradeQty = AdjUpgradeQty;
                return CalcMfgStartQty(adjUpgradeQty) - adjUpgradeQty;
            }
        }

        /// <summary>
        /// Destructive evaluation units are added on top of the yield-adjusted start quantity.
        /// </summary>
        internal double TotalMfgStartQty => MfgStartQty + DestructiveEvalQty;

        internal string GetCostSourceText()
        {
            // The quantity range is added only when the workspace setting allows it and FromQty is
            // set. A missing ToQty shows as an open range such as "[10+]", otherwise "[10 - 50]".
            // matCostSource must not be null.
            if (Owner.GetWorkspace().SystemSettings.ShowQtyRangeInCostSource == false || FromQty.HasValue == false)
                return matCostSource.Name + ", " + MiscTexts.MatCostSourceText_Revision + " " + matCostSource.Revision;
            else
                return matCostSource.Name + ", " + MiscTexts.MatCostSourceText_Revision + " " + matCostSource.Revision + ", " + MiscTexts.MatCostSourceText_Quantity + " [" + FromQty.ToString() +
                    (!ToQty.HasValue ? "+" : (" - " + ToQty.Value.ToString())) + "]";
        }

        #region ICustomFieldBaseValueProvider Members

        BODataBuffer ICustomFieldBaseValueProvider.GetOwner(ICoreCustomFieldDefinition definition)
        {
            // Base values for custom fields come from the library material's data buffer, and
            // there are none for a proposal-specific assignment.
            return Material == null ? null : ((BusinessEntity)Material).DataBuffer;
        }

        #endregion
    }
}
