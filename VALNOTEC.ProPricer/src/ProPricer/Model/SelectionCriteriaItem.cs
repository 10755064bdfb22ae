/*
 * Holds one row of a selection filter: an optional logical operator, bracket counts, a field, a
 * function applied to it, a comparator and the value to compare against. Every public property
 * goes through a shared, singleton property descriptor that reads and writes the private data
 * buffer, runs validation and applies side effects. Setting the field or the function calls
 * OnComparandChanged, which keeps the comparator type where it still fits, falls back to a default
 * otherwise, and resets the value to an empty one of the new type. Values pass through
 * PrepareValue before storage, so doubles are rounded to the field's decimals and time frames are
 * converted to the comparand's timescale. The item's position within its parent decides whether a
 * logical operator applies.
 */
using System;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using static VALNOTEC.ProPricer.Model.General.Selection;

namespace VALNOTEC.ProPricer.Model
{
	/// <summary>
	/// Links the class to its nested Descriptor, through which property ids resolve to the shared
	/// descriptors declared under Properties.
	/// </summary>
	[BODescriptorType(typeof(SelectionCriteriaItem.Descriptor))]
	public sealed class SelectionCriteriaItem : ChildEntity<ISelection, SelectionCriteria, SelectionCriteriaItem, SelectionCriteriaItemData, SelectionCriteriaItemDataBuffer, BOEditContext<SelectionCriteriaItemDataBuffer>>.BMObject, IPositionProvider
	{
		/// <summary>
		/// Maps each of the eight property ids declared here to its singleton descriptor, and
		/// leaves any other id to the base descriptor lookup.
		/// </summary>
		public sealed class Descriptor : BODescriptor
		{
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				if (propertyId == PropertyIds.LogicalOperator)
					return Properties.LogicalOperatorProperty.GetDescriptor();
				if (propertyId == PropertyIds.LeftBrackets)
					return Properties.LeftBracketsProperty.GetDescriptor();
				if (propertyId == PropertyIds.RightBrackets)
					return Properties.RightBracketsProperty.GetDescriptor();
				if (propertyId == PropertyIds.Field)
					return Properties.FieldProperty.GetDescriptor();
				if (propertyId == PropertyIds.Function)
					return Properties.FunctionProperty.GetDescriptor();
				if (propertyId == PropertyIds.Comparator)
					return Properties.ComparatorProperty.GetDescriptor();
				if (propertyId == PropertyIds.ComparatorType)
					return Properties.ComparatorTypeProperty.GetDescriptor();
				if (propertyId == PropertyIds.Value)
					return Properties.ValueProperty.GetDescriptor();
				return base.GetPropertyDescriptor(propertyId);
			}
		}

		/// <summary>
		/// Holds the validation rules shared by every item; the class is abstract and its
		/// constructor protected, so it serves only as a container for the static array.
		/// </summary>
		public abstract class Rules
		{
			internal static BOValidationRule[] GetRules()
			{
				return rules;
			}

			protected Rules() { }



			/// <summary>
			/// Built once and returned as the same array on every call, so callers must not change
			/// it. Only Field, Comparator, ComparatorType and Value get required rules; each
			/// descriptor's own CoreIsRequired answers whether the property is required.
			/// </summary>
			private static readonly BOValidationRule[] rules = new BOValidationRule[]
			{
				new BORequiredPropertyRule(Properties.FieldProperty.GetDescriptor()),

				new BORequiredPropertyRule(Properties.ComparatorProperty.GetDescriptor()),

				new BORequiredPropertyRule(Properties.ComparatorTypeProperty.GetDescriptor()),

				new BORequiredPropertyRule(Properties.ValueProperty.GetDescriptor())
			};
		}

		public abstract class Properties : BusinessObject.Properties
		{
			/// <summary>
			/// Runs after the field or the function changes. It writes the buffer directly,
			/// bypassing the descriptors' checks, so it invalidates the affected properties by
			/// hand. For example, if the stored comparator type has no comparator for the new value
			/// type, Find returns null and Comparators.Default supplies one. The value is always
			/// replaced, even when the type is unchanged.
			/// </summary>
			private static void OnComparandChanged(SelectionCriteriaItem component)
			{
				Type valueType = component.dataBuffer.Comparand.ValueType;
				Comparator comparator = Comparators.Find(valueType, component.dataBuffer.ComparatorType);
				if (comparator == null)
					comparator = Comparators.Default(valueType);

				component.dataBuffer.ComparatorType = comparator.Type;
				component.ValidationManager.Invalidate(PropertyIds.ComparatorType);
				component.ValidationManager.Invalidate(PropertyIds.Comparator);

				component.dataBuffer.Value = new Value(valueType);
				component.ValidationManager.Invalidate(PropertyIds.Value);
			}

