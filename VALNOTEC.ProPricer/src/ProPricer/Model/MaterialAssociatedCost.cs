/*
 * Represents one associated cost owned by a material: a name, an amount, an optional resource with
 * its field values, link flags and a learning curve. All of its state lives in dataBuffer. Public
 * properties read and write that buffer through shared, singleton property descriptors, and the
 * nested Descriptor maps property ids to those descriptors, including indexed resource-field ids
 * and learning-curve ids. UpdateContent and PushContent copy the buffer to and from an
 * AssociatedCost record, and DataEquals compares two buffers over the same fields. The validation
 * rules require a name, a unique name, and either a resource or a non-zero amount.
 */
using System;
using System.Diagnostics;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using static VALNOTEC.ProPricer.Data.Core.DTO.MaterialData;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;

namespace VALNOTEC.ProPricer.Model
{
    [BODescriptorType(typeof(Descriptor))]
    public sealed class MaterialAssociatedCost : ChildEntity<IMaterial, MaterialAssociatedCostCollection, MaterialAssociatedCost, AssociatedCost, MaterialAssociatedCostDataBuffer, BOEditContext<MaterialAssociatedCostDataBuffer>>.BMObject, IEditableNameProvider, INameProvider, ILearningCurveDefinitionContainer
    {
        MaterialAssociatedCost()
          : base()
        {
        }

        #region Properties

        /// <summary>
        /// Climbs two levels: Parent is the owning material, and that material's Parent is returned
        /// as the library.
        /// </summary>
        public MaterialLibrary ParentMaterialLibrary => this.Parent.Parent;

        #endregion

        #region Initialization and transfer logic

        /// <summary>
        /// One static array is shared by every instance through GetValidationRules. It holds a
        /// required name, a unique name, the resource-or-amount check, and the learning-curve
        /// reference-value check on Amount, which also re-runs when LinkQty changes.
        /// </summary>
        private static readonly BOValidationRule[] rules =
        {
            new BORequiredPropertyRule(NameProperty.GetDescriptor()),
            new BOUniqueNameRule(NameProperty.GetDescriptor()),
            new AssociatedCostRule(),
            new RefValueRule(AmountProperty.GetDescriptor()),
        };

        /// <summary>
        /// The base initialization runs first. A new cost then gets an empty name, a zero amount
        /// and only the LinkQty flag, so its learning curve counts as defined from the start. The
        /// curve type comes from the workspace system settings.
        /// </summary>
        protected override void OnInitializeNew()
        {
            base.OnInitializeNew();

            this.dataBuffer.Name = string.Empty;
            this.dataBuffer.Amount = default;
            this.dataBuffer.Flags = MaterialAssociatedCostFlag.LinkQty;
            this.dataBuffer.LearningCurve.InitializeNew(this.ParentWorkspace.SystemSettings.LearningCurveType);
        }

        /// <summary>
        /// Copies the record into the buffer field by field. The resource copies through its own
        /// UpdateContent, while the learning curve is assigned as one whole value.
        /// </summary>
        protected override void UpdateContent(AssociatedCost source)
        {
            this.dataBuffer.Name = source.Name;
            this.dataBuffer.Amount = source.Amount;
            this.dataBuffer.Flags = source.Flags;
            this.dataBuffer.Resource.UpdateContent(source.Resource);
            this.dataBuffer.LearningCurve = source.LearningCurve;
        }

        /// <summary>
        /// Mirrors UpdateContent. The target is passed by ref, so the caller's record is filled in
        /// place, and the resource writes straight into target.Resource.
        /// </summary>
        protected override void PushContent(ref AssociatedCost target)
        {
            target.Name = this.dataBuffer.Name;
            target.Amount = this.dataBuffer.Amount;
            target.Flags = this.dataBuffer.Flags;
            this.dataBuffer.Resource.PushContent(ref target.Resource);
            target.LearningCurve = this.dataBuffer.LearningCurve;
        }

