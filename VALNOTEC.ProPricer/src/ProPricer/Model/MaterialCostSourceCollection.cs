/*
 * Presents a material's quotes, purchase orders and other costs as one collection of cost sources.
 * Each typed collection is resolved through the manager for the parent material. Open, close,
 * unload, delete and dispose are passed on to all three in turn, while the count and the item
 * enumeration combine their results. Cost sources are loaded only for a persistent material whose
 * make/buy setting allows buying. Whether content may load or unload separately depends on whether
 * the library's material collection has loaded cost sources as a whole.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
	public sealed class MaterialCostSourceCollection : CoreCollection<IMaterialCostSource>, IMaterialLibraryComponent
	{
		private IMaterial parent;
		private MaterialCostSourceManager manager;
		internal QuoteCollection quotes;
		internal PurchaseOrderCollection purchaseOrders;
		internal OtherCostCollection otherCosts;



		private MaterialCostSourceCollection() { }

		/// <summary>
		/// Must run once after construction, before the collection is used. Content loads
		/// immediately unless the material is persistent and partial content is supported. If
		/// loading fails, initialization is aborted and the exception is rethrown.
		/// </summary>
		internal void Initialize(IMaterial parent, MaterialCostSourceManager manager)
		{
			this.parent = parent;
			this.manager = manager;
			OnPreInitialize();
			BeginInitialize();

			try
			{
				// For example, a material that was never saved is not persistent, so Load runs and
				// marks the collection Loaded without asking the manager.
				if (!IsPersistent() || !SupportsPartialContent())
					Load();
			}
			catch
			{
				AbortInitialize();
				throw;
			}

			EndInitialize();
		}

		internal MaterialCostSourceManager Manager => manager;



		public IMaterial Parent => parent;
		public MaterialLibrary ParentMaterialLibrary => parent.Parent;
		protected override CoreObject GetParentObject() => parent.AsBusinessObject().Component;

		/// <summary>
		/// Each supported type maps to its typed collection. Any other value throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public IMaterialCostSourceCollection<IMaterialCostSource> OfType(MaterialCostSourceType type)
		{
			switch (type)
			{
				case MaterialCostSourceType.Quote: return Quotes;
				case MaterialCostSourceType.PO: return PurchaseOrders;
				case MaterialCostSourceType.Other: return OtherCosts;
				default: throw new ArgumentOutOfRangeException(nameof(type));
			}
		}



		internal override StateFlags GetStateFlags(StateFlags flags)
		{
			StateFlags composedValue = base.GetStateFlags(flags);



			// Editing is added only when the caller asks for it and at least one typed collection
			// that has been set is currently editing. Fields that are still null are skipped.
			if (flags.HasFlag(StateFlags.Editing))
			{
				if (quotes != null && quotes.IsEditing())
					composedValue |= StateFlags.Editing;
				else if (purchaseOrders != null && purchaseOrders.IsEditing())
					composedValue |= StateFlags.Editing;
				else if (otherCosts != null && otherCosts.IsEditing())
					composedValue |= StateFlags.Editing;
			}



			return composedValue;
		}

		protected override bool SupportsPartialContent() => SupportsPartialContentCore();
		/// <summary>
		/// Partial content is allowed when the library has no material collection yet, or when its
		/// cost sources are neither loaded nor loading.
		/// </summary>
		internal bool SupportsPartialContentCore()
		{
			MaterialCollection materials = ParentMaterialLibrary.materials;
			return materials == null || (!materials.CostSourcesLoaded && !materials.CostSourcesLoading);
		}

		internal override bool CanUnloadContent() => base.CanUnloadContent() && CanUnloadContentCore();
		/// <summary>
		/// Unloading is blocked while the library's material collection has its cost sources
		/// loaded.
		/// </summary>
		internal bool CanUnloadContentCore()
		{
			MaterialCollection materials = ParentMaterialLibrary.materials;
			return materials == null || !materials.CostSourcesLoaded;
		}



		protected override void OnOpen()
		{
			// Hold references to each separate type collection to ensure consistency when
			// handling exceptions, regardless of potential changes to state flags of this
			// collection.

			QuoteCollection quotes = Quotes;
			PurchaseOrderCollection purchaseOrders = PurchaseOrders;
			OtherCostCollection otherCosts = OtherCosts;

			// nOpen counts the collections opened so far, so the catch block closes only those, in
			// reverse order. For example, if PurchaseOrders fails to open, nOpen is 1 and only
			// quotes is closed. If Load fails, nOpen is 3 and all three are closed.
			int nOpen = 0;
			try
			{
				quotes.CoreOpen();
				nOpen++;
				purchaseOrders.CoreOpen();
				nOpen++;
				otherCosts.CoreOpen();
				nOpen++;

				Load();
			}
			catch
			{
				if (nOpen > 2)
					otherCosts.CoreClose();
				if (nOpen > 1)
					purchaseOrders.CoreClose();
				if (nOpen > 0)
					quotes.CoreClose();

				throw;
			}
		}
		private void Load()
		{
			// Skips the work when the collection is already loaded or a load is in progress, which
			// also guards against loading again from inside the manager call.
			if (!StateIsAnyOf(StateFlags.Loaded | StateFlags.Loading))
			{
				if (IsPersistent())
				{
					// Check permission to make buy.
					var component = parent.AsBusinessObject().Component;
					// Uses the original buffer while the material is being edited, so unsaved
					// make/buy changes do not decide whether cost sources load.
					var materialData = (MaterialDataBuffer)(component.EditContext?.OriginalDataBuffer ?? component.DataBuffer);
					if (materialData.MakeBuy.AllowBuy())
					{
						// Loading is set only for the duration of the manager call and is cleared
						// in finally, even if the call fails.
						SetStateFlags(StateFlags.Loading, true);
						try
						{
							manager.LoadCollection(this);
						}
						finally
						{
							SetStateFlags(StateFlags.Loading, false);
						}
					}
				}

				// Loaded is set even when nothing was fetched, because the material was not
				// persistent or buying is not allowed, so the collection then counts as loaded and
				// empty.
				SetStateFlags(StateFlags.Loaded, true);
			}
		}

		protected override void OnClose()
		{
			quotes.CoreClose();
			purchaseOrders.CoreClose();
			otherCosts.CoreClose();
		}

		internal override void UnloadContent()
		{
			CoreComponent.UnloadChildContent(quotes);
			CoreComponent.UnloadChildContent(purchaseOrders);
			CoreComponent.UnloadChildContent(otherCosts);

			// Clearing Loaded after the child collections are unloaded lets the next Load fetch
			// them again.
			SetStateFlags(StateFlags.Loaded, false);
		}

		internal override void DeleteContent(IUndoContext undoContext)
		{
			CoreComponent.DeleteChildContent(quotes, undoContext);
			CoreComponent.DeleteChildContent(purchaseOrders, undoContext);
			CoreComponent.DeleteChildContent(otherCosts, undoContext);
		}

		protected override void OnDispose()
		{
			CoreComponent.Dispose(quotes);
			CoreComponent.Dispose(purchaseOrders);
			CoreComponent.Dispose(otherCosts);

			base.OnDispose();
		}

		/// <summary>
		/// The total is the sum of the three typed counts, each of which is resolved through the
		/// manager.
		/// </summary>
		internal override int CoreCount => Quotes.CoreCount + PurchaseOrders.CoreCount + OtherCosts.CoreCount;
		public override IEnumerable<IMaterialCostSource> Items(bool unrestricted = false, bool includeHidden = false)
		{
			// Items are returned in a fixed order: quotes first, then purchase orders, then other
			// costs.
			return Quotes.AsMaterialCostSource().Items(unrestricted, includeHidden)
				.Concat(PurchaseOrders.Items(unrestricted, includeHidden))
				.Concat(OtherCosts.Items(unrestricted, includeHidden));
		}
		internal IMaterialCostSource Resolve(EntityId id) => manager.Resolve(id);



		/// <summary>
		/// These properties resolve through the manager on each access rather than reading the
		/// internal fields.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public QuoteCollection Quotes => Manager.Quote.ResolveCollection(Parent);
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public PurchaseOrderCollection PurchaseOrders => Manager.PurchaseOrder.ResolveCollection(Parent);
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public OtherCostCollection OtherCosts => Manager.OtherCost.ResolveCollection(Parent);
	}
}
