/*
 * Models a default workflow step. Its master data (name, description, auto-lock, signature) lives
 * in an edit buffer, its step type in a separate field, and the roles assigned to it in a child
 * collection. UpdateContent and PushContent move each part only when the data object's flag for it
 * is set: Master covers the buffer fields and the type, and Detail1 covers the roles. Predefined
 * steps keep their name and description read-only, are exempt from the unique-key rule and cannot
 * be deleted. The role collection is created in OnPreInitialize, and it is deleted and disposed
 * before the base's own child content.
 */
namespace VALNOTEC.ProPricer.Model
{
	using System;
	using System.ComponentModel;
	using VALNOTEC.Core;
	using VALNOTEC.ProPricer.Data;
	using VALNOTEC.ProPricer.Data.Core;
	using VALNOTEC.ProPricer.Data.Core.DTO;
	using VALNOTEC.ProPricer.General;
	using VALNOTEC.ProPricer.Model.Core;
	using VALNOTEC.ProPricer.Model.Core.DataBuffers;
	using VALNOTEC.ProPricer.Model.Core.EditContexts;
	using VALNOTEC.ProPricer.Model.Core.EntityModels;
	using VALNOTEC.ProPricer.Model.General;
	using VALNOTEC.ProPricer.Model.General.Rules;

	[BODescriptorType(typeof(Descriptor))]
	[BOBaseModelType(typeof(BOBaseModel.List))]
	[BMCollectionIsLockable(false)]
	[BMDefaultDataFlags(CoreDataFlags.Master | CoreDataFlags.Detail1)]
	public sealed class DefaultWorkflowStep : UniqueNamedEntity<ProposalDefaults, DefaultWorkflowStepCollection, DefaultWorkflowStep, DefaultWorkflowStepData, DefaultWorkflowStepDataBuffer, BOEditContext<DefaultWorkflowStepDataBuffer>>.BMObject, IStandardObject
	{
		private DefaultWorkflowStep() { }

		private DefaultWorkflowStepRoleCollection roles;
		/// <summary>
		/// Kept outside the buffer: a new step gets UserDefined in OnInitializeNew, and a loaded
		/// step takes the value from its Master data. MasterDataEquals does not compare it.
		/// </summary>
		internal new WorkflowStepType type;

		protected override void OnInitializeNew()
		{
			base.OnInitializeNew();

			this.type = WorkflowStepType.UserDefined;
		}

		protected sealed override void UpdateContent(DefaultWorkflowStepData source)
		{
			BOStandardDataBuffer.UpdateContent(dataBuffer, source);

			// Without the Master flag the type and both booleans keep their current values, so a
			// load of the roles alone leaves them untouched.
			if (source.dataFlags[CoreDataFlags.Master])
			{
				this.type = source.Type;

				dataBuffer.AutoLock = source.AutoLock;
				dataBuffer.RequireSignature = source.RequireSignature;
			}

			if (source.dataFlags[CoreDataFlags.Detail1])
			{
				// Relies on the collection having been created in OnPreInitialize.
				roles.UpdateContent(source.Roles);
			}
		}

		protected sealed override void PushContent(DefaultWorkflowStepData target)
		{
			BOStandardDataBuffer.PushContent(dataBuffer, target);

			if (target.dataFlags[CoreDataFlags.Master])
			{
				target.Type = this.type;

				target.AutoLock = dataBuffer.AutoLock;
				target.RequireSignature = dataBuffer.RequireSignature;
			}

			if (target.dataFlags[CoreDataFlags.Detail1])
			{
				// Roles are written to the data object only when Detail1 is requested, so a
				// Master-only save leaves the target's roles unset.
				target.Roles = roles.GetContent();
			}
		}

