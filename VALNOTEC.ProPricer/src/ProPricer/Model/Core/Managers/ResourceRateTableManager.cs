/*
 * Presents the direct, composite and TM rate tables of a Library as one IResourceRateTable manager
 * by delegating to three sub-managers. The sub-managers are obtained from the parent
 * LibraryEntityManager and cached in fields. Listing, finding and resolving visit them in the
 * order direct, composite, TM and return the first hit. The Library's collection is initialized
 * with this manager.
 */
using System.Collections.Generic;
using System.Linq;

using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	internal sealed class ResourceRateTableManager: BOManager<Library, ResourceRateTableCollection, IResourceRateTable>
	{
		#region Sub-Managers
		CompositeRateTableManager compositeRateTableManager;
		DirectRateTableManager directRateTableManager;
		TMRateTableManager tMRateTableManager;
		#endregion

		#region Sub-Managers
		/// <summary>
		/// Each getter hands its cache field by ref to the parent manager's GetSubManager, which
		/// can assign it there, rather than using this manager's own GetSubManager.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		internal CompositeRateTableManager CompositeRateTable { [System.Diagnostics.DebuggerStepThrough] get { return this.ParentManager.GetSubManager<CompositeRateTableManager>(ref this.compositeRateTableManager); } }
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		internal DirectRateTableManager DirectRateTable { [System.Diagnostics.DebuggerStepThrough] get { return this.ParentManager.GetSubManager<DirectRateTableManager>(ref this.directRateTableManager); } }
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		internal TMRateTableManager TMRateTable { [System.Diagnostics.DebuggerStepThrough] get { return this.ParentManager.GetSubManager<TMRateTableManager>(ref this.tMRateTableManager); } }
		#endregion

		#region Constructor(s)
		ResourceRateTableManager() {}
		#endregion

		#region Properties
		/// <summary>
		/// Explicit cast: a parent manager that is not a LibraryEntityManager makes this throw
		/// InvalidCastException, and the sub-manager properties above depend on it.
		/// </summary>
		internal new LibraryEntityManager ParentManager { [System.Diagnostics.DebuggerStepThrough] get { return (LibraryEntityManager)base.ParentManager; } }
		#endregion

		#region Methods
		internal override IEnumerable<IResourceRateTable> GetItems()
		{
			// Builds the chain from the fields and skips any sub-manager not yet obtained. With
			// only composite and TM present, Concat(null, null) gives null, the next step gives
			// the composite items, and the last step appends the TM items. If all three are null,
			// the empty sequence is returned.
			return Concat(Concat(Concat((IEnumerable<IResourceRateTable>)null, this.directRateTableManager), this.compositeRateTableManager), this.tMRateTableManager) ?? Enumerable.Empty<IResourceRateTable>();
		}
		static IEnumerable<IResourceRateTable> Concat<T>(IEnumerable<IResourceRateTable> target, BOManager<T> source)
			where T: class, IResourceRateTable
		{
			// A null target means nothing has been gathered yet, so the source's items start the
			// chain instead of being appended.
			if (source != null)
				return target != null ? target.Concat(source.GetItems()) : source.GetItems();
			else
				return target;  
		}
		#endregion


		#region Abstraction Implementation
		protected override  ResourceRateTableCollection GetCollectionValue(Library parent)
		{
			return parent.resourceRateTables;
		}
		protected override void SetCollectionValue(Library parent, ResourceRateTableCollection value)
		{
			parent.resourceRateTables = value;
		}
		protected override void InitializeCollection(ResourceRateTableCollection target, Library parent)
		{
			target.Initialize(parent, this);
		}
		#endregion

		#region Custom Finder
		/// <summary>
		/// Reads the fields rather than the properties, so only sub-managers already obtained are
		/// searched and a lookup creates none.
		/// </summary>
		internal override IResourceRateTable FindCore(EntityId id)
		{
			if (this.directRateTableManager != null)
			{
				DirectRateTable item = this.directRateTableManager.FindCore(id);
				if (item != null)
					return item;
			}
			if (this.compositeRateTableManager != null)
			{
				CompositeRateTable item = this.compositeRateTableManager.FindCore(id);
				if (item != null)
					return item;
			}
			if (this.tMRateTableManager != null)
			{
				TMRateTable item = this.tMRateTableManager.FindCore(id);
				if (item != null)
					return item;
			}
			return null;
		}
		protected override IResourceRateTable TryResolve(EntityId id)
		{
			// Unlike FindCore, this goes through the properties, so each sub-manager it reaches
			// can be obtained on demand; the first non-null result wins.
			var item = this.DirectRateTable.TryResolve(id, true);
			if (item != null)
				return item;
			else
			{
				var compositeRateTable = this.CompositeRateTable.TryResolve(id, true);
				if (compositeRateTable != null)
					return compositeRateTable;
				else
				{
					var tmRateTable = this.TMRateTable.TryResolve(id, true);  
					if (tmRateTable != null)
						return tmRateTable;
				}
			}
			return null;
		}
		#endregion
	}
}
