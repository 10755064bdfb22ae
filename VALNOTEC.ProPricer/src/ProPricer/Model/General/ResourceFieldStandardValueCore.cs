/*
 * Describes a standard value that belongs to a resource field, through property descriptors that
 * read and write the entity's data buffer and validation rules that check it. The public Value
 * property has no storage of its own. For each component it resolves to TextValue or NumericValue,
 * depending on the parent field's DataType. Both of those read and write the same Value slot of
 * the data buffer, and they take their length or precision limits from the parent field.
 * Descriptor maps property ids to the shared singleton descriptors, and Rules supplies one shared
 * array that requires a value and keeps it unique among its siblings.
 */
using System;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General.Rules;

namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    /// Represents the canonical-model interface of a resource-field standard-value.
    /// </summary>
    public abstract class ResourceFieldStandardValueCore : BusinessEntity
    {
        /// <summary>
        /// Casts the business object's component buffer to the resource-field standard-value
        /// buffer. Every property accessor below goes through here, and the cast throws
        /// InvalidCastException if the component carries a buffer of another type.
        /// </summary>
        internal static ResourceFieldStandardValueDataBuffer GetDataBuffer(IResourceFieldStandardValue target)
        {
            ResourceFieldStandardValueDataBuffer dataBuffer =
                (ResourceFieldStandardValueDataBuffer)((IBusinessObject)target).Component.DataBuffer;

            return dataBuffer;
        }

        /// <summary>
        /// Returns null when the component has no edit context, so callers must handle null.
        /// Otherwise it returns the edit context's OriginalDataBuffer, cast to this entity's buffer
        /// type.
        /// </summary>
        internal static ResourceFieldStandardValueDataBuffer GetOriginalDataBuffer(IResourceFieldStandardValue target)
        {
            BOEditContext context = ((IBusinessObject)target).Component.EditContext;
            if (context == null)
                return null;

            return (ResourceFieldStandardValueDataBuffer)context.OriginalDataBuffer;
        }

        protected ResourceFieldStandardValueCore()
        {
        }

        /// <summary>
        /// Describes the model of the <see cref="ResourceFieldStandardValue"/> canonical-model interface.
        /// </summary>
        public class Descriptor : BODescriptor
        {
            /// <summary>
            /// Maps each of the four property ids to its shared descriptor and passes any other id
            /// to the base descriptor, so inherited properties still resolve.
            /// </summary>
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                if (propertyId == PropertyIds.Value)
                    return Properties.ValueProperty.GetDescriptor();
                if (propertyId == PropertyIds.Description)
                    return Properties.DescriptionProperty.GetDescriptor();
                if (propertyId == PropertyIds.TextValue)
                    return Properties.TextValueProperty.GetDescriptor();
                if (propertyId == PropertyIds.NumericValue)
                    return Properties.NumericValueProperty.GetDescriptor();

                return base.GetPropertyDescriptor(propertyId);
            }
        }

        /// <summary>
        /// Describes the properties of the <see cref="ResourceFieldStandardValue"/> canonical-model interface.
        /// </summary>
        public abstract class Properties : BusinessObject.Properties
        {
            protected Properties()
            {
            }

            public new sealed class ValueProperty : BOContextBoundPropertyDescriptor<IResourceFieldStandardValue>
            {
                /// <summary>
                /// Every descriptor in this file is a singleton: its constructor is private and
                /// GetDescriptor returns the one static instance, so all callers share the same
                /// object.
                /// </summary>
                private static readonly ResourceFieldStandardValueCore.Properties.ValueProperty sharedDescriptor =
                    new ResourceFieldStandardValueCore.Properties.ValueProperty();

                [System.Diagnostics.DebuggerStepThrough]
                public static ResourceFieldStandardValueCore.Properties.ValueProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private ValueProperty()
                    : base(PropertyIds.Value)
                {
                }

                /// <summary>
                /// Chooses the concrete descriptor from the owning field's data type. A Text field
                /// resolves to TextValue and a Number field to NumericValue. Any other data type
                /// throws NotSupportedException, so a standard value under such a field cannot be
                /// read or written through Value.
                /// </summary>
                protected override BOPropertyDescriptor<IResourceFieldStandardValue>
                    CoreGetActualDescriptor(IResourceFieldStandardValue component)
                {
                    switch (component.Parent.DataType)
                    {
                        case ResourceFieldDataType.Text:
                            return ResourceFieldStandardValueCore.Properties.TextValueProperty.GetDescriptor();

                        case ResourceFieldDataType.Number:
                            return ResourceFieldStandardValueCore.Properties.NumericValueProperty.GetDescriptor();

                        default:
                            throw new NotSupportedException();
                    }
                }

                /// <summary>
                /// The value is required in every context, and ValueRequiredRule in Rules below is
                /// built on this descriptor.
                /// </summary>
                protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
                {
                    return true;
                }
            }

            internal sealed class TextValueProperty : BOPlainTextPropertyDescriptor<IResourceFieldStandardValue>
            {
                private static readonly ResourceFieldStandardValueCore.Properties.TextValueProperty sharedDescriptor =
                    new ResourceFieldStandardValueCore.Properties.TextValueProperty();

                [System.Diagnostics.DebuggerStepThrough]
                public static ResourceFieldStandardValueCore.Properties.TextValueProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private TextValueProperty()
                    : base(PropertyIds.TextValue)
                {
                }

                /// <summary>
                /// Names Value as the base descriptor, which links this concrete text form back to
                /// the generic property that resolves to it.
                /// </summary>
                public override BOPropertyDescriptor<IResourceFieldStandardValue> GetBaseDescriptor()
                {
                    return ResourceFieldStandardValueCore.Properties.ValueProperty.GetDescriptor();
                }

                /// <summary>
                /// The context overload reports a fixed 255. The component overload below uses the
                /// owning field's MaxLength, so a parent with MaxLength 20 limits a text value to
                /// 20 characters.
                /// </summary>
                protected override int CoreGetMaxLength(IComponentContext context)
                {
                    return 255;
                }

                protected override int CoreGetMaxLength(IResourceFieldStandardValue component)
                {
                    return component.Parent.MaxLength;
                }

                protected override void EnsureValidValue(
                    IResourceFieldStandardValue component, BOPropertyValue<string> value)
                {
                    // Base validation runs first, then EnsureValidName applies its checks to the
                    // same component and value.
                    base.EnsureValidValue(component, value);
                    EnsureValidName(component, value);
                }

                protected override BOPropertyValue<string> CoreGetValue(IResourceFieldStandardValue component)
                {
                    // Reads the buffer's shared Value slot. NumericValueProperty reads the same
                    // slot, so the parent's DataType alone decides which interpretation applies.
                    return BOPropertyValue.ToPropertyValue<string>(
                        ResourceFieldStandardValueCore.GetDataBuffer(component).Value);
                }

                protected override void CoreSetValue(IResourceFieldStandardValue component, BOPropertyValue<string> value)
                {
                    ResourceFieldStandardValueCore.GetDataBuffer(component).Value = value.Value;
                }
            }

            internal sealed class NumericValueProperty : BODecimalPropertyDescriptor<IResourceFieldStandardValue>
            {
                private static readonly ResourceFieldStandardValueCore.Properties.NumericValueProperty sharedDescriptor =
                    new ResourceFieldStandardValueCore.Properties.NumericValueProperty();

                [System.Diagnostics.DebuggerStepThrough]
                public static ResourceFieldStandardValueCore.Properties.NumericValueProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private NumericValueProperty()
                    : base(PropertyIds.NumericValue)
                {
                }

                /// <summary>
                /// Like TextValue, this descriptor points back to the generic Value descriptor as
                /// its base.
                /// </summary>
                public override BOPropertyDescriptor<IResourceFieldStandardValue> GetBaseDescriptor()
                {
                    return ResourceFieldStandardValueCore.Properties.ValueProperty.GetDescriptor();
                }

                /// <summary>
                /// Context-level precision is a fixed 12. For a concrete component the next
                /// overload uses the parent's Decimals, so a field with Decimals 2 gives a
                /// precision of 2.
                /// </summary>
                protected override int? CoreGetPrecision(IComponentContext context)
                {
                    return 12;
                }

                protected override int? CoreGetPrecision(IResourceFieldStandardValue component)
                {
                    return component.Parent.Decimals;
                }

                protected override BOPropertyValue<double> CoreGetValue(IResourceFieldStandardValue component)
                {
                    // Converts the shared Value slot to a double property value; the text
                    // descriptor reads this same slot as a string.
                    return BOPropertyValue.ToPropertyValue<double>(
                        ResourceFieldStandardValueCore.GetDataBuffer(component).Value);
                }

                protected override void CoreSetValue(
                    IResourceFieldStandardValue component, BOPropertyValue<double> value)
                {
                    // Writes into the same buffer slot that TextValueProperty writes, so the
                    // stored value's type follows whichever descriptor last set it.
                    ResourceFieldStandardValueCore.GetDataBuffer(component).Value = value.Value;
                }
            }

            public sealed class DescriptionProperty : BODescriptionPropertyDescriptor<IResourceFieldStandardValue>
            {
                private static readonly ResourceFieldStandardValueCore.Properties.DescriptionProperty sharedDescriptor =
                    new ResourceFieldStandardValueCore.Properties.DescriptionProperty();

                [System.Diagnostics.DebuggerStepThrough]
                public static ResourceFieldStandardValueCore.Properties.DescriptionProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private DescriptionProperty()
                {
                }

                /// <summary>
                /// Description text is capped at 255 characters. Unlike the text value, there is no
                /// per-component overload that narrows this limit.
                /// </summary>
                protected override int CoreGetMaxLength(IComponentContext context)
                {
                    return 255;
                }

                protected override BOPropertyValue<string> CoreGetValue(IResourceFieldStandardValue component)
                {
                    // Returns the buffer's Description string as the property value.
                    return ResourceFieldStandardValueCore.GetDataBuffer(component).Description;
                }

                protected override void CoreSetValue(
                    IResourceFieldStandardValue component, BOPropertyValue<string> value)
                {
                    ResourceFieldStandardValueCore.GetDataBuffer(component).Description = value.Value;
                }
            }
        }

        /// <summary>
        /// Describes the validation rules applied to the <see cref="ResourceFieldStandardValueCore"/> class.
        /// </summary>
        public abstract class Rules
        {
            /// <summary>
            /// One array shared by all instances and listed in order: ValueRequiredRule first, then
            /// UniqueValueRule.
            /// </summary>
            private static readonly BOValidationRule[] rules =
                new BOValidationRule[]
                {
                    new ValueRequiredRule(), new ResourceFieldStandardValueCore.Rules.UniqueValueRule()
                };

            /// <summary>
            /// Hands out the static array itself rather than a copy, so changing an element would
            /// change the rules for every resource-field standard value.
            /// </summary>
            internal static BOValidationRule[] GetRules()
            {
                return rules;
            }

            protected Rules()
            {
            }

            /// <summary>
            /// Validates that a resource-field standard-value is unique inside its owner.
            /// </summary>
            public sealed class UniqueValueRule : BOUniqueKeyRule
            {
                /// <summary>
                /// Text values are compared ignoring case, numbers exactly.
                /// </summary>
                internal override bool DefaultValidate(BusinessObject component, ref BOValidationRuleError errorInfo)
                {
                    // Compares through the generic Value descriptor, so values come back as
                    // strings under a Text field and as numbers under a Number field.
                    var descriptor = ResourceFieldStandardValueCore.Properties.ValueProperty.GetDescriptor();
                    var value = descriptor.GetGenericValue((IResourceFieldStandardValue)component);
                    // Walks every member of the parent collection and skips this object by
                    // reference. The first sibling with an equal value fills the error and returns
                    // false. For example, "Steel" clashes with an existing "steel", and 1.5
                    // clashes with an existing 1.5.
                    foreach (BusinessObject other in component.ParentCollection.GetInternalIterator())
                    {
                        if (!ReferenceEquals(other, component) && ValueEquals(descriptor.GetGenericValue((IResourceFieldStandardValue)other), value))
                        {
                            SetErrorInfo(component, ref errorInfo);
                            return false;
                        }
                    }
                    return true;
                }


                /// <summary>
                /// When the left side is a string, the comparison is ordinal and ignores case, and
                /// a non-string right side counts as not equal. Any other pair goes through
                /// object.Equals, so boxed numbers match by value.
                /// </summary>
                private static bool ValueEquals(object x, object y)
                {
                    return x is string text ? string.Equals(text, y as string, StringComparison.OrdinalIgnoreCase) : Equals(x, y);
                }

                internal UniqueValueRule()
                {
                }

                /// <summary>
                /// Depends on all three value ids, because an edit may arrive through the generic
                /// Value or through either concrete property it resolves to.
                /// </summary>
                protected override bool CoreIsDependentOf(BOPropertyId propertyId)
                {
                    return propertyId.IsAnyOf(
                        PropertyIds.Value, PropertyIds.TextValue, PropertyIds.NumericValue);
                }

                /// <summary>
                /// Reports the generic Value property as the invalid one, with its id, its
                /// description for this component and its current value, then sets the given
                /// message.
                /// </summary>
                internal override void SetErrorInfo(
                    BusinessObject component, ref BOValidationRuleError errorInfo, string errorMessage)
                {
                    var propertyDescriptor = ResourceFieldStandardValueCore.Properties.ValueProperty.GetDescriptor();
                    var target = (IResourceFieldStandardValue)component;
                    errorInfo.InvalidProperties.Add(propertyDescriptor.Id, propertyDescriptor.GetDescription(target),
                        propertyDescriptor.GetGenericValue(target), null, null);
                    errorInfo.Message = errorMessage;
                }
            }

            /// <summary>
            /// Validates that a resource-field standard-value is not empty.
            /// </summary>
            public sealed class ValueRequiredRule : BORequiredPropertyRule
            {
                /// <summary>
                /// Checks the generic Value descriptor, which resolves to the text or numeric form
                /// according to the parent field.
                /// </summary>
                internal ValueRequiredRule()
                    : base(ResourceFieldStandardValueCore.Properties.ValueProperty.GetDescriptor())
                {
                }

                /// <summary>
                /// Uses the same three ids as UniqueValueRule, so a value set through either
                /// concrete descriptor counts as a change this required check depends on.
                /// </summary>
                protected override bool CoreIsDependentOf(BOPropertyId propertyId)
                {
                    return propertyId.IsAnyOf(
                        PropertyIds.Value, PropertyIds.TextValue, PropertyIds.NumericValue);
                }
            }
        }
    }
}
