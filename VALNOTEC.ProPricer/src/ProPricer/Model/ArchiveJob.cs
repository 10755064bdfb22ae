/*
 * Describes an archive job as a selection entity. The job records how existing files are handled,
 * which proposal-data options apply, and whether library data is archived in full or only where it
 * is used. ExistingFileAction is stored directly in the buffer. The three booleans and
 * GlobalDataOptions are each mapped to a ProposalDataArchiveOptions flag through the buffer's
 * GetOption/SetOption. Criteria field lookups are delegated to ProposalSelection.Fields, so the
 * job filters on the same fields as a proposal selection. The nested Descriptor resolves property
 * ids to the shared descriptor instances and falls back to the general selection descriptor.
 */
using System;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;
using static VALNOTEC.ProPricer.Model.General.Selection;
using DTO = VALNOTEC.ProPricer.Data.Core.DTO;
using Sel = VALNOTEC.ProPricer.Model.General.Selection;

namespace VALNOTEC.ProPricer.Model
{
	/// <summary>
	/// Business Entity class for Archive Selection
	/// </summary>
	[BODescriptorType(typeof(Descriptor))]
	[BMCollectionIsAutoLoadable(true)]
	public sealed class ArchiveJob :
		Core.EntityModels.Selection<Workspace, ArchiveJobCollection, ArchiveJob, DTO.ArchiveJobData, Core.DataBuffers.ArchiveJobDataBuffer>.BMObject
	{
		#region Construction

		private ArchiveJob() { }

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the value of the ExistingFileAction property
		/// </summary>
		public ExistingFileAction ExistingFileAction
		{
			// The descriptor class is named ExistingArchiveActionProperty, but it is registered
			// under PropertyIds.ExistingFileAction and backs this property.
			get { return Properties.ExistingArchiveActionProperty.GetDescriptor().GetValue(this); }
			set { Properties.ExistingArchiveActionProperty.GetDescriptor().SetValue(this, value); }
		}

		/// <summary>
		/// Gets or sets the value of the IncludeFolderInformation property
		/// </summary>
		public bool IncludeFolderInformation
		{
			get { return Properties.IncludeFolderInformationProperty.GetDescriptor().GetValue(this); }
			set { Properties.IncludeFolderInformationProperty.GetDescriptor().SetValue(this, value); }
		}

		/// <summary>
		/// Gets or sets the value of the LockProposalsInArchive property
		/// </summary>
		public bool LockProposalsInArchive
		{
			get { return Properties.LockProposalsInArchiveProperty.GetDescriptor().GetValue(this); }
			set { Properties.LockProposalsInArchiveProperty.GetDescriptor().SetValue(this, value); }
		}

		/// <summary>
		/// Gets or sets the value of the DeleteArchivedProposals property
		/// </summary>
		public bool DeleteArchivedProposals
		{
			get { return Properties.DeleteArchivedProposalsProperty.GetDescriptor().GetValue(this); }
			set { Properties.DeleteArchivedProposalsProperty.GetDescriptor().SetValue(this, value); }
		}

		/// <summary>
		/// Gets or sets the value of the GlobalDataOptions property
		/// </summary>
		public LibraryDataArchiveOptions GlobalDataOptions
		{
			get { return Properties.GlobalDataOptionsProperty.GetDescriptor().GetValue(this); }
			set { Properties.GlobalDataOptionsProperty.GetDescriptor().SetValue(this, value); }
		}

		#endregion

		#region CoreObject overrides

		/// <summary>
		/// ContainsField and GetField both use the proposal selection's field set. Any field known
		/// to a proposal selection is therefore valid here, and GetField resolves fields in this
		/// job's ComponentContext.
		/// </summary>
		internal override bool ContainsField(Field field) => ProposalSelection.Fields.Contains(field);

		internal override Field GetField(string name, Type valueType, SelectionFieldCategory category) =>
			ProposalSelection.Fields.GetField(ComponentContext, name, valueType, category);

		#endregion

		#region Nested classes

		/// <summary>
		/// Descriptor of ArchiveJob type
		/// </summary>
		public class Descriptor : Sel.Descriptor
		{
			/// <summary>
			/// Handles the five archive-specific ids. Any other id goes to Sel.Descriptor, so the
			/// inherited selection properties still resolve.
			/// </summary>
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				if (propertyId == PropertyIds.ExistingFileAction)
					return Properties.ExistingArchiveActionProperty.GetDescriptor();

				if (propertyId == PropertyIds.IncludeFolderInformation)
					return Properties.IncludeFolderInformationProperty.GetDescriptor();

				if (propertyId == PropertyIds.LockProposalsInArchive)
					return Properties.LockProposalsInArchiveProperty.GetDescriptor();

				if (propertyId == PropertyIds.DeleteArchivedProposals)
					return Properties.DeleteArchivedProposalsProperty.GetDescriptor();

				if (propertyId == PropertyIds.GlobalDataOptions)
					return Properties.GlobalDataOptionsProperty.GetDescriptor();

				return base.GetPropertyDescriptor(propertyId);
			}
		}

		/// <summary>
		/// Holds descriptors for Archive selection properties
		/// </summary>
		public abstract class Properties : Sel.Properties
		{
			/// <summary>
			/// This is an abstract container with a protected constructor, so it is never
			/// instantiated itself. It only groups the nested descriptor classes under the
			/// Sel.Properties hierarchy.
			/// </summary>
			protected Properties() { }

