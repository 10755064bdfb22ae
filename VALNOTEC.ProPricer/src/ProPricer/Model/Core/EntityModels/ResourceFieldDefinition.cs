/*
 * Defines a generic base for named resource field definitions kept in an ordered collection, with
 * a second ordering, the value index, kept beside the main item list. The manager loads a
 * collection and then rebuilds that value index by sorting the loaded records by their stored
 * position. The collection keeps each object's valueIndex field equal to its slot in the
 * DequeBuffer on every add and remove. It also caps the count at 100 and gives out each item's
 * value, text and rule maps through IResourceFieldValueManager. The object reads and writes its
 * properties through property descriptors and sets two modification flags by comparing its data
 * buffer with the original one.
 */
namespace VALNOTEC.ProPricer.Model.Core.EntityModels
{
	using VALNOTEC.Core;
	using VALNOTEC.Core.Collections;
	using VALNOTEC.ProPricer.Data;
	using VALNOTEC.ProPricer.Data.Core;
	using VALNOTEC.ProPricer.Data.Core.DTO;
	using VALNOTEC.ProPricer.General;
	using VALNOTEC.ProPricer.Model.Core.DataBuffers;
	using VALNOTEC.ProPricer.Model.Core.Managers;
	using VALNOTEC.ProPricer.Model.General;
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Linq;

