/*
 * Defines the project business object and the collection that holds projects. Data moves between a
 * ProjectData transfer object and a ProjectDataBuffer: UpdateContent copies data in and
 * PushContent copies it out. Each direction is gated by two flag groups. Master covers folder,
 * team leader, solicitation, issuing office, creator and creation date, and Master1 covers
 * settings. Public properties read and write the buffer through singleton descriptor classes, and
 * Descriptor maps property ids to them. UpdateModificationFlags compares the buffer with the edit
 * context's original to decide which groups changed, and Add attaches a locked proposal as a
 * project item inside one transaction.
 */
using System;
using System.Diagnostics;

using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using ProjectDataFlags = VALNOTEC.ProPricer.Model.Project.DataFlags;

namespace VALNOTEC.ProPricer.Model
{
	// ProjectCollection
	public sealed class ProjectCollection : Core.EntityModels.UniqueNamedEntity<Workspace, ProjectCollection, Project, ProjectData, ProjectDataBuffer, BOEditContext<ProjectDataBuffer>>.BMCollection
	{
		/// <summary>
		/// The private constructor means no other class can create a project collection with new.
		/// </summary>
		private ProjectCollection() { }
	}

	// Project
	[BODescriptorType(typeof(Project.Descriptor))]
	[BOBaseModelType(typeof(BOBaseModel.Table))]
	[BMDefaultDataFlags(ProjectDataFlags.Master)]
	public sealed class Project : Core.EntityModels.UniqueNamedEntity<Workspace, ProjectCollection, Project, ProjectData, ProjectDataBuffer, BOEditContext<ProjectDataBuffer>>.BMObject, ITrackableComponent, IFolderItem, IComponentContext
	{
		#region Rules
		/// <summary>
		/// One array shared by every project and returned by GetValidationRules: the name must be
		/// present and must be unique.
		/// </summary>
		private static readonly BOValidationRule[] rules = new BOValidationRule[]
			{
				new BORequiredPropertyRule(Properties.NameProperty.GetDescriptor()),
				new BOUniqueNameRule(Properties.NameProperty.GetDescriptor()),
			};
		#endregion
		/// <summary>
		/// Casts the parent collection's manager, so it throws InvalidCastException if that manager
		/// is not a ProjectManager.
		/// </summary>
		internal new ProjectManager Manager { get { return (ProjectManager)parentCollection.Manager; } }
		#region EntityModel
		/// <summary>
		/// Base initialization runs first so the content is in place, then Items is loaded eagerly
		/// rather than on first use.
		/// </summary>
		protected override void OnInitialize(ProjectData content)
		{
			base.OnInitialize(content);

			// init items
			Items.EnsureIsLoaded();
		}

		protected override void OnInitializeNew()
		{
			base.OnInitializeNew();

			// init buffer with default values
			DataBuffer.Name = GenerateDefaultName();
			// The creator is the workspace's current user, and the creation date is local time;
			// PushContent converts it to UTC when saving.
			DataBuffer.Creator = Parent.CurrentUser;
			DataBuffer.CreationDate = DateTime.Now;

			// Exactly four head lines are copied from the workspace report defaults, so both
			// arrays need at least four entries or the loop throws IndexOutOfRangeException.
			ReportDefaults defaults = Parent.ReportDefaults;
			for (int i = 0; i < 4; i++)
				DataBuffer.RptHeadLines[i] = defaults.RptHeadLines[i];
			DataBuffer.RptFooter = defaults.RptFooter;
		}

		/// <summary>
		/// Indexes are refreshed first so Find sees current names. Suffixes 1, 2, 3… are then
		/// appended to the upper-cased project description until a name is free. Example: if base1
		/// and base2 exist, base3 is returned. The loop has no upper bound and ends only on a free
		/// name.
		/// </summary>
		private String GenerateDefaultName()
		{
			EditManager.UpdateIndexes(ParentCollection);
			String baseName = BODescription.Project.Value.ToUpper();
			for (int i = 1; ; ++i) 
			{
				String name = baseName + i.ToString(); ;
				if (ParentCollection.Find(name) == null)
					return name;
			}
		}

