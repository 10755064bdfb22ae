/*
 * Gives each expense of a travel rate table element an object view, although the values themselves
 * sit in the element's data buffer, in the entry for the expense's library definition. Each public
 * property on Expense fetches a static descriptor for its Index and calls it with the parent
 * element, and that descriptor reads or writes the buffer entry. Descriptor ids are a base id plus
 * an index: the expense index, or for resource fields an (expense, field) pair. Indexes below
 * SystemTravelExpenses.Count reuse descriptors built once at type initialization. Currency changes
 * are first checked with the server for saved elements, then stored rates and timescaled rates are
 * converted by the exchange rate, and only then is the raw currency stored.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.Core;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;

using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.General;

using VALNOTEC.ProPricer.Model.Core.DataBuffers;

using VALNOTEC.ProPricer.Model.Operations;
using VALNOTEC.ProPricer.Model.Handlers;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model
{
    partial class TravelRateTableElement
    {
        /// <summary>
        /// One expense of one element, tied to a single library definition. The ExpenseCollection
        /// caches one instance per definition, so callers get the same object back for the same
        /// definition, and all state lives in the parent element's buffers.
        /// </summary>
        public sealed class Expense: ICurrencyProvider, IBOComponent
        {
            /// <summary>
            /// Null until the ResourceFields getter first runs, which creates the collection under
            /// the parent's synchronization scope.
            /// </summary>
            private TravelRateTableElement.Expense.ResourceFieldCollection resourceFields;

            /// <summary>
            /// Rate always exists. Rates2 and Rates3 exist only when the definition supports them,
            /// so code using them must expect null.
            /// </summary>
            internal Expense(ExpenseCollection parentCollection, TravelExpenseDefinition definition)
            {
                // Both fields are set before any rate definition is built. The
                // ExpenseRateDefinition constructor reads ParentExpense.Parent, which goes through
                // ParentCollection, to see whether an edit is already open.
                ParentCollection = parentCollection;
                Definition = definition;
                Rates = new ExpenseRateDefinition(this, TravelRateType.Rate);
                // Only the definition is asked here, not the table, so which rate definitions
                // exist is fixed for the life of the object. Whether a definition applies to the
                // current table is checked later through IsUndefined, which RateDefinitions
                // filters on.
                if (definition.SupportsRate2())
                    Rates2 = new ExpenseRateDefinition(this, TravelRateType.Rate2);
                if (definition.SupportsRate3())
                    Rates3 = new ExpenseRateDefinition(this, TravelRateType.Rate3);
            }
            /// <summary>
            /// Tries each per-expense property kind in turn and stops at the first whose base id
            /// matches.
            /// </summary>
            internal static bool TryGetPropertyDescriptor(BOPropertyId propertyId, out IBOPropertyDescriptor value)
            {
                // A miss sets the out value to null, and a later call overwrites an earlier null.
                // So the result is false with a null descriptor only after every kind has missed.
                // ResourceFieldProperty, which can decline an id whose base matches, is tried
                // last.
                return Properties.RateProperty.TryGetDescriptor(propertyId, out value) ||
                       Properties.Rate2Property.TryGetDescriptor(propertyId, out value) ||
                       Properties.Rate3Property.TryGetDescriptor(propertyId, out value) ||
                       Properties.CurrencyProperty.TryGetDescriptor(propertyId, out value) ||
                       Properties.ResourceProperty.TryGetDescriptor(propertyId, out value) ||
                       Properties.ResourceFieldProperty.TryGetDescriptor(propertyId, out value);
            }
            #region Properties
            /// <summary>
            /// Key selector for the KeyedSetBuffer in ExpenseCollection. GetItemCore finds an
            /// already created expense by its definition through this mapping.
            /// </summary>
            public static readonly IMapper<Expense, TravelExpenseDefinition> DefinitionMapper = Mappers.Select<Expense, TravelExpenseDefinition>(x => x.Definition);
            /// <summary>
            /// Every descriptor here takes the whole TravelRateTableElement as its component. The
            /// expense is named only by the index carried in the descriptor id, never by an Expense
            /// reference.
            /// </summary>
            public sealed class Properties: BusinessObject.Properties
            {
                private Properties() { }
                /// <summary>
                /// The index is the position in the library's TravelExpenseDefinitions. A null
                /// index, which is what the unindexed shared descriptor has, gives null, and
                /// callers that use `?.` then fall back to a default.
                /// </summary>
                private static TravelExpenseDefinition GetDefinition(IComponentContext context, int? index)
                {
                    if (index == null) return null;
                    return context.Library.TravelExpenseDefinitions[index.Value];
                }
                /// <summary>
                /// Same lookup through the component's library. Callers of this overload use the
                /// result without a null check, so they expect an indexed descriptor.
                /// </summary>
                private static TravelExpenseDefinition GetDefinition(TravelRateTableElement component, int? index)
                {
                    if (index == null) return null;
                    return component.GetLibrary().TravelExpenseDefinitions[index.Value];
                }
                /// <summary>
                /// Shared behaviour for the three rate kinds. Subclasses only choose Type and, for
                /// the optional rates, how the value is stored.
                /// </summary>
                public abstract class BaseRateProperty: BODecimalPropertyDescriptor<TravelRateTableElement>
                {
                    /// <summary>
                    /// The index is the expense definition's index in the library. The unindexed
                    /// shared descriptor has no value.
                    /// </summary>
                    public int? ExpenseIndex => Id.HasIndex ? (int?) Id.GetIndexOfType<int>() : null;
                    protected abstract TravelRateType Type { get; }
                    private protected BaseRateProperty(BOPropertyId id): base(id) { }
                    /// <summary>
                    /// Only indexed descriptors carry a value. The unindexed shared descriptor
                    /// serves for context-level metadata only.
                    /// </summary>
                    protected sealed override bool CoreSupportsValue()
                    {
                        return Id.HasIndex;
                    }
                    protected sealed override BOPropertyAttribute<string> CoreGetDescription(IComponentContext context)
                    {
                        // The second argument is true both when no definition is known and when
                        // the definition does not support this rate type, because `?.` yields null
                        // and null != true.
                        return BOPropertyAttribute.Create(BOPropertyDescription.GetEntry(EnumDescriptor.GetName(Type)).Value, GetDefinition(context, ExpenseIndex)?.SupportsRate(Type) != true);
                    }
                    protected sealed override string CoreGetDescription(TravelRateTableElement component)
                    {
                        // Unlike the context overload, the text comes from the definition and
                        // depends on the parent table.
                        return GetDefinition(component, ExpenseIndex).GetRateDescription(Type, component.Parent);
                    }
                    protected sealed override int? CoreGetPrecision(IComponentContext context)
                    {
                        // Falls back to 2 decimals when no single expense is known.
                        return GetDefinition(context, ExpenseIndex)?.RatePrecision ?? 2;
                    }
                    protected sealed override Optional<Currency> CoreGetCurrency(TravelRateTableElement component)
                    {
                        // Goes through Expense.Currency, which returns the actual currency, so an
                        // expense with no currency of its own reports the element's currency.
                        return component.Expenses[ExpenseIndex.Value].Currency;
                    }
                }
                /// <summary>
                /// The base rate. It is stored as a plain double, so it is never unset, and it is
                /// required.
                /// </summary>
                public sealed class RateProperty: BaseRateProperty
                {
                    public static readonly BOCorePropertyId BaseId = PropertyIds.ExpenseRate;
                    public static RateProperty GetDescriptor() => sharedDescriptor;
                    /// <summary>
                    /// Descriptors for the system expense indexes are cached. Higher indexes get a
                    /// new descriptor on each call, so reference equality cannot be relied on for
                    /// them.
                    /// </summary>
                    public static RateProperty GetDescriptor(int expenseIndex)
                    {
                        // Example: if SystemTravelExpenses.Count is 3, indexes 0 to 2 return the
                        // cached instances and index 3 allocates a new descriptor on each call.
                        if (expenseIndex < sharedExpenseDescriptors.Length)
                            return sharedExpenseDescriptors[expenseIndex];
                        return new RateProperty(BaseId.Indexed(expenseIndex));
                    }
                    internal static bool TryGetDescriptor(BOPropertyId propertyId, out IBOPropertyDescriptor value)
                    {
                        if (propertyId.Base == BaseId)
                        {
                            // Any id with this base counts as a match, so the method returns true
                            // whatever the index. An indexed id is read as a single int index.
                            value = propertyId.HasIndex ? GetDescriptor(propertyId.GetIndexOfType<int>()) : GetDescriptor();
                            return true;
                        }
                        value = null;
                        return false;
                    }

                    private RateProperty(BOPropertyId id) : base(id) { }
                    protected override TravelRateType Type => TravelRateType.Rate;
                    protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
                    {
                        return true;
                    }
                    protected override BOPropertyValue<double> CoreGetValue(TravelRateTableElement component)
                    {
                        // Reads the buffer entry for this expense index. ExpenseIndex.Value throws
                        // InvalidOperationException on the unindexed descriptor, since it has no
                        // index.
                        return component.dataBuffer.GetExpense(ExpenseIndex.Value).Rate;
                    }
                    protected override void CoreSetValue(TravelRateTableElement component, BOPropertyValue<double> value)
                    {
                        component.dataBuffer.GetExpense(ExpenseIndex.Value).Rate = value.Value;
                    }

                    /// <summary>
                    /// Static field initializers run before the static constructor body, so the
                    /// shared descriptor exists before the indexed ones are built.
                    /// </summary>
                    private static readonly RateProperty sharedDescriptor = new RateProperty(BaseId);
                    private static readonly RateProperty[] sharedExpenseDescriptors;
                    /// <summary>
                    /// Builds one descriptor per system expense index when the type is first used,
                    /// so GetDescriptor(int) returns the same instance for those indexes on every
                    /// call.
                    /// </summary>
                    static RateProperty()
                    {
                        sharedExpenseDescriptors = ArrayHelper.Create<RateProperty>(SystemTravelExpenses.Count);
                        for (int i = 0; i < sharedExpenseDescriptors.Length; i++)
                            sharedExpenseDescriptors[i] = new RateProperty(BaseId.Indexed(i));
                    }
                }
                /// <summary>
                /// Rate2 and Rate3 can be null. The actual value supplies the effective number when
                /// the stored value is unset. Each is undefined when the expense definition does
                /// not support that rate type.
                /// </summary>
                public abstract class AdditionalRateProperty: BaseRateProperty
                {
                    private protected AdditionalRateProperty(BOPropertyId id): base(id) { }
                    /// <summary>
                    /// Hooks that the Rate2 and Rate3 subclasses bind to their own buffer fields:
                    /// the stored nullable value, the effective value, and the setter.
                    /// </summary>
                    private protected abstract double? GetValue(TravelRateTableElementDataBuffer.Expense source);
                    private protected abstract double GetActualValue(TravelRateTableElementDataBuffer.Expense source);
                    private protected abstract void SetValue(TravelRateTableElementDataBuffer.Expense target, double? value);
                    protected sealed override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
                    {
                        // As for the description, the undefined flag is true when no definition is
                        // known or when the definition lacks this rate type.
                        return BOPropertyAttribute.Create(true, GetDefinition(context, ExpenseIndex)?.SupportsRate(Type) != true);
                    }
                    protected sealed override bool CoreIsUndefined(TravelRateTableElement component)
                    {
                        // At component level the check also takes the parent table into account,
                        // so a rate type can be supported by the definition and still be undefined
                        // for this table.
                        return !GetDefinition(component, ExpenseIndex).SupportsRate(Type, component.Parent);
                    }
                    protected sealed override BOPropertyValue<double> CoreGetValue(TravelRateTableElement component)
                    {
                        // A null stored value passes through ToPropertyValue. CoreSetValue below
                        // uses ToNullable for the reverse step, so an empty value is stored back
                        // as null and not as zero.
                        return GetValue(component.dataBuffer.GetExpense(ExpenseIndex.Value)).ToPropertyValue();
                    }
                    /// <summary>
                    /// Enables the actual-value path that Expense.ActualRate2 and ActualRate3 read.
                    /// </summary>
                    protected sealed override bool CoreSupportsActualValue() => true;
                    protected sealed override BOPropertyValue<double> CoreGetActualValue(TravelRateTableElement component)
                    {
                        return GetActualValue(component.dataBuffer.GetExpense(ExpenseIndex.Value));
                    }
                    protected sealed override void CoreSetValue(TravelRateTableElement component, BOPropertyValue<double> value)
                    {
                        SetValue(component.dataBuffer.GetExpense(ExpenseIndex.Value), value.ToNullable());
                    }
                }
                /// <summary>
                /// Same caching and lookup scheme as RateProperty, with the hooks bound to Rate2
                /// and ActualRate2 of the expense buffer.
                /// </summary>
                public sealed class Rate2Property: AdditionalRateProperty
                {
                    public static readonly BOCorePropertyId BaseId = PropertyIds.ExpenseRate2;
                    public static Rate2Property GetDescriptor() => sharedDescriptor;
                    public static Rate2Property GetDescriptor(int expenseIndex)
                    {
                        if (expenseIndex < sharedExpenseDescriptors.Length)
                            return sharedExpenseDescriptors[expenseIndex];
                        return new Rate2Property(BaseId.Indexed(expenseIndex));
                    }
                    internal static bool TryGetDescriptor(BOPropertyId propertyId, out IBOPropertyDescriptor value)
                    {
                        if (propertyId.Base == BaseId)
                        {
                            value = propertyId.HasIndex ? GetDescriptor(propertyId.GetIndexOfType<int>()) : GetDescriptor();
                            return true;
                        }
                        value = null;
                        return false;
                    }
                    private Rate2Property(BOPropertyId id) : base(id) { }
                    protected override TravelRateType Type => TravelRateType.Rate2;
                    private protected override double? GetValue(TravelRateTableElementDataBuffer.Expense source) => source.Rate2;
                    private protected override double GetActualValue(TravelRateTableElementDataBuffer.Expense source) => source.ActualRate2;
                    private protected override void SetValue(TravelRateTableElementDataBuffer.Expense target, double? value) => target.Rate2 = value;

                    private static readonly Rate2Property sharedDescriptor = new Rate2Property(BaseId);
                    private static readonly Rate2Property[] sharedExpenseDescriptors;
                    static Rate2Property()
                    {
                        sharedExpenseDescriptors = ArrayHelper.Create<Rate2Property>(SystemTravelExpenses.Count);
                        for (int i = 0; i < sharedExpenseDescriptors.Length; i++)
                            sharedExpenseDescriptors[i] = new Rate2Property(BaseId.Indexed(i));
                    }
                }
                /// <summary>
                /// Same caching and lookup scheme as RateProperty, with the hooks bound to Rate3
                /// and ActualRate3 of the expense buffer.
                /// </summary>
                public sealed class Rate3Property: AdditionalRateProperty
                {
                    public static readonly BOCorePropertyId BaseId = PropertyIds.ExpenseRate3;
                    public static Rate3Property GetDescriptor() => sharedDescriptor;
                    public static Rate3Property GetDescriptor(int expenseIndex)
                    {
                        if (expenseIndex < sharedExpenseDescriptors.Length)
                            return sharedExpenseDescriptors[expenseIndex];
                        return new Rate3Property(BaseId.Indexed(expenseIndex));
                    }
                    internal static bool TryGetDescriptor(BOPropertyId propertyId, out IBOPropertyDescriptor value)
                    {
                        if (propertyId.Base == BaseId)
                        {
                            value = propertyId.HasIndex ? GetDescriptor(propertyId.GetIndexOfType<int>()) : GetDescriptor();
                            return true;
                        }
                        value = null;
                        return false;
                    }
                    private Rate3Property(BOPropertyId id) : base(id) { }
                    protected override TravelRateType Type => TravelRateType.Rate3;
                    private protected override double? GetValue(TravelRateTableElementDataBuffer.Expense source) => source.Rate3;
                    private protected override double GetActualValue(TravelRateTableElementDataBuffer.Expense source) => source.ActualRate3;
                    private protected override void SetValue(TravelRateTableElementDataBuffer.Expense target, double? value) => target.Rate3 = value;

                    private static readonly Rate3Property sharedDescriptor = new Rate3Property(BaseId);
                    private static readonly Rate3Property[] sharedExpenseDescriptors;
                    static Rate3Property()
                    {
                        sharedExpenseDescriptors = ArrayHelper.Create<Rate3Property>(SystemTravelExpenses.Count);
                        for (int i = 0; i < sharedExpenseDescriptors.Length; i++)
                            sharedExpenseDescriptors[i] = new Rate3Property(BaseId.Indexed(i));
                    }
                }
                /// <summary>
                /// Per-expense currency. A null stored value means the expense inherits the
                /// element's currency, and through the element possibly the library currency.
                /// </summary>
                public sealed class CurrencyProperty: BOLibraryCurrencyPropertyDescriptor<TravelRateTableElement>
                {
                    public static readonly BOCorePropertyId BaseId = PropertyIds.ExpenseCurrency;
                    public static CurrencyProperty GetDescriptor() => sharedDescriptor;
                    public static CurrencyProperty GetDescriptor(int expenseIndex)
                    {
                        if (expenseIndex < sharedExpenseDescriptors.Length)
                            return sharedExpenseDescriptors[expenseIndex];
                        return new CurrencyProperty(BaseId.Indexed(expenseIndex));
                    }
                    internal static bool TryGetDescriptor(BOPropertyId propertyId, out IBOPropertyDescriptor value)
                    {
                        if (propertyId.Base == BaseId)
                        {
                            value = propertyId.HasIndex ? GetDescriptor(propertyId.GetIndexOfType<int>()) : GetDescriptor();
                            return true;
                        }
                        value = null;
                        return false;
                    }
                    private CurrencyProperty(BOPropertyId id) : base(id) { }
                    public int? ExpenseIndex => Id.HasIndex ? (int?) Id.GetIndexOfType<int>() : null;
                    /// <summary>
                    /// As with the rate descriptors, only indexed descriptors carry a value.
                    /// </summary>
                    protected override bool CoreSupportsValue()
                    {
                        return Id.HasIndex;
                    }
                    /// <summary>
                    /// The context level gives a dynamic false. The real answer comes from the
                    /// component overload below.
                    /// </summary>
                    protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
                    {
                        return BOPropertyAttribute.Dynamic(false);
                    }
                    protected override bool CoreIsUndefined(TravelRateTableElement component)
                    {
                        // Follows the same rule as the element-level currency: without
                        // multi-currency on the parent table the expense currency is undefined.
                        return !component.Parent.MultiCurrency;
                    }
                    protected override Currency GetValueCore(TravelRateTableElement component)
                    {
                        // The raw stored value, which may be null. GetActualValueCore resolves the
                        // inherited currency.
                        return component.dataBuffer.GetExpense(ExpenseIndex.Value).Currency;
                    }
                    /// <summary>
                    /// An expense with no currency of its own inherits the element's actual
                    /// currency.
                    /// </summary>
                    protected override Currency GetActualValueCore(TravelRateTableElement component)
                    {
                        return GetValueCore(component) ?? component.Currency;
                    }
                    /// <summary>
                    /// On a saved element, a change of expense currency is checked with the server.
                    /// Null is read as the element currency, falling back to the library currency,
                    /// so picking the inherited value is no change.
                    /// </summary>
                    protected override void EnsureValidValue(TravelRateTableElement component, BOPropertyValue<Currency> value)
                    {
                        // Base validation runs first. A new element returns right after it, so
                        // only saved elements reach the server check.
                        base.EnsureValidValue(component, value);
                        if (!component.IsPersistent()) return;
                        var dataBuffer = component.dataBuffer.GetExpense(ExpenseIndex.Value);
                        // Here "library" stands for what an expense with no currency of its own
                        // inherits: the element's stored currency if set, or else the library
                        // currency. Example: element EUR, library USD, expense null gives old EUR.
                        // Setting null gives new EUR, which is no change. Setting USD runs the
                        // check.
                        var library = component.dataBuffer.Currency ?? component.GetLibrary().Currency;
                        var newCurrency = value.Value ?? library;
                        var oldCurrency = dataBuffer.Currency ?? library;
                        if (newCurrency == oldCurrency) return;
                        // When the table timescale is None, null is passed as the new currency to
                        // the server check in place of the resolved one.
                        TravelRateTableElement.EnsureCanSwitchCurrency(component, dataBuffer.Definition, component.Parent.InternalTimescale == TimeUnit.None ? null : newCurrency);
                    }
                    /// <summary>
                    /// Exposes the same server check to the element's EnsureCanOverwrite, which
                    /// runs it for each expense whose currency would change on copy.
                    /// </summary>
                    internal static void EnsureCanSwitch(TravelRateTableElement target, TravelExpenseDefinition expense, Currency newCurrency)
                    {
                        TravelRateTableElement.EnsureCanSwitchCurrency(target, expense, newCurrency);
                    }
                    /// <summary>
                    /// Converts the expense's stored values with the exchange rate from the old to
                    /// the new effective currency, then stores the raw value. If no rate is
                    /// available, the currency changes without converting.
                    /// </summary>
                    protected override void CoreSetValue(TravelRateTableElement component, BOPropertyValue<Currency> value)
                    {
                        var expense = component.Expenses[ExpenseIndex.Value];
                        // Conversion is tried only when the edit context supplies a currency
                        // change handler and the expense holds values or rates to convert.
                        // Otherwise only the raw currency is stored.
                        if (component.editContext.GetCurrencyChangeHandler(out var currencyChangeHandler) && expense.NeedsUpdateCurrencyValues())
                        {
                            var library = component.dataBuffer.Currency ?? component.GetLibrary().Currency;
                            var newCurrency = value.Value ?? library;
                            // Reads through DataBufferCore, which does not create the buffer, so
                            // an expense that was never stored counts as inheriting.
                            var oldCurrency = expense.DataBufferCore?.Currency ?? library;
                            // Example: element EUR, expense with no own currency, new value USD.
                            // Old is EUR and new is USD, so the EUR to USD rate is requested and
                            // every stored and timescaled rate is multiplied by it.
                            if (newCurrency != oldCurrency && currencyChangeHandler.GetExchangeRate(oldCurrency, newCurrency, out double exchangeRate))
                                expense.UpdateCurrencyValues(component.editContext, exchangeRate);
                        }
                        // The raw value is stored, so null keeps meaning "inherit" and is not
                        // replaced by the resolved currency.
                        expense.DataBuffer.Currency = value.Value;
                    }

                    private static readonly CurrencyProperty sharedDescriptor = new CurrencyProperty(BaseId);
                    private static readonly CurrencyProperty[] sharedExpenseDescriptors;
                    static CurrencyProperty()
                    {
                        sharedExpenseDescriptors = ArrayHelper.Create<CurrencyProperty>(SystemTravelExpenses.Count);
                        for (int i = 0; i < sharedExpenseDescriptors.Length; i++)
                            sharedExpenseDescriptors[i] = new CurrencyProperty(BaseId.Indexed(i));
                    }
                }
                /// <summary>
                /// Per-expense resource. Its changes also re-trigger the element's
                /// ResourceRequiredRule, which depends on this BaseId.
                /// </summary>
                public sealed class ResourceProperty: BOReferencePropertyDescriptor<TravelRateTableElement, Resource>
                {
                    public static readonly BOCorePropertyId BaseId = PropertyIds.ExpenseResource;
                    public static ResourceProperty GetDescriptor() => sharedDescriptor;
                    public static ResourceProperty GetDescriptor(int expenseIndex)
                    {
                        if (expenseIndex < sharedExpenseDescriptors.Length)
                            return sharedExpenseDescriptors[expenseIndex];
                        return new ResourceProperty(BaseId.Indexed(expenseIndex));
                    }
                    internal static bool TryGetDescriptor(BOPropertyId propertyId, out IBOPropertyDescriptor value)
                    {
                        if (propertyId.Base == BaseId)
                        {
                            value = propertyId.HasIndex ? GetDescriptor(propertyId.GetIndexOfType<int>()) : GetDescriptor();
                            return true;
                        }
                        value = null;
                        return false;
                    }
                    private ResourceProperty(BOPropertyId id) : base(id) { }
                    public int? ExpenseIndex => Id.HasIndex ? (int?) Id.GetIndexOfType<int>() : null;
                    protected override bool CoreSupportsValue()
                    {
                        return Id.HasIndex;
                    }
                    protected override BOPropertyAttribute<string> CoreGetDescription(IComponentContext context)
                    {
                        // The same generic resource description for every expense, whatever the
                        // index.
                        return BOPropertyDescription.Resource.Value;
                    }
                    protected override BOPropertyValue<Resource> CoreGetValue(TravelRateTableElement component)
                    {
                        return component.dataBuffer.GetExpense(ExpenseIndex.Value).Resource;
                    }
                    /// <summary>
                    /// The expense buffer is created if needed so the resource can be stored.
                    /// Clearing the resource purges the buffer, which can drop it once it holds
                    /// nothing.
                    /// </summary>
                    protected override void CoreSetValue(TravelRateTableElement component, BOPropertyValue<Resource> value)
                    {
                        // Unlike the getters, the buffer is found by definition, which is resolved
                        // from the index through the component's library.
                        var dataBuffer = component.dataBuffer.GetExpenseBuffer(GetDefinition(component, ExpenseIndex), true);
                        dataBuffer.Resource.Source = value.Value;
                        if (value.IsEmpty)
                        {
                            dataBuffer.Resource.Fields.Clear();
                            dataBuffer.Purge();
                            // Invalidates the per-expense resource field validations, since the
                            // fields just cleared no longer describe any resource.
                            component.ValidationManager.Invalidate(ResourceFieldProperty.BaseId);
                        }
                        else
                        {
                            // Existing field values are replaced by the library's defaults for the
                            // newly chosen resource.
                            dataBuffer.Resource.Fields.InitializeDefaults(component.GetLibrary().GetResourceFieldDefaultValueProvider(value.Value));
                            component.ValidationManager.Invalidate(ResourceFieldProperty.BaseId);
                        }
                    }

                    private static readonly ResourceProperty sharedDescriptor = new ResourceProperty(BaseId);
                    private static readonly ResourceProperty[] sharedExpenseDescriptors;
                    static ResourceProperty()
                    {
                        sharedExpenseDescriptors = ArrayHelper.Create<ResourceProperty>(SystemTravelExpenses.Count);
                        for (int i = 0; i < sharedExpenseDescriptors.Length; i++)
                            sharedExpenseDescriptors[i] = new ResourceProperty(BaseId.Indexed(i));
                    }
                }
                /// <summary>
                /// Accepts three id forms: none (shared), a single int (the expense), or an
                /// (expense, field) pair (one field of that expense).
                /// </summary>
                public sealed class ResourceFieldProperty: ResourceFieldPropertyDescriptor<TravelRateTableElement>
                {
                    public static readonly BOCorePropertyId BaseId = PropertyIds.ExpenseResourceField;
                    public static ResourceFieldProperty GetDescriptor() => sharedDescriptor;
                    public static ResourceFieldProperty GetDescriptor(int expenseIndex)
                    {
                        if (expenseIndex < sharedExpenseDescriptors.Length)
                            return sharedExpenseDescriptors[expenseIndex];
                        return new ResourceFieldProperty(BaseId.Indexed(expenseIndex));
                    }
                    /// <summary>
                    /// Two indexes name the expense and then the field within its resource fields.
                    /// </summary>
                    public static ResourceFieldProperty GetDescriptor
                    (
                        int expenseIndex,
                        int fieldIndex
                    )
                    {
                        // Never cached: each call allocates a new descriptor for the pair.
                        return new ResourceFieldProperty(BaseId.Indexed(expenseIndex, fieldIndex));
                    }
                    internal static bool TryGetDescriptor(BOPropertyId propertyId, out IBOPropertyDescriptor value)
                    {
                        if (propertyId.Base == BaseId)
                        {
                            // Any other index form with this base falls through and returns false,
                            // even though the base matched.
                            if (!propertyId.HasIndex)
                            {
                                value = GetDescriptor();
                                return true;
                            }
                            else if (propertyId.HasIndexOfType<int>())
                            {
                                value = GetDescriptor(propertyId.GetIndexOfType<int>());
                                return true;
                            }
                            else if (propertyId.HasIndexOfType<int, int>())
                            {
                                // Pair ids are wrapped as given, with no lookup and no cache.
                                value = new ResourceFieldProperty(propertyId);
                                return true;
                            }
                        }
                        value = null;
                        return false;
                    }
                    private ResourceFieldProperty(BOPropertyId id) : base(id) { }
                    /// <summary>
                    /// Reads the expense index from either form of index: a single int, or an
                    /// (expense, field) pair.
                    /// </summary>
                    public int? ExpenseIndex => Id.HasIndex ? Id.HasIndexOfType<int>() ? Id.GetIndexOfType<int>() : Id.GetIndexOfType<int, int>().Item1 : (int?) null;
                    /// <summary>
                    /// Only the pair form names a field. The single-int form names the expense
                    /// alone.
                    /// </summary>
                    protected override bool CoreHasFieldIndex()
                    {
                        return Id.HasIndexOfType<int, int>();
                    }
                    protected override int CoreGetFieldIndex()
                    {
                        return Id.GetIndexOfType<int, int>().Item2;
                    }
                    protected override ResourceFieldPropertyDescriptorBase<TravelRateTableElement> CoreToIndexed(int index)
                    {
                        // Keeps this descriptor's expense index and adds the field index. Example:
                        // the descriptor for expense 4 with index 2 gives the id (4, 2).
                        return GetDescriptor(ExpenseIndex.Value, index);
                    }
                    protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
                    {
                        // At context level the fields are dynamically read-only. The component
                        // overload decides per element.
                        return BOPropertyAttribute.Dynamic(true);
                    }
                    protected override bool CoreIsReadOnly(TravelRateTableElement component)
                    {
                        // Read-only when no expense is known or the expense has no resource.
                        return ExpenseIndex == null || component.dataBuffer.GetExpense(ExpenseIndex.Value).Resource == null;
                    }
                    protected override BOPropertyValue<IResourceFieldStandardValue> CoreGetValue(TravelRateTableElement component)
                    {
                        // FieldIndex comes from CoreGetFieldIndex, so reading or writing a value
                        // needs the pair form of id.
                        return component.dataBuffer.GetExpense(ExpenseIndex.Value).GetResourceField(FieldIndex.Value).ToPropertyValue<IResourceFieldStandardValue>();
                    }
                    protected override void CoreSetValue(TravelRateTableElement component, BOPropertyValue<IResourceFieldStandardValue> value)
                    {
                        component.dataBuffer.GetExpense(ExpenseIndex.Value).SetResourceField(FieldIndex.Value, value.Value);
                    }

                    private static readonly ResourceFieldProperty sharedDescriptor = new ResourceFieldProperty(BaseId);
                    private static readonly ResourceFieldProperty[] sharedExpenseDescriptors;
                    static ResourceFieldProperty()
                    {
                        // Same scheme as the other descriptors: one cached single-index descriptor
                        // per system expense.
                        sharedExpenseDescriptors = ArrayHelper.Create<ResourceFieldProperty>(SystemTravelExpenses.Count);
                        for (int i = 0; i < sharedExpenseDescriptors.Length; i++)
                            sharedExpenseDescriptors[i] = new ResourceFieldProperty(BaseId.Indexed(i));
                    }
                }
            }
            /// <summary>
            /// Resource fields of one expense. The entity behind them is the element, and the field
            /// descriptor is the single-int descriptor for this expense, from which CoreToIndexed
            /// builds (expense, field) ids.
            /// </summary>
            public sealed class ResourceFieldCollection: ResourceFieldCollection<TravelRateTableElement, Expense>
            {
                internal ResourceFieldCollection(Expense parent): base(parent)
                {
                }
                protected override TravelRateTableElement GetEntity()
                {
                    // `parent` is the owning Expense, and its Parent is the element that holds the
                    // data buffer.
                    return parent.Parent;
                }
                protected override ResourceFieldPropertyDescriptorBase<TravelRateTableElement> GetFieldDescriptor()
                {
                    return Properties.ResourceFieldProperty.GetDescriptor(Parent.Index);
                }
            }
            #endregion

            #region Members

            #region Parents
            #region CoreObject BOComponent.Component
            /// <summary>
            /// The component reported for this expense is the element, so component-level machinery
            /// works on the element.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            CoreObject IBOComponent.Component => Parent;
            #endregion
            public TravelRateTableElement Parent => ParentCollection.Parent;
            public TravelRateTable ParentTable => Parent.Parent;
            public ExpenseCollection ParentCollection { get; }
            #endregion
            public TravelExpenseDefinition Definition { get; }
            /// <summary>
            /// The definition's library index, used as the expense index in every descriptor id.
            /// ExpenseCollection's indexer resolves through Definitions[index], so both indexes
            /// agree.
            /// </summary>
            public int Index => Definition.Index;

            /// <summary>
            /// Each accessor fetches the descriptor for Index and calls it with the element, so
            /// these members take the same path as property access by id.
            /// </summary>
            public double Rate { get => Properties.RateProperty.GetDescriptor(Index).GetValue(Parent); set => Properties.RateProperty.GetDescriptor(Index).SetValue(Parent, value); }
            public double? Rate2 { get => Properties.Rate2Property.GetDescriptor(Index).GetNullableValue(Parent); set => Properties.Rate2Property.GetDescriptor(Index).SetNullableValue(Parent, value); }
            /// <summary>
            /// The effective value from the descriptor's actual-value path, read even when the
            /// stored Rate2 is null.
            /// </summary>
            public double ActualRate2 => Properties.Rate2Property.GetDescriptor(Index).GetActualPropertyValue(Parent).Value;
            public double? Rate3 { get => Properties.Rate3Property.GetDescriptor(Index).GetNullableValue(Parent); set => Properties.Rate3Property.GetDescriptor(Index).SetNullableValue(Parent, value); }
            public double ActualRate3 => Properties.Rate3Property.GetDescriptor(Index).GetActualPropertyValue(Parent).Value;
            /// <summary>
            /// The getter returns the actual, possibly inherited, currency. The setter stores the
            /// raw value, so reading back after setting null gives the element's currency.
            /// </summary>
            public Currency Currency { get => Properties.CurrencyProperty.GetDescriptor(Index).GetActualValue(Parent); set => Properties.CurrencyProperty.GetDescriptor(Index).SetValue(Parent, value); }
            public Resource Resource { get => Properties.ResourceProperty.GetDescriptor(Index).GetValue(Parent); set => Properties.ResourceProperty.GetDescriptor(Index).SetValue(Parent, value); }
            /// <summary>
            /// The collection is created lazily, under the parent's synchronization scope, so
            /// concurrent callers share one instance.
            /// </summary>
            public TravelRateTableElement.Expense.ResourceFieldCollection ResourceFields
            {
                get
                {
                    // Creation happens inside the scope, so a second caller waits and then sees
                    // the instance the first one made.
                    using (var scope = Parent.OpenSynchronizationScope())
                    {
                        // Access is checked on every read, not only the first.
                        Parent.EnsureIsAccessible();
                        if (resourceFields == null)
                            resourceFields = new TravelRateTableElement.Expense.ResourceFieldCollection(this);
                        return resourceFields;
                    }
                }
            }
            /// <summary>
            /// Always created with type Rate. Rates2 and Rates3 below are null when the definition
            /// lacks that rate type.
            /// </summary>
            public ExpenseRateDefinition Rates { get; }
            public ExpenseRateDefinition Rates2 { get; }
            public ExpenseRateDefinition Rates3 { get; }
            /// <summary>
            /// Any type that is neither the default nor Rate2 gives back Rates3, which may be null.
            /// </summary>
            public ExpenseRateDefinition GetRateDefinition(TravelRateType type)
            {
                // Example: Rate2 gives Rates2. Rate3, or any other non-default type, gives Rates3.
                if (type.IsDefault())
                    return Rates;
                if (type.IsRate2())
                    return Rates2;
                else
                    return Rates3;
            }
            /// <summary>
            /// Leaves out definitions undefined for the current table. RateDefinitionsCore keeps
            /// them, and the collection's edit, save and delete steps use that unfiltered set.
            /// </summary>
            public IEnumerable<ExpenseRateDefinition> RateDefinitions => from item in RateDefinitionsCore where !item.IsUndefined() select item;
            internal IEnumerable<ExpenseRateDefinition> RateDefinitionsCore
            {
                get
                {
                    yield return Rates;
                    if (Rates2 != null)
                        yield return Rates2;
                    if (Rates3 != null)
                        yield return Rates3;
                }
            }

            /// <summary>
            /// True when any defined rate definition holds detail definitions.
            /// ExpenseCollection.AnyTimescaledRates combines this over accessible expenses.
            /// </summary>
            internal bool HasTimescaledRatesCore => RateDefinitions.Any(e => e.ContainsDetailDefinitionsCore());
            #region ILibraryCurrencyChangeTarget Members
            /// <summary>
            /// True only for expenses with no currency of their own that hold values or rates
            /// needing conversion.
            /// </summary>
            internal bool NeedsLibraryCurrencyChange()
            {
                var dataBuffer = this.DataBufferCore;
                // With no buffer, the currency test passes through `?.` and only the rate
                // definitions decide. With a buffer that has its own currency, the result is false
                // at once.
                return dataBuffer?.Currency == null && ((dataBuffer != null && dataBuffer.HasCurrencyValues()) || RateDefinitions.Any(e => e.NeedsLibraryCurrencyChange()));
            }
            internal bool NeedsUpdateCurrencyValues()
            {
                var dataBuffer = this.DataBufferCore;
                // Ignores whether the expense has its own currency. The element's currency setter
                // filters on a null currency itself, while the expense currency setter converts
                // regardless.
                return (dataBuffer != null && dataBuffer.HasCurrencyValues()) || RateDefinitions.Any(e => e.NeedsUpdateCurrencyValues());
            }
            /// <summary>
            /// Zero and null rates are skipped, since converting them changes nothing. Example: a
            /// Rate2 of 12.345 at 1.1 with precision 2 becomes 13.58. The timescaled rates are
            /// converted as well.
            /// </summary>
            internal void UpdateCurrencyValues(IEditClient editClient, double exchangeRate)
            {
                var dataBuffer = this.DataBufferCore;
                if (dataBuffer != null && dataBuffer.HasCurrencyValues())
                {
                    // Rounding uses the definition's rate precision, the same value that
                    // ExpenseRateDefinition reports.
                    var precision = this.GetRatePrecision();
                    // Rate is a plain double, so only zero is skipped. Example: 100 at 0.9 becomes
                    // 90.
                    if (dataBuffer.Rate != 0)
                        dataBuffer.Rate = PPMath.Round(dataBuffer.Rate * exchangeRate, precision);
                    if (dataBuffer.Rate2 != null && dataBuffer.Rate2 != 0)
                        dataBuffer.Rate2 = PPMath.Round(dataBuffer.Rate2.Value * exchangeRate, precision);
                    if (dataBuffer.Rate3 != null && dataBuffer.Rate3 != 0)
                        dataBuffer.Rate3 = PPMath.Round(dataBuffer.Rate3.Value * exchangeRate, precision);
                }
                // Each rate definition is checked on its own, so timescaled rates are converted
                // even when the expense buffer held no values.
                foreach (var rateDefinition in this.RateDefinitions)
                    if (rateDefinition.NeedsUpdateCurrencyValues())
                        rateDefinition.UpdateCurrencyValues(editClient, exchangeRate);
            }
            #endregion

            #region Helpers
            internal TravelRateTableElementDataBuffer ParentDataBuffer => Parent.DataBuffer;
            /// <summary>
            /// Looked up by definition. Unlike DataBufferCore, the lookup does not pass false.
            /// </summary>
            internal TravelRateTableElementDataBuffer.Expense DataBuffer => ParentDataBuffer.GetExpense(Definition);
            /// <summary>
            /// Passes false, so looking up the buffer does not create it. The result is null for an
            /// expense that was never stored.
            /// </summary>
            internal TravelRateTableElementDataBuffer.ExpenseBuffer DataBufferCore => ParentDataBuffer.GetExpenseBuffer(Definition, false);
            private int GetRatePrecision()
            {
                return Definition.RatePrecision;
            }
            /// <summary>
            /// Multi-currency can be turned off only when this expense has no currency of its own.
            /// </summary>
            internal bool CanDisableMultiCurrency()
            {
                return DataBuffer.Currency == null;
            }
            #endregion
            #endregion
        }
    }
}
