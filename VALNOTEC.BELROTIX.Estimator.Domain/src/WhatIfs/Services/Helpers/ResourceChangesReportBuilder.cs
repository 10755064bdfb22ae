/*
 * Turns a resource-changes run result into a ResourceChangesReport for one proposal. Build sets
 * the report status and loads the proposal's libraries and local custom fields once, then adds one
 * record per result item, in item order. The private helpers resolve id strings from the item
 * settings into display names, trying each library's regular lookup before its conflicted one, and
 * round the totals to the proposal's precision.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Services.Results;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Services.Helpers
{

  public sealed class ResourceChangesReportBuilder
  {

    private readonly IServiceProvider provider;

    public ResourceChangesReportBuilder(IServiceProvider provider)
    {
      this.provider = provider;
    }

    /// <summary>
    /// Returns a new report with a fresh id, and nothing here stores it. Every setting id must
    /// parse as a GUID, or a parse in the helpers throws and the whole build fails; an empty Items
    /// list still gives a report with a status and no records.
    /// </summary>
    public async Task<ResourceChangesReport> Build(
      EntityId proposalId,
      ResourceChangesProcessResult result,
      ProposalResourceDecimalPrecision precision)
    {

      var report = ResourceChangesReport.Factory.Create(
        EntityId.NextId(),
        proposalId);

      // Errors outrank changes: a run that both changed rows and hit errors is reported as
      // Error, and only a run with neither stays NoChange.
      report.Data.Status = (
        result.HasErrors ? WhatIfStatus.Error
        :
        result.HasChanges ? WhatIfStatus.Success
        :
        WhatIfStatus.NoChange
      );

      IResourceLibraryRepository resourceLibraryRepository = provider.GetService<IResourceLibraryRepository>();
      IIndirectPoolLibraryRepository indirectPoolLibraryRepository = provider.GetService<IIndirectPoolLibraryRepository>();
      IRateBandLibraryRepository rateBandLibraryRepository = provider.GetService<IRateBandLibraryRepository>();
      IResourceFieldLibraryRepository resourceFieldLibraryRepository = provider.GetService<IResourceFieldLibraryRepository>();
      IAccountingCalendarLibraryRepository accountingCalendarLibraryRepository = provider.GetService<IAccountingCalendarLibraryRepository>();

      // Each library is loaded once per build and reused for every item instead of being fetched
      // per item.
      var resourceLibrary = await resourceLibraryRepository.FindByProposalAsync(proposalId);
      var indirectPoolLibrary = await indirectPoolLibraryRepository.FindByProposalAsync(proposalId);
      var rateBandLibrary = await rateBandLibraryRepository.FindByProposalAsync(proposalId);
      var resourceFieldLibrary = await resourceFieldLibraryRepository.FindByProposalAsync(proposalId);
      var accountingCalendarLibrary = await accountingCalendarLibraryRepository.FindByProposalAsync(proposalId);

      ILocalResourceCustomFieldRepository localResourceCustomFieldRepository = provider.GetService<ILocalResourceCustomFieldRepository>();
      IEnumerable<LocalResourceCustomField> localResourceFields = await localResourceCustomFieldRepository.FindAllAsync(proposalId);

      // Each record takes its own status and message from its item, apart from the report-level
      // status set above.
      foreach (var item in result.Items)
      {
        var record = new ResourceChangesReportRecord();

        // If the resource id is empty or found in neither list, the record shows the raw settings
        // string; for example, an unknown id appears as the id text itself.
        var resource = GetResource(item, resourceLibrary);
        record.Resource = resource != null ? resource.Name.Value : item.Settings.Resource;
        record.ResourceType = item.Settings.ResourceType;
        // An Any setting is copied as-is; otherwise the id is resolved to a name with IsAny false,
        // and an empty or unmatched id gives a null Value.
        record.BurdenPool = item.Settings.IndirectPool.IsAny ? Create(item.Settings.IndirectPool) : GetIndirectPool(item, indirectPoolLibrary);
        record.RateBand = item.Settings.RateBand.IsAny ? Create(item.Settings.RateBand) : GetRateBand(item, rateBandLibrary);
        record.AccountingCalendar = item.Settings.AccountingCalendar.IsAny ? Create(item.Settings.AccountingCalendar) : GetAccountingCalendar(item, accountingCalendarLibrary);
        // Resource class is never looked up: its flag and raw value are always copied straight
        // from the settings.
        record.ResourceClass = Create(item.Settings.ResourceClass);
        // For example, an item with no StartDate gets result.StartDate.
        record.StartDate = item.Settings.StartDate != null ? item.Settings.StartDate : result.StartDate;
        record.EndDate = item.Settings.EndDate != null ? item.Settings.EndDate : result.EndDate;
        record.Factor = item.Settings.Factor;
        record.Status = item.Status;
        record.Reason = item.Message;
        // Previous and current totals go through the same rounding, so the two compare at the same
        // precision.
        record.PreviousHUC = GetTotals(item.PreviousRateTypeAmounts, precision);
        record.CurrentHUC = GetTotals(item.CurrentRateTypeAmounts, precision);
        record.LocalResourceFields = GetLocalResourceFields(item.Settings.LocalResourceFields, localResourceFields);
        record.ExternalResourceFields = GetExternalResourceFields(item.Settings.ResourceFields, resourceFieldLibrary);

        report.Add(record);
      }

      return report;
    }

    private ResourceChangesReportItemValue Create(ResourceChangesParameterLineItemValue source)
    {
      return
      new ResourceChangesReportItemValue()
      {
        IsAny = source.IsAny,
        Value = source.Value
      };
    }

    /// <summary>
    /// Returns null for an empty id. Otherwise it tries the regular resources and then the
    /// conflicted ones, and returns null if neither list has the id. A non-empty id that isn't a
    /// GUID makes Guid.Parse throw FormatException.
    /// </summary>
    private Resource GetResource(ResourceChangesItemResult item, ResourceLibrary library)
    {
      if (String.IsNullOrEmpty(item.Settings.Resource))
        return null;
      return
        library.GetResourceBy(new EntityId(Guid.Parse(item.Settings.Resource)))
        ??
        library.GetConflictedResourceBy(new EntityId(Guid.Parse(item.Settings.Resource)));
    }

    private ResourceChangesReportItemValue GetIndirectPool(ResourceChangesItemResult item, IndirectPoolLibrary library)
    {
      // ?? binds tighter than ?:, so an empty id yields null before any parsing, and a non-empty
      // id tries the regular pool first, then the conflicted one.
      var indirectPoolName = string.IsNullOrEmpty(item.Settings.IndirectPool.Value)
        ? null
        : library.GetElementBy(new EntityId(Guid.Parse(item.Settings.IndirectPool.Value)))?.Name.Value ??
          library.GetConflictedElementBy(new EntityId(Guid.Parse(item.Settings.IndirectPool.Value)))?.Name.Value;
      return
        new ResourceChangesReportItemValue()
        {
          IsAny = false,
          Value = indirectPoolName
        };
    }

    /// <summary>
    /// Like the pool lookup, both lookups use ?. so an id missing from both lists yields a null
    /// name.
    /// </summary>
    private ResourceChangesReportItemValue GetRateBand(ResourceChangesItemResult item, RateBandLibrary library)
    {
      var rateBandName = string.IsNullOrEmpty(item.Settings.RateBand.Value)
        ? null
        : library.GetRateBandBy(new EntityId(Guid.Parse(item.Settings.RateBand.Value)))?.Name.Value ??
          library.GetConflictedRateBandBy(new EntityId(Guid.Parse(item.Settings.RateBand.Value)))?.Name.Value;
      return
        new ResourceChangesReportItemValue()
        {
          IsAny = false,
          Value = rateBandName
        };
    }

    /// <summary>
    /// Same rule as GetRateBand: an id absent from both the regular and conflicted calendars yields
    /// a null name.
    /// </summary>
    private ResourceChangesReportItemValue GetAccountingCalendar(ResourceChangesItemResult item, AccountingCalendarLibrary library)
    {
      var accountingCalendarName = string.IsNullOrEmpty(item.Settings.AccountingCalendar.Value)
        ? null
        : library.GetAccountingCalendarBy(new EntityId(Guid.Parse(item.Settings.AccountingCalendar.Value)))?.Name.Value ??
          library.GetConflictedAccountingCalendarBy(new EntityId(Guid.Parse(item.Settings.AccountingCalendar.Value)))?.Name.Value;
      return
        new ResourceChangesReportItemValue()
        {
          IsAny = false,
          Value = accountingCalendarName
        };
    }

    /// <summary>
    /// One output entry per input field, in input order; an unknown field id gives a null Name, and
    /// a concrete value then gives a null Value.
    /// </summary>
    private List<ResourceChangesReportResourceFieldInfo> GetExternalResourceFields(List<ResourceChangesResourceFieldInfoParameter> source, ResourceFieldLibrary rfLibrary)
    {
      var resourceFields = new List<ResourceChangesReportResourceFieldInfo>();

      foreach (var item in source)
      {
        var resourceField = new ResourceChangesReportResourceFieldInfo();

        // item.Id must be GUID text, or Guid.Parse throws FormatException, even when the field's
        // value is Any.
        var externalResourceField = rfLibrary.GetResourceFieldBy(new EntityId(Guid.Parse(item.Id)));

        resourceField.Name = (string)externalResourceField?.Name;
        resourceField.Value = new ResourceChangesReportItemValue();
        resourceField.Value.IsAny = item.Value.IsAny;
        // An Any or empty value leaves Value null; only a concrete value id is looked up, in the
        // regular values first and then in the conflicted ones.
        if (!resourceField.Value.IsAny && !string.IsNullOrEmpty(item.Value.Value))
        {
          var value =
            string.IsNullOrEmpty(item.Value.Value)
            ? null
            : externalResourceField?.GetValueBy(new EntityId(Guid.Parse(item.Value.Value)))
              ?? externalResourceField?.GetConflictedValueBy(new EntityId(Guid.Parse(item.Value.Value)));
          resourceField.Value.Value = value == null ? null : (string)value.Name;
        }

        resourceFields.Add(resourceField);
      }

      return resourceFields;
    }

    /// <summary>
    /// Builds the same output shape as GetExternalResourceFields, but each field id is matched
    /// against the proposal's local custom fields with a linear FirstOrDefault scan.
    /// </summary>
    private List<ResourceChangesReportResourceFieldInfo> GetLocalResourceFields(List<ResourceChangesResourceFieldInfoParameter> source, IEnumerable<LocalResourceCustomField> fields)
    {
      var resourceFields = new List<ResourceChangesReportResourceFieldInfo>();

      foreach (var item in source)
      {
        var resourceField = new ResourceChangesReportResourceFieldInfo();

        // new Guid(string) throws FormatException on text that isn't a GUID.
        Guid guid = new Guid(item.Id);
        LocalResourceCustomField localResourceCustomField = fields.FirstOrDefault(f => (Guid)f.Id == guid);

        resourceField.Name = localResourceCustomField?.Name.Value;
        resourceField.Value = new ResourceChangesReportItemValue();
        resourceField.Value.IsAny = item.Value.IsAny;

        // Only a concrete, non-empty value id is turned into the value's name; Any or empty values
        // keep Value null.
        if (!resourceField.Value.IsAny && !string.IsNullOrEmpty(item.Value.Value))
        {
          Guid valueGuid = new Guid(item.Value.Value);
          LocalResourceCustomFieldValue value = localResourceCustomField.GetValueBy((EntityId)valueGuid);
          resourceField.Value.Value = (string)value.Name;
        }

        resourceFields.Add(resourceField);
      }

      return resourceFields;
    }

    /// <summary>
    /// Each amount dictionary must hold all four rate-type keys, or the indexer throws
    /// KeyNotFoundException; TotalInput comes from the RateTypeNull entry. Math.Round uses the
    /// precision enum's numeric value as decimal digits, which must be 0 to 15, and rounds
    /// midpoints to even. For example, with 2 digits, 10.4567 becomes 10.46 and 0.125 becomes 0.12.
    /// </summary>
    private ResourceChangesTotalAmount GetTotals(Dictionary<StandardName, Double> rateTypeAmounts, ProposalResourceDecimalPrecision precision)
    {
      return new ResourceChangesTotalAmount()
      {
        TotalHours = Math.Round(rateTypeAmounts[ResourceChangesItemResult.RateTypeHours], (int)precision),
        TotalUnits = Math.Round(rateTypeAmounts[ResourceChangesItemResult.RateTypeUnits], (int)precision),
        TotalCost = Math.Round(rateTypeAmounts[ResourceChangesItemResult.RateTypeCost], (int)precision),
        TotalInput = Math.Round(rateTypeAmounts[ResourceChangesItemResult.RateTypeNull], (int)precision)
      };
    }

  }

}