			/// <summary>
			/// The context-level answers are marked dynamic, so the component overloads decide for
			/// each item: the first item (position 0) has no operator and cannot edit it, and every
			/// later item must have one.
			/// </summary>
			public sealed class LogicalOperatorProperty : BOEnumPropertyDescriptor<SelectionCriteriaItem, SelectionCriteriaLogicalOperator>
			{
				public static LogicalOperatorProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private LogicalOperatorProperty()
					: base(PropertyIds.LogicalOperator) { }

				protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
				{
					return BOPropertyAttribute.Dynamic(false);
				}

				protected override bool CoreIsRequired(SelectionCriteriaItem component)
				{
					return component.Position > 0;
				}

				protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
				{
					return BOPropertyAttribute.Dynamic(true);
				}

				protected override bool CoreIsReadOnly(SelectionCriteriaItem component)
				{
					return component.Position == 0;
				}

				protected override BOPropertyValue<SelectionCriteriaLogicalOperator> CoreGetValue(SelectionCriteriaItem component)
				{
					// The first item reports Empty whatever the buffer holds, so a stale operator
					// left after reordering is never exposed.
					if (component.Position == 0)
						return BOPropertyValue<SelectionCriteriaLogicalOperator>.Empty;
					return component.dataBuffer.LogicalOperator;
				}

				protected override void CoreSetValue(SelectionCriteriaItem component, BOPropertyValue<SelectionCriteriaLogicalOperator> value)
				{
					// An empty assignment is stored as None rather than left unchanged.
					component.dataBuffer.LogicalOperator = value.IsEmpty ? SelectionCriteriaLogicalOperator.None : value.Value;
				}

				private static readonly LogicalOperatorProperty sharedDescriptor = new LogicalOperatorProperty();
			}

			/// <summary>
			/// Holds the count of opening brackets before this condition as a byte, so 0 to 255; an
			/// empty assignment stores 0.
			/// </summary>
			public sealed class LeftBracketsProperty : BONumericPropertyDescriptor<SelectionCriteriaItem, byte>
			{
				public static LeftBracketsProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private LeftBracketsProperty()
					: base(PropertyIds.LeftBrackets) { }

				protected override BOPropertyValue<byte> CoreGetValue(SelectionCriteriaItem component)
				{
					return component.dataBuffer.LeftBrackets;
				}

				protected override void CoreSetValue(SelectionCriteriaItem component, BOPropertyValue<byte> value)
				{
					component.dataBuffer.LeftBrackets = value.IsEmpty ? (byte)0 : value.Value;
				}

				private static readonly LeftBracketsProperty sharedDescriptor = new LeftBracketsProperty();
			}

			/// <summary>
			/// Same as the left brackets, for the closing brackets after the condition.
			/// </summary>
			public sealed class RightBracketsProperty : BONumericPropertyDescriptor<SelectionCriteriaItem, byte>
			{
				public static RightBracketsProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private RightBracketsProperty()
					: base(PropertyIds.RightBrackets) { }

				protected override BOPropertyValue<byte> CoreGetValue(SelectionCriteriaItem component)
				{
					return component.dataBuffer.RightBrackets;
				}

				protected override void CoreSetValue(SelectionCriteriaItem component, BOPropertyValue<byte> value)
				{
					component.dataBuffer.RightBrackets = value.IsEmpty ? (byte)0 : value.Value;
				}

				private static readonly RightBracketsProperty sharedDescriptor = new RightBracketsProperty();
			}

			public sealed class FieldProperty : BOPropertyDescriptor<SelectionCriteriaItem, Field>
			{
				public static FieldProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private FieldProperty()
					: base(PropertyIds.Field) { }

				protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
				{
					return true;
				}

				protected override BOPropertyValue<Field> CoreGetValue(SelectionCriteriaItem component)
				{
					return component.dataBuffer.Field;
				}