        /// <summary>
        /// Serves as the change check. It covers the same five fields that UpdateContent and
        /// PushContent move, so a new buffer field has to be added to all three methods.
        /// </summary>
        protected override bool DataEquals(MaterialAssociatedCostDataBuffer x, MaterialAssociatedCostDataBuffer y) =>
          x.Name == y.Name &&
          x.Amount == y.Amount &&
          x.Flags == y.Flags &&
          x.Resource.Equals(y.Resource) &&
          LearningCurveDefinitionData.DataEquals(ref x.LearningCurve, ref y.LearningCurve);

        /// <summary>
        /// Returns the shared static array itself, not a copy.
        /// </summary>
        protected override BOValidationRule[] GetValidationRules() => rules;

        #endregion

        #region Properties

        /// <summary>
        /// Each accessor goes through its descriptor's GetValue or SetValue rather than touching
        /// the buffer, so reads and writes follow the descriptor path.
        /// </summary>
        public string Name
        {
            get => NameProperty.GetDescriptor().GetValue(this);
            set => NameProperty.GetDescriptor().SetValue(this, value);
        }

        public Resource Resource
        {
            get => ResourceProperty.GetDescriptor().GetValue(this);
            set => ResourceProperty.GetDescriptor().SetValue(this, value);
        }

        public double Amount
        {
            get => AmountProperty.GetDescriptor().GetValue(this);
            set => AmountProperty.GetDescriptor().SetValue(this, value);
        }

        /// <summary>
        /// LinkQty and LinkSpread are single bits of Flags; each setter changes only its own bit
        /// through SetFlags.
        /// </summary>
        public bool LinkQty
        {
            get => LinkQtyProperty.GetDescriptor().GetValue(this);
            set => LinkQtyProperty.GetDescriptor().SetValue(this, value);
        }

        public bool LinkSpread
        {
            get => LinkSpreadProperty.GetDescriptor().GetValue(this);
            set => LinkSpreadProperty.GetDescriptor().SetValue(this, value);
        }

        /// <summary>
        /// Read-only view of the whole flag set, read under the synchronization scope. Individual
        /// bits are set through LinkQty and LinkSpread.
        /// </summary>
        public MaterialAssociatedCostFlag Flags
        {
            get
            {
                using (this.OpenSynchronizationScope())
                {
                    return this.dataBuffer.Flags;
                }
            }
        }

        /// <summary>
        /// Builds a new wrapper on each access. The wrapper holds no curve data of its own and
        /// reads and writes this cost's buffer, so separate wrapper instances see the same values.
        /// </summary>
        public General.LearningCurveDefinition LearningCurve => new LearningCurveDefinition(this);

        #endregion

        #region Resource Fields

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ResourceFieldCollection ResourceFields
        {
            get
            {
                using (this.OpenSynchronizationScope())
                {
                    this.EnsureIsAccessible();
                    // EnsureIsAccessible is checked on every access; the collection is created on
                    // first access and then reused.
                    return this.resourceFields ?? (this.resourceFields = new ResourceFieldCollection(this));
                }
            }
        }

        private ResourceFieldCollection resourceFields;

        /// <summary>
        /// Declared new to hide an inherited NameProperty. Its description is the ReferenceId text,
        /// and its value is stored in dataBuffer.Name.
        /// </summary>
        public sealed new class NameProperty : BONamePropertyDescriptor<MaterialAssociatedCost>
        {
            [DebuggerStepThrough]
            public static NameProperty GetDescriptor() => sharedDescriptor;

            private static readonly NameProperty sharedDescriptor = new NameProperty();

            private NameProperty()
            {
            }

            protected override BOPropertyAttribute<string> CoreGetDescription(IComponentContext context) =>
              BOPropertyDescription.ReferenceId.Value;

            protected override BOPropertyValue<string> CoreGetValue(MaterialAssociatedCost component) =>
              component.dataBuffer.Name;

            protected override void CoreSetValue(MaterialAssociatedCost component, BOPropertyValue<string> value) =>
              component.dataBuffer.Name = value.Value;
        }

        public sealed class ResourceProperty : BOResourcePropertyDescriptor<MaterialAssociatedCost>
        {
            [DebuggerStepThrough]
            public static ResourceProperty GetDescriptor() => sharedDescriptor;

            private static readonly ResourceProperty sharedDescriptor = new ResourceProperty();

