/*
 * Defines the editable model of a summary-field definition: one descriptor per property, each
 * reading and writing SummaryFieldDefinitionCoreDataBuffer, plus the rules the definition is
 * validated against. Several properties depend on DataType. MaxLength and SortType are undefined
 * for Number and Date, while AddToList and DefaultValue are undefined unless the type is List.
 * AddToList and PromptToAdd are coupled: clearing AddToList also clears PromptToAdd, and
 * PromptToAdd is undefined whenever the effective add-to-list flag is off. Changes to DataType and
 * Required go through a buffer check in EnsureValidValue after the base validation.
 */
using System;
using System.ComponentModel;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General.Rules;

namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
	/// Represents the canonical-model interface of a summary-field definition.
    /// </summary>
	public abstract class SummaryFieldDefinitionCore : BusinessEntity
	{
	    /// <summary>
	    /// Casts the component's data buffer to this entity's buffer type. Every descriptor below
	    /// reads and writes through it, and a buffer of another type makes the cast throw
	    /// InvalidCastException.
	    /// </summary>
	    internal static SummaryFieldDefinitionCoreDataBuffer GetDataBuffer(ISummaryFieldDefinition target)
		{
			return (SummaryFieldDefinitionCoreDataBuffer)((IBusinessObject)target).Component.DataBuffer;
		}

	    /// <summary>
	    /// Yields null when no edit context is attached, so callers must expect null. Otherwise it
	    /// returns the edit context's OriginalDataBuffer, cast to this entity's buffer type.
	    /// </summary>
	    internal static SummaryFieldDefinitionCoreDataBuffer GetOriginalDataBuffer(ISummaryFieldDefinition target)
		{
            BOEditContext context = ((IBusinessObject)target).Component.EditContext;

            if (context == null)
				return null;

            return (SummaryFieldDefinitionCoreDataBuffer)context.OriginalDataBuffer;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SummaryFieldDefinitionCore"/> class.
		/// </summary>
		protected SummaryFieldDefinitionCore()
		{
		}

        /// <summary>
        /// Redeclares the data-flag constants for this entity. DefaultValue is Master1 alone, and
        /// All, which hides the base constant, combines Master with Master1.
        /// </summary>
        internal abstract new class DataFlags : BusinessEntity.DataFlags
        {
            internal const CoreDataFlags DefaultValue = CoreDataFlags.Master1;
            internal new const CoreDataFlags All = CoreDataFlags.Master | CoreDataFlags.Master1;
        }

        /// <summary>
		/// Describes the model of the <see cref="SummaryFieldDefinition"/> canonical-model interface.
		/// </summary>
        public class Descriptor : BODescriptor
		{
			#region IBOModelDescriptor members

			/// <summary>
			/// Resolves each of the eight property ids to its shared singleton descriptor. Any id
			/// not listed falls through to the base descriptor.
			/// </summary>
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				if (propertyId == PropertyIds.Name)
					return Properties.NameProperty.GetDescriptor();

                if (propertyId == PropertyIds.DataType)
					return Properties.DataTypeProperty.GetDescriptor();

                if (propertyId == PropertyIds.MaxLength)
                    return Properties.MaxLengthProperty.GetDescriptor();

				if (propertyId == PropertyIds.SortType)
					return Properties.SortTypeProperty.GetDescriptor();
				
				if (propertyId == PropertyIds.Required)
					return Properties.RequiredProperty.GetDescriptor();
				
				if (propertyId == PropertyIds.AddToList)
					return Properties.AddToListProperty.GetDescriptor();

				if (propertyId == PropertyIds.PromptToAdd)
					return Properties.PromptToAddProperty.GetDescriptor();


				if (propertyId == PropertyIds.DefaultValue)
					return Properties.DefaultValueProperty.GetDescriptor();

				return base.GetPropertyDescriptor(propertyId);
			}

			#endregion
		}

		/// <summary>
		/// Describes the properties of the <see cref="SummaryFieldDefinition"/> canonical-model interface.
		/// </summary>
        public new abstract class Properties : BusinessObject.Properties
        {
            protected Properties()
            {
            }

            /// <summary>
            /// Like every descriptor in this class, this is a singleton reached only through
            /// GetDescriptor, since its constructor is private.
            /// </summary>
            public new sealed class NameProperty : BONamePropertyDescriptor<ISummaryFieldDefinition>
			{
                private static readonly NameProperty sharedDescriptor = new NameProperty();

                [System.Diagnostics.DebuggerStepThrough]
				public static NameProperty GetDescriptor()
				{
					return sharedDescriptor;
				}
				
                private NameProperty()
				{
				}


                /// <summary>
                /// The name is described with the Label description value instead of the base
                /// descriptor's default.
                /// </summary>
                protected override BOPropertyAttribute<string> CoreGetDescription(IComponentContext context)
				{
					return BOPropertyDescription.Label.Value;
				}


                /// <summary>
                /// Names are capped at 20 characters, much tighter than the 255 used for lengths
                /// elsewhere in this file.
                /// </summary>
                protected override int CoreGetMaxLength(IComponentContext context)
				{
					return 20;
				}


                protected override BOPropertyValue<string> CoreGetValue(
                    ISummaryFieldDefinition component)
				{
					return GetDataBuffer(component).Name;
				}


                protected override void CoreSetValue(ISummaryFieldDefinition component, BOPropertyValue<string> value)
				{
					GetDataBuffer(component).Name = value.Value;
				}
			}

            public sealed class DataTypeProperty : BOEnumPropertyDescriptor<ISummaryFieldDefinition, SummaryFieldDataType>
            {
                private static readonly DataTypeProperty sharedDescriptor = new DataTypeProperty();

                [System.Diagnostics.DebuggerStepThrough]
                public static DataTypeProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }
				
                internal DataTypeProperty()
                    : base(PropertyIds.DataType)
                {
                }


                protected override BOPropertyValue<SummaryFieldDataType> CoreGetValue(ISummaryFieldDefinition component)
                {
                    return GetDataBuffer(component).DataType;
                }

                /// <summary>
                /// Base validation of the enum value runs first. The buffer's
                /// EnsureCanChangeDataType then receives this descriptor and the proposed type, so
                /// the buffer's own check sees every proposed type change.
                /// </summary>
                protected override void EnsureValidValue(
                    ISummaryFieldDefinition component, BOPropertyValue<SummaryFieldDataType> value)
                {
                    base.EnsureValidValue(component, value);
                    GetDataBuffer(component).EnsureCanChangeDataType(this, value.Value);
                }

                protected override void CoreSetValue(
                    ISummaryFieldDefinition component, BOPropertyValue<SummaryFieldDataType> value)
                {
                    // Stores the value through the buffer's SetDataType method instead of
                    // assigning a property, which keeps the data-type change inside the buffer's
                    // own logic.
                    GetDataBuffer(component).SetDataType(value.Value);
                }
            }

            public sealed class MaxLengthProperty : BOIntegerPropertyDescriptor<ISummaryFieldDefinition, byte>
            {
                private static readonly MaxLengthProperty sharedDescriptor = new MaxLengthProperty();

                [System.Diagnostics.DebuggerStepThrough]
                public static MaxLengthProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }
				
                private MaxLengthProperty()
                    : base(PropertyIds.MaxLength)
                {
                }


                protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(true);
                }

                /// <summary>
                /// Undefined for Number and Date definitions, so a maximum length only applies to
                /// the remaining data types, such as List.
                /// </summary>
                protected override bool CoreIsUndefined(ISummaryFieldDefinition component)
                {
                    SummaryFieldDataType dataType = component.DataType;

                    return (dataType == SummaryFieldDataType.Number || dataType == SummaryFieldDataType.Date);
                }

                /// <summary>
                /// Required in every context, and also enforced as a BORequiredPropertyRule in
                /// Rules below.
                /// </summary>
                protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
                {
                    return true;
                }

                /// <summary>
                /// Without a component the range is 1 to 255 inclusive, and the byte type cannot
                /// hold more than 255 anyway. With a component, the lower bound comes from the
                /// buffer's GetMinLength, so a definition whose minimum length is 10 reports a
                /// range of 10 to 255.
                /// </summary>
                protected override ValueRange<byte> CoreGetRange(IComponentContext context)
                {
                    return Range((byte?)1, (byte)255, RangeBounds.Inclusive);
                }

                protected override ValueRange<byte> CoreGetRange(ISummaryFieldDefinition component)
                {
                    return Range(GetDataBuffer(component).GetMinLength(),
                        (byte)255, RangeBounds.Inclusive);
                }

                protected override BOPropertyValue<byte> CoreGetValue(ISummaryFieldDefinition component)
                {
                    return GetDataBuffer(component).MaxLength;
                }


                protected override void CoreSetValue(ISummaryFieldDefinition component, BOPropertyValue<byte> value)
                {
                    GetDataBuffer(component).MaxLength = value.Value;
                }
            }

            public sealed class SortTypeProperty : BOEnumPropertyDescriptor<ISummaryFieldDefinition, SummaryFieldSortType>
            {
                private static readonly SortTypeProperty sharedDescriptor = new SortTypeProperty();

                [System.Diagnostics.DebuggerStepThrough]
                public static SortTypeProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }
				
                private SortTypeProperty()
                    : base(PropertyIds.SortType)
                {
                }


                /// <summary>
                /// An empty sort type is substituted with None.
                /// </summary>
                protected override SummaryFieldSortType? CoreGetEmptySubstitute()
                {
                    return SummaryFieldSortType.None;
                }


                protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(true);
                }

                /// <summary>
                /// Same data-type condition as MaxLength: the sort type is undefined for Number and
                /// Date.
                /// </summary>
                protected override bool CoreIsUndefined(ISummaryFieldDefinition component)
                {
                    SummaryFieldDataType dataType = component.DataType;

                    return (dataType == SummaryFieldDataType.Number || dataType == SummaryFieldDataType.Date);
                }


                protected override BOPropertyValue<SummaryFieldSortType> CoreGetValue(
                    ISummaryFieldDefinition component)
				{
					return GetDataBuffer(component).SortType;
				}


                protected override void CoreSetValue(
                    ISummaryFieldDefinition component, BOPropertyValue<SummaryFieldSortType> value)
				{
					GetDataBuffer(component).SortType = value.Value;
				}
			}

            public sealed class RequiredProperty : BOBooleanPropertyDescriptor<ISummaryFieldDefinition>
            {
                private static readonly RequiredProperty sharedDescriptor = new RequiredProperty();

                [System.Diagnostics.DebuggerStepThrough]
                public static RequiredProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }
				
                private RequiredProperty()
                    : base(PropertyIds.Required)
                {
                }


                protected sealed override BOPropertyValue<bool> CoreGetValue(ISummaryFieldDefinition component)
                {
                    return GetDataBuffer(component).Required;
                }

                protected override void EnsureValidValue(ISummaryFieldDefinition component, BOPropertyValue<bool> value)
                {
                    base.EnsureValidValue(component, value);

                    // After base validation, the buffer's EnsureCanChangeRequired receives this
                    // descriptor and the proposed flag, so every change to Required passes the
                    // buffer's own check.
                    GetDataBuffer(component).EnsureCanChangeRequired(this, value.Value);
                }

                protected sealed override void CoreSetValue(ISummaryFieldDefinition component, BOPropertyValue<bool> value)
                {
                    GetDataBuffer(component).Required = value.Value;
                }
			}

            public sealed class AddToListProperty : BOBooleanPropertyDescriptor<ISummaryFieldDefinition>
            {
                private static readonly AddToListProperty sharedDescriptor = new AddToListProperty();

                public static AddToListProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }
				
                private AddToListProperty()
                    : base(PropertyIds.AddToList)
                {
                }
					

                protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(true);
                }

                protected override bool CoreIsUndefined(ISummaryFieldDefinition component)
                {
                    // Only a List definition has an add-to-list setting; for every other data type
                    // it is undefined.
                    return (component.DataType != SummaryFieldDataType.List);
                }

                protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(true);
                }

                protected override bool CoreIsReadOnly(ISummaryFieldDefinition component)
                {
                    // Read-only whenever the buffer's AllowAddToList returns false.
                    return !GetDataBuffer(component).AllowAddToList();
                }

                protected override BOPropertyValue<bool> CoreGetValue(ISummaryFieldDefinition component)
                {
                    // Reads the buffer's ActualAddToList, while the setter below writes AddToList.
                    // PromptToAdd's undefined state also depends on ActualAddToList.
                    return GetDataBuffer(component).ActualAddToList;
                }


                protected override void CoreSetValue(ISummaryFieldDefinition component, BOPropertyValue<bool> value)
                {
                    SummaryFieldDefinitionCoreDataBuffer dataBuffer = GetDataBuffer(component);

                    dataBuffer.AddToList = value.Value;

                    // Turning add-to-list off also clears PromptToAdd, so setting false leaves
                    // both flags false. Setting true leaves PromptToAdd as it was.
                    if (!value.Value)
                        dataBuffer.PromptToAdd = false;
                }
            }

            public sealed class PromptToAddProperty : BOBooleanPropertyDescriptor<ISummaryFieldDefinition>
            {
                private static readonly PromptToAddProperty sharedDescriptor = new PromptToAddProperty();

                public static PromptToAddProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }
				
                private PromptToAddProperty()
                    : base(PropertyIds.PromptToAdd)
                {
                }


                protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(true);
                }

                protected override bool CoreIsUndefined(ISummaryFieldDefinition component)
                {
                    // Undefined whenever the effective add-to-list flag, ActualAddToList, is off,
                    // which ties prompting to add-to-list.
                    return !GetDataBuffer(component).ActualAddToList;
                }

                protected override BOPropertyValue<bool> CoreGetValue(ISummaryFieldDefinition component)
                {
                    return GetDataBuffer(component).PromptToAdd;
                }


                protected override void CoreSetValue(ISummaryFieldDefinition component, BOPropertyValue<bool> value)
                {
                    GetDataBuffer(component).PromptToAdd = value.Value;
                }
            }

            public sealed class DefaultValueProperty :
                BOReferencePropertyDescriptor<ISummaryFieldDefinition, ISummaryFieldStandardValue>
            {
                private static readonly DefaultValueProperty sharedDescriptor = new DefaultValueProperty();

                [System.Diagnostics.DebuggerStepThrough]
                public static DefaultValueProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }
				
                private DefaultValueProperty()
                    : base(PropertyIds.DefaultValue)
                {
                }


                protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(true);
                }

                protected override bool CoreIsUndefined(ISummaryFieldDefinition component)
                {
                    // A default value exists only for List definitions.
                    return (component.DataType != SummaryFieldDataType.List);
                }

                protected override void EnsureValidValue(
                    ISummaryFieldDefinition component, BOPropertyValue<ISummaryFieldStandardValue> value)
                {
                    base.EnsureValidValue(component, value);

                    // An empty value passes once base validation is done, so the default can be
                    // cleared without any parent check.
                    if (value.IsEmpty)
                        return;

                    ISummaryFieldStandardValue summaryFieldStandardValue = value.Value;

                    // A non-empty default must be a standard value whose Parent is this very
                    // definition, compared by reference. Any other parent makes the method throw
                    // an invalid-value exception with the ValueNotFromSameSummaryFieldList
                    // message.
                    if (!ReferenceEquals(summaryFieldStandardValue.Parent, component))
                    {
                        throw BOPropertyExceptions.InvalidValue(
                            component, this, summaryFieldStandardValue,
                            (string)AssertionMessage.ValueNotFromSameSummaryFieldList, false);
                    }
                }


                protected override BOPropertyValue<ISummaryFieldStandardValue> CoreGetValue(
                    ISummaryFieldDefinition component)
				{
                    // Wraps the buffer's stored standard-value reference with ToPropertyValue.
                    return BOPropertyValue.ToPropertyValue(GetDataBuffer(component).DefaultValue);
				}


                protected override void CoreSetValue(
                    ISummaryFieldDefinition component, BOPropertyValue<ISummaryFieldStandardValue> value)
				{
					GetDataBuffer(component).DefaultValue = value.Value;
				}
			}
		}

		/// <summary>
		/// Describes the validation rules applied to the <see cref="SummaryFieldDefinitionCore"/> class.
		/// </summary>
		public abstract class Rules
		{
			/// <summary>
			/// One array shared by every definition. Name, DataType, MaxLength and SortType must be
			/// present, and BOUniqueNameRule on the same Name descriptor requires names to be
			/// unique. MaxLength and SortType are listed as required even though their descriptors
			/// report them undefined for Number and Date.
			/// </summary>
			private static readonly BOValidationRule[] rules = new BOValidationRule[]
                                                              {
                                                                  new BORequiredPropertyRule(
                                                                      Properties.NameProperty.GetDescriptor()),
                                                                  new BORequiredPropertyRule(
                                                                      Properties.DataTypeProperty.GetDescriptor()),
                                                                  new BORequiredPropertyRule(
                                                                      Properties.MaxLengthProperty.GetDescriptor()),
                                                                  new BORequiredPropertyRule(
                                                                      Properties.SortTypeProperty.GetDescriptor()),
                                                                  new BOUniqueNameRule(
                                                                      Properties.NameProperty.GetDescriptor())
                                                              };

			#region Static (Shared casting)

			/// <summary>
			/// Returns the static array itself, so every caller shares the same rule instances.
			/// </summary>
			internal static BOValidationRule[] GetRules()
			{
				return rules;
			}

			#endregion

			protected Rules()
			{
			}
		}
	}
}
