/*
 * Models one workflow step of a proposal. It holds a name, a description, the Notify, AutoLock and
 * RequireSignature flags, a step type, and two child collections for roles and notifications. Each
 * property is read and written through a shared descriptor singleton that reaches into the step's
 * data buffer, and the public properties call those descriptors. UpdateContent and PushContent
 * copy data between the transfer object and the buffer one section at a time: the Master flag
 * covers type and flags, Detail1 covers roles, and Detail2 covers notifications. Predefined steps
 * keep their name, description and Notify fixed, cannot be deleted and skip the unique-name check.
 */
#region Using directives

using System;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Security;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;

#endregion

namespace VALNOTEC.ProPricer.Model {
	[BODescriptorType(typeof(Descriptor))]
	public sealed class WorkflowStep
		: UniqueNamedEntity<Proposal, WorkflowStepCollection, WorkflowStep, WorkflowStepData,
				 WorkflowStepDataBuffer, BOEditContext<WorkflowStepDataBuffer>>.BMObject, IStandardObject {

		#region Local data flags

		/// <summary>
		/// Maps the roles detail to Detail1 and the notifications detail to Detail2, matching the
		/// flag checks in UpdateContent and PushContent; All combines the master section with both
		/// details.
		/// </summary>
		internal abstract class DataFlags : BusinessEntity.DataFlags {

			internal const CoreDataFlags Roles = CoreDataFlags.Detail1;
			internal const CoreDataFlags Notifications = CoreDataFlags.Detail2;

			internal const CoreDataFlags All = CoreDataFlags.Master | CoreDataFlags.Detail1 | CoreDataFlags.Detail2;
		}

		#endregion

		#region Descriptor

		private sealed class Descriptor : BODescriptor {

			#region Overrides

			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId) {
				// Resolves Name, Description, Notify and AutoLock to this class's descriptors; any
				// other id, RequireSignature among them, is handed to the base descriptor.
				if (propertyId == PropertyIds.Name)
					return Properties.NameProperty.GetDescriptor();
				else if (propertyId == PropertyIds.Description)
					return Properties.DescriptionProperty.GetDescriptor();
				else if (propertyId == PropertyIds.Notify)
					return Properties.NotifyProperty.GetDescriptor();
				else if (propertyId == PropertyIds.AutoLock)
					return Properties.AutoLockProperty.GetDescriptor();
				else
					return base.GetPropertyDescriptor(propertyId);
			}

			#endregion
		}

		#endregion

		#region Properties descriptors

		public abstract class Properties : BusinessObject.Properties {

			/// <summary>
			/// Descriptor for the <see cref="Name"/> property.
			/// </summary>
			public sealed class NameProperty : BONamePropertyDescriptor<WorkflowStep> {
				/// <summary>
				/// Created once per type; the private constructor leaves GetDescriptor as the only
				/// way to reach it.
				/// </summary>
				private static readonly NameProperty sharedDescriptor = new NameProperty();

				public static new NameProperty GetDescriptor() {
					return sharedDescriptor;
				}

				#region Constructors

				private NameProperty() {
				}

				#endregion

				#region Overrides

				/// <summary>
				/// The context-level answer is Dynamic(false), so the per-component override below
				/// decides for each step.
				/// </summary>
				protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) {
					return BOPropertyAttribute.Dynamic(false);
				}

				/// <summary>
				/// A predefined step's name is read-only; user-defined steps can be renamed.
				/// </summary>
				protected override bool CoreIsReadOnly(WorkflowStep component) {
					return component.type.IsPredefined();
				}

				/// <summary>
				/// Reads straight from the data buffer, so the value reflects pending edits and not
				/// the original data.
				/// </summary>
				protected override BOPropertyValue<string> CoreGetValue(WorkflowStep component) {
					return component.dataBuffer.Name;
				}

				protected override void CoreSetValue(WorkflowStep component, BOPropertyValue<string> value) {
					component.dataBuffer.Name = value.Value;
				}

				#endregion
			}

			/// <summary>
			/// Descriptor for the <see cref="Description"/> property.
			/// </summary>
			public sealed class DescriptionProperty : BODescriptionPropertyDescriptor<WorkflowStep> {
				private static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();

				public static new DescriptionProperty GetDescriptor() {
					return sharedDescriptor;
				}

