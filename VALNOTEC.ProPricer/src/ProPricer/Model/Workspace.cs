/*
 * Root model object: it owns the data manager, the reference and security managers, the change log
 * and the app services, and it resolves the system entity collections on demand through
 * SystemEntityManager. The constructor opens the workspace. SetCurrentUser must be called next to
 * resolve and pin the user, store the user's allowed access tags, and create the chat and the
 * global library. Access to the model is serialized through scope structs that enter and leave the
 * data manager's model gate. When the current user's allowed tags change, child entities are
 * notified first, then the stored tag set is replaced, and then only the entities whose
 * accessibility changed raise a change. The file also holds the access tag set chain, its manager,
 * and a base manager for cover sheet info.
 */
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using D = VALNOTEC.ProPricer.Data;
using CS = VALNOTEC.ProPricer.Data.Core;
using ML = VALNOTEC.ProPricer.Model.General;
using BO = VALNOTEC.ProPricer.Model.General.BusinessObject;
using Core = VALNOTEC.ProPricer.Model.Core;

namespace VALNOTEC.ProPricer.Model
{
	public sealed class Workspace : CoreObject, IComponentContext, IIdProvider, IDisposable
	{
		// CoreModel
		private AccessTagManager accessTagManager;

		// Collections
		internal ProjectCollection projects;

		// SystemEntities
		private AppServices appServices;
		/// <summary>
		/// Slots for system entities. Of the public properties below, only Chat and AppServices
		/// read a field directly; the others resolve through SubEntityManager on every access.
		/// </summary>
		internal ArchiveJobLogCollection archiveJobLogs;
		internal CompanyInfo companyInfo;
		internal DefaultLockedProposalPermissionInfo defaultLockedProposalPermissionInfo;
		internal Chat chat;
		internal ProposalDefaults proposalDefaults;
		internal ProposalSelectionCollection proposalSelections;
		internal AccessTagCollection accessTags;
		internal RoleCollection roles;
		internal ReportDefaults reportDefaults;
		internal ArchiveJobCollection archiveJobs;
		internal UserCollection users;
		internal ReportCollection reports;
		internal ResourceSummaryDefinitionCollection resourceSummaryDefinitions;
		internal ProposalCollection proposals;
		internal MaterialCostRuleSetCollection materialCostRuleSets;
		internal CurrencyCollection currencies;
		internal SystemSettings systemSettings;

		// attributes
		private Library globalLibrary;
		// User
		private User currentUser; //primary for user's property values
		/// <summary>
		/// Tag set of the current user as last seen. OnCurrentUserContentChanged compares it by
		/// reference to decide whether tag-dependent entities must be told.
		/// </summary>
		private AccessTagSet currentUserAllowedTags;

		//services
		private Core.BOReferenceManager referenceManager;
		private CS.DataManager dataManager;
		private SystemEntityManager subEntityManager;
		
		/// <summary>
		/// Subscribers added through CollectionChanged; OnDispose drops them first.
		/// </summary>
		private CoreCollectionChangedEventHandler onCollectionChanged;

		internal AccessTagSet GetAccessTagSet(Data.Core.AccessTagDataContainer data)
		{
			// Data with no tags maps to the manager's shared EmptySet without resolving anything;
			// otherwise each stored tag is resolved and the manager builds the set.
			return (data.Data.Count == 0) ? this.AccessTagManager.EmptySet : this.AccessTagManager.GetTagSet(this.GetTags(data));
		}

		/// <summary>
		/// Lazy iterator: each stored tag is resolved through the AccessTags collection only as the
		/// manager consumes it.
		/// </summary>
		private IEnumerable<AccessTag> GetTags(Data.Core.AccessTagDataContainer data)
		{
			if (data.Data.Count == 0)
				yield break;

			var tags = this.AccessTags;
			foreach (var t in data.Data)
				yield return tags.Resolve(t);
		}

		internal AccessTagManager AccessTagManager
		{
			// Created on first access and reused after that.
			get { return this.accessTagManager ?? (this.accessTagManager = new AccessTagManager()); }
		}

		#region Public entity properties

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public ProjectCollection Projects
		{
			// Resolved through the project sub-entity manager each time rather than read from the
			// projects field.
			get { return SubEntityManager.Project.ResolveCollection(this); }
		}

