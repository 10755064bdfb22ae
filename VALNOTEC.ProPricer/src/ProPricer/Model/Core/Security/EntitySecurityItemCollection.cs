/*
 * Mirrors one security target's library collection as a list of per-entity security items, led by
 * a default item that has no entity. The constructor opens the source and loads items. It
 * subscribes to the source's Changed event and then keeps the keyed set in step with adds,
 * removals, title changes, refreshes and resets, raising its own change events. Entities still
 * marked new are left out until a later change shows them as saved. Items sort with the default
 * first, then by title. Disposal unsubscribes, closes the source and disposes every item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.Security
{
    #region Collection

    internal sealed class EntitySecurityItemCollection
        : SecurityItemCollection, IMapper<EntitySecurityItem, BusinessEntity>, IComparer<EntitySecurityItem>
    {
        /// <summary>
        /// Sentinel key for the default item, compared only by reference in CompareKeysCore.
        /// </summary>
        private static readonly object NewEntityKey = Any.Value;

        /// <summary>
        /// Items are keyed by entity through this class's Map; the default item maps to a null
        /// entity.
        /// </summary>
        private KeyedSet<BusinessEntity, EntitySecurityItem> items;

        internal EntitySecurityItemCollection(SecurityTargetItem parent)
        {
            Parent = parent;

            // Owner resolves to Parent.Owner via GetOwner, so Parent must be assigned first.
            var source = Parent.Info.EntityInfo.GetCollection(Owner.Parent);

            source.Open();
            // Source is assigned before the try block so that Dispose in the catch can close the
            // already opened collection.
            Source = source;

            try
            {
                items = new KeyedSet<BusinessEntity, EntitySecurityItem>(this);
                LoadItems();

                // Subscribed only after the initial load succeeds, so no event can arrive while
                // the set is half built.
                Source.Changed += OnSourceChanged;
            }
            catch
            {
                // Dispose unsubscribes, closes the source and disposes any items already loaded
                // before the exception is rethrown.
                Dispose();
                throw;
            }
        }

        #region Properties

        public SecurityTargetItem Parent { get; private set; }
        public BusinessObjectCollection Source { get; private set; }

        #endregion

        #region Overriden Methods

        /// <summary>
        /// Unsubscribing precedes Close so no change events reach a collection that is being torn
        /// down; nulling both fields makes a second call do nothing.
        /// </summary>
        protected override void DisposeCore()
        {
            if (Source != null)
            {
                Source.Changed -= OnSourceChanged;
                Source.Close();
                Source = null;
            }

            if (items != null)
            {
                DisposeItems();
                items = null;
            }
        }

        private void DisposeItems()
        {
            foreach (var item in items)
            {
                item.Dispose();
            }
        }

        private void LoadItems()
        {
            // Default item with a null entity, holding the permissions that apply when no specific
            // entity is chosen.
            items.Add(new EntitySecurityItem(this, null));

            foreach (BusinessEntity entity in Source.GetInternalIterator())
            {
                // New entities are skipped here and are picked up by OnSourceChanged when an
                // ItemChanged event shows them as saved.
                if (!entity.IsNew())
                {
                    items.Add(new EntitySecurityItem(this, entity));
                }
            }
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
            get { return Parent.Type; }
        }

        protected override string GetName()
        {
            return Parent.Name;
        }

        protected override IReadOnlyList<SecurityItem> GetItems()
        {
            return items;
        }

        protected override IEnumerable<SecurityItem> GetItemsOrdered()
        {
            // Sorts a copy with the comparer below; the keyed set itself keeps insertion order.
            return items.OrderBy(item => item, this);
        }

        int IComparer<EntitySecurityItem>.Compare(EntitySecurityItem x, EntitySecurityItem y)
        {
            if (x == y) // Intentionally reference equals.
                return 0;

            // The default item sorts before any entity item; the reference check above already
            // returns 0 when it is compared with itself.
            if (x.Entity == null) // Default
                return -1;

            if (y.Entity == null) // Default
                return 1;

            // Titles use Comparer<string>.Default, which is culture-sensitive; a null title sorts
            // before any non-null title.
            return Comparer<string>.Default.Compare(x.EntityTitle, y.EntityTitle);
        }

        protected override object GetKeyCore(SecurityItem item)
        {
            var entityItem = (EntitySecurityItem)item;
            // For example, the default item's key is NewEntityKey, and an entity titled "Labor"
            // has the key "Labor".
            return entityItem.Entity == null
                ? NewEntityKey
                : entityItem.EntityTitle;
        }

        /// <summary>
        /// Key 1 is tested first; if both keys are the sentinel the result is 0.
        /// </summary>
        protected override int CompareKeysCore(object key1, object key2)
        {
            // Reference checks on the sentinel: (sentinel, "A") gives -1, ("A", sentinel) gives 1,
            // and otherwise both keys are cast to string.
            if (key1 == NewEntityKey) // Default.
            {
                return key2 == NewEntityKey ? 0 : -1;
            }
            if (key2 == NewEntityKey) // Default
            {
                return 1;
            }

            return Comparer<string>.Default.Compare((string)key1, (string)key2);
        }

        #endregion

        #region Event Handling

        private void OnSourceChanged(ICoreObservableCollection sender, CoreCollectionChangedEventArgs e)
        {
            var entity = (BusinessEntity)e.Item;

            if (e.Reason == CoreCollectionChangeReason.ItemAdded)
            {
                if (entity.IsNew())
                {
                    return;
                }

                OnEntityAdded(entity);
            }
            else if (e.Reason == CoreCollectionChangeReason.ItemRemoved)
            {
                EntitySecurityItem item;
                // Remove succeeds only for entities tracked here, so removing a never-saved entity
                // raises nothing.
                if (items.Remove(entity, out item))
                {
                    RaiseChanged(CoreCollectionChangeReason.ItemRemoved, item);
                }
            }
            else if (e.Reason == CoreCollectionChangeReason.ItemChanged)
            {
                if (entity.IsNew())
                {
                    return;
                }

                EntitySecurityItem item;
                // An untracked entity that is no longer new is added here, which is how entities
                // that were new when added join the set.
                if (items.TryGetItem(entity, out item))
                {
                    OnEntityChanged(item);
                }
                else
                {
                    OnEntityAdded(entity);
                }
            }
            else if (e.Reason == CoreCollectionChangeReason.Refresh)
            {
                // Re-reads the title of every item and raises ItemChanged only for items whose
                // title differs.
                foreach (var item in items)
                {
                    OnEntityChanged(item);
                }
            }
            else if (e.Reason == CoreCollectionChangeReason.Reset)
            {
                DisposeItems();
                items.Clear();

                // After a reset the set holds no items at all, not even the default one, unless
                // the source is accessible again; Reset is raised either way.
                if (Source.IsAccessible())
                {
                    LoadItems();
                }

                RaiseChanged(CoreCollectionChangeReason.Reset, null);
            }
        }
        
        private void OnEntityAdded(BusinessEntity entity)
        {
            var item = new EntitySecurityItem(this, entity);
            items.Add(item);

            RaiseChanged(CoreCollectionChangeReason.ItemAdded, item);
        }

        private void OnEntityChanged(EntitySecurityItem item)
        {
            // Update reports whether the title changed, so unchanged entities produce no event.
            if (item.Update())
            {
                RaiseChanged(CoreCollectionChangeReason.ItemChanged, item);
            }
        }

        #endregion

        #region IMapper<EntitySecurityItem, BusinessEntity> Implementation

        /// <summary>
        /// Supplies the KeyedSet key for each item, so lookups by entity in OnSourceChanged resolve
        /// here.
        /// </summary>
        public BusinessEntity Map(EntitySecurityItem source)
        {
            return source.Entity;
        }

        #endregion
    }
    #endregion

    #region Item
    /// <summary>
    /// One row of the security tree for a single entity, or the default row when Entity is null. It
    /// reads and writes permissions through the source's data buffer.
    /// </summary>
    internal sealed class EntitySecurityItem : SecurityItem
    {
        internal EntitySecurityItem(EntitySecurityItemCollection container, BusinessEntity entity)
        {
            Container = container;

            // The default item keeps both Entity and EntityTitle null; the title is computed once
            // here and refreshed only through Update.
            if (entity != null)
            {
                Entity = entity;
                EntityTitle = Info.EntityInfo.GetTitle(entity);
            }
        }

        #region Properties

        public new EntitySecurityItemCollection Container { get; private set; }
        public SecurityTargetInfo Info { get { return Container.Parent.Info; } }
        public BusinessEntity Entity { get; private set; }
        public string EntityTitle { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Compares with string ==, so an unchanged title returns false and the collection raises
        /// no event.
        /// </summary>
        internal bool Update()
        {
            var title = Info.EntityInfo.GetTitle(Entity);
            if (EntityTitle == title)
                return false;

            EntityTitle = title;
            return true;
        }

        protected override SecurityItemCollection GetContainer()
        {
            return Container;
        }

        protected override SecurityItemCollection GetChildren()
        {
            // Entity items are leaves; there are no child collections.
            return null;
        }

        protected override string GetName()
        {
            // For item type Algorithm, the default name is the "New_Algorithm" description entry
            // wrapped in parentheses.
            return Entity != null 
                ? EntityTitle 
                : "(" + (string)SecurityDescription.GetEntry("New_" + Info.ItemType.Name) + ")";
        }

        protected override bool IsDefinedFor(PermissionInfoType target)
        {
            // Role targets need only the target info; any other target also needs the info's
            // locked-proposal relevance to be exactly Relevant.
            return Info.IsDefinedFor(target) 
                // CAUTION: Utilises short-circuiting.
                && (target == PermissionInfoType.Role || Info.LockedProposalRelevance == LockedProposalRelevance.Relevant);
        }

        protected override CompositePermissionSet GetPermissionsCore(PermissionInfo source)
        {
            // The default item passes a null entity, so the data buffer returns the permissions
            // that apply to the target as a whole.
            return source.DataBuffer.GetPermissions(Info, Entity);
        }

        protected override void SetPermissionsCore(PermissionInfo source, PermissionSet items, bool value)
        {
            source.DataBuffer.SetPermissions(Info, Entity, items, value);
        }

        public override string ToString()
        {
            return $"Target: {Info} Entity: {(Entity != null ? EntityTitle : "(default)")}";
        }

        public override Client.Model.Core.Features.FeatureId GetFeatureId()
        {
            // The default item always reports FeatureId.All; other items ask the entity info,
            // whose base implementation also returns All.
            return Entity != null 
                ? Info.EntityInfo.GetFeatureId(Entity) 
                : Client.Model.Core.Features.FeatureId.All;
        }

        #endregion
    }

    #endregion
}
