/*
 * Holds the exchange rate overrides of a parent and answers rate lookups, preferring an override
 * and falling back to the parent's exchange rate table. A currency index is created, cleared and
 * dropped together with the base item storage and updated on every add and remove. It provides the
 * keyed lookup used by Find, the rate methods and copying. Copying replaces all of the target's
 * overrides with new ones built from the target table's elements for the same currencies.
 */
using System;
using System.Linq;
using System.Security.Permissions;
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
using VALNOTEC.ProPricer.Model.Replication;

namespace VALNOTEC.ProPricer.Model
{
   public sealed class ExchangeRateOverrideCollection : RateOverride<ExchangeRateOverrideCollection, ExchangeRateOverride, ExchangeRateOverrideData, ExchangeRateOverrideDataBuffer, BOEditContext<ExchangeRateOverrideDataBuffer>>.BMCollection,
      IMapper<ExchangeRateOverride, Currency>
      #region Initialization
   {
      /// <summary>
      /// Keyed by each override's Currency through this collection's IMapper implementation; it
      /// must be updated alongside base storage on every add and remove.
      /// </summary>
      KeyedSetBuffer<Currency, ExchangeRateOverride> currencyIndex;

      ExchangeRateOverrideCollection() { }

      public ExchangeRateTable Table
      {
         get
         {
            return Parent.ExchangeRateTable;
         }
      }

      /// <summary>
      /// Adding needs a parent exchange rate table, because new overrides are created from its
      /// elements.
      /// </summary>
      protected override bool IsAddableCore()
      {
         return Table != null;
      }

      #endregion

      public ExchangeRateOverride AddNew(ExchangeRateTableElement element, IEditClient client)
      {
         return AddNewCore(client, element);
      }

      internal ExchangeRateTableElement GetTableElement(Currency currency)
      {
         return Table.Elements.Find(currency);
      }

      Currency IMapper<ExchangeRateOverride, Currency>.Map(ExchangeRateOverride source)
      {
         return source.Currency;
      }

      #region Item storage

      protected override void CoreInitializeItemStorage(int capacity)
      {
         base.CoreInitializeItemStorage(capacity);
         currencyIndex = new KeyedSetBuffer<Currency, ExchangeRateOverride>(capacity, this);
      }

      protected override void CoreClearItemStorage()
      {
         base.CoreClearItemStorage();
         currencyIndex.Clear();
      }

      protected override void CoreDisposeItemStorage()
      {
         base.CoreDisposeItemStorage();
         currencyIndex = null;
      }

      #endregion

      #region Item addition/removal

      protected override void CoreAddItem(ExchangeRateOverride item)
      {
         base.CoreAddItem(item);

         currencyIndex.Add(item);
      }

      protected override void CoreRemoveItem(ExchangeRateOverride item)
      {
         base.CoreRemoveItem(item);

         currencyIndex.Remove(item.Currency);
      }

      #endregion

      public ExchangeRateOverride Find(Currency currency)
      {
         using (OpenAccessibleScope())
            return FindInternal(currency);
      }

      internal ExchangeRateOverride FindInternal(Currency currency)
      {
         return KeyedSet.Find(currencyIndex, currency).GetValueOrDefault();
      }

      #region Copying

      /// <summary>
      /// Deletes everything in the target first. For each source item, it creates an override from
      /// the target table's element for that currency, imports the content and ends the edit to
      /// commit it.
      /// </summary>
      protected override void CopyToCore(ExchangeRateOverrideCollection target)
      {
         target.DeleteAll();

         foreach (var item in this.ItemsToCopy())
         {
            var copy = target.CreateOverride(item.Currency);

            copy.ImportContent(
               item.ExportContent(),
               CoreDataFlags.None
            );

            copy.EndEdit();
         }
      }

      private ExchangeRateOverride CreateOverride(Currency currency)
      {
         var tableElement = GetTableElement(currency);
         return AddNew(tableElement, null);
      }

      #endregion

      #region Algorithm

      public double? GetActualRate(Currency currency, TimeFrame? period = null)
      {
         using (this.OpenSynchronizationScope())
         {
            EnsureIsAccessible();

            if (currency == null)
               throw new ArgumentNullException("currency");

            return GetActualRateInternal(currency, period);
         }
      }

      /// <summary>
      /// An override's rate wins when one exists for the currency. Otherwise the result is the
      /// table's rate, or null when there is no table.
      /// </summary>
      internal double? GetActualRateInternal(Currency currency, TimeFrame? period = null)
      {
         var value = FindInternal(currency);

         if (value != null)
            return value.GetActualRateInternal(period);

         var table = Table;
         return table != null ? table.GetRateInternal(currency, period) : null;
      }

      public double? GetActualRate(Currency from, Currency to, TimeFrame? period = null)
      {
         using (this.OpenSynchronizationScope())
         {
            EnsureIsAccessible();

            if (from == null)
               throw new ArgumentNullException("from");

            if (to == null)
               throw new ArgumentNullException("to");

            return GetActualRateInternal(from, to, period);
         }
      }

      /// <summary>
      /// The same currency on both sides returns 1 without any lookup. Otherwise both rates must
      /// exist: with a from rate of 2.0 and a to rate of 0.5 the result is 4.0. If the from rate is
      /// null, the to rate is never looked up and the result is null.
      /// </summary>
      internal double? GetActualRateInternal(Currency from, Currency to, TimeFrame? period = null)
      {
         if (from == to)
            return 1;

         {
            double? fromRate, toRate;

            if ((fromRate = GetActualRateInternal(from, period)) != null &&
                (toRate = GetActualRateInternal(to, period)) != null)

               return fromRate / toRate;
         }

         return null;
      }

      #endregion
   }
}