		public AppServices AppServices { get { return this.appServices; } }
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public ArchiveJobLogCollection ArchiveJobLogs { get { return SubEntityManager.ArchiveJobLog.ResolveCollection(this); } }
		public CompanyInfo CompanyInfo { [DebuggerStepThrough]get { return SubEntityManager.CompanyInfo.ResolveItem(this); } }
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public DefaultLockedProposalPermissionInfo DefaultLockedProposalPermissionInfo { get { return SubEntityManager.DefaultLockedProposalPermissionInfo.ResolveItem(this); } }
		public ML.Chat Chat { get { return this.chat; } }
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public ProposalDefaults ProposalDefaults { get { return SubEntityManager.ProposalDefaults.ResolveItem(this); } }
		/// <summary>
		/// Set once in the constructor.
		/// </summary>
		public ChangeLog ChangeLog { get; }
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public ProposalSelectionCollection ProposalSelections { get { return SubEntityManager.ProposalSelection.ResolveCollection(this); } }
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public AccessTagCollection AccessTags { [DebuggerStepThrough]get { return SubEntityManager.AccessTag.ResolveCollection(this); } }
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public RoleCollection Roles { [DebuggerStepThrough]get { return SubEntityManager.Role.ResolveCollection(this); } }
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public ReportDefaults ReportDefaults { get { return SubEntityManager.ReportDefaults.ResolveItem(this); } }
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public ArchiveJobCollection ArchiveJobs { get { return SubEntityManager.ArchiveJob.ResolveCollection(this); } }
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public UserCollection Users { [DebuggerStepThrough]get { return SubEntityManager.User.ResolveCollection(this); } }
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public ReportCollection Reports { get { return SubEntityManager.Report.ResolveCollection(this); } }
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public ResourceSummaryDefinitionCollection ResourceSummaryDefinitions { get { return SubEntityManager.ResourceSummaryDefinition.ResolveCollection(this); } }
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public ProposalCollection Proposals { get { return SubEntityManager.Proposal.ResolveCollection(this); } }
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public MaterialCostRuleSetCollection MaterialCostRuleSets { get { return SubEntityManager.MaterialCostRuleSet.ResolveCollection(this); } }
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public CurrencyCollection Currencies { [DebuggerStepThrough]get { return SubEntityManager.Currency.ResolveCollection(this); } }
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public SystemSettings SystemSettings { get { return SubEntityManager.SystemSettings.ResolveItem(this); } }

		#endregion

		#region Constructor & Destructor

		internal Workspace(CS.DataManager dataManager)
		{
			// Setup is bracketed by BeginInitialize and EndInitialize, and the workspace is opened
			// only after all services exist and it is flagged persistent. No current user is set
			// here, so CurrentUser, Chat and GlobalLibrary stay null until SetCurrentUser runs.
			BeginInitialize();
			this.dataManager = dataManager;
			referenceManager = new Core.BOReferenceManager();
			SecurityManager = new Core.SecurityManager(this);
			appServices = new AppServices(this);
			ChangeLog = new ChangeLog(this);
			SetStateFlags(ML.StateFlags.Persistent, true);
			EndInitialize();
			Open();
		}

		internal void SetCurrentUser(D.EntityId userId)
		{
			this.currentUser = this.Users.Resolve(userId);
			// Pinning keeps the user object held while it is current; OnDispose unpins it.
			this.currentUser.Pin();

			// This snapshot is what later content changes are compared against by reference.
			this.currentUserAllowedTags = this.currentUser.AllowedAccessTagsInternal;

			this.chat = new Chat(this);

			this.globalLibrary = new Library(this);
		}

		internal override void UnloadContent()
		{
			// Unloading a workspace disposes it completely.
			this.Dispose();
		}

		void IDisposable.Dispose()
		{
			this.Dispose();
		}

		protected override void OnDispose()
		{
			// Subscribers are dropped first so that nothing is notified during teardown.
			this.onCollectionChanged = null;

			var currentUser = this.currentUser;
			if (currentUser != null)
			{
				// The field is cleared before Unpin, so CurrentUser reads null while the user is
				// released.
				this.currentUser = null;
				currentUser.Unpin();
			}

			// child entities
			if (subEntityManager != null)
			{
				// Child content is disposed through the manager, which is then cleared so the
				// SubEntityManager property would create a new one.
				subEntityManager.DisposeChildContent(this);
				subEntityManager = null;
			}

			if (this.globalLibrary != null)
			{
				this.globalLibrary.Dispose();
				this.globalLibrary = null;
			}

			if (this.systemSettings != null)
			{
				systemSettings.Dispose();
				systemSettings = null;
			}

			referenceManager = null;
			if (this.dataManager != null)
			{
				// The data manager is disposed last among the owned services. Once its field is
				// cleared, the scope methods and BeginTransaction, which all read it, can no
				// longer be used.
				this.dataManager.Dispose();
				this.dataManager = null;
			}
			base.OnDispose();
		}

