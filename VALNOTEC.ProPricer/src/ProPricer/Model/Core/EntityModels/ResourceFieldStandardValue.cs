/*
 * Base for the standard values of a resource field definition. The collection keeps a hash index
 * over item values next to its item storage. Lookups go by text, compared ordinally and ignoring
 * case, or by number, chosen by the parent definition's data type. Each item stores its own index
 * entry, which the index controller reads and writes. When an item's indexes are updated, it asks
 * its parent collection to rehash it. Items use the same lookup, excluding themselves, to reject
 * duplicate values, and they clear the parent's default value when the default item is deleted.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.EntityModels
{
    /// <summary>
    /// Self-referencing generic base: TCollection and TObject must be the concrete subclasses of
    /// the nested BMCollection and BMObject, so each side can reach the other's internal members
    /// with its concrete type.
    /// </summary>
    public abstract class ResourceFieldStandardValue<TParent, TCollection, TObject> : BusinessEntity<TParent, TCollection, TObject, VALNOTEC.ProPricer.Data.Core.DTO.ResourceFieldStandardValueData, VALNOTEC.ProPricer.Model.Core.DataBuffers.ResourceFieldStandardValueDataBuffer, BOEditContext<VALNOTEC.ProPricer.Model.Core.DataBuffers.ResourceFieldStandardValueDataBuffer>>
        where TParent : VALNOTEC.ProPricer.Model.General.BusinessObject, VALNOTEC.ProPricer.Model.General.IResourceFieldDefinition
        where TCollection : ResourceFieldStandardValue<TParent, TCollection, TObject>.BMCollection
        where TObject : ResourceFieldStandardValue<TParent, TCollection, TObject>.BMObject
    {
        /// <summary>
        /// Holds the standard values of one field definition (TParent) and answers value lookups
        /// through the hash index below.
        /// </summary>
        public abstract class BMCollection : BusinessEntity<TParent, TCollection, TObject, VALNOTEC.ProPricer.Data.Core.DTO.ResourceFieldStandardValueData, VALNOTEC.ProPricer.Model.Core.DataBuffers.ResourceFieldStandardValueDataBuffer, BOEditContext<VALNOTEC.ProPricer.Model.Core.DataBuffers.ResourceFieldStandardValueDataBuffer>>.BMCollection,
            VALNOTEC.ProPricer.Model.General.IResourceFieldStandardValueList<TObject>,
            VALNOTEC.ProPricer.Model.General.IBusinessObjectCollection<TObject>,
            VALNOTEC.ProPricer.Model.General.IBusinessObjectCollection,
            VALNOTEC.ProPricer.Model.General.ICoreCollection,
            VALNOTEC.ProPricer.Model.General.ICoreComponent,
            VALNOTEC.ProPricer.Model.General.ITrackableComponent,
            VALNOTEC.ProPricer.Model.General.ISecureComponent,
            VALNOTEC.ProPricer.Model.General.IParentContent,
            VALNOTEC.Core.Collections.ICountProvider,
            VALNOTEC.ProPricer.Model.General.ICoreObservableCollection,
            VALNOTEC.ProPricer.Model.General.ICoreCollection<TObject>
        {
            /// <summary>
            /// Hash index keyed by item value. It is created in CoreInitializeItemStorage, so it is
            /// null until storage is initialized.
            /// </summary>
            BOIndex<TObject> valueIndex;

            private protected BMCollection()
            {
            }

            /// <summary>
            /// Parent typed to implement IResourceFieldStandardValueList<TObject>
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            VALNOTEC.ProPricer.Model.General.IResourceFieldDefinition VALNOTEC.ProPricer.Model.General.IResourceFieldStandardValueList<TObject>.Parent { get { return Parent; } }

            /// <summary>
            /// The base storage is set up first, then a fresh index is created that uses the shared
            /// controller to hash and track items.
            /// </summary>
            protected override void CoreInitializeItemStorage(int capacity)
            {
                base.CoreInitializeItemStorage(capacity);
                this.valueIndex = new BOIndex<TObject>(ValueIndexController.Instance);
            }

            /// <summary>
            /// The item is indexed right after it is stored. It is hashed by its value at that
            /// moment, so later value changes need UpdateIndexes.
            /// </summary>
            protected override void CoreAddItem(TObject item)
            {
                base.CoreAddItem(item);
                this.valueIndex.Add(item);
            }

            /// <summary>
            /// The item is removed from the index as well as from storage, so lookups cannot return
            /// it.
            /// </summary>
            protected override void CoreRemoveItem(TObject item)
            {
                base.CoreRemoveItem(item);
                this.valueIndex.Remove(item);
            }

            /// <summary>
            /// Index and storage are emptied together, so they never disagree about which items
            /// exist.
            /// </summary>
            protected override void CoreClearItemStorage()
            {
                base.CoreClearItemStorage();
                this.valueIndex.Clear();
            }

            /// <summary>
            /// When storage is disposed, the index object is trimmed rather than replaced, so the
            /// field stays non-null.
            /// </summary>
            protected override void CoreDisposeItemStorage()
            {
                base.CoreDisposeItemStorage();
                this.valueIndex.TrimToZero();
            }

            /// <summary>
            /// Called by BMObject.UpdateIndexes to rehash one item after its value changed, so it
            /// moves to the bucket for its new value.
            /// </summary>
            internal void UpdateIndexes(TObject item)
            {
                this.valueIndex.Update(item);
            }

            /// <summary>
            /// The field's data type comes from the parent definition's data buffer. The cast goes
            /// through object because the compiler cannot relate the generic buffer type to
            /// ResourceFieldDefinitionDataBuffer; a parent with another buffer type makes the cast
            /// throw.
            /// </summary>
            private VALNOTEC.ProPricer.Data.ResourceFieldDataType DataType
            {
                get { return ((VALNOTEC.ProPricer.Model.Core.DataBuffers.ResourceFieldDefinitionDataBuffer)(object)this.Parent.DataBuffer).DataType; }
            }

            ///<inheritdoc cref="VALNOTEC.ProPricer.Model.General.IResourceFieldStandardValueList<TObject>.Find(string)" />
            public TObject Find(string value)
            {
                // Null or empty text returns null without taking the scope; TObject is a class, so
                // default is null.
                if (VALNOTEC.Core.TextUtils.IsNullOrEmpty(value))
                    return default;

                using (var synchronization = OpenAccessibleScope())
                {
                    // Any numeric data type parses the text as a double with the current culture.
                    // For example, "12.5" becomes FindCore(12.5); text that does not parse returns
                    // null instead of throwing.
                    if (VALNOTEC.ProPricer.Data.DataExtensions.IsNumeric(this.DataType))
                    {
                        return double.TryParse(value, out double result) is false ? default : this.FindCore(result);
                    }
                    else
                    {
                        // Text fields match the string directly, ignoring case.
                        return this.FindCore(value);
                    }
                }
            }

            ///<inheritdoc cref="VALNOTEC.ProPricer.Model.General.IResourceFieldStandardValueList<TObject>.Find(double)" />
            public TObject Find(double value)
            {
                // This overload only answers when the data type is exactly Number; any other type
                // returns null. Find(string), by contrast, accepts any numeric type.
                using (var synchronization = OpenAccessibleScope())
                {
                    if (DataType != VALNOTEC.ProPricer.Data.ResourceFieldDataType.Number)
                        return default;

                    return this.FindCore(value);
                }
            }

            ///<inheritdoc cref="VALNOTEC.ProPricer.Model.General.IResourceFieldStandardValueList<TObject>.Find(object)" />
            public TObject Find(object value)
            {
                // No type check happens here; FindCore(object) picks the typed path from the
                // field's data type.
                using (var synchronization = OpenAccessibleScope())
                {
                    return this.FindCore(value);
                }
            }

            /// <summary>
            /// Dispatches on the data type and casts value to match. A boxed value of another type,
            /// such as a boxed int on a Number field, makes the unboxing cast throw. Null values
            /// and other data types return null. exclude names one item to skip, which the
            /// unique-key check uses to avoid matching itself.
            /// </summary>
            internal TObject FindCore(object value, TObject exclude = null)
            {
                if (value != null)
                {
                    switch (DataType)
                    {
                        case VALNOTEC.ProPricer.Data.ResourceFieldDataType.Text: return this.FindCore((string)value, exclude);
                        case VALNOTEC.ProPricer.Data.ResourceFieldDataType.Number: return this.FindCore((double)value, exclude);
                    }
                }

                return default;
            }

            internal TObject FindCore(string value, TObject exclude = null)
            {
                // Empty or null text never matches.
                if (string.IsNullOrEmpty(value) is false)
                {
                    // Indexes are refreshed through the edit manager before the bucket is read, so
                    // the hash of each item reflects its current value.
                    this.EditManager.UpdateIndexes(this);

                    // The hash must come from the same comparer the controller uses for text
                    // items, or equal values would land in different buckets. With
                    // OrdinalIgnoreCase, "ABC" and "abc" share a hash.
                    var hashFunc = TextComparer;
                    var hash = hashFunc.GetHashCode(value);

                    var valueCheck = TextComparer;
                    // Each candidate in the bucket is checked again with the comparer, because
                    // distinct values can share a hash.
                    foreach (var item in this.valueIndex.FindAll(hash))
                    {
                        if (ReferenceEquals(item, exclude) is false && valueCheck.Equals(value, (string)item.DataBuffer.Value))
                            return item;
                    }
                }

                return default;
            }

            internal TObject FindCore(double value, TObject exclude = null)
            {
                // Unlike the text path, there is no emptiness check; any double, including 0, is
                // looked up.
                this.EditManager.UpdateIndexes(this);

                // EqualityComparer<double>.Default hashes a double the same way the controller's
                // valueKey.GetHashCode() hashes a boxed double, so both sides agree on buckets.
                var hashFunc = NumericComparer;
                var hash = hashFunc.GetHashCode(value);

                var valueCheck = NumericComparer;
                foreach (var item in this.valueIndex.FindAll(hash))
                {
                    // Each item's stored value is unboxed as a double; this assumes Number fields
                    // only hold boxed doubles.
                    if (ReferenceEquals(item, exclude) is false && valueCheck.Equals(value, (double)item.DataBuffer.Value))
                        return item;
                }

                return default;
            }

            /// <summary>
            /// Tells the index where each item keeps its entry and how to hash it. A single shared
            /// instance serves every collection.
            /// </summary>
            private sealed class ValueIndexController : IBOIndexController<TObject>
            {
                public static readonly ValueIndexController Instance = new ValueIndexController();

                public BOIndexEntry<TObject> GetEntry(TObject item)
                {
                    // The index entry lives on the item itself, in BMObject.valueIndexEntry.
                    return item.valueIndexEntry;
                }

                public void SetEntry(TObject item, BOIndexEntry<TObject> value)
                {
                    item.valueIndexEntry = value;
                }

                /// <summary>
                /// Must produce the same hash as FindCore for equal values. Text goes through
                /// OrdinalIgnoreCase; other values use their own GetHashCode. A missing buffer or
                /// null value hashes to 0.
                /// </summary>
                public int GetHashCode(TObject item)
                {
                    var valueKey = item.DataBuffer?.Value;

                    if (valueKey != null)
                    {
                        // The type is read through the item's parent collection, so the item must
                        // be attached to one when it is hashed.
                        if (item.ParentCollection.DataType == VALNOTEC.ProPricer.Data.ResourceFieldDataType.Text)
                            return StringComparer.OrdinalIgnoreCase.GetHashCode((string)valueKey);

                        return valueKey.GetHashCode();
                    }

                    return 0;
                }
            }

            /// <summary>
            /// Shared comparers used both for computing lookup hashes and for the equality recheck.
            /// </summary>
            private static IEqualityComparer<string> TextComparer => StringComparer.OrdinalIgnoreCase;
            private static IEqualityComparer<double> NumericComparer => EqualityComparer<double>.Default;
        }

        /// <summary>
        /// One standard value: a value plus a description, belonging to a resource field
        /// definition's value list.
        /// </summary>
        [BODescriptorType(typeof(VALNOTEC.ProPricer.Model.General.ResourceFieldStandardValueCore.Descriptor))]
        [BOBaseModelType(typeof(BOBaseModel.Element))]
        public abstract class BMObject : BusinessEntity<TParent, TCollection, TObject, VALNOTEC.ProPricer.Data.Core.DTO.ResourceFieldStandardValueData, VALNOTEC.ProPricer.Model.Core.DataBuffers.ResourceFieldStandardValueDataBuffer, BOEditContext<VALNOTEC.ProPricer.Model.Core.DataBuffers.ResourceFieldStandardValueDataBuffer>>.BMObject,
            VALNOTEC.ProPricer.Model.General.IResourceFieldStandardValue,
            VALNOTEC.ProPricer.Model.General.IBusinessObject,
            VALNOTEC.ProPricer.Model.General.ICoreEditableObject,
            VALNOTEC.ProPricer.Model.General.ICoreObject,
            VALNOTEC.ProPricer.Model.General.ICoreComponent,
            VALNOTEC.ProPricer.Model.General.ITrackableComponent,
            VALNOTEC.ProPricer.Model.General.ISecureComponent,
            VALNOTEC.ProPricer.Model.General.IBOComponent,
            VALNOTEC.ProPricer.Data.IEditableDescriptionProvider,
            VALNOTEC.ProPricer.Data.IDescriptionProvider,
            VALNOTEC.ProPricer.Model.General.IResourceInfoValue,
            VALNOTEC.ProPricer.Data.IIdProvider,
            VALNOTEC.Core.IIdProvider<VALNOTEC.ProPricer.Data.EntityId>
        {
            /// <summary>
            /// Slot owned by the collection's value index, read and written only through
            /// ValueIndexController.
            /// </summary>
            internal BOIndexEntry<TObject> valueIndexEntry;

            /// <summary>
            /// After the base update, the item asks its collection to rehash it under its possibly
            /// changed value.
            /// </summary>
            internal override void UpdateIndexes()
            {
                base.UpdateIndexes();
                this.parentCollection.UpdateIndexes((TObject)this);
            }

            protected override string GetComponentTitle()
            {
                return VALNOTEC.ProPricer.Model.General.Extensions.GetText(this);
            }

            /// <summary>
            /// Sealed, so every subclass gets the base initialization followed by the data buffer's
            /// defaults, in that order.
            /// </summary>
            protected sealed override void OnInitializeNew()
            {
                base.OnInitializeNew();
                VALNOTEC.ProPricer.Model.Core.DataBuffers.ResourceFieldStandardValueDataBuffer.InitializeNew(this.dataBuffer);
            }

            /// <summary>
            /// Copies a data transfer object into this item's buffer; PushContent below copies in
            /// the other direction.
            /// </summary>
            protected sealed override void UpdateContent(VALNOTEC.ProPricer.Data.Core.DTO.ResourceFieldStandardValueData source)
            {
                this.dataBuffer.UpdateContent(source);
            }

            protected sealed override void PushContent(VALNOTEC.ProPricer.Data.Core.DTO.ResourceFieldStandardValueData target)
            {
                this.dataBuffer.PushContent(target);
            }

            /// <summary>
            /// Sets the Master flag whenever the buffer differs from the original buffer held by
            /// the edit context, and clears it when they are equal again.
            /// </summary>
            protected sealed override void UpdateModificationFlags()
            {
                this.editContext.SetModificationFlags(VALNOTEC.ProPricer.Data.Core.CoreDataFlags.Master, !this.dataBuffer.DataEquals(this.editContext.OriginalDataBuffer));
            }

            /// <summary>
            /// If this item is the parent's default, the parent's default is cleared inside its own
            /// edit before the base delete runs, so the parent never points at a deleted value.
            /// </summary>
            protected override void OnDelete(VALNOTEC.ProPricer.Data.Transaction transaction)
            {
                if (this.Parent.DefaultValue == this)
                {
                    this.Parent.BeginEdit();
                    this.Parent.DefaultValue = null;
                    this.Parent.EndEdit();
                }

                base.OnDelete(transaction);
            }

            /// <summary>
            /// Rules come from the shared core definition, not from this generic type.
            /// </summary>
            protected override VALNOTEC.ProPricer.Model.General.BOValidationRule[] GetValidationRules()
            {
                return VALNOTEC.ProPricer.Model.General.ResourceFieldStandardValueCore.Rules.GetRules();
            }

            /// <summary>
            /// Looks up this item's own value among its siblings while skipping itself. Any other
            /// match fails the rule; for example, on a Text field "Red" conflicts with an existing
            /// "red".
            /// </summary>
            internal override bool ValidateUniqueKeyRule(VALNOTEC.ProPricer.Model.General.Rules.BOUniqueKeyRule sender, ref BOValidationRuleError errorInfo)
            {
                var existing = this.parentCollection.FindCore(this.dataBuffer.Value, exclude: (TObject)this);
                if (existing != null)
                {
                    sender.SetErrorInfo(this, ref errorInfo);
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Untyped value read and written through the generic descriptor; TextValue and
            /// NumericValue below are the typed accessors.
            /// </summary>
            public object Value
            {
                get { return VALNOTEC.ProPricer.Model.General.ResourceFieldStandardValueCore.Properties.ValueProperty.GetDescriptor().GetGenericValue(this); }
                set { VALNOTEC.ProPricer.Model.General.ResourceFieldStandardValueCore.Properties.ValueProperty.GetDescriptor().SetGenericValue(this, value); }
            }
            public string TextValue
            {
                get { return VALNOTEC.ProPricer.Model.General.ResourceFieldStandardValueCore.Properties.TextValueProperty.GetDescriptor().GetValue(this); }
                set { VALNOTEC.ProPricer.Model.General.ResourceFieldStandardValueCore.Properties.TextValueProperty.GetDescriptor().SetValue(this, value); }
            }
            public double NumericValue
            {
                get { return VALNOTEC.ProPricer.Model.General.ResourceFieldStandardValueCore.Properties.NumericValueProperty.GetDescriptor().GetValue(this); }
                set { VALNOTEC.ProPricer.Model.General.ResourceFieldStandardValueCore.Properties.NumericValueProperty.GetDescriptor().SetValue(this, value); }
            }
            public string Description
            {
                get { return VALNOTEC.ProPricer.Model.General.ResourceFieldStandardValueCore.Properties.DescriptionProperty.GetDescriptor().GetValue(this); }
                set { VALNOTEC.ProPricer.Model.General.ResourceFieldStandardValueCore.Properties.DescriptionProperty.GetDescriptor().SetValue(this, value); }
            }
            /// <summary>
            /// True only when the parent's default is this exact instance. Assigning false writes
            /// null to the parent's default, whichever item held it.
            /// </summary>
            public bool IsDefault
            {
                get { return ReferenceEquals(this.Parent.DefaultValue, this); }
                set { this.Parent.DefaultValue = value ? this : null; }
            }

            /// <summary>
            /// Parent typed to implement IResourceFieldStandardValue
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            VALNOTEC.ProPricer.Model.General.IResourceFieldDefinition VALNOTEC.ProPricer.Model.General.IResourceFieldStandardValue.Parent { get { return this.parentCollection.Parent; } }

            /// <summary>
            /// ParentCollection typed to implement IResourceFieldStandardValue
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            VALNOTEC.ProPricer.Model.General.IResourceFieldStandardValueList<VALNOTEC.ProPricer.Model.General.IResourceFieldStandardValue> VALNOTEC.ProPricer.Model.General.IResourceFieldStandardValue.ParentCollection { get { return this.parentCollection; } }

            /// <summary>
            /// Same text as the component title, from the shared GetText extension.
            /// </summary>
            string VALNOTEC.ProPricer.Model.General.IResourceInfoValue.Text => VALNOTEC.ProPricer.Model.General.Extensions.GetText(this);
            /// <summary>
            /// Debugger text showing the value, the description and the state.
            /// </summary>
            protected override string CoreDebugDisplay()
            {
                return $"Value: \"{this.Value}\" Description: \"{this.Description}\" {DebugDisplay_State()}";
            }

            /// <summary>
            /// These nested types add no members; they expose the shared core flag, descriptor,
            /// rule and property types under this generic class.
            /// </summary>
            internal abstract class DataFlags : VALNOTEC.ProPricer.Model.General.BusinessEntity.DataFlags
            {
            }

            public class Descriptor : VALNOTEC.ProPricer.Model.General.ResourceFieldStandardValueCore.Descriptor
            {
            }

            public abstract class Rules : VALNOTEC.ProPricer.Model.General.ResourceFieldStandardValueCore.Rules
            {
            }

            public abstract class Properties : VALNOTEC.ProPricer.Model.General.ResourceFieldStandardValueCore.Properties
            {
            }
        }

    }
}