		/// <summary>
		/// Standard fields are copied first, and each flag group is applied only when the source
		/// carries it. A missing folder or creator id yields a null reference, and a present id is
		/// resolved through the library folders or the workspace users.
		/// </summary>
		protected override void UpdateContent(ProjectData source)
		{
			BOStandardDataBuffer.UpdateContent(DataBuffer, source);

			// master
			if(source.dataFlags[ProjectDataFlags.Master])
			{
				DataBuffer.ParentFolder = source.FolderId.HasValue ? Parent.GlobalLibrary.Folders.Resolve(source.FolderId.Value) : null;
				DataBuffer.TeamLeader = source.TeamLeader;
				DataBuffer.Solicitation = source.Solicitation;
				DataBuffer.IssuingOffice = source.IssuingOffice;
				DataBuffer.Creator = source.CreatorId.HasValue ? Parent.Users.Resolve(source.CreatorId.Value) : null;
				// The stored date is treated as UTC and converted to local time, matching the
				// ToUniversalTime call in PushContent.
				DataBuffer.CreationDate = source.CreationDate.ToLocalTime();
			}
			// info
			if(source.dataFlags[ProjectDataFlags.Master1])
			{
				// info
				ProjectDataBuffer.SettingsHandler.UpdateContent(DataBuffer, source.Settings);
			}
}

		/// <summary>
		/// Mirrors UpdateContent in the opposite direction. When the folder or creator is null, the
		/// corresponding id on the target is not assigned here.
		/// </summary>
		protected override void PushContent(ProjectData target)
		{
			BOStandardDataBuffer.PushContent(DataBuffer, target);

			// master
			if(target.dataFlags[ProjectDataFlags.Master])
			{
				if(ParentFolder != null)
					target.FolderId = DataBuffer.ParentFolder.Id;
				target.TeamLeader = DataBuffer.TeamLeader;
				target.Solicitation = DataBuffer.Solicitation;
				target.IssuingOffice = DataBuffer.IssuingOffice;
				if(DataBuffer.Creator != null)
					target.CreatorId = DataBuffer.Creator.Id;
				target.CreationDate = DataBuffer.CreationDate.ToUniversalTime();
			}
			// info
			if(target.dataFlags[ProjectDataFlags.Master1])
			{
				// The settings come from the same handler that UpdateContent uses, so both
				// directions use one mapping.
				target.Settings = ProjectDataBuffer.SettingsHandler.GetContent(DataBuffer);
			}
		}

		/// <summary>
		/// Each flag group is marked modified when the current buffer differs from the original
		/// buffer. Master uses MasterDataEquals and Master1 uses InfoDataEquals.
		/// </summary>
		protected override void UpdateModificationFlags()
		{
			editContext.SetModificationFlags(ProjectDataFlags.Master, !dataBuffer.MasterDataEquals(editContext.OriginalDataBuffer));
			editContext.SetModificationFlags(ProjectDataFlags.Master1, !dataBuffer.InfoDataEquals(editContext.OriginalDataBuffer));
		}

		protected override void DisposeChildContent()
		{
			// The permission view is released before the base disposes the child content.
			DisposePermissionInfo();

			base.DisposeChildContent();
		}

		protected override BOValidationRule[] GetValidationRules() { return rules; }
		#endregion
		#region Properties
		// Name
		public String Name
		{
			// Each public property goes through its shared descriptor rather than the buffer, so
			// the descriptor's get and set logic applies, for example the length limits below.
			get { return Properties.NameProperty.GetDescriptor().GetValue(this); }
			set { Properties.NameProperty.GetDescriptor().SetValue(this, value); }
		}

		// Description
		public String Description
		{
			get { return Properties.DescriptionProperty.GetDescriptor().GetValue(this); }
			set { Properties.DescriptionProperty.GetDescriptor().SetValue(this, value); }
		}

		public String TeamLeader
		{
			get { return Properties.TeamLeaderProperty.GetDescriptor().GetValue(this); }
			set { Properties.TeamLeaderProperty.GetDescriptor().SetValue(this, value); }
		}

		public String Solicitation
		{
			get { return Properties.SolicitationProperty.GetDescriptor().GetValue(this); }
			set { Properties.SolicitationProperty.GetDescriptor().SetValue(this, value); }
		}

		public String IssuingOffice
		{
			get { return Properties.IssuingOfficeProperty.GetDescriptor().GetValue(this); }
			set { Properties.IssuingOfficeProperty.GetDescriptor().SetValue(this, value); }
		}

