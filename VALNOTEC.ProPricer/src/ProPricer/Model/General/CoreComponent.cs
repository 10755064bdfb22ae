/*
 * Gives every component its shared lifecycle, state, security, pinning, open/close, transaction
 * and locking behavior, all driven by the bitmask in `state`. Initialization runs as
 * BeginInitialize, then EndInitialize or AbortInitialize. Dispose runs once, under the workspace
 * synchronization scope. Pins, open requests, security demands, transaction-context lookups and
 * lock requests each walk upward through Parent or the container chain, so one call on a child can
 * act on all of its ancestors. Open and pin are counted: only the first open or pin and the last
 * close or unpin run the hooks. The component's context is resolved on first use and then cached
 * in `componentContext`.
 */
using System;
using System.Diagnostics;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.Core;

namespace VALNOTEC.ProPricer.Model.General
{
	/// <summary>
	/// Core support for Component objects.
	/// This class is inherited by all components and provides their
	/// core behaviors.
	/// </summary>
	[Serializable]
	public abstract class CoreComponent : ICoreComponent, ITrackableComponent, ISecureComponent, IComponentContextProvider
	{
		// Fields
		//=================================================
		protected StateFlags			state			= StateFlags.Uninitialized;

		/// <summary>
		/// Number of outstanding Pin calls. The Pinned flag is set when this goes from 0 to 1 and
		/// cleared when it returns to 0.
		/// </summary>
		private uint					pinCount		= 0;
		/// <summary>
		/// Number of outstanding opens. Only the first open runs OnOpen, and only the matching last
		/// close runs OnClose.
		/// </summary>
		private uint					openCount		= 0;
		/// <summary>
		/// Filled on first read of ComponentContext. It stays null only while GetContext keeps
		/// returning null.
		/// </summary>
		private IComponentContext		componentContext = null;


		// Construction
		//=================================================
		internal CoreComponent()
		{
		}


		// Initialize and Dispose
		//=================================================
		protected virtual void OnPreInitialize()
		{
		}

		/// <summary>
		/// Marks the component as Initializing. CoreIsAccessible treats that state as accessible,
		/// so guarded members already work while setup is still running.
		/// </summary>
		protected void BeginInitialize()
		{
			SetStateFlags( StateFlags.Initializing, true );
		}

		/// <summary>
		/// Clears Initializing and disposes. The component never reaches Initialized, so it is left
		/// unusable.
		/// </summary>
		protected void AbortInitialize()
		{
			SetStateFlags( StateFlags.Initializing, false );
			Dispose();
		}

		/// <summary>
		/// Initializing is cleared and Initialized set before OnInitialized runs, so that hook sees
		/// the final state.
		/// </summary>
		protected void EndInitialize()
		{
			SetStateFlags( StateFlags.Initializing, false );
			SetStateFlags( StateFlags.Initialized, true );
			OnInitialized();
		}

		protected virtual void OnInitialized()
		{
		}


		/// <summary>
		/// The caller's variable is cleared before Dispose runs, so it no longer refers to the
		/// component even if Dispose throws.
		/// </summary>
		internal static void Dispose< T >( ref T component ) where T: class, ICoreComponent
		{
			var target = component;
			if( target != null )
			{
				component = null;
				target.Component.Dispose();
			}
		}

		internal static void Dispose( ICoreComponent target )
		{
			target?.Component.Dispose();
		}

		internal void Dispose()
		{
			using( Workspace.SynchronizationScope scope = this.OpenSynchronizationScope() )
			{
				// A repeated call, or a re-entrant call from inside OnDispose, returns here and
				// does nothing.
				if( StateIsAnyOf( StateFlags.Disposed | StateFlags.Disposing ) )
				{
					return;
				}

				SetStateFlags( StateFlags.Disposing, true );
				try
				{
					OnDispose();
				}
				finally
				{
					// Disposing is cleared even when OnDispose throws. Disposed is then not set,
					// so a later Dispose call runs the whole sequence again.
					SetStateFlags( StateFlags.Disposing, false );
				}

				SetStateFlags( StateFlags.Disposed, true );
				OnDisposed();
			}
		}

