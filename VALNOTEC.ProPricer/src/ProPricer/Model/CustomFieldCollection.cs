/*
 * Exposes an object's custom field values as a read-only collection of definition/value pairs,
 * while still letting single values be read and written. Each value passes through a descriptor
 * from the provider delegate. A field index gets that field's descriptor, and null gets the
 * set-level descriptor that supplies the definitions. The indexers, Count and Clear first run the
 * parent component's access check, then validate the index, definition or name. Enumeration runs
 * through the shared safe enumerator, which calls back into the explicit ICoreEnumerable members.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using CORE = VALNOTEC.ProPricer.Model.Core;
using DATA = VALNOTEC.ProPricer.Data;
using DATACORE = VALNOTEC.ProPricer.Data.Core;
using DTO = VALNOTEC.ProPricer.Data.Core.DTO;
using GEN = VALNOTEC.ProPricer.Model.General;
using COLLECTIONS = VALNOTEC.Core.Collections;

namespace VALNOTEC.ProPricer.Model
{
    /// <summary>
    /// Value-type view over an object's custom field values, addressed by index, definition or
    /// name.
    /// </summary>
    [DebuggerDisplay("Count = {Count}")]
    public struct CustomFieldCollection : IReadOnlyCollection<KeyValuePair<GEN.ICustomFieldDefinition, GEN.CustomFieldValue?>>, GEN.ICoreEnumerable<KeyValuePair<GEN.ICustomFieldDefinition, GEN.CustomFieldValue?>>, GEN.ICoreEnumerable
    {
        /// <summary>
        /// Object whose values are read and written; it is passed to every descriptor call and
        /// supplies the component for access checks.
        /// </summary>
        private GEN.IBusinessObject parent;
        /// <summary>
        /// Called with a field index for one field's descriptor, or with null for the descriptor of
        /// the whole set.
        /// </summary>
        private Func<int?, CORE.ICustomFieldPropertyDescriptor> descriptorProvider;

        /// <summary>
        /// A default struct value leaves both fields null, so calling its members fails with
        /// NullReferenceException.
        /// </summary>
        internal CustomFieldCollection(GEN.IBusinessObject parent, Func<int?, CORE.ICustomFieldPropertyDescriptor> descriptorProvider)
        {
            this.parent = parent;
            this.descriptorProvider = descriptorProvider;
        }

        public GEN.IBusinessObject Parent { get { return parent; } }
        /// <summary>
        /// Fetched again from the set-level descriptor on every read, so it always reflects the
        /// parent's current definitions.
        /// </summary>
        public GEN.ICustomFieldDefinitionCollection<GEN.ICustomFieldDefinition> Definitions { get { return GetFieldDescriptor().GetFieldDefinitions(parent); } }

        public int Count
        {
            get
            {
                // Every access first checks that the parent component may be accessed.
                EnsureIsAccessible();

                return Definitions.Count;
            }
        }

        public GEN.CoreEnumerator<KeyValuePair<GEN.ICustomFieldDefinition, GEN.CustomFieldValue?>> GetEnumerator()
        {
            // Starts at position 0; the enumerator reads items through CoreGetAt and CoreCount
            // rather than the public indexers.
            return GEN.CoreEnumerable.GetSafeEnumerator((GEN.ICoreEnumerable<KeyValuePair<GEN.ICustomFieldDefinition, GEN.CustomFieldValue?>>)this, 0);
        }

        public GEN.CustomFieldValue? this[int fieldIndex]
        {
            get
            {
                EnsureIsAccessible();
                EnsureValidFieldIndex(fieldIndex);

                // The index is passed straight to the provider, so index and definition position
                // name the same field.
                return GetFieldValue(fieldIndex);
            }
            set
            {
                EnsureIsAccessible();
                EnsureValidFieldIndex(fieldIndex);

                SetFieldValue(fieldIndex, value);
            }
        }

        public GEN.CustomFieldValue? this[GEN.ICustomFieldDefinition field]
        {
            get
            {
                EnsureIsAccessible();
                // The definition must belong to this object's definitions, otherwise
                // KeyNotFoundException; null fails the same way.
                EnsureValidField(field);

                // A definition's Position is the index handed to the provider, the same path the
                // integer indexer takes.
                return GetFieldValue(field.Position);
            }
            set
            {
                EnsureIsAccessible();
                EnsureValidField(field);

                SetFieldValue(field.Position, value);
            }
        }

        public GEN.CustomFieldValue? this[string fieldName]
        {
            get
            {
                EnsureIsAccessible();

                var field = GetField(fieldName);

                // An unknown name throws KeyNotFoundException instead of returning null.
                return GetFieldValue(field.Position);
            }
            set
            {
                EnsureIsAccessible();

                var field = GetField(fieldName);

                SetFieldValue(field.Position, value);
            }
        }

        public void Clear()
        {
            EnsureIsAccessible();

            // Count is read each pass and checks access each time.
            for (var fieldIndex = 0; fieldIndex < Count; fieldIndex++)
            {
                // Each field is reset through its own descriptor's ClearValue rather than by
                // assigning a null value.
                GetFieldDescriptor(fieldIndex).ClearValue(this.parent);
            }
        }

        private void EnsureValidFieldIndex(int fieldIndex)
        {
            // Valid indices run from 0 to Count minus 1; with 3 fields, 3 throws.
            if ((fieldIndex < 0) || (fieldIndex >= Count))
            {
                throw new IndexOutOfRangeException();
            }
        }

        private void EnsureValidField(GEN.ICustomFieldDefinition field)
        {
            // The != here compares interface references, so a definition from another object's
            // collection throws even when its name matches.
            if (field?.ParentCollection != Definitions)
            {
                throw new KeyNotFoundException();
            }
        }

        private GEN.ICustomFieldDefinition GetField(string name)
        {
            // Find yields null for an unknown name, and the null-coalescing throw turns that into
            // KeyNotFoundException.
            return Definitions.Find(name) ?? throw new KeyNotFoundException();
        }

        private GEN.CustomFieldValue? GetFieldValue(int fieldIndex)
        {
            return GetFieldDescriptor(fieldIndex).GetNullableValue(this.parent);
        }

        private void SetFieldValue(int fieldIndex, GEN.CustomFieldValue? value)
        {
            GetFieldDescriptor(fieldIndex).SetNullableValue(this.parent, value);
        }

        private void EnsureIsAccessible()
        {
            // Whatever the component's check throws passes straight out of every caller.
            parent.Component.EnsureIsAccessible();
        }

        private CORE.ICustomFieldPropertyDescriptor GetFieldDescriptor(int fieldIndex)
        {
            return descriptorProvider(fieldIndex);
        }

        /// <summary>
        /// A null index asks the provider for the descriptor of the whole field set rather than one
        /// field.
        /// </summary>
        private CORE.ICustomFieldPropertyDescriptor GetFieldDescriptor()
        {
            return descriptorProvider(null);
        }

        /// <summary>
        /// The field type is taken from the current definition collection, with no access check.
        /// </summary>
        public DATA.CustomFieldType Type { get { return Definitions.Type; } }

        #region ICollection implementation
        IEnumerator<KeyValuePair<GEN.ICustomFieldDefinition, GEN.CustomFieldValue?>> IEnumerable<KeyValuePair<GEN.ICustomFieldDefinition, GEN.CustomFieldValue?>>.GetEnumerator()
        {
            return GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion

        #region ICoreEnumerable implementation
        KeyValuePair<GEN.ICustomFieldDefinition, GEN.CustomFieldValue?> GEN.ICoreEnumerable<KeyValuePair<GEN.ICustomFieldDefinition, GEN.CustomFieldValue?>>.CoreGetAt(int position)
        {
            // Pairs the definition at this position with its value, without running the access or
            // index checks that the public indexers apply.
            return VALNOTEC.Core.KeyValuePair.Create(Definitions[position], GetFieldValue(position));
        }

        Workspace.SynchronizationScope GEN.ICoreEnumerable.OpenSynchronizationScope()
        {
            // Synchronization is scoped to the parent object, not to this struct.
            return CORE.Extensions.OpenSynchronizationScope(parent);
        }

        void GEN.ICoreEnumerable.EnsureIsAccessible()
        {
            EnsureIsAccessible();
        }

        /// <summary>
        /// Empty because the definitions carry no stamp; validation always succeeds.
        /// </summary>
        void GEN.ICoreEnumerable.InitializeEnumerator(ref int dataStamp, ref object data)
        {
        }

        bool GEN.ICoreEnumerable.ValidateEnumerator(int dataStamp, object data)
        {
            return true;
        }

        /// <summary>
        /// Reads the definition count directly, skipping the access check that the public Count
        /// performs.
        /// </summary>
        int GEN.ICoreEnumerable.CoreCount { get { return Definitions.Count; } }
        #endregion
    }
}
