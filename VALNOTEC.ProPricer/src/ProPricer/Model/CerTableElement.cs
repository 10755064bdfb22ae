/*
 * Declares the static side of CerTableElement: the validation rules, named data flag aliases, a
 * descriptor lookup and the shared property descriptors. The attributes mark Master, Detail1 and
 * Detail2 as the default data flags. The rules require a resource group that is unique within the
 * parent collection, require a base level, and require at least one base filter item and at least
 * one derivative element. Each property descriptor is a single shared instance that reads and
 * writes the element's data buffer directly, and the public properties in the other part of the
 * class call these descriptors.
 */
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Operations;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using BOEditContext = VALNOTEC.ProPricer.Model.Core.BOEditContext<VALNOTEC.ProPricer.Model.Core.DataBuffers.CerTableElementDataBuffer>;
using BMObject = VALNOTEC.ProPricer.Model.Core.EntityModels.BusinessEntity<VALNOTEC.ProPricer.Model.CerTable, VALNOTEC.ProPricer.Model.CerTableElementCollection, VALNOTEC.ProPricer.Model.CerTableElement, VALNOTEC.ProPricer.Data.Core.DTO.CerTableElementData, VALNOTEC.ProPricer.Model.Core.DataBuffers.CerTableElementDataBuffer, VALNOTEC.ProPricer.Model.Core.BOEditContext<VALNOTEC.ProPricer.Model.Core.DataBuffers.CerTableElementDataBuffer>>.BMObject;

namespace VALNOTEC.ProPricer.Model
{
    [BODescriptorType(typeof(Descriptor)), BOBaseModelType(typeof(BOBaseModel.Element)), BMDefaultDataFlags(CoreDataFlags.Master | CoreDataFlags.Detail1 | CoreDataFlags.Detail2)]
    public sealed partial class CerTableElement : BMObject, IAccessTagNode, ICopyProcessor<CerTableElement, CopyOptions>, ICopyable<CerTableElement>
    {
        /// <summary>
        /// Created once and shared by all elements. The unique key rule works with the element's
        /// ValidateUniqueKeyRule override, which receives that rule as its sender.
        /// </summary>
        private static readonly BOValidationRule[] rules = new BOValidationRule[]
        {
            new General.Rules.BORequiredPropertyRule(ResourceGroupProperty.GetDescriptor()),
            new General.Rules.BOUniqueKeyRule<ResourceGroup>(ResourceGroupProperty.GetDescriptor()),
            new General.Rules.BORequiredPropertyRule(BaseLevelProperty.GetDescriptor()),
            new BaseElementRequiredRule(),
            new DerivativeElementRequiredRule(),
        };

        /// <summary>
        /// Gives names to the raw flags: Detail1 is the derivative elements and Detail2 the base
        /// filter items, as used in UpdateContent and PushContent. The private constructor means
        /// the class only holds constants.
        /// </summary>
        internal new sealed class DataFlags : BusinessEntity.DataFlags
        {
            internal const CoreDataFlags DerivativeElements = CoreDataFlags.Detail1;
            internal const CoreDataFlags BaseFilterItems = CoreDataFlags.Detail2;
            internal const CoreDataFlags AllDetails = CoreDataFlags.Detail1 | CoreDataFlags.Detail2;
            internal new const CoreDataFlags All = CoreDataFlags.Master | CoreDataFlags.Detail1 | CoreDataFlags.Detail2;

            private DataFlags() { }
        }

        private sealed class Descriptor : BODescriptor
        {
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                // BaseLevel and Factor are matched by id here, and every other id, ResourceGroup
                // included, falls back to the base descriptor.
                if (propertyId == PropertyIds.BaseLevel)
                    return BaseLevelProperty.GetDescriptor();
                if (propertyId == PropertyIds.Factor)
                    return FactorProperty.GetDescriptor();
                return base.GetPropertyDescriptor(propertyId);
            }
        }

        public sealed class BaseElementRequiredRule : BOValidationRule
        {
            internal BaseElementRequiredRule() { }

            /// <summary>
            /// Depending on the Bases id ties this rule to OnChildCollectionEdited, which
            /// invalidates Bases whenever the base filter items change.
            /// </summary>
            protected override bool CoreIsDependentOf(BOPropertyId propertyId) => propertyId.IsAnyOf(PropertyIds.Bases);

            internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
            {
                // Passes with one or more permanent items. With zero, it sets the message and
                // marks Bases as the invalid property.
                if (((CerTableElement)component).BaseFilterItems.PermanentItemCount > 0)
                    return true;
                errorInfo.Message = BOExceptionMessage.ResourceGroup_BasesRequired;
                errorInfo.InvalidProperties.Add(PropertyIds.Bases, BOPropertyDescription.Bases);
                return false;
            }
        }

        public sealed class DerivativeElementRequiredRule : BOValidationRule
        {
            internal DerivativeElementRequiredRule() { }

            /// <summary>
            /// Re-checked whenever the Derivatives id is invalidated, which happens when the
            /// derivative elements collection is edited.
            /// </summary>
            protected override bool CoreIsDependentOf(BOPropertyId propertyId) => propertyId.IsAnyOf(PropertyIds.Derivatives);

            internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
            {
                // Same shape as the base rule: zero permanent derivative elements fails and flags
                // the Derivatives property.
                if (((CerTableElement)component).DerivativeElements.PermanentItemCount > 0)
                    return true;
                errorInfo.Message = BOExceptionMessage.ResourceGroup_DerivativesRequired;
                errorInfo.InvalidProperties.Add(PropertyIds.Derivatives, BOPropertyDescription.Derivatives);
                return false;
            }
        }
        #region ResourceGroupProperty
        /// <summary>
        /// Shared descriptor for the resource group reference; the private constructor and static
        /// field mean only one instance exists.
        /// </summary>
        public sealed class ResourceGroupProperty : BOReferencePropertyDescriptor<CerTableElement, ResourceGroup>
        {
            [System.Diagnostics.DebuggerStepThrough]
            public static new ResourceGroupProperty GetDescriptor() => sharedDescriptor;
            private static readonly ResourceGroupProperty sharedDescriptor = new ResourceGroupProperty();
            private ResourceGroupProperty()
                : base(PropertyIds.ResourceGroup) { }

            protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
                => true;
            protected override BOPropertyValue<ResourceGroup> CoreGetValue(CerTableElement component)
                => component.dataBuffer.ResourceGroup;
            protected override void CoreSetValue(CerTableElement component, BOPropertyValue<ResourceGroup> value)
                => component.dataBuffer.ResourceGroup = value.Value;
            protected override void EnsureValidValue(CerTableElement component, BOPropertyValue<ResourceGroup> value)
            {
                base.EnsureValidValue(component, value);
                // After the base checks, the element's EnsureIsNotUsed is also called, so every
                // change to the resource group goes through that check.
                component.EnsureIsNotUsed();
            }
        }
        #endregion
        #region BaseLevelProperty
        /// <summary>
        /// Shared descriptor for the base level text, which is always required, whatever the
        /// context.
        /// </summary>
        public sealed class BaseLevelProperty : BOPlainTextPropertyDescriptor<CerTableElement>
        {
            public static new BaseLevelProperty GetDescriptor() => sharedDescriptor;
            private static readonly BaseLevelProperty sharedDescriptor = new BaseLevelProperty();
            private BaseLevelProperty()
                : base(PropertyIds.BaseLevel) { }

            protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
                => true;
            protected override BOPropertyValue<string> CoreGetValue(CerTableElement component)
                => component.dataBuffer.BaseLevel;
            protected override void CoreSetValue(CerTableElement component, BOPropertyValue<string> value)
                => component.dataBuffer.BaseLevel = value.Value;
        }
        #endregion

        #region FactorProperty
        /// <summary>
        /// Unlike the other two descriptors, this one does not override CoreIsRequired, which fits
        /// the null factor handling in UpdateContent and PushContent.
        /// </summary>
        public sealed class FactorProperty : BOReferencePropertyDescriptor<CerTableElement, Factor>
        {
            public static new FactorProperty GetDescriptor() => sharedDescriptor;
            private static readonly FactorProperty sharedDescriptor = new FactorProperty();
            private FactorProperty()
                : base(PropertyIds.Factor) { }

            protected override BOPropertyValue<Factor> CoreGetValue(CerTableElement component)
                => component.dataBuffer.Factor;
            protected override void CoreSetValue(CerTableElement component, BOPropertyValue<Factor> value)
                => component.dataBuffer.Factor = value.Value;
        }
        #endregion
    }
}