		// ParentFolder
		public Folder ParentFolder
		{
			get { return ParentFolderProperty.GetDescriptor().GetValue(this); }
			set { ParentFolderProperty.GetDescriptor().SetValue(this, value); }
		}
		/// <summary>
		/// Tells the folder system that projects belong in project folders.
		/// </summary>
		FolderCategory IFolderItem.ParentFolderType { get { return FolderCategory.Project; } }

		// Creator
		public User Creator { get { return Properties.CreatorProperty.GetDescriptor().GetValue(this); } }
		/// <summary>
		/// Reads the buffer directly, skipping the descriptor that the public Creator property
		/// uses.
		/// </summary>
		internal User CreatorInternal{ get { return dataBuffer.Creator; } }

		// CreationDate
		public DateTime CreationDate { get { return Properties.CreationDateProperty.GetDescriptor().GetValue(this); } }

		// RptHeadLines
		public String[] RptHeadLines
		{
			// The getter returns a fresh copy and the setter copies entries in, so the caller's
			// array is never shared with the buffer.
			get { return Properties.RptHeadLinesProperty.GetDescriptor().GetValue(this); }
			set { Properties.RptHeadLinesProperty.GetDescriptor().SetValue(this, value); }
		}

		// RptFooter
		public String RptFooter
		{
			get { return Properties.RptFooterProperty.GetDescriptor().GetValue(this); }
			set { Properties.RptFooterProperty.GetDescriptor().SetValue(this, value); }
		}

		/// <summary>
		/// Goes through the RptHeadLines setter, so the defaults are copied entry by entry and
		/// still checked against the 50-character limit.
		/// </summary>
		public void RestoreHeaderDefaults()
		{
			RptHeadLines = ParentWorkspace.ReportDefaults.RptHeadLines;
		}
		#endregion
		#region Methods
		/// <summary>
		/// Preconditions, in order: this project is not being edited and may be edited, the
		/// proposal is not being edited and is locked, and its currency equals the global library
		/// currency. Everything after that runs in one transaction that is committed only at the
		/// end. If any step throws, Commit is skipped and the using block disposes the transaction.
		/// </summary>
		internal void Add(Proposal proposal, IEditClient client)
		{
			EnsureStateCondition(!IsEditing());
			EnsureCanEdit();
			EnsureStateCondition(!proposal.IsEditing());
			if (!proposal.Locked)
				throw new BOException(proposal, BOExceptionMessage.ProjectItem_ProposalNotLocked);
			if (proposal.Currency != Parent.GlobalLibrary.Currency)
				throw new BOException(proposal, BOExceptionMessage.ProjectItem_InvalidProposalCurrency);
			EnsureStateCondition(proposal.Locked);
		
			using (Transaction transaction = BeginTransaction())
			{
				// put lock
				LockSet lockSet = PutEditLock();
				// The lock set is pushed only when PutEditLock returns one.
				if (lockSet != null) transaction.Push(lockSet, true);

				// move proposal to root folder and unsave its state
				if (proposal.ParentFolder != null)
				{
					// do not log command
					LoggableEditClient editClient = new LoggableEditClient(null) { EnableLog = false };
					// A separate edit session with logging switched off moves the proposal to the
					// root folder. If EndEdit throws, the edit is cancelled and the exception
					// rethrown, so the proposal keeps its folder.
					proposal.BeginEdit(editClient);
					try
					{
						proposal.ParentFolder = null;

						proposal.EndEdit(editClient);
					}
					catch
					{
						proposal.CancelEdit(editClient);

						throw;
					}
				}

				// add project item
				ProjectItem item = Items.AddNewCore(client, proposal);

				// save
				try
				{
					// A null client is passed on as null; on failure the new item's edit is
					// cancelled before the exception propagates.
					item.EndEdit(client != null ? client.Client : null);
				}
				catch
				{
					item.CancelEdit(client != null ? client.Client : null);

					throw;
				}

				// Commit is reached only after both the folder move and the item save have
				// succeeded.
				transaction.Commit();
			}
		}
		#endregion

		#region DataFlags
		/// <summary>
		/// Info is another name for Master1, and All combines the master and settings groups.
		/// </summary>
		internal sealed class DataFlags : BusinessEntity.DataFlags
		{
			internal const CoreDataFlags Master1 = CoreDataFlags.Master1;
			internal const CoreDataFlags Info = CoreDataFlags.Master1;
			internal const CoreDataFlags All = Master | Master1;

