/*
 * Defines the business-entity layer for custom field definitions. A descriptor maps property ids
 * to shared property descriptors, and each of those descriptors reads and writes a
 * CustomFieldDefinitionDataBuffer taken from the component. A static rule array lists the
 * validations a definition must pass. Several properties depend on others: MaxLength applies only
 * to text value types, Decimals only to Number, AddToList and DefaultValue only to List, and
 * PromptToAdd only while AddToList is true. Setters for DataType and DefaultValue add their own
 * EnsureValidValue checks on top of the base checks, and a small generic helper derives a
 * CustomFieldType from an entity type's name.
 */
using System;
using System.Diagnostics;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Data.Core;


namespace VALNOTEC.ProPricer.Model.General
{
    #region Helper Class

    /// <summary>
    /// Computes the CustomFieldType that belongs to TEntity from the type's name, once for each
    /// closed generic type, and caches it in EntityType.
    /// </summary>
    static class CustomFieldDefinitionEntityDescriptor<TEntity>
        where TEntity : BusinessEntity, ICustomFieldDefinition
    {
        /// <summary>
        /// Each closed generic type such as CustomFieldDefinitionEntityDescriptor&lt;X&gt; has its
        /// own copy of this field.
        /// </summary>
        public static readonly CustomFieldType EntityType;

        static CustomFieldDefinitionEntityDescriptor()
        {
            // Runs once for each TEntity. If GetEntityType throws, the error surfaces as a
            // TypeInitializationException on the first access to EntityType.
            EntityType = GetEntityType();
        }

        private static CustomFieldType GetEntityType()
        {
            // Type.Name is the simple name without namespace. The code cuts off the last 15
            // characters (the length of "FieldDefinition") without checking what they are, so a
            // 16-character name XFieldDefinition leaves "X" to parse. A name shorter than 15
            // characters makes Substring throw ArgumentOutOfRangeException, and a leftover that
            // names no CustomFieldType member makes Enum.Parse throw ArgumentException.
            string fullTypeName = typeof(TEntity).Name;
            string typeName = fullTypeName.Substring(0, fullTypeName.Length - "FieldDefinition".Length);

            return (CustomFieldType)Enum.Parse(typeof(CustomFieldType), typeName);
        }
    }

    #endregion Helper Class


    #region CustomFieldDefinition Class

    public abstract class CustomFieldDefinition : BusinessEntity
    {
        /// <summary>
        /// Plain cast to the core interface, which throws InvalidCastException if the object does
        /// not also implement ICoreCustomFieldDefinition. The descriptors use it for the data-type
        /// change check and for the minimum length and minimum precision.
        /// </summary>
        internal static ICoreCustomFieldDefinition GetComponent(ICustomFieldDefinition target)
        {
            return (ICoreCustomFieldDefinition)target;
        }

        /// <summary>
        /// Every property getter and setter below reads and writes through this buffer, which is
        /// the component's current DataBuffer cast to the custom-field type.
        /// </summary>
        internal static CustomFieldDefinitionDataBuffer GetDataBuffer(ICustomFieldDefinition target)
        {
            return (CustomFieldDefinitionDataBuffer)target.Component.DataBuffer;
        }

        /// <summary>
        /// Returns null when the component has no edit context; otherwise it returns the edit
        /// context's OriginalDataBuffer, cast the same way.
        /// </summary>
        internal static CustomFieldDefinitionDataBuffer GetOriginalDataBuffer(ICustomFieldDefinition target)
        {
            BOEditContext editContext = target.Component.EditContext;

            if (editContext == null)
            {
                return null;
            }

            return (CustomFieldDefinitionDataBuffer)editContext.OriginalDataBuffer;
        }

        protected CustomFieldDefinition()
        {
        }

        /// <summary>
        /// All is the union of Master and Master1, while DefaultValue uses Master1 alone.
        /// </summary>
        internal new abstract class DataFlags : BusinessEntity.DataFlags
        {
            internal const CoreDataFlags
                DefaultValue = CoreDataFlags.Master1,
                All          = CoreDataFlags.Master 
                             | CoreDataFlags.Master1;

            protected DataFlags()
            {
            }
        }

        #region Descriptor

