/*
 * Stores one business object's rule for each resource field in two shared per-field buffers from
 * the manager, keyed by the owning buffer: a standard value in the value buffer and a rule type in
 * the rule buffer. GetValue combines them into a ResourceFieldValueRule, and SetValue splits one
 * back into its Value and Rule parts, updating each buffer separately. Initialize must run first.
 * The remaining members clear, clone, dispose, load and export entries for every field, and
 * DataMatches tests the stored rules against the plain values of a ResourceFieldCollectionBuffer.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;
using System;
using System.Diagnostics.CodeAnalysis;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers {

	internal struct ResourceFieldsRuleBuffer {

		BOCoreDataBuffer owner;
		IResourceFieldValueManager manager;

		internal BOCoreDataBuffer Owner {
			get { return owner; }
		}
		internal IResourceFieldValueManager Manager {
			get { return manager; }
		}

		/// <summary>
		/// A stored value takes precedence. Any rule kept beside it is not read, so the result
		/// carries the rule only when there is no value, and Empty when there is neither.
		/// </summary>
		internal ResourceFieldValueRule GetValue(int fieldIndex) {
			IResourceFieldStandardValue value;
			if (manager.ValueBuffer(fieldIndex).TryGetValue(owner, out value)) {
				return new ResourceFieldValueRule(value);
			}
			ResourceFieldRuleType rule;
			if (manager.RuleBuffer(fieldIndex).TryGetValue(owner, out rule)) {
				return new ResourceFieldValueRule(rule);
			}
			return ResourceFieldValueRule.Empty;
		}
		/// <summary>
		/// The value part changes only when SetReferenceField reports a change: null removes the
		/// entry, an existing slot is overwritten, and otherwise a new entry is added.
		/// </summary>
		internal void SetValue(int fieldIndex, ResourceFieldValueRule value) {
			var values = manager.ValueBuffer(fieldIndex);
			int valueIndex = values.IndexOfKey(owner);
			var current = valueIndex < 0 ? null : values.GetAt(valueIndex).Value;
			if (owner.SetReferenceField(ref current, value.Value)) {
				if (value.Value == null) {
					values.RemoveAt(valueIndex);
				} else if (valueIndex >= 0) {
					values.SetValueAt(valueIndex, value.Value);
				} else {
					values.Add(owner, value.Value);
				}
			}
			// The rule part is handled independently, with None standing for no rule entry. For
			// example, a stored rule that is changed to None is removed, and a field without a
			// rule entry gets a new one for any other type.
			var rules = manager.RuleBuffer(fieldIndex);
			int ruleIndex = rules.IndexOfKey(owner);
			var currentRule = ruleIndex < 0 ? ResourceFieldRuleType.None : rules.GetAt(ruleIndex).Value;
			if (value.Rule != currentRule) {
				if (value.Rule == ResourceFieldRuleType.None) {
					rules.RemoveAt(ruleIndex);
				} else if (ruleIndex >= 0) {
					rules.SetValueAt(ruleIndex, value.Rule);
				} else {
					rules.Add(owner, value.Rule);
				}
			}
		}

		/// <summary>
		/// A rule entry is removed only for fields that had no value entry to remove.
		/// </summary>
		internal void Clear() {
			int itemCount = manager.ItemCount;
			for (int i = 0; i < itemCount; i++) {
				IResourceFieldStandardValue oldValue;
				if (manager.ValueBuffer(i).Remove(owner, out oldValue)) {
					owner.SetReferenceField(ref oldValue, null);
				} else {
					manager.RuleBuffer(i).Remove(owner);
				}
			}
		}

		internal void CopyTo(ref ResourceFieldsRuleBuffer target) {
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
		/// Clones a rule entry only for fields without a value entry, then switches owner, so it
		/// must run while owner still names the source.
		/// </summary>
		internal void InitializeClone(BOCoreDataBuffer newOwner) {
			int itemCount = manager.ItemCount;
			for (int i = 0; i < itemCount; i++) {
				var values = manager.ValueBuffer(i);
				IResourceFieldStandardValue value;
				if (values.TryGetValue(owner, out value)) {
					values.Add(newOwner, value);
				} else {
					var rules = manager.RuleBuffer(i);
					ResourceFieldRuleType rule;
					if (rules.TryGetValue(owner, out rule)) {
						rules.Add(newOwner, rule);
					}
				}
			}
			owner = newOwner;
		}

		/// <summary>
		/// A null owner means the buffer is already disposed and nothing is removed.
		/// </summary>
		internal void Dispose() {
			if (owner != null) {
				int itemCount = manager.ItemCount;
				for (int i = 0; i < itemCount; i++) {
					if (!manager.ValueBuffer(i).Remove(owner)) {
						manager.RuleBuffer(i).Remove(owner);
					}
				}
				owner = null;
			}
		}

		/// <summary>
		/// Wraps each definition's DefaultValue as a value rule and stores it at the field's
		/// Position.
		/// </summary>
		internal void InitializeDefaults() {
			foreach (var field in manager.Definitions.ItemsCore()) {
				SetValue(field.Position, new ResourceFieldValueRule(field.DefaultValue));
			}
		}

		/// <summary>
		/// A null filter applies provider defaults to all fields; otherwise only the definitions
		/// accepted by the filter are set.
		/// </summary>
		internal void InitializeDefaults(IResourceFieldDefaultValueProvider provider, Func<IResourceFieldDefinition, bool> filter = null) {
			int itemCount = manager.ItemCount;
			for (int i = 0; i < itemCount; i++) {
				if (filter == null || filter(manager.Definitions[i])) {
					SetValue(i, new ResourceFieldValueRule(provider.GetDefaultResourceFieldValue(i)));
				}
			}
		}

		internal void UpdateContent(DataContainer<EntityId> sourceValues, DataContainer<ResourceFieldRuleData> sourceRules) {
			UpdateContent(sourceValues, sourceRules, manager.DataFlag);
		}
		/// <summary>
		/// Runs only when the flags overlap DataFlag. After clearing, ids resolve to values stored
		/// at their parent field's Position, then rule records are located by FieldId through
		/// Definitions.Find and applied.
		/// </summary>
		internal void UpdateContent(DataContainer<EntityId> sourceValues, DataContainer<ResourceFieldRuleData> sourceRules, CoreDataFlags dataFlags) {
			if ((dataFlags & manager.DataFlag) != CoreDataFlags.None) {
				Clear();
				foreach (var id in sourceValues) {
					var value = manager.ResolveValue(id);
					SetValue(value.Parent.Position, new ResourceFieldValueRule(value));
				}
				foreach (var ruleValue in sourceRules) {
					SetValue(Optional.Value(manager.Definitions.Find(ruleValue.FieldId)).Position, new ResourceFieldValueRule(ruleValue.Value));
				}
			}
		}

		internal void PushContent(ref DataContainer<EntityId> targetValues, ref DataContainer<ResourceFieldRuleData> targetRules) {
			PushContent(ref targetValues, ref targetRules, manager.DataFlag);
		}
		/// <summary>
		/// Each field exports its value id when it has one, or else its rule type paired with the
		/// field definition's Id.
		/// </summary>
		internal void PushContent(ref DataContainer<EntityId> targetValues, ref DataContainer<ResourceFieldRuleData> targetRules, CoreDataFlags dataFlags) {
			if ((dataFlags & manager.DataFlag) != CoreDataFlags.None) {
				// targetValues and targetRules are both recreated.
				targetValues = new DataContainer<EntityId>(manager.ItemCount);
				targetRules = new DataContainer<ResourceFieldRuleData>(manager.ItemCount);
				int itemCount = manager.ItemCount;
				for (int i = 0; i < itemCount; i++) {
					int valueIndex = manager.ValueIndex(i);
					IResourceFieldStandardValue value;
					if (manager.ValueBuffer(valueIndex).TryGetValue(owner, out value)) {
						targetValues.Add(value.Id);
					} else {
						ResourceFieldRuleType ruleType;
						if (manager.RuleBuffer(valueIndex).TryGetValue(owner, out ruleType)) {
							targetRules.Add(new ResourceFieldRuleData(manager.Definitions[valueIndex].Id, ruleType));
						}
					}
				}
			}
		}

		/// <summary>
		/// Equal when neither side has data, or when both share the Definitions instance and return
		/// equal rules for every field.
		/// </summary>
		internal bool DataEquals(ResourceFieldsRuleBuffer other) {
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
		/// <summary>
		/// Like DataEquals, but each field's rule is tested with Matches against the other buffer's
		/// plain value instead of with equality.
		/// </summary>
		internal bool DataMatches(ResourceFieldCollectionBuffer other) {
			if (HasData() != other.HasData()) {
				return false;
			}
			if (HasData()) {
				if (this.manager.Definitions != other.Manager.Definitions) {
					return false;
				}
				int itemCount = this.manager.ItemCount;
				for (int i = 0; i < itemCount; i++) {
					if (!this.GetValue(i).Matches(other.GetValue(i))) {
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// True only when a manager is set and the root data buffer reports this manager's
		/// DataFlag.
		/// </summary>
		internal bool HasData() {
			return manager != null && owner.RootDataBuffer.GetDataFlags(manager.DataFlag);
		}

	}
}