				/// <summary>
				/// The function is checked against the new field's value type and reset to plain
				/// Value when unsupported. OnComparandChanged runs after that, so it reads the
				/// comparand with both field and function settled. The Function property is
				/// invalidated even when it did not change.
				/// </summary>
				protected override void CoreSetValue(SelectionCriteriaItem component, BOPropertyValue<Field> value)
				{
					component.dataBuffer.Field = value.Value;
					if (SelectionCriteriaFunction.Supports(component.dataBuffer.Function, component.dataBuffer.Field.ValueType) == false)
						component.dataBuffer.Function = SelectionCriteriaFunctionType.Value;
					component.ValidationManager.Invalidate(PropertyIds.Function);
					Properties.OnComparandChanged(component);
				}

				protected override void EnsureValidValue(SelectionCriteriaItem component, BOPropertyValue<Field> value)
				{
					base.EnsureValidValue(component, value);
					// The parent must act as a field provider; a field it does not list is
					// rejected with Selection_FieldNotFound before anything is stored.
					if ((component.Parent as ISelectionFieldProvider).ContainsField(value.Value) == false)
					{
						string message = BOExceptionMessage.Selection_FieldNotFound;
						throw new BOPropertyValueException(component, this, value, message);
					}
				}

				private static readonly FieldProperty sharedDescriptor = new FieldProperty();
			}

			public sealed class FunctionProperty : BOEnumPropertyDescriptor<SelectionCriteriaItem, SelectionCriteriaFunctionType>
			{
				public static FunctionProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private FunctionProperty()
					: base(PropertyIds.Function) { }

				protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
				{
					return true;
				}

				protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
				{
					return BOPropertyAttribute.Dynamic(true);
				}

				protected override bool CoreIsReadOnly(SelectionCriteriaItem component)
				{
					// The function cannot be edited until a field is set and that field is defined
					// in the item's component context.
					return component.dataBuffer.Field == null || component.dataBuffer.Field.IsDefined(component.ComponentContext) == false;
				}

				protected override bool CoreSupports(SelectionCriteriaFunctionType value, SelectionCriteriaItem component)
				{
					// Uses null-conditional access, so with no component or no field the check is
					// made against a null value type.
					return SelectionCriteriaFunction.Supports(value, component?.dataBuffer.Field?.ValueType);
				}

				protected override BOPropertyValue<SelectionCriteriaFunctionType> CoreGetValue(SelectionCriteriaItem component)
				{
					return component.dataBuffer.Function;
				}

				protected override void CoreSetValue(SelectionCriteriaItem component, BOPropertyValue<SelectionCriteriaFunctionType> value)
				{
					component.dataBuffer.Function = value.Value;
					// A new function can change the comparand, so the comparator and value are
					// reconciled the same way as after a field change.
					Properties.OnComparandChanged(component);
				}

				private static readonly FunctionProperty sharedDescriptor = new FunctionProperty();
			}

			public sealed class ComparatorProperty : BOPropertyDescriptor<SelectionCriteriaItem, Comparator>
			{
				public static ComparatorProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private ComparatorProperty()
					: base(PropertyIds.Comparator) { }

				protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
				{
					return true;
				}

				protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
				{
					return BOPropertyAttribute.Dynamic(true);
				}

				protected override bool CoreIsReadOnly(SelectionCriteriaItem component)
				{
					return component.dataBuffer.Field == null || component.dataBuffer.Field.IsDefined(component.ComponentContext) == false;
				}

				protected override BOPropertyValue<Comparator> CoreGetValue(SelectionCriteriaItem component)
				{
					// With no field the comparator reads as empty. Otherwise it is looked up from
					// the comparand's value type and the stored type, and that lookup can find
					// nothing.
					if (component.dataBuffer.Field == null)
						return BOPropertyValue<Comparator>.Empty;

					return Comparators.Find(component.dataBuffer.Comparand.ValueType, component.dataBuffer.ComparatorType);
				}

				/// <summary>
				/// Only the comparator's type is stored. An existing multi-item value survives only
				/// if the new comparator allows multiple values; otherwise it is cleared in place,
				/// while a single value is kept.
				/// </summary>
				protected override void CoreSetValue(SelectionCriteriaItem component, BOPropertyValue<Comparator> value)
				{
					Comparator comparator = value.Value;
					component.dataBuffer.ComparatorType = comparator.Type;
					component.ValidationManager.Invalidate(PropertyIds.ComparatorType);

					if (comparator.AllowMultiValue == false && component.dataBuffer.Value.IsMulti)
						component.dataBuffer.Value.Clear();
					component.ValidationManager.Invalidate(PropertyIds.Value);
				}

