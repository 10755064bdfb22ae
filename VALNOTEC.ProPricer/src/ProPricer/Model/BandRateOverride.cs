/*
 * Keeps one modifiable override per rate band of the parent's actual band rate table, indexed by
 * band so lookups and duplicate checks stay cheap. The collection keeps a band index in step with
 * its base storage through the add, remove, clear and dispose hooks, and builds new items from a
 * table element handed over as initialization state. Each override holds override flags, an
 * optional description and a child RateDefinition, and every lifecycle hook (initialize, update,
 * push, save, delete, dispose) forwards to that child. Copying empties the target collection,
 * remaps bands by name when the libraries differ, and transfers exported content after checking
 * that the rate types and currencies are compatible.
 */
using System;
using System.Diagnostics;

using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Operations;
using VALNOTEC.ProPricer.Model.Replication;

namespace VALNOTEC.ProPricer.Model
{
   #region Collection

   /// <summary>
   /// Collection of modifiable overrides to the rates defined in the ActualBandRateTable. Keyed by RateBand.
   /// </summary>
   public sealed class BandRateOverrideCollection : RateOverride<BandRateOverrideCollection, BandRateOverride, BandRateOverrideData, BandRateOverrideDataBuffer, BOEditContext<BandRateOverrideDataBuffer>>.BMCollection, IMapper<BandRateOverride, RateBand>
   {
      #region Private Data

      /// <summary>
      /// Secondary index from band to override; it is created in CoreInitializeItemStorage and set
      /// to null on dispose, so it exists only between those calls. The collection itself is passed
      /// in, and its IMapper.Map returns each item's RateBand.
      /// </summary>
      private KeyedSetBuffer<RateBand, BandRateOverride> rateBandIndex;

      #endregion

      private BandRateOverrideCollection() { }

      /// <summary>
      /// All three conditions must hold. The actual band table is needed because GetTableElement,
      /// InternalTimescale and the element check in OnInitializeNew all read it.
      /// </summary>
      protected override bool IsAddableCore()
      {
         return
            Parent.DirectRateTable != null &&
            !Parent.DirectRateTable.Type.IsFullyBurdened() &&
            Parent.ActualBandRateTable != null;
      }

      /// <summary>
      /// The element becomes the edit context's initialization state and is read back in
      /// OnInitializeNew. A null element, or one from another table, throws
      /// InvalidOperationException there. CopyToCore passes a null client.
      /// </summary>
      public BandRateOverride AddNew(IEditClient client, BandRateTableElement element)
      {
         return AddNewCore(client, element);
      }

      internal BandRateTableElement GetTableElement(RateBand rateBand)
      {
         // A null band or a missing actual table yields null rather than throwing.
         return rateBand != null ? Parent.ActualBandRateTable?.Elements.Find(rateBand) : null;
      }

      protected override void CoreInitializeItemStorage(int capacity)
      {
         base.CoreInitializeItemStorage(capacity);

         rateBandIndex = new KeyedSetBuffer<RateBand, BandRateOverride>(capacity, this);
      }

      protected override void CoreClearItemStorage()
      {
         base.CoreClearItemStorage();

         rateBandIndex.Clear();
      }

      protected override void CoreDisposeItemStorage()
      {
         base.CoreDisposeItemStorage();

         rateBandIndex = null;
      }

      protected override void CoreAddItem(BandRateOverride item)
      {
         // The base storage is updated first, then the index, so both always hold the same items.
         base.CoreAddItem(item);
         rateBandIndex.Add(item);
      }

      protected override void CoreRemoveItem(BandRateOverride item)
      {
         base.CoreRemoveItem(item);
         // Removal is keyed by the item's current RateBand, so the band must not change while the
         // item is in the collection. Its setter is private and is used only during
         // initialization.
         rateBandIndex.Remove(item.RateBand);
      }

      RateBand IMapper<BandRateOverride, RateBand>.Map(BandRateOverride source)
      {
         return source.RateBand;
      }

