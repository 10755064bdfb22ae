/*
 * Holds the DOE Form 4620 line-item settings of an entity: one chosen resource field and, for each
 * DOEForm4620LineItem, an optional standard value of that field. Public accessors go through
 * shared property descriptors. Those descriptors read and write the data buffer, empty the values
 * whenever the field changes, and reject values from any other field. UpdateContent loads the
 * buffer from a DOEForm4620InfoData object and PushContent writes it back. UpdateModificationFlags
 * compares the buffer with the edit context's original copy. RestoreDefaults calls EnsureIsEditing
 * first and then resets both the field and the values.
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
	/// Entity model for DOE Form 4620 settings.
	/// </summary>
	[BODescriptorType(typeof(Descriptor))]
	[BMRedirectParent]
	public abstract class DOEForm4620Info : BusinessEntity<DOEForm4620InfoData, DOEForm4620InfoDataBuffer, BOEditContext<DOEForm4620InfoDataBuffer>>, IParentContent, INotifyChanged {
		/// <summary>
		/// Empty, so GetValidationRules reports no entity-level rules; the only check on values is
		/// in LineItemValueProperty.EnsureValidValue.
		/// </summary>
		private static readonly BOValidationRule[] rules = new BOValidationRule[] {
		};

		private protected DOEForm4620Info() {
		}

		sealed class Descriptor : BODescriptor {
			/// <summary>
			/// Matches the exact LineItemField id first, then any id with the LineItemValue base
			/// and an int index; every other id falls back to the base lookup.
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
			/// <summary> Manages descriptors for native properties. </summary>
			protected Properties() {
			}

			/// <summary>
			/// Property descriptor for the field used for line items.
			/// </summary>
			public sealed class LineItemFieldProperty : BOReferencePropertyDescriptor<DOEForm4620Info, ResourceFieldDefinition> {
				private static readonly LineItemFieldProperty sharedDescriptor = new LineItemFieldProperty();
				private LineItemFieldProperty() : base(PropertyIds.LineItemField) { }
				///<summary> Gets the shared descriptor for the LineItemField property. </summary>
				public static LineItemFieldProperty GetDescriptor() => sharedDescriptor;
				protected override BOPropertyValue<ResourceFieldDefinition> CoreGetValue(DOEForm4620Info component) => component.dataBuffer.LineItemField;
				/// <summary>
				/// Changing the field empties every line item value, because values picked from the
				/// old field would fail EnsureValidValue against the new one. For example,
				/// switching from field A to field B drops all of A's values.
				/// </summary>
				protected override void CoreSetValue(DOEForm4620Info component, BOPropertyValue<ResourceFieldDefinition> value) {
					component.dataBuffer.LineItemField = value.Value;
					component.dataBuffer.LineItemValues.Clear();
				}
			}
			/// <summary>
			/// Property descriptor for each line item field value.
			/// </summary>
			public sealed class LineItemValueProperty : BOReferencePropertyDescriptor<DOEForm4620Info, ResourceFieldStandardValue> {
				public static readonly BOCorePropertyId BaseId = PropertyIds.LineItemValue;
				/// <summary>
				/// One descriptor per entry of DOEForm4620LineItem.Items, built once in Items
				/// order; each gets the LineItemValue id indexed by that item's Index.
				/// </summary>
				private static readonly LineItemValueProperty[] sharedDescriptors = System.Linq.Enumerable.ToArray(DOEForm4620LineItem.Items.Select(item => new LineItemValueProperty(item)));

				public static LineItemValueProperty GetDescriptor(DOEForm4620LineItem item) => sharedDescriptors[(int)item.Type];

				/// <summary>
				/// Only ids built from BaseId with an int index match, and that index selects the
				/// shared descriptor directly: index 2 returns sharedDescriptors[2].
				/// </summary>
				internal static bool TryGetDescriptor(BOPropertyId propertyId, out IBOPropertyDescriptor value) {
					if (propertyId.Base == BaseId && propertyId.HasIndexOfType<int>()) {
						value = sharedDescriptors[propertyId.GetIndexOfType<int>()];
						return true;
					}
					value = null;
					return false;
				}

				private LineItemValueProperty(DOEForm4620LineItem item) : base(BaseId.Indexed(item.Index)) {
				}
				/// <summary>
				/// Gets the descriptor's type index.
				/// </summary>
				public int Index => this.Id.GetIndexOfType<int>();
				/// <summary>
				/// Gets the line item corresponding to this descriptor.
				/// </summary>
				public DOEForm4620LineItem Item => DOEForm4620LineItem.Items[Index];

				/// <summary>
				/// Reads the buffer slot at this descriptor's Index and wraps it as a property
				/// value.
				/// </summary>
				protected override BOPropertyValue<ResourceFieldStandardValue> CoreGetValue(DOEForm4620Info component) => BOPropertyValue.ToPropertyValue(component.dataBuffer.LineItemValues.GetValue(Index));
				protected override void CoreSetValue(DOEForm4620Info component, BOPropertyValue<ResourceFieldStandardValue> value) => component.dataBuffer.LineItemValues.SetValue(Index, value.Value);
				/// <summary>
				/// Base checks run first. A non-empty value must then belong to the currently
				/// chosen field: a value whose Parent is field A passes while LineItemField is A
				/// and is rejected with InvalidValue_NotInList otherwise. An empty value skips the
				/// membership test.
				/// </summary>
				protected override void EnsureValidValue(DOEForm4620Info component, BOPropertyValue<ResourceFieldStandardValue> value) {
					base.EnsureValidValue(component, value);
					if (value.HasValue && value.Value.Parent != component.dataBuffer.LineItemField) {
						throw new BOPropertyException(component, this, BOPropertyExceptionMessage.InvalidValue_NotInList);
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the field used for line items.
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
		/// Provides access to the parent DOE Form 4620 info's line item values.
		/// </summary>
		[System.Diagnostics.DebuggerDisplay("Count = {Count}")]
		public sealed class LineItemValueCollection {
			/// <summary>
			/// Holds only the parent; every member reads the parent's current buffer, so the view
			/// follows later content reloads.
			/// </summary>
			internal LineItemValueCollection(DOEForm4620Info parent) {
				Parent = parent;
			}

			public DOEForm4620Info Parent { get; }

			private DOEForm4620InfoDataBuffer dataBuffer => Parent.dataBuffer;

			/// <summary>
			/// Returned by reference so the buffer's own collection field is accessed in place.
			/// </summary>
			private ref DOEForm4620InfoDataBuffer.LineItemValueCollection values => ref dataBuffer.LineItemValues;

			/// <summary>
			/// Reports read-only while no field is chosen.
			/// </summary>
			public bool IsReadOnly() => dataBuffer.LineItemField == null;
			/// <summary>
			/// The count is read inside the parent's accessible scope.
			/// </summary>
			public int Count { get { using (Parent.OpenAccessibleScope()) { return values.Count; } } }
			/// <summary>
			/// Both get and set go through the item's shared descriptor, so writes here get the
			/// same EnsureValidValue check as any other property write.
			/// </summary>
			public ResourceFieldStandardValue this[DOEForm4620LineItem item] { get => Properties.LineItemValueProperty.GetDescriptor(item).GetValue(Parent); set => Properties.LineItemValueProperty.GetDescriptor(item).SetValue(Parent, value); }
		}

		///<summary> Event raised when a high-level property value changes. </summary>
		public event EventHandler Changed;
		protected override void OnChanged() {
			base.OnChanged();
			// Raised through SafeInvoke, after the base change handling has run.
			Changed?.SafeInvoke(this);
		}

		protected override void OnPreInitialize() {
			base.OnPreInitialize();
			// Created before content is loaded, so LineItemValues is available once initialization
			// begins.
			this.LineItemValues = new LineItemValueCollection(this);
		}

		/// <summary>
		/// No extra setup for a new entity.
		/// </summary>
		protected override void OnInitializeNew() {
		}

		protected override void UpdateContent(DOEForm4620InfoData source) {
			// A missing id gives a null field. Otherwise the id is resolved through the library's
			// ResourceFieldDefinition manager, and then the values are loaded from the same
			// source.
			dataBuffer.LineItemField = source.LineItemFieldId.HasValue ? LibraryEntityManager.ResourceFieldDefinition.Resolve(source.LineItemFieldId.Value) : null;
			dataBuffer.LineItemValues.UpdateContent(source);
		}

		protected override void PushContent(DOEForm4620InfoData target) {
			// A null field is stored as a null id, the reverse of UpdateContent.
			target.LineItemFieldId = dataBuffer.LineItemField?.Id;
			dataBuffer.LineItemValues.PushContent(target);
		}

		/// <summary>
		/// Master data counts as unchanged only when both the field and the whole value collection
		/// are equal.
		/// </summary>
		static bool MasterDataEquals(DOEForm4620InfoDataBuffer x, DOEForm4620InfoDataBuffer y) => x.LineItemField == y.LineItemField && x.LineItemValues.Equals(y.LineItemValues);

		protected override void UpdateModificationFlags() {
			// Sets the Master flag when the current buffer differs from the original buffer held
			// by the edit context.
			this.editContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(this.dataBuffer, this.editContext.OriginalDataBuffer));
		}

		protected override BOValidationRule[] GetValidationRules() => rules;

		///<summary>
		///Restores the default settings of the model.
		///Derived types may also define their own settings to restore as needed.
		///</summary>
		public void RestoreDefaults() {
			// EnsureIsEditing is called first. Then defaults are applied, rules are invalidated
			// and ContentChanged runs, in that order, so validation sees the reset data.
			using (this.OpenSynchronizationScope()) {
				EnsureIsEditing();

				this.ApplyDefaults();
				this.InvalidateRules();
				this.ContentChanged();
			}
		}

		/// <summary>
		/// Overrides that add their own resets should keep the base call so the field and the
		/// values are cleared together.
		/// </summary>
		protected virtual void ApplyDefaults() {
			dataBuffer.LineItemField = null;
			dataBuffer.LineItemValues.Clear();
		}
	}
}
