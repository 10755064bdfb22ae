/*
 * Defines the object for a single standard value of a summary field: its text Value, its
 * Description, and whether it is the parent's default. Content moves between the buffer and
 * SummaryFieldStandardValueData through the buffer's own UpdateContent and PushContent. After a
 * value change, UpdateIndexes re-buckets the item in its collection's value index, and the
 * unique-key rule uses the collection's FindCore to look for another item with the same text.
 * Deleting the default value clears the parent's DefaultValue first.
 */
using System;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.Core;

namespace VALNOTEC.ProPricer.Model.Core.EntityModels
{
	partial class SummaryFieldStandardValue<TParent, TCollection, TObject>
	{
		public abstract partial class BMObject
		{
			/// <summary>
			/// The collection's value index reads and writes this slot through
			/// ValueIndexController.
			/// </summary>
			internal BOIndexEntry<TObject> valueIndexEntry;
			
			internal override void UpdateIndexes()
			{
				base.UpdateIndexes();
				
				// After the base work, the item asks its collection to re-hash it under its
				// current value.
				this.parentCollection.UpdateIndexes((TObject)this);
			}
			
			protected sealed override string GetComponentTitle()
			{
				return this.Value;
			}
			
			#region States
			
			protected sealed override void OnInitializeNew()
			{
				base.OnInitializeNew();
				
				SummaryFieldStandardValueDataBuffer.InitializeNew(this.dataBuffer);
			}
			
			protected sealed override void UpdateContent(SummaryFieldStandardValueData source)
			{
				this.dataBuffer.UpdateContent(source);
			}
			
			protected sealed override void PushContent(SummaryFieldStandardValueData target)
			{
				this.dataBuffer.PushContent(target);
			}
			
			protected sealed override void UpdateModificationFlags()
			{
				// Only the Master flag is tracked here. It is set when the buffer's DataEquals
				// reports a difference from the original buffer.
				this.editContext.SetModificationFlags(CoreDataFlags.Master, !this.dataBuffer.DataEquals(this.editContext.OriginalDataBuffer));
			}
			
			protected override void OnDelete(Transaction transaction)
			{
				// If this item is the parent's default, DefaultValue is cleared in its own
				// BeginEdit/EndEdit pair before the base delete runs.
				if (ReferenceEquals(this.Parent.DefaultValue, this))
				{
					this.Parent.BeginEdit();
					this.Parent.DefaultValue = null;
					this.Parent.EndEdit();
				}
				
				base.OnDelete (transaction: transaction);
			}
			#endregion
			
			#region ISummaryFieldStandardValue Members
			ISummaryFieldDefinition ISummaryFieldStandardValue.Parent
			{
				get
				{
					return this.parentCollection.Parent;
				}
			}
			
			ISummaryFieldStandardValueList<ISummaryFieldStandardValue> ISummaryFieldStandardValue.ParentCollection
			{
				get
				{
					return this.parentCollection;
				}
			}
			#endregion
			
			#region NestedClasses
			
			internal abstract class DataFlags : BusinessEntity.DataFlags
			{
			}
			#endregion
			
			#region Debug
			
			protected override string CoreDebugDisplay()
			{
				return String.Format("Value: \"{0}\" Description: \"{1}\" {2}", this.Value, this.Description, this.DebugDisplay_State());
			}
			#endregion
			
			protected override BOValidationRule[] GetValidationRules()
			{
				return Rules.GetRules();
			}
			
			#region Validation
			
			internal override bool ValidateUniqueKeyRule(BOUniqueKeyRule sender, ref BOValidationRuleError errorInfo)
			{
				// The rule fails when another item has the same text ignoring case, for example
				// "Yes" against "YES". An empty value never fails here, because FindCore returns
				// null for it.
				if (this.parentCollection.FindCore (value: dataBuffer.Value, exclude: (TObject)this) != null)
				{
					sender.SetErrorInfo (component: this, errorInfo: ref errorInfo);
					return false;
				}
				
				return true;
			}
			#endregion
			
			#region Properties
			
			public string Value
			{
				get
				{
					return Properties.ValueProperty.GetDescriptor().GetValue (this);
				}
			
				set
				{
					Properties.ValueProperty.GetDescriptor().SetValue (this, value);
				}
			}
			
			public string Description
			{
				get
				{
					return Properties.DescriptionProperty.GetDescriptor().GetValue (this);
				}
			
				set
				{
					Properties.DescriptionProperty.GetDescriptor().SetValue (this, value);
				}
			}
			
			public bool IsDefault
			{
				get
				{
					// The check is by reference, so only this exact instance counts as the
					// default.
					return ReferenceEquals(this.Parent.DefaultValue, this);
				}
			
				set
				{
					// Setting false clears the parent's DefaultValue even when a different value
					// is currently the default.
					this.Parent.DefaultValue = value ? this : null;
				}
			}
			#endregion
			
			#region NestedClasses
			
			public class Descriptor
				: General.SummaryFieldStandardValueCore.Descriptor
			{
			}
			
			public abstract class Rules : General.SummaryFieldStandardValueCore.Rules
			{
			}
			
			public abstract class Properties : General.SummaryFieldStandardValueCore.Properties
			{
			}
			#endregion
		}
	}
}
