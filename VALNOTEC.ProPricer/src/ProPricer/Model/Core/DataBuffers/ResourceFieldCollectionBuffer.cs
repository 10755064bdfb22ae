/*
 * Keeps one business object's standard values for each resource field in shared per-field buffers
 * that the manager owns, keyed by the owning buffer, so the struct itself holds only the owner and
 * the manager. Initialize must run first, because every other member reads both fields. Changes go
 * through SetValue, which lets the owner's SetReferenceField decide whether anything changed
 * before the shared buffer is touched. UpdateContent and PushContent move contents to and from
 * flat containers of entity ids, but only when the caller's flags overlap the manager's DataFlag.
 * Equality and hashing compare the stored values field by field.
 */
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.General;
using System;
using System.Diagnostics.CodeAnalysis;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers {

	internal struct ResourceFieldCollectionBuffer {

		BOCoreDataBuffer owner;
		IResourceFieldValueManager manager;

		internal BOCoreDataBuffer Owner {
			get { return owner; }
		}
		internal IResourceFieldValueManager Manager {
			get { return manager; }
		}

		/// <summary>
		/// Looks up this owner in the field's shared buffer; with no entry the result is the
		/// default, presumably null, which the null checks in HasContent and GetHashCode rely on.
		/// </summary>
		internal IResourceFieldStandardValue GetValue(int fieldIndex) {
			return manager.ValueBuffer(fieldIndex).Find(owner).GetValueOrDefault();
		}
		/// <summary>
		/// The old value is null when the owner has no entry. The shared buffer changes only when
		/// SetReferenceField returns true: null removes the entry, an existing entry is overwritten
		/// in place, and otherwise a new owner entry is added.
		/// </summary>
		internal void SetValue(int fieldIndex, IResourceFieldStandardValue value) {
			var values = manager.ValueBuffer(fieldIndex);
			int valueIndex = values.IndexOfKey(owner);
			var current = valueIndex < 0 ? null : values.GetAt(valueIndex).Value;
			if (owner.SetReferenceField(ref current, value)) {
				if (value == null) {
					values.RemoveAt(valueIndex);
					return;
				}
				if (valueIndex >= 0) {
					values.SetValueAt(valueIndex, value);
					return;
				}
				values.Add(owner, value);
			}
		}

		/// <summary>
		/// Removes this owner's entry from every field buffer and passes each removed value through
		/// SetReferenceField with null, unlike Dispose, which removes entries without that call.
		/// </summary>
		internal void Clear() {
			int itemCount = manager.ItemCount;
			for (int i = 0; i < itemCount; i++) {
				IResourceFieldStandardValue oldValue;
				if (manager.ValueBuffer(i).Remove(owner, out oldValue)) {
					owner.SetReferenceField(ref oldValue, null);
				}
			}
		}

		/// <summary>
		/// The target is passed by value, which is enough because SetValue writes into the target
		/// manager's shared buffers under the target's owner rather than into the struct.
		/// </summary>
		internal void CopyTo(ResourceFieldCollectionBuffer target) {
			int itemCount = manager.ItemCount;
			for (int i = 0; i < itemCount; i++) {
				target.SetValue(i, GetValue(i));
			}
		}

		internal void Initialize(BOCoreDataBuffer owner, IResourceFieldValueManager manager) {
			this.owner = owner;
			this.manager = manager;
		}

		/// <summary>
		/// Must run while owner still names the source object: each field entry is copied under
		/// newOwner, and only then is owner switched. The source object's entries stay in place.
		/// </summary>
		internal void InitializeClone(BOCoreDataBuffer newOwner) {
			int itemCount = manager.ItemCount;
			for (int i = 0; i < itemCount; i++) {
				var values = manager.ValueBuffer(i);
				IResourceFieldStandardValue value;
				if (values.TryGetValue(owner, out value)) {
					values.Add(newOwner, value);
				}
			}
			owner = newOwner;
		}

		/// <summary>
		/// A null owner marks a buffer that is already disposed, so a second call does nothing.
		/// </summary>
		internal void Dispose() {
			if (owner != null) {
				int itemCount = manager.ItemCount;
				for (int i = 0; i < itemCount; i++) {
					manager.ValueBuffer(i).Remove(owner);
				}
				owner = null;
			}
		}

		internal void InitializeDefaults() {
			foreach (var field in manager.Definitions.ItemsCore()) {
				SetValue(field.Position, field.DefaultValue);
			}
		}

		/// <summary>
		/// A null filter applies provider defaults to every field; otherwise only fields whose
		/// definition passes the filter are set.
		/// </summary>
		internal void InitializeDefaults(IResourceFieldDefaultValueProvider provider, Func<IResourceFieldDefinition, bool> filter = null) {
			int itemCount = manager.ItemCount;
			for (int i = 0; i < itemCount; i++) {
				if (filter == null || filter(manager.Definitions[i])) {
					SetValue(i, provider.GetDefaultResourceFieldValue(i));
				}
			}
		}

		internal void UpdateContent(DataContainer<EntityId> source) {
			UpdateContent(source, manager.DataFlag);
		}
		/// <summary>
		/// Nothing happens unless the requested flags overlap the manager's DataFlag. Otherwise
		/// every value is cleared, and each id is resolved and stored at its parent field's
		/// Position, so a later id for the same field replaces an earlier one.
		/// </summary>
		internal void UpdateContent(DataContainer<EntityId> source, CoreDataFlags dataFlags) {
			if ((dataFlags & manager.DataFlag) != CoreDataFlags.None) {
				Clear();
				foreach (var id in source) {
					var value = manager.ResolveValue(id);
					SetValue(value.Parent.Position, value);
				}
			}
		}

		internal void PushContent(ref DataContainer<EntityId> target) {
			PushContent(ref target, manager.DataFlag);
		}
		/// <summary>
		/// When the flags overlap, target is replaced by a new container sized to ItemCount, and
		/// the id of each stored value is added in field order. Otherwise target is left untouched.
		/// </summary>
		internal void PushContent(ref DataContainer<EntityId> target, CoreDataFlags dataFlags) {
			if ((dataFlags & manager.DataFlag) != CoreDataFlags.None) {
				target = new DataContainer<EntityId>(manager.ItemCount);
				int itemCount = manager.ItemCount;
				for (int i = 0; i < itemCount; i++) {
					int valueIndex = manager.ValueIndex(i);
					IResourceFieldStandardValue value;
					if (manager.ValueBuffer(valueIndex).TryGetValue(owner, out value)) {
						target.Add(value.Id);
					}
				}
			}
		}

		/// <summary>
		/// Differs from HasData: this checks for any non-null stored value, while HasData checks
		/// whether the root buffer's flag for this manager is set.
		/// </summary>
		internal bool HasContent() {
			int itemCount = manager.ItemCount;
			for (int i = 0; i < itemCount; i++) {
				if (GetValue(i) != null) {
					return true;
				}
			}
			return false;
		}
		internal bool HasData() {
			return manager != null && owner.RootDataBuffer.GetDataFlags(manager.DataFlag);
		}

		/// <summary>
		/// Two buffers without data are equal. With data, they need the same Definitions instance
		/// and the same value on every field, compared by reference.
		/// </summary>
		public bool Equals(ResourceFieldCollectionBuffer other) {
			if (HasData() != other.HasData()) {
				return false;
			}
			if (HasData()) {
				if (this.manager.Definitions != other.manager.Definitions) {
					return false;
				}
				int itemCount = this.manager.ItemCount;
				for (int i = 0; i < itemCount; i++) {
					if (this.GetValue(i) != other.GetValue(i)) {
						return false;
					}
				}
			}
			return true;
		}
		public override bool Equals(object obj) {
			return obj is ResourceFieldCollectionBuffer && Equals((ResourceFieldCollectionBuffer)obj);
		}
		/// <summary>
		/// ORs together the hashes of the non-null values, so a buffer without data, or with no
		/// values, hashes to 0.
		/// </summary>
		public override int GetHashCode() {
			int hash = 0;
			if (HasData()) {
				int itemCount = this.manager.ItemCount;
				for (int i = 0; i < itemCount; i++) {
					var value = this.GetValue(i);
					if (value != null) {
						hash |= value.GetHashCode();
					}
				}
			}
			return hash;
		}

		/// <summary>
		/// Lets a definitions collection and a function that yields each field's value be compared
		/// and hashed against a buffer without building one. A null function means the key has no
		/// data.
		/// </summary>
		internal struct Key {

			IResourceFieldDefinitionCollection<IResourceFieldDefinition> definitions;
			Func<IResourceFieldDefinition, IResourceFieldStandardValue> values;

			internal Key(IResourceFieldDefinitionCollection<IResourceFieldDefinition> definitions, Func<IResourceFieldDefinition, IResourceFieldStandardValue> values) {
				this.definitions = definitions;
				this.values = values;
			}

			internal bool HasData() {
				return values != null;
			}
			internal IResourceFieldStandardValue GetValue(IResourceFieldDefinition field) {
				if (!HasData()) {
					return null;
				}
				return values(field);
			}

			public override int GetHashCode() {
				int hash = 0;
				if (HasData()) {
					foreach (var field in definitions.ItemsCore()) {
						var value = this.GetValue(field);
						if(value != null) {
							hash |= value.GetHashCode();
						}
					}
				}
				return hash;
			}
			public override bool Equals(object obj) {
				return obj is ResourceFieldCollectionBuffer && Equals((ResourceFieldCollectionBuffer)obj);
			}
			public bool Equals(ResourceFieldCollectionBuffer other) {
				if (this.definitions != other.manager.Definitions) {
					return false;
				}
				if (!HasData()) {
					// HasData() is false, but the other buffer might still contain values
					int itemCount = other.manager.ItemCount;
					for (int i = 0; i < itemCount; i++) {
						if (other.GetValue(i) != null) {
							return false;
						}
					}
				} else {
					// Walks the key's definitions and compares each value with the buffer's value
					// at that field's Position.
					foreach (var field in definitions.ItemsCore()) {
						if (this.GetValue(field) != other.GetValue(field.Position)) {
							return false;
						}
					}
				}
				return true;
			}

		}

	}
}
