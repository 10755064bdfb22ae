/*
 * Defines the generic base for a custom field definition's standard values and their collection.
 * The collection keeps a hash index over each value's text, hashed ignoring case. It updates the
 * index when items are added, removed or cleared, and when an item asks for its indexes to be
 * refreshed. Lookups and the unique-key rule both go through FindInternal, so two standard values
 * whose text differs only in case count as duplicates. Each object copies data between its data
 * buffer and DTOs and tracks whether it changed from its original buffer. It also clears the
 * parent's default value when deleted while being that default.
 */
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using System.ServiceModel;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General;
using static VALNOTEC.ProPricer.Model.General.CustomFieldStandardValue;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.Core.Collections;
namespace VALNOTEC.ProPricer.Model.Core.EntityModels
{
	/// <remarks/>
	public abstract class CustomFieldStandardValue<TParent, TCollection, TObject> : BusinessEntity<TParent, TCollection, TObject, CustomFieldStandardValueData, CustomFieldStandardValueDataBuffer, BOEditContext<CustomFieldStandardValueDataBuffer>>
		where TParent : BusinessObject, ICustomFieldDefinition
		where TCollection : CustomFieldStandardValue<TParent, TCollection, TObject>.BMCollection
		where TObject : CustomFieldStandardValue<TParent, TCollection, TObject>.BMObject
	{
		#region CoreBusinessObject
		/// <remarks/>
		public abstract class BMCollection: BusinessEntity<TParent, TCollection, TObject, CustomFieldStandardValueData, CustomFieldStandardValueDataBuffer, BOEditContext<CustomFieldStandardValueDataBuffer>>.BMCollection, ICoreCustomFieldStandardValueList<TObject>
		{
			#region Fields

			#region valueIndex

			/// <summary>
			/// Created in CoreInitializeItemStorage; the storage overrides below keep it in step
			/// with the base item storage.
			/// </summary>
			private BOIndex<TObject> valueIndex;

			/// <summary>
			/// Stores each item's index entry in the item's own valueIndexEntry field and hashes
			/// its value with the collection's case-insensitive comparer.
			/// </summary>
			private sealed class ValueIndexController: IBOIndexController<TObject>
			{
				public static readonly ValueIndexController Instance = new ValueIndexController();

				public BOIndexEntry<TObject> GetEntry(TObject item)
				{
					return item.valueIndexEntry;
				}

				public void SetEntry(TObject item, BOIndexEntry<TObject> value)
				{
					item.valueIndexEntry = value;
				}

				public int GetHashCode(TObject item)
				{
					CustomFieldStandardValueDataBuffer customFieldStandardValueDataBuffer = item.DataBuffer;
					// A missing buffer or an empty value hashes to 0, so all such items share one
					// bucket.
					if (customFieldStandardValueDataBuffer != null && string.IsNullOrEmpty(customFieldStandardValueDataBuffer.Value) == false)
						return TextComparer.GetHashCode(customFieldStandardValueDataBuffer.Value);
					return 0;
				}
			}

			#endregion

			#region TextComparer

			/// <summary>
			/// Used for both hashing and comparing, so index buckets and equality agree: "Red" and
			/// "RED" land in the same bucket and match.
			/// </summary>
			private static IEqualityComparer<string> TextComparer
			{
				get { return StringComparer.OrdinalIgnoreCase; }
			}

			#endregion

			#endregion

			#region Constructors

			#region BMCollection()

			protected BMCollection()
			{
			}

			#endregion

			#endregion

			#region Methods

			#region Core Methods

			#region CoreInitializeItemStorage

			protected override void CoreInitializeItemStorage(int capacity)
			{
				base.CoreInitializeItemStorage(capacity);
				valueIndex = new BOIndex<TObject>(ValueIndexController.Instance);
			}

			#endregion

			#region CoreAddItem

			protected override void CoreAddItem(TObject item)
			{
				base.CoreAddItem(item);
				valueIndex.Add(item);
			}

			#endregion

			#region CoreRemoveItem

			protected override void CoreRemoveItem(TObject item)
			{
				base.CoreRemoveItem(item);
				valueIndex.Remove(item);
			}

			#endregion

			#region CoreClearItemStorage

			protected override void CoreClearItemStorage()
			{
				base.CoreClearItemStorage();
				valueIndex.Clear();
			}

			#endregion

			#region CoreDisposeItemStorage

			protected override void CoreDisposeItemStorage()
			{
				base.CoreDisposeItemStorage();
				valueIndex.TrimToZero();
			}

			#endregion

		  #region UpdateIndexes

			/// <summary>
			/// Re-inserts the item under its current hash. This is needed after its value changes,
			/// or lookups would search the old bucket.
			/// </summary>
			internal void UpdateIndexes(TObject item)
			{
				valueIndex.Update(item);
			}

			#endregion

			#endregion

			#region Methods

			#region Find

			/// <remarks/>
			public TObject Find(string value)
			{
				TObject result;
				// The lookup runs inside the workspace's accessible scope.
				using (Workspace.SynchronizationScope scope = OpenAccessibleScope())
				{
					// result is still null when passed, so FindInternal excludes no item.
					string tempValue = value;
					result = default(TObject);
					result = FindInternal(tempValue, result);
				}

				return result;
			}

			#endregion

			#region FindInternal

			/// <summary>
			/// Brings pending index updates up to date through the edit manager before reading the
			/// index. It then checks only the bucket for the value's hash and confirms each
			/// candidate with a case-insensitive comparison. exclude lets an item look for others
			/// with its value without finding itself. A null or empty value returns null without
			/// touching the index.
			/// </summary>
			internal TObject FindInternal(string value, TObject exclude = null)
			{
				if (!string.IsNullOrEmpty(value))
				{
					EditManager.UpdateIndexes(this);

					var comparer = TextComparer;

					foreach (TObject item in valueIndex.FindAll(comparer.GetHashCode(value)))
					{
						if (!ReferenceEquals(item, exclude)
							&& comparer.Equals(value, item.DataBuffer.Value))
						{
							return item;
						}
					}
				}

				return null;
			}

			#endregion

			#region CoreIsUndefined

			/// <summary>
			/// The standard-value list counts as undefined unless the parent field's data type is
			/// List.
			/// </summary>
			protected override bool CoreIsUndefined()
			{
				return Parent.DataType != CustomFieldDataType.List;
			}

			#endregion

			#endregion

			#region Interface Core Methods

			#region ICoreCustomFieldStandardValueList<TObject>.Resolve

			/// <summary>
			/// The cast goes through object because C# cannot convert this directly to the
			/// TCollection type parameter.
			/// </summary>
			TObject ICoreCustomFieldStandardValueList<TObject>.Resolve(EntityId id)
			{
				return Manager.Resolve((TCollection)(object)this, id);
			}

			#endregion

			#endregion

			#region Interface Methods

			#region ICustomFieldStandardValueList<TObject>.Parent

			ICustomFieldDefinition ICustomFieldStandardValueList<TObject>.Parent
			{
				get { return Parent; }
			}

			#endregion

			#endregion

			#endregion
		}

		/// <remarks/>
		[BODescriptorType(typeof(CustomFieldStandardValue.Descriptor))]
		[BOBaseModelType(typeof(BOBaseModel.Element))]
		[BODescriptionId("CustomFieldStandardValue")]
		public abstract class BMObject : BusinessEntity<TParent, TCollection, TObject, CustomFieldStandardValueData, CustomFieldStandardValueDataBuffer, BOEditContext<CustomFieldStandardValueDataBuffer>>.BMObject, ICoreCustomFieldStandardValue, INameProvider
		{
			#region Nested Classes

			#region Descriptor

			/// <remarks/>
			public class Descriptor: CustomFieldStandardValue.Descriptor
			{
			}

			#endregion

			#region DataFlags

			internal new abstract class DataFlags: BusinessEntity<TParent, TCollection, TObject, CustomFieldStandardValueData, CustomFieldStandardValueDataBuffer, BOEditContext<CustomFieldStandardValueDataBuffer>>.BMObject.DataFlags
			{
			}

			#endregion

			#region Rules

			/// <remarks/>
			public new abstract class Rules: CustomFieldStandardValue.Rules
			{
			}

			#endregion

			#region Properties

			/// <remarks/>
			public new abstract class Properties: CustomFieldStandardValue.Properties
			{
			}

			#endregion

			#endregion

			#region Fields

			/// <summary>
			/// Slot where the collection's value index keeps this item's entry, read and written
			/// through ValueIndexController.
			/// </summary>
			internal BOIndexEntry<TObject> valueIndexEntry;

			#endregion

			#region Methods

			#region Core Methods

			#region UpdateIndexes

			/// <summary>
			/// After the base update, the parent collection rehashes this item so that a changed
			/// Value is found under its new text.
			/// </summary>
			internal override void UpdateIndexes()
			{
				base.UpdateIndexes();
				parentCollection.UpdateIndexes((TObject)this);
			}

			#endregion

			#region OnInitializeNew

			/// <remarks/>
			protected sealed override void OnInitializeNew()
			{
				base.OnInitializeNew();
				CustomFieldStandardValueDataBuffer.InitializeNew(dataBuffer);
			}

			#endregion

			#region UpdateContent

			/// <remarks/>
			protected sealed override void UpdateContent(
				CustomFieldStandardValueData source)
			{
				dataBuffer.UpdateContent(source);
			}

			#endregion

			#region PushContent

			/// <remarks/>
			protected sealed override void PushContent(
				CustomFieldStandardValueData target)
			{
				dataBuffer.PushContent(target);
			}

			#endregion

			#region UpdateModificationFlags

			/// <remarks/>
			protected sealed override void UpdateModificationFlags()
			{
				// Marks master data as modified while the buffer differs from the edit context's
				// original buffer, and clears the flag once they are equal again.
				editContext.SetModificationFlags(CoreDataFlags.Master, !dataBuffer.DataEquals(editContext.OriginalDataBuffer));
			}

			#endregion

			#region OnDelete

			protected override void OnDelete(Transaction transaction)
			{
				// If this value is the parent's default, the parent's DefaultValue is cleared in
				// its own edit before the base deletion, so the definition does not keep pointing
				// at a deleted value.
				if (ReferenceEquals(Parent.DefaultValue, this))
				{
					Parent.BeginEdit();
					Parent.DefaultValue = null;
					Parent.EndEdit();
				}

				base.OnDelete(transaction);
			}

			#endregion

			#region GetValidationRules

			protected override BOValidationRule[] GetValidationRules()
			{
			  return Rules.GetRules();
			}

			#endregion

			#region ValidateRules overrides

			#region ValidateUniqueKeyRule

			/// <summary>
			/// Fails when another item in the same collection has the same value ignoring case;
			/// this item itself is excluded from the search. An empty value never fails, because
			/// FindInternal returns null for it.
			/// </summary>
			internal override bool ValidateUniqueKeyRule(BOUniqueKeyRule sender, ref BOValidationRuleError errorInfo)
			{
				if (parentCollection.FindInternal(dataBuffer.Value, (TObject)this) != null)
				{
					sender.SetErrorInfo(this, ref errorInfo);
					return false;
				}

				return true;
			}

			#endregion

			#endregion

			#endregion

			#region Interface Methods

			#region ICustomFieldStandardValue.Parent

			ICustomFieldDefinition ICustomFieldStandardValue.Parent
			{
				get { return parentCollection.Parent; }
			}

			#endregion

			#region ICustomFieldStandardValue.ParentCollection

			ICustomFieldStandardValueList<ICustomFieldStandardValue> ICustomFieldStandardValue.ParentCollection
			{
				get { return parentCollection; }
			}

			#endregion

			#region INameProvider.Name

			/// <summary>
			/// Reports the standard value's text as its name.
			/// </summary>
			string INameProvider.Name
			{
				get { return Value; }
			}

			#endregion

			#endregion

			#endregion

			#region Properties

			#region Properties

			#region Value

			public string Value
			{
				get { return Properties.ValueProperty.GetDescriptor().GetValue(this); }
				set { Properties.ValueProperty.GetDescriptor().SetValue(this, value); }
			}

			#endregion

			#region Description

			public string Description
			{
				get { return Properties.DescriptionProperty.GetDescriptor().GetValue(this); }
				set { Properties.DescriptionProperty.GetDescriptor().SetValue(this, value); }
			}

			#endregion

			#region IsDefault

			/// <summary>
			/// True only when the parent's DefaultValue is this very instance; setting true makes
			/// this instance the parent's default.
			/// </summary>
			public bool IsDefault
			{
				get { return ReferenceEquals(Parent.DefaultValue, this); }
				set { Parent.DefaultValue = value ? this : null; }
			}

			#endregion

			#endregion

			#endregion

		  #region DataBuffer Members

			#region CoreDebugDisplay

			/// <summary>
			/// For example, value "Red" with description "Warm" shows as Value: "Red" Description:
			/// "Warm" followed by the state text.
			/// </summary>
			protected override string CoreDebugDisplay()
			{
				return string.Format("Value: \"{0}\" Description: \"{1}\" {2}", Value, Description, DebugDisplay_State());
			}

			#endregion

			#endregion
		}

		#endregion

	}
}