		#endregion

		public SynchronizationScope OpenSynchronizationScope()
		{
			// The returned scope has already entered the gate once, and disposing it leaves the
			// gate.
			return new SynchronizationScope(this.dataManager.modelGate, true);
		}

		public SynchronizationScope CreateSynchronizationScope()
		{
			// The returned scope has not entered the gate; the caller enters it later with Enter.
			return new SynchronizationScope(this.dataManager.modelGate, false);
		}

		public ReleaseSynchronizationScope OpenReleaseSynchronizationScope()
		{
			// Gives up the gate entries this thread holds and takes them back when the returned
			// scope is disposed.
			return new ReleaseSynchronizationScope(this.dataManager.modelGate);
		}

		#region IIdProvider

		public D.EntityId Id
		{
			// The same constant is used as the identity in the lock key.
			get { return D.Core.DataConstants.GlobalLibraryId; }
		}

		#endregion

		public Library GlobalLibrary
		{
			get { return this.globalLibrary; }
		}

		public User CurrentUser
		{
			get { return this.currentUser; }
		}

		internal AccessTagSet CurrentUserAllowedTags
		{
			get { return this.currentUserAllowedTags; }
		}

		public int DatabaseVersion { get; internal set; }

		/// <summary>
		/// Transactions come straight from the data manager.
		/// </summary>
		public Transaction BeginTransaction()
		{
			return dataManager.BeginTransaction();
		}

		#region IComponentContext

		public VALNOTEC.Core.Null ParentCollection
		{
			get
			{
				// As the root, the workspace has no parent collection, parent object or parent
				// workspace, and it serves as its own context.
				return null;
			}
		}

		protected sealed override CoreObject GetParentObject()
		{
			return null;
		}

		protected sealed override CoreCollection GetParentCollection()
		{
			return null;
		}

		protected override ML.IComponentContext GetContext()
		{
			return this;
		}

