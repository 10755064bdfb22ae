namespace VALNOTEC.ProPricer.Model
{
  using System;
  using VALNOTEC.Core;
  using VALNOTEC.ProPricer.Data;
  using VALNOTEC.ProPricer.Data.Core.DTO;
  using VALNOTEC.ProPricer.General;
  using Model.Core;
  using Model.Core.DataBuffers;
  using Model.Core.EntityModels;
  using Model.Core.Managers;
  using Model.General;

  public sealed class CardRateInfo
  {
    #region Predefined Part Of Buffer

    internal const int DirectCostOffset = 0;
    internal const int BurdenCostOffset = DirectCostOffset + 1;

    #endregion

    internal BurdenCostElementCollection burdenElements;

    internal double[] buffer;

    internal CardRateInfo(BurdenCostElementCollection burdenElements)
    {
      this.burdenElements = burdenElements;
      this.buffer = new double[1 + burdenElements.Regular.Count + burdenElements.Count];
    }

    public BurdenCostElementCollection BurdenElements => this.burdenElements;

    public double DirectRate
    {
      get {
        return this.buffer[DirectCostOffset];
      }
    }

    public double BurdenRate(int index)
    {
      BurdenCostElement element = this.burdenElements[index];

      if (!element.Type.SupportsRate())
        throw new NotSupportedException();

      return this.buffer[BurdenCostOffset + element.TypeSetIndex];
    }

    public double BurdenCost(int index)
    {
      BurdenCostElement element = this.burdenElements[index];
      return this.buffer[BurdenCostOffset + this.burdenElements.Regular.Count + element.Position];
    }
  }

  public sealed class RateCardElementCollection : BusinessEntity<Proposal, RateCardElementCollection, RateCardElement, RateCardElementData, RateCardElementDataBuffer, BOEditContext<RateCardElementDataBuffer>>.BMCollection
  {
    internal BOKeyIndex<IBaseResource, RateCardElement> identityIndex;

    private RateCardElementCollection()
    {
    }

    internal new RateCardElementManager Manager => (RateCardElementManager)base.Manager;

    protected override bool IsReadOnlyCore()
    {
      return this.ParentProposal.DirectRateTable == null;
    }

    public RateCardElement AddNew(Resource resource, IEditClient client = null)
    {
      using (this.OpenSynchronizationScope()) {
        this.ValidateResource(resource);
        this.ValidateNotFound(resource);

        return this.AddNewCore(client, resource);
      }
    }

    private void ValidateResource(Resource resource)
    {
      if (resource == null)
        throw new ArgumentNullException(nameof(resource));

      if (!resource.IsAccessible())
        throw new InvalidOperationException(AssertionMessage.ReferenceToInaccessible);

      if (resource.IsEditing())
        throw new InvalidOperationException(AssertionMessage.ReferenceToObjectInEdit);

      if (resource.Parent != this.ParentProposal.Library)
        throw new InvalidOperationException(AssertionMessage.ReferenceProposalToDifferentLibraryObject);

      if (this.ParentProposal.DirectRateTable?.Elements.Find(resource) == null)
        throw new ProPricerException(BOPropertyExceptionMessage.Resource_NotInProposalRateTable);
    }

    public RateCardElement AddNew(LaborCategory laborCategory, IEditClient client = null)
    {
      using (this.OpenSynchronizationScope()) {
        this.ValidateLaborCategory(laborCategory);
        this.ValidateNotFound(laborCategory);

        return this.AddNewCore(client, laborCategory);
      }
    }

    private void ValidateLaborCategory(LaborCategory laborCategory)
    {
      if (laborCategory == null)
        throw new ArgumentNullException(nameof(laborCategory));

      if (!laborCategory.IsAccessible())
        throw new InvalidOperationException(AssertionMessage.ReferenceToInaccessible);

      if (laborCategory.Parent != this.ParentProposal)
        throw new InvalidOperationException(AssertionMessage.ReferenceProposalToDifferentProposalObject);
    }

    private void ValidateNotFound(IBaseResource resource)
    {
      if (this.Find(resource) != null)
        throw new ProPricerException(string.Format(BOExceptionMessage.UniquenessViolated, BODescription.RateCardElement));
    }

    internal sealed override void EnsureCanAdd(object state)
    {
      EnsureStateCondition(state is Resource || state is LaborCategory);

      base.EnsureCanAdd(state);
    }

    protected override void DemandAddPermission(object state)
    {
      LaborCategory laborCategory = state as LaborCategory;

      if (laborCategory != null)
        laborCategory.DemandModifyPermission(PermissionSet.Edit);
      else
        base.DemandAddPermission(state);
    }

    protected override PermissionSet GetPermissionsCore()
    {
      return base.GetPermissionsCore().FromEdit();
    }

    protected override void DemandPermissionsCore(PermissionSet items)
    {
      base.DemandPermissionsCore(items.ToEdit());
    }

    #region Item Storage

    protected override void CoreInitializeItemStorage(int capacity)
    {
      base.CoreInitializeItemStorage(capacity);

      this.identityIndex = new BOKeyIndex<IBaseResource, RateCardElement>(IdentityIndexController.Instance);
    }

    protected override void CoreClearItemStorage()
    {
      base.CoreClearItemStorage();

      this.identityIndex.Clear();
    }

    protected override void CoreDisposeItemStorage()
    {
      base.CoreDisposeItemStorage();

      this.identityIndex.TrimToZero();
    }

    protected override void CoreAddItem(RateCardElement item)
    {
      base.CoreAddItem(item);

      this.identityIndex.Add(item);
    }

    protected override void CoreRemoveItem(RateCardElement item)
    {
      base.CoreRemoveItem(item);

      this.identityIndex.Remove(item);
    }

    private sealed class IdentityIndexController : IBOKeyIndexController<IBaseResource, RateCardElement>
    {
      private IdentityIndexController()
      {
      }

      #region IBOKeyIndexController<IBaseResource,RateCardElement> Members

      public BOKeyIndex<IBaseResource, RateCardElement>.Handle GetHandle(RateCardElement item)
      {
        return item.identityIndexHandle;
      }

      public void SetHandle(RateCardElement item, BOKeyIndex<IBaseResource, RateCardElement>.Handle value)
      {
        item.identityIndexHandle = value;
      }

      public IBaseResource GetKey(RateCardElement item)
      {
        return item?.DataBuffer.Source;
      }

      public int GetHashCode(IBaseResource key)
      {
        return HashHelper.GetHashCode(key);
      }

      public bool Equals(IBaseResource x, IBaseResource y)
      {
        return ReferenceEquals(x, y);
      }

      #endregion

      public static readonly IdentityIndexController Instance = new IdentityIndexController();
    }

    #endregion

    #region Search

    public RateCardElement Find(IBaseResource resource)
    {
      if (resource == null)
        return null;

      using (this.OpenAccessibleScope()) {
        if (this.IsEditing()) {
          this.EditManager.UpdateIndexes(this);
        }

        using (var e = this.identityIndex.FindAll(resource).GetEnumerator()) {
          while (e.MoveNext())
            return e.Current;
        }
      }

      return null;
    }

    #endregion
  }
}
