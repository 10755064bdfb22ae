/*
 * Defines a travel rate table business object. Its nested descriptor classes hold each
 * travel-specific setting and read and write it in the shared data buffer, and the private
 * Descriptor routes property ids to them. The table moves those settings to and from data objects,
 * compares them for change detection, and copies itself and its elements into another table. It
 * decides whether its timescale may change by checking its loaded elements first and asking the
 * server only when the table is persistent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;

using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using static VALNOTEC.ProPricer.Data.Core.ServerCommand;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Operations;

namespace VALNOTEC.ProPricer.Model
{
	[BODescriptorType(typeof(Descriptor))]
	public sealed class TravelRateTable
		: RateTable<Library, TravelRateTableCollection, TravelRateTable, TravelRateTableData, TravelRateTableDataBuffer, BOEditContext<TravelRateTableDataBuffer>>.BMObject,
		ICurrentTable, IBusinessObject, ICoreEditableObject, ICoreObject, ICoreComponent, ITrackableComponent, ISecureComponent, IBOComponent,
		INameProvider, IDescriptionProvider, ICoreEditableTimescaleProvider, IEditableTimescaleProvider, ITimescaleProvider, IOptionalTimescaleProvider,
		ICurrencyProvider, ICopyProcessor<TravelRateTable, TravelRateTableCopyOptions>, ICopyable<TravelRateTable>
	{
		/// <summary>
		/// A single rule array built from the base rate table rules is shared by every instance and
		/// returned unchanged by GetValidationRules.
		/// </summary>
		private static readonly BOValidationRule[] rules = ArrayHelper.Combine(RateTable.Rules.GetRules());

		/// <exclude />
		public new sealed class Properties
			: RateTable<Library, TravelRateTableCollection, TravelRateTable, TravelRateTableData, TravelRateTableDataBuffer, BOEditContext<TravelRateTableDataBuffer>>.BMObject.Properties
		{
			/// <summary>
			/// The private constructor keeps this class from being instantiated; it only groups the
			/// nested property descriptors.
			/// </summary>
			private Properties()
			{
			}



			/// <summary>
			/// Provides efficient access to the <see cref="TravelRateTable.EnableWeeklyRentalCarRate" /> property for internal model code.
			/// </summary>
			public sealed class EnableWeeklyRentalCarRateProperty
				: Core.BOBooleanPropertyDescriptor<TravelRateTable>
			{
				/// <summary>
				/// The private constructor makes the static sharedDescriptor the only instance of
				/// this descriptor.
				/// </summary>
				private EnableWeeklyRentalCarRateProperty()
					: base(PropertyIds.EnableWeeklyRentalCarRate)
				{
				}

				/// <summary>Gets the descriptor object for the <see cref="TravelRateTable.EnableWeeklyRentalCarRate" /> property.</summary>
				public static EnableWeeklyRentalCarRateProperty GetDescriptor()
				{
					// Every get and set of EnableWeeklyRentalCarRate on the table goes through
					// this one shared instance.
					return sharedDescriptor;
				}

				private static readonly EnableWeeklyRentalCarRateProperty sharedDescriptor
					= new EnableWeeklyRentalCarRateProperty();



				/// <exclude />
				protected override BOPropertyValue<bool> CoreGetValue(TravelRateTable component)
				{
					return component.dataBuffer.EnableWeeklyRentalCarRate;
				}

				/// <exclude />
				protected override void CoreSetValue(TravelRateTable component, BOPropertyValue<bool> value)
				{
					// Disabling is refused while any element's rental car expense, or a
					// server-side override when the table is persistent, has Rate2 detail
					// definitions under a defined timescale. Enabling is never checked. The throw
					// comes before the assignment, so the buffer keeps its old value.
					if (!value.Value && component.HasTimescaledRentalCarRates(TravelRateType.Rate2))
					{
						throw new BOException(component, BOPropertyExceptionMessage.CannotDisableWeeklyRentalCarRate);
					}

					component.dataBuffer.EnableWeeklyRentalCarRate = value.Value;
				}
			}



			/// <summary>
			/// Provides efficient access to the <see cref="TravelRateTable.EnableMultiRentalCarQty" /> property for internal model code.
			/// </summary>
			public sealed class EnableMultiRentalCarQtyProperty
				: Core.BOBooleanPropertyDescriptor<TravelRateTable>
			{
				private EnableMultiRentalCarQtyProperty()
					: base(PropertyIds.EnableMultiRentalCarQty)
				{
				}

				/// <summary>Gets the descriptor object for the <see cref="TravelRateTable.EnableMultiRentalCarQty" /> property.</summary>
				public static EnableMultiRentalCarQtyProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private static readonly EnableMultiRentalCarQtyProperty sharedDescriptor
					= new EnableMultiRentalCarQtyProperty();



				/// <exclude />
				protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
				{
					// Marks read-only state as instance-dependent, so the per-component overload
					// below makes the decision.
					return BOPropertyAttribute.Dynamic(true);
				}

				/// <exclude />
				protected sealed override bool CoreIsReadOnly(TravelRateTable component)
				{
					// The quantity flag can only be edited while the buffer's
					// EnableMultiRentalCarRate flag is true.
					return !component.dataBuffer.EnableMultiRentalCarRate;
				}

				/// <exclude />
				protected override BOPropertyValue<bool> CoreGetValue(TravelRateTable component)
				{
					// The stored quantity flag is masked rather than cleared. For example, stored
					// Qty true with MultiRate false reads as false, and the stored true shows
					// again once MultiRate is true.
					return component.dataBuffer.EnableMultiRentalCarQty
						&& component.dataBuffer.EnableMultiRentalCarRate;
				}

				/// <exclude />
				protected override void CoreSetValue(TravelRateTable component, BOPropertyValue<bool> value)
				{
					// Stores the raw value with no check of the rate flag; only the read-only rule
					// above stops edits while rates are off.
					component.dataBuffer.EnableMultiRentalCarQty = value.Value;
				}
			}



			/// <summary>
			/// Provides efficient access to the <see cref="TravelRateTable.DaysPerWeek" /> property for internal model code.
			/// </summary>
			public sealed class DaysPerWeekProperty
				: BODecimalPropertyDescriptor<TravelRateTable>
			{
				private DaysPerWeekProperty()
					: base(PropertyIds.DaysPerWeek)
				{
				}

				/// <summary>Gets the descriptor object for the <see cref="TravelRateTable.DaysPerWeek" /> property.</summary>
				public static DaysPerWeekProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private static readonly DaysPerWeekProperty sharedDescriptor
					= new DaysPerWeekProperty();



				/// <exclude />
				protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
				{
					// A value is always required, even while the field is read-only.
					return true;
				}

				/// <exclude />
				protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
				{
					return BOPropertyAttribute.Dynamic(true);
				}

				/// <exclude />
				protected sealed override bool CoreIsReadOnly(TravelRateTable component)
				{
					// Days per week can only be edited while the weekly rental car rate is
					// enabled.
					return !component.dataBuffer.EnableWeeklyRentalCarRate;
				}

				/// <exclude />
				protected override int? CoreGetPrecision(IComponentContext context)
				{
					// Values are kept to two decimal places, for example 5.5 or 6.25.
					return 2;
				}

				/// <exclude />
				protected override ValueRange<double> CoreGetRange(IComponentContext context)
				{
					// Both bounds are included, so 5 and 7 are accepted while 4.99 and 7.01 are
					// not.
					return Range(5, 7, RangeBounds.Inclusive);
				}

				/// <exclude />
				protected override BOPropertyValue<double> CoreGetValue(TravelRateTable component)
				{
					return component.dataBuffer.DaysPerWeek;
				}

				/// <exclude />
				protected override void CoreSetValue(TravelRateTable component, BOPropertyValue<double> value)
				{
					component.dataBuffer.DaysPerWeek = value.Value;
				}
			}



			/// <summary>
			/// Provides efficient access to the <see cref="TravelRateTable.EnableMonthlyRentalCarRate" /> property for internal model code.
			/// </summary>
			public sealed class EnableMonthlyRentalCarRateProperty
				: Core.BOBooleanPropertyDescriptor<TravelRateTable>
			{
				private EnableMonthlyRentalCarRateProperty()
					: base(PropertyIds.EnableMonthlyRentalCarRate)
				{
				}

				/// <summary>Gets the descriptor object for the <see cref="TravelRateTable.EnableMonthlyRentalCarRate" /> property.</summary>
				public static EnableMonthlyRentalCarRateProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private static readonly EnableMonthlyRentalCarRateProperty sharedDescriptor
					= new EnableMonthlyRentalCarRateProperty();



				/// <exclude />
				protected override BOPropertyValue<bool> CoreGetValue(TravelRateTable component)
				{
					return component.dataBuffer.EnableMonthlyRentalCarRate;
				}

				/// <exclude />
				protected override void CoreSetValue(TravelRateTable component, BOPropertyValue<bool> value)
				{
					// This is the monthly counterpart of the weekly guard. It checks Rate3 detail
					// definitions and throws before the buffer is changed.
					if (!value.Value && component.HasTimescaledRentalCarRates(TravelRateType.Rate3))
					{
						throw new BOException(component, BOPropertyExceptionMessage.CannotDisableMonthlyRentalCarRate);
					}

					component.dataBuffer.EnableMonthlyRentalCarRate = value.Value;
				}
			}



			/// <summary>
			/// Provides efficient access to the <see cref="TravelRateTable.DaysPerMonth" /> property for internal model code.
			/// </summary>
			public sealed class DaysPerMonthProperty
				: BODecimalPropertyDescriptor<TravelRateTable>
			{
				private DaysPerMonthProperty()
					: base(PropertyIds.DaysPerMonth)
				{
				}

				/// <summary>Gets the descriptor object for the <see cref="TravelRateTable.DaysPerMonth" /> property.</summary>
				public static DaysPerMonthProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private static readonly DaysPerMonthProperty sharedDescriptor
					= new DaysPerMonthProperty();



				/// <exclude />
				protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
				{
					// A value is always required, even while the field is read-only.
					return true;
				}

				/// <exclude />
				protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
				{
					return BOPropertyAttribute.Dynamic(true);
				}

				/// <exclude />
				protected sealed override bool CoreIsReadOnly(TravelRateTable component)
				{
					// Days per month can only be edited while the monthly rental car rate is
					// enabled.
					return !component.dataBuffer.EnableMonthlyRentalCarRate;
				}

				/// <exclude />
				protected override int? CoreGetPrecision(IComponentContext context)
				{
					return 2;
				}

				/// <exclude />
				protected override ValueRange<double> CoreGetRange(IComponentContext context)
				{
					// Both bounds are included, so 28 through 31 are accepted, for example 30.5,
					// while 27.99 is not.
					return Range(28, 31, RangeBounds.Inclusive);
				}

				/// <exclude />
				protected override BOPropertyValue<double> CoreGetValue(TravelRateTable component)
				{
					return component.dataBuffer.DaysPerMonth;
				}

				/// <exclude />
				protected override void CoreSetValue(TravelRateTable component, BOPropertyValue<double> value)
				{
					component.dataBuffer.DaysPerMonth = value.Value;
				}
			}



			/// <summary>
			/// Provides efficient access to the <see cref="TravelRateTable.MultiCurrency" /> property for internal model code.
			/// </summary>
			public sealed class MultiCurrencyProperty
				: Core.BOBooleanPropertyDescriptor<TravelRateTable>
			{
				private MultiCurrencyProperty()
					: base(PropertyIds.MultiCurrency)
				{
				}

				/// <summary>Gets the descriptor object for the <see cref="TravelRateTable.MultiCurrency" /> property.</summary>
				public static MultiCurrencyProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private static readonly MultiCurrencyProperty sharedDescriptor
					= new MultiCurrencyProperty();



				/// <exclude />
				protected override BOPropertyValue<bool> CoreGetValue(TravelRateTable component)
				{
					return component.dataBuffer.MultiCurrency;
				}

				/// <exclude />
				protected override void CoreSetValue(TravelRateTable component, BOPropertyValue<bool> value)
				{
					component.dataBuffer.MultiCurrency = value.Value;
				}

				/// <exclude />
				protected override void EnsureValidValue(TravelRateTable component, BOPropertyValue<bool> value)
				{
					// Base validation runs first. Only a change to false needs the element check;
					// true returns at once.
					base.EnsureValidValue(component, value);

					if (value.Value)
					{
						return;
					}

					// One element that refuses is enough to reject the whole change. An empty
					// element collection always passes. Reading Elements resolves the collection
					// through the manager.
					if (component.Elements.items.Any(item => !item.CanDisableMultiCurrency()))
					{
						throw BOPropertyExceptions.InvalidValue(
							component, this, value.Value, BOPropertyExceptionMessage.CannotDisableMultiCurrency_RateTable);
					}
				}
			}
		}



		/// <summary>
		/// Maps property ids to the singleton descriptors above, so that framework lookups by id
		/// reach this class's get and set logic.
		/// </summary>
		private sealed class Descriptor
			: RateTable.Descriptor
		{
			/// <exclude />
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				if (propertyId == PropertyIds.EnableWeeklyRentalCarRate)
				{
					return Properties.EnableWeeklyRentalCarRateProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.EnableMultiRentalCarQty)
				{
					return Properties.EnableMultiRentalCarQtyProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.DaysPerWeek)
				{
					return Properties.DaysPerWeekProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.EnableMonthlyRentalCarRate)
				{
					return Properties.EnableMonthlyRentalCarRateProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.DaysPerMonth)
				{
					return Properties.DaysPerMonthProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.MultiCurrency)
				{
					return Properties.MultiCurrencyProperty.GetDescriptor();
				}

				// Any other id, such as those the base rate table declares, is left to the base
				// descriptor.
				return base.GetPropertyDescriptor(propertyId);
			}
		}



		/// <summary>
		/// This backing field stays null until the collection is resolved; IsReadOnlyTimescale
		/// checks it to avoid forcing a load.
		/// </summary>
		internal TravelRateTableElementCollection elements;



		#region - Childs -

		/// <summary>
		/// Gets the <see cref="TravelRateTableElementCollection" /> collection.
		/// </summary>
		/// <value>The <see cref="TravelRateTableElementCollection" /> collection.</value>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public TravelRateTableElementCollection Elements
		{
			// The collection is always resolved through the sub-entity manager instead of reading
			// the field, so callers get it loaded on demand.
			[DebuggerStepThrough]
			get => SubEntityManager.Element.ResolveCollection(this);
		}

		#endregion

		public bool IsCurrent
		{
			// The comparison is by reference against the parent collection's current table.
			get => parentCollection.Current == this;

			// Setting this to false clears the current table only when this table is current.
			set { if (value || parentCollection.Current == this) parentCollection.SetCurrent(value ? this : null); }
		}

		/// <summary>
		/// Exposes the parent collection as the current-table container through the explicit
		/// interface only.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		ICurrentTableContainer ICurrentTable.Container => parentCollection;

		protected sealed override void OnDispose()
		{
			// Clears the current field directly rather than through SetCurrent, so the collection
			// never keeps a disposed table as current. This happens before the base dispose runs.
			if (parentCollection.current == this)
			{
				parentCollection.current = null;
			}

			base.OnDispose();
		}

		/// <summary>
		/// A private constructor means only code inside this class can create instances.
		/// </summary>
		private TravelRateTable()
		{
		}

		/// <summary>
		/// Hides the base manager with the travel-specific type by casting the parent collection's
		/// manager.
		/// </summary>
		internal new TravelRateTableManager SubEntityManager => (TravelRateTableManager)parentCollection.Manager;

		public override FolderCategory ParentFolderType => FolderCategory.TravelRateTable;

		/// <summary>
		/// New tables copy their rental car defaults from the workspace system settings.
		/// MultiCurrency is not set here and keeps the buffer's default.
		/// </summary>
		protected override void OnInitializeNew()
		{
			base.OnInitializeNew();

			var systemSettings = this.ParentWorkspace.SystemSettings;

			this.dataBuffer.EnableWeeklyRentalCarRate = systemSettings.EnableWeeklyRentalCarRate;
			this.dataBuffer.EnableMultiRentalCarQty = systemSettings.EnableMultiRentalCarQty;
			this.dataBuffer.DaysPerWeek = systemSettings.DaysPerWeek;

			this.dataBuffer.EnableMonthlyRentalCarRate = systemSettings.EnableMonthlyRentalCarRate;
			this.dataBuffer.DaysPerMonth = systemSettings.DaysPerMonth;
		}

		protected override TimeUnit GetDefaultTimescale()
		{
			// A new table starts with no timescale. The timescale and rental car guards treat
			// Undefined as "nothing timescaled".
			return TimeUnit.Undefined;
		}

		protected override void UpdateContent(TravelRateTableData source)
		{
			base.UpdateContent(source);

			// The travel-specific fields are applied only when the incoming data carries the
			// Master flag; otherwise only the base content is updated.
			if (source.dataFlags[CoreDataFlags.Master])
			{
				this.dataBuffer.OriginalName = source.OriginalName;

				this.dataBuffer.EnableWeeklyRentalCarRate = source.EnableWeeklyRentalCarRate;
				this.dataBuffer.EnableMultiRentalCarQty = source.EnableMultiRentalCarQty;
				this.dataBuffer.DaysPerWeek = source.DaysPerWeek;

				this.dataBuffer.EnableMonthlyRentalCarRate = source.EnableMonthlyRentalCarRate;
				this.dataBuffer.DaysPerMonth = source.DaysPerMonth;

				this.dataBuffer.MultiCurrency = source.MultiCurrency;
			}
		}

		/// <summary>
		/// This mirrors UpdateContent field by field. A new field must be added here, in
		/// UpdateContent and in MasterDataEquals, or it will be lost or its changes missed.
		/// </summary>
		protected override void PushContent(TravelRateTableData target)
		{
			base.PushContent(target);

			if (target.dataFlags[CoreDataFlags.Master])
			{
				target.OriginalName = this.dataBuffer.OriginalName;

				target.EnableWeeklyRentalCarRate = this.dataBuffer.EnableWeeklyRentalCarRate;
				target.EnableMultiRentalCarQty = this.dataBuffer.EnableMultiRentalCarQty;
				target.DaysPerWeek = this.dataBuffer.DaysPerWeek;

				target.EnableMonthlyRentalCarRate = this.dataBuffer.EnableMonthlyRentalCarRate;
				target.DaysPerMonth = this.dataBuffer.DaysPerMonth;

				target.MultiCurrency = this.dataBuffer.MultiCurrency;
			}
		}

		/// <summary>
		/// Day counts are doubles compared exactly, so 7 and 7.0000001 count as different master
		/// data.
		/// </summary>
		protected override bool MasterDataEquals(TravelRateTableDataBuffer x, TravelRateTableDataBuffer y)
		{
			return base.MasterDataEquals(x, y)
				&& x.EnableWeeklyRentalCarRate == y.EnableWeeklyRentalCarRate
				&& x.EnableMultiRentalCarQty == y.EnableMultiRentalCarQty
				&& x.DaysPerWeek == y.DaysPerWeek
				&& x.EnableMonthlyRentalCarRate == y.EnableMonthlyRentalCarRate
				&& x.DaysPerMonth == y.DaysPerMonth
				&& x.MultiCurrency == y.MultiCurrency;
		}

		protected override void OnChildCollectionChanged(
			BusinessObjectCollection sender, CoreCollectionChangedEventArgs e)
		{
			// Items that are not business objects give null here and always pass through to the
			// base handler.
			var bo = e.Item as BusinessObject;

			// Change events from an item that is still being edited are dropped; any other change
			// is passed on to the base.
			if (bo != null && bo.IsEditing())
			{
				// Optimization: Ignore bubbling events when editing.
				return;
			}

			base.OnChildCollectionChanged(sender, e);
		}

		protected override BOValidationRule[] GetValidationRules()
		{
			return rules;
		}

		/// <summary>
		/// Redeclares the base Timescale as a public property with the same get and set behavior.
		/// </summary>
		public new TimeUnit Timescale
		{
			get => base.Timescale;

			set => base.Timescale = value;
		}

		public bool EnableWeeklyRentalCarRate
		{
			get => Properties.EnableWeeklyRentalCarRateProperty.GetDescriptor().GetValue(this);

			set => Properties.EnableWeeklyRentalCarRateProperty.GetDescriptor().SetValue(this, value);
		}

		/// <summary>
		/// This value is derived, not stored. It is true only when the quantity flag and the weekly
		/// rate are both on.
		/// </summary>
		public bool EnableWeeklyRentalCarQty => this.EnableMultiRentalCarQty && this.EnableWeeklyRentalCarRate;

		public double DaysPerWeek
		{
			get => Properties.DaysPerWeekProperty.GetDescriptor().GetValue(this);

			set => Properties.DaysPerWeekProperty.GetDescriptor().SetValue(this, value);
		}

		public bool EnableMonthlyRentalCarRate
		{
			get => Properties.EnableMonthlyRentalCarRateProperty.GetDescriptor().GetValue(this);

			set => Properties.EnableMonthlyRentalCarRateProperty.GetDescriptor().SetValue(this, value);
		}

		/// <summary>
		/// This value is derived, not stored. It is true only when the quantity flag and the
		/// monthly rate are both on.
		/// </summary>
		public bool EnableMonthlyRentalCarQty => this.EnableMultiRentalCarQty && this.EnableMonthlyRentalCarRate;

		public double DaysPerMonth
		{
			get => Properties.DaysPerMonthProperty.GetDescriptor().GetValue(this);

			set => Properties.DaysPerMonthProperty.GetDescriptor().SetValue(this, value);
		}

		/// <summary>
		/// This value is derived. It is true when either the weekly or the monthly rate is enabled.
		/// </summary>
		public bool EnableMultiRentalCarRate => this.EnableWeeklyRentalCarRate || this.EnableMonthlyRentalCarRate;

		public bool EnableMultiRentalCarQty
		{
			get => Properties.EnableMultiRentalCarQtyProperty.GetDescriptor().GetValue(this);

			set => Properties.EnableMultiRentalCarQtyProperty.GetDescriptor().SetValue(this, value);
		}

		public bool MultiCurrency
		{
			get => Properties.MultiCurrencyProperty.GetDescriptor().GetValue(this);

			set => Properties.MultiCurrencyProperty.GetDescriptor().SetValue(this, value);
		}

		/// <summary>
		/// The table has no currency of its own; it always reports the parent's currency.
		/// </summary>
		public Currency Currency => this.Parent.Currency;

		public void CopyTo(TravelRateTable target)
		{
			// Copies using TravelRateTableCopyOptions.Default.
			Core.Extensions.DoCopyTo(this, target, TravelRateTableCopyOptions.Default);
		}

		public void CopyTo(TravelRateTable target, TravelRateTableCopyOptions options)
		{
			Core.Extensions.DoCopyTo(this, target, options);
		}

		/// <summary>
		/// Content and Elements act as independent switches. Content replaces the target's settings
		/// and trims its elements, and Elements adds or updates elements matched by Travel.
		/// </summary>
		void ICopyProcessor<TravelRateTable, TravelRateTableCopyOptions>.CopyTo(
			TravelRateTable target, TravelRateTableCopyOptions options)
		{
			// With both switches off, the target is left untouched.
			if (!options.Content && !options.Elements)
			{
				return;
			}

			// Content.

			if (options.Content)
			{
				// When elements are copied too, target elements are deleted only when no source
				// element has the same Travel or the filter rejects that source. For example,
				// source {A, B} with a filter rejecting B leaves the target {A, C} as {A}, and A
				// is updated in place below.
				if (options.Elements)
				{
					// Synchronize.
					target.Elements.Delete(targetElement =>
					{
						var sourceElement = this.Elements.Find(targetElement.Travel);

						return sourceElement == null
							|| (options.ElementFilter != null && !options.ElementFilter(sourceElement));
					});
				}
				else
				{
					// When content is copied without elements, the target ends up with no elements
					// at all.
					target.Elements.DeleteAll();
				}

				// The exported data has its OriginalName set to null before import, so the
				// source's value is not passed to the target.
				var data = this.ExportContent();

				data.OriginalName = null;

				target.ImportContent(data);
			}

			// Elements.

			if (options.Elements)
			{
				// The source elements that are copied can be narrowed further by the same filter
				// used for deletion above.
				var children = this.Elements.ItemsToCopy();

				if (options.ElementFilter != null)
				{
					children = children.Where(options.ElementFilter);
				}

				foreach (var sourceChild in children)
				{
					// Elements are matched by Travel. A missing match is added new, and an
					// existing match is put into edit mode before it is overwritten.
					var targetChild = target.Elements.Find(sourceChild.Travel);

					if (targetChild == null)
					{
						targetChild = target.Elements.AddNew();
					}
					else
					{
						targetChild.BeginEdit();
					}

					// Each element is committed on its own. A failure cancels that element's edit
					// and rethrows, which stops the loop while earlier elements stay committed.
					try
					{
						sourceChild.CopyTo(targetChild);

						targetChild.EndEdit();
					}
					catch
					{
						targetChild.CancelEdit();
						throw;
					}
				}
			}
		}

		bool ICoreEditableTimescaleProvider.IsReadOnlyTimescale()
		{
			// A table that is neither loaded nor loadable is reported as read-only, which avoids
			// loading it just to answer this check.
			if (this.elements == null && !this.CanLoadContent())
			{
				// Optimization: Not yet loaded into memory.
				return true;
			}

			// With no elements or no timescale yet, there is nothing timescaled, so the timescale
			// can be edited.
			if (this.Elements.items.Count == 0 || this.dataBuffer.Timescale == TimeUnit.Undefined)
			{
				return false;
			}

			foreach (var element in this.Elements.items)
			{
				// Any loaded element with timescaled expense rates locks the timescale without a
				// server call.
				if (element.Expenses.AnyTimescaledRates())
				{
					return true;
				}
			}

			// A table that was never persisted can have no server-side overrides, so it stays
			// editable.
			if (!this.IsPersistent())
			{
				return false;
			}

			// Last of all, the server is asked whether any stored overrides for this table id are
			// timescaled.
			var command = new HasTimescaledTravelRateOverrides(this.Id);

			return this.DataManager.ExecuteServerCommand(command).Value;
		}

		bool ICoreEditableTimescaleProvider.IsValidTimescale(TimeUnit timescale)
		{
			// Every time unit except Day is accepted, including Undefined.
			return timescale != TimeUnit.Day;
		}

		void ICoreEditableTimescaleProvider.EnsureValidTimescale(TimeUnit timescale)
		{
			// Only the first move away from Undefined on a persisted table is checked. It throws
			// through EnsureNoUsage if the server reports usage.
			if (this.dataBuffer.Timescale == TimeUnit.Undefined && this.IsPersistent())
			{
				ObjectUsageInfo.EnsureNoUsage(new OnTimephasedInfo(this));
			}
		}

		private bool HasTimescaledRentalCarRates(TravelRateType type)
		{
			// This follows the same order as IsReadOnlyTimescale: no timescale or no elements
			// gives false, then in-memory elements, then the server.
			if (this.dataBuffer.Timescale == TimeUnit.Undefined || this.Elements.items.Count == 0)
			{
				return false;
			}

			// The rental car definition's Index selects that expense in each element's Expenses,
			// and its Id is sent to the server below.
			var definition = this.Parent.TravelExpenseDefinitions.RentalCar;

			foreach (var element in this.Elements.items)
			{
				if (element.Expenses[definition.Index].GetRateDefinition(type).ContainsDetailDefinitionsCore())
				{
					return true;
				}
			}

			if (!this.IsPersistent())
			{
				return false;
			}

			// The server command takes the table id, the rental car definition id and the rate
			// type.
			var command = new HasTimescaledTravelExpenseRateOverrides(this.Id, definition.Id, type);

			return this.DataManager.ExecuteServerCommand(command).Value;
		}

		/// <summary>
		/// Collects server-side usage of a table, which is consulted before its timescale first
		/// leaves Undefined.
		/// </summary>
		private sealed class OnTimephasedInfo : ServerObjectUsageInfo
		{
			public OnTimephasedInfo(TravelRateTable target)
				: base(target)
			{
				// Usage is loaded while the object is built, so EnsureNoUsage receives it already
				// filled.
				this.LoadSynchronized();
			}

			internal override ObjectUsageFunction GetCommand()
			{
				// The usage command is keyed by the id of the target table.
				return new TravelRateTable_OnTimephasedInfo(this.Target.Id);
			}
		}
	}
}