            private ResourceProperty()
              : base(PropertyIds.Resource)
            {
            }

            protected override BOPropertyValue<Resource> CoreGetValue(MaterialAssociatedCost component) =>
              component.dataBuffer.Resource.Source;

            /// <summary>
            /// Stores the new resource first. An empty value clears every field value; any other
            /// value resets the fields to the defaults the library provides for that resource.
            /// Either way the resource-field validations are invalidated so field rules re-run
            /// against the new resource.
            /// </summary>
            protected override void CoreSetValue(MaterialAssociatedCost component, BOPropertyValue<Resource> value)
            {
                // The ref local edits the buffer's Resource field in place, so the Source and
                // Fields changes below land in dataBuffer itself.
                ref var resourceData = ref component.dataBuffer.Resource;
                resourceData.Source = value.Value;

                if (value.IsEmpty)
                {
                    resourceData.Fields.Clear();
                    component.ValidationManager.Invalidate(ResourceFieldProperty.BaseId);
                    return;
                }

                // Switching from one resource to another discards the old field values and starts
                // from the new resource's defaults.
                resourceData.Fields.InitializeDefaults(component.GetLibrary().GetResourceFieldDefaultValueProvider(value.Value));
                component.ValidationManager.Invalidate(ResourceFieldProperty.BaseId);
            }
        }

        /// <summary>
        /// Amount is marked required and is described by the HoursUnitsCost text; the value is a
        /// double stored in dataBuffer.Amount.
        /// </summary>
        public sealed class AmountProperty : BODecimalPropertyDescriptor<MaterialAssociatedCost>
        {
            [DebuggerStepThrough]
            public static AmountProperty GetDescriptor() => sharedDescriptor;

            private static readonly AmountProperty sharedDescriptor = new AmountProperty();

            private AmountProperty()
              : base(PropertyIds.Amount)
            {
            }

            protected override BOPropertyAttribute<string> CoreGetDescription(IComponentContext context) =>
              BOPropertyDescription.HoursUnitsCost.Value;

            protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context) =>
              true;

            protected override BOPropertyValue<double> CoreGetValue(MaterialAssociatedCost component) =>
              component.dataBuffer.Amount;

            protected override void CoreSetValue(MaterialAssociatedCost component, BOPropertyValue<double> value) =>
              component.dataBuffer.Amount = value.Value;
        }

        public sealed class LinkQtyProperty : BOBooleanPropertyDescriptor<MaterialAssociatedCost>
        {
            public static LinkQtyProperty GetDescriptor() => sharedDescriptor;

            private static readonly LinkQtyProperty sharedDescriptor = new LinkQtyProperty();

            private LinkQtyProperty()
              : base(PropertyIds.LinkQty)
            {
            }

            /// <summary>
            /// Reads the LinkQty bit out of the flag set, and the setter below turns only that bit
            /// on or off.
            /// </summary>
            protected override BOPropertyValue<bool> CoreGetValue(MaterialAssociatedCost component) =>
              component.dataBuffer.Flags.LinkQty();

            protected override void CoreSetValue(MaterialAssociatedCost component, BOPropertyValue<bool> value) =>
              component.dataBuffer.SetFlags(MaterialAssociatedCostFlag.LinkQty, value.Value);
        }

        public sealed class LinkSpreadProperty : BOBooleanPropertyDescriptor<MaterialAssociatedCost>
        {
            public static LinkSpreadProperty GetDescriptor() => sharedDescriptor;

            private static readonly LinkSpreadProperty sharedDescriptor = new LinkSpreadProperty();

            private LinkSpreadProperty()
              : base(PropertyIds.LinkSpread)
            {
            }

            /// <summary>
            /// Same pattern as LinkQty, applied to the LinkSpread bit.
            /// </summary>
            protected override BOPropertyValue<bool> CoreGetValue(MaterialAssociatedCost component) =>
              component.dataBuffer.Flags.LinkSpread();

            protected override void CoreSetValue(MaterialAssociatedCost component, BOPropertyValue<bool> value) =>
              component.dataBuffer.SetFlags(MaterialAssociatedCostFlag.LinkSpread, value.Value);
        }