	public abstract class ResourceFieldDefinition<TParent, TCollection, TObject> : UniqueNamedEntity<TParent, TCollection, TObject, ResourceFieldDefinitionData, ResourceFieldDefinitionDataBuffer, BOEditContext<ResourceFieldDefinitionDataBuffer>>
		where TParent : class, ICoreObject, IIdProvider
		where TCollection : ResourceFieldDefinition<TParent, TCollection, TObject>.BMCollection
		where TObject : ResourceFieldDefinition<TParent, TCollection, TObject>.BMObject
	{
		internal abstract class BMManager : UniqueNamedEntity<TParent, TCollection, TObject, ResourceFieldDefinitionData, ResourceFieldDefinitionDataBuffer, BOEditContext<ResourceFieldDefinitionDataBuffer>>.BMManager
		{
			internal override bool IsOrderUpdateService
			{
				get { return true; }
			}

			/// <summary>
			/// PrepareLoader may replace source through the ref argument. A null loader returns
			/// before anything runs, so valueIndex is left as it was.
			/// </summary>
			internal override void LoadCollection(TCollection target)
			{
				DataContainer<DataRecord<ResourceFieldDefinitionData>> source = PullCollectionContent(target);
				BOLoader loader = this.PrepareLoader(target, ref source);

				if (loader == null)
					return;

				// Pairs each record's index in source.Items with its InternalPosition and sorts by
				// position, keeping only the indices. For example, positions [3, 1, 2] give the
				// permutation [1, 2, 0]. OrderBy is stable, so equal positions keep record order.
				var permutation = source.Items
					.Select((dr, i) => KeyValuePair.Create(i, dr.Data.InternalPosition))
					.OrderBy(item => item.Value)
					.Select(item => item.Key)
					.ToList();

				// Must run before the loop, because the loop reads target.items by the record
				// indices held in permutation.
				loader.Execute();

				// Rebuilds the value index from scratch after loading, so slot i of valueIndex
				// holds the item at target.items[permutation[i]] and that item's valueIndex is i.
				for (int i = 0; i < permutation.Count; i++)
				{
					TObject item = target.items[permutation[i]];
					item.valueIndex = i;
					target.valueIndex[i] = item;
				}
			}
		}

		public abstract class BMCollection : UniqueNamedEntity<TParent, TCollection, TObject, ResourceFieldDefinitionData, ResourceFieldDefinitionDataBuffer, BOEditContext<ResourceFieldDefinitionDataBuffer>>.BMCollection, IResourceFieldDefinitionCollection<TObject>, IResourceFieldValueManager
		{
			/// <summary>
			/// A second ordering of the same items; for each item held here, item.valueIndex equals
			/// its slot.
			/// </summary>
			internal DequeBuffer<TObject> valueIndex;

			protected override void CoreInitializeItemStorage(int capacity)
			{
				base.CoreInitializeItemStorage(capacity);
				// Created with the same capacity as the main item storage.
				valueIndex = new DequeBuffer<TObject>(capacity);
			}

			protected override void CoreClearItemStorage()
			{
				base.CoreClearItemStorage();
				valueIndex.Clear();
			}


			protected override void CoreDisposeItemStorage()
			{
				base.CoreDisposeItemStorage();
				valueIndex.TrimToZero();
			}

			protected override void CoreAddItem(TObject item)
			{
				base.CoreAddItem(item);

				// A new object has valueIndex -1 and is appended. A set index inserts at that slot
				// and shifts the later items up. For example, adding D with valueIndex 1 to [A, B,
				// C] gives [A, D, B, C], with B moving to 2 and C to 3. CoreRemoveItem leaves the
				// field as it is, so re-adding an item puts it back at its former slot.
				if (item.valueIndex < 0)
				{
					item.valueIndex = valueIndex.Count;
					valueIndex.Add(item);
				}
				else
				{
					valueIndex.Insert(item.valueIndex, item);

					for (int i = item.valueIndex + 1; i < valueIndex.Count; i++)
						valueIndex[i].valueIndex++;
				}
			}

			protected override void CoreRemoveItem(TObject item)
			{
				base.CoreRemoveItem(item);
				// Uses the removed item's own slot, then moves every later item down one. For
				// example, removing D from [A, D, B, C] moves B from 2 to 1 and C from 3 to 2.
				valueIndex.RemoveAt(item.valueIndex);

				for (int i = item.valueIndex; i < valueIndex.Count; i++)
					valueIndex[i].valueIndex--;
			}

			public new TObject this[int index]
			{
				get { return base[index]; }
			}

			internal override void EnsureCanAdd(object state)
			{
				base.EnsureCanAdd(state);

				// Checked before an add, so a collection already holding 100 items rejects the
				// next one.
				if (this.items.Count == 100)
				{
					throw new BCException(
						this,
						ExceptionMessage.Format(BOExceptionMessage.MaxItemsLimit.Value, 100, BMObject.GetDescriptor().DefaultDescription.Value));
				}
			}

			protected sealed override bool KeepItemOrder()
			{
				return true;
			}

			/// <summary>
			/// Passes the provider straight to base UpdateItemOrder; nothing in this method changes
			/// valueIndex.
			/// </summary>
			public void UpdateOrder(Func<TObject, int> provider)
			{
				base.UpdateItemOrder(provider);
			}

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			IResourceFieldDefinitionCollection<IResourceFieldDefinition> IResourceFieldValueManager.Definitions
			{
				get { return this; }
			}

			int IResourceFieldValueManager.ItemCount
			{
				get { return items.Count; }
			}

			/// <summary>
			/// These three buffer accessors take an index into items, which follows item order, not
			/// value-index order.
			/// </summary>
			Map<object, IResourceFieldStandardValue> IResourceFieldValueManager.ValueBuffer(int index)
			{
				return this.items[index].ValueBuffer;
			}

			Map<BOCoreDataBuffer, string> IResourceFieldValueManager.TextBuffer(int index)
			{
				return this.items[index].TextBuffer;
			}

			Map<object, ResourceFieldRuleType> IResourceFieldValueManager.RuleBuffer(int index)
			{
				return this.items[index].RuleBuffer;
			}

			IResourceFieldStandardValue IResourceFieldValueManager.ResolveValue(EntityId id)
			{
				return this.ResolveValue(id);
			}

			/// <summary>
			/// Maps a value-index slot to the item-list index of the item stored there. This
			/// bridges the two orderings: with valueIndex [B, A], position 0 gives B's index.
			/// </summary>
			int IResourceFieldValueManager.ValueIndex(int position)
			{
				return valueIndex[position].index;
			}

			CoreDataFlags IResourceFieldValueManager.DataFlag
			{
				get { return this.DataFlag; }
			}

			protected abstract IResourceFieldStandardValue ResolveValue(EntityId id);
			protected abstract CoreDataFlags DataFlag { get; }
		}

		[BODescriptorType(typeof(ResourceFieldDefinitionCore.Descriptor))]
		[BMDefaultDataFlags(CoreDataFlags.Master | CoreDataFlags.Master1)]
		[BOBaseModelType(typeof(BOBaseModel.List))]
		public abstract class BMObject : UniqueNamedEntity<TParent, TCollection, TObject, ResourceFieldDefinitionData, ResourceFieldDefinitionDataBuffer, BOEditContext<ResourceFieldDefinitionDataBuffer>>.BMObject, ICoreResourceFieldDefinition
		{
			internal abstract class DataFlags : ResourceFieldDefinitionCore.DataFlags { }
			public new class Descriptor : ResourceFieldDefinitionCore.Descriptor { }
			public new abstract class Properties : ResourceFieldDefinitionCore.Properties { }

			/// <summary>
			/// -1 marks an object not yet placed in the value index, so CoreAddItem appends it.
			/// </summary>
			internal int valueIndex = -1;
			/// <summary>
			/// These per-definition maps are what the collection hands out through ValueBuffer,
			/// TextBuffer and RuleBuffer.
			/// </summary>
			internal Map<object, IResourceFieldStandardValue> ValueBuffer = new Map<object, IResourceFieldStandardValue>(0);
			internal Map<BOCoreDataBuffer, string> TextBuffer = new Map<BOCoreDataBuffer, string>(0);
			internal Map<object, ResourceFieldRuleType> RuleBuffer = new Map<object, ResourceFieldRuleType>(0);

			protected abstract IResourceFieldStandardValueList<IResourceFieldStandardValue> GetValueList();
			protected abstract bool AnyTextPatterns();

			protected sealed override void OnInitializeNew()
			{
				base.OnInitializeNew();
				// The base initialization runs first, then the data buffer receives its new-object
				// values.
				ResourceFieldDefinitionDataBuffer.InitializeNew(this.dataBuffer);
			}

			protected sealed override void UpdateContent(ResourceFieldDefinitionData source)
			{
				this.dataBuffer.UpdateContent(source);
			}

			protected sealed override void PushContent(ResourceFieldDefinitionData target)
			{
				this.dataBuffer.PushContent(target);
			}

			protected override void UpdateModificationFlags()
			{
				// Master tracks changes to the master data and Master1 tracks changes to the
				// default value; these are the two flags named in BMDefaultDataFlags.
				this.editContext.SetModificationFlags(
					CoreDataFlags.Master,
					!dataBuffer.MasterDataEquals(this.editContext.OriginalDataBuffer));
				this.editContext.SetModificationFlags(
					CoreDataFlags.Master1,
					!dataBuffer.DefaultValueEquals(this.editContext.OriginalDataBuffer));
			}

			protected override void DisposeChildContent()
			{
				// Only ValueBuffer is trimmed here, before the base disposes the child content.
				ValueBuffer.TrimToZero();
				base.DisposeChildContent();
			}

			protected override BOValidationRule[] GetValidationRules()
			{
				return ResourceFieldDefinitionCore.Rules.GetRules();
			}

			public string Name
			{
				get { return ResourceFieldDefinitionCore.Properties.NameProperty.GetDescriptor().GetValue(this); }
				set { ResourceFieldDefinitionCore.Properties.NameProperty.GetDescriptor().SetValue(this, value); }
			}

			public ResourceFieldDataType DataType
			{
				get { return ResourceFieldDefinitionCore.Properties.DataTypeProperty.GetDescriptor().GetValue(this); }
				set { ResourceFieldDefinitionCore.Properties.DataTypeProperty.GetDescriptor().SetValue(this, value); }
			}

			public byte MaxLength
			{
				get { return ResourceFieldDefinitionCore.Properties.MaxLengthProperty.GetDescriptor().GetValue(this); }
				set { ResourceFieldDefinitionCore.Properties.MaxLengthProperty.GetDescriptor().SetValue(this, value); }
			}

			public byte Decimals
			{
				get { return ResourceFieldDefinitionCore.Properties.DecimalsProperty.GetDescriptor().GetValue(this); }
				set { ResourceFieldDefinitionCore.Properties.DecimalsProperty.GetDescriptor().SetValue(this, value); }
			}

			public bool AddToList
			{
				get { return ResourceFieldDefinitionCore.Properties.AddToListProperty.GetDescriptor().GetValue(this); }
				set { ResourceFieldDefinitionCore.Properties.AddToListProperty.GetDescriptor().SetValue(this, value); }
			}

			public bool PromptToAdd
			{
				get { return ResourceFieldDefinitionCore.Properties.PromptToAddProperty.GetDescriptor().GetValue(this); }
				set { ResourceFieldDefinitionCore.Properties.PromptToAddProperty.GetDescriptor().SetValue(this, value); }
			}

			public IResourceFieldStandardValue DefaultValue
			{
				get { return ResourceFieldDefinitionCore.Properties.DefaultValueProperty.GetDescriptor().GetValue(this); }
				set { ResourceFieldDefinitionCore.Properties.DefaultValueProperty.GetDescriptor().SetValue(this, value); }
			}

			public ValueListOption ValueListOptions
			{
				get
				{
					// The options are read from the data buffer inside the synchronization scope.
					using (var scope = this.OpenSynchronizationScope())
					{
						return this.dataBuffer.Options;
					}
				}
			}

			public int Position
			{
				get
				{
					// Returns the index in the item list, not valueIndex, after EnsureIsAccessible
					// has run under the scope.
					using (var scope = this.OpenSynchronizationScope())
					{
						EnsureIsAccessible();
						return this.index;
					}
				}
			}

			protected override string CoreDebugDisplay()
			{
				// The number shown in brackets is MaxLength for Text fields and Decimals for every
				// other data type.
				return string.Format("Name: \"{0}\" Type: \"{1}({2})\" {3}",
					Name,
					DataType,
					DataType == ResourceFieldDataType.Text ? MaxLength : Decimals,
					DebugDisplay_State());
			}

			IResourceFieldDefinitionCollection<IResourceFieldDefinition> IResourceFieldDefinition.ParentCollection
			{
				get { return this.parentCollection; }
			}

			IResourceFieldStandardValueList<IResourceFieldStandardValue> IResourceFieldDefinition.ValueList
			{
				get { return this.GetValueList(); }
			}

			bool ICoreResourceFieldDefinition.AllowAddToList()
			{
				return this.AllowAddToList();
			}

			/// <summary>
			/// Derived types can override this to refuse additions; the default allows them.
			/// </summary>
			protected virtual bool AllowAddToList()
			{
				return true;
			}

			bool ICoreResourceFieldDefinition.AnyTextPatterns()
			{
				return this.AnyTextPatterns();
			}

			/// <summary>
			/// True as soon as a non-null text entry has an active key buffer; an empty map gives
			/// false.
			/// </summary>
			protected bool AnyActiveTextPatterns()
			{
				foreach (var item in TextBuffer)
					if (item.Value != null && item.Key.IsActive)
						return true;

				return false;
			}

			/// <summary>
			/// Null values are skipped; each other value is cast to IBusinessObject so its
			/// component can be asked for active references.
			/// </summary>
			protected bool AnyActiveValues()
			{
				foreach (var item in ValueBuffer)
					if (item.Value != null && ((IBusinessObject)item.Value).Component.HasActiveReferences())
						return true;

				return false;
			}
		}
	}
}