				protected override void EnsureValidValue(SelectionCriteriaItem component, BOPropertyValue<Comparator> value)
				{
					base.EnsureValidValue(component, value);

					Comparator comparator = value.Value;
					Type valueType = component.dataBuffer.Comparand.ValueType;
					// A comparator is accepted only if it is built for the comparand's current
					// value type and is registered for that type under its own comparator type.
					if (comparator.ValueType != valueType || Comparators.Contains(valueType, comparator.Type) == false)
					{
						string message = BOExceptionMessage.Selection_ComparatorNotFound;
						throw new BOPropertyValueException(component, this, value, message);
					}
				}

				private static readonly ComparatorProperty sharedDescriptor = new ComparatorProperty();
			}

			public sealed class ComparatorTypeProperty : BOEnumPropertyDescriptor<SelectionCriteriaItem, SelectionCriteriaComparatorType>
			{
				public static ComparatorTypeProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private ComparatorTypeProperty()
					: base(PropertyIds.ComparatorType) { }

				protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
				{
					return true;
				}

				protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
				{
					return BOPropertyAttribute.Dynamic(true);
				}

				protected override bool CoreIsReadOnly(SelectionCriteriaItem component)
				{
					return component.dataBuffer.Field == null || component.dataBuffer.Field.IsDefined(component.ComponentContext) == false;
				}

				protected override BOPropertyValue<SelectionCriteriaComparatorType> CoreGetValue(SelectionCriteriaItem component)
				{
					return component.dataBuffer.ComparatorType;
				}

				/// <summary>
				/// The enum-side counterpart of ComparatorProperty.CoreSetValue: it stores the
				/// type, invalidates Comparator, and clears a multi-item value when the matching
				/// comparator does not allow multiple values.
				/// </summary>
				protected override void CoreSetValue(SelectionCriteriaItem component, BOPropertyValue<SelectionCriteriaComparatorType> value)
				{
					component.dataBuffer.ComparatorType = value.Value;
					component.ValidationManager.Invalidate(PropertyIds.Comparator);

					if (Optional.Value(Comparators.Find(component.dataBuffer.Comparand.ValueType, value.Value)).AllowMultiValue == false && component.dataBuffer.Value.IsMulti)
						component.dataBuffer.Value.Clear();
					component.ValidationManager.Invalidate(PropertyIds.Value);
				}

				protected override void EnsureValidValue(SelectionCriteriaItem component, BOPropertyValue<SelectionCriteriaComparatorType> value)
				{
					base.EnsureValidValue(component, value);
					// The type must have a registered comparator for the comparand's current value
					// type; otherwise Selection_ComparatorNotFound is thrown and nothing is
					// stored.
					if (Comparators.Contains(component.dataBuffer.Comparand.ValueType, value.Value) == false)
					{
						string message = BOExceptionMessage.Selection_ComparatorNotFound;
						throw new BOPropertyValueException(component, this, value, message);
					}
				}

				private static readonly ComparatorTypeProperty sharedDescriptor = new ComparatorTypeProperty();
			}

			public sealed class ValueProperty : BOPropertyDescriptor<SelectionCriteriaItem, Value>
			{
				public static ValueProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private ValueProperty()
					: base(PropertyIds.Value) { }

				protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
				{
					return BOPropertyAttribute.Dynamic(false);
				}

				/// <summary>
				/// A value is required only once a comparator resolves, and then only if the
				/// comparand or the comparator says it needs one; with no comparator it is never
				/// required.
				/// </summary>
				protected override bool CoreIsRequired(SelectionCriteriaItem component)
				{
					if (component.Comparator != null)
						return component.Comparand.ValueRequired() || component.Comparator.ValueRequired();
					return false;
				}

				protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
				{
					return BOPropertyAttribute.Dynamic(true);
				}

				protected override bool CoreIsReadOnly(SelectionCriteriaItem component)
				{
					// Editing the value needs a defined field and a resolvable comparator, since
					// both the value type and the multi-value rule come from them.
					return component.dataBuffer.Field == null || component.dataBuffer.Field.IsDefined(component.ComponentContext) == false || component.Comparator == null;
				}

				protected override BOPropertyValue<Value> CoreGetValue(SelectionCriteriaItem component)
				{
					// An empty Value object is reported as an empty property value, so required
					// checks treat it as missing.
					if (component.dataBuffer.Value.IsEmpty)
						return BOPropertyValue<Value>.Empty;

					return component.dataBuffer.Value;
				}

