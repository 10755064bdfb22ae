/*
 * Extends the core summary field buffer with a title table, a Validate option and a base field,
 * and keeps them in step with SummaryFieldDefinitionData. UpdateContent resolves the title table
 * id through the library when Master is set. It resolves the base field id through the parent
 * collection when Master3 is set, and hands the values to the owner when Master2 is set. The
 * EnsureCanChange overrides throw BOProperty exceptions to block changes that existing task values
 * or proposal links depend on. OnDataTypeChanged drops the title table settings when a field
 * leaves the Text type.
 */
namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public sealed class SummaryFieldDefinitionDataBuffer : SummaryFieldDefinitionCoreDataBuffer<VALNOTEC.ProPricer.Data.Core.DTO.SummaryFieldDefinitionData>
	{
		internal SummaryFieldDefinition BaseField;

		private TitleTable titleTable;

		internal TitleTable TitleTable
		{
			get
			{
				return this.titleTable;
			}
			set
			{
				this.SetReferenceField<TitleTable>(ref this.titleTable, value);
			}
		}

		private SummaryFieldDefinitionDataBuffer()
		{
		}

		internal SummaryFieldDefinition Owner
		{
			get
			{
				return (SummaryFieldDefinition)((BODataBuffer)this).Owner;
			}
		}

		internal override void InitializeDefaults()
		{
			base.InitializeDefaults();
			this.TitleTable = null;
			// Validate is an option bit, so this clears only that bit in the inherited options.
			this.Validate = false;
		}

		internal bool Validate
		{
			get
			{
				return GetOption(VALNOTEC.ProPricer.Data.SummaryFieldOption.Validate);
			}
			set
			{
				SetOption(VALNOTEC.ProPricer.Data.SummaryFieldOption.Validate, value);
			}
		}

		internal override void UpdateContent(VALNOTEC.ProPricer.Data.Core.DTO.SummaryFieldDefinitionData source)
		{
			base.UpdateContent(source);
			TitleTable titleTable = null;
			try
			{
				if (source.dataFlags[VALNOTEC.ProPricer.Data.Core.CoreDataFlags.Master])
				{
					// A missing TitleTableId resolves to no table, so an id that was removed
					// clears the reference.
					TitleTable other = source.TitleTableId.HasValue ? this.Owner.ComponentContext.Library.TitleTables.Resolve(source.TitleTableId.Value) : null;
					bool flag = object.ReferenceEquals(this.titleTable, other);
					if (!flag)
					{
						// The old table is moved into a local and the field is nulled before the
						// setter runs. The finally then passes that old table to SetReferenceField
						// with null, and this happens even when a later step throws.
						titleTable = this.titleTable;
						this.titleTable = null;
						this.TitleTable = other;
					}
				}
				if (source.dataFlags[VALNOTEC.ProPricer.Data.Core.CoreDataFlags.Master3])
				{
					this.UpdateBaseField(source.BaseFieldId);
				}
				if (source.dataFlags[VALNOTEC.ProPricer.Data.Core.CoreDataFlags.Master2])
				{
					// Values are not pushed to the owner while it is still initializing.
					if (!this.Owner.StateIs(VALNOTEC.ProPricer.Model.General.StateFlags.Initializing))
					{
						this.Owner.UpdateValues(source);
					}
				}
			}
			finally
			{
				this.SetReferenceField<TitleTable>(ref titleTable, null);
			}
		}

		private void UpdateBaseField(VALNOTEC.ProPricer.Data.EntityId? baseFieldId)
		{
			// The ids are compared first, so a matching or still-null id skips the resolve. For
			// example, no base field and a null id gives null == null, and nothing changes.
			bool flag = this.BaseField?.Id == baseFieldId;
			if (!flag)
			{
				this.BaseField = (baseFieldId.HasValue ? this.Owner.ParentCollection.Resolve(baseFieldId.Value) : null);
			}
		}

		internal override void PushContent(VALNOTEC.ProPricer.Data.Core.DTO.SummaryFieldDefinitionData target)
		{
			base.PushContent(target);
			// As with the base field below, a null reference leaves the target id untouched
			// instead of clearing it.
			if (target.dataFlags[VALNOTEC.ProPricer.Data.Core.CoreDataFlags.Master] && this.TitleTable != null)
			{
				target.TitleTableId = new VALNOTEC.ProPricer.Data.EntityId?(this.TitleTable.Id);
			}
			if (target.dataFlags[VALNOTEC.ProPricer.Data.Core.CoreDataFlags.Master3] && this.BaseField != null)
			{
				target.BaseFieldId = new VALNOTEC.ProPricer.Data.EntityId?(this.BaseField.Id);
			}
		}

		internal bool DataEquals(SummaryFieldDefinitionDataBuffer other)
		{
			return base.DataEquals(other) && object.ReferenceEquals(this.TitleTable, other.TitleTable);
		}

		internal override void EnsureCanChangeDataType(VALNOTEC.ProPricer.Model.General.IBOPropertyDescriptor sender, VALNOTEC.ProPricer.Data.SummaryFieldDataType value)
		{
			base.EnsureCanChangeDataType(sender, value);
			SummaryFieldDefinition owner = this.Owner;
			// The checks run in order and the first one that matches throws. A field that holds
			// any task value cannot change type, even if it has no relations.
			if (owner.ValueBuffer.Count != 0)
			{
				string message = BOPropertyExceptionMessage.InvalidValue_CannotChangeSummaryFieldDataType;
				throw VALNOTEC.ProPricer.Model.General.BOPropertyExceptions.InvalidValue(owner, sender, value, message, false);
			}
			if (owner.HasRelations())
			{
				string message = BOPropertyExceptionMessage.InvalidValue_CannotChangeCorrelatedSummaryFieldDataType;
				throw VALNOTEC.ProPricer.Model.General.BOPropertyExceptions.InvalidValue(owner, sender, value, message, false);
			}
			if (owner.ParentProposal.SectionBInfo.SummaryField == owner)
			{
				string message = BOPropertyExceptionMessage.InvalidValue_CannotChangeSummaryFieldDataTypeSectionB;
				throw VALNOTEC.ProPricer.Model.General.BOPropertyExceptions.InvalidValue(owner, sender, value, message, false);
			}
			if (owner.UsedInTaskTexts())
			{
				string message = BOPropertyExceptionMessage.InvalidValue_CannotChangeSummaryFieldDataTypeTaskText;
				throw VALNOTEC.ProPricer.Model.General.BOPropertyExceptions.InvalidValue(owner, sender, value, message, false);
			}
		}

		protected override void OnDataTypeChanged(VALNOTEC.ProPricer.Data.SummaryFieldDataType oldValue)
		{
			base.OnDataTypeChanged(oldValue);
			if (oldValue == VALNOTEC.ProPricer.Data.SummaryFieldDataType.Text)
			{
				this.TitleTable = null;
				this.Validate = false;
				this.Owner.ValidationManager.Invalidate(VALNOTEC.ProPricer.Model.General.PropertyIds.TitleTable);
				this.Owner.ValidationManager.Invalidate(VALNOTEC.ProPricer.Model.General.PropertyIds.Validate);
			}
		}

		internal override void EnsureCanChangeRequired(VALNOTEC.ProPricer.Model.General.IBOPropertyDescriptor sender, bool newValue)
		{
			SummaryFieldDefinition owner = this.Owner;
			if (newValue)
			{
				// Required is allowed only when every task has a value. The check starts from the
				// task count and subtracts one for each active task that is a key in ValueBuffer.
				// For example, with 5 tasks and 5 active keys the count reaches 0 and passes. With
				// 4 active keys it stays at 1 and throws. Inactive keys are not counted.
				int num = owner.Parent.Tasks.CoreCount;
				foreach (TaskDataBuffer taskDataBuffer in owner.ValueBuffer.Keys)
				{
					bool isActive = taskDataBuffer.IsActive;
					if (isActive)
					{
						num--;
					}
				}
				if (num != 0)
				{
					string message = BOPropertyExceptionMessage.SummaryFieldDefinition_CannotBeRequired;
					throw VALNOTEC.ProPricer.Model.General.BOPropertyExceptions.InvalidValue(owner, VALNOTEC.ProPricer.Model.General.SummaryFieldDefinitionCore.Properties.RequiredProperty.GetDescriptor(), true, message, false);
				}
			}
			else
			{
				// Required cannot be cleared while this field is the proposal's Section B summary
				// field.
				if (owner.ParentProposal.SectionBInfo.SummaryField == owner)
				{
					string message = BOPropertyExceptionMessage.SummaryFieldDefinition_CannotClearRequired;
					throw VALNOTEC.ProPricer.Model.General.BOPropertyExceptions.InvalidValue(owner, VALNOTEC.ProPricer.Model.General.SummaryFieldDefinitionCore.Properties.RequiredProperty.GetDescriptor(), false, message, false);
				}
			}
		}

		protected override byte GetMinLengthCore()
		{
			// Raises the base minimum to the longest text value. The loop stops at 255, since a
			// byte can go no higher.
			byte b = base.GetMinLengthCore();
			foreach (string text in this.Owner.GetTextValues(this.TitleTable, this.Validate))
			{
				byte b2 = (byte)text.Length;
				if (b < b2)
				{
					b = b2;
					if (b >= 255)
					{
						break;
					}
				}
			}
			return b;
		}

		internal bool SupportsRelations()
		{
			// Relations need either a list type or a title table whose values are validated.
			return this.DataType == VALNOTEC.ProPricer.Data.SummaryFieldDataType.List || (this.TitleTable != null && this.Validate);
		}

		internal override bool AllowAddToList()
		{
			// A field that has relations cannot add new list entries.
			return !this.Owner.HasRelations();
		}
	}
}
