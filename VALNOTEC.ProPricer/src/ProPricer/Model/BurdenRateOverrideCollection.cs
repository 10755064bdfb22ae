/*
 * Keeps one modifiable override per burden pool of the parent's actual burden rate table, indexed
 * by pool in a keyed buffer that the add, remove, clear and dispose hooks keep in step with base
 * storage. New items are created from a table element. Copying empties the target, then exports
 * each source item, rewrites its pool when the libraries differ, imports it into a new target item
 * and commits that item.
 */
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Operations;

namespace VALNOTEC.ProPricer.Model
{
   #region Collection

   /// <summary>
   /// Collection of modifiable overrides to the rates defined in the ActualBurdenRateTable. Keyed by BurdenPool.
   /// </summary>
   public sealed class BurdenRateOverrideCollection : RateOverride<BurdenRateOverrideCollection, BurdenRateOverride, BurdenRateOverrideData, BurdenRateOverrideDataBuffer, BOEditContext<BurdenRateOverrideDataBuffer>>.BMCollection, IMapper<BurdenRateOverride, BurdenPool>
   {
      #region Private Data

      /// <summary>
      /// Index from pool to override, created in CoreInitializeItemStorage and set to null on
      /// dispose. Its keys come from this collection's IMapper.Map.
      /// </summary>
      private KeyedSetBuffer<BurdenPool, BurdenRateOverride> burdenPoolIndex;

      #endregion

      private BurdenRateOverrideCollection() { }
      
      protected override bool IsAddableCore()
      {
         // The actual burden table is not checked here, but GetTableElement reads it without a
         // null check.
         return Parent.DirectRateTable != null && !Parent.DirectRateTable.Type.IsFullyBurdened();
      }

      public BurdenRateOverride AddNew(BurdenRateTableElement element, IEditClient client)
      {
         return AddNewCore(client, element);
      }

      internal BurdenRateTableElement GetTableElement(BurdenPool burdenPool)
      {
         // Returns null when the table has no element for the pool.
         return Parent.ActualBurdenRateTable.Elements.Find(burdenPool);
      }

      protected override void CoreInitializeItemStorage(int capacity)
      {
         base.CoreInitializeItemStorage(capacity);

         burdenPoolIndex = new KeyedSetBuffer<BurdenPool, BurdenRateOverride>(capacity, this);
      }
      
      protected override void CoreClearItemStorage()
      {
         base.CoreClearItemStorage();

         burdenPoolIndex.Clear();
      }

      protected override void CoreDisposeItemStorage()
      {
         base.CoreDisposeItemStorage();
         
         burdenPoolIndex = null;
      }

      protected override void CoreAddItem(BurdenRateOverride item)
      {
         base.CoreAddItem(item);
         burdenPoolIndex.Add(item);
      }

      protected override void CoreRemoveItem(BurdenRateOverride item)
      {
         base.CoreRemoveItem(item);
         // Removal is keyed by the item's current BurdenPool, so the pool must stay fixed while
         // the item is in the collection.
         burdenPoolIndex.Remove(item.BurdenPool);
      }

      BurdenPool IMapper<BurdenRateOverride, BurdenPool>.Map(BurdenRateOverride source)
      {
         return source.BurdenPool;
      }

      public BurdenRateOverride Find(BurdenPool burdenPool)
      {
         using (OpenAccessibleScope())
            return FindInternal(burdenPool);
      }

      internal BurdenRateOverride FindInternal(BurdenPool burdenPool)
      {
         return burdenPoolIndex.Find(burdenPool).GetValueOrDefault();
      }

      protected override void CopyToCore(BurdenRateOverrideCollection target)
      {
         // The target is emptied first, so every source pool can be added again.
         target.DeleteAll();

         // copy the source items with the same key or new key
         foreach (var item in this.ItemsToCopy())
         {
            var data = item.ExportContent();
            var burdenPool = item.BurdenPool;
            // When the libraries differ, the pool is matched by name in the target library. The
            // exported id is then rewritten so the imported data refers to the target library's
            // pool.
            if (Parent.Library != target.Parent.Library)
            {
               burdenPool = Optional.Value(target.Parent.Library.BurdenPools.Find(burdenPool.Name));
               data.BurdenPoolId = burdenPool.Id;
            }

            var targetItem = target.CreateOverride(burdenPool);
            // Import is followed straight away by EndEdit, which commits the new item. No rate
            // type or currency check runs on this path.
            targetItem.ImportContent(data, CoreDataFlags.None); // do not impose flags here! this method can be run on non-editing objects
            targetItem.EndEdit(null);
         }
      }

      private BurdenRateOverride CreateOverride(BurdenPool burdenPool)
      {
         var element = GetTableElement(burdenPool);
         return AddNew(element, client: null);
      }
   }
   #endregion
}