		protected virtual void OnDispose()
		{
			// All pins are dropped at once, and OnUnpinned runs a single time. Its ManageContent
			// call does nothing because Disposing is set, and it releases one pin on the parent.
			// Later Unpin calls return early because the component is disposed.
			if( pinCount != 0 )
			{
				pinCount = 0;
				OnUnpinned();
			}
		}

		protected virtual void OnDisposed()
		{
		}


		// Properties
		//=================================================
		public Workspace ParentWorkspace
		{
			get { return GetParentWorkspace(); }
		}

		protected virtual Workspace GetParentWorkspace()
		{
			return ComponentContext.Workspace;
		}


		public Library ParentLibrary
		{
			get { return ComponentContext as Library; }
		}


		public Proposal ParentProposal
		{
			get { return ComponentContext as Proposal; }
		}


		public CoreObject Parent
		{
			get { return ParentObject; }
		}


		internal CoreObject ParentObject
		{
			get { return GetParentObject(); }
		}

		protected abstract CoreObject GetParentObject();

		internal CoreComponent ParentContainer
		{
			get { return GetParentContainer(); }
		}

		protected abstract CoreComponent GetParentContainer();

		internal virtual bool IsContentOf( CoreObject component )
		{
			var parent = Parent;
			return parent != null && (parent == component || parent.IsContentOf( component ));
		}


		[DebuggerBrowsable( DebuggerBrowsableState.Never )]
		CoreComponent ICoreComponent.Component
		{
			get { return this; }
		}


		public IComponentContext ComponentContext
		{
			// `??` caches only non-null results, so a null context is looked up again on every
			// read.
			get { return componentContext ?? (componentContext = GetContext()); }
		}

		protected virtual IComponentContext GetContext()
		{
			// The context search starts at Parent rather than at this component.
			return Parent.FirstNodeOfType< IComponentContext >();
		}


		public ComponentCategory ComponentCategory
		{
			get
			{
				var context = ComponentContext;
				// Tested in the order Proposal, Library, Workspace, and the first matching type
				// wins. Any other context gives Undefined.
				if( context is Proposal )
				{
					return ComponentCategory.Proposal;
				}
				else if( context is Library )
				{
					return ComponentCategory.Library;
				}
				else if( context is Workspace )
				{
					return ComponentCategory.System;
				}
				return ComponentCategory.Undefined;
			}
		}


		[DebuggerBrowsable( DebuggerBrowsableState.Never )]
		IComponentContext IComponentContextProvider.Context
		{
			get { return ComponentContext; }
		}


		public bool IsUserAccessible()
		{
			using( Workspace.SynchronizationScope scope = this.OpenSynchronizationScope() )
			{
				return IsAccessible() && IsUserAccessibleInternal();
			}
		}

		internal bool IsUserAccessibleInternal()
		{
			return IsUserAccessibleCore();
		}

		protected virtual bool IsUserAccessibleCore()
		{
			return true;
		}


		public void DemandUserAccess()
		{
			using( Workspace.SynchronizationScope scope = OpenAccessibleScope() )
			{
				DemandUserAccessInternal();
			}
		}

		internal void DemandUserAccessInternal()
		{
			// While Editing, the whole demand is skipped, including the checks on every ancestor.
			if( !StateIs( StateFlags.Editing ) )
			{
				// Checks run in this order: the component must be alive, then its own rule, then
				// its parent. The parent repeats the same sequence, so the walk climbs until
				// Parent is null or an ancestor is Editing.
				EnsureIsAccessible();
				DemandUserAccessCore();
				DemandParentUserAccessCore();
			}
		}

