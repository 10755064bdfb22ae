/*
 * Stores one business object's filter for each resource field in two shared per-field buffers from
 * the manager, keyed by the owning buffer. A standard value goes in the value buffer and a text
 * pattern in the text buffer; a field with neither reads back as Any. GetValue and SetValue
 * translate between these entries and ResourceFieldValueFilter, and the other members loop over
 * every field to clear, clone, dispose, load or export both kinds of entry. Initialize must run
 * before any other member.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;
using System.Diagnostics.CodeAnalysis;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers {
	internal struct ResourceFieldsFilterBuffer {

		BOCoreDataBuffer owner;
		IResourceFieldValueManager manager;

		internal BOCoreDataBuffer Owner {
			get { return owner; }
		}
		internal IResourceFieldValueManager Manager {
			get { return manager; }
		}

		/// <summary>
		/// A stored value takes precedence over a stored pattern; only when neither exists is Any
		/// returned.
		/// </summary>
		internal ResourceFieldValueFilter GetValue(int fieldIndex) {
			IResourceFieldStandardValue value;
			if (manager.ValueBuffer(fieldIndex).TryGetValue(owner, out value)) {
				return ResourceFieldValueFilter.FromValue(value);
			}
			string text;
			if (manager.TextBuffer(fieldIndex).TryGetValue(owner, out text)) {
				return ResourceFieldValueFilter.FromPattern(text);
			}
			return ResourceFieldValueFilter.Any;
		}
		/// <summary>
		/// The text buffer is searched only when no value entry exists, so textIndex is -1 whenever
		/// valueIndex is set. The current filter is rebuilt from whichever entry exists, and an
		/// equal filter returns early.
		/// </summary>
		internal void SetValue(int fieldIndex, ResourceFieldValueFilter value) {
			var values = manager.ValueBuffer(fieldIndex);
			var texts = manager.TextBuffer(fieldIndex);
			int valueIndex = values.IndexOfKey(owner);
			int textIndex = valueIndex < 0 ? texts.IndexOfKey(owner) : -1;
			var current = valueIndex >= 0 ? ResourceFieldValueFilter.FromValue(values.GetAt(valueIndex).Value) :
				textIndex >= 0 ? ResourceFieldValueFilter.FromPattern(texts.GetAt(textIndex).Value) :
				ResourceFieldValueFilter.Any;
			if (current == value) {
				return;
			}
			var oldRef = current.Value;
			// The old and new referenced values pass through SetReferenceField, but its result is
			// ignored here. The buffers are updated from the filter kinds instead.
			owner.SetReferenceField(ref oldRef, value.Value);
			if (valueIndex >= 0 && !value.IsValue) {
				values.RemoveAt(valueIndex);
			}
			if (textIndex >= 0 && !value.IsEmpty && !value.IsText) {
				texts.RemoveAt(textIndex);
			}
			// Any needs no entry, so after the stale entries have been removed nothing is stored
			// for it.
			if (value.IsAny) {
				return;
			}
			// A value filter reuses the value slot when there is one; any other filter that
			// reaches this point is written as text.
			if (value.IsValue) {
				if (valueIndex >= 0) {
					values.SetValueAt(valueIndex, value.Value);
				} else {
					values.Add(owner, value.Value);
				}
				return;
			}
			if (textIndex >= 0) {
				texts.SetValueAt(textIndex, value.Text);
			} else {
				texts.Add(owner, value.Text);
			}
		}

		/// <summary>
		/// The text buffer is touched only when no value was removed for that field, which relies
		/// on a field holding one kind of entry at a time.
		/// </summary>
		internal void Clear() {
			int itemCount = manager.ItemCount;
			for (int i = 0; i < itemCount; i++) {
				IResourceFieldStandardValue oldValue;
				if (manager.ValueBuffer(i).Remove(owner, out oldValue)) {
					owner.SetReferenceField(ref oldValue, null);
				} else {
					manager.TextBuffer(i).Remove(owner);
				}
			}
		}

		internal void CopyTo(ref ResourceFieldsFilterBuffer target) {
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
		/// Copies both the value and the text entry of each field under newOwner before switching
		/// owner, so it must run while owner still names the source.
		/// </summary>
		internal void InitializeClone(BOCoreDataBuffer newOwner) {
			int itemCount = manager.ItemCount;
			for (int i = 0; i < itemCount; i++) {
				var values = manager.ValueBuffer(i);
				IResourceFieldStandardValue value;
				if (values.TryGetValue(owner, out value)) {
					values.Add(newOwner, value);
				}
				var texts = manager.TextBuffer(i);
				string text;
				if (texts.TryGetValue(owner, out text)) {
					texts.Add(newOwner, text);
				}
			}
			owner = newOwner;
		}

		internal void Dispose() {
			if (owner == null) {
				return;
			}
			int itemCount = manager.ItemCount;
			for (int i = 0; i < itemCount; i++) {
				if (!manager.ValueBuffer(i).Remove(owner)) {
					manager.TextBuffer(i).Remove(owner);
				}
			}
			owner = null;
		}

		/// <summary>
		/// Setting Any on each field removes both kinds of entry, leaving an unrestricted filter.
		/// </summary>
		internal void InitializeDefaults() {
			int itemCount = manager.ItemCount;
			for (int i = 0; i < itemCount; i++) {
				SetValue(i, ResourceFieldValueFilter.Any);
			}
		}

		internal void UpdateContent(DataContainer<EntityId> sourceValues, DataContainer<ResourceFieldFilterText> sourceTextValues) {
			UpdateContent(sourceValues, sourceTextValues, manager.DataFlag);
		}
		/// <summary>
		/// Text patterns carry a field id rather than a position, so each one is located through
		/// Definitions.Find. They are applied after the ids, so for any field that appears in both,
		/// the pattern goes through SetValue last.
		/// </summary>
		internal void UpdateContent(DataContainer<EntityId> sourceValues, DataContainer<ResourceFieldFilterText> sourceTextValues, CoreDataFlags dataFlags) {
			if ((dataFlags & manager.DataFlag) != CoreDataFlags.None) {
				Clear();
				foreach (var id in sourceValues) {
					var value = manager.ResolveValue(id);
					SetValue(value.Parent.Position, ResourceFieldValueFilter.FromValue(value));
				}
				foreach (var textValue in sourceTextValues) {
					SetValue(Optional.Value(manager.Definitions.Find(textValue.FieldId)).Position, ResourceFieldValueFilter.FromPattern(textValue.Value));
				}
			}
		}

		internal void PushContent(ref DataContainer<EntityId> targetValues, ref DataContainer<ResourceFieldFilterText> targetTextValues) {
			PushContent(ref targetValues, ref targetTextValues, manager.DataFlag);
		}
		/// <summary>
		/// Each field exports either its value id or, when it has no value, a text record tagged
		/// with the field definition's Id.
		/// </summary>
		internal void PushContent(ref DataContainer<EntityId> targetValues, ref DataContainer<ResourceFieldFilterText> targetTextValues, CoreDataFlags dataFlags) {
			if ((dataFlags & manager.DataFlag) != CoreDataFlags.None) {
				// targetValues and targetTextValues are both recreated here.
				targetValues = new DataContainer<EntityId>(manager.ItemCount);
				targetTextValues = new DataContainer<ResourceFieldFilterText>(manager.ItemCount);
				int itemCount = manager.ItemCount;
				for (int i = 0; i < itemCount; i++) {
					int valueIndex = manager.ValueIndex(i);
					IResourceFieldStandardValue value;
					if (manager.ValueBuffer(valueIndex).TryGetValue(owner, out value)) {
						targetValues.Add(value.Id);
					} else {
						string text;
						if (manager.TextBuffer(valueIndex).TryGetValue(owner, out text)) {
							targetTextValues.Add(new ResourceFieldFilterText {
								FieldId = manager.Definitions[valueIndex].Id,
								Value = text
							});
						}
					}
				}
			}
		}

		/// <summary>
		/// Needs matching HasData on both sides and, with data, the same Definitions instance and
		/// equal filters on every field.
		/// </summary>
		internal bool DataEquals(ResourceFieldsFilterBuffer other) {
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

		internal bool HasData() {
			return manager != null && owner.RootDataBuffer.GetDataFlags(manager.DataFlag);
		}

	}
}
