/*
 * Models an access tag that belongs to a workspace as a uniquely named entity whose name and
 * description live in a data buffer. Each property is read and written through a shared descriptor
 * instance. UpdateContent and PushContent move the buffer to and from the DTO through
 * BOStandardDataBuffer. The master modification flag tracks whether the buffer still matches the
 * edit context's original buffer. Whether the tag is deleted locally or by an external delete, the
 * workspace's access tag manager drops its sets for the tag before the base handling runs.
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
	/// Business Entity class for Access Tags
	/// </summary>
	[BODescriptorType(typeof(Descriptor))]
	[BOBaseModelType(typeof(BOBaseModel.List))]
	public sealed class AccessTag :
		Core.EntityModels.UniqueNamedEntity<Workspace, AccessTagCollection, AccessTag, DTO.AccessTagData, AccessTagDataBuffer, BOEditContext<AccessTagDataBuffer>>.BMObject,
		ICopyProcessor<AccessTag, CopyOptions>,
		ICopyable<AccessTag>,
		IAccessTag, INameProvider
	{
		#region Construction

		private AccessTag() { }

		#endregion

		#region CoreObject overrides

		protected override void OnInitializeNew()
		{
			base.OnInitializeNew();

			// Only the name is set for a new tag, and it is set to an empty string; Description
			// keeps whatever value the buffer starts with.
			dataBuffer.Name = string.Empty;
		}

		protected override void UpdateContent(DTO.AccessTagData source)
		{
			// Incoming DTO content is copied into the buffer with the shared standard-buffer
			// helper, which AccessTag needs because it has no fields of its own beyond name and
			// description.
			BOStandardDataBuffer.UpdateContent(dataBuffer, source);
		}

		protected override void PushContent(DTO.AccessTagData target)
		{
			BOStandardDataBuffer.PushContent(dataBuffer, target);
		}

		private static bool MasterDataEquals(
			AccessTagDataBuffer x,
			AccessTagDataBuffer y) =>
			BOStandardDataBuffer.Equals(x, y);

		/// <summary>
		/// The flag is recomputed from a full comparison rather than set on each edit. If a name is
		/// changed from "A" to "B" and back to "A", the buffers compare equal again and the master
		/// flag is cleared.
		/// </summary>
		protected override void UpdateModificationFlags() =>
			editContext.SetModificationFlags(Data.Core.CoreDataFlags.Master, !MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));

		protected override void OnDeleted()
		{
			// Both deletion paths, this one and ApplyExternalDelete, remove the manager's sets for
			// this tag first, so a tag deleted elsewhere leaves no sets behind either.
			ParentWorkspace.AccessTagManager.RemoveSetsFor(this);
			base.OnDeleted();
		}

		internal override void ApplyExternalDelete()
		{
			ParentWorkspace.AccessTagManager.RemoveSetsFor(this);
			base.ApplyExternalDelete();
		}

		#endregion

		#region CoreModel overrides

		/// <summary>
		/// This one static array is shared by every AccessTag: the name must be present and must be
		/// unique. GetValidationRules hands back the same instance each time.
		/// </summary>
		private static readonly BOValidationRule[] rules =
			{
				new BORequiredPropertyRule(NameProperty.GetDescriptor()),
				new BOUniqueNameRule(NameProperty.GetDescriptor())
			};

		protected override BOValidationRule[] GetValidationRules() => rules;

		#endregion

		#region Properties

		#region Property Descriptors

		/// <summary>
		/// Descriptor of AccessTag type
		/// </summary>
		private sealed class Descriptor : BODescriptor
		{
			/// <summary>
			/// Maps a property id to its shared descriptor. Ids other than Name and Description
			/// fall through to the base descriptor.
			/// </summary>
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				if (propertyId == PropertyIds.Name)
					return NameProperty.GetDescriptor();

				if (propertyId == PropertyIds.Description)
					return DescriptionProperty.GetDescriptor();

				return base.GetPropertyDescriptor(propertyId);
			}
		}

		/// <summary>
		/// Descriptor of the Name property
		/// </summary>
		public sealed class NameProperty : BONamePropertyDescriptor<AccessTag>
		{
			private NameProperty() { }

			[System.Diagnostics.DebuggerStepThrough]
			public static NameProperty GetDescriptor()
			{
				// Returns the same instance on every call. The static field below is created when
				// the type is initialized, before the first call can read it.
				return sharedDescriptor;
			}

			protected override BOPropertyValue<string> CoreGetValue(AccessTag component)
			{
				return component.dataBuffer.Name;
			}

			protected override void CoreSetValue(AccessTag component, BOPropertyValue<string> value)
			{
				component.dataBuffer.Name = value.Value;
			}

			private static readonly NameProperty sharedDescriptor = new NameProperty();
		}

		/// <summary>
		/// Descriptor of the Description property
		/// </summary>
		public sealed class DescriptionProperty : BODescriptionPropertyDescriptor<AccessTag>
		{
			private DescriptionProperty() { }

			[System.Diagnostics.DebuggerStepThrough]
			public static DescriptionProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			protected override BOPropertyValue<string> CoreGetValue(AccessTag component)
			{
				return component.dataBuffer.Description;
			}

			protected override void CoreSetValue(AccessTag component, BOPropertyValue<string> value)
			{
				component.dataBuffer.Description = value.Value;
			}

			private static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();
		}

		#endregion

		/// <summary>
		/// Gets or sets the value of the Name property
		/// </summary>
		public string Name
		{
			// Goes through the descriptor's GetValue/SetValue, the same path used for generic
			// access by property id, rather than reading dataBuffer directly.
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

		#region IAccessTag implementation

		/// <summary>
		/// Position reports the inherited index field unchanged; what that index counts is decided
		/// by the base class.
		/// </summary>
		int IAccessTag.Position => index;

		#endregion

		#endregion

		#region Operations

		#region ICopyable implementation

		/// <summary>
		/// Copy this <see cref="AccessTag"/> to another one
		/// </summary>
		/// <param name="target">The target(destination) <see cref="AccessTag"/></param>
		public void CopyTo(AccessTag target)
		{
			// Uses CopyOptions.Default for the copy; the second overload lets the caller supply
			// the options.
			this.DoCopyTo<AccessTag, CopyOptions>(target, CopyOptions.Default);
		}

		/// <summary>
		/// Copy this <see cref="AccessTag"/> to another one providing options
		/// </summary>
		/// <param name="target">The target(destination) <see cref="AccessTag"/></param>
		/// <param name="options">The operation options object</param>
		public void CopyTo(AccessTag target, CopyOptions options)
		{
			this.DoCopyTo<AccessTag, CopyOptions>(target, options);
		}

		void ICopyProcessor<AccessTag, CopyOptions>.CopyTo(AccessTag target, CopyOptions options)
		{
			// When the options do not ask for content, this processor leaves the target unchanged.
			if (!options.Content)
				return;

			// Copies the whole exported content into the target, passing CoreDataFlags.None to
			// ImportContent.
			target.ImportContent(ExportContent(), Data.Core.CoreDataFlags.None);
		}

		#endregion

		#endregion
	}
}
