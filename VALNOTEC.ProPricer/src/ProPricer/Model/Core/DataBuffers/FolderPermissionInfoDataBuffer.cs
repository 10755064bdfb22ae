/*
 * Stores per-user permission sets for one folder, keeping only users with an explicit entry. The
 * folder-permission DTO is resolved into this map, and the map is written back to it. AddReference
 * and RemoveReference keep reference tracking in step as users are added or dropped. When a user
 * has no entry of their own, the effective permissions come from the nearest ancestor folder with
 * one, else from the user's own folder default.
 */
using System.Collections.Generic;
using System.Diagnostics;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	[DebuggerDisplay("{Identity}")]
	public sealed class FolderPermissionInfoDataBuffer : BODataBuffer
	{
		#region Fields

		/// <summary>
		/// A user missing from this map inherits permissions instead of having an explicit set.
		/// </summary>
		internal MapBuffer<User, PermissionSet> itemSet;

		#endregion

		#region Constructor

		internal FolderPermissionInfoDataBuffer()
		{
		}

		#endregion

		#region Properties

		internal FolderPermissionInfo Owner
		{
			get
			{
				return (FolderPermissionInfo)base.Owner;
			}
		}

		#endregion

		#region Methods

		internal override void Initialize(General.BusinessObject owner)
		{
			base.Initialize(owner);

			itemSet = new MapBuffer<User, PermissionSet>(0);
		}

		protected override void InitializeClone()
		{
			base.InitializeClone();

			// Gives the clone its own map so that edits to it do not reach the original.
			itemSet = itemSet.Clone();
		}

		/// <summary>
		/// Passes a null local so SetReferenceField sees a change from null to the user; the local
		/// is then discarded.
		/// </summary>
		private void AddReference(User target)
		{
			User user = null;

			SetReferenceField(ref user, target);
		}

		private void RemoveReference(User target)
		{
			SetReferenceField(ref target, null);
		}

		/// <summary>
		/// Builds a fresh map, registers only newly seen users and unregisters users no longer
		/// present. For example, old {A,B} and source {B,C} add C, remove A and yield {B,C}.
		/// </summary>
		internal void UpdateContent(FolderPermissionInfoData source)
		{
			var users = Owner.ParentWorkspace.Users;

			var newSet = new MapBuffer<User, PermissionSet>(source.ItemSet.Count);

			foreach( var item in source.ItemSet )
			{
				var user = users.Resolve(item.UserId);

				if( !itemSet.ContainsKey(user) )
				{
					AddReference(user);
				}

				newSet.Add(user, item.Permissions);
			}

			foreach( KeyValuePair<User, PermissionSet> entry in itemSet )
			{
				if( !newSet.ContainsKey(entry.Key) )
				{
					RemoveReference(entry.Key);
				}
			}

			itemSet = newSet;
		}

		internal void PushContent(FolderPermissionInfoData target)
		{
			foreach( var entry in itemSet )
			{
				target.ItemSet.Add(new FolderPermissionInfoData.Entry(entry.Key.Id, entry.Value));
			}
		}

		internal bool DataEquals(FolderPermissionInfoDataBuffer other)
		{
			return itemSet.Equals(other.itemSet);
		}

		internal bool IsEmpty()
		{
			return itemSet.Count == 0;
		}

		/// <summary>
		/// Returns false when there was nothing to clear; otherwise it unregisters every user
		/// before emptying the map.
		/// </summary>
		internal bool Reset()
		{
			if( itemSet.Count == 0 )
			{
				return false;
			}

			foreach( var entry in itemSet )
			{
				RemoveReference(entry.Key);
			}

			itemSet.Clear();

			return true;
		}

		internal bool Reset(User user)
		{
			if( !itemSet.Remove(user) )
			{
				return false;
			}

			RemoveReference(user);

			return true;
		}

		internal bool Contains(User user)
		{
			return itemSet.ContainsKey(user);
		}

		internal PermissionSet? GetPermissions(User user)
		{
			PermissionSet set;

			if( !itemSet.TryGetValue(user, out set) )
			{
				return null;
			}

			return set;
		}

		internal PermissionSet GetActualPermissions(User user)
		{
			var set = GetPermissions(user);

			return set.HasValue ? set.Value : GetDefaultPermissions(user);
		}

		/// <summary>
		/// Starts at the parent folder of the owner's parent, so this buffer's own entries are
		/// skipped. The nearest folder with an entry for the user wins. For example, if the parent
		/// has none and the grandparent has one, the grandparent's set is returned; with none at
		/// all, the user's folder permissions apply.
		/// </summary>
		internal PermissionSet GetDefaultPermissions(User user)
		{
			var currentFolder = Owner.Parent.ParentFolder;

			while( currentFolder != null )
			{
				PermissionSet set;

				if( currentFolder.permissionInfo.DataBuffer.itemSet.TryGetValue(user, out set) )
				{
					return set;
				}

				currentFolder = currentFolder.ParentFolder;
			}

			return user.GetFolderPermissions();
		}

		/// <summary>
		/// Adjusts the set before comparing, so a set that adjusts to the stored value reports no
		/// change; a new user is also registered.
		/// </summary>
		internal bool SetPermissions(User user, PermissionSet newSet)
		{
			var index = itemSet.IndexOfKey(user);

			newSet = newSet.Adjust();

			if( index >= 0 )
			{
				if( itemSet.GetAt(index).Value == newSet )
				{
					return false;
				}

				itemSet.SetValueAt(index, newSet);
			}
			else
			{

				itemSet.Add(user, newSet);
				AddReference(user);
			}

			return true;
		}

		/// <summary>
		/// The base for a user without an entry is the inherited set, and a new entry is always
		/// added and reported as a change, even if applying the items leaves it equal to that
		/// default.
		/// </summary>
		internal bool SetPermissions(User user, PermissionSet items, bool value)
		{
			if( items == 0 )
			{
				return false;
			}

			var index = itemSet.IndexOfKey(user);

			var oldSet = index >= 0 ? itemSet.GetAt(index).Value : GetDefaultPermissions(user);

			var newSet = oldSet.Apply(items, value);

			if( index >= 0 )
			{
				if( oldSet == newSet )
				{
					return false;
				}

				itemSet.SetValueAt(index, newSet);
			}
			else
			{
				itemSet.Add(user, newSet);
				AddReference(user);
			}

			return true;
		}

		#endregion

		#region Base Buffer Implementation

		/// <summary>
		/// Deleting a referenced user is allowed; OnClearTargetReferences then drops that user's
		/// entry and notifies the owner only while active.
		/// </summary>
		internal override bool AllowDeleteReferenced(General.BusinessObject target)
		{
			return true;
		}

		internal override void OnClearTargetReferences(General.BusinessObject target)
		{
			if( itemSet.Remove((User)target) && IsActive )
			{
				Owner.ContentChanged();
			}
		}

		#endregion
	}
}