		protected override Workspace GetParentWorkspace()
		{
			return null;
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		Workspace IComponentContext.Workspace
		{
			get { return this; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		Library IComponentContext.Library
		{
			get { return GlobalLibrary; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		Proposal IComponentContext.Proposal
		{
			// Proposal and Project have no value at workspace level.
			get { return null; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		Project IComponentContext.Project
		{
			get { return null; }
		}

		#endregion

		protected override string GetComponentDescription()
		{
			return BODescription.Workspace;
		}

		#region Concurrency

		protected sealed override bool IsLockable()
		{
			return true;
		}

		protected sealed override D.Core.LockKey GetLockKey()
		{
			// The lock key is built from the global library id with no second key part.
			return D.Core.LockKey.Create<Workspace>(D.Core.DataConstants.GlobalLibraryId, null);
		}
		#endregion

		internal Core.BOReferenceManager ReferenceManager
		{
			get { return this.referenceManager; }
		}

		internal override CS.DataManager DataManager
		{
			get { return this.dataManager; }
		}

		/// <summary>
		/// The manager is created on first use through the ref field, so OnDispose and
		/// OnCurrentUserContentChanged see null if it was never requested.
		/// </summary>
		internal SystemEntityManager SubEntityManager { get { return BORootManager<Workspace>.GetManager(ref this.subEntityManager, this); } }

		public SecurityManager SecurityManager { get; private set; }

		protected override SecurityManager GetSecurityManager()
		{
			return this.SecurityManager;
		}

		protected override void OnChildCollectionChanged(BusinessObjectCollection sender, CoreCollectionChangedEventArgs e)
		{
			// Only the users collection gets extra handling here; the base handler always runs
			// afterwards.
			if (sender == users)
			{
				// A change to the current user's own item may alter the allowed tags.
				if (e.Reason == CoreCollectionChangeReason.ItemChanged && e.Item == currentUser)
					OnCurrentUserContentChanged();

				// Every users change is passed on to the chat's user list, if the chat and that
				// list exist.
				chat?.users?.OnUserCollectionChanged(e);
			}

			base.OnChildCollectionChanged(sender, e);
		}
		public event CoreCollectionChangedEventHandler CollectionChanged
		{
			add { onCollectionChanged += value; }
			remove { onCollectionChanged -= value; }
		}

		/// <summary>
		/// Raises CollectionChanged with the collection that changed as sender, and does nothing
		/// when there are no subscribers.
		/// </summary>
		internal void RaiseOnChanged(ICoreObservableCollection sender, CoreCollectionChangedEventArgs e)
		{
			var handler = this.onCollectionChanged;
			if (handler != null)
				handler.SafeInvoke(sender, e);
		}

		private void OnCurrentUserContentChanged()
		{
			var allowedTags = currentUser.AllowedAccessTagsInternal;
			// Only a different set object counts as a change; if the same object is returned, no
			// work is done.
			if (!object.ReferenceEquals(currentUserAllowedTags, allowedTags))
			{
				var ctx = new CurrentUserAllowedTagsChangeContext();
				// Child entities record their notification targets in the context. If the
				// sub-entity manager was never created, the list stays as the context made it.
				subEntityManager?.OnCurrentUserAllowedTagsChanging(ctx);

				// order is important:
				// 1. notify child entities
				// 2. notify this and update
				this.currentUserAllowedTags = allowedTags;

				var targetInfo = ctx.TargetInfo;

				// keep only targets whose accessibility changed
				int i = 0, n = 0;
				// Compacts the target list in place, keeping order. For example, if the Item2
				// values are [true, false, true] and the current results are [true, true, false],
				// entries 1 and 2 move to slots 0 and 1 and n becomes 2.
				for (; i != targetInfo.Count; ++i)
				{
					var info = targetInfo[i];
					if (info.Item1.IsUserAccessibleInternal() != info.Item2)
					{
						if (i != n)
							targetInfo[n] = info;
						++n;
					}
				}

				// notify targets
				for (i = 0; i != n; ++i)
					targetInfo[i].Item1.RaiseOnChanged();
			}
		}

		/// <summary>
		/// Being a struct, each copy carries its own entered flag, so Exit or Dispose must be
		/// called on the same variable that entered.
		/// </summary>
		public struct SynchronizationScope : IDisposable
		{
			CS.DataManager.AccessGate gate;
			bool entered;

			internal SynchronizationScope(CS.DataManager.AccessGate gate, bool enter)
			{
				this.gate = gate;
				this.entered = false;
				if (enter)
					this.Enter();
			}

			internal CS.DataManager.AccessGate Gate
			{
				get { return gate; }
			}

			public bool Entered
			{
				get { return entered; }
			}

			public void Enter()
			{
				if (!this.entered)
				{
					// Enters the gate with a weight of 1 under the calling thread's
					// synchronization context. The flag makes repeated Enter calls do nothing.
					this.gate.Enter(1, Workspace.SynchronizationContext.Current);
					this.entered = true;
				}
			}

			public void Exit()
			{
				if (this.entered)
				{
					this.gate.Exit(1);
					this.entered = false;
				}
			}

			void IDisposable.Dispose()
			{
				this.Exit();
			}
		}

		/// <summary>
		/// Stores the number returned by gate.Release and enters that number again on Dispose. For
		/// example, if Release returns 2, Dispose calls Enter(2) once and then sets count to 0, so
		/// a second Dispose does nothing.
		/// </summary>
		public struct ReleaseSynchronizationScope : IDisposable
		{
			CS.DataManager.AccessGate gate;
			int count;

			internal ReleaseSynchronizationScope(CS.DataManager.AccessGate gate)
			{
				this.gate = gate;
				this.count = gate.Release();
			}

			public void Dispose()
			{
				if (this.count != 0)
				{
					this.gate.Enter(this.count);
					this.count = 0;
					this.gate = null;
				}
			}
		}

		/// <summary>
		/// The context is stored per thread, and a thread with none set falls back to the shared
		/// Default. Because the constructor is protected, other contexts come only from subclasses,
		/// which may override WaitTimeout.
		/// </summary>
		public class SynchronizationContext
		{
			[ThreadStatic]
			private static SynchronizationContext current;

			protected SynchronizationContext()
			{
			}

			public static SynchronizationContext Current
			{
				get { return current ?? SynchronizationContext.Default; }
				set { current = value; }
			}

			public virtual int WaitTimeout => -1;

			public static readonly SynchronizationContext Default = new SynchronizationContext();
		}
	}

	public sealed class AccessTagSet : BaseAccessTagSet<AccessTagSet, AccessTag>
	{
		internal AccessTagSet(AccessTagSet parent, AccessTag accessTag)
			: base(parent, accessTag)
		{
		}

		#region public members

		/// <summary>
		/// The same instance counts as sharing a tag; null or an empty set on either side shares
		/// none. Otherwise each chain steps back to the other's current position in turn until the
		/// tags match or a chain runs out. For example, with positions 9→5→2 against 7→5, the first
		/// chain moves to 5, the second moves to 5, and equal tags there return true.
		/// </summary>
		public bool HasCommonTagWith(AccessTagSet other)
		{
			if (ReferenceEquals(this, other))
				return true;

			if (other == null || IsEmpty() || other.IsEmpty())
				return false;

			// compare tags by position in descending order
			var tagSet1 = this;
			while (Descend(ref tagSet1, GetPosition(other.Tag)) &&
				Descend(ref other, GetPosition(tagSet1.Tag)))
			{
				if (tagSet1.Tag == other.Tag)
					return true;
			}

			return false;
		}

		private static int GetPosition(IAccessTag source)
		{
			return source.Position;
		}

		/// <summary>
		/// Follows Parent links while the tag's position is above the target position, and returns
		/// false once the chain is exhausted.
		/// </summary>
		private static bool Descend(ref AccessTagSet tagSet, int toPosition)
		{
			while (!tagSet.IsEmpty() && toPosition < GetPosition(tagSet.Tag))
				tagSet = tagSet.Parent;

			return !tagSet.IsEmpty();
		}

		public override string ToString()
		{
			// An empty set is shown as the MiscTexts.All text; otherwise the tag names are sorted
			// and joined with commas.
			return IsEmpty() ?
				Data.Core.MiscTexts.All :
				string.Join(", ", Items().SelectName().OrderBy(name => name));
		}
		#endregion
	}

	class AccessTagManager : AccessTagManager<AccessTagSet, AccessTag>
	{
		protected override AccessTagSet CreateAccessTagSet(AccessTagSet parent, AccessTag accessTag)
		{
			return new AccessTagSet(parent, accessTag);
		}

		public AccessTagSet GetTagSet(VALNOTEC.Core.Collections.SetBuffer<AccessTag> accessTags)
		{
			// Tags reach the base method sorted by Position in ascending order. Each one is
			// checked with EnsureIsAccessible as the base method consumes it.
			return base.GetTagSet(Validate(accessTags));
		}

		// checks a static state only - safe version
		private static IEnumerable<AccessTag> Validate(VALNOTEC.Core.Collections.SetBuffer<AccessTag> accessTags)
		{
			foreach (var tag in accessTags.OrderBy(x => ((IAccessTag)x).Position))
			{
				tag.EnsureIsAccessible(); // shouldn't throw
				yield return tag;
			}
		}
	}

	/// <summary>
	/// Base manager for cover sheet info objects, which it stores in a per-parent slot reached by
	/// reference.
	/// </summary>
	abstract class CoverSheetInfoManager<TParent, TObject> : BOParentContentManager<TParent, TObject, Data.Core.DTO.CoverSheetInfoData>
		where TParent : BusinessEntity
		where TObject : CoverSheetInfo<TParent, TObject>
	{
		#region BORootManager<TParent, ProposalCoverSheet>

		protected override void InitializeItem(TObject target, TParent parent)
		{
			target.Initialize(parent);
		}

		protected override void InitializeNewContent(TParent parent)
		{
			ref var item = ref GetItemRef(parent);
			// The new object is written straight into the parent's slot by reference.
			item = DefaultFactory<TObject>.CreateInstance();
			try
			{
				this.InitializeItem(item, parent);
			}
			catch
			{
				// If initialization throws, the slot is reset to default so that no
				// half-initialized object stays behind, and the original exception is rethrown.
				item = default(TObject);
				throw;
			}
		}

		protected override void UnloadContent(TParent parent)
		{
			// A copy of the slot is read, so the slot itself is not cleared here; an empty slot is
			// skipped.
			var target = GetItemRef(parent);
			if (target != null)
				target.UnloadContent();
		}
		#endregion
	}
}
