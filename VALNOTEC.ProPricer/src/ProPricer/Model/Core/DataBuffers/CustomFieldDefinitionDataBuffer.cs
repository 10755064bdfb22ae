/*
 * Holds the editable state of a custom field definition and copies it to and from
 * CustomFieldDefinitionData transfer objects. UpdateContent and PushContent copy the name, type,
 * length, decimals and options only when the DTO's Master flag is set. They copy the default value
 * only when Master1 is set, and it travels as an id that is resolved through the owning
 * definition's value list. SetDataType is the route for type changes: it first clears settings
 * tied to the old type and invalidates their validation, then seeds defaults for the new type.
 * AddToList and PromptToAdd are bits stored inside Options.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public sealed class CustomFieldDefinitionDataBuffer : BONameDataBuffer
	{
		internal CustomFieldDataType DataType;

		internal byte? MaxLength;

		internal byte? Decimals;

		internal CustomFieldOption Options;

		internal ICustomFieldStandardValue DefaultValue;

		internal ICoreCustomFieldDefinition Definition
		{
			get
			{
				// The cast throws InvalidCastException if the owner does not implement
				// ICoreCustomFieldDefinition.
				return (ICoreCustomFieldDefinition)this.Owner;
			}
		}

		internal void InitializeDefaults()
		{
			this.Name = string.Empty;
			this.DataType = CustomFieldDataType.Text;
			// Text fields start at 255, the same length OnDataTypeChanged restores when a field
			// switches into a text type.
			this.MaxLength = new byte?(byte.MaxValue);
			this.Decimals = null;
			this.AddToList = false;
			this.PromptToAdd = false;
			this.DefaultValue = null;
		}

		internal void UpdateContent(CustomFieldDefinitionData source)
		{
			if (source.dataFlags[CoreDataFlags.Master])
			{
				this.Name = source.Name;
				this.DataType = source.DataType;
				this.MaxLength = source.MaxLength;
				this.Decimals = source.Decimals;
				this.Options = source.Options;
			}
			bool dataFlags = source.GetDataFlags(CoreDataFlags.Master1);
			if (dataFlags)
			{
				// A missing id clears the default, and a present id must resolve in this
				// definition's own value list.
				this.DefaultValue = (source.DefaultValueId.HasValue ? this.ResolveStandardValue(source.DefaultValueId.Value) : null);
			}
		}

		private ICustomFieldStandardValue ResolveStandardValue(EntityId id)
		{
			return this.Definition.ValueList.Resolve(id);
		}

		internal void PushContent(CustomFieldDefinitionData target)
		{
			if (target.dataFlags[CoreDataFlags.Master])
			{
				target.Name = this.Name;
				target.DataType = this.DataType;
				target.MaxLength = this.MaxLength;
				target.Decimals = this.Decimals;
				target.Options = this.Options;
			}
			// A null DefaultValue leaves target.DefaultValueId as it was rather than clearing it.
			if (target.GetDataFlags(CoreDataFlags.Master1) && this.DefaultValue != null)
			{
				target.DefaultValueId = this.DefaultValue.SafeGetId();
			}
		}

		internal bool MasterDataEquals(CustomFieldDefinitionDataBuffer other)
		{
			return this.Name == other.Name && this.DataType == other.DataType && this.MaxLength == other.MaxLength && this.Decimals == other.Decimals && this.Options == other.Options;
		}

		internal bool DefaultValueEquals(CustomFieldDefinitionDataBuffer other)
		{
			// Two buffers match only if they hold the very same standard value object, not merely
			// an equal one.
			return object.ReferenceEquals(this.DefaultValue, other.DefaultValue);
		}

		internal bool DataEquals(CustomFieldDefinitionDataBuffer other)
		{
			return this.MasterDataEquals(other) && this.DefaultValueEquals(other);
		}

		internal void SetDataType(CustomFieldDataType value)
		{
			CustomFieldDataType oldValue = this.DataType;
			this.DataType = value;
			this.OnDataTypeChanged(oldValue);
		}

		private void OnDataTypeChanged(CustomFieldDataType oldValue)
		{
			CustomFieldDataType dataType = this.DataType;
			// The old type is handled first and the new type second, so a repeated type is still
			// reset. For example, Number to Number sets Decimals to null and then back to 0.
			// Number to List clears Decimals, then sets AddToList and PromptToAdd to true.
			if (oldValue.IsTextValueType() && !dataType.IsTextValueType())
			{
				this.MaxLength = null;
				this.Owner.ValidationManager.Invalidate(PropertyIds.MaxLength);
			}
			if (oldValue == CustomFieldDataType.Number)
			{
				this.Decimals = null;
				this.Owner.ValidationManager.Invalidate(PropertyIds.Decimals);
			}
			else
			{
				if (oldValue == CustomFieldDataType.List)
				{
					this.AddToList = false;
					this.Owner.ValidationManager.Invalidate(PropertyIds.AddToList);
					this.PromptToAdd = false;
					this.Owner.ValidationManager.Invalidate(PropertyIds.PromptToAdd);
					this.DefaultValue = null;
					this.Owner.ValidationManager.Invalidate(PropertyIds.DefaultValue);
				}
			}
			if (!oldValue.IsTextValueType() && dataType.IsTextValueType())
			{
				this.MaxLength = new byte?(byte.MaxValue);
			}
			if (dataType == CustomFieldDataType.Number)
			{
				this.Decimals = new byte?(0);
			}
			if (dataType == CustomFieldDataType.List)
			{
				this.AddToList = true;
				this.PromptToAdd = true;
			}
		}

		internal bool AddToList
		{
			get
			{
				return this.GetOption(CustomFieldOption.AddToList);
			}
			set
			{
				this.SetOption(CustomFieldOption.AddToList, value);
			}
		}

		internal bool PromptToAdd
		{
			get
			{
				return this.GetOption(CustomFieldOption.PromptToAdd);
			}
			set
			{
				this.SetOption(CustomFieldOption.PromptToAdd, value);
			}
		}

		internal bool GetOption(CustomFieldOption flag)
		{
			// Returns true if any bit of flag is set in Options.
			return (this.Options & flag) > (CustomFieldOption)0;
		}

		internal void SetOption(CustomFieldOption flag, bool value)
		{
			if (value)
			{
				this.Options |= flag;
				return;
			}
			// Clears only the bits in flag and keeps the other options.
			this.Options = (this.Options & ~flag);
		}
	}
}