        public new class Descriptor : 
            BODescriptor
        {
            /// <summary>
            /// Maps each of the seven definition property ids to its shared descriptor instance.
            /// Any other id falls through to the base descriptor.
            /// </summary>
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                if (propertyId == PropertyIds.Name)
                {
                    return Properties.NameProperty.GetDescriptor();
                }
                if (propertyId == PropertyIds.DataType)
                {
                    return Properties.DataTypeProperty.GetDescriptor();
                }
                if (propertyId == PropertyIds.MaxLength)
                {
                    return Properties.MaxLengthProperty.GetDescriptor();
                }
                if (propertyId == PropertyIds.Decimals)
                {
                    return Properties.DecimalsProperty.GetDescriptor();
                }
                if (propertyId == PropertyIds.AddToList)
                {
                    return Properties.AddToListProperty.GetDescriptor();
                }
                if (propertyId == PropertyIds.PromptToAdd)
                {
                    return Properties.PromptToAddProperty.GetDescriptor();
                }
                if (propertyId == PropertyIds.DefaultValue)
                {
                    return Properties.DefaultValueProperty.GetDescriptor();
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

            public sealed class NameProperty :
                BONamePropertyDescriptor<ICustomFieldDefinition>
            {
                /// <summary>
                /// Returns the single instance created by the static field initializer.
                /// Descriptor.GetPropertyDescriptor and the Rules array therefore receive the same
                /// object.
                /// </summary>
                [DebuggerStepThrough]
                public static NameProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                /*****************************************************/

                private NameProperty()
                {
                }

                /// <summary>
                /// At type level the name is labelled with the shared Label description and limited
                /// to 20 characters.
                /// </summary>
                protected override BOPropertyAttribute<string> CoreGetDescription(IComponentContext context)
                {
                    return BOPropertyDescription.Label.Value;
                }

                protected override int CoreGetMaxLength(IComponentContext context)
                {
                    return 20;
                }

                protected override BOPropertyValue<string> CoreGetValue(ICustomFieldDefinition component)
                {
                    return GetDataBuffer(component).Name;
                }

                protected override void CoreSetValue(ICustomFieldDefinition component, BOPropertyValue<string> value)
                {
                    GetDataBuffer(component).Name = value.Value;
                }

                /*****************************************************/

                private static readonly NameProperty sharedDescriptor = new NameProperty();
            }

            public sealed class DataTypeProperty :
                BOEnumPropertyDescriptor<ICustomFieldDefinition, CustomFieldDataType>
            {
                [DebuggerStepThrough]
                public static DataTypeProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                /*****************************************************/

                internal DataTypeProperty()
                    : base(PropertyIds.DataType)
                {
                }

                protected override BOPropertyValue<CustomFieldDataType> CoreGetValue(ICustomFieldDefinition component)
                {
                    return GetDataBuffer(component).DataType;
                }

                /// <summary>
                /// Runs the base enum validation first, then lets the core component reject the new
                /// type through EnsureCanChangeDataType. Either step may throw.
                /// </summary>
                protected override void EnsureValidValue(ICustomFieldDefinition component, BOPropertyValue<CustomFieldDataType> value)
                {
                    base.EnsureValidValue(component, value);
                    GetComponent(component).EnsureCanChangeDataType(value.Value);
                }

                protected override void CoreSetValue(ICustomFieldDefinition component, BOPropertyValue<CustomFieldDataType> value)
                {
                    GetDataBuffer(component).SetDataType(value.Value);
                }

                /*****************************************************/

                private static readonly DataTypeProperty sharedDescriptor = new DataTypeProperty();
            }

            public sealed class MaxLengthProperty :
                BOIntegerPropertyDescriptor<ICustomFieldDefinition, Byte>
            {
                [DebuggerStepThrough]
                public static MaxLengthProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                /*****************************************************/

                private MaxLengthProperty()
                    : base(PropertyIds.MaxLength)
                {
                }

                /// <summary>
                /// The type-level overload marks undefinedness as dynamic, and the component
                /// overload below decides it: MaxLength is undefined unless the component's
                /// DataType is a text value type.
                /// </summary>
                protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(true);
                }

                protected override bool CoreIsUndefined(ICustomFieldDefinition component)
                {
                    return !component.DataType.IsTextValueType();
                }

                protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
                {
                    return true;
                }

                /// <summary>
                /// The type-level range is 1 to 255 inclusive. For a concrete component the lower
                /// bound comes from GetMinLength instead, so a minimum length of 12 gives a valid
                /// range of 12 to 255.
                /// </summary>
                protected override ValueRange<byte> CoreGetRange(IComponentContext context)
                {
                    return Range((byte)1, (byte)255, RangeBounds.Inclusive);
                }

                protected override ValueRange<byte> CoreGetRange(ICustomFieldDefinition component)
                {
                    return Range(GetComponent(component).GetMinLength(), (byte)255, RangeBounds.Inclusive);
                }

                protected override BOPropertyValue<Byte> CoreGetValue(ICustomFieldDefinition component)
                {
                    return GetDataBuffer(component).MaxLength.Value;
                }

                protected override void CoreSetValue(ICustomFieldDefinition component, BOPropertyValue<Byte> value)
                {
                    GetDataBuffer(component).MaxLength = value.Value;
                }

                /*****************************************************/

                private static readonly MaxLengthProperty sharedDescriptor = new MaxLengthProperty();
            }

            public sealed class DecimalsProperty :
                BOIntegerPropertyDescriptor<ICustomFieldDefinition, Byte>
            {
                [DebuggerStepThrough]
                public static DecimalsProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                /*****************************************************/

                private DecimalsProperty()
                    : base(PropertyIds.Decimals)
                {
                }

                protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(true);
                }

                /// <summary>
                /// Decimals apply only to Number fields. Unlike MaxLength, this check reads the
                /// data type straight from the buffer rather than through the component.
                /// </summary>
                protected override bool CoreIsUndefined(ICustomFieldDefinition component)
                {
                    return (GetDataBuffer(component).DataType != CustomFieldDataType.Number);
                }

                protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
                {
                    return true;
                }

                /// <summary>
                /// Allows 0 to 6 decimals at type level. For a component the lower bound comes from
                /// GetMinPrecision, so a minimum precision of 2 gives 2 to 6.
                /// </summary>
                protected override ValueRange<byte> CoreGetRange(IComponentContext context)
                {
                    return Range((byte)0, (byte)6, RangeBounds.Inclusive);
                }

                protected override ValueRange<byte> CoreGetRange(ICustomFieldDefinition component)
                {
                    return Range(GetComponent(component).GetMinPrecision(), (byte)6, RangeBounds.Inclusive);
                }

                protected override BOPropertyValue<Byte> CoreGetValue(ICustomFieldDefinition component)
                {
                    return GetDataBuffer(component).Decimals.Value;
                }

                protected override void CoreSetValue(ICustomFieldDefinition component, BOPropertyValue<Byte> value)
                {
                    GetDataBuffer(component).Decimals = value.Value;
                }

                /*****************************************************/

                private static readonly DecimalsProperty sharedDescriptor = new DecimalsProperty();
            }