      public BandRateOverride Find(RateBand rateBand)
      {
         // FindInternal skips the accessible scope. Code already inside the model, such as the
         // duplicate check in OnInitializeNew, calls it directly.
         using (OpenAccessibleScope())
            return FindInternal(rateBand);
      }

      internal BandRateOverride FindInternal(RateBand rateBand)
      {
         // Returns null when no override exists for the band.
         return rateBandIndex.Find(rateBand).GetValueOrDefault();
      }

      protected override void CopyToCore(BandRateOverrideCollection target)
      {
         // The target is emptied first, so each source band creates a fresh item and does not hit
         // the DuplicateKeyException check.
         target.DeleteAll();

         foreach (var item in this.ItemsToCopy())
         {
            var rateBand = item.RateBand;
            // Bands from another library are matched by name, so a band with the same name must
            // exist in the target library.
            if (Parent.Library != target.Parent.Library)
               rateBand = Optional.Value(target.Parent.Library.RateBands.Find(rateBand.Name));

            // If the target table has no element for the band, the element is null and
            // initialization throws InvalidOperationException.
            var targetItem = target.CreateOverride(rateBand);

            // EndEdit commits each copied item. On any failure the half-built item is cancelled
            // before the exception is rethrown, so the target is not left holding it.
            try
            {
               item.CopyTo(targetItem);
               targetItem.EndEdit(null);
            }
            catch
            {
               targetItem.CancelEdit(null);
               throw;
            }
         }
      }

      private BandRateOverride CreateOverride(RateBand rateBand)
      {
         var element = GetTableElement(rateBand);
         return AddNew(client: null, element: element);
      }
   }
   #endregion

   #region Business Object
   /* The overall structure of a set of actions that operate over a business object should be as follows:
    * - BODescriptorType references a descriptor type holding all available property descriptors
    * - BOBaseModelType references the standard rate override behavioral model that controls how the property descriptors operate
    */
   [BODescriptorType(typeof(Descriptor))]
   [BOBaseModelType(typeof(BOBaseModel.RateOverride))]
   public sealed class BandRateOverride : RateOverride<BandRateOverrideCollection, BandRateOverride, BandRateOverrideData, BandRateOverrideDataBuffer, BOEditContext<BandRateOverrideDataBuffer>>.BMObject, IStandardRateOverrideContainer, IRateContainer, ICopyProcessor<BandRateOverride, CopyOptions>, ICopyable<BandRateOverride>, ILibraryReferenceContainer
   {
      #region Descriptor
      private sealed class Descriptor : BODescriptor
      {
         private Descriptor() { }

         public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
         {
            IBOPropertyDescriptor descriptor;
            // Descriptors from the standard rate override definition take priority; any other
            // property id falls back to the base descriptor.
            if ((descriptor = StandardRateOverrideDefinition.Properties.TryGetDescriptor(propertyId)) != null)
               return descriptor;

            return base.GetPropertyDescriptor(propertyId);
         }
      }


      #endregion

      #region Private Data

      // rulesets
      private static readonly BOValidationRule[] rules = StandardRateOverrideDefinition.Rules.GetRules();

      private RateBand rateBand;

      /// <summary>
      /// The child holding escalations and discrete rates. It is created in OnPreInitialize, before
      /// any content or edit context hooks run.
      /// </summary>
      internal BandRateOverride.RateDefinition rates;

      #endregion

      private BandRateOverride() { }

      #region General

      protected override string GetComponentTitle()
      {
         return RateBand.GetNameOrDefault();
      }

      protected override void OnPreInitialize()
      {
         base.OnPreInitialize();

         // initialize the child rate definition
         this.rates = new RateDefinition(this);
      }

      protected override void OnInitializeNew()
      {
         // This is the element given to AddNew.
         var tableElement = (BandRateTableElement)editContext.InitializationState;

         // validate passed element
         if (tableElement == null || tableElement.Parent != Parent.ActualBandRateTable)
            throw new InvalidOperationException();

         RateBand rateBand = tableElement.RateBand;

         // Only one override may exist per band.
         if (parentCollection.FindInternal(rateBand) != null)
            throw new DuplicateKeyException();

         // The band is assigned before the base and the child rates are initialized.
         RateBand = rateBand;

         base.OnInitializeNew();

         rates.InitializeNew();
      }

