/*
 * Presents a library's direct, composite and time-and-material rate tables as one collection. A
 * static itemInfo table lists each kind with two accessors. One reads the internal field as it
 * currently stands, which may be null. The other resolves the typed collection through the manager
 * for the parent library. Count, Find and Items walk the table in its order, so a name present
 * under several kinds is found in the first kind listed. Initialize must supply the parent and
 * manager before any accessor that uses them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;

namespace VALNOTEC.ProPricer.Model
{
    public sealed class ResourceRateTableCollection : CoreCollection<IResourceRateTable>
    { 
        class ItemInfo
        {
            public DirectRateTableType Type { get; private set; }
            public ItemSelector FieldSelector { get; private set; }
            public ItemSelector PropertySelector { get; private set; }

            public ItemInfo(DirectRateTableType type, ItemSelector fieldSelector, ItemSelector propertySelector)
            {
                Type = type;
                FieldSelector = fieldSelector;
                PropertySelector = propertySelector;
            }
        }

        /// <summary>
        /// Selects one typed sub-collection from this aggregate, either by field or by resolving
        /// property.
        /// </summary>
        delegate IResourceRateTableCollection<IResourceRateTable> ItemSelector(ResourceRateTableCollection source);

        /// <summary>
        /// OfType indexes this array with (Int32)type - 1, so each entry must sit at the position
        /// its type value implies; a type with value 2 maps to the second entry. The order also
        /// sets the search order for Find.
        /// </summary>
        static readonly ItemInfo[] itemInfo = new[]
        {
            new ItemInfo(DirectRateTableType.Direct, source=>source.directRateTables, source=>source.DirectRateTables),
            new ItemInfo(DirectRateTableType.Composite, source=>source.compositeRateTables, source=>source.CompositeRateTables),
            new ItemInfo(DirectRateTableType.TimeAndMaterial, source=>source.tMRateTables, source=>source.TMRateTables),
        };

        /// <summary>
        /// FieldSelector reads these fields directly; the null check in GetStateFlags shows they
        /// can be unset.
        /// </summary>
        internal CompositeRateTableCollection compositeRateTables;
        Library parent;
        ResourceRateTableManager manager;
        internal DirectRateTableCollection directRateTables;
        internal TMRateTableCollection tMRateTables;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public CompositeRateTableCollection CompositeRateTables
        {
            // Resolved through the manager on each access, keyed by the parent library.
            [DebuggerStepThrough]
            get { return manager.CompositeRateTable.ResolveCollection(Parent); }
        }

        /// <summary>
        /// Stores the parent and manager before the pre-initialize, begin and end steps run, in
        /// that order.
        /// </summary>
        internal void Initialize(Library parent, ResourceRateTableManager manager)
        {
            this.parent = parent;
            this.manager = manager;
            OnPreInitialize();
            BeginInitialize();
            EndInitialize();
        }
        
        internal ResourceRateTableManager Manager => manager;

        public Library Parent => parent;

        protected override CoreObject GetParentObject()
        {
            return parent;
        }

        public IResourceRateTableCollection<IResourceRateTable> OfType(DirectRateTableType type)
        {
            // A type whose value falls outside 1 to itemInfo.Length throws
            // IndexOutOfRangeException.
            return itemInfo[(Int32)type - 1].PropertySelector(this);
        }

        /// <summary>
        /// When Editing is requested, the aggregate reports it if any sub-collection held in a
        /// field is editing. Fields are read instead of resolving through the manager, null ones
        /// are skipped, and the loop stops at the first editing collection.
        /// </summary>
        internal override StateFlags GetStateFlags(StateFlags flags)
        {
            var result = base.GetStateFlags(flags);
            if ((flags & StateFlags.Editing) != 0)
            {
                for (Int32 i = 0; i < itemInfo.Length; i++)
                {
                    var collection = itemInfo[i].FieldSelector(this);
                    if (collection != null && collection.IsEditing())
                    {
                        result |= StateFlags.Editing;
                        break;
                    }
                }
            }
            return result;
        }

        protected override Boolean SupportsPartialContent()
        {
            return false;
        }

        /// <summary>
        /// Gets the number of items in the collection.
        /// </summary>
        internal override Int32 CoreCount
        {
            // Sums the three typed counts inside one synchronization scope; each resolved
            // collection must implement ICountProvider or the cast throws.
            get
            {
                using (var scope = this.OpenSynchronizationScope())
                {
                    var result = 0;
                    for (Int32 i = 0; i < itemInfo.Length; i++)
                        result += ((ICountProvider)itemInfo[i].PropertySelector(this)).Count;
                    return result;
                }
            }
        }

        /// <summary>
        /// Returns the item with the given name.
        /// </summary>
        public IResourceRateTable Find(String name)
        {
            // Returns the first match in itemInfo order inside a synchronization scope, or null
            // when no kind has the name.
            using (var scope = this.OpenSynchronizationScope())
            {
                for (Int32 i = 0; i < itemInfo.Length; i++)
                {
                    var result = itemInfo[i].PropertySelector(this).Find(name);
                    if (result != null)
                        return result;
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the first item with the given name with a type other then <paramref name="type"/>.
        /// </summary>
        internal IResourceRateTable FindOther(DirectRateTableType type, String name)
        {
            // Skips the given kind and searches the others in table order; Composite, for example,
            // searches Direct and then TimeAndMaterial. Unlike Find, no synchronization scope is
            // opened here.
            for (Int32 i = 0; i < itemInfo.Length; i++)
            {
                if (itemInfo[i].Type != type)
                {
                    var result = itemInfo[i].PropertySelector(this).Find(name);
                    if (result != null)
                        return result;
                }
            }
            return null;
        }

        public override IEnumerable<IResourceRateTable> Items(Boolean unrestricted = false, Boolean includeHidden = false)
        {
            // The sequence is lazy: sub-collections are resolved and enumerated only as the caller
            // iterates, with no synchronization scope held.
            return itemInfo.SelectMany(info => info.PropertySelector(this).Items(unrestricted, includeHidden));
        }

        internal IResourceRateTable Resolve(EntityId id)
        {
            // Resolves by id through the manager without going through the three typed
            // collections.
            return manager.Resolve(id);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public DirectRateTableCollection DirectRateTables
        {
            [DebuggerStepThrough]
            get { return manager.DirectRateTable.ResolveCollection(Parent); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public TMRateTableCollection TMRateTables
        {
            [DebuggerStepThrough]
            get { return manager.TMRateTable.ResolveCollection(Parent); }
        }
    }
}