            public sealed class AddToListProperty :
                BOBooleanPropertyDescriptor<ICustomFieldDefinition>
            {
                [DebuggerStepThrough]
                public static AddToListProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                /*****************************************************/

                private AddToListProperty()
                    : base(PropertyIds.AddToList)
                {
                }

                protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(true);
                }

                /// <summary>
                /// AddToList is only defined for List fields.
                /// </summary>
                protected override bool CoreIsUndefined(ICustomFieldDefinition component)
                {
                    return (component.DataType != CustomFieldDataType.List);
                }

                protected override BOPropertyValue<bool> CoreGetValue(ICustomFieldDefinition component)
                {
                    return GetDataBuffer(component).AddToList;
                }

                /// <summary>
                /// Turning AddToList off also sets PromptToAdd to false directly in the buffer,
                /// bypassing PromptToAddProperty's own checks, so after setting false both flags
                /// are false. Setting true leaves PromptToAdd unchanged.
                /// </summary>
                protected override void CoreSetValue(ICustomFieldDefinition component, BOPropertyValue<bool> value)
                {
                    CustomFieldDefinitionDataBuffer dataBuffer = GetDataBuffer(component);

                    dataBuffer.AddToList = value.Value;

                    if (!value.Value)
                    {
                        dataBuffer.PromptToAdd = false;
                    }
                }

