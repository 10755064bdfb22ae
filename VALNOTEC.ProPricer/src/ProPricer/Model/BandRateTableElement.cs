/*
 * Represents one row of a band rate table: each element ties a rate band to a rate type, an
 * optional currency and an optional effective date, and gives a rate for a period either from its
 * own direct rate definition or as a weighted sum of other rows in the same table. Both rate
 * definitions are created in OnPreInitialize and always exist; the Type value decides which one is
 * in force. Loading (UpdateContent) and saving (PushContent) copy the master fields only when the
 * Master data flag is set, and hand the detail data to the two definitions. Property descriptors
 * route every read and write through the data buffer and run checks before a value is stored,
 * several of which ask the server whether the element is used elsewhere. Validation combines the
 * element's own rules with those of both definitions.
 */
using System;
using System.Diagnostics;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using static VALNOTEC.ProPricer.Data.Core.ServerCommand;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Handlers;
using VALNOTEC.ProPricer.Model.Operations;

namespace VALNOTEC.ProPricer.Model
{
	/// <summary>
	/// Only one of the two definitions is active at a time: DirectRateDefinition reports itself
	/// undefined unless Type is Direct, and CompositeRateDefinition unless Type is Composite.
	/// </summary>
	[BODescriptorType(typeof(Descriptor))]
	[BOBaseModelType(typeof(BOBaseModel.Element))]
	public sealed class BandRateTableElement
		: BusinessEntity<BandRateTable, BandRateTableElementCollection, BandRateTableElement,
			BandRateTableElementData, BandRateTableElementDataBuffer, BOEditContext<BandRateTableElementDataBuffer>>.BMObject,
		IStandardRateContainer,
		ILibraryCurrencyChangeTarget,
		ICopyProcessor<BandRateTableElement, CopyOptions>, ICopyable<BandRateTableElement>, IEffectiveDateProvider, ICurrencyProvider, IRateInfoProvider
	{

		#region Persistence Control Initialization

		/// <summary>
		/// Created in OnPreInitialize; set up there before any initialize, load or edit step uses
		/// it.
		/// </summary>
		internal DirectRateDefinition directRates;
		/// <summary>
		/// Created in OnPreInitialize together with directRates; holds the base elements used when
		/// Type is Composite.
		/// </summary>
		internal CompositeRateDefinition compositeRates;
		/// <summary>
		/// Handle type of a key index that maps a RateBand to its element.
		/// </summary>
		internal BOKeyIndex<RateBand, BandRateTableElement>.Handle rateBandIndexHandle;

		#endregion

		#region Static Fields

		/// <summary>
		/// Static and shared by every element; GetValidationRules returns it. The element's own
		/// rules come first (rate band required and unique within the table, rate type and type
		/// required, the override-table server check), followed by the standard-rate rules and then
		/// the composite rules.
		/// </summary>
		private static readonly BOValidationRule[] rules = ArrayHelper.Combine<BOValidationRule>(
			new BOValidationRule[]
			{
				new BORequiredPropertyRule(Properties.RateBandProperty.GetDescriptor()),
				new BOUniqueKeyRule<RateBand>(Properties.RateBandProperty.GetDescriptor()),
				new BORequiredPropertyRule(Properties.RateTypeProperty.GetDescriptor()),
				new BORequiredPropertyRule(Properties.TypeProperty.GetDescriptor()),
				new ElementInOverrideTableRule()
			},
			ArrayHelper.Combine<BOValidationRule>(StandardRateDefinition.Rules.GetRules(), CompositeRateDefinition.Rules.GetRules()));
		#endregion

		#region Constructors/Destructors/Finalizers

		/// <summary>
		/// Private, so no code outside the class can create an element with new.
		/// </summary>
		private BandRateTableElement()
		{
		}
		#endregion

		#region Properties

		public RateBand RateBand
		{
			get { return Properties.RateBandProperty.GetDescriptor().GetValue(this); }
			set { Properties.RateBandProperty.GetDescriptor().SetValue(this, value); }
		}

		public RateType RateType
		{
			get { return Properties.RateTypeProperty.GetDescriptor().GetValue(this); }
			set { Properties.RateTypeProperty.GetDescriptor().SetValue(this, value); }
		}

		public BandRateTableElementType Type
		{
			get { return Properties.TypeProperty.GetDescriptor().GetValue(this); }
			set { Properties.TypeProperty.GetDescriptor().SetValue(this, value); }
		}

		public Currency Currency
		{
			// Reads the actual value rather than the stored one: for non-cost rate types it is the
			// stored currency, which may be null, and for cost rate types the base descriptor
			// decides.
			get { return Properties.CurrencyProperty.GetDescriptor().GetActualValue(this); }
			set { Properties.CurrencyProperty.GetDescriptor().SetValue(this, value); }
		}

		public Currency RateCurrency
		{
			// Gives Currency only for cost rate types and null otherwise; DefaultCurrency is its
			// mirror, so when Currency is non-null exactly one of the two returns it.
			get { using (this.OpenSynchronizationScope()) return RateType.IsCostRate() ? Currency : null; }
		}

		public Currency DefaultCurrency
		{
			// Gives Currency for non-cost rate types and null for cost rate types.
			get { using (this.OpenSynchronizationScope()) return RateType.IsCostRate() ? null : Currency; }
		}

		public TimeFrame? EffectiveDate
		{
			get { return Properties.EffectiveDateProperty.GetDescriptor().GetNullableValue(this); }
			set { Properties.EffectiveDateProperty.GetDescriptor().SetNullableValue(this, value); }
		}

		public DirectRateDefinition DirectRates
		{
			// Returns the field under the synchronization scope without an accessibility check.
			get { using (this.OpenSynchronizationScope()) return directRates; }
		}

		public CompositeRateDefinition CompositeRates
		{
			get { using (this.OpenSynchronizationScope()) return compositeRates; }
		}
		#endregion

		#region Methods

		/// <summary>
		/// Adds synchronization and an accessibility check around InternalIsBasedOn, which does the
		/// graph walk.
		/// </summary>
		public bool IsBasedOn(BandRateTableElement element)
		{
			using (this.OpenSynchronizationScope())
			{
				EnsureIsAccessible();
				return InternalIsBasedOn(element);
			}
		}

		/// <summary>
		/// Only persistent elements are checked; the server is asked whether anything depends on
		/// the element staying on Hours, and EnsureNoUsage is called with the result.
		/// </summary>
		internal static void EnsureCanSwitchFromHours(BandRateTableElement component)
		{
			if (component.IsPersistent())
				ObjectUsageInfo.EnsureNoUsage(new CanSwitchFromHoursUsageInfo(component));
		}

		/// <summary>
		/// Refreshes the table's indexes first so that pending edits to RateBand are in the index.
		/// The element itself is among the matches, so it is skipped; any other element with the
		/// same band makes the rule fail. Example: two rows both set to band X each find the other
		/// and both fail.
		/// </summary>
		internal override bool ValidateUniqueKeyRule(BOUniqueKeyRule sender, ref BOValidationRuleError errorInfo)
		{
			EditManager.UpdateIndexes(parentCollection);
			foreach (var element in parentCollection.rateBandIndex.FindAll(dataBuffer.RateBand))
			{
				if (!ReferenceEquals(element, this))
				{
					sender.SetErrorInfo(this, ref errorInfo);
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// The base indexes are updated first, then the table's rate band index.
		/// </summary>
		internal override void UpdateIndexes()
		{
			base.UpdateIndexes();
			parentCollection.rateBandIndex.Update(this);
		}

		/// <summary>
		/// Type picks the source: Direct reads from directRates, otherwise the composite definition
		/// sums its bases, which in turn call GetRate on the rows they refer to.
		/// </summary>
		public Rate GetRate(TimeFrame period)
		{
			using (OpenAccessibleScope())
				return dataBuffer.Type == BandRateTableElementType.Direct ? GetDirectRate(period) : GetCompositeRate(period);
		}

		protected override string GetComponentTitle()
		{
			return RateBand.GetNameOrDefault();
		}
		#endregion

		#region Editing

		/// <summary>
		/// The definitions must exist before OnInitializeNew, UpdateContent and the edit-context
		/// overrides, all of which call into them.
		/// </summary>
		protected override void OnPreInitialize()
		{
			base.OnPreInitialize();
			directRates = new DirectRateDefinition(this);
			compositeRates = new CompositeRateDefinition(this);
		}

		/// <summary>
		/// A new element starts as a direct Hours row, before either definition is initialized.
		/// </summary>
		protected override void OnInitializeNew()
		{
			base.OnInitializeNew();
			dataBuffer.RateType = RateType.Hours;
			dataBuffer.Type = BandRateTableElementType.Direct;
			directRates.InitializeNew();
			compositeRates.InitializeNew();
		}

		/// <summary>
		/// Type is copied whatever the data flags are, because both definitions decide whether they
		/// are defined from it.
		/// </summary>
		protected override void UpdateContent(BandRateTableElementData source)
		{
			dataBuffer.Type = source.Type;

			// Master fields are resolved from ids: the band through the library's rate bands and
			// the currency through the workspace currencies; a missing CurrencyId gives a null
			// currency. The effective date is converted to a year time frame.
			if (source.GetDataFlags(CoreDataFlags.Master))
			{
				dataBuffer.RateBand = ParentLibrary.RateBands.Resolve(source.RateBandId);
				dataBuffer.RateType = source.RateType;
				dataBuffer.Currency = source.CurrencyId.HasValue ? ParentWorkspace.Currencies.Resolve(source.CurrencyId.Value) : null;
				dataBuffer.EffectiveDate = source.EffectiveDate.ToTimeFrame(TimeUnit.Year);
			}
			// Direct rates receive their own data and the flags; the composite definition reads
			// the whole source because it needs the type, the period and the base elements.
			directRates.UpdateContent(source.DirectRates, source.DataFlags);
			compositeRates.UpdateContent(source);
		}

		/// <summary>
		/// Mirror of UpdateContent: Type is always written, master fields only when the Master flag
		/// is set on the target.
		/// </summary>
		protected override void PushContent(BandRateTableElementData target)
		{
			target.Type = dataBuffer.Type;

			if (target.GetDataFlags(CoreDataFlags.Master))
			{
				target.RateBandId = dataBuffer.RateBand.Id;
				target.RateType = dataBuffer.RateType;
				// CurrencyId is written only when a currency is set; otherwise the target's
				// current value is left as it is.
				if (dataBuffer.Currency != null)
					target.CurrencyId = dataBuffer.Currency.Id;
				target.EffectiveDate = dataBuffer.EffectiveDate;
			}
			directRates.PushContent(ref target.DirectRates, target.DataFlags);
			compositeRates.PushContent(target);
		}

		/// <summary>
		/// Compares every master field, including Type, so a type switch alone marks master data as
		/// modified.
		/// </summary>
		static bool CommonMasterDataEquals(BandRateTableElementDataBuffer x, BandRateTableElementDataBuffer y)
		{
			return x.Type == y.Type && x.RateBand == y.RateBand && x.RateType == y.RateType && x.Currency == y.Currency && x.EffectiveDate == y.EffectiveDate;
		}

		/// <summary>
		/// The element sets the Master flag first, possibly to false; the definitions run
		/// afterwards and the composite one only ever raises Master to true, so running them in the
		/// other order would let this call clear a change they found.
		/// </summary>
		protected override void UpdateModificationFlags()
		{
			editContext.SetModificationFlags(CoreDataFlags.Master,
				!CommonMasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));

			directRates.UpdateModificationFlags();
			compositeRates.UpdateModificationFlags();
		}

		/// <summary>
		/// Lets the composite definition drop its period once Type is no longer Composite.
		/// </summary>
		protected override void OnEditCommited()
		{
			directRates.OnEditCommited();
			compositeRates.OnEditCommited();
		}

		/// <summary>
		/// Child content of both definitions is deleted within the same undo context before the
		/// base removes the element's own content.
		/// </summary>
		protected override void DeleteChildContent(IUndoContext undoContext)
		{
			directRates.DeleteContent(undoContext);
			compositeRates.DeleteContent(undoContext);
			base.DeleteChildContent(undoContext);
		}

		/// <summary>
		/// Both definitions release their content before the base disposes the element's children.
		/// </summary>
		protected override void DisposeChildContent()
		{
			directRates.DisposeContent();
			compositeRates.DisposeContent();
			base.DisposeChildContent();
		}

		/// <summary>
		/// Only the direct rate definition takes part in edit-context setup, and it is set up
		/// before the base.
		/// </summary>
		protected override void InitializeEditContext()
		{
			directRates.InitializeEditContext();
			base.InitializeEditContext();
		}

		/// <summary>
		/// Null-checked, unlike the other overrides that use directRates.
		/// </summary>
		protected override void DisposeEditContext(BOEditOperationResult editResult)
		{
			if (directRates != null)
				directRates.DisposeEditContext(editResult);
			base.DisposeEditContext(editResult);
		}

		/// <summary>
		/// Direct rates are saved within the same transaction, before the base saves the element.
		/// </summary>
		protected override void OnSave(Transaction transaction)
		{
			directRates.OnSave(transaction);
			base.OnSave(transaction);
		}

		/// <summary>
		/// The rate band supplies the access tags; the result is null when there is no data buffer
		/// or no band.
		/// </summary>
		protected override BusinessObject GetAccessTagSetProvider()
		{
			return dataBuffer?.RateBand;
		}
		#endregion

		#region IBusinessObject Members

		/// <summary>
		/// After the base checks, a deletion is refused when the server reports that the row is
		/// used as an override.
		/// </summary>
		internal override void EnsureCanDelete()
		{
			base.EnsureCanDelete();
			if (!CanChangeElementInOverrideTable(true))
				throw new BOException(this, BOExceptionMessage.CannotDeleteBandRateUsedAsOverride);
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Runs the check against the values now in the data buffer.
		/// </summary>
		private bool CanChangeElementInOverrideTable(bool onDelete)
		{
			return CanChangeElementInOverrideTable(onDelete,
				dataBuffer.RateBand, dataBuffer.RateType, dataBuffer.Currency);
		}

		private bool CanChangeElementInOverrideTable(bool deleting, RateBand rateBand, RateType rateType, Currency currency)
		{
			// Determine if the RateBand/RateType/Currency have changed since loading; except on delete, only validate
			// if they have, otherwise changing the description will be flagged as if the object is
			// overriden elsewhere.
			bool ShouldValidate()
			{
				// Without a band there is nothing to look up, so the change is allowed.
				if (rateBand == null)
					return false;

				// A table that is not persistent cannot be referenced elsewhere yet, so there is
				// nothing to check.
				if (!(Parent.IsPersistent()))
					return false;
				// A new row in a persistent table is always checked.
				if (!(IsPersistent()))
					return true;
				// Deleting a persisted row is always checked.
				if (deleting)
					return true;

				// Without an original buffer, or when band or rate type changed, the row is
				// checked.
				var oDB = editContext?.OriginalDataBuffer;
				if (oDB == null || rateBand != oDB.RateBand || rateType != oDB.RateType)
					return true;

				// Currency changes are looked at only when the rate type is not exactly Cost; for
				// Cost rows an unchanged band and type means no check.
				if (rateType != RateType.Cost)
				{
					if (currency == oDB.Currency)
						return false;

					// Both currencies set and different means a real change.
					if (currency != null && oDB.Currency != null)
						return true;

					// One side is null, which stands for the library currency, so only a non-null
					// value that differs from the library currency counts. Example: original null,
					// new EUR, library EUR gives EUR != EUR, which is false, so nothing is
					// checked.
					var libraryCurrency = this.GetLibrary().Currency;
					return (currency ?? oDB.Currency) != libraryCurrency;
				}

				return false;
			}

			if (!ShouldValidate())
				return true;

			// The operation sent to the server is Delete when deleting, Update for a persistent
			// row and Add for a new one, along with the table id, band id, rate type and currency
			// id (null when no currency). A true result means the change is allowed.
			var serverCommand = new BandRateTableElement_IsValidInOVerrideTable(
				deleting ? BandRateTableElement_IsValidInOVerrideTable.Operation.Delete
						: IsPersistent() ? BandRateTableElement_IsValidInOVerrideTable.Operation.Update
						: BandRateTableElement_IsValidInOVerrideTable.Operation.Add,
				Parent.Id, rateBand.Id, rateType, currency?.Id);
			return (bool)DataManager.ExecuteServerCommand(serverCommand);
		}

		/// <summary>
		/// Runs before copying this element's content into target, so a failing check throws before
		/// the target is touched. It checks, in order, the composite bases, the currency against
		/// the target table's currency mode, and for a persistent target the server checks for a
		/// change of rate currency and for leaving Hours.
		/// </summary>
		private void EnsureCanOverwrite(BandRateTableElement target)
		{
			this.EnsureSameComponentContext(target);

			if (!CompositeRates.IsUndefined())
			{
				// Each base is looked up by rate band in the target's table, which may differ from
				// this one: the band must have a row there, that row must not be the target, and
				// it must not already be based on the target.
				foreach (var baseElement in CompositeRates.BaseElements.items)
				{
					var element = target.ParentCollection.Find(baseElement.DataBuffer.RateBand);
					if (element == null)
						throw new ProPricerException(BOExceptionMessage.BaseRateBandsMissingFromTable);
					if (element == target)
						throw new ProPricerException(BOPropertyExceptionMessage.SelfReference_BandRate);
					if (element.IsBasedOn(target))
						throw new ProPricerException(BOPropertyExceptionMessage.CircularReference_BandRate);
				}
			}

			// The actual currency, so for cost rate types it may come from the descriptor's base
			// logic rather than the stored field.
			var currency = Currency;
			var isCostRate = dataBuffer.RateType.IsCostRate();
			// A target table without multi-currency takes a currency only from a cost rate whose
			// currency equals the target library's currency; any other own currency throws.
			if (currency != null && !target.Parent.MultiCurrency)
			{
				if (!isCostRate || currency != target.GetLibrary().Currency)
					throw new ProPricerException(BOExceptionMessage.Currency_CannotCopyToMultiDisabled);
			}

			// Same rule as RateCurrency: the currency counts only for cost rate types.
			var rateCurrency = isCostRate ? currency : null;
			if (target.IsPersistent())
			{
				// When the rate currency changes, a non-null new one is checked with
				// ignoreChildren set, so the target's own composite bases are skipped; a null one
				// goes through EnsureCanSwitchToRateTypeCost.
				if (rateCurrency != target.RateCurrency)
				{
					if (rateCurrency != null)
						Properties.CurrencyProperty.GetDescriptor().EnsureCanSwitchTo(target, rateCurrency, true);
					else
						Properties.RateTypeProperty.EnsureCanSwitchToRateTypeCost(target);
				}

				// The target loses Hours only when this element's type is not Hours while the
				// target's is.
				if (dataBuffer.RateType != RateType.Hours && target.dataBuffer.RateType == RateType.Hours)
					EnsureCanSwitchFromHours(target);
			}
		}

		/// <summary>
		/// Called only from GetRate, which has already opened the accessible scope.
		/// </summary>
		private Rate GetDirectRate(TimeFrame period)
		{
			return directRates.GetRateInternal(period);
		}

		private Rate GetCompositeRate(TimeFrame period)
		{
			return compositeRates.GetRate(period);
		}

		#endregion

		#region Internal

		/// <summary>
		/// Walks the composite base graph breadth first, starting from this element, to find
		/// whether element is reached. It runs only when this row is composite, element is another
		/// row and both share a table. The loop index follows pending as it grows, so every
		/// composite base added is expanded in turn; direct bases are compared but not expanded.
		/// Example: A is based on B, B on C; A.InternalIsBasedOn(C) checks B, adds it, then finds C
		/// among B's bases and returns true.
		/// </summary>
		internal bool InternalIsBasedOn(BandRateTableElement element)
		{
			if (dataBuffer.Type == BandRateTableElementType.Composite && element != null
				&& element != this && element.Parent == Parent)
			{
				// Starts with capacity 0 and holds the composite rows still to be expanded.
				var pending = new SetBuffer<BandRateTableElement>(0);
				pending.Add(this);
				for (int i = 0; i < pending.Count; i++)
				{
					foreach (var baseElement in pending.GetAt(i).compositeRates.baseElements.items)
					{
						// A base whose rate band has no row in the table gives null here, and
						// is skipped.
						var baseRate = baseElement.GetElement();
						if (baseRate == element)
							return true;
						if (baseRate != null && baseRate.dataBuffer.Type == BandRateTableElementType.Composite)
							pending.Put(baseRate);
					}
				}
			}
			return false;
		}

		/// <summary>
		/// The timescale is the parent table's.
		/// </summary>
		internal TimeUnit InternalTimescale
		{
			get { return Parent.InternalTimescale; }
		}

		/// <summary>
		/// Precision comes from the workspace setting DirectRateDecimals.
		/// </summary>
		internal int InternalRatePrecision
		{
			get { return ParentWorkspace.SystemSettings.DirectRateDecimals; }
		}

		/// <summary>
		/// The table can drop multi-currency only when this row has no currency of its own.
		/// </summary>
		internal bool CanDisableMultiCurrency()
		{
			return !HasOwnCurrency;
		}

		internal bool HasOwnCurrency
		{
			get { return dataBuffer.Currency != null; }
		}
		#endregion

		#region IStandardRateProvider Members

		/// <summary>
		/// Explicit interface access to the direct rate definition, hidden from the debugger view.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		StandardRateDefinition IStandardRateProvider.StandardRates
		{
			get { return DirectRates; }
		}
		#endregion

		#region ICopyable Members

		/// <summary>
		/// Both public overloads go through DoCopyTo; this one passes CopyOptions.Default.
		/// </summary>
		public void CopyTo(BandRateTableElement target)
		{
			this.DoCopyTo<BandRateTableElement, CopyOptions>(target, CopyOptions.Default);
		}

		public void CopyTo(BandRateTableElement target, CopyOptions options)
		{
			this.DoCopyTo<BandRateTableElement, CopyOptions>(target, options);
		}

		/// <summary>
		/// Copies everything except the target's rate band: the band is saved first and put back
		/// after import when the target had one. EnsureCanOverwrite runs before the export, so a
		/// refused copy leaves the target unchanged. A currency is removed from the exported
		/// content when the target table is not multi-currency.
		/// </summary>
		void ICopyProcessor<BandRateTableElement, CopyOptions>.CopyTo(BandRateTableElement target, CopyOptions options)
		{
			// Without the Content option nothing is copied.
			if (!options.Content)
				return;

			var rateBand = target.dataBuffer.RateBand;
			EnsureCanOverwrite(target);
			var content = ExportContent();
			if (content.CurrencyId.HasValue && !target.Parent.MultiCurrency)
				content.CurrencyId = null;
			target.ImportContent(content, CoreDataFlags.None);
			if (rateBand != null)
				target.dataBuffer.RateBand = rateBand;
		}
		#endregion

		#region ILibraryCurrencyChangeTarget Members

		/// <summary>
		/// Only rows that follow the library currency need work: no currency of their own, a cost
		/// rate type, and direct rates that report a need for the change.
		/// </summary>
		bool ILibraryCurrencyChangeTarget.NeedsChange()
		{
			return dataBuffer.Currency == null && dataBuffer.RateType.IsCostRate() && directRates.NeedsLibraryCurrencyChange();
		}

		/// <summary>
		/// Only direct rates hold stored values; a composite rate is computed from its bases.
		/// </summary>
		void ILibraryCurrencyChangeTarget.Change(LibraryCurrencyChangeOperation operation)
		{
			directRates.LibraryCurrencyChange(operation);
		}
		#endregion

		#region CoreObject Members

		/// <summary>
		/// Returns the shared static array, built once for all elements.
		/// </summary>
		protected override BOValidationRule[] GetValidationRules()
		{
			return rules;
		}

		protected override string CoreDebugDisplay()
		{
			// A row without a band shows "(none)" instead of its name.
			var rateBandName = dataBuffer.RateBand != null ? dataBuffer.RateBand.Name : "(none)";
			return "RateBand: \"" + rateBandName + "\" Type: " + dataBuffer.Type.ToString() + " " + DebugDisplay_State();
		}
		#endregion

		#region Child Objects

		#region CurrencyUsageInfo Class

		/// <summary>
		/// Server usage query for a currency change on this element. The public constructor leaves
		/// the proposal null; GetDetailInfo builds the same query scoped to one proposal. Each
		/// constructor loads its result at once through LoadSynchronized.
		/// </summary>
		private sealed class CurrencyUsageInfo : ServerObjectUsageInfo
		{
			private Currency currency;

			public CurrencyUsageInfo(BusinessEntity target, Currency currency)
				: this(target, currency, null)
			{ }

			private CurrencyUsageInfo(BusinessEntity target, Currency currency, Proposal proposal)
				: base(target, proposal)
			{
				this.currency = currency;
				LoadSynchronized();
			}

			internal override ObjectUsageFunction GetCommand()
			{
				// A null proposal sends a null proposal id.
				return new BandRateElement_CurrencyUsageInfo(Target.Id, Proposal?.Id, currency.Id);
			}

			internal override ObjectUsageInfo GetDetailInfo(Proposal proposal)
			{
				return new CurrencyUsageInfo(Target, currency, proposal);
			}
		}
		#endregion

		#region CanSetCostTypeUsageInfo Class

		/// <summary>
		/// Server usage query run by EnsureCanSwitchToRateTypeCost; its result is loaded in the
		/// constructor.
		/// </summary>
		private sealed class CanSetCostTypeUsageInfo : ServerObjectUsageInfo
		{
			public CanSetCostTypeUsageInfo(BandRateTableElement target)
				: base(target, null)
			{
				LoadSynchronized();
			}

			internal override ObjectUsageFunction GetCommand()
			{
				return new BandRateTableElement_CanSetCostTypeUsageInfo(Target.Id);
			}
		}
		#endregion

		#region CanSwitchFromHoursUsageInfo Class

		/// <summary>
		/// Server usage query run by EnsureCanSwitchFromHours; its result is loaded in the
		/// constructor.
		/// </summary>
		private sealed class CanSwitchFromHoursUsageInfo : ServerObjectUsageInfo
		{
			public CanSwitchFromHoursUsageInfo(BandRateTableElement target)
				: base(target, null)
			{
				LoadSynchronized();
			}

			internal override ObjectUsageFunction GetCommand()
			{
				return new BandRateTableElement_CanSwitchFromHoursUsageInfo(Target.Id);
			}
		}
		#endregion

		#region DataFlags Class

		/// <summary>
		/// Names for the generic detail flags. Detail3 is the one the composite definition uses for
		/// base elements; All combines Master with the three detail flags.
		/// </summary>
		internal sealed class DataFlags : BusinessEntity.DataFlags
		{
			internal const CoreDataFlags DiscreteRates = CoreDataFlags.Detail1;
			internal const CoreDataFlags Escalations = CoreDataFlags.Detail2;
			internal const CoreDataFlags BaseElements = CoreDataFlags.Detail3;
			internal const CoreDataFlags All = CoreDataFlags.Master | DiscreteRates | Escalations | BaseElements;

			private DataFlags()
			{ }
		}
		#endregion

		#region Descriptor Class

		/// <summary>
		/// Maps property ids to descriptors: first the element's own, then the standard rate
		/// definition's, then the composite definition's, and finally the base descriptor for
		/// anything else.
		/// </summary>
		private sealed class Descriptor : BODescriptor
		{
			private Descriptor()
			{
			}

			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				if (propertyId == PropertyIds.Type)
					return Properties.TypeProperty.GetDescriptor();
				if (propertyId == PropertyIds.RateBand)
					return Properties.RateBandProperty.GetDescriptor();
				if (propertyId == PropertyIds.RateType)
					return Properties.RateTypeProperty.GetDescriptor();
				if (propertyId == PropertyIds.Currency)
					return Properties.CurrencyProperty.GetDescriptor();
				if (propertyId == PropertyIds.EffectiveDate)
					return Properties.EffectiveDateProperty.GetDescriptor();

				IBOPropertyDescriptor result;
				if ((result = StandardRateDefinition.Properties.TryGetDescriptor(propertyId)) != null)
					return result;
				if ((result = CompositeRateDefinition.Properties.TryGetDescriptor(propertyId)) != null)
					return result;

				return base.GetPropertyDescriptor(propertyId);
			}
		}
		#endregion

		#region TypeDependentRequiredPropertyRule Class

		/// <summary>
		/// A required-property rule that is evaluated again when Type changes as well as when its
		/// own property changes, so BaseDate and Extend are rechecked on every type switch.
		/// </summary>
		private sealed class TypeDependentRequiredPropertyRule : BORequiredPropertyRule
		{
			internal TypeDependentRequiredPropertyRule(IBOPropertyDescriptor property)
				: base(property)
			{ }

			protected override bool CoreIsDependentOf(BOPropertyId propertyId)
			{
				return base.CoreIsDependentOf(propertyId)
					|| propertyId.IsAnyOf(PropertyIds.Type);
			}
		}
		#endregion

		#region ElementInOverrideTableRule Class

		/// <summary>
		/// Reruns the override-table server check, with deleting set to false, whenever band, rate
		/// type or currency changes, and on failure marks all three properties invalid together.
		/// </summary>
		private sealed class ElementInOverrideTableRule : BOValidationRule
		{
			protected override bool CoreIsDependentOf(BOPropertyId propertyId)
			{
				return propertyId.IsAnyOf(PropertyIds.RateBand, PropertyIds.RateType, PropertyIds.Currency);
			}

			internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
			{
				var result = ((BandRateTableElement)component).CanChangeElementInOverrideTable(false);

				if (!result)
				{
					errorInfo.Message = BOExceptionMessage.CannotChangeBandRateUsedAsOverride;
					errorInfo.InvalidProperties.Add(PropertyIds.RateBand, BOPropertyDescription.RateBand);
					errorInfo.InvalidProperties.Add(PropertyIds.RateType, BOPropertyDescription.RateType);
					errorInfo.InvalidProperties.Add(PropertyIds.Currency, BOPropertyDescription.Currency);
				}

				return result;
			}
		}
		#endregion

		#region Properties Class

		/// <summary>
		/// Each nested descriptor is a singleton returned by its GetDescriptor.
		/// </summary>
		public sealed class Properties : BusinessObject.Properties
		{
			private Properties()
			{ }

			#region RateBandProperty Class

			public sealed class RateBandProperty : BOReferencePropertyDescriptor<BandRateTableElement, RateBand>
			{
				private static readonly RateBandProperty sharedDescriptor = new RateBandProperty();
				public static RateBandProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private RateBandProperty()
					: base(PropertyIds.RateBand)
				{
				}

				protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
				{
					return true;
				}

				protected override BOPropertyValue<RateBand> CoreGetValue(BandRateTableElement component)
				{
					return component.dataBuffer.RateBand;
				}

				/// <summary>
				/// A new band is accepted only after EnsureIsNotUsed passes on the element, and
				/// only then the base checks run.
				/// </summary>
				protected override void EnsureValidValue(BandRateTableElement component, BOPropertyValue<RateBand> value)
				{
					component.EnsureIsNotUsed();
					base.EnsureValidValue(component, value);
				}

				protected override void CoreSetValue(BandRateTableElement component, BOPropertyValue<RateBand> value)
				{
					component.dataBuffer.RateBand = value.Value;
				}
			}
			#endregion

			#region RateTypeProperty Class

			public sealed class RateTypeProperty : BOEnumPropertyDescriptor<BandRateTableElement, RateType>
			{
				private static readonly RateTypeProperty sharedDescriptor = new RateTypeProperty();
				public static RateTypeProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private RateTypeProperty() : base(PropertyIds.RateType) { }

				protected override BOPropertyValue<RateType> CoreGetValue(BandRateTableElement component)
				{
					return component.dataBuffer.RateType;
				}

				/// <summary>
				/// Checks before a rate type change. Going from non-cost to cost runs the currency
				/// check for the stored currency, or the library currency when none is stored.
				/// Going from cost to non-cost runs EnsureCanSwitchToRateTypeCost. Whenever the old
				/// value is Hours, whatever the new one is, the Hours usage check runs as well.
				/// </summary>
				protected override void EnsureValidValue(BandRateTableElement component, BOPropertyValue<RateType> value)
				{
					base.EnsureValidValue(component, value);
					var oldValue = component.dataBuffer.RateType;
					if (!oldValue.IsCostRate() && value.Value.IsCostRate())
					{
						CurrencyProperty.GetDescriptor().EnsureCanSwitchTo(component,
							component.dataBuffer.Currency ?? component.GetLibrary().Currency, false);
					}
					else if (oldValue.IsCostRate() && !value.Value.IsCostRate())
					{
						EnsureCanSwitchToRateTypeCost(component);
					}

					if (oldValue == RateType.Hours)
						EnsureCanSwitchFromHours(component);
				}

				protected override void CoreSetValue(BandRateTableElement component, BOPropertyValue<RateType> value)
				{
					component.dataBuffer.RateType = value.Value;
				}

				/// <summary>
				/// Only persistent rows whose rate currency differs from the library currency go to
				/// the server; RateCurrency is null for non-cost types, so those rows are compared
				/// as null against the library currency.
				/// </summary>
				internal static void EnsureCanSwitchToRateTypeCost(BandRateTableElement component)
				{
					if (component.IsPersistent() && component.RateCurrency != component.GetLibrary().Currency)
						ObjectUsageInfo.EnsureNoUsage(new CanSetCostTypeUsageInfo(component));
				}
			}
			#endregion

			#region CurrencyProperty Class

			/// <summary>
			/// Constructed with a null id.
			/// </summary>
			public sealed class CurrencyProperty : BOLibraryCurrencyPropertyDescriptor<BandRateTableElement>
			{
				private static readonly CurrencyProperty sharedDescriptor = new CurrencyProperty();
				public static CurrencyProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private CurrencyProperty()
					: base(null)
				{
				}

				protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
				{
					return BOPropertyAttribute.Dynamic(false);
				}

				/// <summary>
				/// Undefined for a row in a table that is not multi-currency.
				/// </summary>
				protected override bool CoreIsUndefined(BandRateTableElement component)
				{
					return component.Parent.MultiCurrency == false;
				}

				/// <summary>
				/// Read-only for a cost composite that already has bases, because EnsureCanSwitchTo
				/// requires those bases to match the currency.
				/// </summary>
				protected override bool CoreIsReadOnly(BandRateTableElement component)
				{
					return component.dataBuffer.RateType.IsCostRate()
						&& component.dataBuffer.Type == BandRateTableElementType.Composite
						&& component.CompositeRates.BaseElements.Count > 0;
				}

				protected override Currency GetValueCore(BandRateTableElement component)
				{
					return component.dataBuffer.Currency;
				}

				protected override Currency GetActualValueCore(BandRateTableElement component)
				{
					// Non-cost rate types return the stored value as is; cost rate types defer to
					// the base descriptor.
					return !component.dataBuffer.RateType.IsCostRate()
						? GetValueCore(component) : base.GetActualValueCore(component);
				}

				/// <summary>
				/// Only cost rate types are checked further. Null on either side means the library
				/// currency, so the comparison is between effective currencies. Example: library
				/// USD, stored null, new USD gives USD == USD and no check.
				/// </summary>
				protected override void EnsureValidValue(BandRateTableElement component, BOPropertyValue<Currency> value)
				{
					base.EnsureValidValue(component, value);
					if (!component.dataBuffer.RateType.IsCostRate())
						return;

					var libraryCurrency = component.GetLibrary().Currency;
					var newCurrency = value.Value ?? libraryCurrency;
					var oldCurrency = component.dataBuffer.Currency ?? libraryCurrency;

					if (newCurrency == oldCurrency)
						return;

					EnsureCanSwitchTo(component, newCurrency);
				}

				/// <summary>
				/// Converts the direct rate values while the old currency is still in the buffer,
				/// so it must run before the assignment below.
				/// </summary>
				protected override void CoreSetValue(BandRateTableElement component, BOPropertyValue<Currency> value)
				{
					if (component.dataBuffer.RateType.IsCostRate())
						UpdateCurrencyValues(component, component.dataBuffer.Currency, value.Value);

					component.dataBuffer.Currency = value.Value;
				}

				/// <summary>
				/// Checks whether the element may move to a currency in up to three stages. First,
				/// unless ignoreChildren is set, a composite row in a multi-currency table must
				/// match every cost base. New rows stop after that stage. Then every other
				/// composite in the table that uses this row as a base must stay consistent, and
				/// finally persistent rows ask the server about usage.
				/// </summary>
				internal void EnsureCanSwitchTo(BandRateTableElement component, Currency value, bool ignoreChildren = false)
				{
					if (!ignoreChildren && component.Parent.MultiCurrency && component.dataBuffer.Type == BandRateTableElementType.Composite)
					{
						foreach (var compositeBaseElement in component.CompositeRates.BaseElements.items)
						{
							var baseElement = compositeBaseElement.Element;
							if (baseElement.RateType.IsCostRate() && baseElement.RateCurrency != value)
							{
								throw BOPropertyExceptions.InvalidValue(component, this, value,
									string.Format(BOPropertyExceptionMessage.CompositeElement_CurrencyNotValidForBases.Value,
									value.Name));
							}
						}
					}

					if (component.IsNew())
						return;

					foreach (var element in component.ParentCollection.items)
					{
						if (element != component && element.Type == BandRateTableElementType.Composite)
						{
							var compositeBaseElement = element.CompositeRates.BaseElements.Find(component.dataBuffer.RateBand);
							if (compositeBaseElement != null)
							{
								// A cost composite using this row must have the new currency as
								// its own rate currency.
								if (element.RateType.IsCostRate())
								{
									if (element.RateCurrency != value)
									{
										throw BOPropertyExceptions.InvalidValue(component, this, value,
											string.Format(BOPropertyExceptionMessage.BandRateTableElement_CurrencyNotValidForCompositeBase.Value,
											value.Name));
									}
								}
								else
								{
									// A non-cost composite using this row must keep all its other
									// cost bases in the new currency.
									foreach (var baseElement in element.CompositeRates.BaseElements.items)
									{
										var baseElementHandle = baseElement.Element;
										if (baseElementHandle != component && baseElementHandle.RateType.IsCostRate()
											&& baseElementHandle.RateCurrency != value)
										{
											throw BOPropertyExceptions.InvalidValue(component, this, value,
												string.Format(BOPropertyExceptionMessage.BandRateTableElement_CurrencyNotValidForCompositeBase.Value,
												value.Name));
										}
									}
								}
							}
						}
					}

					if (component.IsPersistent())
						ObjectUsageInfo.EnsureNoUsage(new CurrencyUsageInfo(component, value));
				}

				/// <summary>
				/// Leaves the values unchanged when the edit context has no currency change
				/// handler, when the effective currencies are the same, when the direct rates need
				/// no update, or when the handler gives no exchange rate; otherwise the direct
				/// rates are converted with that rate.
				/// </summary>
				private void UpdateCurrencyValues(BandRateTableElement component, Currency oldValue, Currency newValue)
				{
					if (!component.editContext.GetCurrencyChangeHandler(out var handler))
						return;

					var oldCurrency = oldValue ?? component.GetLibrary().Currency;
					var newCurrency = newValue ?? component.GetLibrary().Currency;
					if (newCurrency == oldCurrency)
						return;

					if (!component.directRates.NeedsUpdateCurrencyValues())
						return;

					if (!handler.GetExchangeRate(oldCurrency, newCurrency, out var exchangeRate))
						return;

					component.directRates.UpdateCurrencyValues(component.editContext, exchangeRate);
				}
			}
			#endregion

			#region TypeProperty Class

			public sealed class TypeProperty : BOEnumPropertyDescriptor<BandRateTableElement, BandRateTableElementType>
			{
				private static readonly TypeProperty sharedDescriptor = new TypeProperty();
				public static TypeProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private TypeProperty()
					: base(PropertyIds.Type)
				{
				}

				protected override BOPropertyAttribute<string> CoreGetDescription(IComponentContext context)
				{
					return BOPropertyDescription.BandType.Value;
				}

				protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
				{
					return BOPropertyAttribute.Dynamic(false);
				}

				/// <summary>
				/// Type can change only while the active definition is empty: a direct row with
				/// detail definitions, or a composite row with any base, reports read-only.
				/// </summary>
				protected override bool CoreIsReadOnly(BandRateTableElement component)
				{
					if (component.dataBuffer.Type == BandRateTableElementType.Direct)
						return component.DirectRates.ContainsDetailDefinitionsCore();
					else
						return component.CompositeRates.BaseElements.Count > 0;
				}

				protected override BOPropertyValue<BandRateTableElementType> CoreGetValue(BandRateTableElement component)
				{
					return component.dataBuffer.Type;
				}

				protected override void CoreSetValue(BandRateTableElement component, BOPropertyValue<BandRateTableElementType> value)
				{
					component.dataBuffer.Type = value.Value;
				}
			}
			#endregion

			#region EffectiveDateProperty Class

			public sealed class EffectiveDateProperty : BOEffectiveDatePropertyDescriptor<BandRateTableElement>
			{
				private static readonly EffectiveDateProperty sharedDescriptor = new EffectiveDateProperty();
				public static EffectiveDateProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private EffectiveDateProperty()
					: base(null)
				{
				}

				/// <summary>
				/// The nullable stored date becomes a property value, and an empty value is stored
				/// back as null.
				/// </summary>
				protected override BOPropertyValue<TimeFrame> CoreGetValue(BandRateTableElement component)
				{
					return component.dataBuffer.EffectiveDate.ToPropertyValue();
				}

				protected override void CoreSetValue(BandRateTableElement component, BOPropertyValue<TimeFrame> value)
				{
					component.dataBuffer.EffectiveDate = value.ToNullable();
				}
			}
			#endregion

		}
		#endregion

		#region DirectRateDefinition Class

		/// <summary>
		/// Standard rate definition bound to the element: its timescale is the table's, its
		/// precision is the workspace setting, and it reports itself undefined unless Type is
		/// Direct.
		/// </summary>
		public sealed class DirectRateDefinition : StandardRateDefinition<BandRateTableElement>
		{
			internal DirectRateDefinition(BandRateTableElement parent)
				: base(parent)
			{ }

			internal override TimeUnit InternalTimescale
			{
				get { return Parent.InternalTimescale; }
			}

			internal override int? InternalRatePrecision
			{
				get { return Parent.InternalRatePrecision; }
			}

			internal override bool CoreIsUndefined() { return Parent.dataBuffer.Type != BandRateTableElementType.Direct; }

			internal override int GetFactorPrecision()
			{
				// Factors are kept to 6 decimals.
				return 6;
			}
		}
		#endregion

		#region CompositeRateDefinition Class

		/// <summary>
		/// Composite rate source: its base elements live in baseElements, while base date and
		/// extend are stored in the parent's data buffer as RatePeriod. A rate exists only for
		/// periods the RatePeriod defines and is the sum of each base's rate times its factor.
		/// </summary>
		public sealed class CompositeRateDefinition : IRateSource
		{
			#region Fields

			private BandRateTableElement parent;
			internal BaseElementCollection baseElements;
			#endregion

			#region Constructors/Destructors/Finalizers

			internal CompositeRateDefinition(BandRateTableElement parent)
			{
				this.parent = parent;
				// Creates the base element collection, owned by the parent element.
				BaseElementCollection.Initialize(ref baseElements, this.parent);
			}
			#endregion

			#region Properties

			public BandRateTableElement Parent
			{
				get { return parent; }
			}

			/// <summary>
			/// Undefined when the parent is not accessible or is not a composite row.
			/// </summary>
			public bool IsUndefined()
			{
				using (Parent.OpenSynchronizationScope())
					return !parent.IsAccessible() || CoreIsUndefined();
			}

			public TimeUnit Timescale
			{
				get
				{
					using (Parent.OpenSynchronizationScope())
					{
						EnsureIsAccessible();
						return InternalTimescale;
					}
				}
			}

			/// <summary>
			/// Base date and extend are read and written through descriptors on the parent element,
			/// so the parent's edit and validation rules apply.
			/// </summary>
			public TimeFrame BaseDate
			{
				get { return Properties.BaseDateProperty.GetDescriptor().GetValue(parent); }
				set { Properties.BaseDateProperty.GetDescriptor().SetValue(parent, value); }
			}

			public int Extend
			{
				get { return Properties.ExtendProperty.GetDescriptor().GetValue(parent); }
				set { Properties.ExtendProperty.GetDescriptor().SetValue(parent, value); }
			}

			public BaseElementCollection BaseElements
			{
				get
				{
					using (Parent.OpenSynchronizationScope())
					{
						EnsureIsAccessible();
						return baseElements;
					}
				}
			}
			#endregion

			#region Methods

			/// <summary>
			/// Requires an edit in progress and a composite row; removes every base and resets the
			/// period, then invalidates BaseDate and Extend so their required rules run again.
			/// </summary>
			public void Clear()
			{
				using (Parent.OpenSynchronizationScope())
				{
					EnsureCanModify();
					baseElements.Clear();
					DataBuffer.RatePeriod = default(RatePeriodDataBuffer);
					parent.ValidationManager.Invalidate(PropertyIds.BaseDate);
					parent.ValidationManager.Invalidate(PropertyIds.Extend);
				}
			}
			#endregion
			#region IRateSource Members

			IRateProvider IRateSource.Provider { get { return parent; } }
			#endregion

			#region Internal

			internal BaseElementCollection InternalBaseElements
			{
				get { return baseElements; }
			}

			internal TimeUnit InternalTimescale
			{
				get { return parent.InternalTimescale; }
			}

			internal BandRateTableElementDataBuffer DataBuffer
			{
				get { return parent.DataBuffer; }
			}

			internal bool CoreIsUndefined() { return DataBuffer.Type != BandRateTableElementType.Composite; }

			private void EnsureIsAccessible()
			{
				parent.EnsureIsAccessible();
			}

			private void EnsureIsDefined()
			{
				parent.EnsureStateCondition(!CoreIsUndefined());
			}

			private void EnsureCanModify()
			{
				parent.EnsureIsEditing();
				EnsureIsDefined();
			}

			/// <summary>
			/// The default calculation asks each base for its own contribution.
			/// </summary>
			internal Rate GetRate(TimeFrame period)
			{
				return GetRate(period, (item, date) => item.CalculateRate(date));
			}

			/// <summary>
			/// The period is first converted to the table's timescale; outside the RatePeriod the
			/// result is Rate.Undefined, not zero.
			/// </summary>
			internal Rate GetRate(TimeFrame period, Func<BaseElement, TimeFrame, double> calculateRate)
			{
				period = period.ConvertTo(InternalTimescale);
				if (DataBuffer.RatePeriod.Defines(period))
					return new Rate(this, CalculateRate(period, calculateRate));

				return Rate.Undefined;
			}

			/// <summary>
			/// Sums over every base; with no bases the sum is 0. Example: bases with rates 50 and
			/// 20 and factors 1 and 0.5 give 50 + 10 = 60.
			/// </summary>
			internal double CalculateRate(TimeFrame period, Func<BaseElement, TimeFrame, double> calculateRate)
			{
				double rate = 0;
				foreach (var element in baseElements.GetInternalIterator())
				{
					rate += calculateRate(element, period);
				}
				return rate;
			}

			internal void InitializeNew()
			{ }
			#endregion

			#region Editing

			/// <summary>
			/// With master data, the period is loaded only for a composite source and reset
			/// otherwise; with Detail3, the bases are loaded.
			/// </summary>
			internal void UpdateContent(BandRateTableElementData source)
			{
				if (source.GetDataFlags(CoreDataFlags.Master))
				{
					if (source.Type == BandRateTableElementType.Composite)
						DataBuffer.RatePeriod.UpdateContent(source.CompositeRates.Period, InternalTimescale);
					else
						DataBuffer.RatePeriod = default(RatePeriodDataBuffer);
				}
				if (source.GetDataFlags(CoreDataFlags.Detail3))
					baseElements.UpdateContent(source.CompositeRates.BaseElements);
			}

			/// <summary>
			/// A non-composite row writes nothing composite; otherwise the period goes with master
			/// data and the bases with Detail3.
			/// </summary>
			internal void PushContent(BandRateTableElementData target)
			{
				if (CoreIsUndefined())
					return;

				if (target.GetDataFlags(CoreDataFlags.Master))
					DataBuffer.RatePeriod.PushContent(ref target.CompositeRates.Period);

				if (target.GetDataFlags(CoreDataFlags.Detail3))
					target.CompositeRates.BaseElements = baseElements.GetContent();
			}

			/// <summary>
			/// Sets flags from how Type moved since the edit began. From non-composite: still
			/// non-composite clears Detail3; now composite sets Detail3 when there are bases and
			/// always sets Master. From composite: now non-composite sets Master; still composite
			/// sets Master only when the period changed. Master is never cleared here.
			/// </summary>
			internal void UpdateModificationFlags()
			{
				var dataBuffer = DataBuffer;
				var editContext = parent.EditContext;
				var originalDataBuffer = editContext.OriginalDataBuffer;

				if (originalDataBuffer.Type != BandRateTableElementType.Composite)
				{
					if (CoreIsUndefined())
						editContext.SetModificationFlags(CoreDataFlags.Detail3, false);
					else
					{
						editContext.SetModificationFlags(CoreDataFlags.Detail3, baseElements.Count > 0);
						editContext.SetModificationFlags(CoreDataFlags.Master, true);
					}
				}
				else
				{
					if (CoreIsUndefined())
						editContext.SetModificationFlags(CoreDataFlags.Master, true);
					else
					{
						if (!dataBuffer.RatePeriod.Equals(originalDataBuffer.RatePeriod))
							editContext.SetModificationFlags(CoreDataFlags.Master, true);
					}
				}
			}

			/// <summary>
			/// After a commit, a row that is no longer composite drops its period.
			/// </summary>
			internal void OnEditCommited()
			{
				if (CoreIsUndefined())
					DataBuffer.RatePeriod = default(RatePeriodDataBuffer);
			}

			internal void DeleteContent(IUndoContext undoContext)
			{
				baseElements.DeleteContent(undoContext);
			}

			internal void DisposeContent()
			{
				CoreComponent.Dispose(ref baseElements);
			}
			#endregion

			#region Event Handlers

			/// <summary>
			/// Called when the base collection is edited: marks Detail3 modified and invalidates
			/// Bases so BasesRequiredRule runs again.
			/// </summary>
			internal void BaseElementsEdited()
			{
				parent.EditContext.SetModificationFlags(CoreDataFlags.Detail3, true);
				parent.ValidationManager.Invalidate(PropertyIds.Bases);
			}
			#endregion

			#region Rules

			public static class Rules
			{
				/// <summary>
				/// Shared by every element; appended to the element's own rules.
				/// </summary>
				private static readonly BOValidationRule[] rules = new BOValidationRule[]
				{
					new TypeDependentRequiredPropertyRule(Properties.BaseDateProperty.GetDescriptor()),
					new TypeDependentRequiredPropertyRule(Properties.ExtendProperty.GetDescriptor()),
					new PeriodRule(),
					new BasesRequiredRule()
				};

				internal static BOValidationRule[] GetRules()
				{
					return rules;
				}

				public sealed class PeriodRule : BOBaseDateExtendRule
				{
					internal PeriodRule()
						: base(Properties.BaseDateProperty.GetDescriptor(), Properties.ExtendProperty.GetDescriptor())
					{ }

					protected override bool CoreIsDependentOf(BOPropertyId propertyId)
					{
						return base.CoreIsDependentOf(propertyId)
							|| propertyId.IsAnyOf(PropertyIds.Type);
					}

					/// <summary>
					/// Only composite rows have their base date and extend checked.
					/// </summary>
					internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
					{
						return ((BandRateTableElement)component).Type != BandRateTableElementType.Composite
							|| base.Validate(component, ref errorInfo);
					}
				}

				public sealed class BasesRequiredRule : BOValidationRule
				{
					internal BasesRequiredRule()
					{ }

					protected override bool CoreIsDependentOf(BOPropertyId propertyId)
					{
						return propertyId.IsAnyOf(PropertyIds.Bases, PropertyIds.Type);
					}

					/// <summary>
					/// A composite row needs at least one permanent base; otherwise Bases is marked
					/// invalid.
					/// </summary>
					internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
					{
						var element = (BandRateTableElement)component;
						if (element.Type == BandRateTableElementType.Composite
							&& element.CompositeRates.BaseElements.PermanentItemCount == 0)
						{
							errorInfo.InvalidProperties.Add(PropertyIds.Bases, BOPropertyDescription.BandRateBases);
							errorInfo.Message = BOExceptionMessage.BandRate_BasesRequired;
							return false;
						}
						return true;
					}
				}
			}
			#endregion

			#region Properties Classes

			public static class Properties
			{
				/// <summary>
				/// Returns null for ids it does not own, so the element descriptor goes on to the
				/// next source.
				/// </summary>
				internal static IBOPropertyDescriptor TryGetDescriptor(BOPropertyId propertyId)
				{
					if (propertyId == PropertyIds.BaseDate)
						return Properties.BaseDateProperty.GetDescriptor();
					if (propertyId == PropertyIds.Extend)
						return Properties.ExtendProperty.GetDescriptor();

					return null;
				}

				#region BaseDateProperty Class

				public sealed class BaseDateProperty : BOSystemDatePropertyDescriptor<BandRateTableElement>
				{
					private static readonly BaseDateProperty sharedDescriptor = new BaseDateProperty();
					public static BaseDateProperty GetDescriptor()
					{
						return sharedDescriptor;
					}

					private BaseDateProperty()
						: base(PropertyIds.BaseDate)
					{
					}

					protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
					{
						return BOPropertyAttribute.Dynamic(true);
					}

					/// <summary>
					/// Undefined unless the row is composite.
					/// </summary>
					protected override bool CoreIsUndefined(BandRateTableElement component)
					{
						return component.CompositeRates.CoreIsUndefined();
					}

					protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
					{
						return true;
					}

					/// <summary>
					/// The date unit follows the table's timescale.
					/// </summary>
					protected override TimeUnit CoreGetUnit(BandRateTableElement component)
					{
						return component.InternalTimescale;
					}

					protected override BOPropertyValue<TimeFrame> CoreGetValue(BandRateTableElement component)
					{
						return component.dataBuffer.RatePeriod.BaseDate.ToPropertyValue();
					}

					protected override void CoreSetValue(BandRateTableElement component, BOPropertyValue<TimeFrame> value)
					{
						component.dataBuffer.RatePeriod.BaseDate = value.Value;
					}
				}
				#endregion

				#region ExtendProperty Class

				public sealed class ExtendProperty : BOIntegerPropertyDescriptor<BandRateTableElement, int>
				{
					private static readonly ExtendProperty sharedDescriptor = new ExtendProperty();
					public static ExtendProperty GetDescriptor()
					{
						return sharedDescriptor;
					}

					private ExtendProperty()
						: base(PropertyIds.Extend)
					{
					}

					protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
					{
						return BOPropertyAttribute.Dynamic(true);
					}

					protected override bool CoreIsUndefined(BandRateTableElement component)
					{
						return component.CompositeRates.CoreIsUndefined();
					}

					protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
					{
						return true;
					}

					/// <summary>
					/// The upper bound 32767 matches Int16.MaxValue, the width in which
					/// RatePeriod.Extend is stored.
					/// </summary>
					protected override ValueRange<int> CoreGetRange(IComponentContext context)
					{
						return Range(0, 32767, RangeBounds.Exclusive);
					}

					protected override BOPropertyValue<int> CoreGetValue(BandRateTableElement component)
					{
						int result = component.dataBuffer.RatePeriod.Extend;
						// A stored 0 is reported as empty, so the required rule treats zero as
						// missing.
						return result != 0 ? result : EmptyValue;
					}

					protected override void CoreSetValue(BandRateTableElement component, BOPropertyValue<int> value)
					{
						// Stored as a 16-bit value by an unchecked cast.
						component.dataBuffer.RatePeriod.Extend = unchecked((Int16)value.Value);
					}
				}
				#endregion

			}
			#endregion

			#region BaseElementCollection Class

			/// <summary>
			/// Ordered set of a composite row's bases; it is undefined whenever the owning
			/// definition is.
			/// </summary>
			public sealed class BaseElementCollection
				: ChildEntity<BandRateTableElement, BaseElementCollection, BaseElement,
					CompositeRateDefinitionData.BaseElement, BandRateTableElementDataBuffer.BaseElement,
					BOEditContext<BandRateTableElementDataBuffer.BaseElement>>.BMCollection
			{
				private BaseElementCollection()
				{ }

				public BandRateTableElement.CompositeRateDefinition ParentDefinition
				{
					get { return Parent.CompositeRates; }
				}

				/// <summary>
				/// Linear search by rate band; null when no base uses that band.
				/// </summary>
				public BaseElement Find(RateBand rateBand)
				{
					using (OpenAccessibleScope())
					{
						foreach (var element in items)
							if (element.RateBand == rateBand)
								return element;
					}

					return null;
				}

				protected override bool CoreIsUndefined() { return ParentDefinition.CoreIsUndefined(); }

				/// <summary>
				/// The definition is notified before the base raises the edit event.
				/// </summary>
				protected override void OnEdited(BOCollectionEditEventArgs e)
				{
					ParentDefinition.BaseElementsEdited();
					base.OnEdited(e);
				}
			}
			#endregion
			#region BaseElement Class

			/// <summary>
			/// One base of a composite: a rate band whose row in the same table is added in, scaled
			/// by Factor. The band is required and unique within the collection, and a new base
			/// starts with factor 1.
			/// </summary>
			[BODescriptorType(typeof(Descriptor))]
			public sealed class BaseElement
				: ChildEntity<BandRateTableElement, BaseElementCollection, BaseElement,
					CompositeRateDefinitionData.BaseElement, BandRateTableElementDataBuffer.BaseElement,
					BOEditContext<BandRateTableElementDataBuffer.BaseElement>>.BMObject
			{
				private static readonly BOValidationRule[] rules = new BOValidationRule[] {
					new BORequiredPropertyRule(Properties.RateBandProperty.GetDescriptor()),
					new BORequiredPropertyRule(Properties.FactorProperty.GetDescriptor()),
					new BOUniqueKeyRule<RateBand>(Properties.RateBandProperty.GetDescriptor())
				 };

				#region Constructors/Destructors/Finalizers

				private BaseElement()
				{ }
				#endregion

				#region Descriptor Class

				private sealed class Descriptor : BODescriptor
				{
					public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
					{
						if (propertyId == PropertyIds.RateBand)
							return Properties.RateBandProperty.GetDescriptor();
						else if (propertyId == PropertyIds.Factor)
							return Properties.FactorProperty.GetDescriptor();

						return base.GetPropertyDescriptor(propertyId);
					}

				}
				#endregion


				protected override string GetComponentTitle()
				{
					return RateBand.GetNameOrDefault();
				}

				protected override void OnInitializeNew()
				{
					base.OnInitializeNew();
					dataBuffer.Factor = 1;
				}

				protected override void UpdateContent(CompositeRateDefinitionData.BaseElement source)
				{
					// The band is resolved from the library by ItemId.
					dataBuffer.RateBand = ParentLibrary.RateBands.Resolve(source.ItemId);
					dataBuffer.Factor = source.Factor;
				}

				protected override void PushContent(ref CompositeRateDefinitionData.BaseElement target)
				{
					target.ItemId = dataBuffer.RateBand.Id;
					target.Factor = dataBuffer.Factor;
				}

				protected override bool DataEquals(BandRateTableElementDataBuffer.BaseElement x,
					BandRateTableElementDataBuffer.BaseElement y)
				{
					return x.RateBand == y.RateBand && x.Factor == y.Factor;
				}

				protected override BOValidationRule[] GetValidationRules()
				{
					return rules;
				}

				public BandRateTableElement.CompositeRateDefinition ParentDefinition
				{
					get { return parentCollection.ParentDefinition; }
				}

				public RateBand RateBand
				{
					get { return Properties.RateBandProperty.GetDescriptor().GetValue(this); }
					set { Properties.RateBandProperty.GetDescriptor().SetValue(this, value); }
				}

				/// <summary>
				/// The row in the parent's table that carries this base's band; null when the table
				/// has no such row.
				/// </summary>
				public BandRateTableElement Element
				{
					get
					{
						using (this.OpenSynchronizationScope())
						{
							EnsureIsAccessible();
							return GetElement();
						}
					}
				}

				public double Factor
				{
					get { return Properties.FactorProperty.GetDescriptor().GetValue(this); }
					set { Properties.FactorProperty.GetDescriptor().SetValue(this, value); }
				}

				public BandRateTable ParentTable
				{
					// The table that owns the parent element.
					get { return Parent.Parent; }
				}
				#region Properties Classes

				public sealed class Properties : BusinessObject.Properties
				{
					private Properties()
					{ }

					#region RateBandProperty Class

					public sealed class RateBandProperty : BOReferencePropertyDescriptor<BaseElement, RateBand>
					{
						private static readonly RateBandProperty sharedDescriptor = new RateBandProperty();
						public static RateBandProperty GetDescriptor()
						{
							return sharedDescriptor;
						}

						private RateBandProperty() : base(PropertyIds.RateBand) { }

						protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
						{
							return true;
						}

						/// <summary>
						/// A base band must have a row in the table and must not be the parent row;
						/// it must not be based on the parent (checked only when the parent is not
						/// new). In a multi-currency table a cost base must match the currency: for
						/// a cost parent it must equal the parent's rate currency, and for a
						/// non-cost parent it must equal that of the first other cost base found,
						/// after which the loop stops. Example: adding base B to A when B is
						/// already based on A is refused as circular.
						/// </summary>
						protected override void EnsureValidValue(BaseElement component, BOPropertyValue<RateBand> value)
						{
							base.EnsureValidValue(component, value);
							var element = component.Parent.ParentCollection.Find(value.Value);
							if (element == null)
							{
								throw BOPropertyExceptions.InvalidValue(
									component, this, value.Value, BOPropertyExceptionMessage.InvalidValue_NotInRateTable.Value);
							}
							else if (element == component.Parent)
							{
								throw BOPropertyExceptions.InvalidValue(
									component, this, value.Value, BOPropertyExceptionMessage.SelfReference_BandRate);
							}
							else if (!component.Parent.IsNew() && element.InternalIsBasedOn(component.Parent))
							{
								throw BOPropertyExceptions.InvalidValue(
									component, this, value.Value, BOPropertyExceptionMessage.CircularReference_BandRate.Value);
							}
							else if (element.RateType.IsCostRate() && component.ParentTable.MultiCurrency)
							{
								if (component.Parent.RateType.IsCostRate())
								{
									if (element.RateCurrency != component.Parent.RateCurrency)
									{
										throw BOPropertyExceptions.InvalidValue(
											component, this, value.Value, BOPropertyExceptionMessage.InvalidCompositeBaseElementCurrency);
									}
								}
								else
								{
									foreach (var baseElement in component.ParentCollection.items)
									{
										if (baseElement != component)
										{
											var element2 = baseElement.Element;
											if (element2 != null && element2.RateType.IsCostRate())
											{
												if (element.RateCurrency != element2.RateCurrency)
												{
													throw BOPropertyExceptions.InvalidValue(
														component, this, value.Value, BOPropertyExceptionMessage.InvalidCompositeBaseElementCurrency);
												}
												else
													break;
											}
										}
									}
								}
							}
						}

						protected override BOPropertyValue<RateBand> CoreGetValue(BaseElement component)
						{
							return component.dataBuffer.RateBand;
						}

						protected override void CoreSetValue(BaseElement component, BOPropertyValue<RateBand> value)
						{
							component.dataBuffer.RateBand = value.Value;
						}
					}
					#endregion

					#region FactorProperty Class

					public sealed class FactorProperty : BOFactorPropertyDescriptor<BaseElement>
					{
						private static readonly FactorProperty sharedDescriptor = new FactorProperty();
						public static FactorProperty GetDescriptor()
						{
							return sharedDescriptor;
						}

						private FactorProperty()
							: base(null)
						{
						}

						/// <summary>
						/// An empty factor is read as 0.
						/// </summary>
						protected override double? CoreGetEmptySubstitute()
						{
							return 0;
						}

						/// <summary>
						/// Factor range 0 to 10 with exclusive bounds.
						/// </summary>
						protected override ValueRange<double> CoreGetRange(IComponentContext context)
						{
							return Range(0.0, 10.0, RangeBounds.Exclusive);
						}

						protected override BOPropertyValue<double> CoreGetValue(BaseElement component)
						{
							return component.dataBuffer.Factor;
						}

						protected override void CoreSetValue(BaseElement component, BOPropertyValue<double> value)
						{
							component.dataBuffer.Factor = value.Value;
						}
					}
					#endregion

				}
				#endregion

				/// <summary>
				/// Looks up the band in the parent's table, so a band with no row gives null.
				/// </summary>
				internal BandRateTableElement GetElement()
				{
					return Parent.ParentCollection.Find(dataBuffer.RateBand);
				}

				/// <summary>
				/// Example: a base row rate of 80 with factor 0.25 contributes 20.
				/// </summary>
				internal double CalculateRate(TimeFrame period)
				{
					double rate = 0;
					// A base with no rate band, with no row for its band, or whose rate is
					// undefined for the period, adds 0.
					var element = dataBuffer.RateBand != null ? GetElement() : null;
					if (element != null)
					{
						var bandRate = element.GetRate(period);
						if (bandRate.IsDefined)
							rate = bandRate.Value * dataBuffer.Factor;
					}
					return rate;
				}
			}
			#endregion
		}
		#endregion

		#endregion
	}
}