		protected override void UpdateModificationFlags()
		{
			// Only Master is derived by comparing buffers. Role changes live in the child
			// collection rather than the buffer, so Detail1 is raised by OnChildCollectionEdited
			// instead.
			editContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));
		}

		protected override void OnChildCollectionEdited(BusinessObjectCollection sender, BOCollectionEditEventArgs e)
		{
			// Edits to any other child collection do not mark the roles as modified.
			if (sender == roles)
				editContext.SetModificationFlags(CoreDataFlags.Detail1, true);
		}

		protected override void OnChildCollectionChanged(BusinessObjectCollection sender, CoreCollectionChangedEventArgs e)
		{
			// ContentChanged is raised when the event carries no item, or when the item is not
			// being edited. A change on an item that is still mid-edit is skipped here.
			if (e.Item == null || !((BusinessObject)e.Item).IsEditing())
				ContentChanged();
		}

		protected override bool IsDeletableCore()
		{
			// Only user-defined steps can be deleted; a predefined step is refused even when the
			// base check allows it.
			return base.IsDeletableCore() && this.type.IsUserDefined();
		}

		protected override void DeleteChildContent(IUndoContext undoContext)
		{
			// The roles are deleted before the base content, inside the same undo context, so an
			// undo can restore both.
			CoreComponent.DeleteChildContent(roles, undoContext);

			base.DeleteChildContent(undoContext);
		}

		protected override void DisposeChildContent()
		{
			// The role collection is released before the base disposes its own child content.
			CoreComponent.Dispose(ref roles);

			base.DisposeChildContent();
		}

		protected override void OnPreInitialize()
		{
			base.OnPreInitialize();

			// Creates the role collection with this step as its parent. UpdateContent, PushContent
			// and Roles all depend on it having run.
			DefaultWorkflowStepRoleCollection.Initialize(ref this.roles, this);
		}

		protected override BOValidationRule[] GetValidationRules()
		{
			return DefaultWorkflowStep.rules;
		}

		protected override bool IgnoreUniqueKeyRule()
		{
			// Predefined steps skip the unique-key check, so a user-defined step can share a name
			// with one of them.
			return this.type.IsPredefined();
		}

		public string Name
		{
			get { return Properties.NameProperty.GetDescriptor().GetValue(this); }
			set { Properties.NameProperty.GetDescriptor().SetValue(this, value); }
		}

		public string Description
		{
			get { return Properties.DescriptionProperty.GetDescriptor().GetValue(this); }
			set { Properties.DescriptionProperty.GetDescriptor().SetValue(this, value); }
		}

		public bool AutoLock
		{
			get { return Properties.AutoLockProperty.GetDescriptor().GetValue(this); }
			set { Properties.AutoLockProperty.GetDescriptor().SetValue(this, value); }
		}

		public bool RequireSignature
		{
			get { return Properties.RequireSignatureProperty.GetDescriptor().GetValue(this); }
			set { Properties.RequireSignatureProperty.GetDescriptor().SetValue(this, value); }
		}

		public WorkflowStepType Type
		{
			get { return this.type; }
		}

		public int Position
		{
			// The index held by the base; the owning collection keeps item order, so this is the
			// step's place in the sequence.
			get { return index; }
		}

		public DefaultWorkflowStepRoleCollection Roles
		{
			get
			{
				// The collection is returned inside an accessible scope, which is disposed as the
				// getter returns.
				using (OpenAccessibleScope())
				{
					return roles;
				}
			}
		}

		/// <summary>
		/// The step type and the roles are not compared here; roles are tracked through Detail1.
		/// </summary>
		private static bool MasterDataEquals(DefaultWorkflowStepDataBuffer x, DefaultWorkflowStepDataBuffer y)
		{
			return BOStandardDataBuffer.Equals(x, y) &&
				x.AutoLock == y.AutoLock &&
				x.RequireSignature == y.RequireSignature;
		}

		private static readonly BOValidationRule[] rules =
		{
			new BORequiredPropertyRule(Properties.NameProperty.GetDescriptor()),
			new BOUniqueNameRule(Properties.NameProperty.GetDescriptor()),
		};

		internal new abstract class DataFlags : BusinessEntity.DataFlags
		{
			/// <summary>
			/// Names Detail1 as the roles part. All combines it with Master, the same set given in
			/// BMDefaultDataFlags.
			/// </summary>
			internal new const CoreDataFlags Roles = CoreDataFlags.Detail1;

			internal new const CoreDataFlags All = CoreDataFlags.Master | CoreDataFlags.Detail1;

			protected DataFlags() { }
		}

		private sealed class Descriptor : BODescriptor
		{
			/// <summary>
			/// Maps name, description, auto-lock and signature ids to their shared descriptors; any
			/// other id goes to the base descriptor.
			/// </summary>
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				if (propertyId == (BOPropertyId)PropertyIds.Name)
					return Properties.NameProperty.GetDescriptor();

				if (propertyId == (BOPropertyId)PropertyIds.Description)
					return Properties.DescriptionProperty.GetDescriptor();

				if (propertyId == (BOPropertyId)PropertyIds.AutoLock)
					return Properties.AutoLockProperty.GetDescriptor();

				if (propertyId == (BOPropertyId)PropertyIds.RequireSignature)
					return Properties.RequireSignatureProperty.GetDescriptor();

				return base.GetPropertyDescriptor(propertyId);
			}

		}

		new public abstract class Properties : BusinessObject.Properties
		{
			protected Properties() { }

			#region Name Property

			public sealed class NameProperty : BONamePropertyDescriptor<DefaultWorkflowStep>
			{
				private static readonly NameProperty sharedDescriptor = new NameProperty();

				public static new NameProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private NameProperty() { }

				protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
				{
					return BOPropertyAttribute.Dynamic(false);
				}

				protected override bool CoreIsReadOnly(DefaultWorkflowStep component)
				{
					// The names of predefined steps cannot be edited.
					return component.type.IsPredefined();
				}

				protected override BOPropertyValue<string> CoreGetValue(DefaultWorkflowStep component)
				{
					return component.dataBuffer.Name;
				}

				protected override void CoreSetValue(DefaultWorkflowStep component, BOPropertyValue<string> value)
				{
					component.dataBuffer.Name = value.Value;
				}
			}

			#endregion

			#region Description Property

			public sealed class DescriptionProperty : BODescriptionPropertyDescriptor<DefaultWorkflowStep>
			{
				private static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();

				public static new DescriptionProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private DescriptionProperty() { }

				protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
				{
					return BOPropertyAttribute.Dynamic(false);
				}

				protected override bool CoreIsReadOnly(DefaultWorkflowStep component)
				{
					// Descriptions are read-only on predefined steps, just as names are.
					return component.type.IsPredefined();
				}

				protected override BOPropertyValue<string> CoreGetValue(DefaultWorkflowStep component)
				{
					return component.dataBuffer.Description;
				}

				protected override void CoreSetValue(DefaultWorkflowStep component, BOPropertyValue<string> value)
				{
					component.dataBuffer.Description = value.Value;
				}
			}

			#endregion

			#region AutoLock Property

			/// <summary>
			/// Unlike name and description, this descriptor does not override CoreIsReadOnly in
			/// this class, so a predefined type does not lock it here.
			/// </summary>
			public sealed class AutoLockProperty : BOBooleanPropertyDescriptor<DefaultWorkflowStep>
			{
				private static readonly AutoLockProperty sharedDescriptor = new AutoLockProperty();

				public static new AutoLockProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private AutoLockProperty() : base(PropertyIds.AutoLock) { }

				protected override BOPropertyValue<bool> CoreGetValue(DefaultWorkflowStep component)
				{
					return component.dataBuffer.AutoLock;
				}

				protected override void CoreSetValue(DefaultWorkflowStep component, BOPropertyValue<bool> value)
				{
					component.dataBuffer.AutoLock = value.Value;
				}
			}

			#endregion

			#region RequireSignature Property

			/// <summary>
			/// No CoreIsReadOnly override is given here either, so the step type does not affect it
			/// in this class.
			/// </summary>
			public sealed class RequireSignatureProperty : BOBooleanPropertyDescriptor<DefaultWorkflowStep>
			{
				private static readonly RequireSignatureProperty sharedDescriptor = new RequireSignatureProperty();

				public static new RequireSignatureProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private RequireSignatureProperty() : base(PropertyIds.RequireSignature) { }

				protected override BOPropertyValue<bool> CoreGetValue(DefaultWorkflowStep component)
				{
					return component.dataBuffer.RequireSignature;
				}

				protected override void CoreSetValue(DefaultWorkflowStep component, BOPropertyValue<bool> value)
				{
					component.dataBuffer.RequireSignature = value.Value;
				}
			}

			#endregion
		}
	}
}
