/*
 * Describes a resource field definition to the business-object framework: which property
 * descriptor serves each property id, which validation rules apply, and how each property is read,
 * written, checked and shown as defined or undefined. Every descriptor is a single shared instance
 * whose getters and setters go through GetDataBuffer to the entity's current data buffer. The
 * DataType setter also reads the original buffer from the edit context, so that it can restore
 * MaxLength and Decimals when an existing field returns to its original type. Several properties
 * depend on others. MaxLength applies only to Text, Decimals only to Number, and PromptToAdd only
 * while AddToList holds. The allowed ranges for MaxLength and Decimals narrow according to the
 * entries in the field's value list.
 */
using System;
using System.Diagnostics;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;

namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    /// Represents the business logic for a resource field definition.
    /// </summary>
    public abstract class ResourceFieldDefinitionCore : BusinessEntity
    {
      /// <summary>
      /// The business object descriptor for this type.
      /// </summary>
      public new class Descriptor : BODescriptor
      {
        /// <summary>
        /// Tests the id against each of the seven property ids in turn and returns that property's
        /// shared descriptor. Any other id goes to the base descriptor.
        /// </summary>
        public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
        {
          if (propertyId == (BOPropertyId)PropertyIds.Name)
          {
            return ResourceFieldDefinitionCore.Properties.NameProperty.GetDescriptor();
          }
          if (propertyId == (BOPropertyId)PropertyIds.DataType)
          {
            return ResourceFieldDefinitionCore.Properties.DataTypeProperty.GetDescriptor();
          }
          if (propertyId == (BOPropertyId)PropertyIds.MaxLength)
          {
            return ResourceFieldDefinitionCore.Properties.MaxLengthProperty.GetDescriptor();
          }
          if (propertyId == (BOPropertyId)PropertyIds.Decimals)
          {
            return ResourceFieldDefinitionCore.Properties.DecimalsProperty.GetDescriptor();
          }
          if (propertyId == (BOPropertyId)PropertyIds.AddToList)
          {
            return ResourceFieldDefinitionCore.Properties.AddToListProperty.GetDescriptor();
          }
          if (propertyId == (BOPropertyId)PropertyIds.PromptToAdd)
          {
            return ResourceFieldDefinitionCore.Properties.PromptToAddProperty.GetDescriptor();
          }
          if (propertyId == (BOPropertyId)PropertyIds.DefaultValue)
          {
            return ResourceFieldDefinitionCore.Properties.DefaultValueProperty.GetDescriptor();
          }

          return base.GetPropertyDescriptor(propertyId);
        }
      }

      /// <summary>
      /// The business rules for this type.
      /// </summary>
      public new abstract class Rules
      {
        /// <summary>
        /// Built once, when the type is first initialized. Name and DataType must both be set, and
        /// the name must also pass BOUniqueNameRule.
        /// </summary>
        private static readonly BOValidationRule[] rules = new BOValidationRule[]
        {
          new VALNOTEC.ProPricer.Model.General.Rules.BORequiredPropertyRule(ResourceFieldDefinitionCore.Properties.NameProperty.GetDescriptor()),
          new VALNOTEC.ProPricer.Model.General.Rules.BORequiredPropertyRule(ResourceFieldDefinitionCore.Properties.DataTypeProperty.GetDescriptor()),
          new VALNOTEC.ProPricer.Model.General.Rules.BOUniqueNameRule(ResourceFieldDefinitionCore.Properties.NameProperty.GetDescriptor())
        };
        internal static BOValidationRule[] GetRules()
        {
          return ResourceFieldDefinitionCore.Rules.rules;
        }
      }

      internal static ResourceFieldDefinitionDataBuffer GetDataBuffer(IResourceFieldDefinition target)
      {
        // Casts the component's buffer to the resource-field buffer type. Every property getter
        // and setter below goes through this method.
        return (ResourceFieldDefinitionDataBuffer)((IBusinessObject)target).Component.DataBuffer;
      }
      /// <summary>
      /// Returns null when the object has no edit context. Otherwise returns the buffer that holds
      /// the values as they were before editing.
      /// </summary>
      internal static ResourceFieldDefinitionDataBuffer GetOriginalDataBuffer(IResourceFieldDefinition target)
      {
        BOEditContext editContext = ((IBusinessObject)target).Component.EditContext;
        if (editContext == null)
        {
          return null;
        }

        return (ResourceFieldDefinitionDataBuffer)editContext.OriginalDataBuffer;
      }

      protected ResourceFieldDefinitionCore()
      {
      }

      /// <summary>
      /// Contains the bit flag values for data flags.
      /// </summary>
      internal new abstract class DataFlags : BusinessEntity.DataFlags
      {
        /// <summary>
        /// DefaultValue is the Master1 bit, and All is that bit combined with Master.
        /// </summary>
        internal const CoreDataFlags DefaultValue = CoreDataFlags.Master1;
        internal const CoreDataFlags All = CoreDataFlags.Master | CoreDataFlags.Master1;
      }

      /// <summary>
      /// Provides descriptors for properties.
      /// </summary>
      public new abstract class Properties : BusinessObject.Properties
      {
        /// <summary>
        /// Provides a property descriptor for the <see cref="ResourceFieldDefinition.Name"/> property.
        /// </summary>
        public sealed class NameProperty : BONamePropertyDescriptor<IResourceFieldDefinition>
        {
          /// <summary>
          /// The constructor is private, so this field holds the only instance, and each
          /// GetDescriptor call returns the same object.
          /// </summary>
          private static readonly Properties.NameProperty sharedDescriptor = new Properties.NameProperty();

          [DebuggerStepThrough]
          public static Properties.NameProperty GetDescriptor()
          {
            return Properties.NameProperty.sharedDescriptor;
          }
          private NameProperty()
            : base()
          {
          }

          protected override BOPropertyAttribute<string> CoreGetDescription(IComponentContext context)
          {
            return BOPropertyDescription.Label.Value;
          }
          protected override int CoreGetMaxLength(IComponentContext context)
          {
            // Names are limited to 40 characters.
            return 40;
          }

          protected override BOPropertyValue<string> CoreGetValue(IResourceFieldDefinition component)
          {
            return ResourceFieldDefinitionCore.GetDataBuffer(component).Name;
          }
          protected override void CoreSetValue(IResourceFieldDefinition component, BOPropertyValue<string> value)
          {
            ResourceFieldDefinitionCore.GetDataBuffer(component).Name = value.Value;
          }

          protected override void EnsureValidValue(IResourceFieldDefinition component, BOPropertyValue<string> value)
          {
            // The base checks run first. After that, a name holding either square bracket is
            // refused; for example "Labor [A]" throws with a message naming '[]'.
            base.EnsureValidValue(component, value);

            char[] badChars = { '[', ']' };
            if (value.Value.IndexOfAny(badChars) > -1)
            {
              throw BOPropertyExceptions.InvalidValue(component, this, value.Value, ExceptionMessage.Format((string)BOPropertyExceptionMessage.InvalidValue_InvalidCharacters, "'[]'"), false);
            }
          }
        }

        /// <summary>
        /// Provides a property descriptor for the <see cref="ResourceFieldDefinition.DataType"/> property.
        /// </summary>
        public sealed class DataTypeProperty : BOEnumPropertyDescriptor<IResourceFieldDefinition, ResourceFieldDataType>
        {
          private static readonly Properties.DataTypeProperty sharedDescriptor = new Properties.DataTypeProperty();

          [DebuggerStepThrough]
          public static Properties.DataTypeProperty GetDescriptor()
          {
            return Properties.DataTypeProperty.sharedDescriptor;
          }
          private DataTypeProperty()
            : base(PropertyIds.DataType)
          {
          }

          protected override void EnsureValidValue(IResourceFieldDefinition component, BOPropertyValue<ResourceFieldDataType> value)
          {
            base.EnsureValidValue(component, value);

            // A data type change is refused as soon as the value list holds one or more entries.
            if (((ICountProvider)component.ValueList).Count != 0)
            {
              throw BOPropertyExceptions.InvalidValue(component, this, value.ToObject(), (string)BOPropertyExceptionMessage.InvalidValue_CannotChangeValueListDataType, false);
            }

            // This check tests the data type still in the buffer, not the incoming value. A field
            // that is currently text and has any text patterns cannot change type.
            if (ResourceFieldDefinitionCore.GetDataBuffer(component).DataType.IsText() && ((ICoreResourceFieldDefinition)component).AnyTextPatterns())
            {
              throw BOPropertyExceptions.InvalidValue(component, this, value.ToObject(), (string)BOPropertyExceptionMessage.InvalidValue_CannotChangeResourceFieldDataType, false);
            }
          }

          protected override BOPropertyValue<ResourceFieldDataType> CoreGetValue(IResourceFieldDefinition component)
          {
            return ResourceFieldDefinitionCore.GetDataBuffer(component).DataType;
          }
          protected override void CoreSetValue(IResourceFieldDefinition component, BOPropertyValue<ResourceFieldDataType> value)
          {
            ResourceFieldDefinitionDataBuffer dataBuffer = ResourceFieldDefinitionCore.GetDataBuffer(component);
            // The original buffer is needed only to compare against the original type, which is
            // checked just for objects that are not new.
            ResourceFieldDefinitionDataBuffer originalDataBuffer = ResourceFieldDefinitionCore.GetOriginalDataBuffer(component);

            dataBuffer.DataType = value.Value;

            // When an existing field goes back to its original type, its original MaxLength and
            // Decimals come back as well. For example, a field that was Text with MaxLength 50 can
            // be switched to Number and then back to Text, and it regains 50.
            if (!((ICoreEditableObject)component).IsNew() && value.Value == originalDataBuffer.DataType)
            {
              dataBuffer.MaxLength = originalDataBuffer.MaxLength;
              dataBuffer.Decimals = originalDataBuffer.Decimals;
              return;
            }

            // In all other cases the size settings are reset from the new type. Text gets
            // MaxLength 255 and null Decimals, Number gets Decimals 0 and null MaxLength, and any
            // other type gets null for both.
            dataBuffer.MaxLength = (value.Value == ResourceFieldDataType.Text) ? (byte?)255 : (byte?)null;
            dataBuffer.Decimals = (value.Value == ResourceFieldDataType.Number) ? (byte?)0 : (byte?)null;
          }
        }

        /// <summary>
        /// Provides a property descriptor for the <see cref="ResourceFieldDefinition.MaxLength"/> property.
        /// </summary>
        public sealed class MaxLengthProperty : BOIntegerPropertyDescriptor<IResourceFieldDefinition, byte>
        {
          private static readonly Properties.MaxLengthProperty sharedDescriptor = new Properties.MaxLengthProperty();

          [DebuggerStepThrough]
          public static Properties.MaxLengthProperty GetDescriptor()
          {
            return Properties.MaxLengthProperty.sharedDescriptor;
          }
          private MaxLengthProperty()
            : base(PropertyIds.MaxLength)
          {
          }

          /// <summary>
          /// Whether MaxLength is undefined is decided per component rather than for the type as a
          /// whole.
          /// </summary>
          protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
          {
            return BOPropertyAttribute.Dynamic(false);
          }
          protected override bool CoreIsUndefined(IResourceFieldDefinition component)
          {
            // MaxLength is undefined for every data type except Text.
            return ResourceFieldDefinitionCore.GetDataBuffer(component).DataType != ResourceFieldDataType.Text;
          }

          protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
          {
            return true;
          }

          /// <summary>
          /// With no component to inspect, the range is 1 to 255 inclusive.
          /// </summary>
          protected override ValueRange<byte> CoreGetRange(IComponentContext context)
          {
            return Properties.MaxLengthProperty.Range(1, 255, RangeBounds.Inclusive);
          }
          protected override ValueRange<byte> CoreGetRange(IResourceFieldDefinition component)
          {
            // For a given component, the lower bound rises so that the value list's entries still
            // fit.
            return Properties.MaxLengthProperty.Range(ResourceFieldDefinitionCore.Properties.MaxLengthProperty.GetMinLength(component), 255, RangeBounds.Inclusive);
          }
          /// <summary>
          /// Returns the length of the longest TextValue in the value list, with a minimum of 1,
          /// and stops scanning once 255 is reached. For example, entries "A", "Large" and "Mid"
          /// give 5, so the range becomes 5 to 255.
          /// </summary>
          private static byte GetMinLength(IResourceFieldDefinition component)
          {
            byte result = 1;

            foreach (IResourceFieldStandardValue standardValue in component.ValueList.ItemsCore())
            {
              byte textLength = (byte)standardValue.TextValue.Length;
              if (result < textLength)
              {
                if ((result = textLength) >= 255)
                {
                  break;
                }
              }
            }

            return result;
          }

          protected override BOPropertyValue<byte> CoreGetValue(IResourceFieldDefinition component)
          {
            // Reads the nullable through Value. The DataType setter assigns 255 whenever the type
            // becomes Text, and MaxLength is defined only for Text.
            return ResourceFieldDefinitionCore.GetDataBuffer(component).MaxLength.Value;
          }
          protected override void CoreSetValue(IResourceFieldDefinition component, BOPropertyValue<byte> value)
          {
            ResourceFieldDefinitionCore.GetDataBuffer(component).MaxLength = value.Value;
          }
        }

        /// <summary>
        /// Provides a property descriptor for the <see cref="ResourceFieldDefinition.Decimals"/> property.
        /// </summary>
        public sealed class DecimalsProperty : BOIntegerPropertyDescriptor<IResourceFieldDefinition, byte>
        {
          private static readonly Properties.DecimalsProperty sharedDescriptor = new Properties.DecimalsProperty();

          [DebuggerStepThrough]
          public static Properties.DecimalsProperty GetDescriptor()
          {
            return Properties.DecimalsProperty.sharedDescriptor;
          }
          private DecimalsProperty()
            : base(PropertyIds.Decimals)
          {
          }

          /// <summary>
          /// As with MaxLength, whether Decimals is undefined is decided per component.
          /// </summary>
          protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
          {
            return BOPropertyAttribute.Dynamic(true);
          }
          protected override bool CoreIsUndefined(IResourceFieldDefinition component)
          {
            // Decimals is undefined for every data type except Number.
            return ResourceFieldDefinitionCore.GetDataBuffer(component).DataType != ResourceFieldDataType.Number;
          }

          protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
          {
            return true;
          }

          protected override ValueRange<byte> CoreGetRange(IComponentContext context)
          {
            // With no component to inspect, 0 to 12 decimals are allowed.
            return Properties.DecimalsProperty.Range(0, 12, RangeBounds.Inclusive);
          }
          protected override ValueRange<byte> CoreGetRange(IResourceFieldDefinition component)
          {
            return Properties.DecimalsProperty.Range(ResourceFieldDefinitionCore.Properties.DecimalsProperty.GetMinPrecision(component), 12, RangeBounds.Inclusive);
          }

          /// <summary>
          /// Returns the largest precision MathUtils.GetPrecision reports for any entry's
          /// NumericValue, starting from 0 and stopping once 12 is reached. If the entries report 1
          /// and 3, the allowed range becomes 3 to 12.
          /// </summary>
          private static byte GetMinPrecision(IResourceFieldDefinition component)
          {
            byte result = 0;

            foreach (IResourceFieldStandardValue standardValue in component.ValueList.ItemsCore())
            {
              byte precision = (byte)MathUtils.GetPrecision((decimal)standardValue.NumericValue);
              if (result < precision)
              {
                if ((result = precision) >= 12)
                {
                  break;
                }
              }
            }

            return result;
          }

          protected override BOPropertyValue<byte> CoreGetValue(IResourceFieldDefinition component)
          {
            // The DataType setter assigns 0 whenever the type becomes Number, which is the only
            // type for which Decimals is defined.
            return ResourceFieldDefinitionCore.GetDataBuffer(component).Decimals.Value;
          }
          protected override void CoreSetValue(IResourceFieldDefinition component, BOPropertyValue<byte> value)
          {
            ResourceFieldDefinitionCore.GetDataBuffer(component).Decimals = value.Value;
          }
        }

        /// <summary>
        /// Provides a property descriptor for the <see cref="ResourceFieldDefinition.AddToList"/> property.
        /// </summary>
        public sealed class AddToListProperty : BOBooleanPropertyDescriptor<IResourceFieldDefinition>
        {
          private static readonly Properties.AddToListProperty sharedDescriptor = new Properties.AddToListProperty();

          public static Properties.AddToListProperty GetDescriptor()
          {
            return Properties.AddToListProperty.sharedDescriptor;
          }
          private AddToListProperty()
            : base(PropertyIds.AddToList)
          {
          }

          /// <summary>
          /// Whether AddToList is read-only is decided per component.
          /// </summary>
          protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
          {
            return BOPropertyAttribute.Dynamic(true);
          }
          protected override bool CoreIsReadOnly(IResourceFieldDefinition component)
          {
            // AddToList is read-only whenever AllowAddToList returns false.
            return !((ICoreResourceFieldDefinition)component).AllowAddToList();
          }

          protected override BOPropertyValue<bool> CoreGetValue(IResourceFieldDefinition component)
          {
            // The getter reads ActualAddToList, while the setter writes AddToList; they are
            // separate buffer members.
            return ResourceFieldDefinitionCore.GetDataBuffer(component).ActualAddToList;
          }
          protected override void CoreSetValue(IResourceFieldDefinition component, BOPropertyValue<bool> value)
          {
            ResourceFieldDefinitionDataBuffer dataBuffer = ResourceFieldDefinitionCore.GetDataBuffer(component);

            dataBuffer.AddToList = value.Value;
            // Switching AddToList off also clears PromptToAdd. PromptToAdd is undefined once
            // ActualAddToList is false, and clearing it keeps a stale value from being left
            // behind.
            if (value.Value == false)
            {
              dataBuffer.PromptToAdd = false;
            }
          }
        }

        /// <summary>
        /// Provides a property descriptor for the <see cref="ResourceFieldDefinition.PromptToAdd"/> property.
        /// </summary>
        public sealed class PromptToAddProperty : BOBooleanPropertyDescriptor<IResourceFieldDefinition>
        {
          private static readonly Properties.PromptToAddProperty sharedDescriptor = new Properties.PromptToAddProperty();

          public static Properties.PromptToAddProperty GetDescriptor()
          {
            return Properties.PromptToAddProperty.sharedDescriptor;
          }
          private PromptToAddProperty()
            : base(PropertyIds.PromptToAdd)
          {
          }

          protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
          {
            return BOPropertyAttribute.Dynamic(true);
          }
          protected override bool CoreIsUndefined(IResourceFieldDefinition component)
          {
            // PromptToAdd is defined only while the buffer's ActualAddToList is true.
            return ResourceFieldDefinitionCore.GetDataBuffer(component).ActualAddToList == false;
          }

          protected override BOPropertyValue<bool> CoreGetValue(IResourceFieldDefinition component)
          {
            return ResourceFieldDefinitionCore.GetDataBuffer(component).PromptToAdd;
          }
          protected override void CoreSetValue(IResourceFieldDefinition component, BOPropertyValue<bool> value)
          {
            ResourceFieldDefinitionCore.GetDataBuffer(component).PromptToAdd = value.Value;
          }
        }

        /// <summary>
        /// Provides a property descriptor for the <see cref="ResourceFieldDefinition.DefaultValue"/> property.
        /// </summary>
        public sealed class DefaultValueProperty : BOReferencePropertyDescriptor<IResourceFieldDefinition, IResourceFieldStandardValue>
        {
          private static readonly Properties.DefaultValueProperty sharedDescriptor = new Properties.DefaultValueProperty();

          [DebuggerStepThrough]
          public static Properties.DefaultValueProperty GetDescriptor()
          {
            return Properties.DefaultValueProperty.sharedDescriptor;
          }
          private DefaultValueProperty()
            : base(PropertyIds.DefaultValue)
          {
          }

          protected override void EnsureValidValue(IResourceFieldDefinition component, BOPropertyValue<IResourceFieldStandardValue> value)
          {
            base.EnsureValidValue(component, value);

            // An empty value clears the default and passes without further checks.
            if (value.IsEmpty)
            {
              return;
            }

            IResourceFieldStandardValue resourceFieldStandardValue = value.Value;
            // A default must be an entry of this same definition's value list. The test compares
            // references, so an equal-looking entry from another definition is rejected.
            if (resourceFieldStandardValue.Parent != component)
            {
              throw BOPropertyExceptions.InvalidValue(component, this, resourceFieldStandardValue, AssertionMessage.ValueNotFromSameResourceFieldList.Value, false);
            }
          }

          protected override BOPropertyValue<IResourceFieldStandardValue> CoreGetValue(IResourceFieldDefinition component)
          {
            return new BOPropertyValue<IResourceFieldStandardValue>(ResourceFieldDefinitionCore.GetDataBuffer(component).DefaultValue);
          }
          protected override void CoreSetValue(IResourceFieldDefinition component, BOPropertyValue<IResourceFieldStandardValue> value)
          {
            ResourceFieldDefinitionCore.GetDataBuffer(component).DefaultValue = value.Value;
          }
        }
      }
    }
}
