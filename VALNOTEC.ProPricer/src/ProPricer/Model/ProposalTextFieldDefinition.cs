/*
 * Models the text field definitions held by proposal defaults, as a collection of entries that
 * each hold a name, an enabled flag and a value. The collection keeps a case-insensitive name
 * index alongside its storage and keeps it in step through the storage hooks for initialize, add,
 * remove, clear and dispose. Each entry's public properties go through shared property descriptors
 * that read and write the entry's data buffer. Validation uses the enabled flag: a name is
 * required only while an entry is enabled, and no two enabled entries may share a name, checked
 * through the index. Entries can be neither added nor deleted through the collection API, so the
 * positions stay fixed.
 */
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using System;
using System.Collections.Generic;

namespace VALNOTEC.ProPricer.Model
{
    // Collections
    public sealed class ProposalTextFieldDefinitionCollection : ChildEntity<ProposalDefaults, ProposalTextFieldDefinitionCollection, ProposalTextFieldDefinition, ProposalTextFieldDefinitionData, ProposalTextFieldDefinitionDataBuffer, BOEditContext<ProposalTextFieldDefinitionDataBuffer>>.BMCollection
    {
        // Fields
        internal BOKeyIndex<string, ProposalTextFieldDefinition> nameIndex;

        // Indexers
        public ProposalTextFieldDefinition this[int index]
        {
            // Positional access, which ProposalSelection text fields use to find their definition
            // by index.
            get { return base[index]; }
        }

        // Methods
        protected override bool IsAddableCore()
        {
            // Adding items through the collection API is refused.
            return false;
        }

        protected override void CoreInitializeItemStorage(int capacity)
        {
            base.CoreInitializeItemStorage(capacity);
            // The index is created together with the storage, so it exists before any CoreAddItem
            // call.
            nameIndex = new BOKeyIndex<string, ProposalTextFieldDefinition>(NameIndexController.Instance);
        }
        protected override void CoreClearItemStorage()
        {
            base.CoreClearItemStorage();
            // The index is cleared with the storage, so no cleared entry can still be found by
            // name.
            nameIndex.Clear();
        }
        protected override void CoreDisposeItemStorage()
        {
            base.CoreDisposeItemStorage();
            nameIndex.TrimToZero();
        }
        protected override void CoreAddItem(ProposalTextFieldDefinition item)
        {
            base.CoreAddItem(item);
            // Each added entry is indexed under its current name, and later renames reach the
            // index through UpdateIndexes.
            nameIndex.Add(item);
        }
        protected override void CoreRemoveItem(ProposalTextFieldDefinition item)
        {
            base.CoreRemoveItem(item);
            // A removed entry leaves the index too, so it no longer takes part in uniqueness
            // checks.
            nameIndex.Remove(item);
        }

        // Nested classes
        private sealed class NameIndexController : IBOKeyIndexController<string, ProposalTextFieldDefinition>
        {
            // Fields
            public static readonly NameIndexController Instance = new NameIndexController();

            // Constructors
            private NameIndexController()
            {
            }

            // Properties
            private static IEqualityComparer<string> KeyComparer
            {
                // Names compare ordinally and ignore case, so "Region" and "REGION" count as the
                // same key.
                get { return StringComparer.OrdinalIgnoreCase; }
            }

            // Methods
            public BOKeyIndex<string, ProposalTextFieldDefinition>.Handle GetHandle(ProposalTextFieldDefinition item)
            {
                // The index keeps its handle for each entry in that entry's nameIndexHandle field.
                return item.nameIndexHandle;
            }
            public void SetHandle(ProposalTextFieldDefinition item, BOKeyIndex<string, ProposalTextFieldDefinition>.Handle value)
            {
                item.nameIndexHandle = value;
            }
            public string GetKey(ProposalTextFieldDefinition item)
            {
                // An entry with no data buffer gets a null key.
                return item.DataBuffer?.Name;
            }
            public int GetHashCode(string key)
            {
                // A null key hashes to 0 here, because StringComparer's GetHashCode throws on
                // null.
                if (key == null)
                    return 0;

                return KeyComparer.GetHashCode(key);
            }
            public bool Equals(string x, string y)
            {
                // Equality uses the same comparer as hashing, so two keys that compare equal also
                // hash alike.
                return KeyComparer.Equals(x, y);
            }
        }
    }