		protected virtual void DemandUserAccessCore()
		{
			if( !IsUserAccessibleCore() )
			{
				throw new ComponentSecurityException( PermissionSet.Access, this );
			}
		}

		protected virtual void DemandParentUserAccessCore()
		{
			Parent?.DemandUserAccessInternal();
		}


		public PermissionSet GetPermissions()
		{
			using( Workspace.SynchronizationScope scope = OpenAccessibleScope() )
			{
				return GetPermissionsCore();
			}
		}

		protected virtual PermissionSet GetPermissionsCore()
		{
			return SecurityManager.GetPermissions( this );
		}

		internal virtual IComponentContext GetSecurityContext()
		{
			return ComponentContext;
		}


		public void DemandPermissions( PermissionSet items )
		{
			using( Workspace.SynchronizationScope scope = OpenAccessibleScope() )
			{
				DemandUserAccessInternal();
				DemandPermissionsCore( items );
			}
		}

		protected virtual void DemandPermissionsCore( PermissionSet items )
		{
			// Every requested permission must be granted; one missing item throws with the full
			// requested set.
			if( !GetPermissionsCore().AllowAll( items ) )
			{
				throw new ComponentSecurityException( items, this );
			}
		}
		

		internal virtual bool IsViewable()
		{
			return true;
		}


		internal ISecurityController GetSecurityController()
		{
			// A controller supplied by the security context takes precedence. Otherwise the
			// component's own SecurityManager decides.
			return SecurityContext.SecurityController ?? SecurityManager;
		}

		internal virtual void DemandModifyPermission( PermissionSet item )
		{
			GetSecurityController().DemandPermissions( this, item );
			// After this component's own demand, each ancestor is asked whether this component's
			// content may be modified.
			DemandModifyParentContentPermission( this );
		}

		protected virtual void DemandModifyParentContentPermission( CoreComponent target )
		{
			Parent?.DemandModifyContentPermission( target );
		}


		public StateFlags ComponentState
		{
			// Masking with all bits set returns the complete current state.
			get { return GetStateFlags( (StateFlags)~0 ); }
		}

		internal bool StateIs( StateFlags flags )
		{
			// True only when every requested bit is set. With state Initialized alone,
			// StateIs(Initialized | Loaded) is false.
			return GetStateFlags( flags ) == flags;
		}

		internal bool StateIsAnyOf( StateFlags flags )
		{
			// True when at least one requested bit is set. The masked result is compared against
			// Uninitialized as the empty value.
			return GetStateFlags( flags ) != StateFlags.Uninitialized;
		}

		internal virtual StateFlags GetStateFlags( StateFlags flags )
		{
			return state & flags;
		}

		internal void SetStateFlags( StateFlags flags, bool newFlagValue = true )
		{
			StateHelper.SetStateFlags( ref state, flags, newFlagValue );
		}

		internal void EnsureStateCondition( bool condition )
		{
			if( !condition )
			{
				throw new InvalidOperationException();
			}
		}

		internal void EnsureStateIs( StateFlags flags )
		{
			EnsureStateCondition( StateIs( flags ) );
		}

		internal void EnsureStateIsAnyOf( StateFlags flags )
		{
			EnsureStateCondition( StateIsAnyOf( flags ) );
		}


		public bool IsHidden()
		{
			return StateIs( StateFlags.Hidden );
		}

		internal bool IsVisible()
		{
			return !StateIs( StateFlags.Hidden );
		}

		internal virtual void OnVisibleStateChanged()
		{
		}


		public bool IsAccessible()
		{
			// IsUndefined is the exact negation of this expression.
			return CoreIsAccessible() && !CoreIsUndefined();
		}

		protected virtual bool CoreIsAccessible()
		{
			// Initializing counts as accessible, while Disposed or Deleted override it.
			return StateIsAnyOf( StateFlags.Initialized | StateFlags.Initializing ) && !StateIsAnyOf( StateFlags.Disposed | StateFlags.Deleted );
		}

