/*
 * Builds on the component base in three layers: collections, objects and editable objects.
 * Collections route change notifications to their own subscribers and then to the workspace. Each
 * collection takes its New, Persistent and Deleted state from its parent object, and its visible
 * count excludes hidden items. Objects find their parent through their collection, keep a change
 * counter, and pass unload decisions to their collection. Editable objects add edit-state queries
 * and skip content-permission demands while deleting or editing.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.Core.Collections;


namespace VALNOTEC.ProPricer.Model.General
{
	// Collections
	// * additions to CoreComponent
	//=================================================
	[Serializable]
	public abstract class CoreCollection : CoreComponent, ICoreCollection, IParentContent, ICountProvider, ICoreObservableCollection
	{
		// Fields
		//=================================================
		[NonSerialized]
		protected CoreCollectionChangedEventHandler	onChanged  = null;


		// Construction
		//=================================================
		private protected CoreCollection()
		{
		}


		// Dispose
		//=================================================
		protected override void OnDispose()
		{
			// Drops all subscribers so that no handler runs after disposal.
			onChanged = null;
			base.OnDispose();
		}


		// Basic Properties
		//=================================================
		internal abstract int CoreCount { get; }

		protected sealed override CoreComponent GetParentContainer()
		{
			// A collection's lock and content container is always its parent object.
			return Parent;
		}

		[DebuggerBrowsable( DebuggerBrowsableState.Never )]
		CoreCollection ICoreCollection.Component
		{
			get { return this; }
		}


		internal override StateFlags GetStateFlags( StateFlags flags )
		{
			var value = base.GetStateFlags( flags );

			// New, Persistent and Deleted come from both this collection and its parent, combined
			// with OR. A collection under a persistent object therefore reports Persistent, and
			// Parent must be non-null whenever these bits are queried.
			var compLinkFlags = (flags & (StateFlags.New | StateFlags.Persistent | StateFlags.Deleted));
			if( compLinkFlags != 0 )
			{
				value |= Parent.GetStateFlags( compLinkFlags );
			}

			return value;
		}

		
		// Content Management
		//=================================================
		protected virtual bool SupportsPartialContent()
		{
			return false;
		}

		protected sealed override void OnCanUnloadContent()
		{
			UnloadContent();
		}

		internal void ItemCanUnloadContent( CoreObject item )
		{
			// When this collection is only partly loaded and supports partial content, and it is
			// unloading or itself unloadable, the item is disposed outright. In every other case
			// the item only unloads its own content.
			if( !IsLoaded() && SupportsPartialContent() )
			{
				if( StateIs( StateFlags.Unloading ) || CanUnloadContent() )
				{
					item.Dispose();
					return;
				}
			}
			item.UnloadContent();
		}


		public event CoreCollectionChangedEventHandler Changed
		{
			add		{ onChanged += value; }
			remove	{ onChanged -= value; }
		}

		internal void RaiseOnChanged( CoreCollectionChangedEventArgs e, bool force = false )
		{
			// `force` bypasses SuppressRaiseOnChanged.
			if( !force && SuppressRaiseOnChanged( e ) )
			{
				return;
			}

			// This collection's own subscribers are notified first, then the workspace-wide
			// channel.
			onChanged?.SafeInvoke( this, e );
			ParentWorkspace?.RaiseOnChanged( this, e );
		}

		protected virtual bool SuppressRaiseOnChanged( CoreCollectionChangedEventArgs e )
		{
			return false;
		}

		internal void RaiseRefresh()
		{
			RaiseOnChanged( CoreCollectionChangedEventArgs.Refresh );
		}

		protected void RaiseReset()
		{
			RaiseOnChanged( CoreCollectionChangedEventArgs.Reset );
		}

		protected void RaiseVisibleStateChanged( object item, bool hidden )
		{
			// Forced past suppression, so observers always see hiding as a removal and unhiding as
			// an addition.
			RaiseOnChanged( new CoreCollectionChangedEventArgs( hidden ? CoreCollectionChangeReason.ItemRemoved : CoreCollectionChangeReason.ItemAdded, item ), true );
		}

		internal void ContentChanged( CoreCollectionChangedEventArgs e )
		{
			// Changes made while the collection is initializing are not reported.
			if( !StateIs( StateFlags.Initializing ) )
			{
				OnChanged( e );
			}
		}

		protected virtual void OnChanged( CoreCollectionChangedEventArgs e )
		{
			RaiseOnChanged( e );
		}


		public int Count
		{
			get
			{
				using( var scope = OpenAccessibleScope() )
				{
					return VisibleCount;
				}
			}
		}

		internal int VisibleCount
		{
			// For example, 5 stored items with 2 hidden give a count of 3.
			get { return CoreCount - HiddenCount; }
		}

		internal virtual int HiddenCount
		{
			get	{ return 0; }
		}


		public bool ContainsHiddenItems()
		{
			using( var scope = OpenAccessibleScope() )
			{
				return HiddenCount != 0;
			}
		}


		// ToString
		//=================================================
		protected override string CoreDebugDisplay()
		{
			return DebugDisplay_Count() + " " + DebugDisplay_State();
		}

		protected string DebugDisplay_Count()
		{
			return "Count: " + CoreCount;
		}
	}


	// CoreCollection<T>
	// * adheres to ICountProvider and ICoreCollection<T>
	//=================================================
	/// <summary>
	/// Serializable Component Collection class CoreCollection{T}
	/// </summary>
	[Serializable]
	public abstract class CoreCollection< TObject > : CoreCollection, ICoreCollection< TObject > where TObject: class
	{
		private protected CoreCollection()
		{
		}


		// Accessors
		//=================================================
		public virtual IEnumerable< TObject > Items( bool unrestricted = false, bool includeHidden = false )
		{
			// Enumeration requires the concrete collection to implement ICoreEnumerable; otherwise
			// Items throws.
			var cl = this as ICoreEnumerable< TObject >;
			if( cl == null )
			{
				throw new NotImplementedException();
			}

			// Passes 0 when hidden items are requested, otherwise the hidden count.
			using( var en = cl.GetSafeEnumerator( includeHidden ? 0 : HiddenCount ) )
			{
				while( en.MoveNext() )
				{
					// Unless unrestricted is set, ICoreObject items the user cannot access are
					// skipped. Items that are not ICoreObject are always yielded.
					if( !unrestricted )
					{
						var component = en.Current as ICoreObject;
						if( component != null && !component.IsUserAccessible() )
						{
							continue;
						}
					}
					yield return en.Current;
				}
			}
		}
	}

	
	/// <summary>
	/// Serializable Component Object class CoreObject
	/// </summary>
	[Serializable]
	public abstract class CoreObject : CoreComponent, ICoreObject
	{
		// Fields
		//=================================================
		internal int									contentVersion	= 0;


		// Construction
		//=================================================
		internal CoreObject()
		{
		}


		// Basic Properties
		//=================================================
		[DebuggerBrowsable( DebuggerBrowsableState.Never )]
		CoreObject ICoreObject.Component
		{
			get { return this; }
		}

		CoreObject IBOComponent.Component => this;
		
		public string ComponentDescription
		{
			get	{ return GetComponentDescription(); }
		}

		protected abstract string GetComponentDescription();

		public string ComponentTitle
		{
			get
			{
				using( var scope = this.OpenSynchronizationScope() )
				{
					// The title is read only under the synchronization scope and only after the
					// accessibility check passes.
					EnsureIsAccessible();
					return GetComponentTitle();
				}
			}
		}

		protected virtual string GetComponentTitle()
		{
			var nameProvider = this as INameProvider;
			if( nameProvider == null )
			{
				// Objects without a name provider have an empty title.
				return string.Empty;
			}
			return nameProvider.Name;
		}

		public CoreCollection ParentCollection
		{
			get
			{
				return GetParentCollection();
			}
		}

		protected abstract CoreCollection GetParentCollection();

		protected override CoreObject GetParentObject()
		{
			// An object's parent is its collection's parent object, so a null ParentCollection
			// fails here unless a subclass overrides this.
			return ParentCollection.ParentObject;
		}

		protected override CoreComponent GetParentContainer()
		{
			// The collection is preferred as the container, and the parent object is used only
			// when there is no collection.
			CoreComponent container = GetParentCollection();
			if( container == null )
			{
				container = GetParentObject();
			}
			return container;
		}


		internal virtual void DemandModifyContentPermission( CoreComponent target )
		{
			DemandModifyParentContentPermission( target );
		}


		internal bool CanLoadContent()
		{
			// Loading is refused while the object is disposing, disposed or unloading, or when the
			// subclass rule says no.
			return StateIsAnyOf( StateFlags.Initialized | StateFlags.Initializing ) && !StateIsAnyOf( StateFlags.Disposed | StateFlags.Disposing | StateFlags.Unloading ) && CanLoadContentCore();
		}

		protected virtual bool CanLoadContentCore()
		{
			return true;
		}

		protected sealed override void OnCanUnloadContent()
		{
			// Routed through the collection so that it can choose between disposing the item and
			// only unloading its content.
			var collection = ParentCollection;
			if( collection != null )
			{
				collection.ItemCanUnloadContent( this );
			}
			else
			{
				UnloadContent();
			}
		}


		public int ContentVersion
		{
			get	{ return contentVersion; }
		}

		internal void ContentChanged()
		{
			// Re-entrant calls made during OnChanged return here, so one outer change raises the
			// version only once.
			if( StateIs( StateFlags.ContentChanging ) )
			{
				return;
			}

			unchecked	// OK to overflow
			{
				// Wraps from int.MaxValue to int.MinValue instead of throwing.
				contentVersion++;
			}
			SetStateFlags( StateFlags.ContentChanging, true );
			OnChanged();
			SetStateFlags( StateFlags.ContentChanging, false );
		}

		protected virtual void OnChanged()
		{
		}

		internal virtual void RaiseOnChanged()
		{
			// Reports this object to its parent collection as an ItemChanged event.
			ParentCollection?.RaiseOnChanged( CoreCollectionChangedEventArgs.ItemChanged( this ) );
		}


		internal virtual void OnAttached()
		{
		}

		internal virtual void OnDetached()
		{
		}


		protected virtual bool IgnoreChildCollectionChanged()
		{
			// Child collection changes are ignored during these transitional states.
			return StateIsAnyOf( StateFlags.Initializing | StateFlags.Disposing | StateFlags.Undoing | StateFlags.Opening | StateFlags.Loading );
		}

		internal void ChildCollectionChanged( BusinessObjectCollection sender, CoreCollectionChangedEventArgs e )
		{
			if( !IgnoreChildCollectionChanged() )
			{
				OnChildCollectionChanged( sender, e );
			}
		}

		protected virtual void OnChildCollectionChanged( BusinessObjectCollection sender, CoreCollectionChangedEventArgs e )
		{
			// Only child collections marked as parent content count as a change to this object.
			if( sender.IsParentContent() )
			{
				ContentChanged();
			}
		}

		internal void ChildCollectionEdited( BusinessObjectCollection sender, BOCollectionEditEventArgs e )
		{
			OnChildCollectionEdited( sender, e );
		}

		protected virtual void OnChildCollectionEdited( BusinessObjectCollection sender, BOCollectionEditEventArgs e )
		{
		}


		// ToString
		//=================================================
		protected override string CoreDebugDisplay()
		{
			// A name is shown in preference to an id.
			if( this is INameProvider )
			{
				return DebugDisplay_Name( ((INameProvider)this).Name ) + " " + DebugDisplay_State();
			}
			else if( this is IIdProvider )
			{
				return DebugDisplay_Id( ((IIdProvider)this).Id ) + " " + DebugDisplay_State();
			}
			return DebugDisplay_State();
		}

		protected static string DebugDisplay_Id( EntityId id )
		{
			return "Id: {" + id + "}";
		}

		protected static string DebugDisplay_Name( string name )
		{
			return "Name: \"" + name + "\"";
		}
	}


	// CoreEditableObject
	//=================================================
	/// <summary>
	/// Serializable Editable Object class CoreEditableObject
	/// </summary>
	[Serializable]
	public abstract class CoreEditableObject : CoreObject, ICoreEditableObject, IBOComponent, IBOEditableComponent
	{
		// Construction
		//=================================================
		internal CoreEditableObject()
		{
		}


		// Basic Properties
		//=================================================
		[DebuggerBrowsable( DebuggerBrowsableState.Never )]
		CoreEditableObject ICoreEditableObject.Component
		{
			get { return this; }
		}

		[DebuggerBrowsable( DebuggerBrowsableState.Never )]
		CoreObject IBOComponent.Component
		{
			get { return this; }
		}


		// State Management
		//=================================================
		public virtual bool IsEditable()
		{
			return true;
		}
		
		public bool IsNew()
		{
			return StateIs( StateFlags.New );
		}

		public bool IsEditing()
		{
			return StateIs( StateFlags.Editing );
		}

		internal void EnsureIsEditing()
		{
			EnsureStateCondition( StateIs( StateFlags.Editing ) );
		}

		void IBOEditableComponent.EnsureIsEditing()
		{
			EnsureIsEditing();
		}


		public abstract bool IsEditing( IClient client );
		public abstract bool IsEditing( IEditClient client );

		public abstract void BeginEdit( IEditClient client = null );
		public abstract void CancelEdit( IClient client = null );
		public abstract void EndEdit( IClient client = null );


		internal abstract BOValidationManager ValidationManager { get; }


		public BOBrokenRuleCollection BrokenRules
		{
			get
			{
				using( var scope = this.OpenSynchronizationScope() )
				{
					// Broken rules are available only while editing; otherwise this returns null.
					return IsEditing() ? ValidationManager.BrokenRules : null;
				}
			}
		}
		

		public virtual bool IsDeletable()
		{
			return false;
		}

		public virtual void Delete( IEditClient client = null )
		{
			throw new NotSupportedException();
		}
		

		internal sealed override void DemandModifyContentPermission( CoreComponent target )
		{
			// While this object is being deleted, modifying its content needs no permission check.
			if( StateIs( StateFlags.Deleting ) )
			{
				return;
			}
			DemandModifyContentPermissionCore( target );

		}
		protected virtual void DemandModifyContentPermissionCore( CoreComponent target )
		{
			// While this object is editing, the demand stops here and ancestors are not consulted.
			if( IsEditing() )
			{
				return;
			}
			base.DemandModifyContentPermission( target );
		}


		// Data management
		//=================================================
		internal abstract bool IsDataAvailable( CoreDataFlags dataNeeded );
		internal abstract void EnsureDataIsAvailable( CoreDataFlags dataNeeded );
		internal abstract void SetDataAvailable( CoreDataFlags dataAvailable );
	}
}