    // Types
    [BODescriptorType(typeof(Descriptor))]
    public sealed class ProposalTextFieldDefinition : ChildEntity<ProposalDefaults, ProposalTextFieldDefinitionCollection, ProposalTextFieldDefinition, ProposalTextFieldDefinitionData, ProposalTextFieldDefinitionDataBuffer, BOEditContext<ProposalTextFieldDefinitionDataBuffer>>.BMObject
    {
        // Fields
        internal BOKeyIndex<string, ProposalTextFieldDefinition>.Handle nameIndexHandle;

        // Methods
        protected override BOValidationRule[] GetValidationRules()
        {
            // All definitions share one static rule array.
            return Rules.GetRules();
        }

        protected override bool DataEquals(ProposalTextFieldDefinitionDataBuffer x, ProposalTextFieldDefinitionDataBuffer y)
        {
            // The strings are compared with ==, which is ordinal and case-sensitive, unlike the
            // name index.
            return
                x.Name == y.Name &&
                x.Enabled == y.Enabled &&
                x.Value == y.Value;
        }

        protected override void PushContent(ref ProposalTextFieldDefinitionData target)
        {
            // Copies the buffer into the DTO; UpdateContent below copies the same three members
            // back.
            target.Name = dataBuffer.Name;
            target.Enabled = dataBuffer.Enabled;
            target.Value = dataBuffer.Value;
        }
        protected override void UpdateContent(ProposalTextFieldDefinitionData source)
        {
            dataBuffer.Name = source.Name;
            dataBuffer.Enabled = source.Enabled;
            dataBuffer.Value = source.Value;
        }

        protected override bool IsDeletableCore()
        {
            // Definitions cannot be deleted; together with IsAddableCore, this keeps the
            // collection's positions stable for index-based lookups.
            return false;
        }