			private DataFlags()
			{
			}
		}
		#endregion
		#region Descriptor
		public sealed class Descriptor : BODescriptor
		{
			#region IBODescriptor members
			/// <summary>
			/// Maps each project property id to its shared descriptor, and any other id falls
			/// through to the base descriptor. RptFootLines resolves to the footer descriptor.
			/// </summary>
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				if (propertyId == PropertyIds.Name)
					return Properties.NameProperty.GetDescriptor();
				if (propertyId == PropertyIds.Description)
					return Properties.DescriptionProperty.GetDescriptor();
				if (propertyId == PropertyIds.TeamLeader)
					return Properties.TeamLeaderProperty.GetDescriptor();
				if (propertyId == PropertyIds.Solicitation)
					return Properties.SolicitationProperty.GetDescriptor();
				if (propertyId == PropertyIds.IssuingOffice)
					return Properties.IssuingOfficeProperty.GetDescriptor();
				if (propertyId == PropertyIds.ParentFolder)
					return ParentFolderProperty.GetDescriptor();
				if (propertyId == PropertyIds.RptHeadLines)
					return Properties.RptHeadLinesProperty.GetDescriptor();
				if (propertyId == PropertyIds.RptFootLines)
					return Properties.RptFooterProperty.GetDescriptor();
				return base.GetPropertyDescriptor(propertyId);
			}
			#endregion
		}
		#endregion
		#region Properties
		public abstract class Properties : BusinessObject.Properties
		{
			protected Properties() { }

			// NameProperty
			public sealed class NameProperty : BONamePropertyDescriptor<Project>
			{
				#region Singleton
				private static readonly NameProperty sharedDescriptor = new NameProperty();

				[DebuggerStepThrough]
				public static NameProperty GetDescriptor() => sharedDescriptor;
				private NameProperty() { }
				#endregion
				#region IBOPropertyDescriptor<Project> members
				protected override BOPropertyValue<String> CoreGetValue(Project component)
				{
					return component.dataBuffer.Name;
				}

				protected override void CoreSetValue(Project component, BOPropertyValue<String> value)
				{
					component.dataBuffer.Name = value.Value;
				}

				/// <summary>
				/// Project names are limited to 20 characters.
				/// </summary>
				protected override Int32 CoreGetMaxLength(IComponentContext context) => 20;
				#endregion
			}

			// DescriptionProperty
			public sealed class DescriptionProperty : BODescriptionPropertyDescriptor<Project>
			{
				#region Singleton
				private static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();

				[DebuggerStepThrough]
				public static DescriptionProperty GetDescriptor() => sharedDescriptor;
				private DescriptionProperty() { }
				#endregion
				#region IBOPropertyDescriptor<Project> members
				protected override BOPropertyValue<String> CoreGetValue(Project component)
				{
					return component.dataBuffer.Description;
				}

				protected override void CoreSetValue(Project component, BOPropertyValue<String> value)
				{
					component.dataBuffer.Description = value.Value;
				}
				#endregion
			}

			// Team Leader
			public sealed class TeamLeaderProperty : BOPlainTextPropertyDescriptor<Project>
			{
				#region Singleton
				private static readonly TeamLeaderProperty sharedDescriptor = new TeamLeaderProperty();

				[DebuggerStepThrough]
				public static TeamLeaderProperty GetDescriptor() => sharedDescriptor;
				/// <summary>
				/// The property id passed to the base ties this descriptor to the id that
				/// Descriptor checks.
				/// </summary>
				private TeamLeaderProperty() : base(PropertyIds.TeamLeader) { }
				#endregion
				#region IBOPropertyDescriptor<Project> members
				protected override BOPropertyValue<String> CoreGetValue(Project component)
				{
					return component.dataBuffer.TeamLeader;
				}

				protected override void CoreSetValue(Project component, BOPropertyValue<String> value)
				{
					component.dataBuffer.TeamLeader = value.Value;
				}
				#endregion
			}

			// Solicitation
			public sealed class SolicitationProperty : BOPlainTextPropertyDescriptor<Project>
			{
				#region Singleton
				private static readonly SolicitationProperty sharedDescriptor = new SolicitationProperty();

