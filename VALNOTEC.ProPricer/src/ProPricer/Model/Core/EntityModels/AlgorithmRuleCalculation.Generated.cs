/*
 * Defines a generic base for entities that pair a resource group with a base level and a factor,
 * and that own two child collections: base filter items and derivative resources. It also defines
 * the collection and the loader that hold these entities. On load, records are sorted by
 * calculation order. The collection keeps item order, and an item's calculation order is simply
 * its position. The collection also indexes items by resource group reference so Find can look
 * them up. Data flags decide which parts move between record and data buffer, and the same flags
 * record which parts an edit changed. Changing the resource group, or calling Reconcile, rebuilds
 * or re-matches the child items against the table element resolved for that group.
 */
namespace VALNOTEC.ProPricer.Model.Core.EntityModels
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using VALNOTEC.Core;
	using VALNOTEC.Core.Collections;
	using VALNOTEC.ProPricer.Configuration;
	using VALNOTEC.ProPricer.Data;
	using VALNOTEC.ProPricer.Data.Core;
	using VALNOTEC.ProPricer.Model.General;
	using VALNOTEC.ProPricer.Model.Replication;
	using FLAGS = VALNOTEC.ProPricer.Data.Core.CoreDataFlags;

	#region ResourceGroupAssignmentDefinition
	/// <summary>
	/// Generic base shared by the concrete assignment definition types; the last two type
	/// parameters let each subtype pick its own derivative resource collection and item type, while
	/// the base filter item collection type is fixed.
	/// </summary>
	public abstract class ResourceGroupAssignmentDefinition<TParent, TCollection, TObject, TData, TDataBuffer, TEditContext, TDerivativeResourceCollection, TDerivativeResource> : BusinessEntity<TParent, TCollection, TObject, TData, TDataBuffer, TEditContext>
		where TParent : Model.General.BusinessEntity
		where TCollection : ResourceGroupAssignmentDefinition<TParent, TCollection, TObject, TData, TDataBuffer, TEditContext, TDerivativeResourceCollection, TDerivativeResource>.BMCollection
		where TObject : ResourceGroupAssignmentDefinition<TParent, TCollection, TObject, TData, TDataBuffer, TEditContext, TDerivativeResourceCollection, TDerivativeResource>.BMObject
		where TData : Data.Core.DTO.ResourceGroupAssignmentDefinitionData
		where TDataBuffer : Model.Core.DataBuffers.ResourceGroupAssignmentDefinitionDataBuffer
		where TEditContext : Model.Core.EditContexts.ResourceGroupAssignmentDefinitionEditContext<TDataBuffer>
		where TDerivativeResourceCollection : BusinessObjectCollection<TDerivativeResource>, IResourceGroupAssignmentDerivativeResourceDefinitionCollection<TDerivativeResource>
		where TDerivativeResource : BusinessObject, IResourceGroupAssignmentDerivativeResourceDefinition
	{
		/// <summary>
		/// Internal constructor, so only types in this assembly can derive from the class.
		/// </summary>
		internal ResourceGroupAssignmentDefinition()
		{
		}

		/// <summary>
		/// Provides backing storage for inserting <see cref="ResourceGroupAssignmentDefinition{TParent, TCollection, TObject, TData, TDataBuffer, TEditContext, TDerivativeResourceCollection, TDerivativeResource}"/> objects.
		/// </summary>
		internal new abstract class BMManager : BusinessEntity<TParent, TCollection, TObject, TData, TDataBuffer, TEditContext>.BMManager
		{
			/// <summary />
			internal override Boolean IsOrderUpdateService { get { return true; } }

			/// <summary />
			protected override void PrepareLoaderDataSet<TDataRecord>(ref DataContainer<TDataRecord> dataSet)
			{
				// Records are put in ascending CalculationOrder before loading, so an
				// order-keeping collection gets its items back at the positions they were saved
				// with; CalculationOrder itself is read from each item's index.
				dataSet.Items.Sort<TDataRecord>(CalculationOrderComparer<TDataRecord>.Instance);
			}

			#region Nested Types

			/// <summary>
			/// Stateless comparer on CalculationOrder alone; records with orders 2, 0, 1 sort to 0,
			/// 1, 2. One shared instance per record type is enough.
			/// </summary>
			private sealed class CalculationOrderComparer<TDataRecord> : IComparer<TDataRecord> where TDataRecord : struct, IDataRecord<TData>, IIdProvider, IDataUnit
			{
				public static readonly CalculationOrderComparer<TDataRecord> Instance = new CalculationOrderComparer<TDataRecord>();

				private CalculationOrderComparer()
				{
				}

				public int Compare(TDataRecord x, TDataRecord y) => x.Data.CalculationOrder.CompareTo(y.Data.CalculationOrder);
			}

			#endregion
		}

		/// <summary>
		/// Provides management of a collection of <see cref="ResourceGroupAssignmentDefinition{TParent, TCollection, TObject, TData, TDataBuffer, TEditContext, TDerivativeResourceCollection, TDerivativeResource}"/> objects.
		/// </summary>
		public abstract class BMCollection : BusinessEntity<TParent, TCollection, TObject, TData, TDataBuffer, TEditContext>.BMCollection, IResourceGroupAssignmentDefinitionCollection<TObject>
		{
			/// <summary>
			/// Maps each resource group reference to the items that use it; the storage overrides
			/// below keep it in step with item storage, always after calling the base.
			/// </summary>
			internal BOKeyIndex<ResourceGroup, TObject> resourceGroupIndex;

			internal BMCollection()
			{
			}

			/// <see cref="BusinessObjectCollection.SuppressChildCollectionChanged(CoreCollectionChangedEventArgs)"/>
			protected override Boolean SuppressChildCollectionChanged(CoreCollectionChangedEventArgs e)
			{
				// Adds to the base rule: notifications from an item that is still in an edit are
				// suppressed.
				return (base.SuppressChildCollectionChanged(e) || (e.Item != null && ((BusinessObject)e.Item).IsEditing()));
			}

			/// <see cref="BusinessObjectCollection.KeepItemOrder"/>
			protected override Boolean KeepItemOrder() => true;

			/// <summary />
			public void UpdateCalculationOrder(Func<TObject, Int32> provider) => UpdateItemOrder(provider);

			#region Storage Management

			/// <see cref="BusinessObjectCollection.CoreInitializeItemStorage(Int32)"/>
			protected override void CoreInitializeItemStorage(Int32 capacity)
			{
				base.CoreInitializeItemStorage(capacity);

				// The index is created together with item storage, so it exists before the first
				// CoreAddItem.
				this.resourceGroupIndex = new BOKeyIndex<ResourceGroup, TObject>(ResourceGroupIndexController.Instance);
			}

			/// <see cref="BusinessObjectCollection.CoreAddItem(BusinessObject)"/>
			protected override void CoreAddItem(TObject item)
			{
				base.CoreAddItem(item);

				// Indexed after the base has stored the item; the key is read from the item's data
				// buffer at this moment.
				this.resourceGroupIndex.Add(item);
			}

			/// <see cref="BusinessObjectCollection.CoreRemoveItem(BusinessObject)"/>
			protected override void CoreRemoveItem(TObject item)
			{
				base.CoreRemoveItem(item);

				// Removing from the index as well keeps Find from returning an item that has left
				// the collection.
				this.resourceGroupIndex.Remove(item);
			}

			/// <see cref="BusinessObjectCollection.CoreClearItemStorage()"/>
			protected override void CoreClearItemStorage()
			{
				base.CoreClearItemStorage();

				// Clears the index with the storage so no stale keys remain.
				this.resourceGroupIndex.Clear();
			}

			/// <see cref="BusinessObjectCollection.CoreDisposeItemStorage()"/>
			protected override void CoreDisposeItemStorage()
			{
				base.CoreDisposeItemStorage();

				// On disposal the index is trimmed to zero rather than only cleared.
				this.resourceGroupIndex.TrimToZero();
			}

			/// <see cref="BusinessObject.IsReadOnlyCore"/>
			protected override Boolean IsReadOnlyCore() => (this.ParentProposal.CerTable == null);

			/// <summary />
			internal void UpdateIndexes(TObject item) => this.resourceGroupIndex.Update(item);

			#endregion

			#region Public Methods

			/// <summary />
			public TObject Find(ResourceGroup resourceGroup)
			{
				using (var workspaceAccess = this.OpenAccessibleScope())
				{
					// Has the edit manager bring this collection's indexes up to date before they
					// are searched.
					this.EditManager.UpdateIndexes(this);

					// Returns the first item indexed under the group, or default when none is;
					// only the first of possibly several matches is used.
					foreach (var item in this.resourceGroupIndex.FindAll(resourceGroup))
						return item;

					return default(TObject);
				}
			}

			#endregion

			#region Nested Types

			/// <summary>
			/// Tells the index how to key items. The handle is stored on each item and the key is
			/// the buffer's ResourceGroup. Keys match by reference, so two distinct ResourceGroup
			/// objects count as different keys. An item without a data buffer is keyed under null,
			/// which hashes to 0.
			/// </summary>
			private sealed class ResourceGroupIndexController : IBOKeyIndexController<ResourceGroup, TObject>
			{
				public static readonly ResourceGroupIndexController Instance = new ResourceGroupIndexController();

				/// <summary />
				public BOKeyIndex<ResourceGroup, TObject>.Handle GetHandle(TObject item) => item.resourceGroupIndexHandle;

				/// <summary />
				public void SetHandle(TObject item, BOKeyIndex<ResourceGroup, TObject>.Handle value) => item.resourceGroupIndexHandle = value;

				/// <summary />
				public ResourceGroup GetKey(TObject item) => (item.DataBuffer == null ? null : item.DataBuffer.ResourceGroup);

				/// <summary />
				public Int32 GetHashCode(ResourceGroup key) => ((key == null) ? 0 : key.GetHashCode());

				/// <summary />
				public Boolean Equals(ResourceGroup x, ResourceGroup y) => ReferenceEquals(x, y);
			}

			#endregion
		}

		/// <summary>
		/// Provides management of an individual <see cref="ResourceGroupAssignmentDefinition{TParent, TCollection, TObject, TData, TDataBuffer, TEditContext, TDerivativeResourceCollection, TDerivativeResource}"/> object.
		/// </summary>
		[BODescriptorType(typeof(Model.General.ResourceGroupAssignmentDefinition.Descriptor))]
		public abstract class BMObject : BusinessEntity<TParent, TCollection, TObject, TData, TDataBuffer, TEditContext>.BMObject, ICoreResourceGroupAssignmentDefinition, ILibraryReferenceContainer
		{
			/// <summary>
			/// Child collections owned by this item; both are cleared when the resource group
			/// changes with element processing on, and both are deleted and disposed with the item.
			/// </summary>
			internal ResourceGroupAssignmentBaseFilterItemCollection baseFilterItems;
			internal TDerivativeResourceCollection derivativeResources;

			// indexes:
			internal BOKeyIndex<ResourceGroup, TObject>.Handle resourceGroupIndexHandle;

			internal BMObject()
			{
			}

			/// <summary />
			protected abstract void UpdateDerivativeResourceContent(TData source);

			/// <summary />
			protected abstract void PushDerivativeResourceContent(TData target);

			/// <summary />
			protected abstract TimePeriod GetBaseFilterPeriod();

			#region Description

			/// <see cref="BusinessObject.UpdateIndexes()"/>
			internal override void UpdateIndexes()
			{
				base.UpdateIndexes();

				// After the base update, the parent collection re-keys this item, so a changed
				// ResourceGroup is what Find sees.
				this.parentCollection.UpdateIndexes((TObject)this);
			}

			#endregion

			#region Lifecycle

			/// <see cref="BusinessObject.IsLockable"/>
			protected sealed override Boolean IsLockable() => false;

			/// <see cref="BOObject.OnPreInitialize"/>
			protected override void OnPreInitialize()
			{
				base.OnPreInitialize();

				// Creates the base filter item collection before the rest of initialization runs.
				ResourceGroupAssignmentBaseFilterItemCollection.Initialize(ref this.baseFilterItems, this);
			}

			#endregion

			#region Content update

			/// <see cref="BusinessObject.UpdateContent(CoreDataBufferUnit)"/>
			protected sealed override void UpdateContent(TData source)
			{
				// A part whose flag is clear keeps its current content, so a record carrying only
				// Detail2 refreshes the base filter items and nothing else.
				if (source.dataFlags[FLAGS.Master])
					this.UpdateMasterContent(source);

				if (source.dataFlags[FLAGS.Detail2])
					this.baseFilterItems.UpdateContent(source.BaseFilterItems);

				if (source.dataFlags[FLAGS.Detail1])
					this.UpdateDerivativeResourceContent(source);
			}

			/// <see cref="BusinessObject.PushContent(CoreDataBufferUnit)"/>
			protected sealed override void PushContent(TData target)
			{
				// Mirror of UpdateContent: only the parts flagged on the target are written, in
				// the same order.
				if (target.dataFlags[FLAGS.Master])
					this.PushMasterContent(target);

				if (target.dataFlags[FLAGS.Detail2])
					target.BaseFilterItems = this.baseFilterItems.GetContent();

				if (target.dataFlags[FLAGS.Detail1])
					this.PushDerivativeResourceContent(target);
			}

			/// <see cref="BusinessObject.UpdateMasterContent(BOCoreDataRecord)"/>
			protected virtual void UpdateMasterContent(TData source)
			{
				// The id is resolved against the component's library, so the buffer holds an
				// object reference, which is what the index and MasterDataEquals compare by.
				this.dataBuffer.ResourceGroup = this.ComponentContext.Library.ResourceGroups.Resolve(source.ResourceGroupId);
				this.dataBuffer.BaseLevel = source.BaseLevel;
				// A record without FactorId yields a null Factor; only a present id is resolved
				// through the library entity manager.
				this.dataBuffer.Factor = (!source.FactorId.HasValue) ? null : this.LibraryEntityManager.Factor.Resolve(source.FactorId.Value);
			}

			/// <see cref="BusinessObject.PushMasterContent(BOCoreDataRecord)"/>
			protected virtual void PushMasterContent(TData target)
			{
				// ResourceGroup is dereferenced here, so any buffer pushed with the Master flag
				// must have a group set.
				target.ResourceGroupId = this.dataBuffer.ResourceGroup.Id;
				target.BaseLevel = this.dataBuffer.BaseLevel;
				// When Factor is null, FactorId is not assigned, so the target keeps whatever
				// FactorId it already held.
				if (this.dataBuffer.Factor != null) target.FactorId = this.dataBuffer.Factor.Id;
			}

			/// <see cref="BusinessObject.UpdateModificationFlags()"/>
			protected sealed override void UpdateModificationFlags()
			{
				// Only the Master flag is recomputed here, by comparing the working buffer with
				// the original; the detail flags are set when a child collection reports an edit.
				// Setting Factor back to its original object clears the Master flag again.
				this.editContext.SetModificationFlags(FLAGS.Master, !MasterDataEquals(this.dataBuffer, this.editContext.OriginalDataBuffer));
			}

			/// <see cref="BOObject.MasterDataEquals(CoreDataBufferUnit, CoreDataBufferUnit)"/>
			protected virtual Boolean MasterDataEquals(TDataBuffer x, TDataBuffer y)
			{
				// ResourceGroup and Factor compare by reference and BaseLevel by ordinal string
				// equality, so "hr" and "HR" count as different here even though
				// GetBaseAmountLevelInternal treats them alike.
				return
					ReferenceEquals(x.ResourceGroup, y.ResourceGroup) &&
					x.BaseLevel == y.BaseLevel &&
					ReferenceEquals(x.Factor, y.Factor);
			}

			#endregion

			#region Content change propagation

			/// <see cref="BusinessObject.IgnoreChildCollectionChanged()"/>
			protected override Boolean IgnoreChildCollectionChanged()
			{
				// Child collection changes are not propagated while this item is editing,
				// refreshing or already changing content.
				return (base.IgnoreChildCollectionChanged() || this.StateIsAnyOf(StateFlags.Editing | StateFlags.Refreshing | StateFlags.ContentChanging));
			}

			/// <see cref="BusinessObject.OnChildCollectionChanged(BusinessObjectCollection, CoreCollectionChangedEventArgs)"/>
			protected override void OnChildCollectionChanged(BusinessObjectCollection sender, CoreCollectionChangedEventArgs e)
			{
				// A change from a child that is still in an edit does not raise ContentChanged; a
				// change with no item, or from a finished item, does.
				if (e.Item == null || !((BusinessObject)e.Item).IsEditing())
					this.ContentChanged();
			}

			/// <see cref="BusinessObject.OnChildCollectionEdited(BusinessObjectCollection, BOCollectionEditEventArgs)"/>
			protected override void OnChildCollectionEdited(BusinessObjectCollection sender, BOCollectionEditEventArgs e)
			{
				// The edited collection is identified by reference. Base filter items set Detail2
				// and invalidate the Bases rules; derivative resources set Detail1 and invalidate
				// the Derivatives rules.
				if (ReferenceEquals(sender, this.baseFilterItems))
				{
					this.editContext.SetModificationFlags(FLAGS.Detail2, true);
					this.InvalidateRules(PropertyIds.Bases);
				}
				else if (ReferenceEquals(sender, this.derivativeResources))
				{
					this.editContext.SetModificationFlags(FLAGS.Detail1, true);
					this.InvalidateRules(PropertyIds.Derivatives);
				}
			}

			#endregion

			#region Child Content Management

			/// <see cref="BusinessObject.DeleteChildContent(IUndoContext)"/>
			protected override void DeleteChildContent(IUndoContext undoContext)
			{
				// Children are deleted under the same undo context before the base deletes this
				// item.
				CoreComponent.DeleteChildContent(this.baseFilterItems, undoContext);
				CoreComponent.DeleteChildContent(this.derivativeResources, undoContext);

				base.DeleteChildContent(undoContext);
			}

			/// <see cref="BusinessObject.DisposeChildContent()"/>
			protected override void DisposeChildContent()
			{
				// Both child collections are disposed before the base disposal runs.
				CoreComponent.Dispose(ref this.baseFilterItems);
				CoreComponent.Dispose(ref this.derivativeResources);

				base.DisposeChildContent();
			}

			#endregion

			#region Rules

			/// <see cref="BOObject.GetValidationRules()"/>
			protected override BOValidationRule[] GetValidationRules() => Rules.GetRules();

			#endregion

			#region Properties

			/// <summary />
			public String Name
			{
				get
				{
					// The name is read inside an accessible scope; subclasses change it through
					// GetNameCore, which GetComponentTitle also uses.
					using (var scope = this.OpenAccessibleScope())
					{
						return this.GetNameCore();
					}
				}
			}

			/// <summary />
			protected virtual String GetNameCore() => this.dataBuffer.ResourceGroup.GetNameOrDefault();

			/// <see cref="ComponentManager.GetComponentTitle()"/>
			protected override String GetComponentTitle() => this.GetNameCore();

			/// <see cref="IResourceGroupAssignmentDefinition.ResourceGroup"/>
			public ResourceGroup ResourceGroup
			{
				// Reads and writes go through the property descriptors rather than straight to the
				// data buffer.
				get => Properties.ResourceGroupProperty.GetDescriptor().GetValue(this);
				set => Properties.ResourceGroupProperty.GetDescriptor().SetValue(this, value);
			}

			/// <see cref="IResourceGroupAssignmentDefinition.BaseLevel"/>
			public String BaseLevel
			{
				get => Properties.BaseLevelProperty.GetDescriptor().GetValue(this);
				set => Properties.BaseLevelProperty.GetDescriptor().SetValue(this, value);
			}

			/// <see cref="IResourceGroupAssignmentDefinition.Factor"/>
			public Factor Factor
			{
				get => Properties.FactorProperty.GetDescriptor().GetValue(this);
				set => Properties.FactorProperty.GetDescriptor().SetValue(this, value);
			}

			/// <see cref="ICoreResourceGroupAssignmentDefinition.BaseFilterPeriod"/>
			public TimePeriod BaseFilterPeriod => GetBaseFilterPeriod();
			/// <see cref="IResourceGroupAssignmentDefinition.BaseFilterItems"/>
			public ResourceGroupAssignmentBaseFilterItemCollection BaseFilterItems
			{
				get
				{
					// Returns the live collection, not a copy, after the accessibility check under
					// a synchronization scope.
					using (var scope = this.OpenSynchronizationScope())
					{
						this.EnsureIsAccessible();

						return this.baseFilterItems;
					}
				}
			}

			public TDerivativeResourceCollection DerivativeResources
			{
				get
				{
					using (var scope = this.OpenSynchronizationScope())
					{
						this.EnsureIsAccessible();

						return this.derivativeResources;
					}
				}
			}

			/// <see cref="Data.ResourceGroupBaseLevel ICoreResourceGroupAssignmentDefinition.GetBaseAmountLevel()"/>
			Data.ResourceGroupBaseLevel ICoreResourceGroupAssignmentDefinition.GetBaseAmountLevel() => this.GetBaseAmountLevelInternal();

			/// <summary>
			/// Gets or sets a value indicating whether this <see cref="ResourceGroupAssignmentDefinition{TParent, TCollection, TObject, TData, TDataBuffer, TEditContext, TDerivativeResourceCollection, TDerivativeResource}"/> is processed.
			/// </summary>
			/// <value>
			///   <c>True</c> if processed; otherwise, <c>false</c>.
			/// </value>
			public Boolean ProcessElements
			{
				get
				{
					// Outside an edit the value is always true; inside one it comes from the edit
					// context, where the setter stores it. The setter requires an open edit.
					if (!this.IsEditing()) return true;

					return this.editContext.ProcessElements;
				}
				set
				{
					this.EnsureIsEditing();

					this.editContext.ProcessElements = value;
				}
			}

			/// <see cref="ICoreResourceGroupAssignmentDefinition.CalculationPriority"/>
			public Int32 CalculationPriority
			{
				get
				{
					// Autogroups placed before existing groups get 0, other autogroups get 2, and
					// every other definition gets 1, so by this number ordinary assignments fall
					// between the two autogroup placements.
					if ((object)this is Autogroup autogroup)
						return ((autogroup.dataBuffer.Position == Data.AutogroupPosition.BeforeExistingGroups) ? 0 : 2);
					else
						return 1;
				}
			}

			/// <see cref="ICoreResourceGroupAssignmentDefinition.CalculationOrder"/>
			public Int32 CalculationOrder => this.index;
			#endregion

			#region Methods

			/// <summary />
			public Data.ResourceGroupBaseLevel GetBaseAmountLevel()
			{
				// The public entry takes the synchronization scope and the accessibility check,
				// then delegates; the explicit interface member calls the internal method
				// directly, without either.
				using (var scope = this.OpenSynchronizationScope())
				{
					this.EnsureIsAccessible();

					return this.GetBaseAmountLevelInternal();
				}
			}

			/// <summary />
			internal Data.ResourceGroupBaseLevel GetBaseAmountLevelInternal()
			{
				// Maps the stored code to a base level. HR, EH and DD, in any case, give Units,
				// EquivalentHeads and DirectCost. Any other code is looked up among the burden
				// cost elements of the proposal's algorithm and gives a burden cost at that
				// element's position. A null level, a missing algorithm or an unmatched code gives
				// Undefined. For example, "dd" returns DirectCost.
				var level = this.dataBuffer.BaseLevel;
				if (level == null) return Data.ResourceGroupBaseLevel.Undefined;

				if (level.Equals("HR", StringComparison.OrdinalIgnoreCase))
					return Data.ResourceGroupBaseLevel.Units;

				if (level.Equals("EH", StringComparison.OrdinalIgnoreCase))
					return Data.ResourceGroupBaseLevel.EquivalentHeads;

				if (level.Equals("DD", StringComparison.OrdinalIgnoreCase))
					return Data.ResourceGroupBaseLevel.DirectCost;

				var burdenCost = this.ParentProposal.Algorithm?.BurdenCostElements.FindCode(level);
				if (burdenCost != null)
					return Data.ResourceGroupBaseLevel.BurdenCost(burdenCost.Position);

				return Data.ResourceGroupBaseLevel.Undefined;
			}

			/// <see cref="IResourceGroupAssignmentDefinition.Reconcile()"/>
			public void Reconcile()
			{
				// Reconcile runs as one edit and requires that no edit is already open. On any
				// exception the edit is cancelled and the exception rethrown, so the item is not
				// left inside an open edit.
				using (var scope = this.OpenSynchronizationScope())
				{
					this.EnsureIsAccessible();
					this.EnsureStateCondition(!this.IsEditing());

					this.BeginEdit();
					try
					{
						this.ReconcileCore();
						this.EndEdit();
					}
					catch
					{
						this.CancelEdit();
						throw;
					}
				}
			}

			private void ReconcileCore()
			{
				// Setting ProcessElements needs the edit that Reconcile opened, so this line must
				// follow BeginEdit. The group is then re-resolved, giving the table element the
				// children are matched against.
				this.ProcessElements = false;

				var element = this.dataBuffer.UpdateResourceGroup();
				this.InvalidateRules();

				this.ReconcileBaseFilterItems(element);
				this.ReconcileDerivativeResources(element);
			}

			private void ReconcileBaseFilterItems(CerTableElement element)
			{
				var items = this.baseFilterItems;

				// Pairs each existing item (Item1) with at most one source item (Item2); because
				// tuples is an array, Item2 can be assigned in place through the index.
				var tuples = ArrayHelper.Create<(ResourceGroupAssignmentBaseFilterItem, CerTableElementBaseFilterItem)>(items.Count);
				for (var i = 0; i < tuples.Length; i++)
					tuples[i].Item1 = items[i];

				var source = new DequeBuffer<CerTableElementBaseFilterItem>();

				// Each source item goes to the first existing item it matches. Take existing items
				// A and B and source items a1, x and a2, where a1 and a2 both match A. a1 pairs
				// with A. x matches nothing and is queued for insertion. a2 finds A already paired
				// and is dropped. B stays unpaired.
				foreach (var source0 in element.BaseFilterItems.items)
				{
					var index = tuples.FindIndex(item => (item.Item1.Matches(source0)));
					if (index < 0)
					{
						source.Add(source0);
						continue;
					}

					// A source item whose first match is already paired is skipped, even if a
					// later existing item would also match it.
					if (tuples[index].Item2 != null)
						continue;

					// First item that can be mapped to existing target item.
					tuples[index].Item2 = source0;
				}

				// Deleting left over target items of ReSetting are not found in source element base filter items.
				foreach (var tuple in tuples)
				{
					// Unpaired existing items are deleted first; in the example, B is removed
					// before A is refreshed and x is added.
					if (tuple.Item2 == null)
						tuple.Item1.Delete();
				}

				// Reset found target items of ReSetting with the found source element base filter items.
				foreach (var tuple in tuples)
				{
					var tuple0 = tuple;

					if (tuple0.Item2 == null)
						continue;

					// Existing items are opened for edit before their content is replaced; Update
					// then ends or cancels that edit.
					tuple0.Item1.BeginEdit();
					Update(tuple0.Item1, tuple0.Item2);
				}

				// Inserting left over source element base filter items.
				foreach (var source0 in source)
				{
					// Unmatched source items become new items; Update cancels a new item whose
					// only critical broken rule is a unique key rule.
					var target = items.AddNew();
					Update(target, source0);
				}
			}

			private void ReconcileDerivativeResources(CerTableElement element)
			{
				var items = this.derivativeResources;

				var tuples = ArrayHelper.Create<(IResourceGroupAssignmentDerivativeResourceDefinition, CerTableElementDerivativeElement)>(items.Count);
				for (var i = 0; i < tuples.Length; i++)
					tuples[i].Item1 = items[i];

				var source = new DequeBuffer<CerTableElementDerivativeElement>();

				// Same pairing as for base filter items, but only source elements with a Resource
				// take part. An element without one never creates an item and never keeps an
				// existing item from being deleted.
				foreach (var source0 in element.DerivativeElements.items.Where(item => (item.Resource != null)))
				{
					var index = tuples.FindIndex(item => (item.Item1.Matches(source0)));
					if (index < 0)
					{
						source.Add(source0);
						continue;
					}

					if (tuples[index].Item2 != null)
						continue;

					// First item that can be mapped to existing target item.
					tuples[index].Item2 = source0;
				}

				// Deleting left over target items of ReSetting are not found in source element base filter items
				foreach (var tuple in tuples)
				{
					if (tuple.Item2 == null)
						tuple.Item1.Delete();
				}

				// Reset found target items of ReSetting with the found source element base filter items.
				foreach (var tuple in tuples)
				{
					var tuple0 = tuple;

					if (tuple0.Item2 == null)
						continue;

					// As with base filter items, a paired derivative is opened for edit before
					// Update replaces its content.
					tuple0.Item1.BeginEdit();
					Update(tuple0.Item1, tuple0.Item2);
				}

				// Inserting left over source element base filter items.
				foreach (var source0 in source)
				{
					// Leftover derivative elements are added as new items through the same Update
					// path.
					var target = items.AddNew();
					Update(target, source0);
				}
			}

			#endregion

			#region Utilities ICoreResourceGroupAssignmentDefinition

			/// <see cref="ICoreResourceGroupAssignmentDefinition.SetResourceGroup(ResourceGroup)"/>
			void ICoreResourceGroupAssignmentDefinition.SetResourceGroup(ResourceGroup value) => this.SetResourceGroupCore(value);

			/// <summary />
			protected virtual void SetResourceGroupCore(ResourceGroup value)
			{
				// The original buffer is kept so it can be restored on failure; the change itself
				// is made on a clone inside a child transaction.
				var originalDataBuffer = this.dataBuffer;

				var transaction = this.editContext.BeginChildTransaction();
				try
				{
					// Working on a clone leaves the original buffer untouched until the
					// transaction commits.
					this.dataBuffer = (TDataBuffer)this.dataBuffer.Clone();
					this.dataBuffer.ResourceGroup = value;

					var element = this.dataBuffer.UpdateResourceGroup();

					// With element processing on, both child collections are cleared and rebuilt
					// from the new group's table element inside the edit client's default scope.
					// With it off, as Reconcile sets it, the children are left as they are.
					if (this.editContext.ProcessElements)
					{
						using (var scope = VALNOTEC.ProPricer.Model.General.EditClient.DefaultScope.Open(this.EditContext.EditClient))
						{
							this.DeleteDetails();
							this.AddDetails(element);
						}
					}

					transaction.Commit();
				}
				catch
				{
					// The reference check covers a failure in Clone itself, when there is no clone
					// to dispose.
					if (!ReferenceEquals(this.dataBuffer, originalDataBuffer))
					{
						this.dataBuffer.Dispose();
						this.dataBuffer = originalDataBuffer;
					}

					transaction.Rollback();

					throw;
				}
				finally
				{
					// Validation is invalidated whether the change committed or failed.
					this.ValidationManager.Invalidate();
				}
			}

			/// <see cref="ICoreResourceGroupAssignmentDefinition.GetTableElement(ResourceGroup)"/>
			CerTableElement ICoreResourceGroupAssignmentDefinition.GetTableElement(ResourceGroup group) => this.dataBuffer.GetTableElement(group);

			private void DeleteDetails()
			{
				// The null-conditional clears tolerate either collection being null.
				this.baseFilterItems?.Clear();
				this.derivativeResources?.Clear();
			}

			private void AddDetails(CerTableElement element)
			{
				// Derivative resources are added before base filter items, and again only elements
				// with a Resource produce an item.
				foreach (var item in element.DerivativeElements.items.Where(item => (item.Resource != null)))
				{
					var derivative = this.derivativeResources.AddNew();
					Update(derivative, item);
				}

				foreach (var item in element.BaseFilterItems.items)
				{
					var info = this.baseFilterItems.AddNew();
					Update(info, item);
				}
			}

			private static void Update(ResourceGroupAssignmentBaseFilterItem target, CerTableElementBaseFilterItem source)
			{
				// Copies the source into the target and finishes its edit; any exception cancels
				// the edit before rethrowing.
				try
				{
					target.UpdateContent(source);
					BMObject.EndUpdate(target);
				}
				catch
				{
					target.CancelEdit();

					throw;
				}
			}

			private static void Update(IResourceGroupAssignmentDerivativeResourceDefinition target, CerTableElementDerivativeElement source)
			{
				try
				{
					// ToCore gives access to UpdateContent on the derivative; otherwise this
					// overload works like the one for base filter items.
					target.ToCore().UpdateContent(source);
					BMObject.EndUpdate(target);
				}
				catch
				{
					target.CancelEdit();

					throw;
				}
			}

			private static void EndUpdate(IBusinessObject target)
			{
				// A new item whose only critical broken rule is a unique key rule has its edit
				// cancelled instead of ended. Every other case, including a new item with two
				// critical rules, goes to EndEdit.
				var brokenRules = target.BrokenRules.GetCritical();
				if (target.IsNew() && brokenRules.Count == 1)
				{
					if (brokenRules[0].Rule is Model.General.Rules.BOUniqueKeyRule)
					{
						target.CancelEdit();

						return;
					}
				}

				target.EndEdit();
			}

			#endregion

			#region Compatiblity Core Interfaces

			/// <summary>
			/// These explicit members expose the typed collections through the non-generic
			/// compatibility interfaces.
			/// </summary>
			IResourceGroupAssignmentDefinitionCollection<IResourceGroupAssignmentDefinition> IResourceGroupAssignmentDefinition.ParentCollection => this.parentCollection;

			IResourceGroupAssignmentDerivativeResourceDefinitionCollection<IResourceGroupAssignmentDerivativeResourceDefinition> IResourceGroupAssignmentDefinition.DerivativeResources => this.DerivativeResources;

			#endregion

			#region Replication

			void ILibraryReferenceContainer.ResolveReferences(ProposalLibraryReferenceResolver resolver)
			{
				// Resolves this item's own library references, then passes the resolver to each
				// child in either collection that implements ILibraryReferenceContainer.
				resolver.Resolve(this.dataBuffer.ResourceGroup);
				resolver.Resolve(this.dataBuffer.Factor);
				foreach (var item in this.baseFilterItems.items.AsType<ILibraryReferenceContainer>()) item.ResolveReferences(resolver);
				foreach (var item in this.derivativeResources.items.AsType<ILibraryReferenceContainer>()) item.ResolveReferences(resolver);
			}

			#endregion

			#region DataFlags

			/// <summary>
			/// Hides the base DataFlags type of the same name; the private constructor means it is
			/// never instantiated.
			/// </summary>
			internal new sealed class DataFlags : ResourceGroupAssignmentDefinition.DataFlags
			{
				private DataFlags()
				{
				}
			}

			#endregion

			#region Descriptor

			/// <summary>
			/// Hides the base Descriptor type so the name resolves to this nested class inside the
			/// generic type.
			/// </summary>
			internal new class Descriptor : ResourceGroupAssignmentDefinition.Descriptor
			{
				public Descriptor()
				{
				}
			}

			#endregion

			#region Rules

			/// <summary />
			public new abstract class Rules : ResourceGroupAssignmentDefinition.Rules
			{
				/// <summary>
				/// Internal constructor limits derivation of Rules to this assembly.
				/// </summary>
				internal Rules()
				{
				}
			}

			#endregion

			#region Properties

			/// <summary />
			public new abstract class Properties : ResourceGroupAssignmentDefinition.Properties
			{
				/// <summary>
				/// Internal constructor limits derivation of Properties to this assembly.
				/// </summary>
				internal Properties()
				{
				}
			}

			#endregion
		}
	}
	#endregion
}
