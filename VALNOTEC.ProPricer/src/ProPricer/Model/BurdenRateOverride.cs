/*
 * Represents an override of burden rates for one burden pool of the parent's actual burden rate
 * table, holding an optional description and rates keyed by time period and burden cost element
 * position. UpdateContent and PushContent move data between the transfer object and the data
 * buffer in two parts: master (flags, pool, description) and detail (rates). The same split drives
 * modification tracking. DescriptionProperty and RateProperty descriptors read and write the
 * buffer. RateCollection is a lazily created live view over the buffer's rates; its version
 * counter, bumped through OnRatesDataChanged, invalidates open enumerators.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.Permissions;
using System.ComponentModel;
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
   [BODescriptorType(typeof(Descriptor))]
   [BOBaseModelType(typeof(BOBaseModel.RateOverride))]
   public sealed class BurdenRateOverride : RateOverride<BurdenRateOverrideCollection, BurdenRateOverride, BurdenRateOverrideData, BurdenRateOverrideDataBuffer, BOEditContext<BurdenRateOverrideDataBuffer>>.BMObject,
      ICopyProcessor<BurdenRateOverride, CopyOptions>, ICopyable<BurdenRateOverride>, ILibraryReferenceContainer, IAlgorithmChangeHandler
   {
      /// <summary>
      /// Set only during initialization, from the table element or the stored pool id, and written
      /// through the data buffer's reference-field setter; the parent collection looks overrides up
      /// by this pool.
      /// </summary>
      BurdenPool burdenPool;
      /// <summary>
      /// Created on the first read of Rates and cached afterwards; while it is null,
      /// OnRatesDataChanged has no view to notify.
      /// </summary>
      RateCollection rates;

      BurdenRateOverride() { }

      protected override string GetComponentTitle()
      {
         return this.BurdenPool.GetNameOrDefault();
      }

      /// <summary>
      /// The initialization state must be an element of the parent's actual burden rate table, so a
      /// null element or one from another table throws. A pool that already has an override in the
      /// collection throws DuplicateKeyException, so this path never adds a second override for the
      /// same pool.
      /// </summary>
      protected override void OnInitializeNew()
      {
         var element = (BurdenRateTableElement)editContext.InitializationState;

         if (element == null || element.Parent != Parent.ActualBurdenRateTable)
            throw new InvalidOperationException();

         var pool = element.BurdenPool;

         if (parentCollection.FindInternal(pool) != null)
            throw new DuplicateKeyException();

         this.BurdenPool = pool;

         base.OnInitializeNew();
      }

      /// <summary>
      /// The pool is resolved only while initializing, so reloading an existing override never
      /// changes its pool. A description is kept only when its override flag is set; otherwise the
      /// buffer stores null.
      /// </summary>
      protected override void UpdateContent(BurdenRateOverrideData source)
      {
         if (source.GetDataFlags(CoreDataFlags.Master))
         {
            dataBuffer.OverrideFlags = source.OverrideFlags;

            if (StateIs(StateFlags.Initializing))
               this.BurdenPool = Parent.Library.BurdenPools.Resolve(source.BurdenPoolId);

            dataBuffer.Description = dataBuffer.GetOverrideFlags(BurdenRateOverrideFlags.Description)
                                       ? (string)source.Description
                                       : null;
         }

         if (source.GetDataFlags(CoreDataFlags.Detail))
         {
            // Rates are rebuilt from scratch. Each stored period is converted to a time frame in
            // the timescale of the parent's actual burden rate table and paired with its position;
            // the view is then refreshed.
            var timescale = Timescale;

            dataBuffer.Rates.Clear();
            dataBuffer.Rates.EnsureCapacity(source.Rates.Count);

            foreach (var rate in source.Rates)
               dataBuffer.Rates.Add(new TimephasedBurdenCostPosition(rate.Period.ToTimeFrame(timescale), rate.Position), rate.Value);

            OnRatesDataChanged();
         }
      }

      /// <summary>
      /// Writes only the parts the target asks for. The description goes out only when it is
      /// overridden, so otherwise the target's Description is left untouched.
      /// </summary>
      protected override void PushContent(BurdenRateOverrideData target)
      {
         if (target.GetDataFlags(CoreDataFlags.Master))
         {
            target.OverrideFlags = dataBuffer.OverrideFlags;
            target.BurdenPoolId = this.BurdenPool.Id;

            if (dataBuffer.GetOverrideFlags(BurdenRateOverrideFlags.Description))
               target.Description = (NText)dataBuffer.Description;
         }

         if (target.GetDataFlags(CoreDataFlags.Detail))
         {
            // Each rate is flattened to a period start date, a position narrowed to byte and its
            // value.
            target.Rates = new DataContainer<BurdenRateTableElementData.Rate>(dataBuffer.Rates.Count);

            foreach (var item in dataBuffer.Rates)
               target.Rates.Add(new BurdenRateTableElementData.Rate((DateTime)item.Key.Period, (byte)item.Key.Position, item.Value));
         }
      }

      /// <summary>
      /// Master parts are equal when the flags match and, if the description is overridden, the
      /// texts match; text stored without the flag is ignored.
      /// </summary>
      static bool MasterDataEquals(BurdenRateOverrideDataBuffer x, BurdenRateOverrideDataBuffer y)
      {
         return
            x.OverrideFlags == y.OverrideFlags &&
            (!x.GetOverrideFlags(BurdenRateOverrideFlags.Description) || x.Description == y.Description);
      }

      /// <summary>
      /// Detail parts are equal when both buffers have detail data and equal rate maps, or both
      /// lack detail data, whatever their Rates contents.
      /// </summary>
      static bool RateDataEquals(BurdenRateOverrideDataBuffer x, BurdenRateOverrideDataBuffer y)
      {
         return
            x.GetDataFlags(CoreDataFlags.Detail) == y.GetDataFlags(CoreDataFlags.Detail) &&
            (!x.GetDataFlags(CoreDataFlags.Detail) || x.Rates.Equals(y.Rates));
      }

      /// <summary>
      /// Each part is compared with the buffer as it was when the edit began, so setting a value
      /// back to its original clears that part's modification flag.
      /// </summary>
      protected override void UpdateModificationFlags()
      {
         editContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));
         editContext.SetModificationFlags(CoreDataFlags.Detail, !RateDataEquals(dataBuffer, editContext.OriginalDataBuffer));
      }

      /// <summary>
      /// An override counts as cleared when no override flag is set and no rate is stored, for
      /// example after the description is set to an empty string and Rates.Clear is called.
      /// </summary>
      protected override bool ContentCleared()
      {
         return dataBuffer.OverrideFlags == 0 && dataBuffer.Rates.Count == 0;
      }

      /// <summary>
      /// After the buffer is replaced, the rates view is refreshed, so any enumerator opened on the
      /// old buffer fails at its next step.
      /// </summary>
      protected override void OnDataBufferChanged()
      {
         base.OnDataBufferChanged();
         OnRatesDataChanged();
      }

      protected override BOValidationRule[] GetValidationRules()
      {
         return rules;
      }

      /// <summary>
      /// Looks up this pool's element in the parent collection; returns null before a pool is
      /// assigned.
      /// </summary>
      public BurdenRateTableElement Source
      {
         get
         {
            if (burdenPool == null)
               return null;

            return ParentCollection.GetTableElement(burdenPool);
         }
      }

      public BurdenPool BurdenPool
      {
         get { return burdenPool; }
         private set { dataBuffer.SetReferenceField(ref burdenPool, value); }
      }

      public string Description
      {
         get { return DescriptionProperty.GetDescriptor().GetValue(this); }
         set { DescriptionProperty.GetDescriptor().SetValue(this, value); }
      }

      /// <summary>
      /// Falls back to the pool's own description when no description override is set, whereas
      /// Description returns null in that case.
      /// </summary>
      public string ActualDescription
      {
         get
         {
            using (this.OpenSynchronizationScope())
            {
               EnsureIsAccessible();

               return DataBuffer.GetOverrideFlags(BurdenRateOverrideFlags.Description)
                        ? DataBuffer.Description
                        : this.BurdenPool.Description;
            }
         }
      }

      public override TimeUnit Timescale
      {
         get { return Parent.ActualBurdenRateTable.Timescale; }
      }

      /// <summary>
      /// Detail data must be available before the view is first created; later calls return the
      /// cached view without checking again.
      /// </summary>
      public RateCollection Rates
      {
         get
         {
            using (this.OpenSynchronizationScope())
            {
               EnsureIsAccessible();

               if (rates == null)
               {
                  EnsureDataIsAvailable(CoreDataFlags.Detail);
                  rates = new RateCollection(this);
               }

               return rates;
            }
         }
      }

      public void CopyTo(BurdenRateOverride target)
      {
         this.DoCopyTo(target, CopyOptions.Default);
      }

      public void CopyTo(BurdenRateOverride target, CopyOptions options)
      {
         this.DoCopyTo(target, options);
      }

      /// <summary>
      /// Copies nothing unless the options ask for content, and the target must share this
      /// component context. Because UpdateContent resolves the pool only while initializing, the
      /// import leaves the pool of an already initialized target as it is.
      /// </summary>
      void ICopyProcessor<BurdenRateOverride, CopyOptions>.CopyTo(BurdenRateOverride target, CopyOptions options)
      {
         if (!options.Content)
            return;

         this.EnsureSameComponentContext(target);

         target.ImportContent(ExportContent(), CoreDataFlags.None);
      }

      protected override string CoreDebugDisplay()
      {
         return "Burden Pool: \"" + this.BurdenPool.Name + "\" " + DebugDisplay_State();
      }

      void OnRatesDataChanged()
      {
         if (rates != null)
            rates.OnChanged();
      }

      void ILibraryReferenceContainer.ResolveReferences(ProposalLibraryReferenceResolver resolver)
      {
         resolver.Resolve(burdenPool);
      }

      /// <summary>
      /// The rate buffer adjusts itself to the algorithm change; the override is reported as
      /// changed only when the buffer reports that its rates were updated.
      /// </summary>
      void IAlgorithmChangeHandler.OnAlgorithmChanged(AlgorithmChangedContext context)
      {
         if (dataBuffer.Rates.Update(context))
            context.AddChangedObject(this);
      }

      /// <summary>
      /// An empty shared array, so validation applies no rules specific to this type.
      /// </summary>
      static readonly BOValidationRule[] rules = new BOValidationRule[0];

      #region dependent types
      // ReSharper disable UnusedMember.Local

      internal sealed class DataFlags : BusinessEntity.DataFlags
      {
         /// <summary>
         /// Rates live in the detail part; flags, pool and description live in the master part.
         /// </summary>
         internal const CoreDataFlags Rates = CoreDataFlags.Detail;

         internal const CoreDataFlags All = CoreDataFlags.Master | CoreDataFlags.Detail;

         private DataFlags() { }
      }

      /// <summary>
      /// The description id maps to its shared descriptor, and any rate id, plain or indexed, maps
      /// to RateProperty; all other ids go to the base descriptor.
      /// </summary>
      private sealed class Descriptor : BODescriptor
      {
         public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
         {
            if (propertyId == PropertyIds.Description)
               return DescriptionProperty.GetDescriptor();

            IBOPropertyDescriptor value;
            if (RateProperty.TryGetDescriptor(propertyId, out value))
               return value;

            return base.GetPropertyDescriptor(propertyId);
         }
      }


      // ReSharper restore UnusedMember.Local

      public sealed class DescriptionProperty : BODescriptionPropertyDescriptor<BurdenRateOverride>
      {
         private static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();

         [DebuggerStepThrough]
         public static DescriptionProperty GetDescriptor()
         {
            return sharedDescriptor;
         }

         private DescriptionProperty() { }

         /// <summary>
         /// Returns null when the description is not overridden, even if the buffer still holds
         /// text.
         /// </summary>
         protected override BOPropertyValue<string> CoreGetValue(BurdenRateOverride component)
         {
            return component.dataBuffer.GetOverrideFlags(BurdenRateOverrideFlags.Description)
                     ? component.dataBuffer.Description
                     : null;
         }

         /// <summary>
         /// Setting null or an empty string clears the override flag, so ActualDescription falls
         /// back to the pool's description; any other text sets the flag. The text is stored either
         /// way.
         /// </summary>
         protected override void CoreSetValue(BurdenRateOverride component, BOPropertyValue<string> value)
         {
            component.dataBuffer.Description = value.Value;
            component.dataBuffer.SetOverrideFlags(BurdenRateOverrideFlags.Description, !string.IsNullOrEmpty(value.Value));
         }
      }

      public sealed class RateProperty : BODecimalPropertyDescriptor<BurdenRateOverride>
      {
         [DebuggerStepThrough]
         public static RateProperty GetDescriptor()
         {
            return sharedDescriptor;
         }

         /// <summary>
         /// Each call creates a new descriptor indexed by period and position, whose constructor
         /// range-checks the position.
         /// </summary>
         [DebuggerStepThrough]
         public static RateProperty GetDescriptor(TimeFrame period, int position)
         {
            return new RateProperty(BaseId.Indexed(new TimephasedBurdenCostPosition(period, position)));
         }

         [DebuggerStepThrough]
         public static RateProperty GetDescriptor(TimeFrame period, BurdenCostElement element)
         {
            return GetDescriptor(period, element.Position);
         }


         /// <summary>
         /// An unindexed rate id yields the shared descriptor. An indexed id is accepted only if
         /// its index is a TimephasedBurdenCostPosition; otherwise the result is false and null.
         /// </summary>
         internal static bool TryGetDescriptor(BOPropertyId propertyId, out IBOPropertyDescriptor value)
         {
            if (propertyId.Base == BaseId)
            {
               if (!propertyId.HasIndex)
               {
                  value = GetDescriptor();
                  return true;
               }

               if (propertyId.HasIndexOfType<TimephasedBurdenCostPosition>())
               {
                  value = new RateProperty(propertyId);
                  return true;
               }
            }

            value = null;
            return false;
         }

         private static readonly RateProperty sharedDescriptor = new RateProperty(BaseId);

         internal static readonly BOCorePropertyId BaseId = PropertyIds.Rate;

         /// <summary>
         /// Accepted positions run from 0 to Int16.MaxValue - 1, so 32766 passes while -1 or 32767
         /// throws. The unindexed descriptor has no position and skips the check.
         /// </summary>
         RateProperty(BOPropertyId id)
            : base(id)
         {
            int? position = Position;
            if (position.HasValue)
            {
               var positionValue = position.Value;

               if (positionValue < 0 || positionValue >= Int16.MaxValue)
                  throw new IndexOutOfRangeException();
            }
         }


         public int? Position
         {
            get { return Id.HasIndex ? Id.GetIndexOfType<TimephasedBurdenCostPosition>().Position : (int?)null; }
         }

         public TimeFrame? Period
         {
            get { return Id.HasIndex ? Id.GetIndexOfType<TimephasedBurdenCostPosition>().Period : (TimeFrame?)null; }
         }

         /// <summary>
         /// Maps the position onto the parent algorithm's burden cost elements. Returns null for an
         /// unindexed descriptor (position -1) or a position past the end, such as position 5 with
         /// 5 elements.
         /// </summary>
         public BurdenCostElement GetElement(BurdenRateOverride component)
         {
            var elements = component.Parent.Algorithm.BurdenCostElements;

            int position = Position ?? -1;

            if (0 > position || position >= elements.Count)
               return null;

            return elements[position];
         }

         protected sealed override bool CoreSupportsValue()
         {
            return Id.HasIndex;
         }

         protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
         {
            // Can never be undefined dynamically, only when an override is broken
            return BOPropertyAttribute.Dynamic(
               false
            );
         }

         /// <summary>
         /// An indexed rate is undefined when its period cannot be converted to the override's
         /// timescale, or the converted period lies outside the system period for its unit. It is
         /// also undefined when the position has no element or that element's type does not support
         /// a rate. The unindexed descriptor is never undefined.
         /// </summary>
         protected override bool CoreIsUndefined(BurdenRateOverride component)
         {
            var element = GetElement(component);

            if (Id.HasIndex)
            {
               TimeFrame period;

               if (Period.Value.TryConvertTo(component.Timescale, out period))
                  return
                     !component.ParentWorkspace.SystemSettings.GetSystemPeriod(period.Unit).Includes(period) ||
                     element == null ||
                     !element.Type.SupportsRate();

               return true;
            }

            return false;
         }

         protected override int? CoreGetPrecision(IComponentContext context)
         {
            return 6;
         }

         protected override CoreDataFlags CoreDataAvailableFlags { get { return BurdenRateOverride.DataFlags.Rates; } }

         /// <summary>
         /// The descriptor's period is converted to the current timescale before lookup, and a
         /// missing key yields the empty value rather than zero.
         /// </summary>
         protected override BOPropertyValue<double> CoreGetValue(BurdenRateOverride component)
         {
            double value;
            if (!component.dataBuffer.Rates.TryGetValue(GetIndex(component.Timescale), out value))
               return EmptyValue;
            return value;
         }

         /// <summary>
         /// An empty value removes the entry instead of storing zero, so a cleared rate no longer
         /// keeps the override from counting as cleared; the view's version is then bumped.
         /// </summary>
         protected override void CoreSetValue(BurdenRateOverride component, BOPropertyValue<double> value)
         {
            var index = GetIndex(component.Timescale);

            if (value.IsEmpty)
               component.dataBuffer.Rates.Remove(index);
            else
               component.dataBuffer.Rates[index] = value.Value;
            component.OnRatesDataChanged();
         }

         /// <summary>
         /// Period.Value and Position.Value throw on the unindexed descriptor, so reads and writes
         /// work only on indexed descriptors, which matches CoreSupportsValue.
         /// </summary>
         private TimephasedBurdenCostPosition GetIndex(TimeUnit periodTimeUnit)
         {
            return new TimephasedBurdenCostPosition(Period.Value.ConvertTo(periodTimeUnit), Position.Value);
         }
      }

      /// <summary>
      /// Holds no copy of the rates: counts, items and enumeration read the parent's current buffer
      /// at call time.
      /// </summary>
      [DebuggerDisplay("Count = {Count}")]
      public sealed class RateCollection : ICoreObservableCollection, IReadOnlyList<KeyValuePair<TimephasedBurdenCostElement, double>>
      {
         internal RateCollection(BurdenRateOverride parent)
         {
            this.parent = parent;
         }

         public BurdenRateOverride Parent
         {
            get { return parent; }
         }

         public int Count
         {
            get
            {
               using (Parent.OpenSynchronizationScope())
               {
                  parent.EnsureIsAccessible();
                  return parent.DataBuffer.Rates.Count;
               }
            }
         }

         public double? this[TimeFrame period, BurdenCostElement element]
         {
            get { return RateProperty.GetDescriptor(period, element).GetNullableValue(parent); }
            set { RateProperty.GetDescriptor(period, element).SetNullableValue(parent, value); }
         }

         public double? this[TimeFrame period, int position]
         {
            get { return RateProperty.GetDescriptor(period, position).GetNullableValue(parent); }
            set { RateProperty.GetDescriptor(period, position).SetNullableValue(parent, value); }
         }

         /// <summary>
         /// Returns the stored rate at that index, with its position converted to an element of the
         /// parent's algorithm.
         /// </summary>
         public KeyValuePair<TimephasedBurdenCostElement, double> this[int index]
         {
            get
            {
               using (Parent.OpenSynchronizationScope())
               {
                  parent.EnsureIsAccessible();
                  return
                     Convert(parent.dataBuffer.Rates.GetAt(index));
               }
            }
         }

         /// <summary>
         /// Requires edit mode and does nothing when no rates are stored. Otherwise it clears the
         /// rates, bumps the version and invalidates validation for the base rate property id.
         /// </summary>
         public void Clear()
         {
            using (Parent.OpenSynchronizationScope())
            {
               parent.EnsureIsEditing();

               if (parent.dataBuffer.Rates.Count != 0)
               {
                  parent.dataBuffer.Rates.Clear();

                  OnChanged();

                  parent.ValidationManager.Invalidate(BurdenRateOverride.RateProperty.BaseId);
               }
            }
         }

         public event CoreCollectionChangedEventHandler Changed;

         /// <summary>
         /// Incrementing the version lets enumerators started earlier detect the change; listeners
         /// get only a refresh notice, not the changed items.
         /// </summary>
         internal void OnChanged()
         {
            version++;

            if (Changed != null)
               Changed.SafeInvoke(this, CoreCollectionChangedEventArgs.Refresh);
         }

         /// <summary>
         /// As an iterator, this runs its checks lazily: each step throws if the version changed or
         /// the parent's buffer was replaced since enumeration began.
         /// </summary>
         public IEnumerator<KeyValuePair<TimephasedBurdenCostElement, double>> GetEnumerator()
         {
            parent.EnsureIsAccessible();

            var targetDataBuffer = parent.dataBuffer;
            var targetVersion = version;

            foreach (var item in targetDataBuffer.Rates)
            {
               parent.EnsureIsAccessible();

               if (targetVersion != version || !ReferenceEquals(targetDataBuffer, parent.dataBuffer))
                  throw new InvalidOperationException(AssertionMessage.InvalidEnumerator);

               yield return Convert(item);
            }
         }

         IEnumerator IEnumerable.GetEnumerator()
         {
            return GetEnumerator();
         }

         KeyValuePair<TimephasedBurdenCostElement, double> Convert(
            KeyValuePair<TimephasedBurdenCostPosition, double> item)
         {
            return
               KeyValuePair.Create(
                  item.Key.ToTimephasedBurdenCostElement(parent.Parent.Algorithm),
                  item.Value
               );
         }

         /// <summary>
         /// Converts back from an element key to a position key.
         /// </summary>
         static KeyValuePair<TimephasedBurdenCostPosition, double> Convert(
            KeyValuePair<TimephasedBurdenCostElement, double> item)
         {
            return
               KeyValuePair.Create(
                  item.Key.ToTimephasedBurdenCostPosition(),
                  item.Value
               );
         }

         readonly BurdenRateOverride parent;
         /// <summary>
         /// Starts at zero and is raised only by OnChanged.
         /// </summary>
         int version;
      }
      #endregion
   }
}