				#region Constructors

				private DescriptionProperty() {
				}

				#endregion

				#region Overrides

				protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) {
					return BOPropertyAttribute.Dynamic(false);
				}

				/// <summary>
				/// Same rule as for the name: predefined steps keep their description.
				/// </summary>
				protected override bool CoreIsReadOnly(WorkflowStep component) {
					return component.type.IsPredefined();
				}

				protected override BOPropertyValue<string> CoreGetValue(WorkflowStep component) {
					return component.dataBuffer.Description;
				}

				protected override void CoreSetValue(WorkflowStep component, BOPropertyValue<string> value) {
					component.dataBuffer.Description = value.Value;
				}

				#endregion
			}

			/// <summary>
			/// Descriptor for the <see cref="Notify"/> property.
			/// </summary>
			public sealed class NotifyProperty : BOBooleanPropertyDescriptor<WorkflowStep> {
				private static readonly NotifyProperty sharedDescriptor = new NotifyProperty();

				public static new NotifyProperty GetDescriptor() {
					return sharedDescriptor;
				}

				#region Constructors

				/// <summary>
				/// The base descriptor is given PropertyIds.Notify, the same id the Descriptor
				/// lookup matches.
				/// </summary>
				private NotifyProperty()
					: base(PropertyIds.Notify) {
				}

				#endregion

				#region Overrides

				protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) {
					return BOPropertyAttribute.Dynamic(false);
				}

				protected override bool CoreIsReadOnly(WorkflowStep component) {
					// Predefined steps keep their Notify setting.
					return component.type.IsPredefined();
				}

				protected override BOPropertyValue<bool> CoreGetValue(WorkflowStep component) {
					return component.dataBuffer.Notify;
				}

				protected override void CoreSetValue(WorkflowStep component, BOPropertyValue<bool> value) {
					component.dataBuffer.Notify = value.Value;
				}

				#endregion
			}

			/// <summary>
			/// Descriptor for the <see cref="AutoLock"/> property.
			/// </summary>
			public sealed class AutoLockProperty : BOBooleanPropertyDescriptor<WorkflowStep> {
				private static readonly AutoLockProperty sharedDescriptor = new AutoLockProperty();

				public static new AutoLockProperty GetDescriptor() {
					return sharedDescriptor;
				}

				#region Constructors

				private AutoLockProperty()
					: base(PropertyIds.AutoLock) {
				}

				#endregion

				#region Overrides

				/// <summary>
				/// This descriptor has no read-only override, so this class does not lock AutoLock
				/// on predefined steps the way it locks Notify.
				/// </summary>
				protected override BOPropertyValue<bool> CoreGetValue(WorkflowStep component) {
					return component.dataBuffer.AutoLock;
				}

				protected override void CoreSetValue(WorkflowStep component, BOPropertyValue<bool> value) {
					component.dataBuffer.AutoLock = value.Value;
				}

				#endregion
			}

			/// <summary>
			/// Descriptor for the <see cref="RequireSignature"/> property.
			/// </summary>
			public sealed class RequireSignatureProperty : BOBooleanPropertyDescriptor<WorkflowStep> {
				private static readonly RequireSignatureProperty sharedDescriptor = new RequireSignatureProperty();

				public static new RequireSignatureProperty GetDescriptor() {
					return sharedDescriptor;
				}

				#region Constructors

				private RequireSignatureProperty()
					: base(PropertyIds.RequireSignature) {
				}

				#endregion

				#region Overrides

				/// <summary>
				/// RequireSignature is stored in the buffer and compared by MasterDataEquals like
				/// the other flags.
				/// </summary>
				protected override BOPropertyValue<bool> CoreGetValue(WorkflowStep component) {
					return component.dataBuffer.RequireSignature;
				}

				protected override void CoreSetValue(WorkflowStep component, BOPropertyValue<bool> value) {
					component.dataBuffer.RequireSignature = value.Value;
				}

				#endregion
			}
		}

		#endregion

		#region Validation rules

		/// <summary>
		/// Shared by every step: a name is required and must be unique, though IgnoreUniqueKeyRule
		/// lifts the uniqueness part for predefined steps.
		/// </summary>
		private static readonly BOValidationRule[] rules = new BOValidationRule[] {
			new BORequiredPropertyRule(Properties.NameProperty.GetDescriptor()),
			new BOUniqueNameRule(Properties.NameProperty.GetDescriptor()),
		};

		#endregion

		#region Local members

		/// <summary>
		/// Both collections are created in OnPreInitialize and released in DisposeChildContent;
		/// between those points the code reads them without null checks.
		/// </summary>
		private WorkflowStepRoleCollection roles;				// not null
		private WorkflowStepNotificationCollection notifications;    // not null

		/// <summary>
		/// Internal so that WorkflowStepCollection.ApplyDefaults can set the type on newly added
		/// steps; otherwise it comes from OnInitializeNew or UpdateContent.
		/// </summary>
		internal WorkflowStepType type;

		#endregion

		#region Constructors

		private WorkflowStep() {
		}

		#endregion

		#region ViewPart implementation

		protected override PermissionSet GetPermissionsCore() {
			// Combines the permissions inherited from the base with those granted for the
			// Proposal_WorkflowStepInfo target, as the step collection also does.
			return SecurityDescriptor.DerivePermissions(base.GetPermissionsCore(),
				ComponentContext.GetPermissions(SecurityTarget.Proposal_WorkflowStepInfo));
		}

		#endregion

		#region BusinessObject implementation

		protected override void OnInitializeNew() {
			base.OnInitializeNew();
			// A step created through the model is user-defined; other types arrive only through
			// UpdateContent or ApplyDefaults.
			type = WorkflowStepType.UserDefined;
		}

		protected sealed override void UpdateContent(WorkflowStepData source) {
			// The standard fields are copied first, and then each section only when its flag is
			// set. For example, a transfer object flagged only Detail1 refreshes the roles and
			// leaves type, flags and notifications untouched.
			BOStandardDataBuffer.UpdateContent(dataBuffer, source);

			if (source.dataFlags[CoreDataFlags.Master]) {
				type = source.Type;
				dataBuffer.Notify = source.Notify;
				dataBuffer.AutoLock = source.AutoLock;
				dataBuffer.RequireSignature = source.RequireSignature;
			}

			if (source.dataFlags[CoreDataFlags.Detail1]) {
				// Roles
				roles.UpdateContent(source.Roles);
			}

			if (source.dataFlags[CoreDataFlags.Detail2]) {
				// Notifications
				notifications.UpdateContent(source.Notifications);
			}
		}

		protected sealed override void PushContent(WorkflowStepData target) {
			// Mirrors UpdateContent: only sections whose flag is set on the target are written, so
			// an unflagged section keeps whatever the target already held.
			BOStandardDataBuffer.PushContent(dataBuffer, target);

			if (target.dataFlags[CoreDataFlags.Master]) {
				target.Type = type;
				target.Notify = dataBuffer.Notify;
				target.AutoLock = dataBuffer.AutoLock;
				target.RequireSignature = dataBuffer.RequireSignature;
			}

			if (target.dataFlags[CoreDataFlags.Detail1]) {
				// Roles
				target.Roles = roles.GetContent();
			}

			if (target.dataFlags[CoreDataFlags.Detail2]) {
				// Notifications
				target.Notifications = notifications.GetContent();
			}
		}

		protected override void UpdateModificationFlags() {
			// Only the Master flag is recomputed here, by comparing the current buffer with the
			// original; the detail flags are raised by OnChildCollectionEdited.
			editContext.SetModificationFlags(CoreDataFlags.Master,
				!MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));
		}

		protected override void OnChildCollectionEdited(BusinessObjectCollection sender, BOCollectionEditEventArgs e) {
			// An edit in the roles collection marks Detail1 as modified and an edit in the
			// notifications collection marks Detail2; these flags are only set to true here, never
			// cleared.
			if (sender == roles)
				editContext.SetModificationFlags(CoreDataFlags.Detail1, true);
			if (sender == notifications)
				editContext.SetModificationFlags(CoreDataFlags.Detail2, true);
		}

		protected override void OnChildCollectionChanged(BusinessObjectCollection sender,
				CoreCollectionChangedEventArgs e) {
			// The change is forwarded when the event names no item or the item is not in an edit;
			// an item still being edited does not trigger ContentChanged from here.
			if (e.Item == null || !((BusinessObject)e.Item).IsEditing())
				ContentChanged();
		}

		protected override bool IsDeletableCore() {
			// Only user-defined steps can be deleted, on top of whatever the base requires.
			return base.IsDeletableCore() && this.type.IsUserDefined();
		}

		internal override void EnsureCanDelete() {
			base.EnsureCanDelete();
			// Deletion is also refused once the proposal has workflow log entries, through the
			// collection's EnsureCanChange.
			parentCollection.EnsureCanChange();
		}

		protected override void DeleteChildContent(IUndoContext undoContext) {
			// Child collections are deleted within the same undo context before the base deletes
			// the step's own content.
			CoreComponent.DeleteChildContent(roles, undoContext);
			CoreComponent.DeleteChildContent(notifications, undoContext);
			base.DeleteChildContent(undoContext);
		}

		protected override void DisposeChildContent() {
			// Dispose takes the fields by reference, so the step's collection fields are passed in
			// for release before the base disposes its own content.
			CoreComponent.Dispose(ref roles);
			CoreComponent.Dispose(ref notifications);
			base.DisposeChildContent();
		}

		#endregion

		#region BMObject implementation

		protected override void OnPreInitialize() {
			base.OnPreInitialize();
			// The child collections are built after base pre-initialization and must exist before
			// UpdateContent, PushContent or the Roles and Notifications properties touch them.
			WorkflowStepRoleCollection.Initialize(ref roles, this);
			WorkflowStepNotificationCollection.Initialize(ref notifications, this);
		}

		protected override BOValidationRule[] GetValidationRules() {
			return rules;
		}

		protected override bool IgnoreUniqueKeyRule() {
			// Predefined steps are exempt from the unique-name check, so their name may match
			// another step's.
			return type.IsPredefined();
		}

		#endregion

		#region Exposed properties

		/// <summary>
		/// Gets or sets the name of the workflow step.
		/// </summary>
		public string Name {
			get { return Properties.NameProperty.GetDescriptor().GetValue(this); }
			set { Properties.NameProperty.GetDescriptor().SetValue(this, value); }
		}

		/// <summary>
		/// Gets or sets the description of the workflow step.
		/// </summary>
		public string Description {
			get { return Properties.DescriptionProperty.GetDescriptor().GetValue(this); }
			set { Properties.DescriptionProperty.GetDescriptor().SetValue(this, value); }
		}

		public bool Notify {
			get { return Properties.NotifyProperty.GetDescriptor().GetValue(this); }
			set { Properties.NotifyProperty.GetDescriptor().SetValue(this, value); }
		}

		public bool AutoLock {
			get { return Properties.AutoLockProperty.GetDescriptor().GetValue(this); }
			set { Properties.AutoLockProperty.GetDescriptor().SetValue(this, value); }
		}

		public bool RequireSignature {
			get { return Properties.RequireSignatureProperty.GetDescriptor().GetValue(this); }
			set { Properties.RequireSignatureProperty.GetDescriptor().SetValue(this, value); }
		}

		public WorkflowStepType Type {
			get { return type; }
		}

		public int Position {
			// Returns the item index that the ordered collection maintains; it changes when
			// CoreAddItem or UpdateOrder places the step.
			get { return index; }
		}

		/// <summary>
		/// Gets the workflow step roles.
		/// </summary>
		/// <value>
		/// The roles.
		/// </value>
		public WorkflowStepRoleCollection Roles {
			get {
				// The field is read inside an accessible scope, and the scope is disposed after
				// the value is returned.
				using (OpenAccessibleScope())
					return roles;
			}
		}

		/// <summary>
		/// Gets the workflow step notifications.
		/// </summary>
		/// <value>
		/// The notifications.
		/// </value>
		public WorkflowStepNotificationCollection Notifications {
			get {
				using (OpenAccessibleScope())
					return notifications;
			}
		}

		#endregion

		#region Auxiliary static code

		/// <summary>
		/// Compares the standard fields plus the three flags; the step type is not part of the
		/// comparison, so UpdateModificationFlags ignores it.
		/// </summary>
		private static bool MasterDataEquals(WorkflowStepDataBuffer x, WorkflowStepDataBuffer y) {
			return BOStandardDataBuffer.Equals(x, y)
				&& x.Notify == y.Notify && x.AutoLock == y.AutoLock && x.RequireSignature == y.RequireSignature;
		}

		#endregion
	}
}
