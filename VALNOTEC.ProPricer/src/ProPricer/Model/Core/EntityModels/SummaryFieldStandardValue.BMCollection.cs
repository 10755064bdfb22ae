/*
 * Keeps a hash index of a collection's standard values, keyed by their text, so a value can be
 * found case-insensitively without scanning the whole list. Each storage override first calls the
 * base and then applies the same change to valueIndex. The index keeps each item's entry in the
 * item's own valueIndexEntry field through ValueIndexController. FindCore first asks the edit
 * manager to refresh the indexes and then compares only the items whose hash matches. The
 * collection counts as undefined unless its parent field's data type is List.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.Core;

namespace VALNOTEC.ProPricer.Model.Core.EntityModels
{
	partial class SummaryFieldStandardValue<TParent, TCollection, TObject>
	{
		public abstract partial class BMCollection
		{
			private BOIndex<TObject> valueIndex;
			
			#region Overrides
			
			protected override void CoreInitializeItemStorage(int capacity)
			{
				base.CoreInitializeItemStorage(capacity: capacity);
				
				// The index is created here, and the add, remove, clear and dispose overrides
				// below rely on it already existing.
				this.valueIndex = new BOIndex<TObject> (ValueIndexController.Instance);
			}
			
			protected override void CoreAddItem(TObject item)
			{
				base.CoreAddItem (item: item);
				
				this.valueIndex.Add (item);
			}
			
			protected override void CoreRemoveItem(TObject item)
			{
				base.CoreRemoveItem (item: item);
				
				this.valueIndex.Remove (item);
			}
			
			protected override void CoreClearItemStorage()
			{
				base.CoreClearItemStorage();
				
				this.valueIndex.Clear();
			}
			
			protected override void CoreDisposeItemStorage()
			{
				base.CoreDisposeItemStorage();
				
				this.valueIndex.TrimToZero();
			}
			#endregion
			
			#region NestedClasses
			
			private sealed class ValueIndexController
				: IBOIndexController<TObject>
			{
				/// <summary>
				/// A single shared controller instance holds no state of its own and serves every
				/// collection of this generic type.
				/// </summary>
				public static readonly SummaryFieldStandardValue <TParent, TCollection, TObject> .BMCollection.ValueIndexController Instance = new ValueIndexController();
				
				
				#region IBOIndexController<TObject> Members
				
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
					// A missing buffer or an empty value hashes to 0. Any other value uses the
					// case-insensitive comparer, so "Abc" and "ABC" land in the same bucket.
					var buffer = item.DataBuffer;
					
					return ((buffer != null) && !String.IsNullOrEmpty (buffer.Value))
						? SummaryFieldStandardValue<TParent, TCollection, TObject>.BMCollection.TextComparer.GetHashCode (buffer.Value)
						: 0;
				}
				
				#endregion
			}
			#endregion
			
			#region Internals
			
			/// <summary>
			/// BMObject.UpdateIndexes calls this to re-bucket an item whose value may have changed.
			/// </summary>
			internal void UpdateIndexes(TObject item)
			{
				this.valueIndex.Update (item: item);
			}
			
			#endregion
			
			#region Lookups
			
			public TObject Find(string value)
			{
				TObject result;
				
				using (this.OpenAccessibleScope())
				{
					var value2 = value;
					// The result variable is reused as exclude while it is still null, so no item
					// is skipped in this lookup.
					result = default (TObject);
					
					result = this.FindCore (value: value2, exclude: result);
				}
				
				return result;
			}
			
			internal TObject FindCore(string value, TObject exclude = null)
			{
				// A null or empty search value returns null without refreshing or reading the
				// index.
				if (!String.IsNullOrEmpty (value))
				{
					// Pending edits are applied to the index first, so the buckets reflect the
					// current values before the lookup.
					this.EditManager.UpdateIndexes(this);
					
					var comparer = TextComparer;
					var hashCode = comparer.GetHashCode(value);
					
					using (var i = this.valueIndex.FindAll(hashCode).GetEnumerator())
					{
						while (i.MoveNext())
						{
							var item = i.Current;
							
							// A matching hash is not enough, so the full text is compared as well.
							// For example, ValidateUniqueKeyRule passes the item itself as exclude
							// so that the item does not find itself.
							if (!ReferenceEquals(item, exclude) && comparer.Equals(value, item.DataBuffer.Value))
							{
								return item;
							}
						}
					}
				}
				
				return default (TObject);
			}
			#endregion
			
			protected override bool CoreIsUndefined()
			{
				return this.Parent.DataType != SummaryFieldDataType.List;
			}
			
			#region ISummaryFieldStandardValueList<TObject> Members
			ISummaryFieldDefinition ISummaryFieldStandardValueList<TObject>.Parent
			{
				get
				{
					return this.Parent;
				}
			}
			#endregion
		}
	}
}
