/*
 * Checks and applies changes to the proposal's timescale and fiscal-year settings, manages its
 * library and price manager, and looks up currencies, exchange rates and direct, band, scheduled
 * and burden rates. EnsureCanChangeTimescaleInfo compares a proposed TimescaleInfo with the
 * current one and throws a BOException if existing spreads, filter periods or fiscal-year factors
 * would no longer fit; it changes nothing. The setters write one data-buffer field and notify
 * phases. UpdateTimescaleInfo compares the cached timescaleInfo field with the current value and
 * passes the change on to every spread. Public rate methods open a synchronization scope and call
 * Core methods, which read the rate tables and overrides in dataBuffer; a defined override wins
 * over a table value.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Operations;

namespace VALNOTEC.ProPricer.Model
{
  public sealed partial class Proposal : NamedEntity<Workspace, ProposalCollection, Proposal, ProposalData, ProposalDataBuffer, BOEditContext<ProposalDataBuffer>>.BMObject, IComponentContext, IFolderItem, IBusinessObject, ICoreEditableObject, ICoreObject, ICoreComponent, ITrackableComponent, ISecureComponent, IBOComponent, INameProvider, ITimescaleProvider, ITimescaledPeriodProvider, IPeriodProvider, ITimescaledConstrainingPeriodProvider, IConstrainingPeriodProvider, IAccountingHoursProvider, ICurrencyProvider, IFlexShiftTarget, IAccessTagTarget, IAccessTagNode
  {
    /// <summary>
    /// Local functions capture oldInfo, newInfo and the change flags, and each one throws on the
    /// first conflict. All checks are skipped unless the unit or fiscal offset changes, the
    /// fiscal-year offset changes, or fiscal-year factors stop being supported. The message chosen
    /// tells the caller which kind of conflict was found.
    /// </summary>
    private void EnsureCanChangeTimescaleInfo(TimescaleInfo newInfo)
    {
      // Summary tasks are skipped by every spread check, but ProcessResourceGroups does not call
      // this, so filter periods on summary tasks are still checked.
      bool IsSummary(Task task)
      {
        return task.DataBuffer.Type == TaskType.Summary;
      }

      TimescaleInfo oldInfo = TimescaleInfoInternal;
      bool timescaleChanged = newInfo.Unit != oldInfo.Unit;
      bool fiscalOffsetChanged = newInfo.FiscalOffset != oldInfo.FiscalOffset;
      // True only when the old unit is Month and the new one is not, because
      // SupportsFiscalYearFactors is just a Month test.
      bool fiscalYearFactorsUnsupported = (!SupportsFiscalYearFactors(newInfo) && SupportsFiscalYearFactors(oldInfo));

      bool PeriodInfoChanged()
      {
        // Uses the non-short-circuit | on two bools, which gives the same result as ||.
        return timescaleChanged | fiscalOffsetChanged;
      }

      void ProcessPhases()
      {
        if (!PeriodInfoChanged())
          return;

        Phases.EnsureCanChangeTimescaleInfo(oldInfo, newInfo);
      }

      // Runs only when the unit or fiscal offset changes. A change of fiscal-year offset alone
      // leaves resource allocations unchecked.
      void ProcessResourceAllocations()
      {
        if (!PeriodInfoChanged())
          return;

        foreach (ResourceAllocation resourceAllocation in ResourceAllocations.items)
        {
          foreach (ResourceAllocationItem resourceAllocationItem in resourceAllocation.items.items)
          {
            ProcessSpread(resourceAllocationItem.Spread, checkSpread: true, checkFYFactors: true);
          }
        }
      }

      // Runs each check for every task in turn, so the first task with a conflict stops the walk.
      // Every per-task check except ProcessMaterials returns early unless PeriodInfoChanged.
      void ProcessTasks()
      {
        foreach (Task task in Tasks.items)
        {
          ProcessResources(task);
          ProcessActivities(task);
          ProcessTravels(task);
          ProcessResourceGroups(task);
          ProcessResourceSets(task);
          ProcessFormulas(task);
          ProcessMaterials(task);
        }
      }

      void ProcessResources(Task task)
      {
        if (IsSummary(task) || !PeriodInfoChanged())
          return;

        foreach (ResourceAssignment resourceAssignment in task.Resources.items)
        {
          ProcessSpread(resourceAssignment.Spread, checkSpread: true, checkFYFactors: true);
        }
      }

      void ProcessActivities(Task task)
      {
        if (IsSummary(task) || !PeriodInfoChanged())
          return;

        foreach (Activity activity in task.Activities.items)
        {
          foreach (ActivityResource activityResource in activity.Resources.items)
          {
            ProcessSpread(activityResource.Spread, checkSpread: true, checkFYFactors: true);
          }
        }
      }

      void ProcessTravels(Task task)
      {
        if (IsSummary(task) || !PeriodInfoChanged())
          return;

        foreach (TravelAssignment travelAssignment in task.Travels.items)
        {
          ProcessSpread(travelAssignment.Spread, checkSpread: true, checkFYFactors: true);
        }
      }

      // Does not skip summary tasks. Any filter period with a start or end blocks a unit change
      // outright. With only the fiscal offset changed, the filter's start and end must each fall
      // inside the task period converted to the new info. For example, a filter start that the
      // converted task period no longer includes throws Proposal_Timescale_Input.
      void ProcessResourceGroups(Task task)
      {
        if (!PeriodInfoChanged())
          return;

        foreach (ResourceGroupAssignment resourceGroupAssignment in task.ResourceGroups.items)
        {
          TimePeriod filterPeriod = resourceGroupAssignment.BaseFilterPeriodInternal;

          if (!filterPeriod.HasLimits)
            continue;

          if (timescaleChanged)
            throw new BOException(this, BOExceptionMessage.Proposal_Timescale_Input);

          TimePeriod taskPeriod = newInfo.Convert(task.PeriodInternal);

          if ((filterPeriod.HasStart && !taskPeriod.Includes(filterPeriod.Start.Value))
              || (filterPeriod.HasEnd && !taskPeriod.Includes(filterPeriod.End.Value)))
          {
            throw new BOException(this, BOExceptionMessage.Proposal_Timescale_Input);
          }
        }
      }

      void ProcessResourceSets(Task task)
      {
        if (IsSummary(task) || !PeriodInfoChanged())
          return;

        foreach (ResourceSetAssignment resourceSetAssignment in task.ResourceSets.items)
        {
          ProcessSpread(resourceSetAssignment.Spread, checkSpread: true, checkFYFactors: true);
        }
      }

      void ProcessFormulas(Task task)
      {
        if (IsSummary(task) || !PeriodInfoChanged())
          return;

        foreach (FormulaAssignment formulaAssignment in task.Formulas.items)
        {
          foreach (FormulaAssignmentResource resource in formulaAssignment.Resources.items)
          {
            ProcessSpread(resource.Spread, checkSpread: true, checkFYFactors: true);
          }
        }
      }

      // Has no PeriodInfoChanged guard, so materials are also checked when only the fiscal-year
      // offset changes or factors become unsupported. A root assignment always checks both spread
      // and factors. A child assignment skips whichever part it links (LinkSpread, LinkFYFactors)
      // and is skipped entirely when it links both.
      void ProcessMaterials(Task task)
      {
        if (IsSummary(task))
          return;

        foreach (MaterialAssignment materialAssignment in task.MaterialAssignments.items)
        {
          bool isRoot = materialAssignment.IsRoot();
          bool hasLinkedSpread = !isRoot && materialAssignment.DataBuffer.LinkSpread;
          bool hasLinkedFYFactors = !isRoot && materialAssignment.DataBuffer.LinkFYFactors;

          if (!hasLinkedSpread || !hasLinkedFYFactors)
            ProcessSpread(materialAssignment.Spread, checkSpread: !hasLinkedSpread, checkFYFactors: !hasLinkedFYFactors);

          // Associated costs that link their spread are skipped. The others always check their
          // spread and check factors unless the parent assignment links its factors.
          foreach (MaterialAssignmentAssociatedCost associatedCost in materialAssignment.AssociatedCosts.items)
          {
            if (!associatedCost.DataBuffer.LinkSpread)
              ProcessSpread(associatedCost.Spread, checkSpread: true, checkFYFactors: !hasLinkedFYFactors);
          }
        }
      }

      // Runs two independent checks. The spread check applies only when the spread has a defined
      // timescale-bound period range. The fiscal-year check applies only when the spread supports
      // fiscal years and actually holds factors.
      void ProcessSpread(SpreadInfo spread, bool checkSpread, bool checkFYFactors)
      {
        if (checkSpread)
        {
          TimePeriod boundPeriod = spread.GetTimescaleBoundPeriodRange();
          if (boundPeriod.IsDefined)
          {
            // Any spread with a bound range blocks a unit change, so the conversion below only
            // ever runs for fiscal-offset changes.
            if (timescaleChanged)
              throw new BOException(this, BOExceptionMessage.Proposal_Timescale_Input);

            TimePeriod constrainingPeriod = newInfo.Convert(spread.ConstrainingPeriod);
            if (!constrainingPeriod.Includes(boundPeriod))
              throw new BOException(this, BOExceptionMessage.Proposal_Timescale_Input);

            // Discrete spreads with an explicit default period need one more check. Their default
            // period, converted to the new info, must still cover both the actual period range and
            // the period of the stored periods; otherwise a different message is thrown.
            if (fiscalOffsetChanged)
            {
              SpreadBuffer spreadBuffer = spread.GetBuffer();
              if (spreadBuffer.Method.IsDiscrete())
              {
                TimePeriod defaultPeriod = spreadBuffer.Period;
                if (defaultPeriod.HasDuration)
                {
                  TimePeriod periodRange = spread.GetActualPeriodRangeInternal();
                  TimePeriod minPeriod = periodRange.Combine(spreadBuffer.periods.Period);
                  TimePeriod convertedDefaultPeriod = newInfo.Convert(defaultPeriod);
                  if (!convertedDefaultPeriod.Includes(minPeriod))
                    throw new BOException(this, BOExceptionMessage.Proposal_FiscalOffset_DiscreteSpreadExplicitPeriod);
                }
              }
            }
          }
        }

        if (checkFYFactors && spread.SupportsFiscalYears())
        {
          var factorsHolder = spread.GetFiscalYearFactors();
          if (factorsHolder.ContainsFactors)
          {
            // A switch away from Month while factors exist is rejected before any year arithmetic
            // runs.
            if (fiscalYearFactorsUnsupported)
              throw new BOException(this, BOExceptionMessage.Proposal_FiscalInfo_Factors);

            // The spread period is expressed in months, shifted by the new fiscal-year offset,
            // then widened to whole years. Each factor's key year must lie inside that year range,
            // or FactorsOutside is thrown.
            TimePeriod spreadPeriod = spread.Period;
            spreadPeriod = spreadPeriod.ConvertTo(TimeUnit.Month);
            spreadPeriod = spreadPeriod.Shift(newInfo.FiscalYear.Offset);
            TimePeriod yearPeriod = spreadPeriod.ConvertTo(TimeUnit.Year);
            foreach (var pair in factorsHolder)
            {
              TimeFrame yearFrame = TimeFrame.FromYear(pair.Key);
              if (!yearPeriod.Includes(yearFrame))
                throw new BOException(this, BOExceptionMessage.Proposal_FiscalInfo_FactorsOutside);
            }
          }
        }
      }

      // Counts as a fiscal-year change only when both the old and new units are Month, since
      // factors exist only under Month.
      bool fiscalYearChanged = SupportsFiscalYearFactors(newInfo) && SupportsFiscalYearFactors(oldInfo)
                               && (newInfo.FiscalYear.Offset != oldInfo.FiscalYear.Offset);

      // This outer gate only avoids the walk when nothing relevant changed. The inner functions
      // still apply their own PeriodInfoChanged guards.
      if (PeriodInfoChanged() || fiscalYearFactorsUnsupported || fiscalYearChanged)
      {
        ProcessPhases();
        ProcessResourceAllocations();
        ProcessTasks();
      }
    }

    /// <summary>
    /// Each of the three setters writes its own dataBuffer field through the shared
    /// SetTimescaleInfo, so phases are notified the same way whichever setting changes.
    /// </summary>
    private void SetTimescale(PeriodUnit value)
    {
      SetTimescaleInfo(ref dataBuffer.TimescaledPeriodUnit, value);
    }

    private void SetFiscalYearStartMonth(byte value)
    {
      SetTimescaleInfo(ref dataBuffer.FiscalYearStart, value);
    }

    private void SetFiscalYearDefinition(FiscalYearDefinition value)
    {
      SetTimescaleInfo(ref dataBuffer.FiscalYearDefinition, value);
    }

    /// <summary>
    /// Reads TimescaleInfoInternal before and after the field write, so Phases receives both the
    /// old and new values. Validation for all three related properties is invalidated whichever one
    /// changed. Spreads are not touched here; UpdateTimescaleInfo handles them.
    /// </summary>
    private void SetTimescaleInfo<T>(ref T field, T value)
    {
      TimescaleInfo oldInfo = TimescaleInfoInternal;
      field = value;
      TimescaleInfo newInfo = TimescaleInfoInternal;

      ValidationManager.Invalidate(PropertyIds.Timescale);
      ValidationManager.Invalidate(PropertyIds.FiscalYearStart);
      ValidationManager.Invalidate(PropertyIds.FiscalYearDefinition);

      Phases.OnTimescaleInfoChanged(oldInfo, newInfo);
    }

    /// <summary>
    /// Sets the baseline that UpdateTimescaleInfo later compares against. Without it, the first
    /// update compares with whatever timescaleInfo already holds.
    /// </summary>
    private void InitializeTimescaleInfo()
    {
      timescaleInfo = TimescaleInfoInternal;
    }

    /// <summary>
    /// The cached field is replaced before the change is processed, so a second call with no new
    /// edits finds nothing changed. Unlike EnsureCanChangeTimescaleInfo, this does not skip summary
    /// tasks or consult material link flags, and it leaves phases to SetTimescaleInfo.
    /// </summary>
    private void UpdateTimescaleInfo()
    {
      TimescaleInfo oldInfo = timescaleInfo;
      TimescaleInfo newInfo = timescaleInfo = TimescaleInfoInternal;

      bool timescaleChanged = (newInfo.Unit != oldInfo.Unit);
      bool fiscalOffsetChanged = (newInfo.FiscalOffset != oldInfo.FiscalOffset);
      bool fiscalYearChanged = SupportsFiscalYearFactors(newInfo) && SupportsFiscalYearFactors(oldInfo)
                               && (newInfo.FiscalYear.Offset != oldInfo.FiscalYear.Offset);

      // Mirrors the flag used in EnsureCanChangeTimescaleInfo: true only when moving from Month to
      // another unit.
      bool fiscalYearFactorsUnsupported = (!SupportsFiscalYearFactors(newInfo) && SupportsFiscalYearFactors(oldInfo));

      if (PeriodInfoChanged() || fiscalYearFactorsUnsupported || fiscalYearChanged)
      {
        UpdateResourceAllocations();
        UpdateTasks();
      }

      bool PeriodInfoChanged()
      {
        return timescaleChanged | fiscalOffsetChanged;
      }

      void UpdateResourceAllocations()
      {
        if (!PeriodInfoChanged())
          return;

        foreach (ResourceAllocation resourceAllocation in ResourceAllocations.items)
        {
          foreach (ResourceAllocationItem resourceAllocationItem in resourceAllocation.items.items)
          {
            // fiscalYearChanged is passed as the fyFactorsSupported argument, so the factor
            // controller also hears about fiscal-year offset changes.
            UpdateSpread(resourceAllocationItem.Spread, fyFactorsSupported: fiscalYearChanged);
          }
        }
      }

      void UpdateTasks()
      {
        foreach (Task task in Tasks.items)
        {
          UpdateResources(task);
          UpdateActivities(task);
          UpdateTravels(task);
          UpdateResourceGroups(task);
          UpdateResourceSets(task);
          UpdateFormulas(task);
          UpdateMaterials(task);
        }
      }

      void UpdateResources(Task task)
      {
        if (!PeriodInfoChanged())
          return;

        foreach (ResourceAssignment resourceAssignment in task.Resources.items)
        {
          UpdateSpread(resourceAssignment.Spread, fyFactorsSupported: fiscalYearChanged);
        }
      }

      void UpdateActivities(Task task)
      {
        if (!PeriodInfoChanged())
          return;

        foreach (Activity activity in task.Activities.items)
        {
          foreach (ActivityResource activityResource in activity.Resources.items)
          {
            UpdateSpread(activityResource.Spread, fyFactorsSupported: fiscalYearChanged);
          }
        }
      }

      void UpdateTravels(Task task)
      {
        if (!PeriodInfoChanged())
          return;

        foreach (TravelAssignment travelAssignment in task.Travels.items)
        {
          UpdateSpread(travelAssignment.Spread, fyFactorsSupported: fiscalYearChanged);
        }
      }

      // Only assignments whose filter period has a start or end recompute it; unlimited filters
      // are unaffected by conversion.
      void UpdateResourceGroups(Task task)
      {
        if (!PeriodInfoChanged())
          return;

        foreach (ResourceGroupAssignment resourceGroupAssignment in task.ResourceGroups.items)
        {
          if (!resourceGroupAssignment.BaseFilterPeriodInternal.HasLimits)
            continue;

          resourceGroupAssignment.UpdateFilterPeriod();
        }
      }

      void UpdateResourceSets(Task task)
      {
        if (!PeriodInfoChanged())
          return;

        foreach (ResourceSetAssignment resourceSetAssignment in task.ResourceSets.items)
        {
          UpdateSpread(resourceSetAssignment.Spread, fyFactorsSupported: fiscalYearChanged);
        }
      }

      void UpdateFormulas(Task task)
      {
        if (!PeriodInfoChanged())
          return;

        foreach (FormulaAssignment formula in task.Formulas.items)
        {
          foreach (FormulaAssignmentResource formulaResource in formula.Resources.items)
          {
            UpdateSpread(formulaResource.Spread, fyFactorsSupported: fiscalYearChanged);
          }
        }
      }

      // Has no PeriodInfoChanged guard, so material spreads are notified even when only the
      // fiscal-year offset changed. Associated costs are not visited here.
      void UpdateMaterials(Task task)
      {
        foreach (MaterialAssignment materialAssignment in task.MaterialAssignments.items)
        {
          UpdateSpread(materialAssignment.Spread, fyFactorsSupported: fiscalYearChanged);
        }
      }

      // Every visited spread receives newInfo. The fiscal-year factors controller is notified only
      // when the Month-based offset moved or factors just became unsupported.
      void UpdateSpread(SpreadInfo spread, bool fyFactorsSupported)
      {
        spread.OnTimescaleInfoChanged(newInfo);

        if (fyFactorsSupported || fiscalYearFactorsUnsupported)
        {
          spread.FiscalYearFactorsControllerInternal.OnTimescaleInfoChanged();
        }
      }
    }

    /// <summary>
    /// The libraryOpened flag makes OpenLibrary and CloseLibrary safe to call repeatedly; only the
    /// first call in each direction reaches the library.
    /// </summary>
    private void OpenLibrary()
    {
      if (libraryOpened)
        return;

      library.Open();
      libraryOpened = true;
    }

    private void CloseLibrary()
    {
      if (!libraryOpened)
        return;

      library.Close();
      libraryOpened = false;
    }

    /// <summary>
    /// Locked (true) gives the proposal its own Library keyed by its Id; unlocked uses the
    /// workspace's global library and clears LockDate. The library is replaced only when its Id
    /// differs, so repeated calls keep the same instance. A replaced library is disposed only if it
    /// is not the global one, which the workspace still uses.
    /// </summary>
    private void UpdateLockedStateCore(bool value)
    {
      EntityId libraryId = value ? Id : DataConstants.GlobalLibraryId;
      if (library == null || library.Id != libraryId)
      {
        Library oldLibrary = library;
        library = value ? new Library(this) : ParentWorkspace.GlobalLibrary;

        if (oldLibrary != null && !oldLibrary.IsGlobal)
          oldLibrary.Dispose();
      }

      if (!value)
      {
        dataBuffer.LockDate = null;
      }
    }

    /// <summary>
    /// When set, it takes precedence for rate-type lookups and provides BTL positions. When null,
    /// rate types come from the rate tables.
    /// </summary>
    internal CallaTiaManager PriceManager { get; private set; }


    private void DisposePriceManager()
    {
      if (PriceManager != null)
      {
        PriceManager.Dispose();
      }
    }

    /// <summary>
    /// Resumes the price manager's updates only after the base attach has run; OnDetached stops
    /// them before the base detach.
    /// </summary>
    internal override void OnAttached()
    {
      base.OnAttached();

      if (PriceManager != null)
        PriceManager.ResumeUpdateManager();
    }

    internal override void OnDetached()
    {
      // The parent project item is detached first, before updates stop and the base detach runs.
      DetachParentProjectItem();

      if (PriceManager != null)
        PriceManager.StopUpdateManager();

      base.OnDetached();
    }


    /// <summary>
    /// Only algorithm changes raised by the currently referenced direct rate table are passed on;
    /// changes from other senders are ignored here.
    /// </summary>
    internal override void OnAlgorithmChanged(BusinessObject sender, AlgorithmChangedContext context)
    {
      if (ReferenceEquals(sender, dataBuffer.DirectRateTable))
        base.OnAlgorithmChanged(sender, context);
    }

    private protected override void OnAlgorithmChangedCore(BusinessObject sender, AlgorithmChangedContext context)
    {
      // subEntityManager may be null, in which case the change is dropped.
      subEntityManager?.OnAlgorithmChanged(context);
    }

    /// <summary>
    /// Returns false for null. The proposal's own currency is always supported. Any other currency
    /// depends on an ExchangeRateTable being assigned and supporting it; without one the result is
    /// false.
    /// </summary>
    public bool Supports(Currency currency)
    {
      if (currency == null)
        return false;

      using (Workspace.SynchronizationScope syncScope = this.OpenSynchronizationScope())
      {
        if (ReferenceEquals(currency, Currency))
          return true;

        return ExchangeRateTable is ExchangeRateTable element && element.Supports(currency);
      }
    }

    /// <summary>
    /// Equal currencies return 1 before any scope is opened or lookup made. A null target means the
    /// proposal's currency, and that case is checked again once it is resolved. GetExchangeRateCore
    /// throws when no rate exists.
    /// </summary>
    public double GetExchangeRate(Currency from, Currency to = null, TimeFrame? period = null)
    {
      if (from == null)
        throw new ArgumentNullException(nameof(from));

      if (from == to)
        return 1;

      using (Workspace.SynchronizationScope syncScope = OpenAccessibleScope())
      {
        if (to == null)
        {
          to = dataBuffer.Currency;
          if (to == from)
            return 1;
        }

        return GetExchangeRateCore(from, to, period);
      }
    }

    /// <summary>
    /// A zero value or matching currencies returns the value unchanged without a rate lookup. So
    /// Convert(0, a, b) returns 0 even when no rate exists for a to b. Otherwise the value is
    /// multiplied by the rate: 10 at a rate of 1.2 gives 12.
    /// </summary>
    public double Convert(double value, Currency from, Currency to = null, TimeFrame? period = null)
    {
      if (from == null)
        throw new ArgumentNullException(nameof(from));

      if (value == 0 || from == to)
        return value;

      using (Workspace.SynchronizationScope syncScope = OpenAccessibleScope())
      {
        if (to == null)
        {
          to = dataBuffer.Currency;
          if (to == from)
            return value;
        }

        return value * GetExchangeRateCore(from, to, period);
      }
    }

    /// <summary>
    /// An amount with no value throws ArgumentNullException. The result is always tagged with the
    /// target currency, and the zero or same-currency shortcut is rechecked after a null target is
    /// replaced by the proposal's currency.
    /// </summary>
    public CurrencyAmount Convert(CurrencyAmount amount, Currency to = null, TimeFrame? period = null)
    {
      if (!amount.HasValue)
        throw new ArgumentNullException(nameof(amount));

      double value = amount.Value;
      Currency from = amount.Currency;

      if (to != null && (value == 0 || from == to))
        return new CurrencyAmount(value, to);

      using (Workspace.SynchronizationScope syncScope = OpenAccessibleScope())
      {
        if (to == null)
        {
          to = dataBuffer.Currency;
          if (value == 0 || from == to)
            return new CurrencyAmount(value, to);
        }

        return new CurrencyAmount(value * GetExchangeRateCore(from, to, period), to);
      }
    }

    /// <summary>
    /// An exchange rate override wins over the exchange rate table; a pair without a rate cannot
    /// be converted.
    /// </summary>
    private double GetExchangeRateCore(Currency from, Currency to, TimeFrame? period)
    {
      // Only the override collection is queried. Its GetActualRateInternal decides whether the
      // table supplies the rate, and a null period is passed through to it unchanged.
      double? rate = ExchangeRateOverrides.GetActualRateInternal(from, to, period);
      if (rate == null)
        throw new ProPricerException(BOExceptionMessage.CurrencyExchangeRateNotValid);
      return rate.Value;
    }

    /// <summary>
    /// Prefers the price manager when present. Otherwise it uses the resolved rate info's type, and
    /// Undefined when no info is found.
    /// </summary>
    internal RateType GetRateType(IBaseResource baseResource, RateBand rateBand = null)
    {
      if (PriceManager != null)
        return PriceManager.GetRateType(baseResource, rateBand);

      return GetRateInfoCore(baseResource, rateBand)?.RateType ?? RateType.Undefined;
    }

    internal Currency GetRateCurrency(IBaseResource baseResource, RateBand rateBand = null)
    {
      return GetRateInfoCore(baseResource, rateBand)?.RateCurrency;
    }

    /// <summary>
    /// Returns null unless multi-currency is enabled. It first tries the default currency of the
    /// band's rate info and keeps it if the proposal supports it. If not, and a band was given, it
    /// retries with the resource's band-less rate info. Supports(null) is false, so a missing
    /// fallback also yields null.
    /// </summary>
    internal Currency GetDefaultCurrency(IBaseResource baseResource, RateBand rateBand)
    {
      if (!dataBuffer.UseMultiCurrency)
        return null;

      Currency rateCurrency = GetRateInfoCore(baseResource, rateBand)?.DefaultCurrency; 
      if (rateCurrency == null)
        return null;

      if (Supports(rateCurrency))
        return rateCurrency;

      if (rateBand == null)
        return null;

      //Fallback to direct rate currency
      rateCurrency = GetRateInfoCore(baseResource, null)?.DefaultCurrency;
      if (!Supports(rateCurrency))
        return null;

      return rateCurrency;
    }

    /// <summary>
    /// A band, when given, takes over and the resource is ignored. Without a direct rate table
    /// nothing resolves, even for a resource that implements IRateInfoProvider itself and would be
    /// returned as-is. Otherwise the resource's direct table element is used, replaced by its
    /// band's element in the proposal's band rate table when that table exists, differs from the
    /// default one, and holds the band.
    /// </summary>
    internal IRateInfoProvider GetRateInfoCore(IBaseResource baseResource, RateBand rateBand = null)
    {
      if (rateBand != null)
        return GetRateInfoCore(rateBand);

      if (baseResource == null || dataBuffer.DirectRateTable == null)
        return null;

      if (baseResource is IRateInfoProvider provider)
        return provider;

      provider = dataBuffer.DirectRateTable.Elements.Find((Resource)baseResource);
      if (provider == null)
        return null;

      if (dataBuffer.BandRateTable != null && dataBuffer.BandRateTable != dataBuffer.DefaultBandRateTable)
      {
        RateBand band = ((DirectRateTableElement)provider).DataBuffer.RateBand;
        if (band != null)
        {
          BandRateTableElement bandRateTableElement = dataBuffer.BandRateTable.Elements.FindInternal(band);
          if (bandRateTableElement != null)
            provider = bandRateTableElement;
        }
      }

      return provider;
    }

    internal RateType GetRateType(RateBand rateBand)
    {
      if (PriceManager != null)
        return PriceManager.GetRateType(rateBand);

      return GetRateInfoCore(rateBand)?.RateType ?? RateType.Undefined;
    }

    internal Currency GetRateCurrency(RateBand rateBand)
    {
      return GetRateInfoCore(rateBand)?.RateCurrency;
    }

    /// <summary>
    /// Requires a direct rate table even though only band tables are read. It looks in the
    /// proposal's band rate table first, then in the default band table if that is a different
    /// table.
    /// </summary>
    internal IRateInfoProvider GetRateInfoCore(RateBand rateBand)
    {
      if (rateBand == null || dataBuffer.DirectRateTable == null)
        return null;

      BandRateTable table = dataBuffer.BandRateTable;
      BandRateTableElement element = table?.Elements.FindInternal(rateBand);

      if (element == null)
      {
        BandRateTable defaultTable = dataBuffer.DefaultBandRateTable;
        if (defaultTable != null && defaultTable != table)
          element = defaultTable.Elements.FindInternal(rateBand);
      }

      return element;
    }

    /// <summary>
    /// Returns null at the first missing piece: the resource, the work schedule table, an Hours
    /// rate type, or a schedule model. A Resource's rate card element schedule takes precedence
    /// over the resource's own schedule.
    /// </summary>
    internal WorkScheduleTableElement GetWorkScheduleTableElement(IBaseResource baseResource)
    {
      if (baseResource == null)
        return null;

      WorkScheduleTable workSchedule = WorkScheduleTable;
      if (workSchedule == null)
        return null;

      if (GetRateType(baseResource) != RateType.Hours)
        return null;

      RateCardElement rateCardElement = (baseResource is Resource) ? RateCardElements.Find(baseResource) : null;
      WorkSchedule rateCardModel = rateCardElement?.WorkSchedule;
      WorkSchedule model = rateCardModel ?? baseResource.WorkSchedule;
      if (model == null)
        return null;

      return workSchedule.Elements.Find(model);
    }

    internal int GetBTLPosition(IBaseResource baseResource)
    {
      // Anything that is not a Resource has no position and returns -1.
      if (baseResource is not Resource resource)
        return -1;

      return PriceManager.GetBTLPosition(resource);
    }

    public void Merge(Proposal source, ProposalMergeOptions options = null)
    {
      ProposalMergeOperation.Invoke(source, this, options);
    }

    public void FlexShift(FlexShiftParameters parameters)
    {
      FlexShiftOperation.Invoke(this, parameters);
    }

    #region IFlexShiftTarget

    void IFlexShiftTarget.FlexShift(FlexShiftOperation operation)
    {
      // Only shifts the proposal period when the operation asks for it. The shifted period goes
      // through AdjustEnd so a shrink cannot leave the end before the start.
      if (!operation.ApplyToProposalPeriod)
        return;

      SetPeriod(AdjustEnd(operation.ApplyTo(dataBuffer.Period)));
    }

    #endregion

    /// <summary>
    /// An end that falls before the start is moved to the start, so a large shrink leaves a
    /// single-unit period.
    /// </summary>
    internal static TimePeriod AdjustEnd(TimePeriod period)
    {
      // Periods open at either end pass through unchanged. For example, start offset 10 with end
      // offset 7 becomes start 10, end 10.
      if (period.HasStart && period.HasEnd && period.End.Value.Offset < period.Start.Value.Offset)
        return period.WithEnd(period.Start);
      return period;
    }

    internal void CombinePeriod(TimePeriod childPeriod)
    {
      SetPeriod(dataBuffer.Period.Combine(childPeriod));
    }

    public bool SupportsFiscalYearFactors()
    {
      return SupportsFiscalYearFactors(TimescaleInfo);
    }

    internal static bool SupportsFiscalYearFactors(TimescaleInfo timescale)
    {
      // Factors are supported only for Month timescales. Both timescale-change methods rely on
      // this to decide when factors are lost.
      return timescale.Unit == TimeUnit.Month;
    }

    /// <summary>
    /// New proposals never remap. Otherwise it is true only when the original edit state had a
    /// scheduled rate table and the current one differs, including when it was cleared to null.
    /// </summary>
    private bool CheckScheduledRates()
    {
      if (IsNew())
        return false;

      ScheduledRateTable originalScheduledRateTable = EditContext.OriginalDataBuffer.ScheduledRateTable;
      return originalScheduledRateTable != null && (originalScheduledRateTable != dataBuffer.ScheduledRateTable);
    }

    /// <summary>
    /// Each target and override is added to its undo command before being updated, so the command
    /// registers it while it still holds the old element. An empty command is not pushed to the
    /// transaction.
    /// </summary>
    private void UpdateScheduledRates(Transaction transaction)
    {
      if (!CheckScheduledRates())
        return;

      var scheduledRateTableWasChanged = new ScheduledRateTableChangeUndoCommand(this);
      ScheduledRateElementsChangeCache cache = ScheduledRateElementsChangeCache.GetCache(this, dataBuffer.ScheduledRateTable);
      foreach ((ICoreScheduledRateTarget target, ScheduledRateTableElement element) in GetNewScheduledRateElementAssignments(cache))
      {
        scheduledRateTableWasChanged.Add(target);
        target.Update(element);
      }
      if (!scheduledRateTableWasChanged.IsEmpty())
        transaction.Push(scheduledRateTableWasChanged, false);

      var scheduledRateOverrideWasChanged = new ScheduledRateOverrideChangeUndoCommand(this);
      // Every override is re-pointed through the cache, including those whose element maps to the
      // same one, so all of them are recorded in the undo command.
      foreach (ScheduledRateOverride scheduledRateOverride in ScheduledRateOverrides.items)
      {
        scheduledRateOverrideWasChanged.Add(scheduledRateOverride);
        ScheduledRateTableElement element = cache.GetNewElement(scheduledRateOverride.ScheduledRateTableElement);
        scheduledRateOverride.SetScheduledRate(element);
      }
      if (!scheduledRateOverrideWasChanged.IsEmpty())
        transaction.Push(scheduledRateOverrideWasChanged, false);
    }

    /// <summary>
    /// Pairs every task and activity resource that has a scheduled rate with the element of the
    /// same name in the new table; the element is null without a new table or such an element.
    /// </summary>
    private IEnumerable<(ICoreScheduledRateTarget, ScheduledRateTableElement)> GetNewScheduledRateElementAssignments(ScheduledRateElementsChangeCache cache)
    {
      foreach (Task task in Tasks.items)
      {
        // Only task resources and activity resources are collected; other assignment kinds are not
        // remapped here. cache?. yields a null element when there is no cache.
        foreach (ICoreScheduledRateTarget target in task.Resources.items)
          if (target.ScheduledRate != null)
            yield return (target, cache?.GetNewElement(target.ScheduledRate));

        foreach (Activity activity in task.Activities.items)
          foreach (ICoreScheduledRateTarget target in activity.Resources.items)
            if (target.ScheduledRate != null)
              yield return (target, cache?.GetNewElement(target.ScheduledRate));
      }
    }

    /// <summary>
    /// Invalid arguments throw InvalidOperationException: a null pool, a null cost element, a cost
    /// element type without rate support, a cost element outside the proposal's algorithm, or a
    /// pool missing from the burden rate table. The override value is used when it exists for the
    /// period and cost element; otherwise the table's value is used, and the result can still be
    /// null.
    /// </summary>
    public double? GetBurdenRate(BurdenPool burdenPool, BurdenCostElement costElement, TimeFrame period)
    {
      if (burdenPool == null)
        throw new InvalidOperationException();

      if (costElement == null || !costElement.Type.SupportsRate())
        throw new InvalidOperationException();

      using (Workspace.SynchronizationScope syncScope = OpenAccessibleScope())
      {
        if (!ReferenceEquals(costElement.Parent, Algorithm))
          throw new InvalidOperationException();

        double? value = null;

        BurdenRateTableElement burdenRateTableElement = ActualBurdenRateTable.Elements.Find(burdenPool);
        if (burdenRateTableElement == null)
          throw new InvalidOperationException();

        BurdenRateOverride burdenRateOverride = BurdenRateOverrides.FindInternal(burdenPool);
        if (burdenRateOverride != null)
        {
          value = burdenRateOverride.Rates[period, costElement];
        }

        value ??= burdenRateTableElement.Rates[period, costElement];

        return value;
      }
    }

    /// <summary>
    /// The buffer is first filled from the burden rate table for the period converted to the
    /// table's timescale. Each override entry then replaces the slot given by its cost element's
    /// TypeSetIndex, found from the entry key's Position.
    /// </summary>
    internal void GetBurdenRates(BurdenPool burdenPool, double[] buffer, TimeFrame period)
    {
      BurdenRateTable actualTable = ActualBurdenRateTable;
      BurdenCostElementCollection burdenCostElements = actualTable.DataBuffer.Algorithm.burdenCostElements;
      period = period.ConvertTo(actualTable.InternalTimescale);

      actualTable.Elements.Find(burdenPool).GetRates(period, buffer);

      BurdenRateOverride burdenRateOverride = BurdenRateOverrides.FindInternal(burdenPool);
      if (burdenRateOverride != null)
      {
        foreach (var pair in burdenRateOverride.DataBuffer.Rates.FindAll(period))
        {
          int typeSetIndex = burdenCostElements[pair.Key.Position].TypeSetIndex;
          buffer[typeSetIndex] = pair.Value;
        }
      }
    }

    /// <summary>
    /// A band given here is resolved by the band overload, and the resource is not looked at.
    /// </summary>
    public IRateInfoProvider GetRateInfo(IBaseResource baseResource, RateBand rateBand = null)
    {
      if (rateBand != null)
        return GetRateInfo(rateBand);

      if (baseResource == null)
        return null;

      using (Workspace.SynchronizationScope syncScope = OpenAccessibleScope())
      {
        return GetRateInfoCore(baseResource, rateBand);
      }
    }

    public Rate GetDirectRate(Resource resource, TimeFrame period)
    {
      if (resource == null)
        throw new InvalidOperationException();

      using (Workspace.SynchronizationScope syncScope = OpenAccessibleScope())
      {
        return GetDirectRateCore(resource, period);
      }
    }

    /// <summary>
    /// Precedence: an override with a defined rate for the period wins; then the band's rate,
    /// through the callback when one is supplied; then the direct table element's own rate. For
    /// example, an override without a rate for the period, on a resource with a band, returns the
    /// band rate.
    /// </summary>
    internal Rate GetDirectRateCore(Resource resource, TimeFrame period, Func<RateBand, TimeFrame, Rate> getRateBandRate = null)
    {
      (IResourceRateTableElement element, DirectRateOverride @override, RateBand band) = GetRateSourceInfo(resource);

      if (@override != null)
      {
        Rate rate = @override.GetRate(period);
        if (rate.IsDefined)
          return rate;
      }

      if (band != null)
        return getRateBandRate == null ? GetRateBandRateCore(band, period) : getRateBandRate(band, period);

      return ((IRateProvider)element).GetRate(period);
    }

    /// <summary>
    /// Averages direct rates over the sub-periods produced at the direct rate table's timescale
    /// from DirectRateBaseDate, weighted by each pair's value. With rates 30 (weight 2) and 60
    /// (weight 1) the result is (60 + 60) / 3 = 40. Division happens only when the total weight
    /// exceeds 1; a total of 1 already equals the rate, and no periods give 0.
    /// </summary>
    public double GetActualDirectRate(Resource resource, TimeFrame period)
    {
      using (Workspace.SynchronizationScope syncScope = this.OpenSynchronizationScope())
      {
        double value = 0;
        int totalWeight = 0;
        foreach (var pair in GetWeightedRatePeriods(period, ((ITimescaleProvider)DirectRateTable).Timescale, DirectRateBaseDate))
        {
          value += GetDirectRate(resource, pair.Key).Value * pair.Value;
          totalWeight += pair.Value;
        }

        return (totalWeight > 1) ? value / totalWeight : value;
      }
    }

    /// <summary>
    /// Follows the same precedence as GetDirectRateCore. A defined override rate means true;
    /// otherwise a banded resource asks the band check; a plain table rate is never an override.
    /// </summary>
    public bool IsDirectRatePeriodOverride(Resource resource, TimeFrame period)
    {
      if (resource == null)
        throw new InvalidOperationException();

      using (Workspace.SynchronizationScope syncScope = OpenAccessibleScope())
      {
        (IResourceRateTableElement element, DirectRateOverride @override, RateBand band) = GetRateSourceInfo(resource);

        if (@override != null)
        {
          Rate rate = @override.GetRate(period);
          if (rate.IsDefined)
            return true;
        }

        if (band != null)
          return IsRateBandPeriodOverrideCore(band, period);

        return false;
      }
    }

    /// <summary>
    /// Throws InvalidOperationException when there is no direct rate table or the resource has no
    /// element in it. The override and band may each be null.
    /// </summary>
    private (IResourceRateTableElement, DirectRateOverride, RateBand) GetRateSourceInfo(Resource resource)
    {
      IResourceRateTableElement element = dataBuffer.DirectRateTable?.Elements.Find(resource);
      if (element == null)
        throw new InvalidOperationException();

      DirectRateOverride @override = DirectRateOverrides.FindInternal(resource);
      RateBand band = element.GetRateBand();

      return (element, @override, band);
    }

    public IRateInfoProvider GetRateInfo(RateBand rateBand)
    {
      if (rateBand == null)
        return null;

      using (Workspace.SynchronizationScope syncScope = OpenAccessibleScope())
      {
        return GetRateInfoCore(rateBand);
      }
    }

    /// <summary>
    /// Rejects a null band with InvalidOperationException, unlike GetRateInfo, which returns null
    /// for one.
    /// </summary>
    public Rate GetRateBandRate(RateBand rateBand, TimeFrame period)
    {
      if (rateBand == null)
        throw new InvalidOperationException();

      using (Workspace.SynchronizationScope syncScope = OpenAccessibleScope())
      {
        return GetRateBandRateCore(rateBand, period);
      }
    }
  }
}
