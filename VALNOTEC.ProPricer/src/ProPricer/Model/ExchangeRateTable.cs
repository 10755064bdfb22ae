/*
 * Represents an exchange rate table: a base currency plus per-currency elements, with currency
 * conversion, copying into another table and timescale-edit checks. Public rate lookups open a
 * synchronization scope, check access and reject nulls, then hand off to GetRateInternal.
 * GetRateInternal answers 1 for the base currency and otherwise asks the matching element. The
 * base currency lives in the data buffer and moves to and from the DTO only for master data. Reads
 * and writes go through BaseCurrencyProperty, which locks the currency once the table has
 * elements. IsCurrent and OnDispose share the parent collection's current-table field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
    /// <summary>
    /// Binds the type to the nested Descriptor, which resolves the BaseCurrency property id before
    /// falling back to the rate-table descriptor.
    /// </summary>
    [BODescriptorType(typeof(Descriptor))]
    public sealed class ExchangeRateTable : RateTable<Library, ExchangeRateTableCollection, ExchangeRateTable, Data.Core.DTO.ExchangeRateTableData, Core.DataBuffers.ExchangeRateTableDataBuffer, BOEditContext<Core.DataBuffers.ExchangeRateTableDataBuffer>>.BMObject, ICurrentTable, ICopyProcessor<ExchangeRateTable, Operations.ExchangeRateTableCopyOptions>, Data.ICoreEditableTimescaleProvider
    {
        /// <summary>
        /// A null value is read as "content not loaded" by IsReadOnlyTimescale and by
        /// BaseCurrencyProperty.CoreIsReadOnly; other code reaches elements through the Elements
        /// property.
        /// </summary>
        internal ExchangeRateTableElementCollection elements;

        // Note: This only has to work across global libraries, so we don't need to check for deleted global libraries.
        public bool IsCurrent
        {
            // Compares references with the collection's Current, so only this exact instance
            // counts as current.
            get { return this.parentCollection.Current == this; }
            // Setting false clears the collection's current table only if this table is the
            // current one.
            set { if (value || this.parentCollection.Current == this) this.parentCollection.SetCurrent(value ? this : null); }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        ICurrentTableContainer ICurrentTable.Container { get { return this.parentCollection; } }

        #region Overrides

        protected sealed override void OnDispose()
        {
            // Writes the collection's raw field directly rather than going through SetCurrent, so
            // the collection never keeps pointing at a disposed table.
            if (this.parentCollection.current == this)
                this.parentCollection.current = null;

            base.OnDispose();
        }
        #endregion

        #region Construction

        /// <summary>New-item constructor.</summary>
        private ExchangeRateTable() { }
        #endregion

        #region Internal Routines

        /// <summary>Gets the sub-entity manager.</summary>
        internal Core.Managers.ExchangeRateTableManager SubEntityManager
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return (Core.Managers.ExchangeRateTableManager)this.parentCollection.Manager; }
        }
        #endregion

        #region Core Overrides

        public override Data.FolderCategory ParentFolderType { get { return Data.FolderCategory.ExchangeRateTable; } }

        #endregion

        #region New Item Initialization

        /// <inheritdoc/>
        protected override void OnInitializeNew()
        {
            base.OnInitializeNew();

            // Base initialization runs first; a new table then takes the owning library's currency
            // as its base currency.
            this.dataBuffer.BaseCurrency = this.ParentLibrary.Currency;
        }
        #endregion

        #region Timescale Management

        /// <summary>
        /// Undefined is also the value IsReadOnlyTimescale treats as unrestricted, so a new table
        /// starts with an editable timescale.
        /// </summary>
        protected override Data.TimeUnit GetDefaultTimescale() { return Data.TimeUnit.Undefined; }

        #endregion

        #region AccessManager Content Update Implementation

        protected override void UpdateContent(Data.Core.DTO.ExchangeRateTableData source)
        {
            base.UpdateContent(source);

            // Base currency and original name travel only with master data; the stored id is
            // resolved back to a Currency instance from the workspace's currency list.
            if (source.dataFlags[Data.Core.CoreDataFlags.Master])
            {
                this.dataBuffer.BaseCurrency = this.ParentWorkspace.Currencies.Resolve(source.BaseCurrencyId);
                this.dataBuffer.OriginalName = source.OriginalName;
            }
        }

        protected override void PushContent(Data.Core.DTO.ExchangeRateTableData target)
        {
            base.PushContent(target);

            if (target.dataFlags[Data.Core.CoreDataFlags.Master])
            {
                // Mirrors UpdateContent: only the currency's id is written, and only when the
                // master flag is set.
                target.BaseCurrencyId = this.dataBuffer.BaseCurrency.Id;
                target.OriginalName = this.dataBuffer.OriginalName;
            }
        }

        protected override bool MasterDataEquals(Core.DataBuffers.ExchangeRateTableDataBuffer x, Core.DataBuffers.ExchangeRateTableDataBuffer y)
        {
            // Compares currencies by reference, so two distinct Currency instances are treated as
            // different even if they describe the same currency.
            return base.MasterDataEquals(x, y) && ReferenceEquals(x.BaseCurrency, y.BaseCurrency);
        }
        #endregion

        #region Child Management

        protected override void OnChildCollectionChanged(BusinessObjectCollection sender, CoreCollectionChangedEventArgs e)
        {
            // Items that are not business objects give null here and are always forwarded;
            // business objects are forwarded only when not being edited.
            var item = e.Item as BusinessObject;

            // Only propagate the item notification if the item is not being edited.
            if (item == null || !item.IsEditing())
                base.OnChildCollectionChanged(sender, e);
        }
        #endregion

        #region Rule Implementation

        /// <summary>
        /// Built once and shared by every instance: the inherited rate-table rules plus a
        /// required-value rule on BaseCurrency.
        /// </summary>
        private static readonly BOValidationRule[] rules = VALNOTEC.Core.ArrayHelper.Combine
        (
            Rules.GetRules(), new BOValidationRule[] { new General.Rules.BORequiredPropertyRule(Properties.BaseCurrencyProperty.GetDescriptor()) }
        );

        protected override BOValidationRule[] GetValidationRules() { return rules; }
        #endregion

        #region Properties

        public new Data.TimeUnit Timescale { get { return base.Timescale; } set { base.Timescale = value; } }

        public Currency BaseCurrency
        {
            get { return Properties.BaseCurrencyProperty.GetDescriptor().GetValue(this); }
            set { Properties.BaseCurrencyProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>Checks if this table provides an override for the specified currency.</summary>
        public bool Supports(Currency currency)
        {
            // Unlike GetRate, a null currency gives false instead of an exception.
            if (currency == null)
                return false;

            // The base-currency test needs no element access, so Open is reached only for other
            // currencies; Close sits in finally so it pairs with Open even if Find throws.
            using (var transaction = this.OpenSynchronizationScope())
            {
                // Check if the currency is the base currency of this table.
                if (ReferenceEquals(currency, this.BaseCurrency))
                    return true;

                // Check if the currency is supported by the table.
                this.Open();
                try { return this.Elements.Find(currency) != null; }
                finally { this.Close(); }
            }
        }

        /// <summary>Gets the exchange rate for the given currency, resolved within the context of this table. Null is
        /// returned if the currency or time range is not supported by this rate table.</summary>
        public double? GetRate(Currency currency, Data.TimeFrame? period = null)
        {
            using (var transaction = this.OpenSynchronizationScope())
            {
                this.EnsureIsAccessible();

                if (currency == null)
                    throw new ArgumentNullException("currency");

                return this.GetRateInternal(currency, period);
            }
        }

        /// <summary>
        /// Skips the synchronization scope and access check, so callers must already hold them.
        /// Rates are relative to the base currency, which is fixed at 1. Any other currency gives
        /// its element's rate for the period, or null if no element exists or the element yields
        /// null.
        /// </summary>
        internal double? GetRateInternal(Currency currency, Data.TimeFrame? period = null)
        {
            // Check if the currency is the standard currency.
            if (ReferenceEquals(currency, this.dataBuffer.BaseCurrency))
                return 1;

            // Check if the table contains an override for the desired currency.
            return this.Elements.Find(currency)?.GetRateInternal(period);
        }

        /// <summary>Gets the exchange rate from one currency to another, resolved within the context of this table.
        /// Null is returned if one of the currencies is not supported by this rate table.</summary>
        public double? GetRate(Currency from, Currency to, Data.TimeFrame? period = null)
        {
            using (var transaction = this.OpenSynchronizationScope())
            {
                this.EnsureIsAccessible();

                if (from == null)
                    throw new ArgumentNullException("from");

                if (to == null)
                    throw new ArgumentNullException("to");

                return this.GetRateInternal(from, to, period);
            }
        }

        /// <summary>
        /// Same preconditions as the single-currency GetRateInternal: no scope or access check is
        /// made here.
        /// </summary>
        internal double? GetRateInternal(Currency from, Currency to, Data.TimeFrame? period = null)
        {
            // Check if the currencies are equal.
            if (ReferenceEquals(from, to))
                return 1;

            // Lookup the source and destination rates.
            double? sourceRate, destinationRate;
            // Divides the two base-relative rates. Example: from rate 1.2 and to rate 0.8 give
            // 1.5. If from is the base currency, the result is 1 divided by the to rate. The to
            // rate is never looked up when the from rate is null. A to rate of 0 produces infinity
            // or NaN under double arithmetic rather than an exception.
            return (sourceRate = this.GetRateInternal(from, period)) != null
                && (destinationRate = this.GetRateInternal(to, period)) != null
                 ? sourceRate.Value / destinationRate.Value : default(double?);
        }
        #endregion

        #region Copy

        /// <summary>Copies the contents of this object to the target object.</summary>
        public void CopyTo(ExchangeRateTable target)
        {
            // Uses the default copy options; both overloads route through DoCopyTo.
            this.DoCopyTo(target, Operations.ExchangeRateTableCopyOptions.Default);
        }

        /// <summary>Copies the contents of this object to the target object using the specified copy options.</summary>
        public void CopyTo(ExchangeRateTable target, Operations.ExchangeRateTableCopyOptions options)
        {
            this.DoCopyTo(target, options);
        }

        void Core.ICopyProcessor<ExchangeRateTable, Operations.ExchangeRateTableCopyOptions>.CopyTo(ExchangeRateTable target, Operations.ExchangeRateTableCopyOptions options)
        {
            // With neither flag set the target is left untouched.
            if (!options.Content && !options.Elements)
                return;

            // When elements are copied too, only target elements with no same-currency source
            // element, or whose source element fails the filter, are deleted. The rest are kept
            // and updated in place below. Without element copying, every target element is
            // removed.
            if (options.Content)
            {
                // Delete the expendable elements.
                if (options.Elements)
                    target.Elements.Delete(targetElement =>
                    {
                        var element = this.Elements.Find(targetElement.Currency);
                        return element == null || (options.ElementFilter != null && !options.ElementFilter(element));
                    });
                else
                    target.Elements.DeleteAll();

                // Runs after the deletions, so the imported table content is applied to a target
                // whose remaining elements all have a source counterpart.
                target.ImportContent(this.ExportContent(), Data.Core.CoreDataFlags.None);
            }

            if (options.Elements)
            {
                // The optional filter narrows the source elements. It is the same predicate that
                // decided the deletions above, so a filtered-out element is neither kept nor
                // copied.
                IEnumerable<ExchangeRateTableElement> itemsToCopy = this.Elements.ItemsToCopy();

                if (options.ElementFilter != null)
                    itemsToCopy = itemsToCopy.Where(options.ElementFilter);

                foreach (var element in itemsToCopy)
                {
                    // Copy the element settings to the target element, creating a new one if needed.
                    var targetElement = target.Elements.Find(element.Currency);

                    // Elements are matched by currency. A new element from AddNew is finished with
                    // EndEdit just like an existing one put into edit mode.
                    if (targetElement == null)
                        targetElement = target.Elements.AddNew();
                    else
                        targetElement.BeginEdit();
                    try
                    {
                        element.CopyTo(targetElement);
                        targetElement.EndEdit();
                    }
                    catch
                    {
                        // Only the failing element's edit is cancelled before rethrowing; elements
                        // copied earlier in the loop keep their committed changes.
                        targetElement.CancelEdit();
                        throw;
                    }
                }
            }
        }
        #endregion

        #region ICoreEditableTimescaleProvider Implementation

        /// <summary>
        /// Checks run from cheapest to costliest. Unloadable content locks the timescale. An empty
        /// table or an undefined timescale leaves it free. Any element holding rates locks it.
        /// Otherwise the server is consulted, and only for persistent tables.
        /// </summary>
        bool Data.ICoreEditableTimescaleProvider.IsReadOnlyTimescale()
        {
            // Read-only if the content is not loaded and cannot be loaded.
            if (this.elements == null && !this.CanLoadContent())
                return true;

            // Unrestricted if the table has no elements or no timescale.
            if (this.Elements.Count == 0 || this.dataBuffer.Timescale == Data.TimeUnit.Undefined)
                return false;

            // Check if any of the elements have rates.
            foreach (var element in this.Elements.items)
                if (element.Rates.Count != 0)
                    return true;

            // Check the server for timescaled exchange rate overrides.
            return this.IsPersistent() && this.DataManager.ExecuteServerCommand<Data.Core.BooleanValue>(
                new Data.Core.ServerCommand.HasTimescaledExchangeRateOverrides(this.Id)).Value;
        }

        bool Data.ICoreEditableTimescaleProvider.IsValidTimescale(Data.TimeUnit timescale)
        {
            // Every unit except Day is accepted, including Undefined.
            return timescale != Data.TimeUnit.Day;
        }

        /// <summary>
        /// Left empty, so no timescale is rejected at this point; only IsValidTimescale filters
        /// values.
        /// </summary>
        void Data.ICoreEditableTimescaleProvider.EnsureValidTimescale(Data.TimeUnit timescale) { }
        #endregion

        #region Sub-Entity Properties

        /// <summary>Gets the exchange rate table element collection.</summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public ExchangeRateTableElementCollection Elements
        {
            // Resolved through the sub-entity manager on each access rather than read from the
            // elements field.
            [System.Diagnostics.DebuggerStepThrough]
            get { return this.SubEntityManager.Element.ResolveCollection(this); }
        }
        #endregion

        #region Nested Members

        sealed class Descriptor : RateTable.Descriptor
        {
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                // Only the BaseCurrency id is handled here; every other id goes to the rate-table
                // descriptor.
                if (propertyId == PropertyIds.BaseCurrency)
                    return Properties.BaseCurrencyProperty.GetDescriptor();
                return base.GetPropertyDescriptor(propertyId);
            }
        }

        public new sealed class Properties : RateTable<Library, ExchangeRateTableCollection, ExchangeRateTable, Data.Core.DTO.ExchangeRateTableData, Core.DataBuffers.ExchangeRateTableDataBuffer, BOEditContext<Core.DataBuffers.ExchangeRateTableDataBuffer>>.BMObject.Properties
        {
            Properties() { }

            #region BaseCurrencyProperty

            public sealed class BaseCurrencyProperty : BOCurrencyPropertyDescriptorBase<ExchangeRateTable>
            {
                /// <summary>
                /// A single instance is shared by all tables; GetDescriptor always returns it.
                /// </summary>
                static readonly BaseCurrencyProperty sharedDescriptor = new BaseCurrencyProperty();

                [System.Diagnostics.DebuggerStepThrough]
                public static new BaseCurrencyProperty GetDescriptor() { return sharedDescriptor; }

                BaseCurrencyProperty() : base(PropertyIds.BaseCurrency) { }

                /// <summary>
                /// Always required, matching the required-value rule in the validation rules.
                /// </summary>
                protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context) { return true; }
                /// <summary>
                /// At context level the property is reported as dynamically not read-only; the
                /// actual decision is made per table by the component overload below.
                /// </summary>
                protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) { return BOPropertyAttribute.Dynamic(false); }

                protected override bool CoreIsReadOnly(ExchangeRateTable component)
                {
                    // && binds tighter than ||. The value is read-only when content is unloaded
                    // and cannot be loaded, or when the table has any elements. The base currency
                    // can therefore only change while the table is empty.
                    return component.elements == null && !component.CanLoadContent() || component.Elements.Count > 0;
                }

                protected override BOPropertyValue<Currency> CoreGetValue(ExchangeRateTable component) { return component.dataBuffer.BaseCurrency; }
                /// <summary>
                /// Writes straight into the data buffer, the same field that CoreGetValue and
                /// GetRateInternal read.
                /// </summary>
                protected override void CoreSetValue(ExchangeRateTable component, BOPropertyValue<Currency> value) { component.dataBuffer.BaseCurrency = value.Value; }

                protected override void EnsureValidValue(ExchangeRateTable component, BOPropertyValue<Currency> value)
                {
                    base.EnsureValidValue(component, value);
                    // Runs the inherited currency validation first, then calls EnsureIsNotUsed on
                    // the table before the value is accepted.
                    component.EnsureIsNotUsed();
                }
            }
            #endregion
        }
        #endregion
    }
}