				protected override void PreProcessValue(SelectionCriteriaItem component, ref BOPropertyValue<Value> value)
				{
					base.PreProcessValue(component, ref value);
					// A present property value that wraps an empty Value becomes Empty, so the
					// empty branches in CoreSetValue and EnsureValidValue handle it.
					if (value.IsEmpty == false)
					{
						if (value.Value.IsEmpty)
							value.ConvertToEmpty();
					}
				}

				protected override void CoreSetValue(SelectionCriteriaItem component, BOPropertyValue<Value> value)
				{
					// Empty clears the existing buffer value in place and keeps its type; any
					// other value is rounded or date-adjusted by PrepareValue before storage.
					if (value.IsEmpty)
						component.dataBuffer.Value.Clear();
					else
						component.dataBuffer.Value = component.PrepareValue(value.Value);

					// With the plain Value function, the stored field's ValueType is overwritten
					// with the type of the value just stored.
					if (component.dataBuffer.Function == SelectionCriteriaFunctionType.Value)
						component.dataBuffer.Field.ValueType = component.dataBuffer.Value.ValueType;
				}

				protected override void EnsureValidValue(SelectionCriteriaItem component, BOPropertyValue<Value> value)
				{
					base.EnsureValidValue(component, value);
					if (value.IsEmpty)
						return;

					// The value must carry exactly the comparand's value type; the message names
					// the expected type's full name.
					Type valueValueType = component.dataBuffer.Comparand.ValueType;
					if (value.Value.ValueType != valueValueType)
					{
						string message = ExceptionMessage.Format(BOExceptionMessage.Selection_InvalidValue, valueValueType.FullName);
						throw new BOPropertyValueException(component, this, value, message);
					}
					// A multi-item value needs a comparator that allows multiple values, and none
					// of its items may be null.
					if (value.Value.IsMulti)
					{
						if (component.Comparator.AllowMultiValue == false)
						{
							string message = BOExceptionMessage.Selection_MultiValueCannotBeAppliedToThisComparator;
							throw new BOPropertyValueException(component, this, value, message);
						}
						if (value.Value.Find(item => item == null).HasValue)
						{
							string message = BOExceptionMessage.Selection_MultiValueHasEmptyItem;
							throw new BOPropertyValueException(component, this, value, message);
						}
					}
				}

				private static readonly ValueProperty sharedDescriptor = new ValueProperty();
			}
		}


		private SelectionCriteriaItem() { }



		/// <summary>
		/// The base initialization runs first, and then the data buffer takes its own defaults for
		/// a new item.
		/// </summary>
		protected override void OnInitializeNew()
		{
			base.OnInitializeNew();
			dataBuffer.InitializeNew();
		}

		/// <summary>
		/// Loading from and saving to the DTO are both delegated to the data buffer, which holds
		/// all persisted state.
		/// </summary>
		protected override void UpdateContent(SelectionCriteriaItemData source)
		{
			dataBuffer.UpdateContent(source);
		}

		protected override void PushContent(ref SelectionCriteriaItemData target)
		{
			dataBuffer.PushContent(ref target);
		}

		/// <summary>
		/// Equality of two buffers is decided by the buffer itself, not by reference.
		/// </summary>
		protected override bool DataEquals(SelectionCriteriaItemDataBuffer x, SelectionCriteriaItemDataBuffer y)
		{
			return x.DataEquals(y);
		}

		protected override BOValidationRule[] GetValidationRules()
		{
			return Rules.GetRules();
		}



		/// <summary>
		/// The zero-based index of this item within its parent, read inside an accessible scope;
		/// position 0 is the only one without a logical operator.
		/// </summary>
		public int Position
		{
			get
			{
				using(OpenAccessibleScope())
					return index;
			}
		}

		/// <summary>
		/// Nullable because the descriptor returns empty for the first item.
		/// </summary>
		public SelectionCriteriaLogicalOperator? LogicalOperator
		{
			get { return Properties.LogicalOperatorProperty.GetDescriptor().GetNullableValue(this); }
			set { Properties.LogicalOperatorProperty.GetDescriptor().SetNullableValue(this, value); }
		}

		public byte LeftBrackets
		{
			get { return Properties.LeftBracketsProperty.GetDescriptor().GetValue(this); }
			set { Properties.LeftBracketsProperty.GetDescriptor().SetValue(this, value); }
		}

		public byte RightBrackets
		{
			get { return Properties.RightBracketsProperty.GetDescriptor().GetValue(this); }
			set { Properties.RightBracketsProperty.GetDescriptor().SetValue(this, value); }
		}