				[DebuggerStepThrough]
				public static SolicitationProperty GetDescriptor() => sharedDescriptor;
				private SolicitationProperty() : base(PropertyIds.Solicitation) { }
				#endregion
				#region IBOPropertyDescriptor<Project> members
				protected override BOPropertyValue<String> CoreGetValue(Project component)
				{
					return component.dataBuffer.Solicitation;
				}

				protected override void CoreSetValue(Project component, BOPropertyValue<String> value)
				{
					component.dataBuffer.Solicitation = value.Value;
				}
				#endregion
			}

			// IssuingOffice
			public sealed class IssuingOfficeProperty : BOPlainTextPropertyDescriptor<Project>
			{
				#region Singleton
				private static readonly IssuingOfficeProperty sharedDescriptor = new IssuingOfficeProperty();

				[DebuggerStepThrough]
				public static IssuingOfficeProperty GetDescriptor() => sharedDescriptor;
				private IssuingOfficeProperty() : base(PropertyIds.IssuingOffice) { }
				#endregion
				#region IBOPropertyDescriptor<Project> members
				protected override BOPropertyValue<String> CoreGetValue(Project component)
				{
					return component.dataBuffer.IssuingOffice;
				}

				protected override void CoreSetValue(Project component, BOPropertyValue<String> value)
				{
					component.dataBuffer.IssuingOffice = value.Value;
				}
				#endregion
			}

			// CreatorProperty
			public sealed class CreatorProperty : BOReferencePropertyDescriptor<Project, User>
			{
				public static CreatorProperty GetDescriptor() => sharedDescriptor;

				#region Singleton
				static readonly CreatorProperty sharedDescriptor = new CreatorProperty();

				private CreatorProperty() : base(PropertyIds.Creator)
				{
					// empty
				}
				#endregion
				#region IBOPropertyDescriptor<Project, User> members
				/// <summary>
				/// Creator is always reported as read-only. The set path below writes the buffer
				/// only where the base descriptor allows it.
				/// </summary>
				protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
				{
					return true;
				}

				protected override BOPropertyValue<User> CoreGetValue(Project component)
				{
					return new BOPropertyValue<User>(component.DataBuffer.Creator);
				}

				protected override void CoreSetValue(Project component, BOPropertyValue<User> value)
				{
					component.DataBuffer.Creator = value.Value;
				}
				#endregion
			}

			// CreationDateProperty
			public sealed class CreationDateProperty : BODateTimeInfoPropertyDescriptor<Project>
			{
				public static CreationDateProperty GetDescriptor() => sharedDescriptor;

				#region Singleton
				static readonly CreationDateProperty sharedDescriptor = new CreationDateProperty();

				private CreationDateProperty() : base(PropertyIds.CreationDate)
				{
					// empty
				}
				#endregion
				#region IBOPropertyDescriptor<Project> members
				/// <summary>
				/// Only a getter is overridden; the creation date is set in OnInitializeNew and
				/// UpdateContent.
				/// </summary>
				protected override BOPropertyValue<DateTime> CoreGetValue(Project component)
				{
					return new BOPropertyValue<DateTime>(component.dataBuffer.CreationDate);
				}
				#endregion
			}

			// RptHeadLinesProperty
			public sealed class RptHeadLinesProperty : BOPropertyDescriptor<Project, String[]>
			{
				#region Singleton
				private static readonly RptHeadLinesProperty sharedDescriptor = new RptHeadLinesProperty();

				[DebuggerStepThrough]
				public static RptHeadLinesProperty GetDescriptor() => sharedDescriptor;
				private RptHeadLinesProperty() : base(PropertyIds.RptHeadLines) { }
				#endregion
				#region IBOPropertyDescriptor members
				/// <summary>
				/// Head lines count as available only when the Master1 group has been loaded.
				/// </summary>
				protected override CoreDataFlags CoreDataAvailableFlags => ProjectDataFlags.Master1;

				protected override BOPropertyValue<String[]> CoreGetValue(Project component)
				{
					// Copies exactly the first four entries into a new array, so editing the
					// returned array does not change the buffer.
					String[] itemCopy = new String[4];
					Array.Copy(component.dataBuffer.RptHeadLines, itemCopy, 4);
					return itemCopy;
				}