		internal void EnsureIsAccessible()
		{
			// A disposed component gets ObjectDisposedException; other inaccessible states get
			// InvalidOperationException.
			EnsureIsNotDisposed();
			EnsureStateCondition( IsAccessible() );
		}

		internal Workspace.SynchronizationScope OpenAccessibleScope()
		{
			// The scope is entered before the check and exited if the check throws, so a failed
			// check leaves no scope open. On success the caller owns the scope and must dispose
			// it.
			var scope = ComponentContext.Workspace.OpenSynchronizationScope();
			try
			{
				EnsureIsAccessible();
				return scope;
			}
			catch
			{
				scope.Exit();
				throw;
			}
		}


		public bool IsDisposed()
		{
			return StateIs( StateFlags.Disposed );
		}

		internal void EnsureIsNotDisposed()
		{
			if( IsDisposed() )
			{
				throw new ObjectDisposedException( GetType().Name );
			}
		}


		public bool IsUndefined()
		{
			return !CoreIsAccessible() || CoreIsUndefined();
		}

		protected virtual bool CoreIsUndefined()
		{
			return false;
		}


		public bool IsDeleted()
		{
			return StateIs( StateFlags.Deleted );
		}


		public bool IsOpened()
		{
			return StateIs( StateFlags.Opened );
		}


		public bool IsPersistent()
		{
			return StateIs( StateFlags.Persistent );
		}


		internal bool IsPinned()
		{
			return StateIs( StateFlags.Pinned );
		}


		public bool IsLoaded()
		{
			return StateIs( StateFlags.Loaded );
		}

		internal void EnsureIsLoaded()
		{
			EnsureStateCondition( IsLoaded() );
		}

		protected bool IsContentLocked()
		{
			return StateIsAnyOf( StateFlags.Opened | StateFlags.Editing | StateFlags.Pinned | StateFlags.Referenced );
		}

		internal virtual bool CanUnloadContent()
		{
			return IsPersistent() && !IsContentLocked();
		}

		internal void ManageContent()
		{
			// Content is offered for unloading only when the component is persistent, not locked,
			// and not being disposed.
			if( !StateIsAnyOf( StateFlags.Disposed | StateFlags.Disposing ) && CanUnloadContent() )
			{
				OnCanUnloadContent();
			}
		}

		protected abstract void OnCanUnloadContent();

		internal virtual void UnloadContent()
		{
		}



		internal static void UnloadChildContent( ICoreComponent childComponent )
		{
			if( childComponent != null )
			{
				childComponent.Component.UnloadContent();
			}
		}

		internal virtual void DeleteContent( IUndoContext undoContext )
		{
			throw new NotImplementedException();
		}

		internal static void DeleteChildContent( ICoreComponent childComponent, IUndoContext undoContext )
		{
			if( childComponent != null )
			{
				childComponent.Component.DeleteContent( undoContext );
			}
		}


		internal void Pin()
		{
			// Only the first pin sets the flag and pins the parent, so an ancestor holds one pin
			// per pinned child. For example, pinning a child twice gives the child a count of 2
			// and its parent a count of 1.
			if( ++pinCount == 1 )
			{
				SetStateFlags( StateFlags.Pinned, true );
				OnPinned();
			}
		}

		internal static void SafePin( CoreComponent component )
		{
			if( component != null )
			{
				component.Pin();
			}
		}

		protected virtual void OnPinned()
		{
			SafePin( Parent );
		}

		internal void Unpin()
		{
			// Ignored after disposal, because OnDispose has already reset the count and released
			// the parent.
			if( IsDisposed() )
			{
				return;
			}

			if( --pinCount == 0 )
			{
				SetStateFlags( StateFlags.Pinned, false );
				OnUnpinned();
			}
		}

		internal static void SafeUnpin( CoreComponent component )
		{
			if( component != null )
			{
				component.Unpin();
			}
		}

