/*
 * Base for each entity item: an instance is bound to its parent collection when it is created, and
 * it sends index updates, child-content handling and data pulls to that collection's manager.
 * While it initializes from data, it sits on the manager's loading chain, so lookups for its id
 * made during initialization find it. The primary-key index chains items through NextNode. Create,
 * update and delete commands and lock keys are all built from the item's id.
 */
using System;
using System.Diagnostics;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.EntityModels {
	partial class BusinessEntity<TParent, TCollection, TObject, TData, TDataBuffer, TEditContext> {
		public abstract class BMObject : BusinessEntity<TData, TDataBuffer, TEditContext>,
				IBOPrimaryKeyNode<TObject>, IIdProvider, IIdProvider<EntityId>, IParentProvider<TParent> {
			internal static new ModelDescriptor Model {
				get {
					return EntityDescriptor<TObject>.Descriptor.EntityModel;
				}
			}

			internal BMObject() {
			}

			/// <summary>
			/// parentCollection is set before OnPreInitialize, so the hooks and the later manager
			/// calls can already reach the collection and its manager.
			/// </summary>
			internal static TObject CreateInstance(TCollection parentCollection) {
				var item = DefaultFactory<TObject>.CreateInstance();
				item.parentCollection = parentCollection;
				item.OnPreInitialize();
				return item;
			}

			/// <summary>
			/// The item is pushed onto the manager's loading chain for the whole of initialization
			/// and popped in finally, so the chain is restored even when initialization throws.
			/// </summary>
			protected override void OnInitialize(TData content) {
				parentCollection.Manager.BeginLoad((TObject) this);
				try {
					base.OnInitialize(content);
				} finally {
					parentCollection.Manager.EndLoad((TObject) this);
				}
			}

			protected override void OnInitializeNew() {
				base.OnInitializeNew();
				parentCollection.Manager.OnInitializeNew((TObject) this);
			}

			public static BODescriptor GetDescriptor() {
				return BODescriptor.GetDescriptor<TObject>();
			}

			protected sealed override BODescriptor GetComponentDescriptor() {
				return GetDescriptor();
			}

			#region IBOPrimaryKeyNode Members

			/// <summary>
			/// Storage for the link the primary-key index uses to chain nodes; the index reads and
			/// writes it through this interface.
			/// </summary>
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			TObject IBOPrimaryKeyNode<TObject>.NextNode {
				get {
					return primaryKeyNode_NextNode;
				}
				set {
					primaryKeyNode_NextNode = value;
				}
			}

			#endregion IBOPrimaryKeyNode Members

			internal override void UpdateIndexes() {
				base.UpdateIndexes();
				parentCollection.Manager.UpdateIndexes((TObject) this);
			}

			private TObject primaryKeyNode_NextNode;

			protected TCollection parentCollection;

			public TCollection ParentCollection {
				get {
					return parentCollection;
				}
			}

			protected sealed override CoreCollection GetParentCollection() {
				return parentCollection;
			}

			public TParent Parent {
				get {
					return ParentEntity;
				}
			}

			internal TParent ParentEntity {
				get {
					return ParentCollection.ParentEntity;
				}
			}

			/// <summary>
			/// Sub-entities include the parent entity's id in the create command; other entity
			/// types are created by id and data alone.
			/// </summary>
			internal override Modification GetCreateCommand(TData data) {
				if (EntityDescriptor<TObject>.Descriptor.EntityType == EntityType.SubEntity)
					return Modification.CreateEntity<TObject, TData>(Id, data, parentCollection.ParentEntity.Id);
				return Modification.CreateEntity<TObject, TData>(Id, data);
			}

			internal override Modification GetUpdateCommand(TData data) {
				return Modification.UpdateEntity<TObject, TData>(Id, data);
			}

			internal override Modification GetDeleteCommand() {
				return Modification.DeleteEntity<TObject, TData>(Id);
			}

			protected sealed override TData PullContent(CoreDataFlags flags) {
				return parentCollection.Manager.PullItemData(Id, flags);
			}

			/// <summary>
			/// The manager's handling, such as deleting a hierarchical sub-collection, runs before
			/// the base class handles the item's own child content.
			/// </summary>
			protected override void DeleteChildContent(IUndoContext undoContext) {
				parentCollection.Manager.DeleteChildContent((TObject) this, undoContext);
				base.DeleteChildContent(undoContext);
			}

			internal override void UnloadContent() {
				parentCollection.Manager.UnloadChildContent((TObject) this);
				base.UnloadContent();
			}

			protected override void DisposeChildContent() {
				parentCollection.Manager.DisposeChildContent((TObject) this);
				base.DisposeChildContent();
			}

			internal sealed override CoreDataFlags SupportedDataFlags {
				get {
					return Model.SupportedDataFlags;
				}
			}

			protected override bool IsLockable() {
				return Model.ObjectIsLockable;
			}

			/// <summary>
			/// Unlike the collection's key, which is built from the parent's id, this key is built
			/// from the item's own id, so each item locks separately.
			/// </summary>
			protected override LockKey GetLockKey() {
				return LockKey.Create<TObject>((Guid)id, null);
			}
		}
	}
}