      protected override void UpdateContent(BandRateOverrideData source)
      {
         // only import core master data if the Master flag is set
         if (source.GetDataFlags(CoreDataFlags.Master))
         {
            if (StateIs(StateFlags.Initializing)) // there could be nothing to assign if this is called just to update dirty flags
               RateBand = Parent.Library.RateBands.Resolve(source.RateBandId);

            dataBuffer.OverrideFlags = source.OverrideFlags;
            // The description is stored only while its override flag is set, so a cleared flag
            // never keeps stale text in the buffer.
            dataBuffer.Description = dataBuffer.GetOverrideFlags(BandRateOverrideFlags.Description) ? source.Description : null;
         }

         // The rates are updated whether or not Master is set; the child reads the detail bits in
         // DataFlags itself.
         rates.UpdateContent(source.Rates, source.DataFlags);
      }

      protected override void PushContent(BandRateOverrideData target)
      {
         if (target.GetDataFlags(CoreDataFlags.Master))
         {
            // Mirrors UpdateContent. When the Description flag is clear, target.Description is
            // left untouched.
            target.RateBandId = RateBand.Id;

            target.OverrideFlags = dataBuffer.OverrideFlags;

            if (dataBuffer.GetOverrideFlags(BandRateOverrideFlags.Description))
               target.Description = dataBuffer.Description;
         }

         rates.PushContent(ref target.Rates, target.DataFlags);
      }

      /// <summary>
      /// Descriptions are compared only when x has the Description flag. Equal OverrideFlags
      /// guarantee y has the same flag, so two buffers with the flag clear but different leftover
      /// text count as equal.
      /// </summary>
      private static bool CommonMasterDataEquals(BandRateOverrideDataBuffer x, BandRateOverrideDataBuffer y)
      {
         return
            x.OverrideFlags == y.OverrideFlags &&
            (
               !x.GetOverrideFlags(BandRateOverrideFlags.Description) ||
               x.Description == y.Description
            );
      }

      protected override void UpdateModificationFlags()
      {
         // Only master data is compared here; the child sets its own detail modification flags.
         editContext.SetModificationFlags(CoreDataFlags.Master, !CommonMasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));
         rates.UpdateModificationFlags();
      }

      protected override bool ContentCleared()
      {
         // True when the override carries nothing: no flags, no escalations and no discrete rates.
         return dataBuffer.OverrideFlags == 0 && rates.Escalations.Count == 0 && rates.DiscreteRates.Count == 0;
      }

      protected override void OnEditCommited()
      {
         rates.OnEditCommited();
      }

      protected override void DeleteChildContent(IUndoContext undoContext)
      {
         rates.DeleteContent(undoContext);

         base.DeleteChildContent(undoContext);
      }

      protected override void DisposeChildContent()
      {
         rates.DisposeContent();

         base.DisposeChildContent();
      }

      protected override void InitializeEditContext()
      {
         // The child's edit context is prepared before the base one.
         rates.InitializeEditContext();

         base.InitializeEditContext();
      }

      protected override void DisposeEditContext(BOEditOperationResult editResult)
      {
         // This is the only hook that null-checks rates.
         if (rates != null)
            rates.DisposeEditContext(editResult);

         base.DisposeEditContext(editResult);
      }

      protected override void OnSave(Transaction transaction)
      {
         // The child rates are saved before the base object.
         rates.OnSave(transaction);

         base.OnSave(transaction);
      }

      protected override BOValidationRule[] GetValidationRules()
      {
         return rules;
      }
      #endregion

      #region Properties

      /// <summary>
      /// Returns the source definition associated with this object, if any.
      /// </summary>
      public BandRateTableElement Source
      {
         // Resolved from the current table on every read, so it becomes null if the band's element
         // is no longer in the table.
         get { return ParentCollection.GetTableElement(rateBand); }
      }