        /// <summary>
        /// Descriptor family for the resource's field values. The shared instance carries the bare
        /// BaseId, and each per-field instance carries BaseId indexed by the field's position.
        /// </summary>
        public sealed class ResourceFieldProperty : ResourceFieldPropertyDescriptor<MaterialAssociatedCost>
        {
            public static readonly BOCorePropertyId BaseId = DefaultBaseId;

            [DebuggerStepThrough]
            public static ResourceFieldProperty GetDescriptor() => sharedDescriptor;

            /// <summary>
            /// Allocates a new descriptor on every call; for example, GetDescriptor(2) yields
            /// BaseId indexed by 2. Only the unindexed descriptor is cached.
            /// </summary>
            [DebuggerStepThrough]
            public static ResourceFieldProperty GetDescriptor(int index) => new ResourceFieldProperty(BaseId.Indexed(index));

            /// <summary>
            /// An id with the matching base and no index resolves to the shared instance, and one
            /// with an int index resolves to a fresh instance for that index. Any other base or
            /// index type returns false with a null descriptor.
            /// </summary>
            internal static bool TryGetDescriptor(BOPropertyId propertyId, out IBOPropertyDescriptor value)
            {
                if (propertyId.Base == BaseId)
                {
                    if (!propertyId.HasIndex)
                    {
                        value = sharedDescriptor;
                        return true;
                    }

                    if (propertyId.HasIndexOfType<int>())
                    {
                        value = new ResourceFieldProperty(propertyId);
                        return true;
                    }
                }

                value = null;
                return false;
            }

            private static readonly ResourceFieldProperty sharedDescriptor = new ResourceFieldProperty(BaseId);

            private ResourceFieldProperty(BOPropertyId id) : base(id)
            {
            }

            /// <summary>
            /// Marking read-only as dynamic at context level defers the decision to the
            /// per-component override: fields are read-only while no resource is selected.
            /// </summary>
            protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) =>
              BOPropertyAttribute.Dynamic(true);

            protected override bool CoreIsReadOnly(MaterialAssociatedCost component) =>
              component.dataBuffer.Resource.Source == null;

            /// <summary>
            /// Reads and writes the field at the position given by this descriptor's index.
            /// </summary>
            protected override BOPropertyValue<IResourceFieldStandardValue> CoreGetValue(MaterialAssociatedCost component) =>
              component.dataBuffer.Resource.Fields.GetValue(FieldIndex.Value).ToPropertyValue();

