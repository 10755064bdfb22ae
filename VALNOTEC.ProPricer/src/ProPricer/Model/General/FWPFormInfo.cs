/*
 * Holds the line-item settings shared by FWP forms: a chosen resource field and, for each
 * FWPFormLineItem, an optional standard value of that field. Derived types add settings kept in an
 * XML payload. Public accessors go through shared descriptors that read and write the typed data
 * buffer, empty the values when the field changes and reject values from other fields. The sealed
 * UpdateContent and PushContent move the field and values between FWPFormInfoData and the buffer,
 * then pass the Data XML through the abstract FWPFormInfoSettings overloads. Derived types decide
 * modification through IsDataModified. RestoreDefaults resets the parts chosen by Defaults flags.
 */
using System;
using System.Linq;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model.General {
	/// <summary>
	/// Defines the common configurable settings for FWP forms.
	/// </summary>
	[BMRedirectParent]
	public abstract class FWPFormInfo : BusinessEntity<FWPFormInfoData>, IParentContent, INotifyChanged {
		/// <summary>
		/// Empty; the only check on values is in LineItemValueProperty.EnsureValidValue.
		/// </summary>
		private static readonly BOValidationRule[] rules = new BOValidationRule[] {
		};

		/// <summary>
		/// Derived types read their own settings here; it runs after the field and values are
		/// already in the buffer.
		/// </summary>
		private protected abstract void UpdateContent(FWPFormInfoSettings source);
		/// <summary>
		/// Derived types fill the given settings here; the result is serialized into the target's
		/// Data.
		/// </summary>
		private protected abstract void PushContent(FWPFormInfoSettings target);

		private protected FWPFormInfo() {
		}

		/// <summary>
		/// Alone decides the Master modification flag; this class does no buffer comparison of its
		/// own.
		/// </summary>
		protected abstract bool IsDataModified();

		///<summary> Manages descriptors for native entity properties. </summary>
		internal abstract new class Descriptor : BODescriptor {
			///<summary> Manages descriptors for native entity properties. </summary>
			protected Descriptor() {
			}

			/// <summary>
			/// Matches the exact LineItemField id first, then any LineItemValue id with an int
			/// index; every other id falls back to the base lookup.
			/// </summary>
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId) {
				if (propertyId == PropertyIds.LineItemField) {
					return Properties.LineItemFieldProperty.GetDescriptor();
				}
				else if (Properties.LineItemValueProperty.TryGetDescriptor(propertyId, out var value)) {
					return value;
				}
				else {
					return base.GetPropertyDescriptor(propertyId);
				}
			}
		}

		///<summary> Manages descriptors for native entity properties. </summary>
		public new abstract class Properties : BusinessObject.Properties {
			private protected Properties() {
			}

			/// <summary>
			/// Property descriptor for the field used to filter line items.
			/// </summary>
			public sealed class LineItemFieldProperty : BOReferencePropertyDescriptor<FWPFormInfo, ResourceFieldDefinition> {
				private static readonly LineItemFieldProperty sharedDescriptor = new LineItemFieldProperty();
				private LineItemFieldProperty() : base(PropertyIds.LineItemField) { }
				///<summary> Gets the shared descriptor for the LineItemField property. </summary>
				public static LineItemFieldProperty GetDescriptor() => sharedDescriptor;
				protected override BOPropertyValue<ResourceFieldDefinition> CoreGetValue(FWPFormInfo component) => component.DataBuffer.LineItemField;
				/// <summary>
				/// Changing the field empties every line item value, since values picked from the
				/// old field would fail EnsureValidValue against the new one.
				/// </summary>
				protected override void CoreSetValue(FWPFormInfo component, BOPropertyValue<ResourceFieldDefinition> value) {
					component.DataBuffer.LineItemField = value.Value;
					component.DataBuffer.LineItemValues.Clear();
				}
			}
			/// <summary>
			/// Property descriptor for each line item field value.
			/// </summary>
			public sealed class LineItemValueProperty : BOReferencePropertyDescriptor<FWPFormInfo, ResourceFieldStandardValue> {
				public static readonly BOCorePropertyId BaseId = PropertyIds.LineItemValue;
				/// <summary>
				/// One descriptor per entry of FWPFormLineItem.Items, built once in Items order,
				/// each with the LineItemValue id indexed by the item's Index.
				/// </summary>
				private static readonly LineItemValueProperty[] sharedDescriptors = System.Linq.Enumerable.ToArray(FWPFormLineItem.Items.Select(item => new LineItemValueProperty(item)));

				/// <summary>
				/// Indexed by item.Index, the same index built into each descriptor's id.
				/// </summary>
				public static LineItemValueProperty GetDescriptor(FWPFormLineItem item) => sharedDescriptors[item.Index];

				internal static bool TryGetDescriptor(BOPropertyId propertyId, out IBOPropertyDescriptor value) {
					// TryGetIndex both tests for an int index and reads it. An id with the
					// LineItemValue base but no int index returns false.
					if (propertyId.Base == BaseId && propertyId.TryGetIndex<int>(out int lineItemIndex)) {
						value = sharedDescriptors[lineItemIndex];
						return true;
					}
					value = null;
					return false;
				}

				private LineItemValueProperty(FWPFormLineItem item) : base(BaseId.Indexed(item.Index)) {
				}
				/// <summary>
				/// Gets the descriptor's type index.
				/// </summary>
				public int Index => this.Id.GetIndexOfType<int>();
				/// <summary>
				/// Gets the line item corresponding to this descriptor.
				/// </summary>
				public FWPFormLineItem Item => FWPFormLineItem.Items[Index];

				/// <summary>
				/// Reads the buffer slot at this descriptor's Index and wraps it as a property
				/// value.
				/// </summary>
				protected override BOPropertyValue<ResourceFieldStandardValue> CoreGetValue(FWPFormInfo component) => BOPropertyValue.ToPropertyValue(component.DataBuffer.LineItemValues.GetValue(Index));
				protected override void CoreSetValue(FWPFormInfo component, BOPropertyValue<ResourceFieldStandardValue> value) => component.DataBuffer.LineItemValues.SetValue(Index, value.Value);
				/// <summary>
				/// After the base checks, a non-empty value must have the current LineItemField as
				/// its Parent. A value from field A is rejected with InvalidValue_NotInList while
				/// field B is chosen. An empty value skips this test.
				/// </summary>
				protected override void EnsureValidValue(FWPFormInfo component, BOPropertyValue<ResourceFieldStandardValue> value) {
					base.EnsureValidValue(component, value);
					if (value.HasValue && value.Value.Parent != component.DataBuffer.LineItemField) {
						throw new BOPropertyException(component, this, BOPropertyExceptionMessage.InvalidValue_NotInList);
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the field used to filter line items.
		/// </summary>
		public ResourceFieldDefinition LineItemField {
			get => Properties.LineItemFieldProperty.GetDescriptor().GetValue(this);
			set => Properties.LineItemFieldProperty.GetDescriptor().SetValue(this, value);
		}

		/// <summary>
		/// Provides access to the form info's line item values.
		/// </summary>
		public LineItemValueCollection LineItemValues { get; private set; }

		/// <summary>
		/// Internal data buffer.
		/// </summary>
		internal new FWPFormInfoDataBuffer DataBuffer => (FWPFormInfoDataBuffer)base.DataBuffer;

		/// <summary>
		/// Provides access to the parent FWP Form info's line item values.
		/// </summary>
		[System.Diagnostics.DebuggerDisplay("Count = {Count}")]
		public sealed class LineItemValueCollection {
			/// <summary>
			/// Holds only the parent; each member reads the parent's current DataBuffer, so the
			/// view follows later reloads.
			/// </summary>
			internal LineItemValueCollection(FWPFormInfo parent) {
				Parent = parent;
			}

			public FWPFormInfo Parent { get; }

			private FWPFormInfoDataBuffer dataBuffer => Parent.DataBuffer;

			/// <summary>
			/// Returned by reference so the buffer's own collection field is accessed in place.
			/// </summary>
			private ref FWPFormInfoDataBuffer.LineItemValueCollection values => ref dataBuffer.LineItemValues;

			/// <summary>
			/// Reports read-only while no field is chosen.
			/// </summary>
			public bool IsReadOnly() => dataBuffer.LineItemField == null;
			/// <summary>
			/// The count is read inside the parent's accessible scope.
			/// </summary>
			public int Count { get { using (Parent.OpenAccessibleScope()) { return values.Count; } } }
			/// <summary>
			/// Writes go through the item's shared descriptor and so get the same EnsureValidValue
			/// check as other property writes.
			/// </summary>
			public ResourceFieldStandardValue this[FWPFormLineItem item] { get => Properties.LineItemValueProperty.GetDescriptor(item).GetValue(Parent); set => Properties.LineItemValueProperty.GetDescriptor(item).SetValue(Parent, value); }
		}

		///<summary> Event raised when a high-level property value changes. </summary>
		public event EventHandler Changed;
		protected override void OnChanged() {
			base.OnChanged();
			// Raised through SafeInvoke, after the base change handling.
			Changed?.SafeInvoke(this);
		}

		protected override void OnPreInitialize() {
			base.OnPreInitialize();
			// Created before content is loaded, so LineItemValues is available once initialization
			// begins.
			this.LineItemValues = new LineItemValueCollection(this);
		}

		/// <summary>
		/// Sealed and empty, so derived types cannot add new-entity setup through this override.
		/// </summary>
		protected sealed override void OnInitializeNew() {
		}

		/// <summary>
		/// Sealed so the load order is fixed: field first, then values, then the derived settings
		/// parsed from source.Data.
		/// </summary>
		protected sealed override void UpdateContent(FWPFormInfoData source) {
			var buffer = this.DataBuffer;

			// A missing id gives a null field; otherwise it is resolved through the library's
			// ResourceFieldDefinition manager.
			buffer.LineItemField  = source.LineItemFieldId.HasValue ? LibraryEntityManager.ResourceFieldDefinition.Resolve(source.LineItemFieldId.Value) : null;
			buffer.LineItemValues.UpdateContent(source);
			this.UpdateContent(new FWPFormInfoSettings(source.Data));
		}

		protected sealed override void PushContent(FWPFormInfoData target) {
			var buffer = DataBuffer;

			// A null field is written as a null id, the reverse of UpdateContent.
			target.LineItemFieldId = buffer.LineItemField?.Id;
			buffer.LineItemValues.PushContent(target);

			// Settings start from null data and hold only what the derived PushContent writes.
			// Their XML replaces target.Data as a whole.
			var settings = new FWPFormInfoSettings(null);
			PushContent(settings);
			target.Data = settings.ToXml();
		}

		protected sealed override void UpdateModificationFlags() {
			// The Master flag follows IsDataModified alone.
			this.EditContext.SetModificationFlags(CoreDataFlags.Master, IsDataModified());
		}

		protected override BOValidationRule[] GetValidationRules() => rules;

		/// <summary>
		/// Bits start at 1 &lt;&lt; 1, so Info is 2, LineItemInfo 4, Milestones 8 and
		/// ReportingRequirements 16, and All is 30; no member has the value 1.
		/// </summary>
		[Flags]
		public enum Defaults {
			Info = 1 << 1,
			LineItemInfo = 1 << 2,
			Milestones = 1 << 3,
			ReportingRequirements = 1 << 4,
			All = Info | LineItemInfo | Milestones | ReportingRequirements,
		}

		/// <summary>
		/// Uses All when no options are given. EnsureIsEditing runs first, then the chosen defaults
		/// are applied, rules are invalidated and ContentChanged is called, in that order.
		/// </summary>
		public void RestoreDefaults(Defaults options = Defaults.All) {
			using (this.OpenSynchronizationScope()) {
				EnsureIsEditing();

				this.ApplyDefaults(options);
				this.InvalidateRules();
				this.ContentChanged();
			}
		}

		protected virtual void ApplyDefaults(Defaults options) {
			// This base version resets the field and values only when LineItemInfo is set. For
			// example, Info | Milestones (10) leaves them unchanged. Other flags have no effect in
			// this method.
			if (options.HasFlag(Defaults.LineItemInfo)) {
				DataBuffer.LineItemField = null;
				DataBuffer.LineItemValues.Clear();
			}
		}
	}
}