				protected override void CoreSetValue(Project component, BOPropertyValue<String[]> value)
				{
					// If any line is longer than 50 characters, the whole value is rejected before
					// anything is copied; for example, one 51-character line throws and all four
					// stored lines stay as they were. Four entries are then copied, so the value
					// needs at least four elements.
					if (ArrayUtils.GetMaxItemLength(value.Value) > 50)
						throw new BOPropertyException(component, this);

					Array.Copy(value.Value, component.dataBuffer.RptHeadLines, 4);
				}
				#endregion
			}

			// RptFooterProperty
			public sealed class RptFooterProperty : BOTextPropertyDescriptor<Project>
			{
				#region Singleton
				private static readonly RptFooterProperty sharedDescriptor = new RptFooterProperty();

				[DebuggerStepThrough]
				public static RptFooterProperty GetDescriptor() => sharedDescriptor;
				private RptFooterProperty() : base(PropertyIds.RptFootLines) { }
				#endregion
				#region IBOPropertyDescriptor<Project> members
				/// <summary>
				/// The footer is plain text, is not trimmed, and is limited to 250 characters.
				/// </summary>
				public override TextFormatType FormatType => TextFormatType.Plain;

				public override TextTrimming Trimming => TextTrimming.None;

				protected override Int32 CoreGetMaxLength(IComponentContext context) => 250;

				/// <summary>
				/// Like the head lines, the footer is available only with the Master1 group loaded.
				/// </summary>
				protected override CoreDataFlags CoreDataAvailableFlags => ProjectDataFlags.Master1;

				protected override BOPropertyValue<String> CoreGetValue(Project component)
				{
					return component.dataBuffer.RptFooter;
				}

				protected override void CoreSetValue(Project component, BOPropertyValue<String> value)
				{
					component.dataBuffer.RptFooter = value.Value;
				}
				#endregion
			}
		}
		#endregion

		#region Access rights section
		/// <summary>
		/// Created lazily on first access inside an accessible scope and cached until
		/// DisposePermissionInfo releases it.
		/// </summary>
		private ProjectPermissionInfoProjectView permissionInfo;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public ProjectPermissionInfoProjectView PermissionInfo
		{
			get
			{
				using (OpenAccessibleScope())
					return permissionInfo ?? (permissionInfo = new ProjectPermissionInfoProjectView(this));
			}
		}
		void DisposePermissionInfo()
		{
			if (permissionInfo == null)
				return;
			permissionInfo.Dispose();
			// Clearing the field lets the next PermissionInfo access build a new view.
			permissionInfo = null;
		}

		/// <summary>
		/// Visibility is decided by the current user's project permissions for this project.
		/// </summary>
		internal override bool IsViewable()
		{
			return Parent.CurrentUser.ProjectPermissionInfo.GetAllowView(this);
		}

		/// <summary>
		/// After the base update, each item's proposal is told that its project's visibility
		/// changed. This step is skipped when the items collection was never created.
		/// </summary>
		internal override void OnVisibleStateChanged()
		{
			base.OnVisibleStateChanged();

			if (items == null)
				return;
			foreach (var item in items.items)
				item.Proposal.OnParentProjectVisibleStateChanged();
		}
		internal void OnPermissionInfoChanged(ProjectPermissionInfo info)
		{
			// Visible state is recomputed only for an attached project when the changed permission
			// belongs to the current user.
			if (StateIs(StateFlags.Attached) && info.User.IsCurrentUser())
				parentCollection.UpdateVisibleState(this);
		}
		#endregion

		#region IComponentContext Members
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		Workspace IComponentContext.Workspace { get { return ParentWorkspace; } }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		Library IComponentContext.Library { get { return ParentWorkspace.GlobalLibrary; } }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		Proposal IComponentContext.Proposal { get { return null; } }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		Project IComponentContext.Project { get { return this; } }
		#endregion

		#region Children
		/// <summary>
		/// Each public child property resolves its collection through the matching manager on every
		/// access. Code in this class reads the items field directly.
		/// </summary>
		internal ProjectCostElementCollection costElements;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public ProjectCostElementCollection CostElements => Manager.CostElement.ResolveCollection(this);

		internal ProjectItemCollection items;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public ProjectItemCollection Items => Manager.Item.ResolveCollection(this);

		internal ProjectResourceCollection resources;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public ProjectResourceCollection Resources => Manager.Resource.ResolveCollection(this);

		internal ProjectSummaryFieldCollection summaryFields;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public ProjectSummaryFieldCollection SummaryFields => Manager.SummaryField.ResolveCollection(this);
		#endregion
	}
}