                /*****************************************************/

                private static readonly AddToListProperty sharedDescriptor = new AddToListProperty();
            }

            public sealed class PromptToAddProperty :
                BOBooleanPropertyDescriptor<ICustomFieldDefinition>
            {
                [DebuggerStepThrough]
                public static PromptToAddProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                /*****************************************************/

                private PromptToAddProperty()
                    : base(PropertyIds.PromptToAdd)
                {
                }

                protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(true);
                }

                /// <summary>
                /// Depends on the stored AddToList flag rather than on the data type, so prompting
                /// is undefined whenever AddToList is false.
                /// </summary>
                protected override bool CoreIsUndefined(ICustomFieldDefinition component)
                {
                    return !GetDataBuffer(component).AddToList;
                }

                protected override BOPropertyValue<bool> CoreGetValue(ICustomFieldDefinition component)
                {
                    return GetDataBuffer(component).PromptToAdd;
                }

                protected override void CoreSetValue(ICustomFieldDefinition component, BOPropertyValue<bool> value)
                {
                    GetDataBuffer(component).PromptToAdd = value.Value;
                }

                /*****************************************************/

                private static readonly PromptToAddProperty sharedDescriptor = new PromptToAddProperty();
            }

            public sealed class DefaultValueProperty :
                BOReferencePropertyDescriptor<ICustomFieldDefinition, ICustomFieldStandardValue>
            {
                [DebuggerStepThrough]
                public static DefaultValueProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                /*****************************************************/

                private DefaultValueProperty()
                    : base(PropertyIds.DefaultValue)
                {
                }

                protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(true);
                }

                /// <summary>
                /// A default standard value is only defined for List fields.
                /// </summary>
                protected override bool CoreIsUndefined(ICustomFieldDefinition component)
                {
                    return (component.DataType != CustomFieldDataType.List);
                }

                /// <summary>
                /// An empty value passes once the base checks are done, so the default can be
                /// cleared. Otherwise the standard value's Parent must be this very definition
                /// object, compared by reference, so a value taken from another field's list raises
                /// an InvalidValue exception.
                /// </summary>
                protected override void EnsureValidValue(ICustomFieldDefinition component, BOPropertyValue<ICustomFieldStandardValue> value)
                {
                    base.EnsureValidValue(component, value);

                    if (value.IsEmpty)
                    {
                        return;
                    }

                    ICustomFieldStandardValue standardValue = value.Value;

                    if (!Object.ReferenceEquals(standardValue.Parent, component))
                    {
                        throw BOPropertyExceptions.InvalidValue(component, this, standardValue, AssertionMessage.ValueNotFromSameCustomFieldList, false);
                    }
                }

                protected override BOPropertyValue<ICustomFieldStandardValue> CoreGetValue(ICustomFieldDefinition component)
                {
                    return BOPropertyValue.ToPropertyValue(GetDataBuffer(component).DefaultValue);
                }

                protected override void CoreSetValue(ICustomFieldDefinition component, BOPropertyValue<ICustomFieldStandardValue> value)
                {
                    GetDataBuffer(component).DefaultValue = value.Value;
                }

                /*****************************************************/

                private static readonly DefaultValueProperty sharedDescriptor = new DefaultValueProperty();
            }
        }

        #endregion Properties


        #region Rules

        /// <summary>
        /// The rule array is built once when Rules is first used and is shared by every definition.
        /// GetRules returns that same array instance, so callers must not change it. It makes Name,
        /// DataType and MaxLength required and requires Name to be unique.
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
                #region Required Properties

                new BORequiredPropertyRule(Properties.NameProperty.GetDescriptor()),
                new BORequiredPropertyRule(Properties.DataTypeProperty.GetDescriptor()),
                new BORequiredPropertyRule(Properties.MaxLengthProperty.GetDescriptor()),

                #endregion Required Properties


                #region Unique Name

                new BOUniqueNameRule(Properties.NameProperty.GetDescriptor()),

                #endregion Unique Name
            };
        }

        #endregion Rules
    }

    #endregion CustomFieldDefinition Class
}
