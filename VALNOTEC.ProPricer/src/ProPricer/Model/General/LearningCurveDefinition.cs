/*
 * Holds a learning curve's type, slope and reference-unit range as a component of an owning
 * business object. Subclasses supply the storage through the abstract Get and Set Core pairs. The
 * public properties route through singleton descriptors, which find the curve via its container
 * and then call the internal setters; each setter writes and raises OnChanged. Clear,
 * RestoreDefaults and UpdateFrom run inside an accessible scope and require an editable, supported
 * curve. They write without per-field notification and finish with OnUpdated, which invalidates
 * rules keyed on LearningCurveType and notifies the owner. RefValueRule rejects a non-positive
 * reference value while a curve is defined.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using System;

namespace VALNOTEC.ProPricer.Model.General
{
    public abstract class LearningCurveDefinition : IBOComponent, ISupportDefaults
    {
        protected abstract CoreObject GetOwner();

        internal abstract LearningCurveType GetCurveType();
        protected abstract void SetCurveTypeCore(LearningCurveType value);
        internal abstract double GetSlope();
        protected abstract void SetSlopeCore(double value);
        internal abstract int GetStartRefUnit();
        protected abstract void SetStartRefUnitCore(int value);
        internal abstract int GetEndRefUnit();
        protected abstract void SetEndRefUnitCore(int value);

        /// <summary>
        /// Whole-state snapshot used by SetData and UpdateFrom; SetDataCore writes it without any
        /// notification.
        /// </summary>
        internal abstract LearningCurveDefinitionData GetData();
        internal abstract void SetDataCore(LearningCurveDefinitionData value);

        #region IBOComponent Members

        public CoreObject Owner
        {
            get { return GetOwner(); }
        }

        CoreObject IBOComponent.Component
        {
            get { return GetOwner(); }
        }

        #endregion

        /// <summary>
        /// Maps the four curve property ids to their descriptors and returns null for any other id,
        /// so a subclass can chain to it.
        /// </summary>
        internal static IBOPropertyDescriptor TryGetDescriptor(BOPropertyId propertyId)
        {
            if (propertyId == PropertyIds.LearningCurveType)
                return LearningCurveTypeProperty.GetDescriptor();
            else if (propertyId == PropertyIds.Slope)
                return SlopeProperty.GetDescriptor();
            else if (propertyId == PropertyIds.StartRefUnit)
                return StartRefUnitProperty.GetDescriptor();
            else if (propertyId == PropertyIds.EndRefUnit)
                return EndRefUnitProperty.GetDescriptor();
            
            return null;
        }

        /// <summary>
        /// Each internal setter writes through the Core method and then calls OnChanged, which does
        /// nothing here and is a hook for subclasses.
        /// </summary>
        internal void SetCurveType(LearningCurveType value)
        {
            SetCurveTypeCore(value);
            OnChanged();
        }

        internal void SetSlope(double value)
        {
            SetSlopeCore(value);
            OnChanged();
        }

        internal void SetStartRefUnit(int value)
        {
            SetStartRefUnitCore(value);
            OnChanged();
        }

        internal void SetEndRefUnit(int value)
        {
            SetEndRefUnitCore(value);
            OnChanged();
        }

        /// <summary>
        /// Reads and writes go through the shared descriptor rather than the Core methods, so the
        /// descriptor's setter logic applies.
        /// </summary>
        public LearningCurveType CurveType
        {
            get 
            { 
                return LearningCurveTypeProperty.GetDescriptor().GetValue(this); 
            }
            set 
            { 
                LearningCurveTypeProperty.GetDescriptor().SetValue(this, value);
            }
        }

        public double Slope
        {
            get
            {
                return SlopeProperty.GetDescriptor().GetValue(this);
            }
            set
            {
                SlopeProperty.GetDescriptor().SetValue(this, value);
            }
        }

        public int StartRefUnit
        {
            get
            {
                return StartRefUnitProperty.GetDescriptor().GetValue(this);
            }
            set
            {
                StartRefUnitProperty.GetDescriptor().SetValue(this, value);
            }
        }

        public int EndRefUnit
        {
            get
            {
                return EndRefUnitProperty.GetDescriptor().GetValue(this);
            }
            set
            {
                EndRefUnitProperty.GetDescriptor().SetValue(this, value);
            }
        }

        #region Initialization

        /// <summary>
        /// Returns false, with no write and no notification, when the incoming data equals the
        /// current data. Otherwise it replaces all fields at once and raises OnUpdated.
        /// </summary>
        internal bool SetData(LearningCurveDefinitionData value)
        {
            LearningCurveDefinitionData current = GetData();
            if (LearningCurveDefinitionData.DataEquals(ref current, ref value))
                return false;

            SetDataCore(value);
            OnUpdated();

            return true;
        }

        #endregion

        /// <summary>
        /// A curve counts as defined only when its type is not None and the subclass reports it
        /// defined; by default that means supported.
        /// </summary>
        public bool IsDefined()
        {
            return GetCurveType() != LearningCurveType.None && IsDefinedCore();
        }

        /// <summary>
        /// EnsureCanUpdate runs before any field is touched, so an unsupported or non-editing curve
        /// is left unchanged.
        /// </summary>
        public void Clear()
        {
            using (this.OpenAccessibleScope())
            {
                EnsureCanUpdate();
                ClearCore();
                OnUpdated();
            }
        }

        /// <summary>
        /// Type None and slope 100 both make GetTotalAmount fall back to a linear amount; the
        /// reference range becomes unit 1 to unit 1.
        /// </summary>
        protected virtual void ClearCore()
        {
            SetCurveTypeCore(LearningCurveType.None);
            SetSlopeCore(100d);
            SetStartRefUnitCore(1);
            SetEndRefUnitCore(1);
        }

        public void RestoreDefaults()
        {
            using (this.OpenAccessibleScope())
            {
                EnsureCanUpdate();
                RestoreDefaultsCore();
                OnUpdated();
            }
        }

        /// <summary>
        /// Differs from ClearCore only in the curve type, which is taken from the workspace's
        /// system settings.
        /// </summary>
        protected virtual void RestoreDefaultsCore()
        {
            SetCurveTypeCore(this.GetWorkspace().SystemSettings.LearningCurveType);
            SetSlopeCore(100d);
            SetStartRefUnitCore(1);
            SetEndRefUnitCore(1);
        }

        /// <summary>
        /// Copies another curve's full state into this one. The source must be non-null, accessible
        /// and owned by an object that is not being edited. Equal data is skipped by SetData.
        /// </summary>
        public void UpdateFrom(LearningCurveDefinition source)
        {
            using (this.OpenAccessibleScope())
            {
                EnsureCanUpdate();
                Owner.EnsureStateCondition(source != null && source.IsAccessible() && !source.Owner.IsEditing());
                SetData(source.GetData());
            }
        }

        protected virtual bool IsSupportedCore()
        {
            return true;
        }

        /// <summary>
        /// By default a supported curve counts as defined; subclasses can narrow this.
        /// </summary>
        protected virtual bool IsDefinedCore()
        {
            return this.IsSupportedCore();
        }

        /// <summary>
        /// Throws NotSupportedException when the subclass reports the curve unsupported, then
        /// requires the component to be in editing.
        /// </summary>
        protected void EnsureCanUpdate()
        {
            if (!IsSupportedCore())
                throw new NotSupportedException();

            this.EnsureIsEditing();
        }

        /// <summary>
        /// Invalidates rules that depend on LearningCurveType, RefValueRule among them, so they are
        /// re-evaluated after a change.
        /// </summary>
        protected void InvalidateRules()
        {
            Owner.InvalidateRules(PropertyIds.LearningCurveType);
        }

        /// <summary>
        /// Rules are invalidated first, then the component-level OnChanged runs, and then the owner
        /// is told its content changed.
        /// </summary>
        protected void OnUpdated()
        {
            InvalidateRules();
            OnChanged();
            Owner.ContentChanged();
        }

        protected virtual void OnChanged()
        {
        }

        /// <summary>
        /// Singleton descriptor for the curve type. Like the other descriptors here, it casts the
        /// business object to ILearningCurveDefinitionContainer to reach its LearningCurve.
        /// </summary>
        public sealed class LearningCurveTypeProperty : BOEnumPropertyDescriptor<LearningCurveDefinition, LearningCurveType>
        {
            private static readonly LearningCurveTypeProperty sharedDescriptor = new LearningCurveTypeProperty();

            public static LearningCurveTypeProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private LearningCurveTypeProperty()
                : base(PropertyIds.LearningCurveType)
            {
            }

            protected override LearningCurveDefinition CoreGetActualComponent(IBOComponent source)
            {
                return ((ILearningCurveDefinitionContainer)source).LearningCurve;
            }
            protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
            {
                return BOPropertyAttribute.Dynamic(true);
            }
            /// <summary>
            /// Uses IsDefinedCore rather than IsDefined, so the type stays defined while it is None
            /// and can be set. The other three properties become undefined in that case.
            /// </summary>
            protected override bool CoreIsUndefined(LearningCurveDefinition component)
            {
                return !component.IsDefinedCore();
            }

            protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
            {
                return true;
            }

            protected override BOPropertyValue<LearningCurveType> CoreGetValue(LearningCurveDefinition component)
            {
                return component.GetCurveType();
            }
            protected override void CoreSetValue(LearningCurveDefinition component, BOPropertyValue<LearningCurveType> value)
            {
                component.SetCurveType(value.Value);
            }
        }

        public sealed class SlopeProperty : BODecimalFactorPropertyDescriptor<LearningCurveDefinition>
        {
            private static readonly SlopeProperty sharedDescriptor = new SlopeProperty();

            public static SlopeProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private SlopeProperty()
                : base(PropertyIds.Slope)
            {
            }

            protected override LearningCurveDefinition CoreGetActualComponent(IBOComponent source)
            {
                return ((ILearningCurveDefinitionContainer)source).LearningCurve;
            }
            protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
            {
                return BOPropertyAttribute.Dynamic(true);
            }
            protected override bool CoreIsUndefined(LearningCurveDefinition component)
            {
                return !component.IsDefined();
            }

            protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
            {
                return true;
            }

            /// <summary>
            /// Slope is a percentage with a lower bound of 50, included as RangeBounds.IncludeMin
            /// states, and an upper bound of 100.
            /// </summary>
            protected override ValueRange<double> CoreGetRange(LearningCurveDefinition component)
            {
                return new ValueRange<double>(50d, 
                                              100d, RangeBounds.IncludeMin);
            }

            protected override int? CoreGetPrecision(IComponentContext context)
            {
                return 4;
            }

            protected override BOPropertyValue<double> CoreGetValue(LearningCurveDefinition component)
            {
                return component.GetSlope();
            }
            protected override void CoreSetValue(LearningCurveDefinition component, BOPropertyValue<double> value)
            {
                component.SetSlope(value.Value);
            }
        }

        /// <summary>
        /// Start and end reference units are integers of at least 1, and the setters of both keep
        /// start no greater than end.
        /// </summary>
        public sealed class StartRefUnitProperty : BOIntegerPropertyDescriptor<LearningCurveDefinition, int>
        {
            private static readonly StartRefUnitProperty sharedDescriptor = new StartRefUnitProperty();

            public static StartRefUnitProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private StartRefUnitProperty()
                : base(PropertyIds.StartRefUnit)
            {
            }

            protected override LearningCurveDefinition CoreGetActualComponent(IBOComponent source)
            {
                return ((ILearningCurveDefinitionContainer)source).LearningCurve;
            }
            protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
            {
                return BOPropertyAttribute.Dynamic(true);
            }
            protected override bool CoreIsUndefined(LearningCurveDefinition component)
            {
                return !component.IsDefined();
            }

            protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
            {
                return true;
            }

            protected override ValueRange<int> CoreGetRange(IComponentContext context)
            {
                return new ValueRange<int>(1, null);
            }

            protected override BOPropertyValue<int> CoreGetValue(LearningCurveDefinition component)
            {
                return component.GetStartRefUnit();
            }
            /// <summary>
            /// Raises the end first when the new start would pass it. Example: start 1 and end 3,
            /// setting start to 5 makes end 5 and then start 5. Each write raises its own
            /// OnChanged.
            /// </summary>
            protected override void CoreSetValue(LearningCurveDefinition component, BOPropertyValue<int> value)
            {
                if (component.GetEndRefUnit() < value.Value)
                    component.SetEndRefUnit(value.Value);

                component.SetStartRefUnit(value.Value);
            }
        }

        public sealed class EndRefUnitProperty : BOIntegerPropertyDescriptor<LearningCurveDefinition, int>
        {
            private static readonly EndRefUnitProperty sharedDescriptor = new EndRefUnitProperty();

            public static EndRefUnitProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private EndRefUnitProperty()
                : base(PropertyIds.EndRefUnit)
            {
            }

            protected override LearningCurveDefinition CoreGetActualComponent(IBOComponent source)
            {
                return ((ILearningCurveDefinitionContainer)source).LearningCurve;
            }
            protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
            {
                return BOPropertyAttribute.Dynamic(true);
            }
            protected override bool CoreIsUndefined(LearningCurveDefinition component)
            {
                return !component.IsDefined();
            }

            protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
            {
                return true;
            }

            protected override ValueRange<int> CoreGetRange(IComponentContext context)
            {
                return new ValueRange<int>(1, null);
            }

            protected override BOPropertyValue<int> CoreGetValue(LearningCurveDefinition component)
            {
                return component.GetEndRefUnit();
            }
            /// <summary>
            /// Mirror of the start setter. Example: start 4 and end 6, setting end to 2 lowers
            /// start to 2 and then end to 2.
            /// </summary>
            protected override void CoreSetValue(LearningCurveDefinition component, BOPropertyValue<int> value)
            {
                if (value.Value < component.GetStartRefUnit())
                    component.SetStartRefUnit(value.Value);

                component.SetEndRefUnit(value.Value);
            }
        }

        /// <summary>
        /// Validation rule that requires a reference-value property, given as a descriptor, to be
        /// greater than zero.
        /// </summary>
        internal class RefValueRule : BOValidationRule
        {
            IBOPropertyDescriptor<double> property;

            internal RefValueRule(IBOPropertyDescriptor<double> properrty)
            {
                this.property = properrty;
            }

            /// <summary>
            /// Depends on the curve type as well as the checked property, so changing either one
            /// re-runs the rule.
            /// </summary>
            protected override bool CoreIsDependentOf(BOPropertyId propertyId)
            {
                return propertyId.IsAnyOf(PropertyIds.LearningCurveType, property.Id);
            }

            /// <summary>
            /// Casts the business object to ILearningCurveDefinitionContainer. The rule passes when
            /// the curve is undefined or the value is above 0. Otherwise it records the property
            /// and its description with a "greater than 0" message and fails.
            /// </summary>
            internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
            {
                ILearningCurveDefinitionContainer bc = (ILearningCurveDefinitionContainer)component;
                if (!bc.LearningCurve.IsDefined() || 0 < property.GetValue(component))
                    return true;
            
                errorInfo.InvalidProperties.Add(property.Id, property.GetDescription(component));
                errorInfo.Message = string.Format(BOPropertyExceptionMessage.ValueGreaterThan, "0");
                return false;
            }
        }
    }
}
