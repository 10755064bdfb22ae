/*
 * Models a named work schedule kept in a library, with a name, a description and access tags.
 * Standard buffer fields are loaded, saved and compared through BOStandardDataBuffer, and the
 * Master modification flag is set from that comparison against the original buffer. Name and
 * Description reads and writes go through singleton descriptors that the nested Descriptor
 * resolves by property id. Copying goes through DoCopyTo, which reaches the explicit
 * ICopyProcessor implementation; that implementation transfers exported content when the options
 * ask for it.
 */
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Operations;

namespace VALNOTEC.ProPricer.Model
{
	[BODescriptorType(typeof(Descriptor))]
	[BOBaseModelType(typeof(BOBaseModel.Library))]
	[BMCollectionSupportsPartialContent(false)]
	public sealed class WorkSchedule : UniqueNamedEntity<Library, WorkScheduleLibrary, WorkSchedule,
		WorkScheduleData, WorkScheduleDataBuffer, BOEditContext<WorkScheduleDataBuffer>>.BMObject, IStandardObject,
		ICopyProcessor<WorkSchedule, CopyOptions>
	{
		#region Constructors

		private WorkSchedule()
		{
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Base initialization runs first, then the standard buffer fields are set to their
		/// new-object state.
		/// </summary>
		protected override void OnInitializeNew()
		{
			base.OnInitializeNew();

			BOStandardDataBuffer.InitializeNew(dataBuffer);
		}

		/// <summary>
		/// Standard fields are read from the source before the base class loads its part;
		/// PushContent writes in the same order.
		/// </summary>
		protected override void UpdateContent(WorkScheduleData source)
		{
			BOStandardDataBuffer.UpdateContent(dataBuffer, source);
			base.UpdateContent(source);
		}

		protected override void PushContent(WorkScheduleData target)
		{
			BOStandardDataBuffer.PushContent(dataBuffer, target);
			base.PushContent(target);
		}

		private static bool MasterDataEquals(WorkScheduleDataBuffer x, WorkScheduleDataBuffer y)
		{
			return BOStandardDataBuffer.Equals(x, y);
		}

		/// <summary>
		/// Master is flagged as modified when the current buffer no longer equals the original
		/// under BOStandardDataBuffer.Equals; the base class then updates its own flags.
		/// </summary>
		protected override void UpdateModificationFlags()
		{
			editContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));
			base.UpdateModificationFlags();
		}

		protected override BOValidationRule[] GetValidationRules()
		{
			return rules;
		}

		#endregion

		#region Properties

		public string Name
		{
			get { return NameProperty.GetDescriptor().GetValue(this); }
			set { NameProperty.GetDescriptor().SetValue(this, value); }
		}

		public string Description
		{
			get { return DescriptionProperty.GetDescriptor().GetValue(this); }
			set { DescriptionProperty.GetDescriptor().SetValue(this, value); }
		}

		public AccessTagSet AccessTags => CoreGetAccessTags();

		#endregion

		#region Methods

		public void SetAccessTags(SetBuffer<AccessTag> accessTags)
		{
			CoreSetAccessTags(accessTags);
		}

		#endregion

		#region Operations

		/// <summary>
		/// Both public overloads go through DoCopyTo; this one passes CopyOptions.Default.
		/// </summary>
		public void CopyTo(WorkSchedule target)
		{
			this.DoCopyTo(target, CopyOptions.Default);
		}

		public void CopyTo(WorkSchedule target, CopyOptions options)
		{
			this.DoCopyTo(target, options);
		}

		/// <summary>
		/// Does nothing when options.Content is false; otherwise the whole exported content is
		/// imported into the target with CoreDataFlags.None.
		/// </summary>
		void ICopyProcessor<WorkSchedule, CopyOptions>.CopyTo(WorkSchedule target, CopyOptions options)
		{
			if (!options.Content)
				return;

			target.ImportContent(ExportContent(), CoreDataFlags.None);
		}

		#endregion

		#region Nested Types

		internal sealed class DataFlags : BusinessEntity.DataFlags
		{
			/// <summary>
			/// Contains the work schedule's access tags.
			/// </summary>
			internal const CoreDataFlags AccessTags = CoreDataFlags.AccessTags;

			/// <summary>
			/// Contains all work schedule data.
			/// </summary>
			internal new const CoreDataFlags All = CoreDataFlags.Master | AccessTags;
		}

		/// <summary>
		/// Singleton descriptor that maps Name to the buffer's Name field; DescriptionProperty does
		/// the same for Description.
		/// </summary>
		public sealed class NameProperty : BONamePropertyDescriptor<WorkSchedule>
		{
			private static readonly NameProperty sharedDescriptor = new NameProperty();

			public static NameProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private NameProperty()
			{
			}

			protected override BOPropertyValue<string> CoreGetValue(WorkSchedule component)
			{
				return component.dataBuffer.Name;
			}

			protected override void CoreSetValue(WorkSchedule component, BOPropertyValue<string> value)
			{
				component.dataBuffer.Name = value.Value;
			}
		}

		public sealed class DescriptionProperty : BODescriptionPropertyDescriptor<WorkSchedule>
		{
			private static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();

			public static DescriptionProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private DescriptionProperty()
			{
			}

			protected override BOPropertyValue<string> CoreGetValue(WorkSchedule component)
			{
				return component.dataBuffer.Description;
			}

			protected override void CoreSetValue(WorkSchedule component, BOPropertyValue<string> value)
			{
				component.dataBuffer.Description = value.Value;
			}
		}

		/// <summary>
		/// Name and Description ids get this type's descriptors; any other id falls through to the
		/// base descriptor.
		/// </summary>
		private sealed class Descriptor : BODescriptor
		{
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				if (propertyId == PropertyIds.Name)
					return NameProperty.GetDescriptor();

				if (propertyId == PropertyIds.Description)
					return DescriptionProperty.GetDescriptor();

				return base.GetPropertyDescriptor(propertyId);
			}
		}

		#endregion

		#region Fields

		/// <summary>
		/// Shared by every instance: a name is required and must pass BOUniqueNameRule.
		/// </summary>
		private static readonly BOValidationRule[] rules =
		{
			new BORequiredPropertyRule(NameProperty.GetDescriptor()),
			new BOUniqueNameRule(NameProperty.GetDescriptor())
		};

		#endregion
	}
}
