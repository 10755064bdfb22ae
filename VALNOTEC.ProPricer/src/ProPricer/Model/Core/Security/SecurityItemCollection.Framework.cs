/*
 * Builds the tree of security items shown for one permission view, standard or locked proposal,
 * from the static infos in SecurityDescriptor. The root collection holds category items, and each
 * category item holds a target collection. A target item holds either nested targets or, for
 * entity-backed targets, an entity collection. Infos are filtered by IsDefined and IsDefinedFor
 * the view, and a node that ends up with no visible children is dropped. The root is loaded by the
 * first Open and unloaded by the last Close; disposing an item disposes its child collection in
 * turn. Permission reads and writes go to the data buffer of the PermissionInfo passed in, keyed
 * by the category or target info.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using VALNOTEC.ProPricer.Client.Model.Core.Features;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.Core.Security
{
	using General;

	[DebuggerDisplay("Count = {Count}")]
	internal sealed class SecurityCategoryItemCollection : SecurityItemCollection
	{
		/// <summary>
		/// Set once per tree; nested target collections read it through their parent's container,
		/// so the whole tree shares one view.
		/// </summary>
		private PermissionInfoType type;
		private List<SecurityCategoryItem> items;
		/// <summary>
		/// Number of Open calls not yet matched by a Close; it is read and changed only inside the
		/// owner's synchronization scope.
		/// </summary>
		private int openCount;

		internal SecurityCategoryItemCollection(SecurityManager owner, PermissionInfoType type)
		{
			Owner = owner;
			this.type = type;
		}

		public SecurityManager Owner
		{
			get;
			private set;
		}

		protected override SecurityManager GetOwner()
		{
			return Owner;
		}

		protected override SecurityItem GetParent()
		{
			return null;
		}

		public override PermissionInfoType Type
		{
			get { return type; }
		}

		protected override string GetName()
		{
			return SecurityDescription.SecurityCategoryCollection;
		}

        /// <summary>
        /// Returns null until the first Open and again after the last Close or Dispose, because
        /// Unload clears the list.
        /// </summary>
        protected override IReadOnlyList<SecurityItem> GetItems()
		{
			return items;
		}

        protected override IEnumerable<SecurityItem> GetItemsOrdered()
		{
			return (items);
		}

        /// <summary>
        /// Calls are counted: only the first Open loads the tree and only the matching last Close
        /// unloads it, both inside the owner's synchronization scope.
        /// </summary>
        public override void Open()
		{
			using (Owner.Parent.OpenSynchronizationScope())
			{
				if (IsDisposed)
					throw (new ObjectDisposedException(Name));

				if (openCount++ == 0)
				{
					Load();
				}
			}
		}

        public override void Close()
		{
			using (Owner.Parent.OpenSynchronizationScope())
			{
				// A Close without a matching Open throws rather than letting the count go below
				// zero.
				if (openCount == 0)
					throw (new InvalidOperationException());

				if (--openCount == 0)
				{
					Unload();
				}
			}
		}

		/// <summary>
		/// Unloads whatever the open count is, so disposing an open collection still frees the
		/// whole tree.
		/// </summary>
		protected override void DisposeCore()
		{
			Unload();
		}

		/// <summary>
		/// The key is the category info, and CompareKeysCore orders by its enum value; this matches
		/// the list order, which follows CategoryInfo and so enum order.
		/// </summary>
		protected override object GetKeyCore(SecurityItem item)
		{
			return ((SecurityCategoryItem)item).Info;
		}

		protected override int CompareKeysCore(object key1, object key2)
		{
			return (((SecurityCategoryInfo)key1).Key).CompareTo(((SecurityCategoryInfo)key2).Key);
		}

		/// <summary>
		/// A partly built tree is disposed when loading fails, so no child collections are left
		/// behind.
		/// </summary>
		private void Load()
		{
			try
			{
				// The capacity is an upper bound; categories that are undefined, not for this
				// view, or empty are skipped.
				items = new List<SecurityCategoryItem>(SecurityDescriptor.CategoryInfo.Length);

				foreach (var info in SecurityDescriptor.CategoryInfo)
				{
					if (info.IsDefined && info.IsDefinedFor(Type))
					{
						// Creating the item builds its whole subtree at once, so an exception from
						// any nested collection surfaces here and triggers Unload.
						var item = new SecurityCategoryItem(this, info);

						// Categories with no visible target for this view are hidden.
						if (item.Children.Count != 0)
						{
							items.Add(item);
						}
					}
				}
			}
			catch
			{
				Unload();
				throw;
			}
		}

		private void Unload()
		{
			if (items == null)
				return;

			foreach (var item in items)
			{
				item.Dispose();
			}

			items = null;
		}
	}

	internal sealed class SecurityCategoryItem : SecurityItem
	{
		internal SecurityCategoryItem(SecurityCategoryItemCollection container, SecurityCategoryInfo info)
		{
			// Container is assigned before Children is created because the child collection
			// resolves Type through this item's container while it loads.
			Container = container;
			Info = info;
			Children = new SecurityTargetItemCollection(this);
		}

		protected override void DisposeCore()
		{
			Children.Dispose();
		}

		public SecurityCategoryItemCollection Container
		{
			get;
			private set;
		}

		public SecurityCategoryInfo Info
		{
			get;
			private set;
		}

		public SecurityTargetItemCollection Children
		{
			get;
			private set;
		}

		protected override VALNOTEC.ProPricer.Model.Core.Security.SecurityItemCollection GetContainer()
		{
			return Container;
		}

		protected override VALNOTEC.ProPricer.Model.Core.Security.SecurityItemCollection GetChildren()
		{
			return Children;
		}

		protected override string GetName()
		{
			return VALNOTEC.ProPricer.General.EnumTextProvider.GetText<SecurityCategory>(Info.Key);
		}

        protected override bool IsDefinedFor(PermissionInfoType target)
		{
			return Info.IsDefinedFor(target);
		}

		protected override CompositePermissionSet GetPermissionsCore(SecurityItem.PermissionInfo source)
		{
			return (source.DataBuffer.GetPermissions(Info));
		}

		protected override void SetPermissionsCore(SecurityItem.PermissionInfo target, PermissionSet items, bool value)
		{
			target.DataBuffer.SetPermissions(Info, items, value);
		}

		public override string ToString()
		{
			return "Category: " + Info.ToString();
		}

		/// <summary>
		/// A category node is not tied to a single feature, so it reports All.
		/// </summary>
		public override FeatureId GetFeatureId()
		{
			return FeatureId.All;
		}
	}

	internal sealed class SecurityTargetItemCollection : SecurityItemCollection
	{
		private List<SecurityTargetItem> items;

		/// <summary>
		/// Parent is assigned before LoadItems because both Type and the owner are resolved through
		/// it.
		/// </summary>
		internal SecurityTargetItemCollection(SecurityCategoryItem parent)
		{
			Parent = parent;
			LoadItems(parent.Info.Items);
		}

		internal SecurityTargetItemCollection(SecurityTargetItem parent)
		{
			Parent = parent;
			// Only called when the parent info has a non-null Children list; SecurityTargetItem
			// checks this first.
			LoadItems(parent.Info.Children);
		}

		private void LoadItems(List<SecurityTargetInfo> sourceSet)
		{
			try
			{
				items = new List<SecurityTargetItem>(sourceSet.Count);

				foreach (var info in sourceSet)
				{
					if (info.IsDefined && info.IsDefinedFor(Type))
					{
						var item = new SecurityTargetItem(this, info);
						
						// A child target that has children of its own is hidden when none of them
						// are visible for this view; a top-level target or a leaf is always kept.
						if (info.Parent == null || info.Children == null || item.Children.Count != 0)
						{
							items.Add(item);
						}
					}
				}
			}
			catch
			{
				// Disposes whatever was built before the failure, then rethrows.
				Dispose();
				throw;
			}
		}

		/// <summary>
		/// Items is null after the first disposal, including the one done by a failed LoadItems, so
		/// a repeated call does nothing.
		/// </summary>
		protected override void DisposeCore()
		{
			if (items == null)
				return;

			foreach (var item in items)
			{
				item.Dispose();
			}

			items = null;
		}

		public SecurityItem Parent
		{
			get;
			private set;
		}

		protected override SecurityManager GetOwner()
		{
			return Parent.Owner;
		}

		protected override SecurityItem GetParent()
		{
			return Parent;
		}

		public override PermissionInfoType Type
		{
			// Resolves up the chain of parent items to the root collection's view type.
			get { return Parent.Container.Type; }
		}

		protected override string GetName()
		{
			return Parent.Name;
		}

        protected override IReadOnlyList<SecurityItem> GetItems()
		{
			return items;
		}

		private bool CompareByName
		{
			// True only for the direct children of a category; targets nested under another target
			// compare by enum key.
			get { return Parent is SecurityCategoryItem; }
		}

        /// <summary>
        /// Top-level targets under a category are sorted by display name; nested targets keep enum
        /// order. The keys and compare below have to follow the same rule.
        /// </summary>
        protected override IEnumerable<SecurityItem> GetItemsOrdered()
		{
			if (!CompareByName)
				return (items.OrderBy(item => (int)item.Info.Key));

			return (items.OrderBy(item => item.Name));
		}

		protected override object GetKeyCore(SecurityItem item)
		{
			if (!CompareByName)
				return ((SecurityTargetItem)item).Info;

			return item.Name;
		}

		protected override int CompareKeysCore(object key1, object key2)
		{
			if (!CompareByName)
				return (((SecurityTargetInfo)key1).Key).CompareTo(((SecurityTargetInfo)key2).Key);

			return Comparer<string>.Default.Compare((string)key1, (string)key2);
		}
	}

	internal sealed class SecurityTargetItem : SecurityItem
	{
		internal SecurityTargetItem(SecurityTargetItemCollection container, SecurityTargetInfo info)
		{
			// Container is set first because Type, used below and by the nested collection, is
			// resolved through it.
			Container = container;
			Info = info;

			// Nested targets take precedence. Only a target without child infos can receive an
			// entity collection; otherwise Children stays null and the item is a leaf.
			if (info.Children != null)
			{
				Children = new SecurityTargetItemCollection(this);
			}
			else if (info.EntityInfo != null && info.IsDefinedFor(Type))
			{
				// In the locked proposal view an entity collection is built only for full
				// Relevant; any other relevance that passed IsDefinedFor leaves the target as a
				// leaf.
				if (Type == PermissionInfoType.Standard || info.LockedProposalRelevance == LockedProposalRelevance.Relevant)
				{
					Children = new EntitySecurityItemCollection(this);
				}
			}
		}

		protected override void DisposeCore()
		{
			if (Children != null)
			{
				Children.Dispose();
			}
		}

		public SecurityTargetItemCollection Container
		{
			get;
			private set;
		}

		public SecurityTargetInfo Info
		{
			get;
			private set;
		}

		public SecurityItemCollection Children
		{
			get;
			private set;
		}

		protected override VALNOTEC.ProPricer.Model.Core.Security.SecurityItemCollection GetContainer()
		{
			return Container;
		}

		protected override VALNOTEC.ProPricer.Model.Core.Security.SecurityItemCollection GetChildren()
		{
			return Children;
		}

		protected override string GetName()
		{
			return VALNOTEC.ProPricer.General.EnumTextProvider.GetText<SecurityTarget>(Info.Key);
		}

        protected override bool IsDefinedFor(PermissionInfoType target)
		{
			return Info.IsDefinedFor(target);
		}

		protected override CompositePermissionSet GetPermissionsCore(SecurityItem.PermissionInfo source)
		{
			return (source.DataBuffer.GetPermissions(Info));
		}

		protected override void SetPermissionsCore(PermissionInfo source, PermissionSet items, bool value)
		{
			source.DataBuffer.SetPermissions(Info, items, value);
		}

		public override string ToString()
		{
			return "Target: " + Info.ToString();
		}

		public override FeatureId GetFeatureId()
		{
			// Unlike categories, each target maps to a feature through its own enum key.
			return FeatureDescriptor.GetId(Info.Key);
		}
	}
}