      public RateBand RateBand
      {
         get { return rateBand; }
         private set { dataBuffer.SetReferenceField(ref rateBand, value); }
      }

      /// <summary>
      /// Gets or sets the description for the associated rate band.
      /// </summary>
      /// <remarks>
      /// This property is optional.
      /// </remarks>
      public string Description
      {
         get { return Properties.DescriptionProperty.GetDescriptor().GetValue(this); }
         set { Properties.DescriptionProperty.GetDescriptor().SetValue(this, value); }
      }

      /// <summary>
      /// Returns the override description or, if not set, the rateband description (even if it is undefined too)
      /// </summary>
      public string ActualDescription
      {
         // With the flag set, the override text wins even when it is null. With the flag clear,
         // the band's own description is returned.
         get { return dataBuffer.GetOverrideFlags(BandRateOverrideFlags.Description) ? dataBuffer.Description : RateBand.Description; }
      }

      /// <summary>
      /// Returns the source element type (never undefined for user-created scenarios).
      /// </summary>
      public BandRateTableElementType Type
      {
         // Returns Undefined when the table has no element for the band.
         get { return Source?.Type ?? BandRateTableElementType.Undefined; }
      }

      public RateType RateType
      {
         get
         {
            // The rate type comes from the parent, resolved by band.
            using (OpenAccessibleScope())
               return Parent.GetRateType(rateBand);
         }
      }

      public Currency Currency
      {
         get
         {
            // Also resolved through the parent by band; EnsureCanOverwrite compares it for cost
            // rates.
            using (OpenAccessibleScope())
               return Parent.GetRateCurrency(rateBand);
         }
      }

      #region StandardRateOverrideProvider Members

      public RateDefinition Rates
      {
         get
         {
            using (OpenAccessibleScope())
               return rates;
         }
      }

      public override TimeUnit Timescale
      {
         get { return InternalTimescale; }
      }

      public Rate GetRate(TimeFrame period)
      {
         // Uses a synchronization scope, unlike the accessible scope used by the other getters.
         using (this.OpenSynchronizationScope())
            return rates.GetRateInternal(period);
      }

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      StandardRateOverrideDefinition IStandardRateOverrideProvider.StandardRates
      {
         get { return Rates; }
      }

      #endregion

      #endregion

      public void CopyTo(BandRateOverride target)
      {
         this.DoCopyTo(target, CopyOptions.Default);
      }

      public void CopyTo(BandRateOverride target, CopyOptions options)
      {
         this.DoCopyTo(target, options);
      }

      void ICopyProcessor<BandRateOverride, CopyOptions>.CopyTo(BandRateOverride target, CopyOptions options)
      {
         // When the options exclude content, the target is left unchanged.
         if (!options.Content)
            return;

         // check for source and target overwrite compatibility (currency and rate type)
         EnsureCanOverwrite(target);

         // copy content
         var data = ExportContent();
         data.RateBandId = target.RateBand.Id; // export without content flags, which results in all contents loaded
         target.ImportContent(data, CoreDataFlags.None); // do not impose flags here! this method can be run on non-editing objects
      }


      private void EnsureCanOverwrite(BandRateOverride target)
      {
         // The check runs only when the source has rates to copy; an empty source may overwrite
         // any target. Both sides must agree on being a cost rate. Currency is compared only for
         // cost rates: USD cost onto EUR cost throws, while two non-cost rates with different
         // currencies pass.
         if (Rates.Escalations.Count > 0 || Rates.DiscreteRates.Count > 0)
         {
            bool appliesBurdens = RateType.IsCostRate();

            if (appliesBurdens != target.RateType.IsCostRate())
               throw new ProPricerException(BOExceptionMessage.CannotCopyBandRateOverridesWithIncompatibleRateTypes);

            if (appliesBurdens && Currency != target.Currency)
               throw new ProPricerException(BOExceptionMessage.CannotCopyBandRateOverridesWithDifferentCurrency);
         }
      }

