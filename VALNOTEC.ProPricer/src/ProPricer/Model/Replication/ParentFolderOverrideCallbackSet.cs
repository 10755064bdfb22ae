/*
 * Holds one optional parent-folder override callback for each replicable entity type, as a typed
 * property. Every setter goes through SetValue, which first asks the attached LibraryReplicator to
 * confirm that no replication is running and then rejects null. Once a callback has been assigned,
 * it can be replaced but never cleared. The Replicator link is assigned internally; while it is
 * null, setters skip the running check. Getters have no such check and may return null for any
 * type that was never set.
 */
namespace VALNOTEC.ProPricer.Model.Replication
{
  /// <summary>
  /// Instances can only be created within this assembly, because the constructor is internal.
  /// </summary>
  public sealed class ParentFolderOverrideCallbackSet
  {
    /// <summary>
    /// Every field starts as null and stays null until its setter is called.
    /// </summary>
    private ParentFolderOverrideCallback<Algorithm> algorithm;
    private ParentFolderOverrideCallback<AssetTable> assetTable;
    private ParentFolderOverrideCallback<BandRateTable> bandRateTable;
    private ParentFolderOverrideCallback<BurdenRateTable> burdenRateTable;
    private ParentFolderOverrideCallback<CompositeRateTable> compositeRateTable;
    private ParentFolderOverrideCallback<DirectRateTable> directRateTable;
    private ParentFolderOverrideCallback<EscalationRateTable> escalationRateTable;
    private ParentFolderOverrideCallback<ExchangeRateTable> exchangeRateTable;
    private ParentFolderOverrideCallback<FactorRateTable> factorRateTable;
    private ParentFolderOverrideCallback<ScheduledRateTable> scheduledRateTable;
    private ParentFolderOverrideCallback<TravelRateTable> travelRateTable;
    private ParentFolderOverrideCallback<TitleTable> titleTable;
    private ParentFolderOverrideCallback<TMRateTable> tMRateTable;
    private ParentFolderOverrideCallback<WorkScheduleTable> workScheduleTable;
    private ParentFolderOverrideCallback<CerTable> cerTable;
    private ParentFolderOverrideCallback<ResourceSetTable> resourceSetTable;

    /// <summary>
    /// Algorithm entity.
    /// </summary>
    public ParentFolderOverrideCallback<Algorithm> Algorithm
    {
      // Reads are not guarded, so callbacks can be fetched while replication is running.
      get { return this.algorithm; }
      // Fails if replication is in progress or if value is null.
      set { this.SetValue(ref this.algorithm, value); }
    }

    /// <summary>
    /// AssetTable entity.
    /// </summary>
    public ParentFolderOverrideCallback<AssetTable> AssetTable
    {
      get { return this.assetTable; }
      set { this.SetValue(ref this.assetTable, value); }
    }

    /// <summary>
    /// BandRateTable entity.
    /// </summary>
    public ParentFolderOverrideCallback<BandRateTable> BandRateTable
    {
      get { return this.bandRateTable; }
      set { this.SetValue(ref this.bandRateTable, value); }
    }

    /// <summary>
    /// BurdenRateTable entity.
    /// </summary>
    public ParentFolderOverrideCallback<BurdenRateTable> BurdenRateTable
    {
      get { return this.burdenRateTable; }
      set { this.SetValue(ref this.burdenRateTable, value); }
    }

    /// <summary>
    /// CompositeRateTable entity.
    /// </summary>
    public ParentFolderOverrideCallback<CompositeRateTable> CompositeRateTable
    {
      get { return this.compositeRateTable; }
      set { this.SetValue(ref this.compositeRateTable, value); }
    }

    /// <summary>
    /// DirectRateTable entity.
    /// </summary>
    public ParentFolderOverrideCallback<DirectRateTable> DirectRateTable
    {
      get { return this.directRateTable; }
      set { this.SetValue(ref this.directRateTable, value); }
    }

    /// <summary>
    /// EscalationRateTable entity.
    /// </summary>
    public ParentFolderOverrideCallback<EscalationRateTable> EscalationRateTable
    {
      get { return this.escalationRateTable; }
      set { this.SetValue(ref this.escalationRateTable, value); }
    }