            protected override void CoreSetValue(MaterialAssociatedCost component, BOPropertyValue<IResourceFieldStandardValue> value) =>
              component.dataBuffer.Resource.Fields.SetValue(FieldIndex.Value, value.Value);
        }

        /// <summary>
        /// The cost's resource fields, using the shared unindexed ResourceFieldProperty as the
        /// field descriptor.
        /// </summary>
        public sealed class ResourceFieldCollection : ResourceFieldCollection<MaterialAssociatedCost>
        {
            internal ResourceFieldCollection(MaterialAssociatedCost parent)
              : base(parent)
            {
            }

            protected override ResourceFieldPropertyDescriptorBase<MaterialAssociatedCost> GetFieldDescriptor() =>
              ResourceFieldProperty.GetDescriptor();
        }

        #endregion

        /// <summary>
        /// Cross-field rule that passes when a resource is set or the amount is non-zero. For
        /// example, no resource with amount 0 fails, flags Amount and reports a message naming both
        /// properties. The rule re-runs when either property changes.
        /// </summary>
        sealed class AssociatedCostRule : BOValidationRule
        {
            ResourceProperty resource;
            AmountProperty amount;

            internal AssociatedCostRule()
            {
                this.resource = ResourceProperty.GetDescriptor();
                this.amount = AmountProperty.GetDescriptor();
            }

            protected override bool CoreIsDependentOf(BOPropertyId propertyId) =>
              propertyId.IsAnyOf(this.resource.Id, this.amount.Id);

            internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
            {
                var cost = component as MaterialAssociatedCost;
                // The amount is compared exactly against 0, so any non-zero value, however small,
                // satisfies the rule.
                if (this.resource.HasValue(cost) || this.amount.GetValue(cost) != 0)
                {
                    return true;
                }

                // Only Amount is listed as invalid, although setting either property would satisfy
                // the rule.
                errorInfo.InvalidProperties.Add(this.amount.Id, this.amount.GetDescription(cost));
                errorInfo.Message = ExceptionMessage.Format(BOExceptionMessage.OneRequired_AssociatedCost.Value,
                    this.amount.GetDescription(cost), this.resource.GetDescription(cost));

                return false;
            }
        }

        /// <summary>
        /// Widens the inherited reference-value check so it is also re-evaluated when LinkQty
        /// changes, because LinkQty decides whether the learning curve is defined.
        /// </summary>
        internal class RefValueRule : General.LearningCurveDefinition.RefValueRule
        {
            public RefValueRule(IBOPropertyDescriptor<double> property)
                : base(property)
            {
            }

            protected override bool CoreIsDependentOf(BOPropertyId propertyId) => propertyId.IsAnyOf(PropertyIds.LinkQty) || base.CoreIsDependentOf(propertyId);
        }

        #region Object Descriptor

        /// <summary>
        /// Resolves fixed ids first, then indexed resource-field ids, then learning-curve ids, and
        /// hands any other id to the base descriptor.
        /// </summary>
        sealed class Descriptor : BODescriptor
        {
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                if (propertyId == PropertyIds.Name) return NameProperty.GetDescriptor();
                if (propertyId == PropertyIds.Resource) return ResourceProperty.GetDescriptor();
                if (propertyId == PropertyIds.Amount) return AmountProperty.GetDescriptor();
                if (propertyId == PropertyIds.LinkQty) return LinkQtyProperty.GetDescriptor();
                if (propertyId == PropertyIds.LinkSpread) return LinkSpreadProperty.GetDescriptor();
                if (ResourceFieldProperty.TryGetDescriptor(propertyId, out var result)) return result;
                // Reuses the result variable from the previous call; a null return means the id is
                // not a learning-curve property.
                if ((result = General.LearningCurveDefinition.TryGetDescriptor(propertyId)) != null) return result;
                return base.GetPropertyDescriptor(propertyId);
            }
        }

        #endregion

        /// <summary>
        /// Adapter that exposes this cost's buffered learning curve through the general definition
        /// type. Every getter and setter goes straight to owner.dataBuffer.LearningCurve.
        /// </summary>
        internal class LearningCurveDefinition : General.LearningCurveDefinition
        {
            private MaterialAssociatedCost owner;

            internal LearningCurveDefinition(MaterialAssociatedCost owner)
            {
                this.owner = owner;
            }

            protected override CoreObject GetOwner() => this.owner;

            internal override LearningCurveDefinitionData GetData() => this.owner.dataBuffer.LearningCurve;

            internal override void SetDataCore(LearningCurveDefinitionData value) => this.owner.dataBuffer.LearningCurve = value;

            internal override LearningCurveType GetCurveType() => this.owner.dataBuffer.LearningCurve.CurveType;

            protected override void SetCurveTypeCore(LearningCurveType value) => this.owner.dataBuffer.LearningCurve.CurveType = value;

            internal override double GetSlope() => this.owner.dataBuffer.LearningCurve.Slope;

            protected override void SetSlopeCore(double value) => this.owner.dataBuffer.LearningCurve.Slope = value;

            internal override int GetStartRefUnit() => this.owner.dataBuffer.LearningCurve.StartRefUnit;

            protected override void SetStartRefUnitCore(int value) => this.owner.dataBuffer.LearningCurve.StartRefUnit = value;

            internal override int GetEndRefUnit() => this.owner.dataBuffer.LearningCurve.EndRefUnit;

            protected override void SetEndRefUnitCore(int value) => this.owner.dataBuffer.LearningCurve.EndRefUnit = value;

            /// <summary>
            /// The curve counts as defined exactly when the LinkQty flag is set.
            /// </summary>
            protected override bool IsDefinedCore() => this.owner.dataBuffer.Flags.LinkQty();
        }
    }
}
