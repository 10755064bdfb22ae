/*
 * Defines the model behind a selection: a named business entity whose criteria pair a field, a
 * comparator and a value, plus the validation rules, field types, comparators and value container
 * those criteria rely on. Name and Description go through singleton property descriptors that read
 * and write the selection's SelectionDataBuffer directly. Fields pull values out of items, either
 * through a property descriptor or through a custom or resource field definition looked up by name
 * in a component context, and may adjust those values to the criteria before comparison.
 * Comparators are built once per value type inside static holder classes, gathered by reflection
 * into a cache keyed by value type, and looked up by value type and comparator kind. Comparand
 * combines a field with a function to give the type, decimals and timescale a criteria value must
 * have, and Value holds the type-checked values compared against.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Client.Model.Core.Features;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Registration;

namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    /// Base for concrete selection entities; apart from the data-buffer accessor, everything here
    /// is nested types shared by the selection model, rules, fields and comparators.
    /// </summary>
    public abstract class Selection : BusinessEntity
    {
        /// <summary>
        /// Reaches the selection's storage through its component; the cast to SelectionDataBuffer
        /// throws InvalidCastException if the component carries a buffer of another type, so every
        /// target must be backed by a selection buffer.
        /// </summary>
        internal static SelectionDataBuffer GetDataBuffer(ISelection target) =>
            (SelectionDataBuffer)((IBusinessObject)target).Component.DataBuffer;

        protected Selection()
        {
        }

        #region Class DataFlags

        /// <summary>
        /// Adds the selection's own flag on top of the entity flags.
        /// </summary>
        internal
        abstract class DataFlags : BusinessEntity.DataFlags
        {
            /// <summary>
            /// Flag used for the criteria data; it reuses the Master1 bit of the core flags.
            /// </summary>
            internal const CoreDataFlags Criteria = CoreDataFlags.Master1;

            /// <summary>
            /// Combination of the Master bit with the criteria bit, so a request for All covers
            /// both the entity master data and the criteria.
            /// </summary>
            internal const CoreDataFlags All = CoreDataFlags.Master | CoreDataFlags.Master1;

            protected DataFlags()
            {
            }
        }

        #endregion


        #region Class Descriptor

        /// <summary>
        /// Routes the Name and Description property ids to this class's singleton descriptors and
        /// leaves every other id to the base descriptor.
        /// </summary>
        public new
        class Descriptor : BODescriptor
        {
            /// <summary>
            /// Checks are by id equality; an id matching neither Name nor Description falls through
            /// to the base lookup, so adding a selection-specific property needs another branch
            /// here.
            /// </summary>
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                if (propertyId == PropertyIds.Name)
                    return Properties.NameProperty.GetDescriptor();

                if (propertyId == PropertyIds.Description)
                    return Properties.DescriptionProperty.GetDescriptor();

                return base.GetPropertyDescriptor(propertyId);
            }
        }

        #endregion

        #region Class Properties

        /// <summary>
        /// Holds the descriptors for properties stored in the selection's data buffer rather than
        /// in the base business object.
        /// </summary>
        public new
        abstract class Properties : BusinessObject.Properties
        {
            protected Properties()
            {
            }

            
            /// <summary>
            /// Descriptor for the selection name; a single shared instance is handed out, and the
            /// rules below refer to that same instance.
            /// </summary>
            public sealed
            class NameProperty : BONamePropertyDescriptor<ISelection>
            {
                /// <summary>
                /// Created once per process and never replaced, so descriptor references can be
                /// compared by identity.
                /// </summary>
                private static readonly NameProperty sharedDescriptor = new NameProperty();

                public static NameProperty GetDescriptor() => sharedDescriptor;

                private NameProperty()
                {
                }


                /// <summary>
                /// Returns the name straight from the data buffer, with no derivation or defaulting
                /// here.
                /// </summary>
                protected override BOPropertyValue<string> CoreGetValue(ISelection component) =>
                    GetDataBuffer(component).Name;

                /// <summary>
                /// Stores only the raw string from the property value into the buffer; any other
                /// state the property value carries is not kept.
                /// </summary>
                protected override void CoreSetValue(ISelection component, BOPropertyValue<string> value) =>
                    GetDataBuffer(component).Name = value.Value;
            }


            /// <summary>
            /// Same pattern as NameProperty, backed by the buffer's Description member.
            /// </summary>
            public sealed
            class DescriptionProperty : BODescriptionPropertyDescriptor<ISelection>
            {
                private static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();
                
                public static DescriptionProperty GetDescriptor() => sharedDescriptor;

                private DescriptionProperty()
                {
                }


                protected override BOPropertyValue<string> CoreGetValue(ISelection component) =>
                    GetDataBuffer(component).Description;

                protected override void CoreSetValue(ISelection component, BOPropertyValue<string> value) =>
                    GetDataBuffer(component).Description = value.Value;
            }
        }

        #endregion


        #region Class Rules

        /// <summary>
        /// Static holder for the selection validation rules; GetRules hands out the single shared
        /// array, so every selection is checked by the same rule instances.
        /// </summary>
        public
        abstract class Rules
        {
            /// <summary>
            /// Order matters for callers that stop at the first failure: name presence and
            /// uniqueness come first, then the criteria list must be non-empty, brackets must
            /// balance, and finally each item's field, comparator and value are checked.
            /// </summary>
            private static readonly BOValidationRule[] rules =
            {
                new General.Rules.BORequiredPropertyRule(Properties.NameProperty.GetDescriptor()),
                new General.Rules.BOUniqueNameRule(Properties.NameProperty.GetDescriptor()),
                new CriteriaRequiredRule(),
                new BracketsRule(),
                new InvalidFieldRule(),
                new InvalidComparatorRule(),
                new InvalidValueRule()
            };

            /// <summary>
            /// Returns the array itself, not a copy, so callers must not change its contents.
            /// </summary>
            internal static BOValidationRule[] GetRules() => rules;


            protected Rules()
            {
            }

            
            /// <summary>
            /// Fails when the selection has no criteria items.
            /// </summary>
            public sealed
            class CriteriaRequiredRule : BOValidationRule
            {
                internal CriteriaRequiredRule()
                {
                }

                /// <summary>
                /// The rule only needs re-running when the Criteria property changes.
                /// </summary>
                protected override bool CoreIsDependentOf(BOPropertyId propertyId) =>
                    propertyId.IsAnyOf(PropertyIds.Criteria);

                internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
                {
                    // Any positive count passes; an empty list sets the message and marks Criteria
                    // as the invalid property.
                    if (((ISelection)component).Criteria.Count > 0)
                        return true;

                    errorInfo.Message = BOExceptionMessage.Selection_EmptyCriteria;
                    errorInfo.InvalidProperties.Add(PropertyIds.Criteria, BOPropertyDescription.Criteria);

                    return false;
                }
            }


            public sealed
            class BracketsRule : BOValidationRule
            {
                internal BracketsRule()
                {
                }

                protected override bool CoreIsDependentOf(BOPropertyId propertyId) =>
                    propertyId.IsAnyOf(PropertyIds.Criteria);

                /// <summary>
                /// Adds up opening and closing brackets across all items in order and fails unless
                /// the totals match.
                /// </summary>
                internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
                {
                    var selection = (ISelection)component;
                    // Byte counters, so each running total stays within 0 to 255.
                    var leftBrackets = (byte)0;
                    var rightBrackets = (byte)0;

                    // Walks the raw items collection in criteria order, since bracket nesting
                    // depends on order.
                    foreach (SelectionCriteriaItem criteriaItem in selection.Criteria.items)
                    {
                        leftBrackets += criteriaItem.LeftBrackets;
                        rightBrackets += criteriaItem.RightBrackets;
                        // Stops as soon as closings outrun openings: for items (L0,R1),(L1,R0) the
                        // loop ends after the first item with right 1 and left 0, so the rule
                        // reports too many right brackets even though the final totals would be
                        // equal.
                        if (rightBrackets > leftBrackets) break;
                    }

                    // Balanced example: (L1,R0),(L0,R0),(L0,R1) gives left 1, right 1 and passes.
                    if (leftBrackets == rightBrackets)
                        return true;

                    // When the counts differ, the larger side picks the message: more openings
                    // than closings reports too many left brackets, otherwise too many right
                    // brackets.
                    errorInfo.Message = leftBrackets > rightBrackets ?
                        BOExceptionMessage.Selection_ManyLeftBrackets : BOExceptionMessage.Selection_ManyRightBrackets;
                    errorInfo.InvalidProperties.Add(PropertyIds.Criteria, BOPropertyDescription.Criteria);

                    return false;
                }
            }


            public sealed
            class InvalidFieldRule : BOValidationRule
            {
                internal InvalidFieldRule()
                {
                }


                protected override bool CoreIsDependentOf(BOPropertyId propertyId) =>
                    propertyId.IsAnyOf(PropertyIds.Criteria);

                /// <summary>
                /// Fails on the first criteria item whose field is not defined in the selection's
                /// component context; later items are not checked once one fails.
                /// </summary>
                internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
                {
                    var selection = (ISelection)component;

                    // Uses the context overload of IsDefined, so the check is about the field
                    // existing in this context, not about any particular item.
                    foreach (SelectionCriteriaItem criteriaItem in selection.Criteria.items)
                        if (!criteriaItem.Field.IsDefined(selection.ComponentContext))
                        {
                            // The message names the field by its description as resolved in the
                            // selection's context.
                            errorInfo.Message = ExceptionMessage.Format(BOExceptionMessage.Selection_InvalidField,
                                criteriaItem.Field.Description(selection.ComponentContext));
                            errorInfo.InvalidProperties.Add(PropertyIds.Criteria, BOPropertyDescription.Criteria);
                            // Marks the failure as non-critical, unlike the name, empty-criteria
                            // and bracket rules, which leave IsCritical as it was.
                            errorInfo.IsCritical = false;
                            return false;
                        }

                    return true;
                }
            }


            public sealed
            class InvalidComparatorRule : BOValidationRule
            {
                internal InvalidComparatorRule()
                {
                }

                protected override bool CoreIsDependentOf(BOPropertyId propertyId) =>
                    propertyId.IsAnyOf(PropertyIds.Criteria);

                internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
                {
                    var selection = (ISelection)component;

                    // A null Comparator on an item means no comparator could be matched to it; the
                    // first such item ends the check.
                    foreach (SelectionCriteriaItem criteriaItem in selection.Criteria.items)
                        if (criteriaItem.Comparator == null)
                        {
                            // Uses the stored comparator description, since there is no comparator
                            // object to describe.
                            errorInfo.Message = ExceptionMessage.Format(BOExceptionMessage.Selection_InvalidComparator,
                                criteriaItem.ComparatorDescription);
                            errorInfo.InvalidProperties.Add(PropertyIds.Criteria, BOPropertyDescription.Criteria);
                            errorInfo.IsCritical = false;
                            return false;
                        }

                    return true;
                }
            }


            public sealed
            class InvalidValueRule : BOValidationRule
            {
                internal InvalidValueRule()
                {
                }

                protected override bool CoreIsDependentOf(BOPropertyId propertyId) =>
                    propertyId.IsAnyOf(PropertyIds.Criteria);

                internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
                {
                    var selection = (ISelection)component;

                    // Compares each item's entered value type with the type its comparand expects
                    // and fails on the first mismatch.
                    foreach (SelectionCriteriaItem criteriaItem in selection.Criteria.items)
                    {
                        // Value.ValueType is null when the value holds no non-null entries, so
                        // empty values always pass.
                        var comparandValue = criteriaItem.DataBuffer.Value;

                        // Exact type equality: a non-empty value of double against a comparand
                        // whose output type is int fails.
                        if (comparandValue.ValueType != null                                                                              &&
                            comparandValue.ValueType != criteriaItem.DataBuffer.Comparand.ValueType)
                        {
                            errorInfo.Message = BOPropertyExceptionMessage.InvalidValue;
                            // The offending value is passed along with the property so the error
                            // can show it.
                            errorInfo.InvalidProperties.Add(PropertyIds.Criteria, BOPropertyDescription.Criteria,
                                comparandValue);
                            errorInfo.IsCritical = false;
                            return false;
                        }
                    }

                    return true;
                }
            }
        }

        #endregion


        #region Class Field

        /// <summary>
        /// Base for anything a criteria item can select on: it supplies a name, value type,
        /// category and value extraction, and two fields are equal when name, value type and
        /// category all match.
        /// </summary>
        [Feature(FeatureId.All)]
        public new
        abstract class Field : IEquatable<Field>
        {
            /// <summary>
            /// Tells whether items of the given source type can provide this field.
            /// </summary>
            public abstract bool IsSupported(Type sourceType);

            /// <summary>
            /// Backing store for ValueType; the base getter returns it, but subclasses that
            /// override GetValueType may ignore it.
            /// </summary>
            protected Type valueType;

            internal abstract string Name { get; }

            /// <summary>
            /// The getter always goes through the virtual GetValueType, so assigning the setter
            /// only has an effect where the override reads valueType.
            /// </summary>
            public Type ValueType
            {
                get => GetValueType();
                internal set => valueType = value;
            }

            protected virtual Type GetValueType() => valueType;
            /// <summary>
            /// Per-item variant for fields whose type can depend on the item; by default it ignores
            /// the item.
            /// </summary>
            internal virtual Type GetValueType(object item) => GetValueType();

            public virtual bool IsUndefined() => false;

            /// <summary>
            /// Context-level check used by InvalidFieldRule and Comparand; the base treats every
            /// field as defined.
            /// </summary>
            public virtual bool IsDefined(IComponentContext context) => true;

            /// <summary>
            /// Item-level check; the base treats every item as providing the field.
            /// </summary>
            public virtual bool IsDefined(object item) => true;

            /// <summary>
            /// Used by Comparand.IsSorted; base fields report sorted.
            /// </summary>
            public virtual bool IsSorted() => true;

            /// <summary>
            /// Feeds Comparand.ValueRequired; base fields do not force a value.
            /// </summary>
            public virtual bool ValueRequired() => false;

            /// <summary>
            /// Returns the field's values for an item, possibly adjusted by the criteria values, as
            /// plain objects.
            /// </summary>
            internal abstract IEnumerable<object> GetValues(object item, object[] criteria);

            /// <summary>
            /// Maps a source object to the item the field reads from; the base uses the source
            /// itself.
            /// </summary>
            internal
            virtual object SelectItem(object source) => source;

            /// <summary>
            /// The base description is a lookup keyed by Name; custom and resource fields override
            /// it to return their definition name.
            /// </summary>
            public virtual string Description(IComponentContext context) =>
                SelectionFieldDescription.GetEntry(Name);

            /// <summary>
            /// True for every category other than Standard.
            /// </summary>
            public bool UserDefined => Category != SelectionFieldCategory.Standard;

            public
            virtual SelectionFieldCategory Category => SelectionFieldCategory.Standard;

            /// <summary>
            /// Null means the field has no decimal precision to offer.
            /// </summary>
            public virtual int? Decimals(IComponentContext context) => null;

            /// <summary>
            /// Undefined means the field has no time unit to offer.
            /// </summary>
            public virtual TimeUnit Timescale(IComponentContext context) => TimeUnit.Undefined;

            /// <summary>
            /// A TimeFrame is unwrapped to its Value for transfer; any other value is passed
            /// through unchanged.
            /// </summary>
            internal
            virtual object ToDtoValue(object value) => value is TimeFrame ? ((TimeFrame)value).Value : value;


            protected Field()
            {
            }


            /// <summary>
            /// Built from the same three members Equals compares, so equal fields hash alike; a
            /// null ValueType contributes 0.
            /// </summary>
            public override int GetHashCode() => HashHelper.Combine(
                HashHelper.Combine(Name.GetHashCode(), ValueType?.GetHashCode() ?? 0), Category.GetHashCode());

            /// <summary>
            /// Non-Field objects, including null, are never equal.
            /// </summary>
            public override bool Equals(object obj) => obj is Field && Equals((Field)obj);

            /// <summary>
            /// Compares by Name, ValueType and Category, not by reference, so two separately
            /// constructed instances of the same field are equal.
            /// </summary>
            public bool Equals(Field other) => other != null && Name == other.Name && ValueType == other.ValueType &&
                                               Category == other.Category;

            /// <summary>
            /// Casts to object so the null test does not call this operator again; two nulls are
            /// equal, and a null and a non-null are not.
            /// </summary>
            public static bool operator ==(Field x, Field y) => (object)x != null ? x.Equals(y) : (object)y == null;

            public static bool operator !=(Field x, Field y) => !(x == y);
        }

        /// <summary>
        /// Wraps a possibly null item so a nullable result can tell "source did not apply" (no
        /// SelectResult) apart from "source applied but gave null" (a SelectResult holding null);
        /// Nullable cannot wrap a class type directly.
        /// </summary>
        internal
        struct SelectResult<T>
        {
            public T Value;

            public SelectResult(T value) => Value = value;

            /// <summary>
            /// Lets a SelectResult be used wherever the plain item is expected.
            /// </summary>
            public static implicit operator T(SelectResult<T> source) => source.Value;
        }

        /// <summary>
        /// Decides which source types a field can read from and how an item is drawn from a source;
        /// Default handles sources that are already the item type.
        /// </summary>
        internal
        class ItemSelector<TItem> where TItem : class
        {
            public static readonly ItemSelector<TItem> Default = new ItemSelector<TItem>();

            /// <summary>
            /// Asks whether the source type is TItem, through the Is extension.
            /// </summary>
            public virtual bool CanSelectFrom(Type sourceType) => sourceType.Is<TItem>();

            /// <summary>
            /// An "as" cast, so a source of another type yields null instead of throwing.
            /// </summary>
            public virtual TItem SelectFrom(object source) => source as TItem;

            /// <summary>
            /// Applies the selector only when the source is a TComponent; otherwise returns null
            /// without calling it.
            /// </summary>
            public static SelectResult<TItem>? SelectFrom<TComponent>(object source, Func<TComponent, TItem> selector)
                where TComponent : class =>
                source is TComponent ? new SelectResult<TItem>(selector((TComponent)source)) : (SelectResult<TItem>?)null;
        }

        /// <summary>
        /// Typed field base: the object-based members of Field cast their argument to TItem and
        /// forward to typed overloads, and values flow through GetValueCore, then GetValues, then
        /// AdjustValues before being boxed.
        /// </summary>
        public new
        abstract class Field<TItem, TValue> : Field where TItem : class
        {
            /// <summary>
            /// Instance field so a subclass can swap in another selector to read from sources other
            /// than TItem itself.
            /// </summary>
            internal ItemSelector<TItem> itemSelector = ItemSelector<TItem>.Default;

            protected Field()
            {
            }

            /// <summary>
            /// The value type is fixed by the generic argument, so the base valueType field is
            /// ignored here unless a subclass overrides again.
            /// </summary>
            protected override Type GetValueType() => typeof(TValue);
            /// <summary>
            /// Casts the item to TItem, which throws InvalidCastException for items of another
            /// type.
            /// </summary>
            internal sealed override Type GetValueType(object item) => GetValueType((TItem)item);
            internal virtual Type GetValueType(TItem item) => GetValueType();

            /// <summary>
            /// Sealed so item selection always goes through SelectItemFrom and, by default, the
            /// itemSelector.
            /// </summary>
            internal sealed override object SelectItem(object item) => SelectItemFrom(item);

            /// <summary>
            /// Same cast rule as GetValueType: items must already be TItem.
            /// </summary>
            public sealed override bool IsDefined(object item) => IsDefined((TItem)item);
            public virtual bool IsDefined(TItem item) => true;

            /// <summary>
            /// Casts the item, lets AdjustValues reshape the typed values using the criteria, then
            /// boxes each through ToObject.
            /// </summary>
            internal sealed override IEnumerable<object> GetValues(object item, object[] criteria) =>
                AdjustValues(GetValues((TItem)item), criteria).Select(propertyValue => propertyValue.ToObject());

            /// <summary>
            /// Hook for fields that must bring their values in line with the criteria; the base
            /// returns them untouched.
            /// </summary>
            protected
            virtual IEnumerable<BOPropertyValue<TValue>> AdjustValues(IEnumerable<BOPropertyValue<TValue>> values,
                object[] criteria) => values;

            /// <summary>
            /// A single-valued field by default: one value from GetValueCore wrapped in an array.
            /// </summary>
            protected virtual IEnumerable<BOPropertyValue<TValue>> GetValues(TItem item) =>
                new[] { GetValueCore(item) };

            /// <summary>
            /// Public typed accessor that refuses items on which the field is undefined.
            /// </summary>
            public BOPropertyValue<TValue> GetValue(TItem item)
            {
                // Throws NotSupportedException rather than returning an empty value, so callers
                // should check IsDefined first.
                if (!IsDefined(item)) throw new NotSupportedException();

                return GetValueCore(item);
            }

            /// <summary>
            /// Support follows whatever the current itemSelector accepts.
            /// </summary>
            public override bool IsSupported(Type sourceType) => itemSelector.CanSelectFrom(sourceType);

            /// <summary>
            /// Delegates to itemSelector, so replacing the selector changes both IsSupported and
            /// item selection together.
            /// </summary>
            protected virtual TItem SelectItemFrom(object source) => itemSelector.SelectFrom(source);

            /// <summary>
            /// Convenience for subclasses that pull the item out of a TComponent source; null
            /// result when the source is not a TComponent.
            /// </summary>
            internal
            static SelectResult<TItem>? SelectItemFrom<TComponent>(object source, Func<TComponent, TItem> selector)
                where TComponent : class => ItemSelector<TItem>.SelectFrom(source, selector);

            /// <summary>
            /// Same idea for values: null when the source is not a TComponent, otherwise whatever
            /// the provider returns.
            /// </summary>
            protected static BOPropertyValue<TValue>? GetValueFrom<TComponent>(object source,
                Func<TComponent, BOPropertyValue<TValue>> provider) where TComponent : class =>
                source is TComponent ? provider((TComponent)source) : (BOPropertyValue<TValue>?)null;

            /// <summary>
            /// The one method concrete fields must supply: read this field's value from an item.
            /// </summary>
            protected abstract BOPropertyValue<TValue> GetValueCore(TItem item);
        }

        /// <summary>
        /// Field backed by a property descriptor: its name is the property id name and its value is
        /// the descriptor's actual value on the item.
        /// </summary>
        public new
        abstract class PropertyField<TItem, TValue> : Field<TItem, TValue> where TItem : class, IBOComponent
        {
            protected IBOPropertyDescriptor<TValue> propertyDescriptor;

            protected PropertyField(IBOPropertyDescriptor<TValue> propertyDescriptor) =>
                this.propertyDescriptor = propertyDescriptor;

            public IBOPropertyDescriptor<TValue> PropertyDescriptor => propertyDescriptor;

            /// <summary>
            /// The name comes from the descriptor's id, so field equality follows the underlying
            /// property.
            /// </summary>
            internal
            override string Name => propertyDescriptor.Id.Name;

            /// <summary>
            /// Lenient context check: the field counts as defined unless the descriptor reports it
            /// undefined and that result is fixed.
            /// </summary>
            public override bool IsDefined(IComponentContext context)
            {
                var isUndefined = propertyDescriptor.IsUndefined(context);

                // So an undefined result that is not fixed still counts as defined here, which
                // differs from the custom and resource field checks.
                return !isUndefined || !isUndefined.IsFixed;
            }

            /// <summary>
            /// Per item, any undefined report from the descriptor makes the field undefined.
            /// </summary>
            public override bool IsDefined(TItem item) => !propertyDescriptor.IsUndefined(item);

            /// <summary>
            /// Reads the actual property value on the item, not the stored value through another
            /// path.
            /// </summary>
            protected override BOPropertyValue<TValue> GetValueCore(TItem item) =>
                propertyDescriptor.GetActualPropertyValue(item);
        }

        /// <summary>
        /// Marker base for enum-valued property fields; it adds only the struct constraint on
        /// TValue.
        /// </summary>
        public new
        abstract class EnumPropertyField<TItem, TValue> : PropertyField<TItem, TValue>
            where TItem : class, IBOComponent where TValue : struct
        {
            protected EnumPropertyField(IBOPropertyDescriptor<TValue> propertyDescriptor) : base(propertyDescriptor)
            {
            }
        }

        /// <summary>
        /// Marker base for string property fields.
        /// </summary>
        public new
        abstract class TextPropertyField<TItem> : PropertyField<TItem, string>
            where TItem : class, IBOComponent
        {
            protected TextPropertyField(IBOPropertyDescriptor<string> propertyDescriptor) : base(propertyDescriptor)
            {
            }
        }

        /// <summary>
        /// Property field over a numeric descriptor, which supplies the decimal precision.
        /// </summary>
        public new
        abstract class NumericPropertyField<TItem, TValue> : PropertyField<TItem, TValue>
            where TItem : class, IBOComponent
            where TValue : struct, IComparable<TValue>, IEquatable<TValue>, IFormattable
        {
            protected NumericPropertyField(IBONumericPropertyDescriptor<TValue> propertyDescriptor) :
                base(propertyDescriptor)
            {
            }

            /// <summary>
            /// The constructor only accepts a numeric descriptor, so this cast succeeds while the
            /// protected field still holds that descriptor.
            /// </summary>
            public new IBONumericPropertyDescriptor<TValue> PropertyDescriptor =>
                propertyDescriptor as IBONumericPropertyDescriptor<TValue>;

            /// <summary>
            /// Precision is resolved per context from the descriptor.
            /// </summary>
            public override int? Decimals(IComponentContext context) => PropertyDescriptor.GetPrecision(context);
        }

        /// <summary>
        /// Property field over time frames; it aligns values to the time unit of the criteria and
        /// exports dates as the start or end of the frame.
        /// </summary>
        public new
        abstract class DatePropertyField<TItem> : PropertyField<TItem, TimeFrame> where TItem : class, IBOComponent
        {
            /// <summary>
            /// Chooses which edge of a time frame stands for the date: the end when true, the start
            /// otherwise.
            /// </summary>
            private readonly bool IsEnd;

            /// <summary>
            /// isEnd defaults to false, so a date field reads the start of each frame unless asked
            /// otherwise.
            /// </summary>
            protected DatePropertyField(IBODatePropertyDescriptor propertyDescriptor, bool isEnd = false) :
                base(propertyDescriptor) => IsEnd = isEnd;

            public new IBODatePropertyDescriptor PropertyDescriptor =>
                propertyDescriptor as IBODatePropertyDescriptor;

            /// <summary>
            /// The timescale is the unit of the descriptor's period in that context.
            /// </summary>
            public override TimeUnit Timescale(IComponentContext context) => PropertyDescriptor.GetPeriod(context).Unit;

            /// <summary>
            /// Converts each value to the time unit of the first criteria value, so values and
            /// criteria are compared at the same granularity.
            /// </summary>
            protected
            override IEnumerable<BOPropertyValue<TimeFrame>> AdjustValues(IEnumerable<BOPropertyValue<TimeFrame>> values,
                object[] criteria)
            {
                // Stays Undefined when every criteria entry is null or the array is empty.
                var filterUnit = TimeUnit.Undefined;

                // Only the first non-null entry sets the unit, and it must be a TimeFrame or the
                // cast throws InvalidCastException.
                for (var i = 0; i < criteria.Length; i++)
                    if (criteria[i] != null)
                    {
                        filterUnit = ((TimeFrame)criteria[i]).Unit;
                        break;
                    }

                // With no unit to align to, values go through unchanged.
                if (filterUnit == TimeUnit.Undefined)
                    return values;

                // Empty values and values already in the filter unit are kept; others are
                // converted directly when the frame supports it, otherwise the start (or end) date
                // is turned into a frame of the filter unit, for example a frame in another unit
                // against a Day filter becomes the Day of its start date.
                return values.Select(v =>
                    v.HasValue && v.Value.Unit != filterUnit
                        ? v.Value.CanConvertTo(filterUnit)
                            ? v.Value.ConvertTo(filterUnit)
                            : ToDate(v.Value).ToTimeFrame(filterUnit)
                        : v);
            }

            /// <summary>
            /// Transfers the value as a DateTime, its start or end according to IsEnd; a
            /// non-TimeFrame argument throws InvalidCastException.
            /// </summary>
            internal override object ToDtoValue(object value) => ToDate((TimeFrame)value);

            private DateTime ToDate(TimeFrame value) => IsEnd ? value.End : value.Start;
        }

        /// <summary>
        /// Exposes a property whose value is a name provider as a text field holding that
        /// provider's name.
        /// </summary>
        public new
        abstract class NameProviderPropertyField<TItem, TValue> : Field<TItem, string>
            where TItem : class, IBOComponent where TValue : INameProvider
        {
            protected IBOPropertyDescriptor<TValue> propertyDescriptor;

            protected NameProviderPropertyField(IBOPropertyDescriptor<TValue> propertyDescriptor) =>
                this.propertyDescriptor = propertyDescriptor;

            public IBOPropertyDescriptor<TValue> PropertyDescriptor => propertyDescriptor;

            internal
            override string Name => propertyDescriptor.Id.Name;

            /// <summary>
            /// Same lenient rule as PropertyField: defined unless undefined with a fixed result.
            /// </summary>
            public override bool IsDefined(IComponentContext context)
            {
                var isUndefined = propertyDescriptor.IsUndefined(context);

                return !isUndefined || !isUndefined.IsFixed;
            }

            /// <summary>
            /// Per item, any undefined report from the descriptor makes the field undefined.
            /// </summary>
            public override bool IsDefined(TItem item) => !propertyDescriptor.IsUndefined(item);

            /// <summary>
            /// Reads the actual property value and keeps only its name, so comparisons run on text.
            /// </summary>
            protected override BOPropertyValue<string> GetValueCore(TItem item)
            {
                var value = propertyDescriptor.GetActualPropertyValue(item);

                // An empty property value stays empty instead of being read for a name.
                return !value.IsEmpty ? (string)value.Value.Name : BOPropertyValue<string>.Empty;
            }
        }

        /// <summary>
        /// Field over a custom field definition looked up by name in a component context; the
        /// definition is fetched again on each use rather than stored.
        /// </summary>
        public new
        abstract class CustomFieldField<TItem> : Field<TItem, object> where TItem : class, IBOComponent
        {
            /// <summary>
            /// Context given at construction; context-level members resolve the definition against
            /// it, while item-level members use the item's own context.
            /// </summary>
            protected
            IComponentContext context;

            /// <summary>
            /// Only the name is kept, which is also the field's Name and description.
            /// </summary>
            protected string definitionName;

            protected
            abstract ICustomFieldDefinition GetDefinition(IComponentContext context);

            protected
            abstract IBOPropertyDescriptor<CustomFieldValue> GetPropertyDescriptor(ICustomFieldDefinition definition);

            /// <summary>
            /// Both arguments are required; valueType may be null, in which case the type is taken
            /// from the definition.
            /// </summary>
            protected
            CustomFieldField(IComponentContext context, ICustomFieldDefinition definition, Type valueType)
            {
                if (context == null)
                    throw new ArgumentNullException("context");
                if (definition == null)
                    throw new ArgumentNullException("definition");

                this.context = context;
                definitionName = definition.Name;
                this.valueType = valueType;
            }

            /// <summary>
            /// Variant for when only the definition name is known; a null or empty name throws
            /// ArgumentNullException.
            /// </summary>
            protected
            CustomFieldField(IComponentContext context, string definitionName, Type valueType)
            {
                if (context == null)
                    throw new ArgumentNullException("context");
                if (string.IsNullOrEmpty(definitionName))
                    throw new ArgumentNullException("definitionName");

                this.context = context;
                this.definitionName = definitionName;
                this.valueType = valueType;
            }

            /// <summary>
            /// Resolved through the stored context each time it is read, and may be null if no
            /// definition of that name exists there.
            /// </summary>
            public ICustomFieldDefinition Definition => GetDefinition(context);

            private ICustomFieldDefinition GetDefinition(TItem item) => GetDefinition(item.GetContext());

            public string DefinitionName => definitionName;

            /// <summary>
            /// Maps the definition's data type to a CLR type; null when there is no accessible
            /// definition.
            /// </summary>
            private Type DefinitionValueType(IComponentContext context)
            {
                var definition = GetDefinition(context);

                if (!HasDefinition(definition))
                    return null;

                // Text and List map to string, Number to double, Date to TimeFrame; any other data
                // type throws InvalidCastException.
                switch (definition.DataType)
                {
                    case CustomFieldDataType.Text:
                        return typeof(string);
                    case CustomFieldDataType.Number:
                        return typeof(double);
                    case CustomFieldDataType.Date:
                        return typeof(TimeFrame);
                    case CustomFieldDataType.List:
                        return typeof(string);
                    default:
                        throw new InvalidCastException();
                }
            }

            /// <summary>
            /// Sealed so the value type always comes from the explicit valueType or, failing that,
            /// the definition in the construction context.
            /// </summary>
            protected sealed override Type GetValueType() => GetValueType(context);
            internal override Type GetValueType(TItem item) => GetValueType(item.GetContext());

            /// <summary>
            /// An explicit valueType wins; otherwise the type follows the definition, and is null
            /// when the definition is missing or inaccessible.
            /// </summary>
            private Type GetValueType(IComponentContext context) => valueType ?? DefinitionValueType(context);

            /// <summary>
            /// With no explicit type anything is valid; with one, it must equal the definition's
            /// current type, so a definition changed from Number to Text makes a double field
            /// invalid.
            /// </summary>
            private bool ValidValueType(IComponentContext context) =>
                valueType == null || valueType == DefinitionValueType(context);

            /// <summary>
            /// Strict check: the definition must be accessible, its descriptor must report a fixed
            /// defined state, and the value type must still agree.
            /// </summary>
            public sealed override bool IsDefined(IComponentContext context) =>
                DescriptorDefined(context) && ValidValueType(context);

            private
            bool DescriptorDefined(IComponentContext context)
            {
                var definition = GetDefinition(context);

                if (!HasDefinition(definition)) return false;

                var isUndefined = GetPropertyDescriptor(definition).IsUndefined(context);

                // Unlike PropertyField, an undefined state that is not fixed counts as undefined
                // here; only a fixed, defined result passes.
                return !isUndefined && isUndefined.IsFixed;
            }

            /// <summary>
            /// Item-level check uses the item's context for both the definition and the type
            /// agreement.
            /// </summary>
            public override bool IsDefined(TItem item) =>
                DescriptorDefined(item) && ValidValueType(item.GetContext());

            /// <summary>
            /// Per item: needs an accessible definition, a non-null property item, and a descriptor
            /// that does not report the property item undefined.
            /// </summary>
            private
            bool DescriptorDefined(TItem item)
            {
                var definition = GetDefinition(item);

                if (!HasDefinition(definition))
                    return false;

                // The property item can differ from the item when a subclass overrides
                // GetPropertyItem; a null result makes the field undefined for that item.
                var propertyItem = GetPropertyItem(item);

                if (propertyItem == null)
                    return false;

                // The descriptor is resolved per item, so subclasses can pick a different
                // descriptor for different items.
                return !GetPropertyDescriptor(definition, item).IsUndefined(propertyItem);
            }

            /// <summary>
            /// The definition name is the field's identity, so fields built for the same definition
            /// name, type and category are equal.
            /// </summary>
            internal sealed override string Name => definitionName;

            /// <summary>
            /// Describes the field by its definition name instead of the description lookup used by
            /// the base.
            /// </summary>
            public override string Description(IComponentContext context) => Name;

            /// <summary>
            /// Reads the CustomFieldValue from the property item and unwraps whichever variant it
            /// holds into a plain object.
            /// </summary>
            protected override BOPropertyValue<object> GetValueCore(TItem item)
            {
                var propertyItem = GetPropertyItem(item);

                // A null property item yields an empty value instead of an exception.
                if (propertyItem == null) return BOPropertyValue<object>.Empty;

                var definition = GetDefinition(item);

                var value = GetPropertyDescriptor(definition, item).GetPropertyValue(propertyItem);

                if (value.IsEmpty)
                    return BOPropertyValue<object>.Empty;

                // StandardValue, Number and Date variants are unwrapped through their Value, Text
                // is used as is, and any other variant throws InvalidCastException.
                switch (value.Value.Type)
                {
                    case CustomFieldValueType.StandardValue:
                        return value.Value.StandardValue.Value;
                    case CustomFieldValueType.Text:
                        return value.Value.Text;
                    case CustomFieldValueType.Number:
                        return value.Value.Number.Value;
                    case CustomFieldValueType.Date:
                        return value.Value.Date.Value;
                    default:
                        throw new InvalidCastException();
                }
            }

            /// <summary>
            /// Date custom fields are always on a daily timescale; other types fall back to the
            /// base, which is Undefined.
            /// </summary>
            public sealed override TimeUnit Timescale(IComponentContext context) =>
                ValueType == typeof(TimeFrame) ? TimeUnit.Day : base.Timescale(context);

            /// <summary>
            /// Precision comes from the definition, and only Number definitions supply it; a
            /// missing definition gives null.
            /// </summary>
            public sealed override int? Decimals(IComponentContext context)
            {
                var definition = GetDefinition(context);

                return definition == null || definition.DataType != CustomFieldDataType.Number
                    ? (int?)null
                    : definition.Decimals;
            }

            /// <summary>
            /// Hook to read the custom value from a related component instead of the item itself.
            /// </summary>
            protected
            virtual IBOComponent GetPropertyItem(TItem item) => item;

            /// <summary>
            /// Hook to pick the descriptor per item; the default ignores the item.
            /// </summary>
            protected
            virtual IBOPropertyDescriptor<CustomFieldValue> GetPropertyDescriptor(ICustomFieldDefinition definition,
                TItem item) => GetPropertyDescriptor(definition);


            /// <summary>
            /// A definition counts only when it exists and reports itself accessible.
            /// </summary>
            private static
            bool HasDefinition(ICustomFieldDefinition definition) =>
                definition != null && definition.IsAccessible();
        }


        /// <summary>
        /// Field over a resource field definition, built the same way as CustomFieldField, but with
        /// a fixed Resource category and a standard-value descriptor.
        /// </summary>
        public new
        abstract class ResourceFieldField<TItem> : Field<TItem, object> where TItem : class, IBOComponent
        {
            protected
            IComponentContext context;

            protected string definitionName;

            protected
            abstract IResourceFieldDefinition GetDefinition(IComponentContext context);

            protected
            abstract IBOPropertyDescriptor<IResourceFieldStandardValue> GetPropertyDescriptor(
                IResourceFieldDefinition definition);

            protected
            ResourceFieldField(IComponentContext context, IResourceFieldDefinition definition, Type valueType)
            {
                if (context == null)
                    throw new ArgumentNullException("context");
                if (definition == null)
                    throw new ArgumentNullException("definition");

                this.context = context;
                definitionName = definition.Name;
                this.valueType = valueType;
            }

            protected
            ResourceFieldField(IComponentContext context, string definitionName, Type valueType)
            {
                if (context == null)
                    throw new ArgumentNullException("context");
                if (string.IsNullOrEmpty(definitionName))
                    throw new ArgumentNullException("definitionName");


                this.context = context;
                this.definitionName = definitionName;
                this.valueType = valueType;
            }

            public IResourceFieldDefinition Definition => GetDefinition(context);

            private IResourceFieldDefinition GetDefinition(TItem item) => GetDefinition(item.GetContext());

            public string DefinitionName => definitionName;

            private Type DefinitionValueType(IComponentContext context)
            {
                var definition = GetDefinition(context);

                if (!HasDefinition(definition))
                    return null;

                // Text definitions give string and every other data type gives double, so the
                // mapping never throws.
                return definition.DataType != ResourceFieldDataType.Text ? typeof(double) : typeof(string);
            }

            protected sealed override Type GetValueType() => GetValueType(context);
            internal override Type GetValueType(TItem item) => GetValueType(item.GetContext());

            /// <summary>
            /// An explicit valueType wins; otherwise the type follows the current definition, or is
            /// null when it is missing or inaccessible.
            /// </summary>
            private Type GetValueType(IComponentContext context) => valueType ?? DefinitionValueType(context);

            private
            bool ValidValueType(IComponentContext context) =>
                valueType == null || valueType == DefinitionValueType(context);

            /// <summary>
            /// Requires an accessible definition, a fixed defined descriptor state and an agreeing
            /// value type, as for custom fields.
            /// </summary>
            public sealed override bool IsDefined(IComponentContext context) =>
                DescriptorDefined(context) && ValidValueType(context);

            private
            bool DescriptorDefined(IComponentContext context)
            {
                var definition = GetDefinition(context);

                if (!HasDefinition(definition)) return false;

                var isUndefined = GetPropertyDescriptor(definition).IsUndefined(context);

                return !isUndefined && isUndefined.IsFixed;
            }

            /// <summary>
            /// Sealed here, unlike the custom field counterpart, so subclasses cannot relax the
            /// item-level check.
            /// </summary>
            public sealed override bool IsDefined(TItem item) =>
                DescriptorDefined(item) && ValidValueType(item.GetContext());

            private
            bool DescriptorDefined(TItem item)
            {
                var definition = GetDefinition(item);

                if (!HasDefinition(definition))
                    return false;

                var propertyItem = GetPropertyItem(item);

                if (propertyItem == null)
                    return false;

                return !GetPropertyDescriptor(definition, item).IsUndefined(propertyItem);
            }

            /// <summary>
            /// The definition name is the field's identity and also its description.
            /// </summary>
            internal sealed override string Name => definitionName;

            public override string Description(IComponentContext context) => Name;

            /// <summary>
            /// Returns the standard value's Value from the property item, or an empty value when
            /// there is no property item.
            /// </summary>
            protected sealed
            override BOPropertyValue<object> GetValueCore(TItem item)
            {
                var propertyItem = GetPropertyItem(item);

                if (propertyItem == null) return BOPropertyValue<object>.Empty;

                var definition = GetDefinition(item);

                // The null-conditional means a missing standard value gives null before conversion
                // to the property value.
                return GetPropertyDescriptor(definition, item).GetValue(propertyItem)?.Value;
            }

            /// <summary>
            /// Fixed to Resource, so UserDefined is true and these fields never compare equal to a
            /// Standard field of the same name and type.
            /// </summary>
            public sealed override SelectionFieldCategory Category => SelectionFieldCategory.Resource;

            /// <summary>
            /// Only Number definitions supply decimals; everything else, including a missing
            /// definition, yields null.
            /// </summary>
            public sealed override int? Decimals(IComponentContext context)
            {
                var definition = GetDefinition(context);

                return definition == null || definition.DataType != ResourceFieldDataType.Number
                    ? (int?)null
                    : definition.Decimals;
            }

            /// <summary>
            /// Hook to read from a related component instead of the item itself.
            /// </summary>
            protected
            virtual IBOComponent GetPropertyItem(TItem item) => item;

            protected
            virtual IBOPropertyDescriptor<IResourceFieldStandardValue> GetPropertyDescriptor(
                IResourceFieldDefinition definition, TItem item) => GetPropertyDescriptor(definition);


            /// <summary>
            /// A definition counts only when it exists and reports itself accessible.
            /// </summary>
            private static
            bool HasDefinition(IResourceFieldDefinition definition) =>
                definition != null && definition.IsAccessible();
        }

        #endregion


        #region Class Fields

        /// <summary>
        /// Base for static classes that list their fields as public static members; LoadItems
        /// collects them into a set keyed by field name.
        /// </summary>
        public
        abstract class Fields
        {
            /// <summary>
            /// Scans the given type's public static fields for Field instances and keys them by
            /// Field.Name.
            /// </summary>
            protected static KeyedSetBuffer<string, Field> LoadItems(Type type)
            {
                var fields = new KeyedSetBuffer<string, Field>(new NameExtractor());
                // Only public static fields are scanned, so private or instance fields are never
                // listed.
                var fieldInfos = type.GetFields(System.Reflection.BindingFlags.Public |
                                                System.Reflection.BindingFlags.Static);
                var fieldType = typeof(Field);

                // Accepts fields declared as Field or any subclass; the value is read with a null
                // target, as they are static.
                foreach (var fieldInfo in fieldInfos)
                    if (fieldInfo.FieldType.IsSubclassOf(fieldType) || fieldInfo.FieldType.Equals(fieldType))
                        fields.Add((Field)fieldInfo.GetValue(null));

                // Shrinks the buffer to its final size, since the set is built once and then only
                // read.
                fields.TrimToSize();

                return fields;
            }


            protected Fields()
            {
            }


            /// <summary>
            /// Supplies the key for the field set: the field's Name.
            /// </summary>
            protected
            class NameExtractor : IMapper<Field, string>
            {
                public string Map(Field source) => source.Name;
            }
        }

        #endregion

        #region Class Comparator

        /// <summary>
        /// A comparison between a field value and the values entered on a criteria item; each
        /// instance declares its kind, its value type and whether it accepts several values.
        /// </summary>
        public
        abstract class Comparator
        {
            public
            abstract SelectionCriteriaComparatorType Type { get; }

            public
            abstract Type ValueType { get; }

            /// <summary>
            /// matchList carries the entered values; single-value comparators require exactly one.
            /// </summary>
            public
            abstract bool Matches(object value, IEnumerable<object> matchList);

            /// <summary>
            /// List comparators keep true; single-value comparators seal it to false.
            /// </summary>
            public virtual bool AllowMultiValue => true;

            /// <summary>
            /// Most comparators need an entered value; the equality comparators override this to
            /// false.
            /// </summary>
            public virtual bool ValueRequired() => true;


            protected Comparator()
            {
            }
        }

        /// <summary>
        /// Converts the untyped value and every match entry to BOPropertyValue&lt;TValue&gt; before
        /// comparing, so subclasses work only with typed values.
        /// </summary>
        public
        abstract class Comparator<TValue> : Comparator
        {
            public sealed override Type ValueType => typeof(TValue);

            /// <summary>
            /// Sealed so all comparators share the same conversion; a value of another type is
            /// handled by ToPropertyValue.
            /// </summary>
            public sealed
            override bool Matches(object value, IEnumerable<object> matchList) =>

                Matches(value.ToPropertyValue<TValue>(),
                    matchList.Select(item => item.ToPropertyValue<TValue>()));

            public
            abstract bool Matches(BOPropertyValue<TValue> value, IEnumerable<BOPropertyValue<TValue>> matchList);
        }

        /// <summary>
        /// Base for comparators that take exactly one comparison value.
        /// </summary>
        public
        abstract class SingleValueComparator<TValue> : Comparator<TValue>
        {
            public sealed override bool AllowMultiValue => false;

            /// <summary>
            /// Throws ArgumentOutOfRangeException unless the list has exactly one entry, then
            /// compares against that entry; the list is enumerated twice, once to count and once to
            /// take the first.
            /// </summary>
            public sealed
            override bool Matches(BOPropertyValue<TValue> value, IEnumerable<BOPropertyValue<TValue>> matchList) =>

                System.Linq.Enumerable.Count(matchList) != 1 ? throw new ArgumentOutOfRangeException() :
                Matches(value, matchList.First());

            public
            abstract bool Matches(BOPropertyValue<TValue> value1, BOPropertyValue<TValue> value2);

            /// <summary>
            /// Shortcut that converts two untyped values and compares them without a list.
            /// </summary>
            public bool Matches(object value1, object value2) =>

                Matches(value1.ToPropertyValue<TValue>(), value2.ToPropertyValue<TValue>());
        }

        /// <summary>
        /// Equality through BOPropertyValue.Equals; not sealed, so the string holder can substitute
        /// a case-insensitive version.
        /// </summary>
        public
        class EqualComparator<TValue> : SingleValueComparator<TValue>
        {
            public sealed
            override SelectionCriteriaComparatorType Type => SelectionCriteriaComparatorType.Equal;

            /// <summary>
            /// An empty entered value is allowed, so a criterion can match an empty field value.
            /// </summary>
            public sealed
            override bool ValueRequired() => false;

            public override bool Matches(BOPropertyValue<TValue> value1, BOPropertyValue<TValue> value2) =>
                value1.Equals(value2);
        }

        /// <summary>
        /// Negates a given equality comparator, so it inherits that comparator's rules, such as
        /// case-insensitivity for strings.
        /// </summary>
        public sealed
        class NotEqualComparator<TValue> : SingleValueComparator<TValue>
        {
            public NotEqualComparator(EqualComparator<TValue> equalComparer)
            {
                if (equalComparer == null)
                    throw new ArgumentNullException(nameof(equalComparer));

                EqualComparer = equalComparer;
            }

            public EqualComparator<TValue> EqualComparer { get; }

            public override SelectionCriteriaComparatorType Type => SelectionCriteriaComparatorType.NotEqual;

            public override bool ValueRequired() => false;

            /// <summary>
            /// Exactly the inverse of EqualComparer.Matches for the same two values.
            /// </summary>
            public override bool Matches(BOPropertyValue<TValue> value1, BOPropertyValue<TValue> value2) =>
                !EqualComparer.Matches(value1, value2);
        }

        /// <summary>
        /// Matches when the value equals any entry of the list, using the given equality
        /// comparator.
        /// </summary>
        public sealed
        class InListComparator<TValue> : Comparator<TValue>
        {
            public InListComparator(EqualComparator<TValue> equalComparer)
            {
                if (equalComparer == null)
                    throw new ArgumentNullException(nameof(equalComparer));

                EqualComparer = equalComparer;
            }

            public EqualComparator<TValue> EqualComparer { get; }

            public override SelectionCriteriaComparatorType Type => SelectionCriteriaComparatorType.InList;

            /// <summary>
            /// Stops at the first equal entry; an empty list never matches.
            /// </summary>
            public override bool Matches(BOPropertyValue<TValue> value, IEnumerable<BOPropertyValue<TValue>> matchList)
            {
                foreach (var item in matchList)
                    if (EqualComparer.Matches(value, item))
                        return true;

                return false;
            }
        }

        /// <summary>
        /// Inverse of a given InList comparator; an empty list therefore always matches.
        /// </summary>
        public sealed
        class NotInListComparator<TValue> : Comparator<TValue>
        {
            public NotInListComparator(InListComparator<TValue> inListComparator)
            {
                if (inListComparator == null)
                    throw new ArgumentNullException(nameof(inListComparator));

                InListComparator = inListComparator;
            }

            public InListComparator<TValue> InListComparator { get; }

            public override SelectionCriteriaComparatorType Type => SelectionCriteriaComparatorType.NotInList;

            public override bool Matches(BOPropertyValue<TValue> value, IEnumerable<BOPropertyValue<TValue>> matchList) =>
                !InListComparator.Matches(value, matchList);
        }

        /// <summary>
        /// Base for ordering comparators; they share one IComparer, which must not be null.
        /// </summary>
        public
        abstract class ComparisonComparator<TValue> : SingleValueComparator<TValue>
        {
            protected IComparer<TValue> comparer;

            protected ComparisonComparator(IComparer<TValue> comparer)
            {
                if (comparer == null)
                    throw new ArgumentNullException(nameof(comparer));

                this.comparer = comparer;
            }

            public IComparer<TValue> Comparer => comparer;
        }

        /// <summary>
        /// Strictly greater, with empty values ranked below every non-empty value.
        /// </summary>
        public sealed
        class GreaterThanComparator<TValue> : ComparisonComparator<TValue>
        {
            public GreaterThanComparator(IComparer<TValue> comparer) : base(comparer)
            {
            }

            public override SelectionCriteriaComparatorType Type => SelectionCriteriaComparatorType.GreaterThan;

            /// <summary>
            /// Example: empty greater than 5 is false, 5 greater than empty is true, 7 greater than
            /// 5 is true.
            /// </summary>
            public override bool Matches(BOPropertyValue<TValue> value1, BOPropertyValue<TValue> value2)
            {
                if (value1.IsEmpty)
                    return false;
                if (value2.IsEmpty)
                    return true;

                return comparer.Compare(value1.Value, value2.Value) > 0;
            }
        }

        /// <summary>
        /// Greater or equal, treating two empty values as equal and empty as below any value.
        /// </summary>
        public sealed
        class GreaterOrEqualComparator<TValue> : ComparisonComparator<TValue>
        {
            public GreaterOrEqualComparator(IComparer<TValue> comparer) : base(comparer)
            {
            }

            public override SelectionCriteriaComparatorType Type => SelectionCriteriaComparatorType.GreaterOrEqual;

            public override bool Matches(BOPropertyValue<TValue> value1, BOPropertyValue<TValue> value2)
            {
                // An empty field value meets the test only against an empty comparand.
                if (value1.IsEmpty)
                    return value2.IsEmpty;
                if (value2.IsEmpty)
                    return true;

                return comparer.Compare(value1.Value, value2.Value) >= 0;
            }
        }

        /// <summary>
        /// Strictly less, with empty ranked below every non-empty value.
        /// </summary>
        public sealed
        class LessThanComparator<TValue> : ComparisonComparator<TValue>
        {
            public LessThanComparator(IComparer<TValue> comparer) : base(comparer)
            {
            }

            public override SelectionCriteriaComparatorType Type => SelectionCriteriaComparatorType.LessThan;

            /// <summary>
            /// Example: empty less than 5 is true, empty less than empty is false, 3 less than 5 is
            /// true.
            /// </summary>
            public override bool Matches(BOPropertyValue<TValue> value1, BOPropertyValue<TValue> value2)
            {
                // An empty field value counts as less-than only when the comparand is not empty,
                // and a non-empty value is never less than an empty comparand.
                if (value1.IsEmpty)
                    return !value2.IsEmpty;
                if (value2.IsEmpty)
                    return false;

                return comparer.Compare(value1.Value, value2.Value) < 0;
            }
        }

        /// <summary>
        /// Less or equal, where an empty field value always passes.
        /// </summary>
        public sealed
        class LessOrEqualComparator<TValue> : ComparisonComparator<TValue>
        {
            public LessOrEqualComparator(IComparer<TValue> comparer) : base(comparer)
            {
            }

            public override SelectionCriteriaComparatorType Type => SelectionCriteriaComparatorType.LessOrEqual;

            /// <summary>
            /// Example: empty against anything is true, 5 against empty is false, 5 against 5 is
            /// true.
            /// </summary>
            public override bool Matches(BOPropertyValue<TValue> value1, BOPropertyValue<TValue> value2)
            {
                if (value1.IsEmpty)
                    return true;
                if (value2.IsEmpty)
                    return false;

                return comparer.Compare(value1.Value, value2.Value) <= 0;
            }
        }

        /// <summary>
        /// Case-insensitive substring test on text.
        /// </summary>
        public sealed
        class ContainsComparator : SingleValueComparator<string>
        {
            public override SelectionCriteriaComparatorType Type => SelectionCriteriaComparatorType.Contains;

            /// <summary>
            /// Empty values become empty strings, so an empty comparand matches every field value,
            /// and an empty field value matches only an empty comparand.
            /// </summary>
            public override bool Matches(BOPropertyValue<string> value1, BOPropertyValue<string> value2)
            {
                var val1 = value1.GetValueOrDefault(string.Empty);
                var val2 = value2.GetValueOrDefault(string.Empty);

                // Both sides are upper-cased with the current culture before the substring test,
                // so "Labor Cost" contains "cost".
                return val1.ToUpper().Contains(val2.ToUpper());
            }
        }

        /// <summary>
        /// Wildcard match on text, where ? stands for one character and * for any run of
        /// characters.
        /// </summary>
        public sealed
        class MatchPatternComparator : SingleValueComparator<string>
        {
            public override SelectionCriteriaComparatorType Type => SelectionCriteriaComparatorType.MatchPattern;

            public override bool Matches(BOPropertyValue<string> value1, BOPropertyValue<string> value2)
            {
                var val1 = value1.GetValueOrDefault(string.Empty);
                var val2 = value2.GetValueOrDefault(string.Empty);

                // Empty values become empty strings before matching, so an empty mask matches only
                // an empty field value.
                return Like(val1, val2);
            }

            /// <summary>
            /// Runs the converted mask as a case-insensitive regular expression.
            /// </summary>
            private static bool Like(string text, string mask)
            {
                try
                {
                    return System.Text.RegularExpressions.Regex.IsMatch(text, PrepareMask(mask),
                        System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                catch
                {
                    // Any exception from building or running the expression counts as no match.
                    return false;
                }
            }

            /// <summary>
            /// Translates the wildcard mask into an anchored regular expression, character by
            /// character.
            /// </summary>
            private static string PrepareMask(string likeMask)
            {
                // Anchored at both ends, so the whole text must match, not just a part of it.
                var result = @"\A";

                for (var i = 0; i < likeMask.Length; i++)
                {
                    var currentChar = likeMask[i];

                    // Example: mask "PR?-*" becomes \APR.{1}-.*\Z, matching "PR1-Alpha" but not
                    // "PR12-Alpha".
                    if (IsRegExReservedChar(currentChar))
                        result += @"\" + currentChar;
                    else if (currentChar == '?')
                        result += ".{1}";
                    else if (currentChar == '*')
                        result += ".*";
                    else
                        result += currentChar;
                }

                // Closes the anchor so trailing text is not allowed beyond what the mask
                // describes.
                result += @"\Z";

                return result;
            }

            /// <summary>
            /// Characters escaped before use; ? and * are handled as wildcards instead, and
            /// characters outside this set are copied unescaped.
            /// </summary>
            private static bool IsRegExReservedChar(char ch) =>
                System.Linq.Enumerable.Contains(new[] { '.', '^', '$', '\\', '+', '|', '[', ']', '{', '}', '(', ')' }, ch);
        }

        /// <summary>
        /// Registry of comparators per value type: each nested holder creates its comparators once,
        /// and the first lookup for a type reads the holder's Items, which caches the set.
        /// </summary>
        public static
        class Comparators
        {
            #region Class ValueTypeAttribute

            /// <summary>
            /// Marks a holder class with the value type its comparators handle; used both to find
            /// the holder and to key the cache.
            /// </summary>
            [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
            private sealed
            class ValueTypeAttribute : Attribute
            {
                private Type valueType;

                public
                ValueTypeAttribute(Type valueType)
                {
                    if (valueType == null)
                        throw new ArgumentNullException(nameof(valueType));

                    this.valueType = valueType;
                }

                public Type ValueType => valueType;
            }

            #endregion

            /// <summary>
            /// Cache from value type to that type's comparator set, filled by LoadItems as each
            /// holder is initialised.
            /// </summary>
            private static MapBuffer<Type, KeyedSetBuffer<SelectionCriteriaComparatorType, Comparator>> items =
                new MapBuffer<Type, KeyedSetBuffer<SelectionCriteriaComparatorType, Comparator>>(0);

            /// <summary>
            /// Throws NotImplementedException for a type without a holder, unlike Find and
            /// Contains.
            /// </summary>
            public static IEnumerable<Comparator> Items(Type type) => GetComparators(type);

            public static bool Contains(Type type, SelectionCriteriaComparatorType comparatorType) =>
                Find(type, comparatorType) != null;

            /// <summary>
            /// Returns the comparator of the given kind for a value type, or null.
            /// </summary>
            public static Comparator Find(Type type, SelectionCriteriaComparatorType comparatorType)
            {
                try
                {
                    var comparators = GetComparators(type);

                    // Indexes the type's set by comparator kind.
                    return comparators[comparatorType];
                }
                catch
                {
                    // Any exception, whether the type has no holder or the kind is absent from its
                    // set, is turned into null.
                    return null;
                }
            }

            /// <summary>
            /// The default comparator for a type is its Equal comparator, passed through
            /// Optional.Value.
            /// </summary>
            public static Comparator Default(Type type) => Optional.Value(Find(type, SelectionCriteriaComparatorType.Equal));

            /// <summary>
            /// Returns the cached set for a type, or resolves its holder and reads the holder's
            /// Items.
            /// </summary>
            private
            static KeyedSetBuffer<SelectionCriteriaComparatorType, Comparator> GetComparators(Type type)
            {
                // Cached types return at once with no reflection.
                if (items.ContainsKey(type))
                    return items[type];

                // Enums share the generic Enum<T> holder closed over the enum type; every other
                // type needs a holder marked with a matching ValueTypeAttribute.
                var comparerClass = type.IsEnum
                    ? typeof(Enum<>).MakeGenericType(type)
                    : FindNestedTypeImplementingComparatorsOfType(type);

                // Reading the static Items field runs the holder's static constructor if it has
                // not run yet, and that constructor's LoadItems call stores the set in the cache,
                // so the next lookup hits the cache.
                return (KeyedSetBuffer<SelectionCriteriaComparatorType, Comparator>)comparerClass
                    .GetField("Items").GetValue(null);
            }

            /// <summary>
            /// Finds the public nested holder whose attribute names exactly this type;
            /// Enum&lt;T&gt; has no attribute and is skipped.
            /// </summary>
            private
            static Type FindNestedTypeImplementingComparatorsOfType(Type type)
            {
                // Scans the nested types of Comparators each time an uncached type is requested.
                foreach (var typeInfo in typeof(Comparators)
                    .GetNestedTypes(System.Reflection.BindingFlags.Public |
                                    System.Reflection.BindingFlags.Static))

                {
                    var attr = (ValueTypeAttribute)Attribute.GetCustomAttribute(typeInfo, typeof(ValueTypeAttribute));

                    if (attr != null && attr.ValueType.Equals(type))
                        return typeInfo;
                }

                // No holder for the type ends the lookup with NotImplementedException naming the
                // type.
                throw new NotImplementedException(
                    string.Format(AssertionMessage.ComparatorsForTypeAreNotImplemented, type.FullName));
            }

            /// <summary>
            /// Gathers a holder's public static comparator fields into a set keyed by comparator
            /// kind and registers it under the holder's value type.
            /// </summary>
            private
            static KeyedSetBuffer<SelectionCriteriaComparatorType, Comparator> LoadItems(Type type)
            {
                // Keyed by Comparator.Type, so each kind appears once per value type.
                var results = new KeyedSetBuffer<SelectionCriteriaComparatorType, Comparator>(TypeExtractor.Instance);
                var fieldInfos = type.GetFields(System.Reflection.BindingFlags.Public |
                                                System.Reflection.BindingFlags.Static);
                var comparatorType = typeof(Comparator);

                // Only fields typed Comparator or a subclass are collected; the Items field itself
                // and private fields are skipped.
                foreach (var fieldInfo in fieldInfos)
                    if (fieldInfo.FieldType.IsSubclassOf(comparatorType) || fieldInfo.FieldType.Equals(comparatorType))
                    {
                        var comparator = (Comparator)fieldInfo.GetValue(null);
                        results.Add(comparator);
                    }

                // Trims the set to its final size, since it is only read afterwards.
                results.TrimToSize();
                // Registers the set under the value type, so the cache key matches the type later
                // passed to GetComparators.
                items.Add(GetValueType(type), results);

                return results;
            }

            /// <summary>
            /// Finds the value type a holder serves.
            /// </summary>
            private static Type GetValueType(Type type)
            {
                Type valueType;

                // Generic holders, which here means Enum<T>, take their type argument; the others
                // read their ValueTypeAttribute.
                if (type.IsGenericType)
                    valueType = type.GetGenericArguments()[0];
                else
                    valueType = ((ValueTypeAttribute)Attribute.GetCustomAttribute(type, typeof(ValueTypeAttribute)))
                        .ValueType;

                return valueType;
            }


            /// <summary>
            /// Supplies the key for a comparator set: the comparator's own kind.
            /// </summary>
            private
            class TypeExtractor : IMapper<Comparator, SelectionCriteriaComparatorType>
            {
                public static readonly TypeExtractor Instance = new TypeExtractor();

                public SelectionCriteriaComparatorType Map(Comparator source) => source.Type;
            }

            #region Class Boolean

            /// <summary>
            /// Booleans offer only Equal and NotEqual, so there are no ordering or list comparators
            /// for them.
            /// </summary>
            [ValueType(typeof(bool))]
            public static
            class Boolean
            {
                public static readonly EqualComparator<bool> Equal;

                public static readonly NotEqualComparator<bool> NotEqual;

                public static readonly KeyedSetBuffer<SelectionCriteriaComparatorType, Comparator> Items;

                /// <summary>
                /// Items must be loaded last, after every comparator field is assigned, or
                /// reflection would read null fields into the set.
                /// </summary>
                static Boolean()
                {
                    Equal = new EqualComparator<bool>();
                    NotEqual = new NotEqualComparator<bool>(Equal);
                    Items = LoadItems(typeof(Boolean));
                }
            }

            #endregion

            #region Class Byte

            /// <summary>
            /// Byte holder with the full set of equality, list and ordering comparators using the
            /// default byte ordering.
            /// </summary>
            [ValueType(typeof(byte))]
            public static
            class Byte
            {
                /// <summary>
                /// Default numeric ordering shared by the four ordering comparators.
                /// </summary>
                private static IComparer<byte> comparer = System.Collections.Generic.Comparer<byte>.Default;

                public static readonly EqualComparator<byte> Equal;

                public static readonly NotEqualComparator<byte> NotEqual;

                public static readonly InListComparator<byte> InList;

                public static readonly NotInListComparator<byte> NotInList;

                public static readonly GreaterThanComparator<byte> GreaterThan;

                public static readonly GreaterOrEqualComparator<byte> GreaterOrEqual;

                public static readonly LessThanComparator<byte> LessThan;

                public static readonly LessOrEqualComparator<byte> LessOrEqual;

                public static readonly KeyedSetBuffer<SelectionCriteriaComparatorType, Comparator> Items;

                /// <summary>
                /// Equal is created first because NotEqual and InList wrap it, and InList before
                /// NotInList for the same reason.
                /// </summary>
                static Byte()
                {
                    Equal = new EqualComparator<byte>();
                    NotEqual = new NotEqualComparator<byte>(Equal);
                    InList = new InListComparator<byte>(Equal);
                    NotInList = new NotInListComparator<byte>(InList);
                    GreaterThan = new GreaterThanComparator<byte>(comparer);
                    GreaterOrEqual = new GreaterOrEqualComparator<byte>(comparer);
                    LessThan = new LessThanComparator<byte>(comparer);
                    LessOrEqual = new LessOrEqualComparator<byte>(comparer);
                    // Loaded last so every field above already holds its comparator.
                    Items = LoadItems(typeof(Byte));
                }
            }

            #endregion

            #region Class Int16

            /// <summary>
            /// Same layout as Byte for short values.
            /// </summary>
            [ValueType(typeof(short))]
            public static
            class Int16
            {
                private static IComparer<short> comparer = System.Collections.Generic.Comparer<short>.Default;

                public static readonly EqualComparator<short> Equal;

                public static readonly NotEqualComparator<short> NotEqual;

                public static readonly InListComparator<short> InList;

                public static readonly NotInListComparator<short> NotInList;

                public static readonly GreaterThanComparator<short> GreaterThan;

                public static readonly GreaterOrEqualComparator<short> GreaterOrEqual;

                public static readonly LessThanComparator<short> LessThan;

                public static readonly LessOrEqualComparator<short> LessOrEqual;

                public static readonly KeyedSetBuffer<SelectionCriteriaComparatorType, Comparator> Items;

                static Int16()
                {
                    Equal = new EqualComparator<short>();
                    NotEqual = new NotEqualComparator<short>(Equal);
                    InList = new InListComparator<short>(Equal);
                    NotInList = new NotInListComparator<short>(InList);
                    GreaterThan = new GreaterThanComparator<short>(comparer);
                    GreaterOrEqual = new GreaterOrEqualComparator<short>(comparer);
                    LessThan = new LessThanComparator<short>(comparer);
                    LessOrEqual = new LessOrEqualComparator<short>(comparer);
                    Items = LoadItems(typeof(Int16));
                }
            }

            #endregion

            #region Class Int32

            /// <summary>
            /// Same layout as Byte for int values.
            /// </summary>
            [ValueType(typeof(int))]
            public static
            class Int32
            {
                private static IComparer<int> comparer = System.Collections.Generic.Comparer<int>.Default;

                public static readonly EqualComparator<int> Equal;

                public static readonly NotEqualComparator<int> NotEqual;

                public static readonly InListComparator<int> InList;

                public static readonly NotInListComparator<int> NotInList;

                public static readonly GreaterThanComparator<int> GreaterThan;

                public static readonly GreaterOrEqualComparator<int> GreaterOrEqual;

                public static readonly LessThanComparator<int> LessThan;

                public static readonly LessOrEqualComparator<int> LessOrEqual;

                public static readonly KeyedSetBuffer<SelectionCriteriaComparatorType, Comparator> Items;

                static Int32()
                {
                    Equal = new EqualComparator<int>();
                    NotEqual = new NotEqualComparator<int>(Equal);
                    InList = new InListComparator<int>(Equal);
                    NotInList = new NotInListComparator<int>(InList);
                    GreaterThan = new GreaterThanComparator<int>(comparer);
                    GreaterOrEqual = new GreaterOrEqualComparator<int>(comparer);
                    LessThan = new LessThanComparator<int>(comparer);
                    LessOrEqual = new LessOrEqualComparator<int>(comparer);
                    Items = LoadItems(typeof(Int32));
                }
            }

            #endregion

            #region Class Int64

            /// <summary>
            /// Same layout as Byte for long values.
            /// </summary>
            [ValueType(typeof(long))]
            public static
            class Int64
            {
                private static IComparer<long> comparer = System.Collections.Generic.Comparer<long>.Default;

                public static readonly EqualComparator<long> Equal;

                public static readonly NotEqualComparator<long> NotEqual;

                public static readonly InListComparator<long> InList;

                public static readonly NotInListComparator<long> NotInList;

                public static readonly GreaterThanComparator<long> GreaterThan;

                public static readonly GreaterOrEqualComparator<long> GreaterOrEqual;

                public static readonly LessThanComparator<long> LessThan;

                public static readonly LessOrEqualComparator<long> LessOrEqual;

                public static readonly KeyedSetBuffer<SelectionCriteriaComparatorType, Comparator> Items;

                static Int64()
                {
                    Equal = new EqualComparator<long>();
                    NotEqual = new NotEqualComparator<long>(Equal);
                    InList = new InListComparator<long>(Equal);
                    NotInList = new NotInListComparator<long>(InList);
                    GreaterThan = new GreaterThanComparator<long>(comparer);
                    GreaterOrEqual = new GreaterOrEqualComparator<long>(comparer);
                    LessThan = new LessThanComparator<long>(comparer);
                    LessOrEqual = new LessOrEqualComparator<long>(comparer);
                    Items = LoadItems(typeof(Int64));
                }
            }

            #endregion

            #region Class Double

            /// <summary>
            /// Same layout as Byte for double values; equality uses BOPropertyValue.Equals, so
            /// values must be identical to match.
            /// </summary>
            [ValueType(typeof(double))]
            public static
            class Double
            {
                private static IComparer<double> comparer = System.Collections.Generic.Comparer<double>.Default;

                public static readonly EqualComparator<double> Equal;

                public static readonly NotEqualComparator<double> NotEqual;

                public static readonly InListComparator<double> InList;

                public static readonly NotInListComparator<double> NotInList;

                public static readonly GreaterThanComparator<double> GreaterThan;

                public static readonly GreaterOrEqualComparator<double> GreaterOrEqual;

                public static readonly LessThanComparator<double> LessThan;

                public static readonly LessOrEqualComparator<double> LessOrEqual;

                public static readonly KeyedSetBuffer<SelectionCriteriaComparatorType, Comparator> Items;

                static Double()
                {
                    Equal = new EqualComparator<double>();
                    NotEqual = new NotEqualComparator<double>(Equal);
                    InList = new InListComparator<double>(Equal);
                    NotInList = new NotInListComparator<double>(InList);
                    GreaterThan = new GreaterThanComparator<double>(comparer);
                    GreaterOrEqual = new GreaterOrEqualComparator<double>(comparer);
                    LessThan = new LessThanComparator<double>(comparer);
                    LessOrEqual = new LessOrEqualComparator<double>(comparer);
                    Items = LoadItems(typeof(Double));
                }
            }

            #endregion

            #region Class String

            /// <summary>
            /// String holder: equality and ordering ignore case, and Contains and MatchPattern add
            /// text-only matching.
            /// </summary>
            [ValueType(typeof(string))]
            public static
            class String
            {
                /// <summary>
                /// Ordinal, case-insensitive ordering, so "apple" and "APPLE" rank the same and no
                /// culture rules apply.
                /// </summary>
                private static IComparer<string> comparer = System.StringComparer.OrdinalIgnoreCase;

                public static readonly EqualComparator<string> Equal;

                public static readonly NotEqualComparator<string> NotEqual;

                public static readonly InListComparator<string> InList;

                public static readonly NotInListComparator<string> NotInList;

                public static readonly GreaterThanComparator<string> GreaterThan;

                public static readonly GreaterOrEqualComparator<string> GreaterOrEqual;

                public static readonly LessThanComparator<string> LessThan;

                public static readonly LessOrEqualComparator<string> LessOrEqual;

                public static readonly ContainsComparator Contains;

                public static readonly MatchPatternComparator MatchPattern;

                public static readonly KeyedSetBuffer<SelectionCriteriaComparatorType, Comparator> Items;

                static String()
                {
                    // Creates the nested case-insensitive EqualComparator, so NotEqual, InList and
                    // NotInList built from it ignore case too.
                    Equal = new EqualComparator();
                    NotEqual = new NotEqualComparator<string>(Equal);
                    InList = new InListComparator<string>(Equal);
                    NotInList = new NotInListComparator<string>(InList);
                    // Ordering comparators share the case-insensitive ordinal comparer.
                    GreaterThan = new GreaterThanComparator<string>(comparer);
                    GreaterOrEqual = new GreaterOrEqualComparator<string>(comparer);
                    LessThan = new LessThanComparator<string>(comparer);
                    LessOrEqual = new LessOrEqualComparator<string>(comparer);
                    Contains = new ContainsComparator();
                    MatchPattern = new MatchPatternComparator();
                    // typeof(String) here names this holder class, since the nested name hides
                    // System.String.
                    Items = LoadItems(typeof(String));
                }


                /// <summary>
                /// Case-insensitive string equality that treats empty values as empty strings.
                /// </summary>
                private sealed
                class EqualComparator : Selection.EqualComparator<string>
                {
                    public override bool Matches(BOPropertyValue<string> value1, BOPropertyValue<string> value2)
                    {
                        var val1 = value1.GetValueOrDefault(string.Empty);
                        var val2 = value2.GetValueOrDefault(string.Empty);

                        // Example: "Labor" equals "LABOR", and an empty value equals an empty
                        // string.
                        return System.StringComparer.OrdinalIgnoreCase.Equals(val1, val2);
                    }
                }
            }

            #endregion

            #region Class Date

            /// <summary>
            /// Holder for TimeFrame values, ordered by the type's default comparer.
            /// </summary>
            [ValueType(typeof(TimeFrame))]
            public static
            class Date
            {
                /// <summary>
                /// Uses Comparer&lt;TimeFrame&gt;.Default, so ordering follows how TimeFrame itself
                /// compares.
                /// </summary>
                private static IComparer<TimeFrame> comparer = System.Collections.Generic.Comparer<TimeFrame>.Default;

                public static readonly EqualComparator<TimeFrame> Equal;

                public static readonly NotEqualComparator<TimeFrame> NotEqual;

                public static readonly InListComparator<TimeFrame> InList;

                public static readonly NotInListComparator<TimeFrame> NotInList;

                public static readonly GreaterThanComparator<TimeFrame> GreaterThan;

                public static readonly GreaterOrEqualComparator<TimeFrame> GreaterOrEqual;

                public static readonly LessThanComparator<TimeFrame> LessThan;

                public static readonly LessOrEqualComparator<TimeFrame> LessOrEqual;

                public static readonly KeyedSetBuffer<SelectionCriteriaComparatorType, Comparator> Items;

                static Date()
                {
                    Equal = new EqualComparator<TimeFrame>();
                    NotEqual = new NotEqualComparator<TimeFrame>(Equal);
                    InList = new InListComparator<TimeFrame>(Equal);
                    NotInList = new NotInListComparator<TimeFrame>(InList);
                    GreaterThan = new GreaterThanComparator<TimeFrame>(comparer);
                    GreaterOrEqual = new GreaterOrEqualComparator<TimeFrame>(comparer);
                    LessThan = new LessThanComparator<TimeFrame>(comparer);
                    LessOrEqual = new LessOrEqualComparator<TimeFrame>(comparer);
                    Items = LoadItems(typeof(Date));
                }
            }

            #endregion

            #region Class DateTime

            /// <summary>
            /// Holder for System.DateTime values; the nested name hides System.DateTime, so the
            /// full name is spelled out.
            /// </summary>
            [ValueType(typeof(System.DateTime))]
            public static
            class DateTime
            {
                private static IComparer<System.DateTime> comparer = System.Collections.Generic.Comparer<System.DateTime>.Default;

                public static readonly EqualComparator<System.DateTime> Equal;

                public static readonly NotEqualComparator<System.DateTime> NotEqual;

                public static readonly InListComparator<System.DateTime> InList;

                public static readonly NotInListComparator<System.DateTime> NotInList;

                public static readonly GreaterThanComparator<System.DateTime> GreaterThan;

                public static readonly GreaterOrEqualComparator<System.DateTime> GreaterOrEqual;

                public static readonly LessThanComparator<System.DateTime> LessThan;

                public static readonly LessOrEqualComparator<System.DateTime> LessOrEqual;

                public static readonly KeyedSetBuffer<SelectionCriteriaComparatorType, Comparator> Items;

                static DateTime()
                {
                    Equal = new EqualComparator<System.DateTime>();
                    NotEqual = new NotEqualComparator<System.DateTime>(Equal);
                    InList = new InListComparator<System.DateTime>(Equal);
                    NotInList = new NotInListComparator<System.DateTime>(InList);
                    GreaterThan = new GreaterThanComparator<System.DateTime>(comparer);
                    GreaterOrEqual = new GreaterOrEqualComparator<System.DateTime>(comparer);
                    LessThan = new LessThanComparator<System.DateTime>(comparer);
                    LessOrEqual = new LessOrEqualComparator<System.DateTime>(comparer);
                    Items = LoadItems(typeof(DateTime));
                }
            }

            #endregion

            #region Class Enum<T>

            /// <summary>
            /// Generic holder for any enum type, offering equality and list comparators but no
            /// ordering.
            /// </summary>
            public static
            class Enum<T> where T : struct
            {
                public static readonly EqualComparator<T> Equal;

                public static readonly NotEqualComparator<T> NotEqual;

                public static readonly InListComparator<T> InList;

                public static readonly NotInListComparator<T> NotInList;

                public static readonly KeyedSetBuffer<SelectionCriteriaComparatorType, Comparator> Items;

                static Enum()
                {
                    Equal = new EqualComparator<T>();
                    NotEqual = new NotEqualComparator<T>(Equal);
                    InList = new InListComparator<T>(Equal);
                    NotInList = new NotInListComparator<T>(InList);
                    // Registers the set under T, since GetValueType takes a generic holder's first
                    // type argument.
                    Items = LoadItems(typeof(Enum<T>));
                }
            }

            #endregion
        }

        #endregion

        #region Struct Comparand

        /// <summary>
        /// Pairs a field with a function applied to its value; together they decide the type,
        /// precision and timescale a criteria value must have.
        /// </summary>
        public
        struct Comparand
        {
            /// <summary>
            /// The field may be null; most members then report the comparand as undefined or return
            /// empty results.
            /// </summary>
            internal Comparand(Field field, SelectionCriteriaFunctionType function)
            {
                Field = field;
                Function = function;
            }

            public Field Field { get; }

            public SelectionCriteriaFunctionType Function { get; }

            /// <summary>
            /// The evaluator for this function and the field's value type, or null when either is
            /// unknown.
            /// </summary>
            public Func<object, object> FunctionEvaluator => SelectionCriteriaFunction.GetInfo(Function, Field?.ValueType)?.Evaluator;

            /// <summary>
            /// The type produced by applying the function to the field's value type;
            /// InvalidValueRule compares entered values against this.
            /// </summary>
            public Type ValueType => SelectionCriteriaFunction.GetOutputType(Function, Field?.ValueType);

            /// <summary>
            /// Needs a field, that field defined in the context, and a known output type for the
            /// function.
            /// </summary>
            public bool IsDefined(IComponentContext context) => Field != null && Field.IsDefined(context) && ValueType != null;

            /// <summary>
            /// Precision of the comparand's result, taking the function into account.
            /// </summary>
            public int? Decimals(IComponentContext context)
            {
                if (!IsDefined(context))
                    return null;

                if (Function != SelectionCriteriaFunctionType.Value)
                {
                    var info = SelectionCriteriaFunction.GetInfo(Function, Field.ValueType);

                    // A function with its own fixed precision overrides the field's.
                    if (info.Decimals.HasValue)
                        return info.Decimals.Value;

                    // A function that changes the type gives no precision, because the field's
                    // precision applies to another type.
                    if (info.OutputType != info.InputType)
                        return null;
                }

                // Reached for the plain Value function, or for a type-preserving function without
                // its own precision.
                return Field.Decimals(context);
            }

            /// <summary>
            /// Same rule as Decimals, applied to the time unit.
            /// </summary>
            public TimeUnit Timescale(IComponentContext context)
            {
                if (!IsDefined(context))
                    return TimeUnit.Undefined;

                if (Function != SelectionCriteriaFunctionType.Value)
                {
                    var info = SelectionCriteriaFunction.GetInfo(Function, Field.ValueType);

                    if (info.TimeUnit.HasValue)
                        return info.TimeUnit.Value;

                    if (info.OutputType != info.InputType)
                        return TimeUnit.Undefined;
                }

                return Field.Timescale(context);
            }

            /// <summary>
            /// Without a field the comparand is not sorted.
            /// </summary>
            public bool IsSorted() => Field != null && Field.IsSorted();

            /// <summary>
            /// Decides whether an entered value is required for this comparand.
            /// </summary>
            public bool ValueRequired()
            {
                if (Field == null)
                    return false;
                else if (Function != SelectionCriteriaFunctionType.Value)
                    return true;
                // With no function the field decides, and enum and bool fields always need a
                // value, since the values offered for them form a closed set.
                return Field.ValueRequired() || Field.ValueType.IsEnum || Field.ValueType == typeof(bool);
            }
        }

        #endregion

        #region Struct Value

        /// <summary>
        /// Type-checked list of entered values: AddValue accepts null or exact instances of one
        /// value type, and equality is by type and items in order.
        /// </summary>
        public
        struct Value : IList<object>, IEquatable<Value>
        {
            /// <summary>
            /// Element type for added values; ValueType only exposes it while the list holds a
            /// non-null entry.
            /// </summary>
            private Type valueType;

            /// <summary>
            /// Being a struct, a plain copy of a Value shares this buffer, so Clone is needed for
            /// an independent copy; a default Value has no buffer, so its members that touch items
            /// throw NullReferenceException.
            /// </summary>
            private DequeBuffer<object> items;


            /// <summary>
            /// Runs AddValue, so the initial value goes through the same type checks.
            /// </summary>
            public Value(Type valueType, object value) : this(valueType)
            {
                AddValue(value);
            }

            /// <summary>
            /// Starts with an empty buffer; valueType may be null, which then allows only null
            /// entries through AddValue.
            /// </summary>
            public Value(Type valueType)
            {
                this.valueType = valueType;
                items = new DequeBuffer<object>(0);
            }


            /// <summary>
            /// Null while there is no non-null entry, so a value holding only nulls reports no
            /// type.
            /// </summary>
            public Type ValueType => IsEmpty ? null : valueType;

            /// <summary>
            /// Adds without any type checks, unlike AddValue.
            /// </summary>
            internal void LoadValue(object value) => items.Add(value);

            /// <summary>
            /// Checks non-null values against valueType before adding; null entries are always
            /// accepted.
            /// </summary>
            public void AddValue(object value)
            {
                // The checks run only for non-null values.
                if (value != null)
                {
                    // A non-null value cannot be added when no value type is set.
                    if (valueType == null)
                        throw new InvalidOperationException();
                    else if (!value.GetType().Equals(valueType))
                        throw new InvalidCastException(
                            ExceptionMessage.Format(AssertionMessage.ExpectedType, valueType.FullName));
                    else if (valueType.IsEnum && !Enum.IsDefined(valueType, value))
                        throw new InvalidCastException();
                }

                // Reached for null or for a value that passed every check.
                items.Add(value);
            }

            public void RemoveValue(object value) => items.Remove(value);

            public void RemoveValueAt(int index) => items.RemoveAt(index);

            /// <summary>
            /// Example: [null, null] is empty with a null ValueType, even though IsMulti reports
            /// true.
            /// </summary>
            public bool IsEmpty => items.Count == 0 || !items.Find(item => item != null).HasValue;

            /// <summary>
            /// Counts entries, nulls included.
            /// </summary>
            public bool IsSingle => items.Count == 1;

            public bool IsMulti => items.Count > 1;

            /// <summary>
            /// Copies the struct, then gives the copy its own buffer so changes to one do not show
            /// in the other.
            /// </summary>
            public Value Clone()
            {
                var result = (Value)MemberwiseClone();

                // Without this the copy would still share the original buffer.
                result.items = result.items.Clone();

                return result;
            }

            public object[] ToArray() => items.ToArray();

            /// <summary>
            /// Hashes the type and only the first entry, so equal values always hash alike while
            /// values differing only in later entries may collide.
            /// </summary>
            public override int GetHashCode()
            {
                var result = valueType != null ? valueType.GetHashCode() : 0;

                // A missing or null first entry leaves only the type in the hash.
                if (items.Count > 0 && items[0] != null)
                    result = HashHelper.Combine(result, items[0].GetHashCode());

                return result;
            }

            public override bool Equals(object obj) => obj is Value && Equals((Value)obj);

            /// <summary>
            /// Equal when the types match and entries are equal position by position, so [1, 2] and
            /// [2, 1] differ.
            /// </summary>
            public bool Equals(Value other)
            {
                if (valueType != other.valueType)
                    return false;

                if (items.Count != other.items.Count)
                    return false;

                // Uses the static object.Equals, so two null entries at the same position count as
                // equal.
                for (var i = 0; i < items.Count; i++)
                    if (!Equals(items[i], other.items[i]))
                        return false;

                return true;
            }


            #region Interface IList<object>

            public int IndexOf(object item) => items.IndexOf(item);

            /// <summary>
            /// Inserts directly into the buffer; only Add and AddValue run the type checks.
            /// </summary>
            public void Insert(int index, object item) => items.Insert(index, item);

            public void RemoveAt(int index) => items.RemoveAt(index);

            public object this[int index]
            {
                get => items[index];

                // Also writes without type checks.
                set => items[index] = value;
            }

            /// <summary>
            /// The IList Add goes through AddValue, so collection initialisers get the type checks.
            /// </summary>
            public void Add(object item) => AddValue(item);

            public void Clear() => items.Clear();

            public bool Contains(object item) => items.Contains(item);

            public void CopyTo(object[] array, int arrayIndex) => items.CopyTo(array, arrayIndex);

            public int Count => items.Count;

            public bool IsReadOnly => items.IsReadOnly;

            public bool Remove(object item) => items.Remove(item);

            public IEnumerator<object> GetEnumerator() => items.GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

            #endregion
        }

        #endregion
    }
}
