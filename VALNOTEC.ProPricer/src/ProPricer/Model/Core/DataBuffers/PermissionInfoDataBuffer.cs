/*
 * Keeps a role or user's permission choices as sparse overrides: a base set per security item,
 * plus per-entity sets for each item. A value equal to the default derived from its parent,
 * category or the root is removed, so only differences are stored. UpdateContent and PushContent
 * convert the two maps to and from the flat PermissionInfoData rows. Get methods combine item,
 * container, child and entity permissions into a CompositePermissionSet. Set methods change an
 * item, push the change down to its children, rebuild the children's overrides against the new
 * default, and may fold equal category entries into the root entry. Initialize must run first,
 * since it creates both maps.
 */
using System.Collections.Generic;

using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.Security;
using VALNOTEC.ProPricer.Model.General;

using EntitySet = VALNOTEC.Core.Collections.Map<VALNOTEC.ProPricer.Data.EntityId, VALNOTEC.ProPricer.Data.PermissionSet>;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
    internal class PermissionInfoDataBuffer : BODataBuffer
    {
        /// <summary>
        /// Holds only entries that differ from their derived default; SecurityItemId.Root stores
        /// the top-level set that categories fall back to.
        /// </summary>
        internal MapBuffer<SecurityItemId, BasePermissionSet> BaseSet;
        /// <summary>
        /// For each security item, maps entity id to that entity's own permission set; Set methods
        /// remove an item's inner map once it becomes empty.
        /// </summary>
        internal MapBuffer<SecurityItemId, EntitySet> EntitySet;

        internal PermissionInfoDataBuffer() { }

        /// <summary>
        /// Both maps start with zero capacity; every other member uses them, so this must run
        /// before any of them.
        /// </summary>
        internal override void Initialize(BusinessObject owner)
        {
            base.Initialize(owner);
            this.BaseSet = new MapBuffer<SecurityItemId, BasePermissionSet>(0);
            this.EntitySet = new MapBuffer<SecurityItemId, EntitySet>(0);
        }

        /// <summary>
        /// After the outer maps are cloned, each inner entity map is replaced by its own Clone, so
        /// the copy holds distinct inner maps rather than only a new outer map.
        /// </summary>
        protected override void InitializeClone()
        {
            base.InitializeClone();
            this.BaseSet = this.BaseSet.Clone();
            this.EntitySet = this.EntitySet.Clone();
            for (var i = 0; i < this.EntitySet.Count; i++)
                this.EntitySet.SetValueAt(i, this.EntitySet.GetAt(i).Value.Clone());
        }

        internal bool Equals(PermissionInfoDataBuffer other)
        {
            return
                this.BaseSet.Equals(other.BaseSet) &&
                this.EntitySet.Equals(other.EntitySet);
        }

        /// <summary>
        /// Clears both maps and refills them from the DTO; the capacity is set to the row count
        /// before refilling.
        /// </summary>
        internal void UpdateContent(PermissionInfoData source)
        {
            this.BaseSet.TrimToZero();
            this.BaseSet.Capacity = source.BaseSet.Count;
            foreach (var item in source.BaseSet.Items)
                this.BaseSet.Add(item.ItemId, item.Permissions);

            this.EntitySet.TrimToZero();
            this.EntitySet.Capacity = source.EntitySet.Count;
            // Source entity rows are flat (item, entity, permissions) and are grouped by item
            // here; the inner map is created at the first row for that item.
            foreach (var item in source.EntitySet.Items) {
                // Example: rows (A,e1), (A,e2), (B,e3) give two outer entries, with A holding two
                // entities and B one.
                var entitySet = this.EntitySet.Find(item.ItemId).GetValueOrDefault();
                if (entitySet == null)
                    this.EntitySet.Add(item.ItemId, entitySet = new EntitySet());
                entitySet.Add(item.EntityId, item.Permissions);
            }
        }

        /// <summary>
        /// Flattens the maps back into rows: one BasePermissionData per BaseSet entry and one
        /// EntityPermissionData per item and entity pair. target.BaseSet is appended to, while
        /// target.EntitySet is replaced with a new container.
        /// </summary>
        internal void PushContent(PermissionInfoData target)
        {
            target.BaseSet.Items.Capacity = this.BaseSet.Count;
            foreach (var item in this.BaseSet)
                target.BaseSet.Add(new BasePermissionData { ItemId = item.Key, Permissions = item.Value });

            target.EntitySet = new DataContainer<EntityPermissionData>(this.EntitySet.Count);
            target.EntitySet.Items.Capacity = this.EntitySet.Count;
            foreach (var item in this.EntitySet)
                foreach (var entityItem in item.Value)
                    target.EntitySet.Add(new EntityPermissionData {
                        ItemId = item.Key, EntityId = entityItem.Key, Permissions = entityItem.Value
                    });
        }

        internal bool IsEmpty()
        {
            return this.BaseSet.Count == 0 && this.EntitySet.Count == 0;
        }

        /// <summary>
        /// Returns true only if there was something to clear.
        /// </summary>
        internal bool Reset()
        {
            if (IsEmpty())
                return false;
            this.BaseSet.Clear();
            this.EntitySet.Clear();
            return true;
        }

        /// <summary>
        /// Read from the owner on each use; the cast requires the owner to implement
        /// IPermissionInfo.
        /// </summary>
        internal PermissionInfoType Type { get { return ((IPermissionInfo)Owner).Type; } }

        /// <summary>
        /// Only Role permission info consults per-entity overrides; every entity branch below
        /// checks this first.
        /// </summary>
        protected virtual bool SupportsEntitySet()
        {
            return Type == PermissionInfoType.Role;
        }

        /// <summary>
        /// When true, category and parent sets serve as defaults for their children, and Set
        /// methods rebuild child overrides and compact BaseSet.
        /// </summary>
        protected virtual bool UseParentPermissionsAsDefault()
        {
            return true;
        }

        internal CompositePermissionSet GetPermissions(SecurityCategoryInfo target)
        {
            return GetChildPermissions(target.Items);
        }

        /// <summary>
        /// ORs together the results of children defined for Type; an empty list, or no matching
        /// child, yields CompositePermissionSet.Empty.
        /// </summary>
        private CompositePermissionSet GetChildPermissions(List<SecurityTargetInfo> children)
        {
            var result = CompositePermissionSet.Empty;
            foreach (var item in children)
                if (item.IsDefinedFor(Type))
                    result |= GetPermissionsCore(item);
            return result;
        }

        internal CompositePermissionSet GetPermissions(SecurityTargetInfo target)
        {
            return GetPermissionsCore(target);
        }

        /// <summary>
        /// A target with both children and a parent is treated as a pure grouping and returns only
        /// the union of its children. Any other target pairs its applicable item types with its
        /// effective item set. It adds a container part when it defines container types. It then
        /// adds either its children's union or, for Role entity targets, one composite per entity
        /// override.
        /// </summary>
        private CompositePermissionSet GetPermissionsCore(SecurityTargetInfo target)
        {
            if (target.Children != null && target.Parent != null)
                return GetChildPermissions(target.Children);

            var baseSet = GetBasePermissions(target);

            var itemSet = target.GetItemSet(Type);
            var items = new CompositePermissionSet(itemSet, baseSet.GetItemSet());

            var containerSet = target.GetContainerSet(Type);
            // A zero container set means the target defines no container permissions, so no
            // container part is added.
            if (containerSet != 0)
                items |= new CompositePermissionSet(containerSet, baseSet.GetContainerSet());

            if (target.Children != null)
                items |= GetChildPermissions(target.Children);
            else if (SupportsEntitySet() && target.EntityInfo != null) {
                var entitySet = this.GetEntitySet(target);
                if (entitySet != null)
                    foreach (var item in entitySet)
                        items |= new CompositePermissionSet(itemSet, item.Value);
            }

            return items;
        }

        /// <summary>
        /// The item part is the target's item types narrowed by what the entity itself supports
        /// (see Adjust); the effective part is the entity override or the target's item set.
        /// </summary>
        internal CompositePermissionSet GetPermissions(SecurityTargetInfo target, BusinessEntity entity)
        {
            return
                new CompositePermissionSet(
                    Adjust(target.GetItemSet(Type), target, entity),
                    GetEntityPermissionsCore(target, entity));
        }

        internal virtual PermissionSet GetItemPermissions(SecurityTargetInfo target)
        {
            return GetItemPermissionsCore(target);
        }

        protected virtual PermissionSet GetItemPermissionsCore(SecurityTargetInfo target)
        {
            return GetBasePermissions(target).GetItemSet();
        }

        internal virtual PermissionSet GetContainerPermissions(SecurityTargetInfo target)
        {
            return GetContainerPermissionsCore(target);
        }

        /// <summary>
        /// If the container set allows access, it also gains item permissions the target does not
        /// list as container types. For entity targets these come from the target's applicable item
        /// types, otherwise from the effective item set. Example with bits: container {A}, item set
        /// {B,C}, target container types {C} gives {A,B}.
        /// </summary>
        protected virtual PermissionSet GetContainerPermissionsCore(SecurityTargetInfo target)
        {
            var baseSet = GetBasePermissions(target);
            var containerSet = baseSet.GetContainerSet();
            if (containerSet.AllowAccess())
                containerSet = (PermissionSet)(containerSet |
                    ((target.EntityInfo != null
                        ? target.GetItemSet(Type)
                        : baseSet.GetItemSet()) & ~target.GetContainerSet(Type)));
            return containerSet;
        }

        internal virtual PermissionSet GetEntityPermissions(SecurityTargetInfo target, BusinessEntity entity)
        {
            return GetEntityPermissionsCore(target, entity);
        }

        /// <summary>
        /// Returns the entity's own override when one exists. Otherwise, and also for a null entity
        /// or a non-Role Type, it falls back to the target's effective item set.
        /// </summary>
        protected PermissionSet GetEntityPermissionsCore(SecurityTargetInfo target, BusinessEntity entity)
        {
            if (SupportsEntitySet() && entity != null) {
                var entitySet = this.GetEntitySet(target);
                PermissionSet result;
                if (entitySet != null && entitySet.TryGetValue(entity.Id, out result))
                    return result;
            }
            return GetItemPermissionsCore(target);
        }

        internal void SetPermissions(SecurityCategoryInfo target, PermissionSet items, bool value) { SetPermissionsCore(target, items, value); }
        /// <summary>
        /// First applies the change to every child defined for Type. If parents act as defaults, it
        /// then updates the category's own item set (masked to PermissionSet.Full), rebuilds child
        /// overrides and tries to fold the categories into the root.
        /// </summary>
        private void SetPermissionsCore(SecurityCategoryInfo target, PermissionSet items, bool value)
        {
            SetChildPermissions(target.Items, items, value);

            if (!UseParentPermissionsAsDefault())
                return;

            var oldSet = GetBasePermissions(target);
            var newSet = oldSet.SetItemSet(oldSet.GetItemSet().Apply(items & PermissionSet.Full, value));
            SetBasePermissions(target, newSet);
            // The children were just updated against the old category default, so their stored
            // overrides are reconciled with the new one here.
            UpdateChildPermissions(target.Items, oldSet, newSet);
            UpdateBasePermissions();
        }

        private void SetChildPermissions(List<SecurityTargetInfo> children, PermissionSet items, bool value)
        {
            foreach (var item in children)
                if (item.IsDefinedFor(Type))
                    SetPermissionsCore(item, items, value);
        }

        /// <summary>
        /// For each child, a stored override that now equals the new derived default is dropped. A
        /// child with no override whose default would change gets its old default stored
        /// explicitly, so its effective permissions stay the same.
        /// </summary>
        private void UpdateChildPermissions(List<SecurityTargetInfo> children, BasePermissionSet oldDefaultSet, BasePermissionSet newDefaultSet)
        {
            foreach (var item in children) {
                if (!item.IsDefinedFor(Type))
                    continue;
                var itemIndex = BaseSet.IndexOfKey(item.Id);
                if (itemIndex >= 0) {
                    if (BaseSet.GetAt(itemIndex).Value == GetDefaultBasePermissions(item, newDefaultSet))
                        BaseSet.RemoveAt(itemIndex);
                    continue;
                }
                var oldItemSet = GetDefaultBasePermissions(item, oldDefaultSet);
                if (oldItemSet != GetDefaultBasePermissions(item, newDefaultSet))
                    BaseSet.Add(item.Id, oldItemSet);
            }
        }

        /// <summary>
        /// Folds categories into the root only when every category defined for Type has an explicit
        /// entry and all are equal. A missing or differing entry returns with no change. isFirst is
        /// set once one entry has been seen. If no category is defined for Type, the root is set to
        /// BasePermissionSet.Empty.
        /// </summary>
        private void UpdateBasePermissions()
        {
            var baseSet = BasePermissionSet.Empty;
            var isFirst = false;
            foreach (var item in SecurityDescriptor.CategoryInfo) {
                if (!item.IsDefinedFor(Type))
                    continue;
                BasePermissionSet itemSet;
                if (!BaseSet.TryGetValue(item.Id, out itemSet) || (isFirst && itemSet != baseSet))
                    return;
                baseSet = itemSet;
                isFirst = true;
            }
            // Removes the entry of every category, including those not defined for Type;
            // categories then read the common value through the root.
            foreach (var item in SecurityDescriptor.CategoryInfo)
                BaseSet.Remove(item.Id);
            SetBasePermissions(baseSet);
        }

        internal void SetPermissions(SecurityTargetInfo target, PermissionSet items, bool value) { SetPermissionsCore(target, items, value); }
        /// <summary>
        /// A target with children applies the change to them first; a grouping target with a parent
        /// stops there unless parents act as defaults. Otherwise the item and container parts are
        /// changed only within the types the target defines, then children are reconciled, or for
        /// Role entity targets, every entity override is changed the same way.
        /// </summary>
        private void SetPermissionsCore(SecurityTargetInfo target, PermissionSet items, bool value)
        {
            if (target.Children != null) {
                SetChildPermissions(target.Children, items, value);
                if (target.Parent != null && !UseParentPermissionsAsDefault())
                    return;
            }

            var baseSet = GetBasePermissions(target);

            var containerSet = baseSet.GetContainerSet().Apply(items & target.GetContainerSet(Type), value);
            var itemSet = baseSet.GetItemSet().Apply(items & target.GetItemSet(Type), value);
            var newBaseSet = itemSet.MakeBaseSet(containerSet);
            SetBasePermissions(target, newBaseSet);

            if (target.Children != null && UseParentPermissionsAsDefault()) {
                UpdateChildPermissions(target.Children, baseSet, newBaseSet);
                return;
            }

            if (SupportsEntitySet() && target.EntityInfo != null) {
                var entitySet = this.GetEntitySet(target);
                if (entitySet != null) {
                    // Walks backwards because RemoveAt shifts the entries after the removed index.
                    for (var i = entitySet.Count - 1; i >= 0; i--) {
                        var newItemSet = entitySet.GetAt(i).Value.Apply(items & target.GetItemSet(Type), value);
                        // An override equal to the new item set adds nothing over the default, so
                        // it is removed.
                        if (newItemSet != itemSet)
                            entitySet.SetValueAt(i, newItemSet);
                        else
                            entitySet.RemoveAt(i);
                    }
                    if (entitySet.Count == 0)
                        this.EntitySet.Remove(target.Id);
                }
            }
        }

        /// <summary>
        /// A null entity means changing the target's item set for all entities. Entities with no
        /// override first receive the old item set explicitly, so only the existing overrides
        /// follow the change. A given entity gets its override updated or created, and removed if
        /// it equals the item set.
        /// </summary>
        internal void SetPermissions(SecurityTargetInfo target, BusinessEntity entity, PermissionSet items, bool value)
        {
            items = Adjust(items, target, entity);
            var baseSet = GetBasePermissions(target);
            var itemSet = baseSet.GetItemSet();
            var entitySet = GetEntitySet(target);

            if (entity == null) {
                var newItemSet = itemSet.Apply(items & target.GetItemSet(Type), value);
                // New overrides are appended after the oldCount existing ones. On failure the
                // catch removes just the appended ones, or the whole inner map if there were none,
                // then rethrows.
                var oldCount = entitySet != null ? entitySet.Count : 0;
                if (newItemSet != itemSet) {
                    var entities = target.EntityInfo.GetCollection(Owner.ComponentContext);
                    entities.Open();
                    try {
                        foreach (BusinessEntity item in target.EntityInfo.GetCollection(Owner.ComponentContext).GetInternalIterator()) {
                            if (entitySet == null || !entitySet.ContainsKey(item.Id)) {
                                if (entitySet == null)
                                    this.EntitySet.Add(target.Id, entitySet = new EntitySet());
                                entitySet.Add(item.Id, itemSet);
                            }
                        }
                    } catch {
                        if (oldCount == 0)
                            this.EntitySet.Remove(target.Id);
                        else
                            entitySet.RemoveRangeFromBack(entitySet.Count - oldCount);
                        throw;
                    } finally {
                        entities.Close();
                    }
                }
                // Only the oldCount entries that existed before are checked; those now equal to
                // the new item set are dropped.
                for (var i = oldCount - 1; i >= 0; i--)
                    if (entitySet.GetAt(i).Value == newItemSet)
                        entitySet.RemoveAt(i);
                SetBasePermissions(target, baseSet.SetItemSet(newItemSet));
            } else {
                // -1 means no override exists, so the change starts from the target's item set.
                var index = entitySet != null ? entitySet.IndexOfKey(entity.Id) : -1;
                var newItemSet = (index >= 0 ? entitySet.GetAt(index).Value : itemSet).Apply(items & target.GetItemSet(Type), value);
                if (newItemSet != itemSet) {
                    if (index >= 0)
                        entitySet.SetValueAt(index, newItemSet);
                    else {
                        if (entitySet == null)
                            this.EntitySet.Add(target.Id, entitySet = new EntitySet());
                        entitySet.Add(entity.Id, newItemSet);
                    }
                }
                else if (index >= 0)
                    entitySet.RemoveAt(index);
            }

            // Applies to both branches so an item never keeps an empty inner map.
            if (entitySet != null && entitySet.Count == 0)
                this.EntitySet.Remove(target.Id);
        }

        /// <summary>
        /// Narrows items to the permissions the entity itself supports; a null entity leaves them
        /// unchanged.
        /// </summary>
        private static PermissionSet Adjust(PermissionSet items, SecurityTargetInfo target, BusinessEntity entity)
        {
            if (entity != null)
                items &= target.EntityInfo.GetItemSet(entity);
            return items;
        }

        protected virtual BasePermissionSet GetDefaultBasePermissions() { return BasePermissionSet.Empty; }
        protected BasePermissionSet GetBasePermissions()
        {
            BasePermissionSet result;
            if (!BaseSet.TryGetValue(SecurityItemId.Root, out result))
                result = GetDefaultBasePermissions();
            return result;
        }
        /// <summary>
        /// Stores the root only when it differs from its default, otherwise removes the key; the
        /// category and target setters below keep the same sparse rule.
        /// </summary>
        protected void SetBasePermissions(BasePermissionSet value)
        {
            if (value != GetDefaultBasePermissions())
                BaseSet[SecurityItemId.Root] = value;
            else
                BaseSet.Remove(SecurityItemId.Root);
        }

        /// <summary>
        /// A category's default is the current root set.
        /// </summary>
        protected BasePermissionSet GetDefaultBasePermissions(SecurityCategoryInfo target)
        {
            return GetBasePermissions();
        }
        protected BasePermissionSet GetBasePermissions(SecurityCategoryInfo target)
        {
            BasePermissionSet result;
            if (!BaseSet.TryGetValue(target.Id, out result))
                result = GetDefaultBasePermissions(target);
            return result;
        }
        protected void SetBasePermissions(SecurityCategoryInfo target, BasePermissionSet value)
        {
            if (value != GetDefaultBasePermissions(target))
                BaseSet[target.Id] = value;
            else
                BaseSet.Remove(target.Id);
        }

        /// <summary>
        /// Derives a child's default from its parent's item set: the item part is masked by the
        /// child's item types and the container part by its container types. Example: parent items
        /// {A,B}, child item types {A}, container types {B} gives items {A}, container {B}.
        /// </summary>
        protected virtual BasePermissionSet GetDefaultBasePermissions(SecurityTargetInfo target, BasePermissionSet defaultSet)
        {
            var defaultItemSet = defaultSet.GetItemSet();
            return
                (defaultItemSet & target.GetItemSet(Type))
                .MakeBaseSet(defaultItemSet & target.GetContainerSet(Type));
        }
        protected virtual BasePermissionSet GetDefaultBasePermissions(SecurityTargetInfo target)
        {
            // The default chain runs target, then parent target, then category, then root.
            var defaultSet = target.Parent != null ? GetBasePermissions(target.Parent) : GetBasePermissions(target.Category);
            return GetDefaultBasePermissions(target, defaultSet);
        }

        internal BasePermissionSet GetBasePermissions(SecurityTargetInfo target)
        {
            BasePermissionSet result;
            if (!BaseSet.TryGetValue(target.Id, out result))
                result = GetDefaultBasePermissions(target);
            return result;
        }
        protected virtual void SetBasePermissions(SecurityTargetInfo target, BasePermissionSet value)
        {
            if (value != GetDefaultBasePermissions(target))
                BaseSet[target.Id] = value;
            else
                BaseSet.Remove(target.Id);
        }

        /// <summary>
        /// Null when the item has no entity overrides.
        /// </summary>
        protected EntitySet GetEntitySet(SecurityTargetInfo target)
        {
            return this.EntitySet.Find(target.Id).GetValueOrDefault();
        }
    }
}