		protected virtual void OnUnpinned()
		{
			// Unloading is attempted before the parent pin is released, so the parent stays pinned
			// while this component unloads.
			ManageContent();
			SafeUnpin( Parent );
		}


		public void Open()
		{
			using( var scope = this.OpenSynchronizationScope() )
			{
				// The work goes to the component returned by GetOpenManager, which may be another
				// component.
				GetOpenManager().CoreOpen();
			}
		}

		public void Close()
		{
			using( var scope = this.OpenSynchronizationScope() )
			{
				var manager = GetCloseManager();
				// A null close manager means there is nothing to close.
				if( manager != null )
				{
					manager.CoreClose();
				}
			}
		}

		protected virtual CoreComponent GetOpenManager()
		{
			return this;
		}

		protected virtual CoreComponent GetCloseManager()
		{
			return this;
		}

			
		internal void CoreOpen()
		{
			EnsureIsAccessible();
			// Nested opens only raise the count. Only the first open pins the component and runs
			// OnOpen.
			if( ++openCount != 1 )
			{
				return;
			}

			Pin();
			try
			{
				OnOpen();
			}
			catch
			{
				// If OnOpen fails, the count and the pin are rolled back and Opened is never set,
				// so the component ends up as it was before the call.
				openCount = 0;
				Unpin();
				throw;
			}

			SetStateFlags( StateFlags.Opened, true );
		}

		internal void CoreClose()
		{
			// Closing something that is not opened throws. Each close must match a successful
			// Open.
			EnsureStateCondition( IsOpened() );
			if( --openCount != 0 )
			{
				return;
			}

			// On the final close, OnClose is skipped if the component is already disposed. The
			// flag is still cleared and the pin from the first open is released.
			if( !IsDisposed() )
			{
				OnClose();
			}

			SetStateFlags( StateFlags.Opened, false );
			Unpin();
		}

		protected virtual void OnOpen()
		{
		}

		protected virtual void OnClose()
		{
		}


		internal virtual DataManager DataManager
		{
			get	{ return ParentWorkspace.DataManager; }
		}

		internal BOEditManager EditManager
		{
			get { return DataManager.EditManager; }
		}

		internal LobStorageManager LobManager
		{
			get { return DataManager.LobStorageManager; }
		}


		internal SecurityManager SecurityManager
		{
			get { return GetSecurityManager(); }
		}

		protected virtual SecurityManager GetSecurityManager()
		{
			return ParentWorkspace.SecurityManager;
		}


		internal SystemEntityManager SystemEntityManager
		{
			get { return ParentWorkspace.SubEntityManager; }
		}

		internal LibraryEntityManager LibraryEntityManager
		{
			get { return ComponentContext.Library.SubEntityManager; }
		}

		internal ProposalEntityManager ProposalEntityManager
		{
			get { return ComponentContext.Proposal.SubEntityManager; }
		}


		internal static EntityId GetId( ICoreComponent component )
		{
			return ((IIdProvider)component).Id;
		}

		internal static EntityId? SafeGetId( ICoreComponent component )
		{
			var provider = component as IIdProvider;
			if( provider == null )
			{
				return null;
			}
			return provider.Id;
		}
			

		// Transaction Support
		//=================================================
		protected Transaction BeginTransaction()
		{
			var context = GetTransactionContext();
			// Inside an edit context, the new transaction is a child of that context. Otherwise
			// the DataManager starts an independent one.
			if( context != null )
			{
				return context.BeginChildTransaction();
			}
			return DataManager.BeginTransaction();
		}

		protected BOEditContext GetTransactionContext()
		{
			// The edit context is looked up through the parent chain first. Only if none is found
			// does it come from the current edit client's services.
			return GetParentTransactionContext() ?? EditClient.Current.GetService< BOEditContext >();
		}

