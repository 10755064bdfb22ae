/*
 * Holds the editable definition of a summary field: its name, data type, maximum length, option
 * bits and default value. Required, AddToList, PromptToAdd and sort type are bits of Options, read
 * and written through GetOption and SetOption. SetDataType stores the new type first, then
 * OnDataTypeChanged resets the fields that no longer fit and invalidates them with the owner's
 * validation manager. The generic subclass copies these fields to and from a data object, guarded
 * by its Master and Master1 flags.
 */
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
    public abstract class SummaryFieldDefinitionCoreDataBuffer : BONameDataBuffer
	{
		internal SummaryFieldDataType DataType;
		internal byte MaxLength;
		internal SummaryFieldOption Options;
		internal ISummaryFieldStandardValue DefaultValue;

		/// <summary>
		/// Only the four option bits set here are cleared; any other bits already in Options are
		/// left as they are.
		/// </summary>
		internal virtual void InitializeDefaults()
		{
			Name = string.Empty;
			DataType = SummaryFieldDataType.Text;
			MaxLength = 255;
			SortType = SummaryFieldSortType.Alphabetic;
			Required = false;
			AddToList = false;
			PromptToAdd = false;
			DefaultValue = null;
		}

		protected bool MasterDataEquals(SummaryFieldDefinitionCoreDataBuffer other)
		{
			return Name == other.Name
				&& DataType == other.DataType
				&& MaxLength == other.MaxLength
				&& Options == other.Options;
		}

		protected bool DefaultValueEquals(SummaryFieldDefinitionCoreDataBuffer other)
		{
			// Compares default values by reference through the interface, not by content.
			return DefaultValue == other.DefaultValue;
		}

		protected bool DataEquals(SummaryFieldDefinitionCoreDataBuffer other)
		{
			return MasterDataEquals(other) && DefaultValueEquals(other);
		}

		internal virtual void EnsureCanChangeDataType(
			IBOPropertyDescriptor sender, SummaryFieldDataType value)
		{
			// Throws whenever the current type is List and the owner's value list has entries,
			// whatever the requested type.
			var owner = (ISummaryFieldDefinition)Owner;
			if (DataType == SummaryFieldDataType.List && owner.ValueList.Count > 0)
			{
				throw BOPropertyExceptions.InvalidValue(
					owner, sender, value,
					BOPropertyExceptionMessage.InvalidValue_CannotChangeValueListDataType);
			}
		}

		internal void SetDataType(SummaryFieldDataType value)
		{
			var oldValue = DataType;
			DataType = value;
			OnDataTypeChanged(oldValue);
		}

		protected virtual void OnDataTypeChanged(SummaryFieldDataType oldValue)
		{
			// Example: Text to Number sets MaxLength 0 and sort type None, which clears the
			// NumericSort bit, and invalidates both, while Text to List only turns on AddToList
			// and PromptToAdd. A change to the same type leaves the fields alone, except List to
			// List, which still runs the List branch.
			var newValue = DataType;
			switch (oldValue)
			{
				case SummaryFieldDataType.Text:
					if (newValue == SummaryFieldDataType.Number
						|| newValue == SummaryFieldDataType.Date)
					{
						MaxLength = 0;
						Owner.ValidationManager.Invalidate(PropertyIds.MaxLength);
						SortType = SummaryFieldSortType.None;
						Owner.ValidationManager.Invalidate(PropertyIds.SortType);
					}
					else if (newValue == SummaryFieldDataType.List)
					{
						AddToList = true;
						PromptToAdd = true;
					}
					break;
				case SummaryFieldDataType.List:
					if (newValue == SummaryFieldDataType.Number
						|| newValue == SummaryFieldDataType.Date)
					{
						MaxLength = 0;
						Owner.ValidationManager.Invalidate(PropertyIds.MaxLength);
						SortType = SummaryFieldSortType.None;
						Owner.ValidationManager.Invalidate(PropertyIds.SortType);
					}

					// Leaving List in any direction clears both list options and the default
					// value, invalidating each.
					AddToList = false;
					Owner.ValidationManager.Invalidate(PropertyIds.AddToList);
					PromptToAdd = false;
					Owner.ValidationManager.Invalidate(PropertyIds.PromptToAdd);
					DefaultValue = null;
					Owner.ValidationManager.Invalidate(PropertyIds.DefaultValue);
					break;
				case SummaryFieldDataType.Number:
				case SummaryFieldDataType.Date:
					if (newValue == SummaryFieldDataType.Text)
					{
						// Coming from Number or Date restores the text defaults; unlike the other
						// branches, nothing is invalidated here.
						MaxLength = 255;
						SortType = SummaryFieldSortType.Alphabetic;
					}
					else if (newValue == SummaryFieldDataType.List)
					{
						MaxLength = 255;
						SortType = SummaryFieldSortType.Alphabetic;
						AddToList = true;
						PromptToAdd = true;
					}
					break;
			}
		}

		internal virtual void EnsureCanChangeRequired(
			IBOPropertyDescriptor sender, bool newValue)
		{
		}

		internal byte GetMinLength()
		{
			if (DataType == SummaryFieldDataType.Text)
				return GetMinLengthCore();

			// For non-text types, the result is the length of the longest standard value, at least
			// 1, and the loop stops once a length reaches byte.MaxValue. For example, values "A"
			// and "ABCD" give 4, and an empty list gives 1.
			byte result = 1;
			foreach (var svalue in ((ISummaryFieldDefinition)Owner).ValueList.ItemsCore())
			{
				var length = (byte)svalue.Value.Length;
				if (result < length)
				{
					if ((result = length) >= byte.MaxValue)
						break;
				}
			}

			return result;
		}
		protected virtual byte GetMinLengthCore()
		{
			return 1;
		}

		internal bool AddToList
		{
			get => GetOption(SummaryFieldOption.AddToList);
			set => SetOption(SummaryFieldOption.AddToList, value);
		}

		internal bool PromptToAdd
		{
			get => GetOption(SummaryFieldOption.PromptToAdd);
			set => SetOption(SummaryFieldOption.PromptToAdd, value);
		}

		internal virtual bool AllowAddToList()
		{
			return true;
		}
		/// <summary>
		/// True only when the stored flag is set and the subclass allows adding, which the base
		/// always does.
		/// </summary>
		internal bool ActualAddToList => AddToList && AllowAddToList();

		internal bool Required
		{
			get => GetOption(SummaryFieldOption.Required);
			set => SetOption(SummaryFieldOption.Required, value);
		}

		internal SummaryFieldSortType SortType
		{
			// Numeric when the NumericSort bit is set, otherwise Alphabetic; setting any value but
			// Numeric, None included, clears the bit.
			get => GetOption(SummaryFieldOption.NumericSort)
				? SummaryFieldSortType.Numeric : SummaryFieldSortType.Alphabetic;
			set => SetOption(SummaryFieldOption.NumericSort,
				value == SummaryFieldSortType.Numeric);
		}

		internal bool GetOption(SummaryFieldOption flag)
		{
			return (Options & flag) != 0;
		}

		internal void SetOption(SummaryFieldOption flag, bool value)
		{
			// Clearing masks on the byte value, so only the given bit changes; for example,
			// Required plus AddToList with AddToList cleared leaves Required.
			if (value)
				Options |= flag;
			else
				Options = (SummaryFieldOption)(byte)((byte)Options & ~(byte)flag);
		}
	}

	public abstract class SummaryFieldDefinitionCoreDataBuffer<TData> : SummaryFieldDefinitionCoreDataBuffer
		where TData : SummaryFieldDefinitionCoreData
	{
		internal virtual void UpdateContent(TData source)
		{
			// Master guards name, type, length and options, and Master1 guards only the default
			// value, so either part can be copied alone.
			if (source.dataFlags[CoreDataFlags.Master])
			{
				Name = (string)source.Name;
				DataType = source.DataType;
				MaxLength = source.MaxLength;
				Options = source.Options;
			}

			if (source.GetDataFlags(CoreDataFlags.Master1))
			{
				// A null id clears the default; otherwise the id is resolved by the owner's parent
				// collection acting as ISummaryFieldValueManager.
				DefaultValue = source.DefaultValueId != null
					? ResolveStandardValue(source.DefaultValueId.Value)
					: null;
			}
		}

		private ISummaryFieldStandardValue ResolveStandardValue(EntityId id)
		{
			return ((object)Owner.ParentCollection as ISummaryFieldValueManager)
				.ResolveStandardValue((object)Owner as ISummaryFieldDefinition, id);
		}

		internal virtual void PushContent(TData target)
		{
			if (target.dataFlags[CoreDataFlags.Master])
			{
				target.Name = (Text)Name;
				target.DataType = DataType;
				target.MaxLength = MaxLength;
				target.Options = Options;
			}

			// With no default value the target's id is not written, so it keeps whatever it
			// already held.
			if (target.GetDataFlags(CoreDataFlags.Master1) && DefaultValue != null)
			{
				target.DefaultValueId = DefaultValue.SafeGetId();
			}
		}
	}
}
