/*
 * SelectionDataBuffer forwards each virtual operation to an overload that takes the buffer
 * explicitly, which lets subclasses override them. SelectionCriteriaItemDataBuffer holds one
 * criterion: logical operator, bracket counts, field, function, comparator and values.
 * UpdateContent resolves the field through the owner's parent, then rebuilds the value list in the
 * comparand's value type. PushContent writes the values back in DTO form.
 */
using System;
using VALNOTEC.ProPricer.Configuration;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Registration;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public class SelectionDataBuffer : BOStandardDataBuffer
	{
		internal SelectionDataBuffer()
		{
		}

		internal virtual void InitializeNew()
		{
			InitializeNew(this);
		}

		internal virtual void UpdateContent(Data.Core.DTO.SelectionData source)
		{
			UpdateContent(this, source);
		}

		internal virtual void PushContent(Data.Core.DTO.SelectionData target)
		{
			PushContent(this, target);
		}

		internal virtual bool DataEquals(SelectionDataBuffer other)
		{
			return Equals(this, other);
		}
	}
}

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public sealed class SelectionCriteriaItemDataBuffer : BODataBuffer
	{
		internal Data.SelectionCriteriaLogicalOperator LogicalOperator;
		internal byte LeftBrackets;
		internal byte RightBrackets;
		internal General.Selection.Field Field;
		internal Data.SelectionCriteriaFunctionType Function;
		internal Data.SelectionCriteriaComparatorType ComparatorType;
		internal General.Selection.Value Value;

		/// <summary>
		/// Built afresh on each read from the current Field and Function, so it reflects later
		/// changes to either.
		/// </summary>
		internal General.Selection.Comparand Comparand
		{
			get
			{
				return new General.Selection.Comparand(Field, Function);
			}
		}

		private SelectionCriteriaItemDataBuffer()
		{
		}

		internal SelectionCriteriaItem Owner
		{
			get
			{
				return base.Owner as SelectionCriteriaItem;
			}
		}

		/// <summary>
		/// The item counts as first only when its parent collection is empty at call time; the
		/// first item gets None and the rest get And.
		/// </summary>
		internal void InitializeNew()
		{
			var firstItem = Owner.ParentCollection.Count == 0;

			LogicalOperator = firstItem ? Data.SelectionCriteriaLogicalOperator.None : Data.SelectionCriteriaLogicalOperator.And;
		}

		protected override void InitializeClone()
		{
			base.InitializeClone();

			// Gives the clone its own value list.
			Value = Value.Clone();
		}

		internal void UpdateContent(Data.Core.DTO.SelectionCriteriaItemData source)
		{
			LogicalOperator = source.LogicalOperator;
			LeftBrackets = source.LeftBrackets;
			RightBrackets = source.RightBrackets;

			// Field and Function must be set before Comparand is read below, because the
			// comparand's value type depends on both; the parent must implement
			// ISelectionFieldProvider.
			Field = ((General.ISelectionFieldProvider)Owner.Parent).GetField(source.FieldName, source.DataType.ToType(), source.FieldCategory);
			Function = source.Function;
			ComparatorType = source.ComparatorType;

			var comparandValueType = Comparand.ValueType;

			Value = new General.Selection.Value(comparandValueType);

			for( var i = 0; i < source.Value.Length; ++i )
			{
				Value.LoadValue(FromDtoValue(source.Value[i], comparandValueType));
			}
		}

		internal void PushContent(ref Data.Core.DTO.SelectionCriteriaItemData target)
		{
			// The item at position 0 is always written with None, whatever operator it holds.
			target.LogicalOperator = Owner.Position == 0 ? Data.SelectionCriteriaLogicalOperator.None : LogicalOperator;
			target.LeftBrackets = LeftBrackets;
			target.RightBrackets = RightBrackets;

			target.FieldName = Field.Name;
			target.FieldCategory = Field.Category;
			target.Function = Function;
			target.ComparatorType = ComparatorType;
			target.DataType = Field.ValueType.ToSelectionFieldDataType();

			target.Value = new object[Value.Count];

			for( var i = 0; i < Value.Count; ++i )
			{
				target.Value[i] = ToDtoValue(Value[i]);
			}
		}

		internal bool DataEquals(SelectionCriteriaItemDataBuffer other)
		{
			return
				LogicalOperator == other.LogicalOperator &&
				LeftBrackets == other.LeftBrackets &&
				RightBrackets == other.RightBrackets &&
				Field == other.Field &&
				Function == other.Function &&
				ComparatorType == other.ComparatorType &&
				Value.Equals(other.Value);
		}

		/// <summary>
		/// Null passes through. Enums are rebuilt from their stored underlying value. A date
		/// becomes a TimeFrame at the comparand's timescale, and Day is used when that timescale is
		/// None. Other values are returned unchanged.
		/// </summary>
		private object FromDtoValue(object value, Type type)
		{
			if( value == null )
			{
				return null;
			}

			if( type.IsEnum )
			{
				value = Enum.ToObject(type, value);
			}
			else if( type == typeof(TimeFrame) )
			{
				var timescale = Comparand.Timescale(Owner.ComponentContext);

				if( timescale == TimeUnit.None )
				{
					timescale = TimeUnit.Day;
				}

				value = ((DateTime)value).ToTimeFrame(timescale);
			}

			return value;
		}

		/// <summary>
		/// With a function other than Value, a TimeFrame is written as its Value and anything else
		/// raw; only the Value function uses the field's own conversion.
		/// </summary>
		private object ToDtoValue(object value)
		{
			if( value == null )
			{
				return null;
			}

			if( Function != Data.SelectionCriteriaFunctionType.Value )
			{
				if( value is TimeFrame )
				{
					var timeFrame = (TimeFrame)value;

					return timeFrame.Value;
				}
				else
				{
					return value;
				}
			}

			return Field.ToDtoValue(value);
		}
	}
}
