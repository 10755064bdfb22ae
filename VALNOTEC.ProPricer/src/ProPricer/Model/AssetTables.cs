/*
 * Models an asset rate table in a Library that holds two child collections loaded on demand:
 * distributions, tracked by the Detail1 data flag, and burden pool overrides, tracked by Detail2.
 * Each property getter opens a synchronization scope, checks access and loads only its own detail
 * on first use. UpdateContent and PushContent move each collection between the DTO and the model
 * only when that detail's flag is set on the DTO. Edits mark the matching flag as modified, and
 * unloading or disposing clears the flags. Copying goes through DoCopyTo, which calls back into
 * the explicit ICopyProcessor method.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Operations;

namespace VALNOTEC.ProPricer.Model
{
	public sealed class AssetTableCollection : RateTable<Library, AssetTableCollection, AssetTable, AssetTableData, AssetTableDataBuffer, BOEditContext<AssetTableDataBuffer>>.BMCollection
	{
		private AssetTableCollection()
		{
		}
	}

	public sealed class AssetTable : RateTable<Library, AssetTableCollection, AssetTable, AssetTableData, AssetTableDataBuffer, BOEditContext<AssetTableDataBuffer>>.BMObject, ICopyProcessor<AssetTable, CopyOptions>, ICopyable<AssetTable>
	{
		internal sealed class DataFlags : RateTable<Library, AssetTableCollection, AssetTable, AssetTableData, AssetTableDataBuffer, BOEditContext<AssetTableDataBuffer>>.BMObject.DataFlags
		{
			/// <summary>
			/// Distributions map to Detail1. UpdateContent, PushContent, OnChildCollectionEdited
			/// and the dispose paths test Detail1 directly, so changing this mapping means changing
			/// them too.
			/// </summary>
			internal new const CoreDataFlags Distributions = CoreDataFlags.Detail1;

			internal new const CoreDataFlags BurdenPoolOverrides = CoreDataFlags.Detail2;

			/// <summary>
			/// Hides the base All so that it covers the master data, the access tags and both
			/// details.
			/// </summary>
			internal new const CoreDataFlags All = CoreDataFlags.Master | CoreDataFlags.AccessTags | CoreDataFlags.Detail1 | CoreDataFlags.Detail2;

			private DataFlags()
			{
			}
		}

		private AssetDistributionCollection distributions;

		private AssetBurdenPoolOverrideCollection burdenPoolOverrides;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public AssetDistributionCollection Distributions
		{
			[DebuggerStepThrough]
			get
			{
				using (this.OpenSynchronizationScope())
				{
					EnsureIsAccessible();
					// The check and the load run inside the synchronization scope. If
					// CanLoadContent is false, nothing is loaded and the field is returned as it
					// is, which may be null.
					if (distributions == null && CanLoadContent())
					{
						LoadContent(DataFlags.Distributions);
					}
					return distributions;
				}
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public AssetBurdenPoolOverrideCollection BurdenPoolOverrides
		{
			[DebuggerStepThrough]
			get
			{
				using (this.OpenSynchronizationScope())
				{
					EnsureIsAccessible();
					if (burdenPoolOverrides == null && CanLoadContent())
					{
						LoadContent(DataFlags.BurdenPoolOverrides);
					}
					return burdenPoolOverrides;
				}
			}
		}

		public override FolderCategory ParentFolderType => FolderCategory.AssetTable;

		private AssetTable()
		{
		}

		/// <summary>
		/// A new table gets its collections created at once, so the getters find them non-null and
		/// never try to load them.
		/// </summary>
		protected override void OnInitializeNew()
		{
			base.OnInitializeNew();
			AssetDistributionCollection.Initialize(ref distributions, this);
			AssetBurdenPoolOverrideCollection.Initialize(ref burdenPoolOverrides, this);
		}

		protected override TimeUnit GetDefaultTimescale()
		{
			return TimeUnit.Year;
		}

		protected override void UpdateContent(AssetTableData source)
		{
			base.UpdateContent(source);
			// The distributions are replaced only when the source carries Detail1. Otherwise the
			// current collection is kept, so a DTO that holds only master data leaves the details
			// alone.
			if (source.GetDataFlags(CoreDataFlags.Detail1))
			{
				AssetDistributionCollection.InitializeOrUpdate(ref distributions, this, source.Distributions);
			}
			if (source.GetDataFlags(CoreDataFlags.Detail2))
			{
				AssetBurdenPoolOverrideCollection.InitializeOrUpdate(ref burdenPoolOverrides, this, source.BurdenPoolOverrides);
			}
		}

		protected override void PushContent(AssetTableData target)
		{
			base.PushContent(target);
			if (target.GetDataFlags(CoreDataFlags.Detail1))
			{
				// Reading through the property rather than the field means that an unloaded detail
				// is loaded before GetContent is called.
				target.Distributions = Distributions.GetContent();
			}
			if (target.GetDataFlags(CoreDataFlags.Detail2))
			{
				target.BurdenPoolOverrides = BurdenPoolOverrides.GetContent();
			}
		}

		protected override void OnChildCollectionEdited(BusinessObjectCollection sender, BOCollectionEditEventArgs e)
		{
			// Any sender that is not the distributions collection is treated as the burden pool
			// overrides and marks Detail2 as modified.
			editContext.SetModificationFlags(((object)sender == distributions) ? CoreDataFlags.Detail1 : CoreDataFlags.Detail2, value: true);
			base.OnChildCollectionEdited(sender, e);
		}

		protected override void DeleteChildContent(IUndoContext undoContext)
		{
			// Both child collections are deleted into the same undo context that is then passed to
			// the base.
			CoreComponent.DeleteChildContent(distributions, undoContext);
			CoreComponent.DeleteChildContent(burdenPoolOverrides, undoContext);
			base.DeleteChildContent(undoContext);
		}

		protected override void DisposeChildContent()
		{
			CoreComponent.Dispose(ref distributions);
			// Clearing the flag together with the disposal marks Detail1 as no longer held.
			dataBuffer.dataFlags[CoreDataFlags.Detail1] = false;
			CoreComponent.Dispose(ref burdenPoolOverrides);
			dataBuffer.dataFlags[CoreDataFlags.Detail2] = false;
			base.DisposeChildContent();
		}

		/// <summary>
		/// Takes the same steps as DisposeChildContent: each detail is disposed and its flag
		/// cleared before the base unloads.
		/// </summary>
		internal override void UnloadContent()
		{
			CoreComponent.Dispose(ref distributions);
			dataBuffer.dataFlags[CoreDataFlags.Detail1] = false;
			CoreComponent.Dispose(ref burdenPoolOverrides);
			dataBuffer.dataFlags[CoreDataFlags.Detail2] = false;
			base.UnloadContent();
		}

		internal override void OnCurrentUserAllowedTagsChanging(CurrentUserAllowedTagsChangeContext context)
		{
			base.OnCurrentUserAllowedTagsChanging(context);
			// Only the burden pool overrides are told about the tag change. The null-conditional
			// skips them when they are not loaded, so this call never starts a load.
			burdenPoolOverrides?.OnCurrentUserAllowedTagsChanging(context);
		}

		public void CopyTo(AssetTable target)
		{
			// Uses CopyOptions.Default. Both overloads go through DoCopyTo, which reaches the
			// explicit ICopyProcessor method below.
			this.DoCopyTo<AssetTable, CopyOptions>(target, CopyOptions.Default);
		}

		public void CopyTo(AssetTable target, CopyOptions options)
		{
			this.DoCopyTo<AssetTable, CopyOptions>(target, options);
		}

		void ICopyProcessor<AssetTable, CopyOptions>.CopyTo(AssetTable target, CopyOptions options)
		{
			// Nothing is copied unless options.Content is set. When it is, both tables must share
			// a component context, and the exported content is imported with CoreDataFlags.None.
			if (options.Content)
			{
				this.EnsureSameComponentContext(target);
				target.ImportContent(ExportContent(), CoreDataFlags.None);
			}
		}
	}
}