		protected virtual BOEditContext GetParentTransactionContext()
		{
			// By default each level defers to its own parent, so the lookup climbs to the root
			// unless an override supplies a context.
			return Parent?.GetChildTransactionContext();
		}

		protected virtual BOEditContext GetChildTransactionContext()
		{
			return GetParentTransactionContext();
		}


		// Locking Support
		//=================================================
		protected virtual bool IsLockable()
		{
			return false;
		}

		protected virtual LockKey GetLockKey()
		{
			throw new NotImplementedException();
		}

		protected virtual CoreComponent GetLockContainer()
		{
			return GetParentContainer();
		}

		protected virtual void PutAdditionalReadLocks( ref LockRequest request )
		{
		}

		protected static void PutComponentLocks( CoreComponent component, ref LockRequest request, LockType type )
		{
			var transaction = component.DataManager.ActiveTransaction;
			var currentComponent = component;
			var currentType = type;
			LockRequest containerRequest = new LockRequest();
			// Climbs from the component through its lock containers. Each lockable, persistent
			// component adds its key with the current lock type.
			for( ;; )
			{
				if( currentComponent.IsLockable() )
				{
					if( currentComponent.IsPersistent() )
					{
						containerRequest.Add( currentComponent.GetLockKey(), currentType );
					}

					// The first lockable component that takes a Write lock adds its extra read
					// locks straight into the caller's request. Lockable containers above it are
					// then locked only for Read. Edit requests are not downgraded.
					if( currentType == LockType.Write )
					{
						currentComponent.PutAdditionalReadLocks( ref request );
						currentType = LockType.Read;
					}
				}

				currentComponent = currentComponent.GetLockContainer();
				if( currentComponent == null )
				{
					break;
				}
				var currentEntity = currentComponent as BusinessEntity;
				// An ancestor that is being edited, or that is edit-locked in the active
				// transaction, ends the walk. All collected container locks are then discarded,
				// including this component's own key.
				if( currentEntity != null && (currentEntity.IsEditing() || (transaction != null && transaction.IsEditLocked( currentEntity ))) )
				{
					return;
				}
			}

			if( containerRequest.Count == 0 )
			{
				return;
			}

			// Example: a Write lock on a lockable persistent item with a lockable persistent
			// parent yields item Write and parent Read. This is merged into whatever the request
			// already holds.
			if( request.Count == 0 )
			{
				request = containerRequest;
				return;
			}

			foreach( Lock containerLock in containerRequest )
			{
				request.Add( containerLock.Key, containerLock.Type );
			}
		}

		internal Data.Core.LockSet PutReadLock()
		{
			return PutLock( LockType.Read );
		}

		internal Data.Core.LockSet PutEditLock()
		{
			return PutLock( LockType.Edit );
		}

		internal void PutEditLock( ref LockRequest request )
		{
			PutLock( ref request, LockType.Edit );
		}

		private Data.Core.LockSet PutLock( LockType type )
		{
			LockRequest request = new LockRequest();
			PutLock( ref request, type );
			// Returns null when nothing needed locking, so callers must handle a null lock set.
			if( request.Count == 0 )
			{
				return null;
			}
			return DataManager.PutLocks( request );
		}

		protected virtual void PutLock( ref LockRequest request, LockType type )
		{
			PutComponentLocks( this, ref request, type );
		}


		// ToString - Will be called from debuggers to display the value of
		// the component.
		//=================================================
		public sealed override string ToString()
		{
			// Sealed so that debugger output stays uniform. Subclasses customize it only through
			// CoreDebugDisplay, and inaccessible components show only their state.
			return DebugDisplay();
		}

		private string DebugDisplay()
		{
			if( !IsAccessible() )
			{
				return DebugDisplay_State();
			}
			return CoreDebugDisplay();
		}

		protected virtual string CoreDebugDisplay()
		{
			return DebugDisplay_State();
		}

		protected string DebugDisplay_State()
		{
			return "State: {" + ComponentState + "}";
		}
	}
}
