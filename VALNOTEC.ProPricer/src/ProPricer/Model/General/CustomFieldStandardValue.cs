/*
 * Defines the business-entity layer for a standard value, an entry in a custom field's list, with
 * Value and Description descriptors that read and write a CustomFieldStandardValueDataBuffer.
 * Value is required, and its per-component length limit follows the parent definition's MaxLength,
 * so changing the parent's limit changes what values fit. Validation combines a required-value
 * rule with UniqueValueRule, which scans the sibling entries in the same parent collection and
 * rejects a value that matches another one when case is ignored.
 */
using System.Diagnostics;

using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Data.Core;


namespace VALNOTEC.ProPricer.Model.General
{
    #region CustomFieldStandardValue Class

    public abstract class CustomFieldStandardValue : BusinessEntity
    {
        /// <summary>
        /// All getters and setters go through the component's current buffer, and the cast throws
        /// InvalidCastException if that buffer is of another type.
        /// </summary>
        internal static CustomFieldStandardValueDataBuffer GetDataBuffer(ICustomFieldStandardValue target)
        {
            return (CustomFieldStandardValueDataBuffer)target.Component.DataBuffer;
        }

        /// <summary>
        /// Gives null when the component has no edit context; otherwise it returns the edit
        /// context's original buffer.
        /// </summary>
        internal static CustomFieldStandardValueDataBuffer GetOriginalDataBuffer(ICustomFieldStandardValue target)
        {
            BOEditContext editContext = target.Component.EditContext;

            if (editContext == null)
            {
                return null;
            }

            return (CustomFieldStandardValueDataBuffer)editContext.OriginalDataBuffer;
        }

        protected CustomFieldStandardValue()
        {
        }

        #region Descriptor

        public new class Descriptor : 
            BODescriptor
        {
            /// <summary>
            /// The Value and Description ids map to their shared descriptors, and any other id
            /// falls through to the base descriptor.
            /// </summary>
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                if (propertyId == PropertyIds.Value)
                {
                    return Properties.ValueProperty.GetDescriptor();
                }
                if (propertyId == PropertyIds.Description)
                {
                    return Properties.DescriptionProperty.GetDescriptor();
                }

                return base.GetPropertyDescriptor(propertyId);
            }
        }

        #endregion Descriptor


        #region Properties

        public new abstract class Properties :
            BusinessObject.Properties
        {
            protected Properties()
            {
            }

            public sealed class ValueProperty :
                BOPlainTextPropertyDescriptor<ICustomFieldStandardValue>
            {
                [DebuggerStepThrough]
                public static ValueProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                /*****************************************************/

                private ValueProperty()
                    : base(PropertyIds.Value)
                {
                }

                protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
                {
                    return true;
                }

                /// <summary>
                /// 255 is only the type-level cap. For a concrete entry the overload below uses the
                /// parent definition's MaxLength, so a parent with MaxLength 10 limits values to 10
                /// characters.
                /// </summary>
                protected override int CoreGetMaxLength(IComponentContext context)
                {
                    return 255;
                }

                protected override int CoreGetMaxLength(ICustomFieldStandardValue component)
                {
                    return component.Parent.MaxLength;
                }

                /// <summary>
                /// After the base text checks, the value is also passed through EnsureValidName.
                /// </summary>
                protected override void EnsureValidValue(ICustomFieldStandardValue component, BOPropertyValue<string> value)
                {
                    base.EnsureValidValue(component, value);
                    EnsureValidName(component, value);
                }

                protected override BOPropertyValue<string> CoreGetValue(ICustomFieldStandardValue component)
                {
                    return GetDataBuffer(component).Value;
                }

                protected override void CoreSetValue(ICustomFieldStandardValue component, BOPropertyValue<string> value)
                {
                    GetDataBuffer(component).Value = value.Value;
                }

                /*****************************************************/

                private static readonly ValueProperty sharedDescriptor = new ValueProperty();
            }

            public sealed class DescriptionProperty :
                BODescriptionPropertyDescriptor<ICustomFieldStandardValue>
            {
                [DebuggerStepThrough]
                public static DescriptionProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                /*****************************************************/

                private DescriptionProperty()
                {
                }

                /// <summary>
                /// The description has a fixed 255-character cap that does not depend on the
                /// parent's MaxLength.
                /// </summary>
                protected override int CoreGetMaxLength(IComponentContext context)
                {
                    return 255;
                }

                protected override BOPropertyValue<string> CoreGetValue(ICustomFieldStandardValue component)
                {
                    return GetDataBuffer(component).Description;
                }

                protected override void CoreSetValue(ICustomFieldStandardValue component, BOPropertyValue<string> value)
                {
                    GetDataBuffer(component).Description = value.Value;
                }

                /*****************************************************/

                private static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();
            }
        }