		public Field Field
		{
			get { return Properties.FieldProperty.GetDescriptor().GetValue(this); }
			set { Properties.FieldProperty.GetDescriptor().SetValue(this, value); }
		}

		public SelectionCriteriaFunctionType Function
		{
			get { return Properties.FunctionProperty.GetDescriptor().GetValue(this); }
			set { Properties.FunctionProperty.GetDescriptor().SetValue(this, value); }
		}

		/// <summary>
		/// Has no descriptor and no setter; it is read straight from the buffer and changes only
		/// through the field and function setters.
		/// </summary>
		public Comparand Comparand
		{
			get
			{
				using(OpenAccessibleScope())
					return dataBuffer.Comparand;
			}
		}

		public Comparator Comparator
		{
			get { return Properties.ComparatorProperty.GetDescriptor().GetValue(this); }
			set { Properties.ComparatorProperty.GetDescriptor().SetValue(this, value); }
		}

		public SelectionCriteriaComparatorType ComparatorType
		{
			get { return Properties.ComparatorTypeProperty.GetDescriptor().GetValue(this); }
			set { Properties.ComparatorTypeProperty.GetDescriptor().SetValue(this, value); }
		}

		/// <summary>
		/// Display text for the current comparator type, resolved through the shared enum text
		/// provider.
		/// </summary>
		public string ComparatorDescription
		{
			get { return EnumTextProvider.GetText(ComparatorType); }
		}

		public Value Value
		{
			get { return Properties.ValueProperty.GetDescriptor().GetValue(this); }
			set { Properties.ValueProperty.GetDescriptor().SetValue(this, value); }
		}

		public void AddValue(object value)
		{
			// Goes through the Value property on both read and write, so adding an item runs the
			// same preprocessing, validation and rounding as a direct assignment. An item with no
			// values yet starts from an empty value of the comparand's type.
			var newValue = Properties.ValueProperty.GetDescriptor().GetPropertyValue(this).GetValueOrDefault(new Value(Comparand.ValueType));
			newValue.AddValue(value);

			Value = newValue;
		}

		/// <summary>
		/// Requires a field, and throws InvalidOperationException without one. It wraps the object
		/// as a value of the comparand's type and replaces any existing items through the Value
		/// property.
		/// </summary>
		public void SetValue(object value)
		{
			if (Field == null)
				throw new InvalidOperationException();

			Value = new Value(Comparand.ValueType, value);
		}

		/// <summary>
		/// Only double and TimeFrame values are adjusted; values of any other type are stored as
		/// given.
		/// </summary>
		Value PrepareValue(Value value)
		{
			if (value.ValueType == typeof(double))
				value = RoundNumbers(value);
			else if (value.ValueType == typeof(TimeFrame))
				value = AdjustDates(value);

			return value;
		}

		Value RoundNumbers(Value value)
		{
			// When the field reports no decimal count, the numbers are left unrounded. Items are
			// replaced in place in the same Value, so the returned instance is the one passed in.
			int? decimals = dataBuffer.Field.Decimals(ComponentContext);
			if (decimals.HasValue)
			{
				// With 2 decimals, an item of 3.14159 is rounded by PPMath.Round to 2 places; null
				// items pass through RoundNumber unchanged.
				for(int i = 0; i < value.Count; i++)
					value[i] = RoundNumber(value[i], decimals.Value);
			}

			return value;
		}

		object RoundNumber(object value, int decimals)
		{
			if (value != null)
				value = PPMath.Round((double)value, decimals);
			return value;
		}

		Value AdjustDates(Value value)
		{
			// A day timescale leaves every item untouched. For any other timescale, each time
			// frame whose unit differs is converted, so a week-unit item is converted to a month
			// frame when the comparand's timescale is months.
			TimeUnit timescale = dataBuffer.Comparand.Timescale(ComponentContext);
			if (timescale != TimeUnit.Day)
			{
				for(int i = 0; i < value.Count; i++)
					value[i] = AdjustDate(value[i], timescale);
			}

			return value;
		}

		/// <summary>
		/// Null items are kept as null, and a time frame already in the target unit is returned as
		/// is.
		/// </summary>
		object AdjustDate(object value, TimeUnit timescale)
		{
			if (value != null)
			{
				var timeFrame = (TimeFrame)value;
				if (timeFrame.Unit != timescale)
					value = timeFrame.Value.ToTimeFrame(timescale);
			}

			return value;
		}
	}
}