			/// <summary>
			/// Descriptor of the ExistingFileAction property
			/// </summary>
			public sealed class ExistingArchiveActionProperty : BOEnumPropertyDescriptor<ArchiveJob, ExistingFileAction>
			{
				public static ExistingArchiveActionProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				/// <summary>
				/// The base constructor binds this descriptor to its property id. That id is the
				/// one the Descriptor above compares against.
				/// </summary>
				private ExistingArchiveActionProperty() : base(PropertyIds.ExistingFileAction) { }

				protected override BOPropertyValue<ExistingFileAction> CoreGetValue(ArchiveJob component)
				{
					// Unlike the other four descriptors, this one reads a dedicated buffer field
					// rather than an option flag.
					return (component.dataBuffer.ExistingFileAction);
				}

				protected override void CoreSetValue(ArchiveJob component, BOPropertyValue<ExistingFileAction> value)
				{
					component.dataBuffer.ExistingFileAction = value.Value;
				}

				private static readonly ExistingArchiveActionProperty sharedDescriptor = new ExistingArchiveActionProperty();
			}

			/// <summary>
			/// Descriptor of the ProposalDataOptions Include Folder Information property
			/// </summary>
			public sealed class IncludeFolderInformationProperty : BOBooleanPropertyDescriptor<ArchiveJob>
			{
				public static IncludeFolderInformationProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private IncludeFolderInformationProperty() : base(PropertyIds.IncludeFolderInformation) { }

				protected override BOPropertyValue<bool> CoreGetValue(ArchiveJob component)
				{
					// Reads the IncludeFolders flag as a bool. The setter below writes the same
					// flag, so the property is a view over that one option.
					return component.dataBuffer.GetOption(ProposalDataArchiveOptions.IncludeFolders);
				}

				protected override void CoreSetValue(ArchiveJob component, BOPropertyValue<bool> value)
				{
					component.dataBuffer.SetOption(ProposalDataArchiveOptions.IncludeFolders, value.Value);
				}

				private static readonly IncludeFolderInformationProperty sharedDescriptor = new IncludeFolderInformationProperty();
			}

			/// <summary>
			/// Descriptor of the LockProposalsInArchive property
			/// </summary>
			public sealed class LockProposalsInArchiveProperty : BOBooleanPropertyDescriptor<ArchiveJob>
			{
				public static LockProposalsInArchiveProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private LockProposalsInArchiveProperty() : base(PropertyIds.LockProposalsInArchive) { }

				protected override BOPropertyValue<bool> CoreGetValue(ArchiveJob component)
				{
					// Backed by the Lock option flag.
					return component.dataBuffer.GetOption(ProposalDataArchiveOptions.Lock);
				}

				protected override void CoreSetValue(ArchiveJob component, BOPropertyValue<bool> value)
				{
					component.dataBuffer.SetOption(ProposalDataArchiveOptions.Lock, value.Value);
				}

				private static readonly LockProposalsInArchiveProperty sharedDescriptor = new LockProposalsInArchiveProperty();
			}

			/// <summary>
			/// Descriptor of the DeleteArchivedProposals property
			/// </summary>
			public sealed class DeleteArchivedProposalsProperty : BOBooleanPropertyDescriptor<ArchiveJob>
			{
				public static DeleteArchivedProposalsProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private DeleteArchivedProposalsProperty() : base(PropertyIds.DeleteArchivedProposals) { }

				protected override BOPropertyValue<bool> CoreGetValue(ArchiveJob component)
				{
					// Backed by the DeleteAfter option flag.
					return component.dataBuffer.GetOption(ProposalDataArchiveOptions.DeleteAfter);
				}

				protected override void CoreSetValue(ArchiveJob component, BOPropertyValue<bool> value)
				{
					component.dataBuffer.SetOption(ProposalDataArchiveOptions.DeleteAfter, value.Value);
				}

				private static readonly DeleteArchivedProposalsProperty sharedDescriptor = new DeleteArchivedProposalsProperty();
			}

			/// <summary>
			/// Descriptor of the GlobalDataOptions property
			/// </summary>
			public sealed class GlobalDataOptionsProperty :
				BOEnumPropertyDescriptor<ArchiveJob, LibraryDataArchiveOptions>
			{
				public static GlobalDataOptionsProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private GlobalDataOptionsProperty() : base(PropertyIds.GlobalDataOptions) { }

				protected override BOPropertyValue<LibraryDataArchiveOptions> CoreGetValue(ArchiveJob component)
				{
					// Turns one flag into a two-value enum: a set flag reads as
					// FullTablesAndLibraries, and a cleared flag reads as TablesAndLibrariesUsed.
					return component.dataBuffer.GetOption(ProposalDataArchiveOptions.IncludeFullTablesAndLibraries) ?
						LibraryDataArchiveOptions.FullTablesAndLibraries : LibraryDataArchiveOptions.TablesAndLibrariesUsed;
				}

				protected override void CoreSetValue(ArchiveJob component, BOPropertyValue<LibraryDataArchiveOptions> value)
				{
					// The flag is set only when the value equals FullTablesAndLibraries. Any other
					// value clears the flag, so it reads back as TablesAndLibrariesUsed.
					component.dataBuffer.SetOption(ProposalDataArchiveOptions.IncludeFullTablesAndLibraries,
						value.Value == LibraryDataArchiveOptions.FullTablesAndLibraries);
				}

				private static readonly GlobalDataOptionsProperty sharedDescriptor = new GlobalDataOptionsProperty();
			}
		}

		/// <summary>
		/// Holds descriptors for Archive Selection criteria fields
		/// </summary>
		public abstract class Fields : ProposalSelection.Fields
		{
			/// <summary>
			/// Adds no fields of its own; it inherits every criteria field descriptor from
			/// ProposalSelection.Fields.
			/// </summary>
			protected Fields() { }
		}

		#endregion
	}
}
