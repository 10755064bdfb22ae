/*
 * Holds a band rate table's editable state and copies it to another table. Master-flagged
 * transfers move MultiCurrency and OriginalName between the data buffer and DTOs. MultiCurrency
 * reads and writes go through one shared property descriptor, which refuses to switch the flag off
 * while any element objects. Copying first trims or clears the target's elements and pastes header
 * content. It then adds or updates target elements matched by rate band, each inside its own edit
 * with rollback on failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Operations;
using VALNOTEC.Core.Collections;

namespace VALNOTEC.ProPricer.Model
{
	[BODescriptorType(typeof(BandRateTable.Descriptor))]
	public sealed class BandRateTable : RateTable<Library, BandRateTableCollection, BandRateTable, BandRateTableData, BandRateTableDataBuffer, BOEditContext<BandRateTableDataBuffer>>.BMObject, ICurrencyProvider, ICopyProcessor<BandRateTable, BandRateTableCopyOptions>, ICopyable<BandRateTable>
	{
		/// <summary>
		/// Element storage for this table; callers reach it through Elements, which resolves the
		/// collection via the sub-entity manager.
		/// </summary>
		internal BandRateTableElementCollection elements;

		#region Constructors

		private BandRateTable()
		{} // Factory-only

		#endregion
		#region Properties - SubEntityManager

		/// <summary>
		/// The cast throws if the parent collection's manager is not a BandRateTableManager.
		/// </summary>
		internal BandRateTableManager SubEntityManager
		{
			get { return (BandRateTableManager) this.parentCollection.Manager; }
		}

		#endregion
		#region Properties - ParentFolderType [override]

		public override FolderCategory ParentFolderType
		{
			get { return FolderCategory.BandRateTable; }
		}

		#endregion
		#region Methods - Contenting [override]

		/// <summary>
		/// Only data flagged as master carries the multi-currency flag and original name; other
		/// loads leave these buffer fields unchanged.
		/// </summary>
		protected override void UpdateContent(BandRateTableData source)
		{
			base.UpdateContent(source);

			if(source.dataFlags[CoreDataFlags.Master])
			{
				dataBuffer.MultiCurrency = source.MultiCurrency;
				dataBuffer.OriginalName = source.OriginalName;
			}
		}

		/// <summary>
		/// Mirrors UpdateContent: only a master-flagged target receives the multi-currency flag and
		/// original name.
		/// </summary>
		protected override void PushContent(BandRateTableData target)
		{
			base.PushContent(target);

			if(target.dataFlags[CoreDataFlags.Master])
			{
				target.MultiCurrency = dataBuffer.MultiCurrency;
				target.OriginalName = dataBuffer.OriginalName;
			}
		}

		#endregion
		#region Methods - DataEquation [override]

		/// <summary>
		/// Master data counts as equal only when the base comparison holds and the multi-currency
		/// flags match.
		/// </summary>
		protected override bool MasterDataEquals(BandRateTableDataBuffer x, BandRateTableDataBuffer y)
		{
			return base.MasterDataEquals(x, y) &&
			       x.MultiCurrency == y.MultiCurrency;
		}

		#endregion
		#region Properties

		/// <summary>
		/// Read-only and taken from the parent, so every table under the same parent reports the
		/// same currency.
		/// </summary>
		public Currency Currency
		{
			get { return this.Parent.Currency; }
		}

		/// <summary>
		/// Both accessors route through the shared descriptor, so setting the value runs the
		/// descriptor's validation.
		/// </summary>
		public bool MultiCurrency
		{
			get { return Properties.MultiCurrencyProperty.GetDescriptor().GetValue(this); }
			set { Properties.MultiCurrencyProperty.GetDescriptor().SetValue(this, value); }
		}

		#endregion
		#region Methods - CopyTo

		public void CopyTo(BandRateTable target)
		{
			this.DoCopyTo(target, BandRateTableCopyOptions.Default);
		}

		public void CopyTo(BandRateTable target, BandRateTableCopyOptions options)
		{
			this.DoCopyTo(target, options);
		}

		/// <summary>
		/// For example, the source has bands A and B, the target has A and C, and both options are
		/// set with no filter: C is deleted, A is updated in place and B is added.
		/// </summary>
		void ICopyProcessor<BandRateTable, BandRateTableCopyOptions>.CopyTo(BandRateTable target, BandRateTableCopyOptions options)
		{
			// With neither option set, nothing is copied and the target is left untouched.
			if(!options.Content && !options.Elements)
				return;

			// Reduce
			if(options.Content)
			{
				// When elements are copied too, only target elements with no source counterpart,
				// or whose counterpart the filter rejects, are removed. Otherwise every target
				// element is removed before content is pasted.
				if(options.Elements)
				{
					// Matching is by rate band, the same key used to pair elements in the copy
					// loop below.
					target.Elements.Delete(targetElement =>	// Element Only
					{
						var element = this.Elements.Find(targetElement.RateBand);
						return element == null ||
						       options.ElementFilter != null && !options.ElementFilter(element);
					});
				}
				else
					target.Elements.DeleteAll();

				var data = this.ExportContent();
				// The original name is cleared so the target does not take on the source's
				// original name.
				data.OriginalName = null;

				// Paste - Both Content & Element
				target.ImportContent(data, CoreDataFlags.None);
			}

			// Copy - Element Only
			if(options.Elements)
			{
				var items = this.Elements.ItemsToCopy();

				// Prepare elements dependency order for delay producing
				if(options.ElementFilter != null)
					items = items.Where(options.ElementFilter);

				// Orders the copied items using ElementDependency, which links each composite
				// element to its base elements.
				items = items.DependenceOrder(ElementDependency);

				foreach(var element in items)
				{
					// An existing element with the same rate band is edited in place; otherwise a
					// new element is added.
					var targetElement = target.Elements.Find(element.RateBand);
					if(targetElement == null)
						targetElement = target.Elements.AddNew();
					else
						targetElement.BeginEdit();

					// Each element's edit is ended individually, so elements committed before a
					// failure stay committed.
					try
					{
						element.CopyTo(targetElement);
						targetElement.EndEdit();
					}
					catch
					{
						// The failed element's edit is rolled back before the exception
						// propagates.
						targetElement.CancelEdit();
						throw;
					}
				}
			}
		}

		#endregion
		#region Element Dependency Function

		/// <summary>
		/// Only composite elements report dependencies: the elements behind their base-element
		/// entries. Other element types yield none.
		/// </summary>
		private static IEnumerable<BandRateTableElement> ElementDependency(BandRateTableElement element)
		{
			if(element.Type == BandRateTableElementType.Composite)
			{
				foreach(var child in element.CompositeRates.BaseElements.items)
					yield return child.Element;
			}
		}

		#endregion
		#region Properties - Exclusive

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public BandRateTableElementCollection Elements
		{
			// Resolved on every access rather than read from the elements field.
			get { return this.SubEntityManager.Element.ResolveCollection(this); }
		}

		#endregion
		#region Descriptor

		internal class Descriptor : RateTable.Descriptor
		{
			/// <summary>
			/// Only the multi-currency id is handled here; all other ids go to the base descriptor.
			/// </summary>
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				if(propertyId == PropertyIds.MultiCurrency)
					return Properties.MultiCurrencyProperty.GetDescriptor();
				return base.GetPropertyDescriptor(propertyId);
			}
		}

		#endregion
		#region Properties

		public new sealed class Properties : RateTable<Library, BandRateTableCollection, BandRateTable, BandRateTableData, BandRateTableDataBuffer, BOEditContext<BandRateTableDataBuffer>>.BMObject.Properties
		{
			private Properties()
			{}

			#region MultiCurrency

			public sealed class MultiCurrencyProperty : BOBooleanPropertyDescriptor<BandRateTable>
			{
				private MultiCurrencyProperty()
					: base(PropertyIds.MultiCurrency)
				{}

				/// <summary>
				/// One descriptor instance serves every table; per-table values live in each
				/// table's data buffer.
				/// </summary>
				private static readonly MultiCurrencyProperty sharedDescriptor = new MultiCurrencyProperty();

				///<summary> Returns shared metadata instance for get/set accessors only; not for storage.	</summary>
				public static MultiCurrencyProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				protected override BOPropertyValue<bool> CoreGetValue(BandRateTable component)
				{
					return component.dataBuffer.MultiCurrency;
				}

				protected override void CoreSetValue(BandRateTable component, BOPropertyValue<bool> value)
				{
					component.dataBuffer.MultiCurrency = value.Value;
				}
				
				/// <summary>
				/// Turning the flag on needs only the base check. Turning it off throws
				/// InvalidValue if any element in the table reports that it cannot drop
				/// multi-currency.
				/// </summary>
				protected override void EnsureValidValue(BandRateTable component, BOPropertyValue<bool> value)
				{
					base.EnsureValidValue(component, value);

					// Enabled
					if(value.Value)
						return;

					// Disabled
					if(component.Elements.items.Any(item => !item.CanDisableMultiCurrency()))
						throw BOPropertyExceptions.InvalidValue(component, this, value.Value, BOPropertyExceptionMessage.CannotDisableMultiCurrency_RateTable);
				}
			}

			#endregion
		}

		#endregion
	}
}
