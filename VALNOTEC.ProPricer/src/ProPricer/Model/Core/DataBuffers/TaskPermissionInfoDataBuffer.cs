/*
 * Keeps per-user permission overrides for a task in a MapBuffer keyed by User, falling back to the
 * owner's applicable permissions for users without an entry. Each entry is paired with a tracked
 * reference through AddReference, and RemoveReference releases it when the entry goes away, so the
 * map and reference tracking must change together. UpdateContent rebuilds the map from a DTO and
 * PushContent writes it out, while both SetPermissions overloads keep an entry only when it
 * differs from the default. When a referenced user is deleted, OnClearTargetReferences drops that
 * user's entry.
 */
using System.Linq;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;
using PermissionSet = VALNOTEC.ProPricer.Data.PermissionSet;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
    /// <summary>
    /// Buffers the local state of a business object derived from <see cref="TaskPermissionInfo" />.
    /// </summary>
    public sealed class TaskPermissionInfoDataBuffer : BODataBuffer
    {
        internal MapBuffer<User, PermissionSet> itemSet;

        internal TaskPermissionInfoDataBuffer() { }

        internal ICoreTaskPermissionInfo Owner { get => (ICoreTaskPermissionInfo)base.Owner; }
        internal override void Initialize(BusinessObject owner)
        {
            base.Initialize(owner);

            // Starting empty means every user gets the default permissions until an override is
            // set.
            itemSet = new MapBuffer<User, PermissionSet>(0);
        }

        protected override void InitializeClone()
        {
            base.InitializeClone();

            // The clone gets the map returned by itemSet.Clone() instead of the original map
            // object.
            itemSet = itemSet.Clone();
        }

        private void AddReference(User target)
        {
            // SetReferenceField from a null local to the user registers a reference; the local
            // itself is discarded.
            User value = null;
            SetReferenceField(ref value, target);
        }

        private void RemoveReference(User target)
        {
            // Moving the parameter copy from the user to null releases the reference registered by
            // AddReference.
            SetReferenceField(ref target, null);
        }

        internal void UpdateContent(VALNOTEC.ProPricer.Data.Core.DTO.TaskPermissionInfoData source)
        {
            // Example: old entries {A, B} and source {B, C}: C gains a reference, A loses one, B
            // keeps its single one, and the new map replaces the old.
            UserCollection users = Owner.ParentWorkspace.Users;
            MapBuffer<User, PermissionSet> newItemSet = new MapBuffer<User, PermissionSet>(source.ItemSet.Count);
            foreach (var item in source.ItemSet)
            {
                User user = users.Resolve(item.UserId);
                if (!itemSet.ContainsKey(user))
                    AddReference(user);
                newItemSet.Add(user, item.Permissions);
            }
            foreach (var item in itemSet)
            {
                if (!newItemSet.ContainsKey(item.Key))
                    RemoveReference(item.Key);
            }
            itemSet = newItemSet;
        }

        internal void PushContent(VALNOTEC.ProPricer.Data.Core.DTO.TaskPermissionInfoData target)
        {
            // Entries are appended to target.ItemSet without clearing it first.
            foreach (var item in itemSet)
                target.ItemSet.Add(new VALNOTEC.ProPricer.Data.Core.DTO.TaskPermissionInfoData.Entry(item.Key.Id, item.Value));
        }

        internal bool DataEquals(TaskPermissionInfoDataBuffer other)
        {
            return itemSet.Equals(other.itemSet);
        }

        internal bool IsEmpty()
        {
            return itemSet.Count == 0;
        }

        internal bool Reset()
        {
            // Returns false when there was nothing to clear; otherwise each user's reference is
            // released before the map is emptied.
            if (itemSet.Count == 0)
                return false;
            foreach (var item in itemSet)
                RemoveReference(item.Key);
            itemSet.Clear();
            return true;
        }

        internal bool Reset(User user)
        {
            // A reference is released only when an entry was actually removed.
            if (!itemSet.Remove(user))
                return false;
            RemoveReference(user);
            return true;
        }

        internal bool Contains(User user)
        {
            return itemSet.ContainsKey(user);
        }

        internal PermissionSet GetDefaultPermissions()
        {
            return Owner.GetApplicablePermissions();
        }

        internal PermissionSet GetPermissions(User user)
        {
            PermissionSet items;
            if (!itemSet.TryGetValue(user, out items))
                return GetDefaultPermissions();
            return items;
        }

        internal PermissionSet GetActualPermissions(User user)
        {
            PermissionSet items = GetPermissions(user);
            // A set that allows access is narrowed by intersecting it with the owner's per-user
            // default and adjusting it; a set that denies access is returned unchanged.
            if (items.AllowAccess())
                items = (items & Owner.GetDefaultPermissions(user)).Adjust();
            return items;
        }

        internal bool SetPermissions(User user, PermissionSet newSet)
        {
            int index = itemSet.IndexOfKey(user);
            // Adjusting first means the comparisons below use the normalized set.
            newSet = newSet.Adjust();
            if (index >= 0)
            {
                // Example: an entry equal to the new set gives false; a new set equal to the
                // default removes the entry and its reference; with no entry, a default set gives
                // false and anything else adds an entry.
                if (itemSet.GetAt(index).Value == newSet)
                    return false;
                if (newSet != GetDefaultPermissions())
                    itemSet.SetValueAt(index, newSet);
                else
                {
                    itemSet.RemoveAt(index);
                    RemoveReference(user);
                }
            }
            else
            {
                if (newSet == GetDefaultPermissions())
                    return false;
                itemSet.Add(user, newSet);
                AddReference(user);
            }
            return true;
        }

        internal bool SetPermissions(User user, PermissionSet items, bool value)
        {
            // An empty mask changes nothing and returns false.
            if (items == 0)
                return false;
            int index = itemSet.IndexOfKey(user);
            // Without an entry, Apply works on the default, so a new set that differs from it is
            // never the default and is always added.
            PermissionSet currentSet = index >= 0 ? itemSet.GetAt(index).Value : GetDefaultPermissions();
            PermissionSet newSet = currentSet.Apply(items, value);
            if (currentSet == newSet)
                return false;

            if (index >= 0)
            {
                if (newSet != GetDefaultPermissions())
                    itemSet.SetValueAt(index, newSet);
                else
                {
                    itemSet.RemoveAt(index);
                    RemoveReference(user);
                }
            }
            else
            {
                itemSet.Add(user, newSet);
                AddReference(user);
            }

            return true;
        }

        #region Reference Management

        internal override bool AllowDeleteReferenced(BusinessObject target)
        {
            return true;
        }

        internal override void OnClearTargetReferences(BusinessObject target)
        {
            // The owner is notified only when an entry was removed and the buffer is active.
            if (itemSet.Remove((User)target) && IsActive)
                base.Owner.ContentChanged();
        }

        #endregion
    }
}