        #endregion Properties


        #region Rules

        /// <summary>
        /// Shared rule array built once when the class is first used: Value must be present and
        /// must be unique among its siblings.
        /// </summary>
        public new abstract class Rules
        {
            internal static BOValidationRule[] GetRules()
            {
                return rules;
            }

            protected Rules()
            {
            }

            /*****************************************************/

            private static readonly BOValidationRule[] rules =
            {
                new BORequiredPropertyRule(CustomFieldStandardValue.Properties.ValueProperty.GetDescriptor()),

                new UniqueValueRule(),
            };


            #region UniqueValueRule

            public sealed class UniqueValueRule :
                BOUniqueKeyRule
            {
                /// <summary>
                /// Values are compared with the other standard values of the field, ignoring case.
                /// </summary>
                internal override bool DefaultValidate(BusinessObject component, ref BOValidationRuleError errorInfo)
                {
                    // Scans every object in the component's ParentCollection, so each validation
                    // makes one pass over all siblings.
                    var descriptor = CustomFieldStandardValue.Properties.ValueProperty.GetDescriptor();
                    var value = descriptor.GetGenericValue((ICustomFieldStandardValue)component) as string;
                    foreach (BusinessObject other in component.ParentCollection.GetInternalIterator())
                    {
                        // Comparison is OrdinalIgnoreCase, so "Red" and "RED" conflict while
                        // culture-specific equivalences do not. A value that is not a string reads
                        // as null, and two nulls compare equal, so two siblings without a value
                        // also count as duplicates.
                        if (!ReferenceEquals(other, component) && string.Equals(descriptor.GetGenericValue((ICustomFieldStandardValue)other) as string, value, System.StringComparison.OrdinalIgnoreCase))
                        {
                            SetErrorInfo(component, ref errorInfo);
                            return false;
                        }
                    }
                    return true;
                }

                internal UniqueValueRule()
                {
                }
                
                /// <summary>
                /// The rule depends only on Value, so a change to Description does not involve it.
                /// </summary>
                protected override bool CoreIsDependentOf(BOPropertyId propertyId)
                {
                    return propertyId.IsAnyOf(PropertyIds.Value);
                }

                /// <summary>
                /// Records the Value property, with its description and current value, as the
                /// invalid property, with no related object and no extra text, and overwrites the
                /// error message.
                /// </summary>
                internal override void SetErrorInfo(BusinessObject component, ref BOValidationRuleError errorInfo, string errorMessage)
                {
                    CustomFieldStandardValue.Properties.ValueProperty propertyDescriptor = CustomFieldStandardValue.Properties.ValueProperty.GetDescriptor();
                    ICustomFieldStandardValue standardValue = (ICustomFieldStandardValue)component;

                    errorInfo.InvalidProperties.Add(propertyDescriptor.Id, propertyDescriptor.GetDescription(standardValue), propertyDescriptor.GetGenericValue(standardValue), (ICoreObject)null, (string)null);
                    errorInfo.Message = errorMessage;
                }
            }

            #endregion UniqueValueRule
        }

        #endregion Rules
    }

    #endregion CustomFieldStandardValue Class
}