        internal override bool ValidateUniqueKeyRule(VALNOTEC.ProPricer.Model.General.Rules.BOUniqueKeyRule sender, ref BOValidationRuleError errorInfo)
        {
            // The index is refreshed first, so names edited since the last update are found under
            // their new keys.
            EditManager.UpdateIndexes(parentCollection);
            // Disabled entries never conflict. For example, an enabled "Region" next to a disabled
            // "region" passes, but two enabled entries with those names fail.
            if (dataBuffer.Enabled)
            {
                foreach (var i in parentCollection.nameIndex.FindAll(dataBuffer.Name))
                {
                    // The entry is indexed under its own name, so it is skipped when it finds
                    // itself.
                    if (!object.ReferenceEquals(i, this))
                    {
                        if (i.dataBuffer.Enabled)
                        {
                            sender.SetErrorInfo(this, ref errorInfo);
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        internal override void UpdateIndexes()
        {
            base.UpdateIndexes();
            // The entry is re-keyed in the parent's name index under its current name.
            parentCollection.nameIndex.Update(this);
        }

        // Properties
        public string Name
        {
            // Name, Enabled and Value go through their shared descriptors, whose CoreGetValue and
            // CoreSetValue touch the data buffer.
            get { return NameProperty.GetDescriptor().GetValue(this); }
            set { NameProperty.GetDescriptor().SetValue(this, value); }
        }
        public bool Enabled
        {
            get { return EnabledProperty.GetDescriptor().GetValue(this); }
            set { EnabledProperty.GetDescriptor().SetValue(this, value); }
        }
        public string Value
        {
            get { return ValueProperty.GetDescriptor().GetValue(this); }
            set { ValueProperty.GetDescriptor().SetValue(this, value); }
        }


        // Nested types
        private sealed class Descriptor : BODescriptor
        {
            // Methods
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                // The three ids map to their shared descriptors, and any other id falls back to
                // the base.
                if (propertyId == PropertyIds.Name)
                    return NameProperty.GetDescriptor();
                if (propertyId == PropertyIds.Enabled)
                    return EnabledProperty.GetDescriptor();
                if (propertyId == PropertyIds.Value)
                    return ValueProperty.GetDescriptor();

                return base.GetPropertyDescriptor(propertyId);
            }
        }
        public abstract class Rules
        {
            // Fields
            private static readonly BOValidationRule[] rules = new BOValidationRule[]
            {
                new RequiredNameRule(),
                new UniqueKeyRule()
            };

            // Methods
            internal static BOValidationRule[] GetRules()
            {
                return rules;
            }

            // Nested types
            public sealed class UniqueKeyRule : VALNOTEC.ProPricer.Model.General.Rules.BOUniqueNameRule
            {
                // Fields
                private static NameProperty nameProperty = NameProperty.GetDescriptor();

                // Constructors
                internal UniqueKeyRule()
                    : base(nameProperty)
                {
                }

                // Methods
                protected override bool CoreIsDependentOf(BOPropertyId propertyId)
                {
                    // The rule is re-run when the name or the enabled flag changes, since enabling
                    // an entry can create a clash.
                    return propertyId.IsAnyOf(nameProperty.Id, ProposalTextFieldDefinition.EnabledProperty.GetDescriptor().Id);
                }
            }
            public sealed class RequiredNameRule : VALNOTEC.ProPricer.Model.General.Rules.BORequiredPropertyRule
            {
                // Constructors
                public RequiredNameRule()
                    : base(NameProperty.GetDescriptor())
                {
                }

                // Methods
                protected override bool CoreIsDependentOf(BOPropertyId propertyId)
                {
                    // The rule also depends on Enabled, because the name is required only while
                    // the entry is enabled.
                    return base.CoreIsDependentOf(propertyId) || propertyId.IsAnyOf(ProposalTextFieldDefinition.EnabledProperty.GetDescriptor().Id);
                }
            }
        }
        public class NameProperty : VALNOTEC.ProPricer.Model.Core.BONamePropertyDescriptor<ProposalTextFieldDefinition>
        {
            // Fields
            private static readonly NameProperty sharedDescriptor = new NameProperty();

            // Methods
            public static NameProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            // Constructors
            private NameProperty()
            {
            }

            // Methods
            protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
            {
                // At context level the requirement is reported as Dynamic(true); the per-component
                // overload below decides it from the entry.
                return BOPropertyAttribute.Dynamic(true);
            }
            protected override bool CoreIsRequired(ProposalTextFieldDefinition component)
            {
                // For example, a disabled entry with an empty name passes RequiredNameRule, while
                // an enabled one fails it.
                return component.dataBuffer.Enabled;
            }
            
            protected override BOPropertyValue<string> CoreGetValue(ProposalTextFieldDefinition component)
            {
                return component.dataBuffer.Name;
            }
            protected override void CoreSetValue(ProposalTextFieldDefinition component, BOPropertyValue<string> value)
            {
                // The new name is written to the buffer only; the index picks it up later through
                // UpdateIndexes.
                component.dataBuffer.Name = value.Value;
            }
        }
        public sealed class EnabledProperty : VALNOTEC.ProPricer.Model.Core.BOBooleanPropertyDescriptor<ProposalTextFieldDefinition>
        {
            // Fields
            private static readonly EnabledProperty sharedDescriptor = new EnabledProperty();

            // Methods
            public static EnabledProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            // Construction
            private EnabledProperty()
                : base(PropertyIds.Enabled)
            {
            }

            // Methods
            protected override BOPropertyValue<bool> CoreGetValue(ProposalTextFieldDefinition component)
            {
                return component.dataBuffer.Enabled;
            }
            protected override void CoreSetValue(ProposalTextFieldDefinition component, BOPropertyValue<bool> value)
            {
                component.dataBuffer.Enabled = value.Value;
            }
        }
        public sealed class ValueProperty : VALNOTEC.ProPricer.Model.Core.BOPlainTextPropertyDescriptor<ProposalTextFieldDefinition>
        {
            // Fields
            private static readonly ValueProperty sharedDescriptor = new ValueProperty();

            // Methods
            public static ValueProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            // Construction
            private ValueProperty()
                : base(PropertyIds.Value)
            {
            }

            // Methods
            protected override BOPropertyValue<string> CoreGetValue(ProposalTextFieldDefinition component)
            {
                return component.dataBuffer.Value;
            }
            protected override void CoreSetValue(ProposalTextFieldDefinition component, BOPropertyValue<string> value)
            {
                component.dataBuffer.Value = value.Value;
            }
        }
    }
}
