/*
 * Defines the generic child entity for a derivative resource under a resource group assignment,
 * plus its collection and object types. The object keeps its values in an edit buffer.
 * UpdateContent fills the buffer from a data record and resolves the stored ids into library and
 * system entities. PushContent writes the buffer back as ids. Public properties read and write
 * through property descriptors, while the "Actual" accessors fall back through the rate card, the
 * direct rate table, the resource and the parent task when the buffer has no value. Switches on
 * DataModel hide the burden pool, fee, calendar and rate band when those features are off.
 */
using System;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General;

using ResourceGroupAssignmentDefinitionDataBuffer = VALNOTEC.ProPricer.Model.Core.DataBuffers.ResourceGroupAssignmentDefinitionDataBuffer;

namespace VALNOTEC.ProPricer.Model.Core.EntityModels
{
  public abstract class ResourceGroupAssignmentDerivativeResourceDefinition<TParent, TCollection, TObject, TData, TDataBuffer, TEditContext>
    : ChildEntity<TParent, TCollection, TObject, TData, TDataBuffer, TEditContext>
    where TParent : class, IResourceGroupAssignmentDefinition
    where TCollection: ResourceGroupAssignmentDerivativeResourceDefinition<TParent, TCollection, TObject, TData, TDataBuffer, TEditContext>.BMCollection
    where TObject: ResourceGroupAssignmentDerivativeResourceDefinition<TParent, TCollection, TObject, TData, TDataBuffer, TEditContext>.BMObject
    where TData: ResourceGroupAssignmentDefinitionData.DerivativeResource
    where TDataBuffer: ResourceGroupAssignmentDefinitionDataBuffer.DerivativeResource
    where TEditContext: BOEditContext<TDataBuffer>
  {
    /// <summary>
    /// The internal constructor limits concrete subclasses to this assembly.
    /// </summary>
    internal ResourceGroupAssignmentDerivativeResourceDefinition()
    {
    }

    public abstract class BMCollection
      : ChildEntity<TParent, TCollection, TObject, TData, TDataBuffer, TEditContext>.BMCollection,
        IResourceGroupAssignmentDerivativeResourceDefinitionCollection<TObject>
    {
      private protected BMCollection()
      {}

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      IResourceGroupAssignmentDefinition IResourceGroupAssignmentDerivativeResourceDefinitionCollection<TObject>.Parent => (IResourceGroupAssignmentDefinition) Parent;

      /// <summary>
      /// Builds an array parallel to content, where slot i holds the existing item whose Id equals
      /// content[i].Id. Example: content ids [B, A] with items [A, B] gives [itemB, itemA]. A
      /// record with no matching item leaves its slot null. When ids repeat, the first matching
      /// item wins because of the break. Each record scans every item.
      /// </summary>
      protected override void GetContentMap(DataContainer<TData> content, ref TObject[] contentMap)
      {
        contentMap = new TObject[content.Count];

        for(var idx = 0; idx < contentMap.Length; idx++)
        {
          var id = content[idx].Id;
          foreach(var obj in items)
          {
            if(obj.Id == id)
            {
              contentMap[idx] = obj;

              break;
            }
          }
        }
      }

      /// <summary>
      /// Linear search by Id that returns the first match, or null when nothing matches.
      /// </summary>
      internal TObject? Find(EntityId id)
      {
        foreach(var item in items)
        {
          if(item.Id == id)
          {
            return item;
          }
        }

        return null;
      }
    }

    [BODescriptorType(typeof(ResourceGroupAssignmentDerivativeResourceDefinition.Descriptor))]
    public abstract class BMObject
      : ChildEntity<TParent, TCollection, TObject, TData, TDataBuffer, TEditContext>.BMObject,
        ICoreResourceGroupAssignmentDerivativeResourceDefinition,
        IResourceGroupAssignmentDerivativeResourceDefinition,
        Replication.ILibraryReferenceContainer,
        ICoreResourceInfoValueContainer,
        IResourceInfoValueContainer,
        IEditableRateBandProvider,
        IRateBandProvider
    {
      /// <summary>
      /// Created lazily by the ResourceFields getter and reused after that; stays null until first
      /// access.
      /// </summary>
      private ResourceGroupAssignmentDerivativeResourceDefinition.ResourceFieldCollection? resourceFields;
      private ResourceGroupAssignmentDerivativeResourceDefinition.ResourceAssignmentFieldCollection? resourceAssignmentFields;

      internal BMObject()
      {}

      protected sealed override string GetComponentTitle() => Resource.GetNameOrDefault();

      protected override void OnInitializeNew()
      {
        base.OnInitializeNew();

        // A new entity gets a fresh id before the buffer defaults are applied.
        Id = EntityId.NewId();

        dataBuffer.InitializeDefaults();
      }

      protected override void UpdateContent(TData source)
      {
        Id = source.Id;

        // The resource id is required here: unlike the optional ids below, it is read with .Value
        // and never null-checked.
        dataBuffer.Resource = LibraryEntityManager.Resource.Resolve(source.ResourceAssignmentInfo.Identity.ResourceId!.Value);
        dataBuffer.ResourceFields.UpdateContent(source.ResourceAssignmentInfo.Identity.ResourceFields.Data, source.ResourceFieldRules);
        dataBuffer.ResourceAssignmentFields.UpdateContent(source.ResourceAssignmentInfo.Identity.Fields.Data, source.ResourceAssignmentFieldRules);
        // Each optional id resolves to its entity when present; an absent id leaves the buffer
        // reference null.
        dataBuffer.BurdenPool = source.ResourceAssignmentInfo.Identity.BurdenPoolId is {} burdenPoolId ? LibraryEntityManager.BurdenPool.Resolve(burdenPoolId) : null;
        dataBuffer.Calendar = source.ResourceAssignmentInfo.Identity.CalendarId is {} calendarId ? LibraryEntityManager.AccountingCalendar.Resolve(calendarId) : null;
        dataBuffer.Fee = source.ResourceAssignmentInfo.Fee;
        dataBuffer.RateBand = source.ResourceAssignmentInfo.Identity.RateBandId is {} rateBandId ? LibraryEntityManager.RateBand.Resolve(rateBandId) : null;
        dataBuffer.Currency = source.ResourceAssignmentInfo.Identity.CurrencyId is {} currencyId ? SystemEntityManager.Currency.Resolve(currencyId) : null;
        dataBuffer.DefaultFactor = source.DefaultFactor;
        dataBuffer.Factor = source.FactorId is {} factorId ? LibraryEntityManager.Factor.Resolve(factorId) : null;
      }

      /// <summary>
      /// Optional ids are written from the buffer as they are, so a null reference clears the id
      /// in the target.
      /// </summary>
      protected override void PushContent(ref TData target)
      {
        target.Id = Id;
        // A resource must be set in the buffer before pushing, because its Id is read without a
        // null check.
        target.ResourceAssignmentInfo.Identity.ResourceId = dataBuffer.Resource.Id;
        dataBuffer.ResourceFields.PushContent(ref target.ResourceAssignmentInfo.Identity.ResourceFields.Data, ref target.ResourceFieldRules);
        dataBuffer.ResourceAssignmentFields.PushContent(ref target.ResourceAssignmentInfo.Identity.Fields.Data, ref target.ResourceAssignmentFieldRules);

        target.ResourceAssignmentInfo.Identity.BurdenPoolId = dataBuffer.BurdenPool?.Id;

        target.ResourceAssignmentInfo.Identity.CalendarId = dataBuffer.Calendar?.Id;

        target.ResourceAssignmentInfo.Identity.RateBandId = dataBuffer.RateBand?.Id;

        target.ResourceAssignmentInfo.Fee = dataBuffer.Fee;

        target.ResourceAssignmentInfo.Identity.CurrencyId = dataBuffer.Currency?.Id;

        target.DefaultFactor = dataBuffer.DefaultFactor;

        target.FactorId = dataBuffer.Factor?.Id;
      }

      protected override bool DataEquals(TDataBuffer x, TDataBuffer y)
      {
        // Buffers count as equal when KeyDataEquals matches, with currencies compared by value,
        // and when fee, default factor and factor are equal. Any other field only affects equality
        // if KeyDataEquals covers it. A null Fee equals only another null Fee.
        return x.KeyDataEquals(y, CurrencyComparison.Value) &&
               x.Fee == y.Fee &&
               x.DefaultFactor == y.DefaultFactor &&
               x.Factor == y.Factor;
      }

      protected override BOValidationRule[] GetValidationRules() => ResourceGroupAssignmentDerivativeResourceDefinition.Rules.GetRules();

      internal EntityId Id { get; private set; }

      public Resource Resource
      {
        get => ResourceGroupAssignmentDerivativeResourceDefinition.Properties.ResourceProperty.GetDescriptor().GetValue(this);
        set => ResourceGroupAssignmentDerivativeResourceDefinition.Properties.ResourceProperty.GetDescriptor().SetValue(this, value);
      }

      public BurdenPool? BurdenPool
      {
        // Under rate-card support the getter reports null, although the setter still stores the
        // value.
        get => DataModel.SupportsRateCard ? null : ResourceGroupAssignmentDerivativeResourceDefinition.Properties.BurdenPoolProperty.GetDescriptor().GetValue(this);
        set => ResourceGroupAssignmentDerivativeResourceDefinition.Properties.BurdenPoolProperty.GetDescriptor().SetValue(this, value);
      }

      public BurdenPool? ActualBurdenPool
      {
        // Rate-card mode looks up the rate card element for the resource, then the direct rate
        // table, and returns null when no resource is set. Otherwise the order is: the stored
        // pool, the rate table's pool, then the grandparent task's pool. Example: with no stored
        // pool and no table entry, a Task grandparent supplies its own pool.
        get
        {
          using var scope = Extensions.OpenSynchronizationScope(this);

          EnsureIsAccessible();

          if(DataModel.SupportsRateCard)
          {
            return Resource is {} resource ? ParentProposal.RateCardElements.Find(resource)?.BurdenPool ?? GetDerivedBurdenPool() : null;
          }

          return dataBuffer.BurdenPool ?? GetDerivedBurdenPool() ?? GetDefaultBurdenPool();
        }
      }

      public AccountingCalendar? Calendar
      {
        get => DataModel.SupportsAccountingCalendar ? ResourceGroupAssignmentDerivativeResourceDefinition.Properties.CalendarProperty.GetDescriptor().GetValue(this) : null;
        set => ResourceGroupAssignmentDerivativeResourceDefinition.Properties.CalendarProperty.GetDescriptor().SetValue(this, value);
      }

      /// <summary>
      /// Reads the descriptor's actual (effective) value rather than the stored one, and returns
      /// null when accounting calendars are off.
      /// </summary>
      public AccountingCalendar? ActualCalendar => DataModel.SupportsAccountingCalendar ? ResourceGroupAssignmentDerivativeResourceDefinition.Properties.CalendarProperty.GetDescriptor().GetActualPropertyValue(this).Value : null;

      public double? Fee
      {
        // Fee is hidden under rate-card support, matching BurdenPool.
        get => DataModel.SupportsRateCard ? default(double?) : ResourceGroupAssignmentDerivativeResourceDefinition.Properties.FeeProperty.GetDescriptor().GetNullableValue(this);
        set => ResourceGroupAssignmentDerivativeResourceDefinition.Properties.FeeProperty.GetDescriptor().SetNullableValue(this, value);
      }

      public RateBand? RateBand
      {
        get => DataModel.SupportsRateBand ? ResourceGroupAssignmentDerivativeResourceDefinition.Properties.RateBandProperty.GetDescriptor().GetValue(this) : null;
        set => ResourceGroupAssignmentDerivativeResourceDefinition.Properties.RateBandProperty.GetDescriptor().SetValue(this, value);
      }

      /// <summary>
      /// The interface view reads the buffer directly, with no synchronization scope and no
      /// accessibility check.
      /// </summary>
      RateBand? IRateBandProvider.RateBand => DataModel.SupportsRateBand ? dataBuffer.RateBand : null;

      public RateBand? ActualRateBand
      {
        get
        {
          // The support check comes before opening the scope, so unsupported models skip the
          // synchronization entirely.
          if(!DataModel.SupportsRateBand)
          {
            return null;
          }

          using var scope = Extensions.OpenSynchronizationScope(this);

          EnsureIsAccessible();

          // Falls back to the direct rate table element's band, but only when that element
          // implements IRateBandProvider.
          return dataBuffer.RateBand ?? GetDerivedRateBand();
        }
      }

      public RateType RateType
      {
        get
        {
          using var scope = Extensions.OpenSynchronizationScope(this);
          
          EnsureIsAccessible();

          return InternalRateType;
        }
      }

      /// <summary>
      /// Opens no scope and makes no accessibility check, so internal callers such as
      /// GetDerivedCalendar can use it from inside an existing scope.
      /// </summary>
      internal RateType InternalRateType => ParentProposal.GetRateType(dataBuffer.Resource, dataBuffer.RateBand);

      public Currency Currency
      {
        // Unlike the other getters, this one goes through GetActualValue, so it is non-nullable.
        get => ResourceGroupAssignmentDerivativeResourceDefinition.Properties.CurrencyProperty.GetDescriptor().GetActualValue(this);
        set => ResourceGroupAssignmentDerivativeResourceDefinition.Properties.CurrencyProperty.GetDescriptor().SetValue(this, value);
      }

      public IResourceFieldsRule ResourceFields
      {
        get
        {
          using var scope = Extensions.OpenSynchronizationScope(this);

          EnsureIsAccessible();

          // Opening the scope first means concurrent first calls get one shared instance, which is
          // then cached for later calls.
          return resourceFields ??= new ResourceGroupAssignmentDerivativeResourceDefinition.ResourceFieldCollection(this);
        }
      }

      public IResourceFieldsRule ResourceAssignmentFields
      {
        get
        {
          using var scope = Extensions.OpenSynchronizationScope(this);

          EnsureIsAccessible();

          return resourceAssignmentFields ??= new ResourceGroupAssignmentDerivativeResourceDefinition.ResourceAssignmentFieldCollection(this);
        }
      }

      public double DefaultFactor
      {
        get => ResourceGroupAssignmentDerivativeResourceDefinition.Properties.DefaultFactorProperty.GetDescriptor().GetValue(this);
        set => ResourceGroupAssignmentDerivativeResourceDefinition.Properties.DefaultFactorProperty.GetDescriptor().SetValue(this, value);
      }

      public Factor? Factor
      {
        get => ResourceGroupAssignmentDerivativeResourceDefinition.Properties.FactorProperty.GetDescriptor().GetValue(this);
        set => ResourceGroupAssignmentDerivativeResourceDefinition.Properties.FactorProperty.GetDescriptor().SetValue(this, value);
      }

      /// <summary>
      /// If no factor is set on this entry, the parent assignment's factor is used instead.
      /// </summary>
      public Factor ActualFactor => Factor ?? Parent.Factor;

      /// <summary>
      /// Returns null when the buffer has no resource or the proposal has no direct rate table.
      /// </summary>
      private IResourceRateTableElement? GetResourceRateProvider()
      {
        return dataBuffer.Resource is {} resource ? ParentProposal.DirectRateTable?.Elements.Find(resource) : null;
      }

      private BurdenPool? GetDerivedBurdenPool()
      {
        return GetResourceRateProvider()?.BurdenPool;
      }

      private BurdenPool? GetDefaultBurdenPool()
      {
        // Only supplies a pool when the grandparent is a Task; otherwise it returns null.
        return GetTask()?.DataBuffer.BurdenPool;
      }

      private Task? GetTask()
      {
        return Parent.Parent as Task;
      }

      private RateBand? GetDerivedRateBand()
      {
        return GetResourceRateProvider() is IRateBandProvider provider
          ? provider.RateBand
          : null;
      }

      private double? GetActualFee()
      {
        // A null task is still passed on, so Task.GetActualFee decides the fallback when the
        // grandparent is not a Task.
        return dataBuffer.Fee ?? Task.GetActualFee(GetTask());
      }

      /// <summary>
      /// The stored calendar wins, and otherwise the calendar is derived.
      /// </summary>
      AccountingCalendar? ICoreResourceGroupAssignmentDerivativeResourceDefinition.GetActualCalendar()
      {
        return dataBuffer.Calendar ?? GetDerivedCalendar();
      }

      private AccountingCalendar? GetDerivedCalendar()
      {
        // Calendars are derived only for the Hours rate type; every other rate type yields null.
        if(InternalRateType != RateType.Hours)
        {
          return null;
        }

        // A matching rate table element ends the search even if its Calendar is null, so the
        // resource's calendar is consulted only when no element exists.
        if(GetResourceRateProvider() is {} rateTableElement)
        {
          return rateTableElement.Calendar;
        }

        return dataBuffer.Resource?.Calendar;
      }

      /// <summary>
      /// Copies only the resource, resource fields, default factor and factor from the source
      /// element; fee, burden pool, rate band, calendar and currency keep their current values.
      /// </summary>
      void ICoreResourceGroupAssignmentDerivativeResourceDefinition.UpdateContent(CerTableElementDerivativeElement source)
      {
        dataBuffer.SetResource(source.Resource, false);
        source.DataBuffer.ResourceFields.CopyTo(ref dataBuffer.ResourceFields);
        dataBuffer.DefaultFactor = source.DefaultFactor;
        dataBuffer.Factor = source.Factor;

        // The buffer was changed directly rather than through the property setters, so the rules
        // are invalidated here to force revalidation.
        this.InvalidateRules();
      }

      IResourceGroupAssignmentDerivativeResourceDefinitionCollection<IResourceGroupAssignmentDerivativeResourceDefinition> IResourceGroupAssignmentDerivativeResourceDefinition.ParentCollection => parentCollection!;
      IResourceGroupAssignmentDefinition IResourceGroupAssignmentDerivativeResourceDefinition.Parent => Parent;

      double? ICoreResourceGroupAssignmentDerivativeResourceDefinition.GetActualFee() => GetActualFee();

      /// <summary>
      /// Public entry point. It rejects a null field, requires both objects to be accessible, and
      /// throws InvalidOperationException when the field belongs to a different proposal than this
      /// entry.
      /// </summary>
      object IResourceInfoValueContainer.GetValue(ResourceInfoMapField field)
      {
        if(field == null) throw new ArgumentNullException(nameof(field));

        using var scope = OpenAccessibleScope();

        field.EnsureIsAccessible();

        if(this.GetProposal() != field.ParentProposal)
        {
          throw new InvalidOperationException();
        }

        return GetValue(field);
      }

      /// <summary>
      /// The core path skips the argument, accessibility and proposal checks and reads the buffer
      /// directly.
      /// </summary>
      object ICoreResourceInfoValueContainer.GetValue(ResourceInfoMapField field) => GetValue(field);

      internal object GetValue(ResourceInfoMapField field) => dataBuffer.GetValue(field);

      void IResourceInfoValueContainer.SetResource(IBaseResource value) => Resource = (Resource) value;

      void IResourceInfoValueContainer.SetField(IResourceFieldDefinition field, IResourceFieldStandardValue value)
      {
        var rule = new ResourceFieldValueRule(value);

        // ResourceFieldDefinition fields go into the resource field rules, and every other field
        // definition goes into the assignment field rules.
        if(field is ResourceFieldDefinition)
        {
          ResourceFields[field] = rule;
        }
        else
        {
          ResourceAssignmentFields[field] = rule;
        }
      }

      BOBrokenRuleType ICoreResourceInfoValueContainer.GetBrokenRuleType() => GetResourceInfoMapBrokenRuleType();

      /// <summary>
      /// Broken resource-info mappings count as errors unless a subclass overrides this.
      /// </summary>
      protected virtual BOBrokenRuleType GetResourceInfoMapBrokenRuleType() => BOBrokenRuleType.Error;

      void Replication.ILibraryReferenceContainer.ResolveReferences(Replication.ProposalLibraryReferenceResolver resolver) => ResolveReferences(resolver);

      internal virtual void ResolveReferences(Replication.ProposalLibraryReferenceResolver resolver)
      {
        resolver.Resolve(dataBuffer.Resource);
        resolver.Resolve(ResourceFields);
        // When no pool is stored, the rate table's pool is resolved instead; the task's default
        // pool is not included.
        resolver.Resolve(dataBuffer.BurdenPool ?? GetDerivedBurdenPool());
        resolver.Resolve(dataBuffer.RateBand);
        resolver.Resolve(dataBuffer.Calendar);
        resolver.Resolve(dataBuffer.Currency);
        resolver.Resolve(dataBuffer.Factor);
      }

      /// <summary>
      /// These nested classes hide the non-generic Descriptor, Rules and Properties base types
      /// within BMObject.
      /// </summary>
      internal new class Descriptor
        : ResourceGroupAssignmentDerivativeResourceDefinition.Descriptor
      {
      }

      public new abstract class Rules : ResourceGroupAssignmentDerivativeResourceDefinition.Rules
      {
        private protected Rules()
        {}
      }

      public new abstract class Properties : ResourceGroupAssignmentDerivativeResourceDefinition.Properties
      {
        internal Properties()
        {}
      }
    }
  }
}