      protected override string CoreDebugDisplay()
      {
         // Shows "(none)" while the band is not yet assigned.
         string rateBandName = RateBand != null ? RateBand.Name : "(none)";
         return "RateBand: \"" + rateBandName + "\" " + DebugDisplay_State();
      }

      #region definition adapter properties
      // standard rate definition uses these to determine value limits/precision
      internal TimeUnit InternalTimescale
      {
         // Relies on ActualBandRateTable, which IsAddableCore requires before items are added.
         get { return Parent.ActualBandRateTable.InternalTimescale; }
      }

      internal int InternalRatePrecision
      {
         // Rate decimals come from the workspace system settings, not from the table.
         get { return ParentWorkspace.SystemSettings.DirectRateDecimals; }
      }
      #endregion

      #region ILibraryReferenceContainer members

      void ILibraryReferenceContainer.ResolveReferences(ProposalLibraryReferenceResolver resolver)
      {
         // The band is the only library reference this override holds.
         resolver.Resolve(rateBand);
      }

      #endregion

      #region Flags and Subclasses
      internal sealed class DataFlags : BusinessEntity.DataFlags
      {
         /// <summary>
         /// Discrete rates and escalations use separate detail bits, so each part can be loaded or
         /// marked modified on its own.
         /// </summary>
         internal const CoreDataFlags DiscreteRates  = CoreDataFlags.Detail1;
         internal const CoreDataFlags Escalations    = CoreDataFlags.Detail2;
         /// <summary>
         /// Master combined with both detail bits.
         /// </summary>
         internal new const CoreDataFlags All        = Master | DiscreteRates | Escalations;

         private DataFlags() { }
      }

      #region Rules
      /// <summary>
      /// A required-property rule that is also re-evaluated when the Type property changes.
      /// </summary>
      private sealed class TypeDependentRequiredPropertyRule : BORequiredPropertyRule
      {
         internal TypeDependentRequiredPropertyRule(IBOPropertyDescriptor property)
            : base(property) { }

         protected override bool CoreIsDependentOf(BOPropertyId propertyId)
         {
            return base.CoreIsDependentOf(propertyId) || propertyId.IsAnyOf(PropertyIds.Type);
         }
      }
      #endregion

      #region Properties
      public new sealed class Properties : BusinessObject.Properties
      {
         private Properties() { }

         public sealed class DescriptionProperty : BODescriptionPropertyDescriptor<BandRateOverride>
         {
            private static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();
            
            [DebuggerStepThrough]
            public static DescriptionProperty GetDescriptor() { return sharedDescriptor; }

            private DescriptionProperty() { }

            protected override BOPropertyValue<string> CoreGetValue(BandRateOverride component)
            {
               // Returns null while the flag is clear, even if the buffer still holds text.
               return component.dataBuffer.GetOverrideFlags(BandRateOverrideFlags.Description) ? component.dataBuffer.Description : null;
            }

            protected override void CoreSetValue(BandRateOverride component, BOPropertyValue<string> value)
            {
               var buffer = component.dataBuffer;
               // The text is stored as given, and the flag follows HasValue, so assigning no value
               // clears the override.
               buffer.Description = value.Value;
               buffer.SetOverrideFlags(BandRateOverrideFlags.Description, value.HasValue);
            }
         }
      }
      #endregion

      #region BandRateOverrideRateDefinition
      public sealed class RateDefinition : StandardRateOverrideDefinition<BandRateOverride>
      {
         internal RateDefinition(BandRateOverride parent)
            : base(parent) { }

         // implement adapters to parent class:

         internal override TimeUnit InternalTimescale
         {
            get { return Parent.InternalTimescale; }
         }

         internal override int? InternalRatePrecision
         {
            get { return Parent.InternalRatePrecision; }
         }

         // use a fixed number of factor decimals
         internal override int GetFactorPrecision()
         {
            // Factors always use 6 decimals, whereas rate precision comes from system settings.
            return 6;
         }
      }
      #endregion
      #endregion
   }
   #endregion
}
