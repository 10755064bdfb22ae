namespace VALNOTEC.ProPricer.Model {
	using System;
	using System.Collections.Generic;
	using VALNOTEC.ProPricer.Data;
	using VALNOTEC.ProPricer.Model.Core;
	using VALNOTEC.ProPricer.Model.General;
	
	
	public sealed class FormulaAssignmentResourceCollection : Core.EntityModels.BusinessEntity<FormulaAssignment, FormulaAssignmentResourceCollection, FormulaAssignmentResource, Data.Core.DTO.FormulaAssignmentResourceData, Core.DataBuffers.FormulaAssignmentResourceDataBuffer, Core.EditContexts.FormulaAssignmentResourceEditContext>.BMCollection {
		
		internal Core.BOKeyIndex<Core.DataBuffers.ResourceAssignmentIdentityBuffer, FormulaAssignmentResource> identityIndex;
		
		private FormulaAssignmentResourceCollection() {
		}
		
		protected override void EnsureCanModifyCore() {
			base.EnsureCanModifyCore();
			// Changes to the collection are allowed only while the owning formula assignment is
			// being edited, on top of the base class's own checks.
			Parent.EnsureIsEditing();
		}
		
		protected override void CoreInitializeItemStorage(int capacity) {
			base.CoreInitializeItemStorage(capacity);
			// The index is created together with the item storage, so every later add, remove or
			// clear can rely on it existing.
			identityIndex = new Core.BOKeyIndex<Core.DataBuffers.ResourceAssignmentIdentityBuffer, FormulaAssignmentResource>(IdentityIndexController.Instance);
		}
		
		protected override void CoreClearItemStorage() {
			base.CoreClearItemStorage();
			// The index is cleared along with the storage so it never holds items that are no
			// longer in the collection.
			identityIndex.Clear();
		}
		
		protected override void CoreDisposeItemStorage() {
			base.CoreDisposeItemStorage();
			// Disposing storage also releases the index's capacity, not just its entries.
			identityIndex.TrimToZero();
		}
		
		protected override void CoreAddItem(FormulaAssignmentResource item) {
			base.CoreAddItem(item);
			// Each item is added to the base storage first and then to the index; both must change
			// together or Find will miss or return stale items.
			identityIndex.Add(item);
		}
		
		protected override void CoreRemoveItem(FormulaAssignmentResource item) {
			base.CoreRemoveItem(item);
			// Removal mirrors add so the index and the storage always hold the same items.
			identityIndex.Remove(item);
		}
		
		/// <summary>
		/// Locates a resource assignment which has the specified identity coordinates.
		/// </summary>
		/// <param name="resource">The resource whose assignment is being located.</param>
		/// <param name="resourceFields">The resource field values.</param>
		/// <param name="resourceAssignmentFields">The resource assignment field values.</param>
		/// <param name="burdenPool">The burden pool.</param>
		/// <param name="rateBand">The rate band.</param>
		/// <param name="currency">The currency.</param>
		/// <param name="calendar">The calendar.</param>
		/// <returns>The matching resource assignment, or <c>null</c> if not found.</returns>
		public FormulaAssignmentResource Find(General.IBaseResource resource, Func<General.IResourceFieldDefinition, General.IResourceFieldStandardValue> resourceFields, Func<General.IResourceFieldDefinition, General.IResourceFieldStandardValue> resourceAssignmentFields, BurdenPool burdenPool, RateBand rateBand, Currency currency = null, AccountingCalendar calendar = null) {
			using (Workspace.SynchronizationScope requestScope = OpenAccessibleScope()) {
				// Pending edits may have changed identities without the index knowing yet; the
				// index is brought up to date before searching, but only while an edit is open.
				if (IsEditing())
					EditManager.UpdateIndexes(this);
				
				// Without an actual band rate table, rate bands are not part of an assignment's
				// identity, so the requested band is dropped before the key is built; otherwise a
				// lookup with a band would never match.
				if (ParentProposal.ActualBandRateTable == null)
					rateBand = null;
				
				Core.DataBuffers.ResourceAssignmentIdentityBuffer.Key key = new Core.DataBuffers.ResourceAssignmentIdentityBuffer.Key(ParentProposal, resource, resourceFields, resourceAssignmentFields, burdenPool, rateBand, currency, calendar);
				int hashCode = key.GetHashCode();
				
				foreach (FormulaAssignmentResource item in identityIndex.FindAllByHashCode(hashCode)) {
					// Identity keys are matched by hash first and then by full equality, so two
					// assignments whose identities collide on hash are still told apart here.
					if (key.Equals(item.DataBuffer.ResourceAssignmentInfo.Identity))
						return item;
				}
				
				return null;
			}
		}
		
		/// <summary>
		/// Ties the identity index to each assignment's stored handle and identity, so entries can
		/// be found and removed without a search.
		/// </summary>
		private sealed class IdentityIndexController : Core.IBOKeyIndexController<Core.DataBuffers.ResourceAssignmentIdentityBuffer, FormulaAssignmentResource> {
			
			/// <summary>
			/// Default singleton controller instance.
			/// </summary>
			public static readonly IdentityIndexController Instance = new IdentityIndexController();
			
			/// <summary>
			/// Prevents a default instance of the <see cref="IdentityIndexController"/> class from being created.
			/// </summary>
			private IdentityIndexController() {
			}
			
			/// <summary>
			/// Gets the handle given the item.
			/// </summary>
			/// <param name="item">The item.</param>
			/// <returns>The handle used to link with this <see cref="Core.BOKeyIndex{TKey, TItem}"/>.</returns>
			public Core.BOKeyIndex<Core.DataBuffers.ResourceAssignmentIdentityBuffer, FormulaAssignmentResource>.Handle GetHandle(FormulaAssignmentResource item) {
				return item.identityIndexHandle;
			}
			
			/// <summary>
			/// Sets the given handle into the given item.
			/// </summary>
			/// <param name="item">The item.</param>
			/// <param name="value">The value.</param>
			public void SetHandle(FormulaAssignmentResource item, Core.BOKeyIndex<Core.DataBuffers.ResourceAssignmentIdentityBuffer, FormulaAssignmentResource>.Handle value) {
				item.identityIndexHandle = value;
			}
			
			/// <summary>
			/// Gets the index key under which the given item is located.
			/// </summary>
			/// <param name="item">The item.</param>
			/// <returns>The key.</returns>
			public Core.DataBuffers.ResourceAssignmentIdentityBuffer GetKey(FormulaAssignmentResource item) {
				// An item without a data buffer is indexed under the default identity.
				return item.DataBuffer == null ? default(Core.DataBuffers.ResourceAssignmentIdentityBuffer) : item.DataBuffer.ResourceAssignmentInfo.Identity;
			}
			
			/// <summary>
			/// Gets the hash of the given key.
			/// </summary>
			/// <param name="key">The key.</param>
			/// <returns>The hash.</returns>
			/// <remarks>
			/// For values to be comparable, comparing implementations must produce an identical sequence of
			/// hash codes when passed the same values.
			/// If <see cref="Equals" />(x, y) then <see cref="GetHashCode" />(x) must be equal to <see cref="GetHashCode" />(y).
			/// However, if <see cref="GetHashCode" />(x) equals <see cref="GetHashCode" />(y), it does not mean that
			/// <see cref="Equals" />(x, y) is true, due to potential hash collisions.
			/// </remarks>
			public int GetHashCode(Core.DataBuffers.ResourceAssignmentIdentityBuffer key) {
				return key.GetHashCode();
			}
			
			/// <summary>
			/// Determines whether the specified keys are equal.
			/// </summary>
			/// <param name="x">The first key.</param>
			/// <param name="y">The second key.</param>
			/// <returns><c>true</c> if the specified keys are equal; otherwise, <c>false</c>.</returns>
			public bool Equals(Core.DataBuffers.ResourceAssignmentIdentityBuffer x, Core.DataBuffers.ResourceAssignmentIdentityBuffer y) {
				// Currencies are compared by their actual value, and the hash must stay consistent
				// with this rule for the index to find items.
				return x.Equals(y, Core.DataBuffers.CurrencyComparison.ActualValue);
			}
		}
	}
	
	public sealed class FormulaAssignmentJustification : Core.EntityModels.NotesWithAttachments<FormulaAssignment, FormulaAssignmentJustification>, Core.ICopyProcessor<FormulaAssignmentJustification, Operations.CopyOptions>, Operations.ICopyable<FormulaAssignmentJustification> {
		
		/// <summary>
		/// Prevents a default instance of the <see cref="FormulaAssignmentJustification"/> class from being created.
		/// </summary>
		internal FormulaAssignmentJustification() {
		}
		
		/// <summary>
		/// Builds up an update command for this LOB entity.
		/// </summary>
		/// <param name="data">The data.</param>
		/// <returns>
		/// The constructed command.
		/// </returns>
		internal override global::VALNOTEC.ProPricer.Data.Core.Modification GetUpdateCommand(global::VALNOTEC.ProPricer.Data.Core.DTO.NotesWithAttachmentsData data) {
			return new global::VALNOTEC.ProPricer.Data.Core.Modification.NotesWithAttachmentsUpdate<FormulaAssignmentJustification, FormulaAssignment, global::VALNOTEC.ProPricer.Data.Core.DTO.FormulaAssignmentData>(this.id, data);
		}
		
		/// <summary>
		/// Gets the LOB category of this LOB entity.
		/// </summary>
		/// <returns>
		/// The category.
		/// </returns>
		internal override global::VALNOTEC.ProPricer.Data.LobCategory GetLobCategory() {
			return global::VALNOTEC.ProPricer.Data.LobCategory.FormulaJustification;
		}
		
		/// <summary>
		/// Copies the configuration of this instance to another instance, using the default copy options.
		/// </summary>
		/// <param name="target">The target instance to which the configuration should be copied.</param>
		public void CopyTo(FormulaAssignmentJustification target) {
			this.DoCopyTo(target, Operations.CopyOptions.Default);
		}
		
		/// <summary>
		/// Copies the configuration of this instance to another instance, using the specified copy options.
		/// </summary>
		/// <param name="target">The target instance to which the configuration should be copied.</param>
		/// <param name="options">The copy options.</param>
		public void CopyTo(FormulaAssignmentJustification target, Operations.CopyOptions options) {
			this.DoCopyTo(target, options);
		}
		
		void Core.ICopyProcessor<FormulaAssignmentJustification, Operations.CopyOptions>.CopyTo(FormulaAssignmentJustification target, Operations.CopyOptions options) {
			// A copy without content options leaves the target untouched.
			if (options.Content == false)
				return;
			
			// Source and target must belong to the context of the running task copy operation
			// before any content moves.
			Operations.CopyUtils.EnsureCorrectContext(target.editContext.GetService<Operations.TaskCopyOperation>(), this, target);
			
			global::VALNOTEC.ProPricer.Data.Core.DTO.NotesWithAttachmentsData data = ExportContent();
			// Attachments in the exported data are prepared as a copy before import, so the target
			// gets its own attachments rather than sharing the source's.
			data.Attachments.InitializeCopy();
			// Content is imported with no extra data flags.
			target.ImportContent(data, global::VALNOTEC.ProPricer.Data.Core.CoreDataFlags.None);
		}
	}
	
	public sealed class ResourceGroupAssignmentCollection : Core.EntityModels.ResourceGroupAssignmentDefinition<Task, ResourceGroupAssignmentCollection, ResourceGroupAssignment, global::VALNOTEC.ProPricer.Data.Core.DTO.ResourceGroupAssignmentData, Core.DataBuffers.ResourceGroupAssignmentDataBuffer, Core.EditContexts.ResourceGroupAssignmentDefinitionEditContext<Core.DataBuffers.ResourceGroupAssignmentDataBuffer>, ResourceGroupAssignmentDerivativeResourceCollection, ResourceGroupAssignmentDerivativeResource>.BMCollection, General.IResourceGroupAssignmentCollection<ResourceGroupAssignment> {
		
		internal Core.BOKeyIndex<string, ResourceGroupAssignment> nameIndex;
		
		private ResourceGroupAssignmentCollection() {
		}
		
		protected override void CoreInitializeItemStorage(int capacity) {
			base.CoreInitializeItemStorage(capacity);
			nameIndex = new Core.BOKeyIndex<string, ResourceGroupAssignment>(NameIndexController.Instance);
		}
		
		protected override void CoreClearItemStorage() {
			base.CoreClearItemStorage();
			nameIndex.Clear();
		}
		
		protected override void CoreDisposeItemStorage() {
			base.CoreDisposeItemStorage();
			nameIndex.TrimToZero();
		}
		
		protected override void CoreAddItem(ResourceGroupAssignment item) {
			base.CoreAddItem(item);
			nameIndex.Add(item);
		}
		
		protected override void CoreRemoveItem(ResourceGroupAssignment item) {
			base.CoreRemoveItem(item);
			nameIndex.Remove(item);
		}
		
		internal new Core.Managers.ResourceGroupAssignmentManager Manager {
			get {
				return (Core.Managers.ResourceGroupAssignmentManager) base.Manager;
			}
		}
		
		protected override bool IsReadOnlyCore() {
			// Without a direct rate table the collection is read-only, whatever the base class
			// says.
			return ParentProposal.DirectRateTable == null || base.IsReadOnlyCore();
		}
		
		/// <summary>
		/// Finds a resource group assignment with the specified name.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <returns>The matching resource group assignment, or <c>null</c> if not found.</returns>
		public ResourceGroupAssignment Find(string name) {
			using (Workspace.SynchronizationScope requestScope = OpenAccessibleScope()) {
				// Unlike the identity lookup, the index is always brought up to date here, whether
				// or not an edit is open.
				EditManager.UpdateIndexes(this);
				
				// Names compare without regard to case, so "Labor" and "LABOR" find the same
				// entry; when several entries share a name, the first one the index yields is
				// returned.
				foreach (ResourceGroupAssignment item in nameIndex.FindAll(name))
					return item;
				
				return null;
			}
		}
		
		protected override void OnChanged(General.CoreCollectionChangedEventArgs e) {
			// The parent's own resource group assignment collection is told of the change first,
			// if it exists, before this collection raises its own event.
			Parent.resourceGroupAssignments?.RaiseOnChanged(e, false);
			
			base.OnChanged(e);
		}
		
		/// <summary>
		/// Keys the index by assignment name, compared without regard to case.
		/// </summary>
		private sealed class NameIndexController : Core.IBOKeyIndexController<string, ResourceGroupAssignment> {
			
			/// <summary>
			/// Default singleton controller instance.
			/// </summary>
			public static readonly NameIndexController Instance = new NameIndexController();
			
			/// <summary>
			/// The key comparer.
			/// </summary>
			private static readonly IEqualityComparer<string> KeyComparer = StringComparer.OrdinalIgnoreCase;
			
			/// <summary>
			/// Prevents a default instance of the <see cref="NameIndexController"/> class from being created.
			/// </summary>
			private NameIndexController() {
			}
			
			/// <summary>
			/// Gets the handle given the item.
			/// </summary>
			/// <param name="item">The item.</param>
			/// <returns>The handle used to link with this <see cref="Core.BOKeyIndex{TKey, TItem}"/>.</returns>
			public Core.BOKeyIndex<string, ResourceGroupAssignment>.Handle GetHandle(ResourceGroupAssignment item) {
				return item.nameIndexHandle;
			}
			
			/// <summary>
			/// Sets the given handle into the given item.
			/// </summary>
			/// <param name="item">The item.</param>
			/// <param name="value">The value.</param>
			public void SetHandle(ResourceGroupAssignment item, Core.BOKeyIndex<string, ResourceGroupAssignment>.Handle value) {
				item.nameIndexHandle = value;
			}
			
			/// <summary>
			/// Gets the index key under which the given item is located.
			/// </summary>
			/// <param name="item">The item.</param>
			/// <returns>The key.</returns>
			public string GetKey(ResourceGroupAssignment item) {
				// An item without a data buffer is indexed under a null name.
				return item.DataBuffer == null ? null : item.DataBuffer.Name;
			}
			
			/// <summary>
			/// Gets the hash of the given key.
			/// </summary>
			/// <param name="key">The key.</param>
			/// <returns>The hash.</returns>
			/// <remarks>
			/// For values to be comparable, comparing implementations must produce an identical sequence of
			/// hash codes when passed the same values.
			/// If <see cref="Equals" />(x, y) then <see cref="GetHashCode" />(x) must be equal to <see cref="GetHashCode" />(y).
			/// However, if <see cref="GetHashCode" />(x) equals <see cref="GetHashCode" />(y), it does not mean that
			/// <see cref="Equals" />(x, y) is true, due to potential hash collisions.
			/// </remarks>
			public int GetHashCode(string key) {
				// A null name hashes to zero, so items whose data buffer is gone all share one
				// bucket with any other null-named items.
				return key == null ? default(int) : KeyComparer.GetHashCode(key);
			}
			
			/// <summary>
			/// Determines whether the specified keys are equal.
			/// </summary>
			/// <param name="x">The first key.</param>
			/// <param name="y">The second key.</param>
			/// <returns><c>true</c> if the specified keys are equal; otherwise, <c>false</c>.</returns>
			public bool Equals(string x, string y) {
				return KeyComparer.Equals(x, y);
			}
		}
	}
}
