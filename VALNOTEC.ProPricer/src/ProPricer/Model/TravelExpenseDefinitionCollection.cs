/*
 * Library-owned collection of travel expense definitions with unique names, which keeps its item
 * order and holds system-defined items in fixed positions. On initialization the built-in items
 * from SystemTravelExpenses are loaded first, before the base initialization, so that lookup by
 * type can index straight into the collection. Name lookups go through the name index, refreshed
 * during editing, and are filtered by system or user origin.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;


namespace VALNOTEC.ProPricer.Model {


	public sealed class TravelExpenseDefinitionCollection : UniqueNamedEntity<Library, TravelExpenseDefinitionCollection, TravelExpenseDefinition, TravelExpenseDefinitionData, TravelExpenseDefinitionDataBuffer, BOEditContext<TravelExpenseDefinitionDataBuffer>>.BMCollection {


		private TravelExpenseDefinitionCollection () {
		}


		#region Listeners


		internal SetBuffer<ITravelExpenseDefinitionChangeListener> changeListeners = new SetBuffer<ITravelExpenseDefinitionChangeListener> (capacity: 0/* We don't expect a notable change pas model initialization */);


		#endregion


		/// <summary>
		/// Narrows the base manager to the travel-expense manager type.
		/// </summary>
		internal new TravelExpenseDefinitionManager Manager => (TravelExpenseDefinitionManager) base.Manager;

		protected override bool KeepItemOrder () {
			return true;
		}

		public void UpdateOrder (Func<TravelExpenseDefinition, int> provider) {
			UpdateItemOrder(provider);
		}

		protected override bool IsFixedOrder (TravelExpenseDefinition item) {
			// System-defined items report a fixed order, so reordering through UpdateOrder treats
			// them as pinned.
			return item.Type.IsSystemDefined();
		}

		protected override void OnInitialize () {
			// Loading order matters: GetSystemItem indexes the collection by each type's position
			// in SystemTravelExpenses, which matches only if the system items are loaded first and
			// in that order.
			LoadSystemItems();
			base.OnInitialize();
		}

		private void LoadSystemItems () {
			foreach (var systemItem in SystemTravelExpenses.items) {
				// Each built-in item is loaded as master data, named from its enum text and given
				// its fixed system id.
				var itemData = new TravelExpenseDefinitionData {
					DataFlags = CoreDataFlags.Master,
					Type = systemItem.Type,
					Name = EnumTextProvider.GetText(systemItem.Type),
					QtyFormula = systemItem.QtyFormula,
				};
				LoadItem(itemData.ToDataRecord(systemItem.Id));
			}
		}

		private TravelExpenseDefinition GetSystemItem (TravelExpenseType type) {
			// If IndexOf returns 4 for Hotel, this returns this[4], which assumes the load order
			// set up in OnInitialize.
			return this[SystemTravelExpenses.IndexOf(type)];
		}

		public TravelExpenseDefinition Airfare => GetSystemItem(TravelExpenseType.Airfare);

		public TravelExpenseDefinition PerDiem => GetSystemItem(TravelExpenseType.PerDiem);

		public TravelExpenseDefinition RentalCar => GetSystemItem(TravelExpenseType.RentalCar);

		public TravelExpenseDefinition Mileage => GetSystemItem(TravelExpenseType.Mileage);

		public TravelExpenseDefinition Hotel => GetSystemItem(TravelExpenseType.Hotel);

		public TravelExpenseDefinition Miscellaneous => GetSystemItem(TravelExpenseType.Miscellaneous);


		public TravelExpenseDefinition FindSystemDefined(string name) {
			return FindCore(name, item => item.Type.IsSystemDefined());
		}

		public TravelExpenseDefinition FindUserDefined(string name) {
			return FindCore(name, item => item.Type.IsUserDefined());
		}

		private TravelExpenseDefinition FindCore (string name, Func<TravelExpenseDefinition, bool> predicate) {
			using (OpenAccessibleScope()) {
				// While editing, the name index can lag behind pending changes, so it is refreshed
				// before the lookup.
				if (IsEditing()) {
					EditManager.UpdateIndexes(this); // Update nameIndex
				}
				// A name can match both a system and a user item, so the first match that passes
				// the predicate is returned, and null if none passes.
				foreach (var item in nameIndex.FindAll(name)) {
					if (predicate(item)) {
						return item;
					}
				}
				return null;
			}
		}

		public IEnumerable<TravelExpenseDefinition> UserDefined () {
			// Filtered lazily; each enumeration reads the current items.
			return Items().Where(item => item.Type.IsUserDefined());
		}

		public IEnumerable<TravelExpenseDefinition> SystemDefined () {
			return Items().Where(item => item.Type.IsSystemDefined());
		}
	}


}
