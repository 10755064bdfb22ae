/*
 * Models a workspace role as a uniquely named entity with a description and a proposal access
 * level. Content moves between buffer and DTO through BOStandardDataBuffer, and ProposalAccess is
 * copied separately in both directions. Deletion is refused while any user in the workspace still
 * refers to the role. The role's permission info is resolved through SystemEntityManager, and when
 * that info changes it calls back OnPermissionInfoChanged so the role reports a content change.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Operations;
using DTO = VALNOTEC.ProPricer.Data.Core.DTO;

namespace VALNOTEC.ProPricer.Model
{
	/// <summary>
	/// Business Entity class for Roles
	/// </summary>
	[BODescriptorType(typeof(Descriptor))]
	[BOBaseModelType(typeof(BOBaseModel.List))]
	public sealed class Role :
		Core.EntityModels.UniqueNamedEntity<Workspace, RoleCollection, Role, DTO.RoleData, RoleDataBuffer, BOEditContext<RoleDataBuffer>>.BMObject,
		IStandardObject,
		ICopyProcessor<Role, CopyOptions>,
		ICopyable<Role>
	{
		internal RolePermissionInfo permissionInfo;

		#region Construction

		private Role() { }

		#endregion

		#region CoreObject overrides

		protected override void OnInitializeNew()
		{
			base.OnInitializeNew();

			// A new role gets the standard buffer defaults first. Its proposal access is then set
			// to Full, so that required field is filled from the start.
			BOStandardDataBuffer.InitializeNew(dataBuffer);

			dataBuffer.ProposalAccess = ProposalAccessLevel.Full;
		}

		protected override void UpdateContent(DTO.RoleData source)
		{
			BOStandardDataBuffer.UpdateContent(dataBuffer, source);

			// ProposalAccess is copied on its own after the standard fields; PushContent mirrors
			// this on the way out.
			dataBuffer.ProposalAccess = source.ProposalAccess;
		}

		protected override void PushContent(DTO.RoleData target)
		{
			BOStandardDataBuffer.PushContent(dataBuffer, target);
			
			target.ProposalAccess = dataBuffer.ProposalAccess;
		}

		/// <summary>
		/// Two buffers are equal only when the standard fields match and the proposal access levels
		/// are the same.
		/// </summary>
		private static bool MasterDataEquals(RoleDataBuffer x, RoleDataBuffer y) =>
			BOStandardDataBuffer.Equals(x, y) &&
			x.ProposalAccess == y.ProposalAccess;

		/// <summary>
		/// A role that has a copy source counts as master-modified even when its buffer equals the
		/// original. A freshly copied role is therefore always flagged for saving.
		/// </summary>
		protected override void UpdateModificationFlags() =>
			editContext.SetModificationFlags(Data.Core.CoreDataFlags.Master,
						editContext.CopySource != null ||
						!MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));

		protected override void OnDelete(Transaction transaction)
		{
			// Checks every user before the base deletion runs. A role held by any user throws,
			// with the role's name in the message, and nothing further is deleted.
			UserCollection users = this.GetWorkspace().Users;
			users.Open();
			try
			{
				foreach (User usr in users.items)
					if (usr.Role == this)
						throw new ProPricerException(
							ExceptionMessage.Format(
								BOExceptionMessage.Role_Used, dataBuffer.Name));
			}
			finally
			{
				// The finally block closes the users collection even when the scan throws.
				users.Close();
			}

			base.OnDelete(transaction);
		}

		#endregion

		#region CoreModel overrides

		/// <summary>
		/// Three rules shared by all roles: the name is required, the name must be unique, and a
		/// proposal access level is required.
		/// </summary>
		private static readonly BOValidationRule[] rules =
			{
				new BORequiredPropertyRule(NameProperty.GetDescriptor()),
				new BOUniqueNameRule(NameProperty.GetDescriptor()),
				new BORequiredPropertyRule(ProposalAccessProperty.GetDescriptor())
			};

		protected override BOValidationRule[] GetValidationRules() => rules;

		#endregion

		#region Properties

		#region Property Descriptors

		/// <summary>
		/// Descriptor of Role type
		/// </summary>
		private sealed class Descriptor : BODescriptor
		{
			/// <summary>
			/// Resolves Name, Description and ProposalAccess; any other id goes to the base
			/// descriptor.
			/// </summary>
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				if (propertyId == PropertyIds.Name)
					return NameProperty.GetDescriptor();

				if (propertyId == PropertyIds.Description)
					return DescriptionProperty.GetDescriptor();

				if (propertyId == PropertyIds.ProposalAccess)
					return ProposalAccessProperty.GetDescriptor();

				return base.GetPropertyDescriptor(propertyId);
			}
		}

		/// <summary>
		/// Descriptor of the Name property
		/// </summary>
		public sealed class NameProperty : BONamePropertyDescriptor<Role>
		{
			private NameProperty() { }

			[System.Diagnostics.DebuggerStepThrough]
			public static NameProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			protected override BOPropertyValue<string> CoreGetValue(Role component)
			{
				return component.dataBuffer.Name;
			}

			protected override void CoreSetValue(Role component, BOPropertyValue<string> value)
			{
				component.dataBuffer.Name = value.Value;
			}

			private static readonly NameProperty sharedDescriptor = new NameProperty();
		}

		/// <summary>
		/// Descriptor of the Description property
		/// </summary>
		public sealed class DescriptionProperty : BODescriptionPropertyDescriptor<Role>
		{
			private DescriptionProperty() { }

			[System.Diagnostics.DebuggerStepThrough]
			public static DescriptionProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			protected override BOPropertyValue<string> CoreGetValue(Role component)
			{
				return component.dataBuffer.Description;
			}

			protected override void CoreSetValue(Role component, BOPropertyValue<string> value)
			{
				component.dataBuffer.Description = value.Value;
			}

			private static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();
		}

		/// <summary>
		/// Descriptor of the ProposalAccess property
		/// </summary>
		public sealed class ProposalAccessProperty : BOEnumPropertyDescriptor<Role, ProposalAccessLevel>
		{
			private ProposalAccessProperty() : base(PropertyIds.ProposalAccess) { }

			[System.Diagnostics.DebuggerStepThrough]
			public static ProposalAccessProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			/// <summary>
			/// Supplies a fixed description text for this property, without using the context.
			/// </summary>
			protected override BOPropertyAttribute<string> CoreGetDescription(IComponentContext context)
			{
				return BOPropertyDescription.ProposalAccess.Value;
			}

			protected override BOPropertyValue<ProposalAccessLevel> CoreGetValue(Role component)
			{
				return component.dataBuffer.ProposalAccess;
			}

			protected override void CoreSetValue(Role component, BOPropertyValue<ProposalAccessLevel> value)
			{
				component.dataBuffer.ProposalAccess = value.Value;
			}

			private static readonly ProposalAccessProperty sharedDescriptor = new ProposalAccessProperty();
		}

		#endregion

		/// <summary>
		/// Gets or sets the value of the Name property
		/// </summary>
		public string Name
		{
			get { return NameProperty.GetDescriptor().GetValue(this); }
			set { NameProperty.GetDescriptor().SetValue(this, value); }
		}

		/// <summary>
		/// Gets or sets the value of the Description property
		/// </summary>
		public string Description
		{
			get { return DescriptionProperty.GetDescriptor().GetValue(this); }
			set { DescriptionProperty.GetDescriptor().SetValue(this, value); }
		}

		/// <summary>
		/// Gets or sets the value of the ProposalAccess property
		/// </summary>
		public ProposalAccessLevel ProposalAccess
		{
			get { return ProposalAccessProperty.GetDescriptor().GetValue(this); }
			set { ProposalAccessProperty.GetDescriptor().SetValue(this, value); }
		}

		#endregion

		#region Operations

		#region ICopyable implementation

		/// <summary>
		/// Copy this <see cref="Role"/> to another one
		/// </summary>
		/// <param name="target">The target(destination) <see cref="Role"/></param>
		public void CopyTo(Role target)
		{
			this.DoCopyTo<Role, CopyOptions>(target, CopyOptions.Default);
		}

		/// <summary>
		/// Copy this <see cref="Role"/> to another one providing options
		/// </summary>
		/// <param name="target">The target(destination) <see cref="Role"/></param>
		/// <param name="options">The operation options object</param>
		public void CopyTo(Role target, CopyOptions options)
		{
			this.DoCopyTo<Role, CopyOptions>(target, options);
		}

		/// <summary>
		/// Does nothing unless the options ask for content. It then imports all exported content
		/// into the target with CoreDataFlags.None.
		/// </summary>
		void ICopyProcessor<Role, CopyOptions>.CopyTo(Role target, CopyOptions options)
		{
			if (!options.Content)
				return;

			target.ImportContent(ExportContent(), Data.Core.CoreDataFlags.None);
		}

		#endregion

		/// <summary>
		/// Gets the role's <see cref="VALNOTEC.ProPricer.Model.RolePermissionInfo"/>
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public RolePermissionInfo PermissionInfo => SystemEntityManager.Role.PermissionInfo.ResolveItem(this);

		/// <summary>
		/// RolePermissionInfo calls this from its OnChanged handler, so a change in permissions
		/// shows up as a content change on the role.
		/// </summary>
		internal void OnPermissionInfoChanged() => ContentChanged();

		#endregion
	}
}