    /// <summary>
    /// ExchangeRateTable entity.
    /// </summary>
    public ParentFolderOverrideCallback<ExchangeRateTable> ExchangeRateTable
    {
      get { return this.exchangeRateTable; }
      set { this.SetValue(ref this.exchangeRateTable, value); }
    }

    /// <summary>
    /// FactorRateTable entity.
    /// </summary>
    public ParentFolderOverrideCallback<FactorRateTable> FactorRateTable
    {
      get { return this.factorRateTable; }
      set { this.SetValue(ref this.factorRateTable, value); }
    }

    /// <summary>
    /// ScheduledRateTable entity.
    /// </summary>
    public ParentFolderOverrideCallback<ScheduledRateTable> ScheduledRateTable
    {
      get { return this.scheduledRateTable; }
      set { this.SetValue(ref this.scheduledRateTable, value); }
    }

    /// <summary>
    /// TravelRateTable entity.
    /// </summary>
    public ParentFolderOverrideCallback<TravelRateTable> TravelRateTable
    {
      get { return this.travelRateTable; }
      set { this.SetValue(ref this.travelRateTable, value); }
    }

    /// <summary>
    /// TitleTable entity.
    /// </summary>
    public ParentFolderOverrideCallback<TitleTable> TitleTable
    {
      get { return this.titleTable; }
      set { this.SetValue(ref this.titleTable, value); }
    }

    /// <summary>
    /// TMRateTable entity.
    /// </summary>
    public ParentFolderOverrideCallback<TMRateTable> TMRateTable
    {
      get { return this.tMRateTable; }
      set { this.SetValue(ref this.tMRateTable, value); }
    }

    /// <summary>
    /// WorkScheduleTable entity.
    /// </summary>
    public ParentFolderOverrideCallback<WorkScheduleTable> WorkScheduleTable
    {
      get { return this.workScheduleTable; }
      set { this.SetValue(ref this.workScheduleTable, value); }
    }
    /// <summary>
    /// CerTable entity.
    /// </summary>
    public ParentFolderOverrideCallback<CerTable> CerTable
    {
      get { return this.cerTable; }
      set { this.SetValue(ref this.cerTable, value); }
    }

    /// <summary>
    /// ResourceSetTable entity.
    /// </summary>
    public ParentFolderOverrideCallback<ResourceSetTable> ResourceSetTable
    {
      get { return this.resourceSetTable; }
      set { this.SetValue(ref this.resourceSetTable, value); }
    }

    /// <summary>
    /// The product callback follows the same pattern as the others.
    /// </summary>
    private ParentFolderOverrideCallback<Product> product;

    /// <summary>
    /// Product entity.
    /// </summary>
    public ParentFolderOverrideCallback<Product> Product
    {
      get { return this.product; }
      set { this.SetValue(ref this.product, value); }
    }

    /// <summary>
    /// For internal use only.
    /// </summary>
    internal ParentFolderOverrideCallbackSet()
    {
    }

    /// <summary>
    /// For internal use (reflection) only.
    /// </summary>
    internal LibraryReplicator Replicator
    {
      // Null means no replicator is attached, in which case setters are never blocked by the
      // executing check.
      get;
      set;
    }

    /// <summary>
    /// Sets a value.
    /// </summary>
    /// <typeparam name="TEntity">Type of entity model for this callback.</typeparam>
    /// <param name="callback">The field to store the callback to.</param>
    /// <param name="value">The value to store.</param>
    private void SetValue<TEntity>(ref ParentFolderOverrideCallback<TEntity> callback, ParentFolderOverrideCallback<TEntity> value)
    {
      // The executing check comes before the null check, so a set during replication is rejected
      // by that check even when value is null.
      this.EnsureNotExecuting();

      // The name "value" matches the implicit parameter of the property setter that called in.
      if (value == null)
        throw new System.ArgumentNullException("value");

      // Because callback is passed by ref, this assignment writes the backing field of whichever
      // property called.
      callback = value;
    }

    /// <summary>
    /// Ensures the replicator is currently not in an active state of replication.
    /// </summary>
    private void EnsureNotExecuting()
    {
      // The check is delegated to the attached replicator; with none attached, setting is always
      // allowed.
      if (this.Replicator != null)
        this.Replicator.EnsureNotExecuting();
    }
  }
}
