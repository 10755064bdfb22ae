/*
 * Keeps one business object's custom field values, which are stored not in this struct but in each
 * field definition, keyed by the owning BODataBuffer. Initialize must run first to set the owner
 * and the definition collection. GetValue can fall back to a parent owner when the owner
 * implements ICustomFieldBaseValueProvider. UpdateContent and PushContent move values from and to
 * CustomFieldData record containers, only when the CustomFields flag is set. InitializeClone
 * copies the owner's entries to a new owner, and Dispose removes them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
    /// <summary>
    /// As a struct, each copy has its own owner, definitions and baseProvider fields, while the
    /// values it reads and writes sit in the shared definitions.
    /// </summary>
    internal struct CustomFieldCollectionBuffer
    {
        private BODataBuffer owner;
        private ICoreCustomFieldDefinitionCollection<ICoreCustomFieldDefinition> definitions;
        /// <summary>
        /// Null unless the owner implements ICustomFieldBaseValueProvider; set by Initialize and
        /// InitializeClone.
        /// </summary>
        private ICustomFieldBaseValueProvider baseProvider;
        /// <summary>
        /// Without a parent owner for this definition, the owner's own value is returned as is.
        /// With one, an own value of 7 comes back with IsOverride true, and a missing own value is
        /// replaced by the parent's value, for example 5.
        /// </summary>
        internal CustomFieldValue? GetValue(int fieldIndex)
        {
            var definition = definitions[fieldIndex];
            var value = definition.GetValue(this.owner);
            if (baseProvider != null)
            {
                var parentOwner = baseProvider.GetOwner(definition);
                if (parentOwner != null)
                {
                    if (value == null) value = definition.GetValue(parentOwner);
                    // check if the field value is overrided by my owner
                    else
                    {
                        // value.Value returns a copy of the struct, so the flag is set on a local
                        // and stored back.
                        var override_value = value.Value;
                        override_value.IsOverride = true;
                        value = override_value;
                    }
                }
            }
            return value;
        }

        internal ICoreCustomFieldDefinitionCollection<ICoreCustomFieldDefinition> Definitions
        {
            get { return definitions; }
        }

        internal void SetValue(int fieldIndex, CustomFieldValue? value)
        {
            definitions[fieldIndex].SetValue(owner, value);
        }

        internal void Clear()
        {
            // Clears this owner's value in every definition; values of other owners stay.
            foreach (var definition in definitions.GetInternalIterator())
            {
                definition.SetValue(owner, null);
            }
        }

        /// <summary>
        /// Until this runs, definitions is null and most members throw.
        /// </summary>
        internal void Initialize(BODataBuffer owner, ICoreCustomFieldDefinitionCollection<ICoreCustomFieldDefinition> definitions)
        {
            this.owner = owner;
            this.definitions = definitions;
            this.baseProvider = this.owner as ICustomFieldBaseValueProvider;
        }

        /// <summary>
        /// The loop reads entries by the old owner, so owner may only be switched after it ends;
        /// definitions without a value are not copied.
        /// </summary>
        internal void InitializeClone(BODataBuffer newOwner)
        {
            foreach (var definition in definitions.GetInternalIterator())
            {
                CustomFieldValue oldValue;
                if (definition.ValueBuffer.TryGetValue(this.owner, out oldValue))
                {
                    definition.ValueBuffer.Add(newOwner, oldValue);
                }
            }
            this.owner = newOwner;
            this.baseProvider = this.owner as ICustomFieldBaseValueProvider;
        }

        /// <summary>
        /// Exceptions from Remove are swallowed, and owner is set to null, so a second call does
        /// nothing.
        /// </summary>
        internal void Dispose()
        {
            if (owner != null)
            {
                var context = owner;
                try
                {
                    foreach (var definition in definitions.GetInternalIterator())
                    {
                        definition.ValueBuffer.Remove(context);
                    }
                }
                catch { }
                owner = null;
            }
        }

        /// <summary>
        /// Each non-Empty record is resolved by Id, converted by its type and stored. An unknown
        /// type throws InvalidCastException after earlier records were already stored.
        /// </summary>
        internal void UpdateContent(DataContainer<DataRecord<Data.Core.DTO.CustomFieldData>> source, CoreDataFlags dataFlags)
        {
            if ((dataFlags & CoreDataFlags.CustomFields) != 0)
            {
                var _definitions = definitions;
                var readValueIdList = new VALNOTEC.Core.Collections.SetBuffer<ICoreCustomFieldDefinition>(source.Count);
                foreach (var fieldData in source)
                {
                    var valueType = fieldData.Data.Type;
                    if (valueType != CustomFieldValueType.Empty)
                    {
                        var definition = _definitions.Resolve(fieldData.Id);
                        CustomFieldValue value;
                        if (valueType == CustomFieldValueType.StandardValue)
                            value = new CustomFieldValue(definition.ValueList.Resolve(fieldData.Data.ValueId.Value));
                        else if (valueType == CustomFieldValueType.Text)
                            value = (string)fieldData.Data.Value;
                        else if (valueType == CustomFieldValueType.Number)
                            value = (double)fieldData.Data.Value;
                        else if (valueType == CustomFieldValueType.Date)
                            value = ((DateTime)fieldData.Data.Value).ToTimeFrame(TimeUnit.Day);
                        else throw new InvalidCastException();
                        definition.SetValue(owner, value);
                        readValueIdList.Add(definition);
                    }
                }
                // reset all other fields as NoValue
                if (_definitions.Count != readValueIdList.Count)
                {
                    // With 5 definitions and 3 distinct ones read, the other 2 are set to null;
                    // when the counts match, this loop is skipped.
                    for (int i = _definitions.Count - 1; i >= 0; i--)
                    {
                        var definition = _definitions[i];
                        if (!readValueIdList.Contains(definition))
                        {
                            definition.SetValue(owner, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces target with a new container holding a record only for each definition that has
        /// an own value for this owner; parent values are not included. Without the flag, target is
        /// left unchanged.
        /// </summary>
        internal void PushContent(ref DataContainer<DataRecord<Data.Core.DTO.CustomFieldData>> target, CoreDataFlags dataFlags)
        {
            if ((dataFlags & CoreDataFlags.CustomFields) != 0)
            {
                target = new DataContainer<DataRecord<Data.Core.DTO.CustomFieldData>>(this.definitions.Count);
                foreach (var definition in this.definitions.GetInternalIterator())
                {
                    CustomFieldValue value;
                    if (definition.ValueBuffer.TryGetValue(this.owner, out value))
                    {
                        target.Add(new Data.Core.DTO.CustomFieldData(value).ToDataRecord(definition.Id));
                    }
                }
            }
        }

        /// <summary>
        /// Different definition collections give false, and the same owner gives true without
        /// comparing. Otherwise own values are compared per definition: two nulls match, null
        /// against a value does not.
        /// </summary>
        internal bool DataEquals(CustomFieldCollectionBuffer other)
        {
            if (this.definitions != other.definitions) return false;
            if (this.owner != other.owner)
            {
                foreach (var definition in this.definitions.GetInternalIterator())
                {
                    var this_value = definition.GetValue(this.owner);
                    var other_value = definition.GetValue(other.owner);
                    if (this_value != other_value && (!this_value.HasValue || !other_value.HasValue
                        || this_value.GetValueOrDefault() != other_value.GetValueOrDefault())) return false;
                }
            }
            return true;
        }
    }
}
