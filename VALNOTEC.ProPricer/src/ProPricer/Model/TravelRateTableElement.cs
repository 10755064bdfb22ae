/*
 * Models one travel entry of a travel rate table: its travel, an optional currency, comments, a
 * resource with field values, and per-expense rates. Data comes in through UpdateContent and goes
 * out through PushContent. Each part is gated by a data flag: Master, ResourceFields, Detail for
 * expense values, Detail1 for discrete rates and Detail2 for escalations. Reads and writes of
 * properties go through nested descriptor classes, which also validate currency and travel
 * changes. Expense objects are created lazily, one for each library expense definition. Edit, save
 * and delete calls reach the expense rate definitions before the base entity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;

using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;

using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using static VALNOTEC.ProPricer.Data.Core.ServerCommand;

using VALNOTEC.ProPricer.Model.Operations;
using VALNOTEC.ProPricer.Model.Handlers;
using VALNOTEC.ProPricer.Data.Core;

namespace VALNOTEC.ProPricer.Model
{
    [BODescriptorType(typeof(Descriptor))]
    [BOBaseModelType(typeof(BOBaseModel.Element))]
    [BMDefaultDataFlags(CoreDataFlags.Master | CoreDataFlags.ResourceFields | CoreDataFlags.Detail | CoreDataFlags.Detail1 | CoreDataFlags.Detail2)]
    public sealed partial class TravelRateTableElement : BusinessEntity<TravelRateTable, TravelRateTableElementCollection, TravelRateTableElement, TravelRateTableElementData, TravelRateTableElementDataBuffer, BOEditContext<TravelRateTableElementDataBuffer>>.BMObject,
                                                 ICopyProcessor<TravelRateTableElement, CopyOptions>, ICopyable<TravelRateTableElement>,
                                                 ICurrencyProvider, ILibraryCurrencyChangeTarget
    {
        /// <summary>
        /// Maps the entity's data parts onto core flags: Detail holds expense values, Detail1 holds
        /// discrete rates and Detail2 holds escalations. All equals the set in the
        /// BMDefaultDataFlags attribute.
        /// </summary>
        internal new sealed class DataFlags: BusinessEntity.DataFlags
        {
            internal const CoreDataFlags ResourceFields = CoreDataFlags.ResourceFields;
            internal const CoreDataFlags Expenses = CoreDataFlags.Detail;
            internal const CoreDataFlags Escalations = CoreDataFlags.Detail2;
            internal const CoreDataFlags DiscreteRates = CoreDataFlags.Detail1;
            internal const CoreDataFlags All = CoreDataFlags.Master | CoreDataFlags.ResourceFields | CoreDataFlags.Detail | CoreDataFlags.Detail1 | CoreDataFlags.Detail2;
            private DataFlags() { }
        }
        internal BOKeyIndex<Travel, TravelRateTableElement>.Handle travelIndexHandle;

        private TravelRateTableElement()
        {
        }
        /// <summary>
        /// Refreshes the parent collection's indexes first, so the lookup sees current edits. The
        /// rule fails as soon as another element of the same collection has the same Travel.
        /// Finding only this element passes. For example, if two elements both point at one travel,
        /// each of them fails the rule.
        /// </summary>
        internal override bool ValidateUniqueKeyRule(BOUniqueKeyRule sender, ref BOValidationRuleError errorInfo)
        {
            EditManager.UpdateIndexes(parentCollection);
            foreach (var element in parentCollection.destinationIndex.FindAll(dataBuffer.Travel))
            {
                if (element != this)
                {
                    sender.SetErrorInfo(this, ref errorInfo);
                    return false;
                }
            }
            return true;
        }
        internal override void UpdateIndexes()
        {
            base.UpdateIndexes();
            // Keeps destinationIndex in step with this element's current Travel, which
            // ValidateUniqueKeyRule searches.
            parentCollection.destinationIndex.Update(this);
        }

        private sealed class Descriptor: BODescriptor
        {
            /// <summary>
            /// Tries the fixed ids first, then resource field ids (with or without an index), then
            /// expense property ids. Anything else falls back to the base descriptor.
            /// </summary>
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                if (propertyId == PropertyIds.Travel) return Properties.TravelProperty.GetDescriptor();
                if (propertyId == PropertyIds.Currency) return Properties.CurrencyProperty.GetDescriptor();
                if (propertyId == PropertyIds.Comments) return Properties.CommentsProperty.GetDescriptor();
                if (propertyId == PropertyIds.Resource) return Properties.ResourceProperty.GetDescriptor();
                if (Properties.ResourceFieldProperty.TryGetDescriptor(propertyId, out IBOPropertyDescriptor item)) return item;
                if (Expense.TryGetPropertyDescriptor(propertyId, out item)) return item;
                return base.GetPropertyDescriptor(propertyId);
            }
        }
        public abstract class Rules
        {
            internal Rules() { }
            internal static BOValidationRule[] GetRules() => rules;
            /// <summary>
            /// Travel is required and must be unique within the collection. The resource is
            /// required only under the condition that ResourceRequiredRule checks.
            /// </summary>
            private static readonly BOValidationRule[] rules =
            {
                new BORequiredPropertyRule(Properties.TravelProperty.GetDescriptor()),
                new BOUniqueKeyRule<Travel>(Properties.TravelProperty.GetDescriptor()),
                new ResourceRequiredRule(),
            };
            private sealed class ResourceRequiredRule: BOValidationRule
            {
                internal ResourceRequiredRule() { }
                /// <summary>
                /// Invalid only when the element has no resource and at least one expense also
                /// lacks an actual resource. The error is reported on the Resource property with
                /// the ValueRequired message.
                /// </summary>
                internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
                {
                    bool isValid = true;
                    TravelRateTableElement travelRateTableElement = (TravelRateTableElement) component;
                    if (travelRateTableElement.dataBuffer.Resource.Source == null && travelRateTableElement.dataBuffer.AnyExpenseWithNoActualResource())
                        isValid = false;
                    if (!isValid)
                    {
                        errorInfo.InvalidProperties.Add(PropertyIds.Resource, Properties.ResourceProperty.GetDescriptor().GetDescription(travelRateTableElement));
                        errorInfo.Message = BOPropertyExceptionMessage.ValueRequired.Value;
                    }
                    return isValid;
                }
                protected override bool CoreIsDependentOf(BOPropertyId propertyId)
                {
                    // The rule is re-checked when either the element's resource or any expense's
                    // resource changes.
                    return propertyId.IsAnyOf(PropertyIds.Resource, Expense.Properties.ResourceProperty.BaseId);
                }
            }
        }
        public sealed class Properties: BusinessObject.Properties
        {
            private Properties() { }

            public sealed class TravelProperty: BOReferencePropertyDescriptor<TravelRateTableElement, Travel>
            {
                [DebuggerStepThrough]
                public static TravelProperty GetDescriptor() => sharedDescriptor;
                private TravelProperty(): base(PropertyIds.Travel) { }
                protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
                {
                    return true;
                }
                protected override BOPropertyValue<Travel> CoreGetValue(TravelRateTableElement component)
                {
                    return component.dataBuffer.Travel;
                }
                protected override void CoreSetValue(TravelRateTableElement component, BOPropertyValue<Travel> value)
                {
                    component.dataBuffer.Travel = value.Value;
                }
                protected override void EnsureValidValue(TravelRateTableElement component, BOPropertyValue<Travel> value)
                {
                    base.EnsureValidValue(component, value);
                    // Once the element is in use, changing its travel is refused, after the base
                    // value checks have passed.
                    component.EnsureIsNotUsed();
                }

                private static readonly TravelProperty sharedDescriptor = new TravelProperty();
            }
            public sealed class CurrencyProperty: BOLibraryCurrencyPropertyDescriptor<TravelRateTableElement>
            {
                public static CurrencyProperty GetDescriptor() => sharedDescriptor;
                private CurrencyProperty(): base(null) { }
                protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(false);
                }
                protected override bool CoreIsUndefined(TravelRateTableElement component)
                {
                    // Currency is undefined for tables that are not multi-currency.
                    return !component.Parent.MultiCurrency;
                }
                protected override Currency GetValueCore(TravelRateTableElement component)
                {
                    return component.dataBuffer.Currency;
                }
                /// <summary>
                /// Only persistent elements are checked. A null currency stands for the library
                /// currency, so moving between null and the library currency counts as no change.
                /// The server usage check runs only if some expense has no currency of its own and
                /// so follows this element. When the table timescale is None, that check is passed
                /// a null currency.
                /// </summary>
                protected override void EnsureValidValue(TravelRateTableElement component, BOPropertyValue<Currency> value)
                {
                    base.EnsureValidValue(component, value);
                    if (!component.IsPersistent()) return;
                    var library = component.GetLibrary().Currency;
                    var newCurrency = value.Value ?? library;
                    var oldCurrency = component.dataBuffer.Currency ?? library;
                    if (newCurrency == oldCurrency) return;
                    if (component.dataBuffer.AnyExpenseWithNoCurrency())
                        TravelRateTableElement.EnsureCanSwitchCurrency(component, null, component.Parent.InternalTimescale == TimeUnit.None ? null : newCurrency);
                }
                protected override void CoreSetValue(TravelRateTableElement component, BOPropertyValue<Currency> value)
                {
                    // Needs a currency change handler on the edit context, and a change in the
                    // effective currency, before anything is converted. Expenses that have no
                    // currency of their own and whose values need updating get the old-to-new
                    // exchange rate. The buffer always stores the value as given, so null stays
                    // null.
                    if (component.editContext.GetCurrencyChangeHandler(out var currencyChangeHandler))
                    {
                        var library = component.GetLibrary().Currency;
                        var newCurrency = value.Value ?? library;
                        var oldCurrency = component.dataBuffer.Currency ?? library;
                        if (newCurrency != oldCurrency)
                        {
                            // Collecting the expenses first means an exchange rate is requested
                            // only if at least one expense needs it. If the handler returns no
                            // rate, no expense is converted.
                            var needsUpdateExpenses = new DequeBuffer<Expense>();
                            foreach (var expense in component.Expenses)
                                if (expense.DataBufferCore?.Currency == null && expense.NeedsUpdateCurrencyValues())
                                    needsUpdateExpenses.Add(expense);
                            if (needsUpdateExpenses.Count > 0 && currencyChangeHandler.GetExchangeRate(oldCurrency, newCurrency, out double exchangeRate))
                                foreach (var expense in needsUpdateExpenses)
                                    expense.UpdateCurrencyValues(component.editContext, exchangeRate);
                        }
                    }
                    component.dataBuffer.Currency = value.Value;
                }

                private static readonly CurrencyProperty sharedDescriptor = new CurrencyProperty();
            }
            public sealed class CommentsProperty: BOCommentsPropertyDescriptor<TravelRateTableElement>
            {
                [DebuggerStepThrough]
                public static CommentsProperty GetDescriptor() => sharedDescriptor;
                private CommentsProperty() { }
                protected override BOPropertyValue<string> CoreGetValue(TravelRateTableElement component)
                {
                    return component.dataBuffer.Comments;
                }
                protected override void CoreSetValue(TravelRateTableElement component, BOPropertyValue<string> value)
                {
                    component.dataBuffer.Comments = value.Value;
                }

                private static readonly CommentsProperty sharedDescriptor = new CommentsProperty();
            }
            public sealed class ResourceProperty: BOReferencePropertyDescriptor<TravelRateTableElement, Resource>
            {
                [DebuggerStepThrough]
                public static ResourceProperty GetDescriptor() => sharedDescriptor;
                private ResourceProperty(): base(PropertyIds.Resource) { }
                protected override BOPropertyValue<Resource> CoreGetValue(TravelRateTableElement component)
                {
                    return component.dataBuffer.Resource.Source;
                }
                protected override void CoreSetValue(TravelRateTableElement component, BOPropertyValue<Resource> value)
                {
                    component.dataBuffer.Resource.Source = value.Value;
                    // Clearing the resource empties its field values. Setting a resource reloads
                    // field defaults from the library for that resource. Either way, resource
                    // field validation is invalidated because the valid fields depend on the
                    // resource.
                    if (value.IsEmpty)
                    {
                        component.dataBuffer.Resource.Fields.Clear();
                        component.ValidationManager.Invalidate(ResourceFieldProperty.BaseId);
                    }
                    else
                    {
                        component.dataBuffer.Resource.Fields.InitializeDefaults(component.GetLibrary().GetResourceFieldDefaultValueProvider(value.Value));
                        component.ValidationManager.Invalidate(ResourceFieldProperty.BaseId);
                    }
                }

                private static readonly ResourceProperty sharedDescriptor = new ResourceProperty();
            }
            public sealed class ResourceFieldProperty: ResourceFieldPropertyDescriptor<TravelRateTableElement>
            {
                [DebuggerStepThrough]
                public static ResourceFieldProperty GetDescriptor() => sharedDescriptor;
                [DebuggerStepThrough]
                public static ResourceFieldProperty GetDescriptor(int index) => new ResourceFieldProperty(BaseId.Indexed(index));
                /// <summary>
                /// Matches on the base id only. With no index, the shared descriptor is returned.
                /// With an int index, a new descriptor is built on each call. Any other kind of
                /// index, or another base id, gives false and null.
                /// </summary>
                internal static bool TryGetDescriptor(BOPropertyId propertyId, out IBOPropertyDescriptor value)
                {
                    if (propertyId.Base == BaseId)
                        if (!propertyId.HasIndex)
                        {
                            value = sharedDescriptor;
                            return true;
                        }
                        else if (propertyId.HasIndexOfType<int>())
                        {
                            value = new ResourceFieldProperty(propertyId);
                            return true;
                        }
                    value = null;
                    return false;
                }
                private ResourceFieldProperty(BOPropertyId id): base(id) { }
                protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(true);
                }
                protected override bool CoreIsReadOnly(TravelRateTableElement component)
                {
                    // Resource field values are read-only while no resource is set.
                    return component.dataBuffer.Resource.Source == null;
                }
                protected override BOPropertyValue<IResourceFieldStandardValue> CoreGetValue(TravelRateTableElement component)
                {
                    return component.dataBuffer.Resource.Fields.GetValue(FieldIndex.Value).ToPropertyValue<IResourceFieldStandardValue>();
                }
                protected override void CoreSetValue(TravelRateTableElement component, BOPropertyValue<IResourceFieldStandardValue> value)
                {
                    component.dataBuffer.Resource.Fields.SetValue(FieldIndex.Value, value.Value);
                }

                public static readonly BOCorePropertyId BaseId = DefaultBaseId;
                private static readonly ResourceFieldProperty sharedDescriptor = new ResourceFieldProperty(BaseId);
            }
        }
        public sealed class ResourceFieldCollection: ResourceFieldCollection<TravelRateTableElement>
        {
            internal ResourceFieldCollection(TravelRateTableElement parent): base(parent)
            {
            }
            protected override ResourceFieldPropertyDescriptorBase<TravelRateTableElement> GetFieldDescriptor()
            {
                return Properties.ResourceFieldProperty.GetDescriptor();
            }
        }

        public TravelRateTableElement.ResourceFieldCollection ResourceFields { get; private set; }

        #region Expenses
        public TravelRateTableElement.ExpenseCollection Expenses { get; private set; }

        [DebuggerDisplay("Count = {Count}")]
        public sealed class ExpenseCollection: ICountProvider, IReadOnlyList<TravelRateTableElement.Expense>
        {
            /// <summary>
            /// Caches one Expense per expense definition, keyed by DefinitionMapper. It only grows,
            /// through GetItemCore.
            /// </summary>
            private KeyedSetBuffer<TravelExpenseDefinition, TravelRateTableElement.Expense> itemMap = new KeyedSetBuffer<TravelExpenseDefinition, TravelRateTableElement.Expense>(TravelRateTableElement.Expense.DefinitionMapper);
            internal ExpenseCollection(TravelRateTableElement parent) => Parent = parent;
            public TravelRateTableElement Parent { get; }
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public TravelExpenseDefinitionCollection Definitions => Parent.GetLibrary().TravelExpenseDefinitions;
            /// <summary>
            /// Reports the number of library expense definitions, not the number of Expense objects
            /// created so far.
            /// </summary>
            public int Count
            {
                get
                {
                    using (var scope = Parent.OpenAccessibleScope())
                        return Definitions.Count;
                }
            }
            /// <summary>
            /// The indexer and the enumerator create any missing Expense, so every definition
            /// yields an item.
            /// </summary>
            public TravelRateTableElement.Expense this[int index] => GetItem(Definitions[index]);
            public IEnumerator<TravelRateTableElement.Expense> GetEnumerator()
            {
                foreach (var definition in Definitions.Items())
                    yield return GetItem(definition);
            }

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
            
            private TravelRateTableElement.Expense GetItem(TravelExpenseDefinition definition)
            {
                using (var scope = Parent.OpenAccessibleScope())
                    return GetItemCore(definition);
            }
            /// <summary>
            /// Looks up or creates the expense without opening an accessible scope.
            /// UpdateRateContent uses this form.
            /// </summary>
            private TravelRateTableElement.Expense GetItemCore(TravelExpenseDefinition definition)
            {
                if (!itemMap.TryGetItem(definition, out var item))
                    itemMap.Add(item = new TravelRateTableElement.Expense(this, definition));
                return item;
            }
            /// <summary>
            /// Each flag gates its own part. Escalation and discrete rate rows are flattened into
            /// (key, data) pairs before they are distributed.
            /// </summary>
            internal void UpdateContent(TravelRateTableElementData source)
            {
                if (source.dataFlags[CoreDataFlags.Detail])
                    Parent.dataBuffer.UpdateExpenseContent(source);
                if (source.dataFlags[CoreDataFlags.Detail2])
                    UpdateRateContent(from e in source.Escalations select (e.Key, e.Data), (target, content) => target.escalations.UpdateContent(content));
                if (source.dataFlags[CoreDataFlags.Detail1])
                    UpdateRateContent(from e in source.DiscreteRates select (e.Key, e.Data), (target, content) => target.discreteRates.UpdateContent(content));
            }
            /// <summary>
            /// Groups source rows by expense id, then by rate type. Each group is loaded into one
            /// reused container and handed to updateTarget. Afterwards, every rate definition of an
            /// accessible, already created expense that got no group receives the now-empty
            /// container, so its rates are cleared. For example, a source holding escalations only
            /// for expense A's second rate fills that one definition and empties the rest.
            /// </summary>
            private void UpdateRateContent<TRateData>(IEnumerable<(CoreTravelRateData.RateKey key, TRateData rateData)> sourceSet, Action<TravelRateTableElement.ExpenseRateDefinition, DataContainer<TRateData>> updateTarget) where TRateData: IDataUnit
            {
                var definitionsCollection = Definitions;
                var target = new DataContainer<TRateData>();
                var updatedSet = new SetBuffer<TravelRateTableElement.ExpenseRateDefinition>();

                foreach (var rateGroup in sourceSet.GroupBy(e => e.key.ExpenseId))
                {
                    var definition = definitionsCollection.Resolve(rateGroup.Key);
                    var expense = GetItemCore(definition);
                    foreach (var expenseRateGroup in rateGroup.GroupBy(e => e.key.RateType))
                    {
                        foreach (var rateBody in expenseRateGroup)
                            target.Add(rateBody.rateData);
                        var rateDefinition = expense.GetRateDefinition(expenseRateGroup.Key);
                        updateTarget(rateDefinition, target);
                        // Clearing after each group keeps rows from mixing between definitions. It
                        // also leaves the container empty for the clearing pass below.
                        target.Items.Clear();
                        updatedSet.Add(rateDefinition);
                    }
                }
                foreach (var rateDefinition in GetRateDefinitions())
                {
                    if (updatedSet.Contains(rateDefinition)) continue;
                    updateTarget(rateDefinition, target);
                }
            }
            /// <summary>
            /// Expense values are pushed through the data buffer. For the rate flags, each
            /// definition writes into a fresh StandardRateDefinitionData. Every row is tagged with
            /// a key of expense definition id and rate type, the same key UpdateRateContent groups
            /// on.
            /// </summary>
            internal void PushContent(TravelRateTableElementData target)
            {
                if (target.dataFlags[CoreDataFlags.Detail])
                    Parent.dataBuffer.PushExpenseContent(target);
                if (target.dataFlags[CoreDataFlags.Detail1 | CoreDataFlags.Detail2])
                    foreach (var definition in GetRateDefinitions())
                    {
                        var content = default(StandardRateDefinitionData);
                        definition.PushContent(ref content, (CoreDataFlags) target.dataFlags);
                        var rateKey = new CoreTravelRateData.RateKey(definition.ParentExpense.Definition.Id, definition.RateType);
                        if (target.dataFlags[CoreDataFlags.Detail2])
                            foreach (var escalation in content.Escalations)
                                target.Escalations.Add(new CoreTravelRateData.RateEscalation { Key = rateKey, Data = escalation });
                        if (target.dataFlags[CoreDataFlags.Detail1])
                            foreach (var discreteRate in content.DiscreteRates)
                                target.DiscreteRates.Add(new CoreTravelRateData.DiscreteRate { Key = rateKey, Data = discreteRate });
                    }
            }
            private static bool ExpenseDataEquals(TravelRateTableElementDataBuffer x, TravelRateTableElementDataBuffer y) => x.ExpenseDataEquals(y);
            /// <summary>
            /// Detail is set when the expense values differ from the original buffer. For Detail1
            /// and Detail2, the shared edit-context flags are read after each definition updates
            /// them. The accumulated result is written back at the end, so one modified definition
            /// marks the whole element.
            /// </summary>
            internal void UpdateModificationFlags()
            {
                var editContext = Parent.EditContext;
                editContext.SetModificationFlags(CoreDataFlags.Detail, !ExpenseDataEquals(Parent.dataBuffer, editContext.OriginalDataBuffer));
                var escalationsModified = false;
                var discreteRatesModified = false;
                foreach (var definition in GetRateDefinitions())
                {
                    definition.UpdateModificationFlags();
                    if (editContext.ModificationFlags[CoreDataFlags.Detail2])
                        escalationsModified = true;
                    if (editContext.ModificationFlags[CoreDataFlags.Detail1])
                        discreteRatesModified = true;
                }
                editContext.ModificationFlags[CoreDataFlags.Detail2] = escalationsModified;
                editContext.ModificationFlags[CoreDataFlags.Detail1] = discreteRatesModified;
            }
            internal void InitializeEditContext()
            {
                foreach (var definition in GetRateDefinitions())
                    definition.InitializeEditContext();
            }
            internal void DisposeEditContext(BOEditOperationResult editResult)
            {
                foreach (var definition in GetRateDefinitions())
                    definition.DisposeEditContext(editResult);
            }
            internal void OnSave(Transaction transaction)
            {
                foreach (var definition in GetRateDefinitions())
                    definition.OnSave(transaction);
            }
            internal void DeleteContent(IUndoContext undoContext)
            {
                foreach (var definition in GetRateDefinitions())
                    definition.DeleteContent(undoContext);
            }
            #region Helpers
            /// <summary>
            /// Yields only expenses already created whose definition is accessible. Edit, save,
            /// delete and content operations therefore skip expenses that were never created, while
            /// enumeration creates them all.
            /// </summary>
            private IEnumerable<TravelRateTableElement.Expense> GetItems() => itemMap.Where(item => item.Definition.IsAccessible());
            private IEnumerable<ExpenseRateDefinition> GetRateDefinitions() => from item in GetItems() from rateDefinition in item.RateDefinitionsCore select rateDefinition;
            internal bool AnyTimescaledRates() => GetItems().Any(item => item.HasTimescaledRatesCore);
            #endregion
        }
        #endregion

        public Travel Travel { get => Properties.TravelProperty.GetDescriptor().GetValue(this); set => Properties.TravelProperty.GetDescriptor().SetValue(this, value); }
        public Currency Currency { get => Properties.CurrencyProperty.GetDescriptor().GetActualValue(this); set => Properties.CurrencyProperty.GetDescriptor().SetValue(this, value); }
        public string Comments { get => Properties.CommentsProperty.GetDescriptor().GetValue(this); set => Properties.CommentsProperty.GetDescriptor().SetValue(this, value); }
        public Resource Resource { get => Properties.ResourceProperty.GetDescriptor().GetValue(this); set => Properties.ResourceProperty.GetDescriptor().SetValue(this, value); }

        /// <summary>
        /// The title is the travel's name, or a default when it has none.
        /// </summary>
        protected override string GetComponentTitle() => Travel.GetNameOrDefault();
        /// <summary>
        /// Both collections are created here, so they exist before any content is loaded into them.
        /// </summary>
        protected override void OnPreInitialize()
        {
            base.OnPreInitialize();
            ResourceFields = new ResourceFieldCollection(this);
            Expenses = new ExpenseCollection(this);
        }
        /// <summary>
        /// The travel is resolved from the library and the currency from the workspace. A null
        /// currency id leaves the element with no currency of its own. The resource and the
        /// expenses check their own flags.
        /// </summary>
        protected override void UpdateContent(TravelRateTableElementData source)
        {
            if (source.dataFlags[CoreDataFlags.Master])
            {
                dataBuffer.Travel = ParentLibrary.Travels.Resolve(source.TravelId);
                dataBuffer.Currency = source.CurrencyId != null ? ParentWorkspace.Currencies.Resolve(source.CurrencyId.Value) : null;
                dataBuffer.Comments = source.Comments;
            }
            dataBuffer.Resource.UpdateContent(source.Resource, source.DataFlags);
            Expenses.UpdateContent(source);
        }
        /// <summary>
        /// CurrencyId is left untouched when the element has no currency of its own.
        /// </summary>
        protected override void PushContent(TravelRateTableElementData target)
        {
            if (target.dataFlags[CoreDataFlags.Master])
            {
                target.TravelId = dataBuffer.Travel.Id;
                if (dataBuffer.Currency != null)
                    target.CurrencyId = dataBuffer.Currency.Id;
                target.Comments = dataBuffer.Comments;
            }
            dataBuffer.Resource.PushContent(ref target.Resource, (CoreDataFlags) target.dataFlags);
            Expenses.PushContent(target);
        }
        #region Edit
        /// <summary>
        /// The resource link counts as master data. Resource field values are compared separately,
        /// under the ResourceFields flag.
        /// </summary>
        private static bool MasterDataEquals(TravelRateTableElementDataBuffer x, TravelRateTableElementDataBuffer y)
        {
            return x.Travel == y.Travel &&
                   x.Currency == y.Currency &&
                   x.Comments == y.Comments &&
                   x.Resource.ResourceDataEquals(y.Resource);
        }
        private static bool ResourceFieldDataEquals(TravelRateTableElementDataBuffer x, TravelRateTableElementDataBuffer y)
        {
            return x.Resource.Fields.Equals(y.Resource.Fields);
        }
        protected override void UpdateModificationFlags()
        {
            editContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));
            editContext.SetModificationFlags(CoreDataFlags.ResourceFields, !ResourceFieldDataEquals(dataBuffer, editContext.OriginalDataBuffer));
            Expenses.UpdateModificationFlags();
        }
        protected override void InitializeEditContext()
        {
            // The expense rate definitions get their edit context before the base does, and the
            // same order holds for dispose, save and delete below.
            Expenses.InitializeEditContext();
            base.InitializeEditContext();
        }
        protected override void DisposeEditContext(BOEditOperationResult editResult)
        {
            Expenses.DisposeEditContext(editResult);
            base.DisposeEditContext(editResult);
        }
        protected override void OnSave(Transaction transaction)
        {
            Expenses.OnSave(transaction);
            base.OnSave(transaction);
        }
        protected override void DeleteChildContent(IUndoContext undoContext)
        {
            Expenses.DeleteContent(undoContext);
            base.DeleteChildContent(undoContext);
        }
        #endregion

        #region AccessTagNode members
        /// <summary>
        /// Access tags come from the travel. The null check covers an element with no data buffer.
        /// </summary>
        protected override BusinessObject GetAccessTagSetProvider() => dataBuffer?.Travel;
        #endregion
        #region BusinessObject members
        protected override BOValidationRule[] GetValidationRules() => Rules.GetRules();
        #endregion
        #region ICopyProcessor Members
        public void CopyTo(TravelRateTableElement target) => this.DoCopyTo(target, CopyOptions.Default);
        public void CopyTo(TravelRateTableElement target, CopyOptions options) => this.DoCopyTo(target, options);
        /// <summary>
        /// Does nothing unless options.Content is set. The source's content is exported. If the
        /// target table is single-currency, the element currency id is cleared, and each expense
        /// row with a currency is cloned and its currency id cleared. After import, the target
        /// keeps the travel it already had. A target with no travel takes the source's travel.
        /// </summary>
        void ICopyProcessor<TravelRateTableElement, CopyOptions>.CopyTo(TravelRateTableElement target, CopyOptions options)
        {
            if (!options.Content)
                return;
            EnsureCanOverwrite(target);
            var travel = target.dataBuffer.Travel;
            var content = ExportContent();
            if (!target.Parent.MultiCurrency)
            {
                content.CurrencyId = null;
                for (int i = 0; i < content.Expenses.Count; i++)
                    if (content.Expenses[i].CurrencyId != null)
                    {
                        var expense = content.Expenses[i].Clone();
                        expense.CurrencyId = null;
                        content.Expenses.Items[i] = expense;
                    }
            }
            target.ImportContent(content);
            if (travel != null)
                target.dataBuffer.Travel = travel;
        }
        /// <summary>
        /// Both elements must share a component context. A single-currency target accepts only a
        /// null or library element currency and library expense currencies. For a target that is
        /// not new, each expense currency that differs from the one at the same index must pass
        /// EnsureCanSwitch.
        /// </summary>
        private void EnsureCanOverwrite(TravelRateTableElement target)
        {
            this.EnsureSameComponentContext(target);
            var currency = this.Currency;
            if (currency != null && currency != target.GetLibrary().Currency && !target.Parent.MultiCurrency)
                throw new ProPricerException(BOExceptionMessage.Currency_CannotCopyToMultiDisabled);
            var library = target.GetLibrary().Currency;
            var needsNoCurrency = !target.Parent.MultiCurrency;
            foreach (var expense in this.Expenses)
            {
                currency = expense.Currency;
                if (needsNoCurrency && currency != library)
                    throw new ProPricerException(BOExceptionMessage.Currency_CannotCopyToMultiDisabled);
                if (!target.IsNew() && currency != target.Expenses[expense.Index].Currency)
                    Expense.Properties.CurrencyProperty.EnsureCanSwitch(target, expense.Definition, currency);
            }
        }
        #endregion

        #region ILibraryCurrencyChangeTarget Members
        bool ILibraryCurrencyChangeTarget.NeedsChange()
        {
            // A change is needed only when the element follows the library currency and at least
            // one expense needs the change.
            return dataBuffer.Currency == null && Expenses.Any(expense => expense.NeedsLibraryCurrencyChange());
        }
        void ILibraryCurrencyChangeTarget.Change(LibraryCurrencyChangeOperation operation)
        {
            foreach (var expense in Expenses)
                if (expense.NeedsLibraryCurrencyChange())
                    expense.UpdateCurrencyValues(operation, operation.GetExchangeRate());
        }
        /// <summary>
        /// Multi-currency can be turned off only if the element has no currency and every expense
        /// allows it.
        /// </summary>
        internal bool CanDisableMultiCurrency()
        {
            return dataBuffer.Currency == null && Expenses.All(expense => expense.CanDisableMultiCurrency());
        }
        #endregion

        #region OnSetValue
        /// <summary>
        /// Only persistent elements are checked against the server. A null expense means the check
        /// is for the element's own currency.
        /// </summary>
        private static void EnsureCanSwitchCurrency(TravelRateTableElement component, TravelExpenseDefinition expense = null, Currency newCurrency = null)
        {
            if (component.IsPersistent())
                ObjectUsageInfo.EnsureNoUsage(new OnSetCurrencyInfo(component, expense, newCurrency));
        }
        private sealed class OnSetCurrencyInfo: ServerObjectUsageInfo
        {
            /// <summary>
            /// The ids are captured before LoadSynchronized is called, because GetCommand reads
            /// them.
            /// </summary>
            public OnSetCurrencyInfo(TravelRateTableElement target, TravelExpenseDefinition expense, Currency newCurrency) : base(target, null)
            {
                expenseId = expense?.Id;
                newCurrencyId = newCurrency?.Id;
                LoadSynchronized();
            }
            internal override ObjectUsageFunction GetCommand()
            {
                return new TravelRateTableElement_CanSetCurrencyUsageInfo(Target.Id, expenseId, newCurrencyId);
            }
            private EntityId? expenseId;
            private EntityId? newCurrencyId;
        }
        #endregion

        #region Debug
        protected override string CoreDebugDisplay()
        {
            // When no travel is set, the display shows "(none)" in its place.
            string travel = dataBuffer.Travel != null ? dataBuffer.Travel.Name : "(none)";
            return "Travel: \"" + travel + "\" " + DebugDisplay_State();
        }
        #endregion
    }
}
