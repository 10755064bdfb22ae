/*
 * Builds and saves the estimator data for one proposal from an IntegrationInfo payload. Import
 * first records a ProposalIntegrationInfo for the data server, then creates eight libraries tied
 * to the proposal and fills each one from its slice of the payload. The private builders then turn
 * the direct and travel rate table DTOs into domain tables. They look up every referenced
 * resource, pool, band, calendar, destination, expense and field in those filled libraries, so the
 * libraries must be imported first. Repositories come from the service provider on each call; the
 * libraries are always saved, and the tables only when present.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    /// <summary>
    /// Holds only the provider; every repository is resolved inside each Import call rather than
    /// kept in fields.
    /// </summary>
    public sealed class ImportProposalIntegrationInfoService : IImportProposalIntegrationInfoService
    {
        private readonly IServiceProvider provider;

        public ImportProposalIntegrationInfoService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException("IServiceProvider");

        }

        public ImportedSourceData Import(IntegrationInfo integrationInfo, EntityId proposalId)
        {
            // Both arguments are required; proposalId is cast to its ValueObject<EntityId> base
            // before the null test, so the comparison uses that type's == rather than an EntityId
            // one.
            if (integrationInfo == null) { throw new ArgumentNullException("integrationInfo"); }
            if (proposalId as ValueObject<EntityId> == null) { throw new ArgumentNullException("proposalId"); }

            // The integration record goes to its repository before any library is built, so if a
            // later step throws, this Create call has already been made.
            IProposalIntegrationInfoRepository integrationInfoRepository = provider.GetService<IProposalIntegrationInfoRepository>();
            ProposalIntegrationInfo proposalIntegrationInfo = ProposalIntegrationInfo.Factory.Import(EntityId.NextId(), proposalId, integrationInfo.DataServer);
            integrationInfoRepository.Create(proposalIntegrationInfo);

            // Each library gets its own fresh id plus the proposal id, and all eight are created
            // even when the payload has nothing for them.
            ResourceLibrary resourceLibrary = ResourceLibrary.Factory.Create(EntityId.NextId(), proposalId);
            IndirectPoolLibrary indirectPoolLibrary = IndirectPoolLibrary.Factory.Create(EntityId.NextId(), proposalId);
            RateBandLibrary rateBandLibrary = RateBandLibrary.Factory.Create(EntityId.NextId(), proposalId);
            ResourceFieldLibrary resourceFieldLibrary = ResourceFieldLibrary.Factory.Create(EntityId.NextId(), proposalId);
            CurveLibrary curveLibrary = CurveLibrary.Factory.Create(EntityId.NextId(), proposalId);
            TravelExpenseLibrary travelExpenseLibrary = TravelExpenseLibrary.Factory.Create(EntityId.NextId(), proposalId);
            DestinationLibrary destinationLibrary = DestinationLibrary.Factory.Create(EntityId.NextId(), proposalId);
            AccountingCalendarLibrary accountingCalendarLibrary = AccountingCalendarLibrary.Factory.Create(EntityId.NextId(), proposalId);

            // When DirectRateTable is absent, these chains hand null to Import. IndirectRateTable
            // is not guarded in the next call, so a direct rate table that is present is expected
            // to carry one, whereas RateBandTable may be missing.
            resourceLibrary.Import(integrationInfo.DirectRateTable?.Elements);
            indirectPoolLibrary.Import(integrationInfo.DirectRateTable?.IndirectRateTable.Elements);
            rateBandLibrary.Import(integrationInfo.DirectRateTable?.RateBandTable?.Elements);
            destinationLibrary.Import(integrationInfo.TravelRateTable?.Elements);
            travelExpenseLibrary.Import(integrationInfo.TravelExpenses);
            accountingCalendarLibrary.Import(integrationInfo.AccountingCalendars);
            curveLibrary.Import(integrationInfo.Curves);
            resourceFieldLibrary.Import(integrationInfo.ResourceFields);

            // Tables are built only after every library is imported, because their builders look
            // up entries by name or key in these libraries; either result is null when the payload
            // has no such table.
            DirectRateTable directRateTable = ImportDirectRateTable(integrationInfo, proposalId, resourceLibrary, indirectPoolLibrary, rateBandLibrary, accountingCalendarLibrary, resourceFieldLibrary);
            TravelRateTable travelRateTable = ImportTravelRateTable(integrationInfo.TravelRateTable, proposalId, destinationLibrary, resourceLibrary, resourceFieldLibrary, travelExpenseLibrary);

            IDirectRateTableRepository directRateTableRepository = provider.GetService<IDirectRateTableRepository>();
            ITravelRateTableRepository travelRateTableRepository = provider.GetService<ITravelRateTableRepository>();
            IResourceLibraryRepository resourceLibraryRepository = provider.GetService<IResourceLibraryRepository>();
            IIndirectPoolLibraryRepository indirectPoolLibraryRepository = provider.GetService<IIndirectPoolLibraryRepository>();
            IRateBandLibraryRepository rateBandLibraryRepository = provider.GetService<IRateBandLibraryRepository>();
            IResourceFieldLibraryRepository resourceFieldLibraryRepository = provider.GetService<IResourceFieldLibraryRepository>();
            ICurveLibraryRepository curveLibraryRepository = provider.GetService<ICurveLibraryRepository>();
            ITravelExpenseLibraryRepository travelExpenseLibraryRepository = provider.GetService<ITravelExpenseLibraryRepository>();
            IDestinationLibraryRepository destinationLibraryRepository = provider.GetService<IDestinationLibraryRepository>();
            IAccountingCalendarLibraryRepository accountingCalendarLibraryRepository = provider.GetService<IAccountingCalendarLibraryRepository>();

            // Libraries go to their repositories before the tables that refer to their entries.
            resourceLibraryRepository.Create(resourceLibrary);
            indirectPoolLibraryRepository.Create(indirectPoolLibrary);
            rateBandLibraryRepository.Create(rateBandLibrary);
            resourceFieldLibraryRepository.Create(resourceFieldLibrary);
            curveLibraryRepository.Create(curveLibrary);
            travelExpenseLibraryRepository.Create(travelExpenseLibrary);
            destinationLibraryRepository.Create(destinationLibrary);
            accountingCalendarLibraryRepository.Create(accountingCalendarLibrary);

            // A missing table means no repository call. The indirect and rate band tables are held
            // inside the direct rate table and get no Create of their own here.
            if (directRateTable != null)
            {
                directRateTableRepository.Create(directRateTable);
            }
            if (travelRateTable != null)
            {
                travelRateTableRepository.Create(travelRateTable);
            }

            // DirectRateTable and TravelRateTable here may be null; the library properties are the
            // same instances just passed to the repositories.
            return new ImportedSourceData
            {
                ResourceLibrary = resourceLibrary,
                IndirectPoolLibrary = indirectPoolLibrary,
                RateBandLibrary = rateBandLibrary,
                DestinationLibrary = destinationLibrary,
                TravelExpenseLibrary = travelExpenseLibrary,
                CurveLibrary = curveLibrary,
                AccountingCalendarLibrary = accountingCalendarLibrary,
                ResourceFieldLibrary = resourceFieldLibrary,

                DirectRateTable = directRateTable,
                TravelRateTable = travelRateTable,

            };

        }

        /// <summary>
        /// Called only from ImportDirectRateTable with the nested DTO, and it has no null guard, so
        /// ceData must be present. Each element's pool is looked up in the filled library through
        /// IndirectPool.Value, and its rate entries are converted in source order. For example, an
        /// element with three RateInfo entries yields a three-item IndirectRateInfo array.
        /// </summary>
        private IndirectRateTable ImportIndirectRateTable(IndirectRateTableSyncDTO ceData, EntityId proposalId, IndirectPoolLibrary library)
        {
            IndirectRateTableElement[] elements = new IndirectRateTableElement[ceData.Elements.Count];
            for (int i = 0; i < ceData.Elements.Count; ++i)
            {
                IndirectPoolInfo indirectPoolInfo = library.GetIndirectPoolInfo(ceData.Elements[i].IndirectPool.Value);
                int rateInfoCount = ceData.Elements[i].RateInfo.Count();
                IndirectRateInfo[] rates = new IndirectRateInfo[rateInfoCount];
                for (int j = 0; j < rateInfoCount; ++j)
                {
                    rates[j] = IndirectRateInfo.Factory.CreateFrom(ceData.Elements[i].RateInfo.ElementAt(j));
                }
                elements[i] = new IndirectRateTableElement(indirectPoolInfo, rates);
            }

            // The table gets a new id of its own; the proposal link is set by AssignTo after the
            // elements are loaded.
            IndirectRateTable table = IndirectRateTable.Factory.Create(EntityId.NextId(), ceData.Name, ceData.Description, ceData.AlgorithmData,
                ceData.TotalPriceElementName, ceData.Timescale, ceData.AssetTableName, ceData.IsOverride);
            table.Load(elements);
            table.AssignTo(proposalId);

            return table;
        }

        /// <summary>
        /// Returns null when the direct rate table has no rate band table, and
        /// DirectRateTable.Factory.Create then receives null for it. Every element must carry a
        /// RateBand, since .Value is read without a HasValue check.
        /// </summary>
        private RateBandTable ImportRateBandTable(RateBandTableSyncDTO ceData, EntityId proposalId, RateBandLibrary library)
        {
            if (ceData == null) { return null; }

            RateBandTableElement[] elements = new RateBandTableElement[ceData.Elements.Count];
            for (int i = 0; i < ceData.Elements.Count; ++i)
            {
                RateBandInfo rateBandInfo = library.GetRateBandInfo(ceData.Elements[i].RateBand.Value);
                RateInfo rateInfo = RateInfo.Factory.CreateFrom(ceData.Elements[i].RateInfo);
                elements[i] = new RateBandTableElement(rateBandInfo, ceData.Elements[i].BandType, rateInfo);
            }

            RateBandTable table = RateBandTable.Factory.Create(EntityId.NextId(), ceData.Name, ceData.Description, ceData.IsOverride);
            table.Load(elements);
            table.AssignTo(proposalId);

            return table;
        }

        /// <summary>
        /// Combines the nested indirect and rate band tables with one DirectRateTableElement for
        /// each source element, in source order.
        /// </summary>
        private DirectRateTable ImportDirectRateTable(IntegrationInfo info, EntityId proposalId,
            ResourceLibrary resourceLibrary, IndirectPoolLibrary indirectPoolLibrary, RateBandLibrary rateBandLibrary,
            AccountingCalendarLibrary calendarLibrary, ResourceFieldLibrary resourceFieldLibrary)
        {
            if (info.DirectRateTable == null) { return null; }

            IndirectRateTable indirectRateTable = ImportIndirectRateTable(info.DirectRateTable.IndirectRateTable, proposalId, indirectPoolLibrary);
            RateBandTable rateBandTable = ImportRateBandTable(info.DirectRateTable.RateBandTable, proposalId, rateBandLibrary);

            DirectRateTableElement[] elements = new DirectRateTableElement[info.DirectRateTable.Elements.Count];
            for (int i = 0; i < info.DirectRateTable.Elements.Count; ++i)
            {
                DirectRateElementSyncDTO ceData = info.DirectRateTable.Elements[i];

                ResourceInfo resourceInfo = resourceLibrary.GetResourceInfo(ceData.Resource);
                // Optional references fall back to the Empty value of their info type instead of a
                // library lookup.
                IndirectPoolInfo indirectPoolInfo = ceData.IndirectPool.HasValue ? indirectPoolLibrary.GetIndirectPoolInfo(ceData.IndirectPool.Value) : IndirectPoolInfo.Empty;
                RateBandInfo rateBandInfo = ceData.RateBand.HasValue ? rateBandLibrary.GetRateBandInfo(ceData.RateBand.Value) : RateBandInfo.Empty;
                // A calendar is looked up only when RateType is exactly "Hours" (case-sensitive
                // ordinal match) and a calendar is named. "Hours" with a calendar resolves it; any
                // other RateType, or "Hours" without a calendar, gets
                // AccountingCalendarInfo.Empty.
                AccountingCalendarInfo accountingCalendarInfo = ceData.RateType.Value == "Hours" && ceData.AccountingCalendar.HasValue ?
                    calendarLibrary.GetAccountingCalendarInfoBy(ceData.AccountingCalendar.Value) : AccountingCalendarInfo.Empty;
                RateInfo rateInfo = RateInfo.Factory.CreateFrom(ceData.RateInfo);
                // Fields the library cannot resolve are dropped, so this list may be shorter than
                // the source dictionary.
                List<ResourceFieldInfo> resourceFields = ResolveResourceFields(ceData.ResourceFields, resourceFieldLibrary);

                elements[i] = DirectRateTableElement.Create(resourceInfo, indirectPoolInfo, rateBandInfo,
                    rateInfo, resourceFields, accountingCalendarInfo, ceData.BTLPosition);
            }

            DirectRateTable table = DirectRateTable.Factory.Create(EntityId.NextId(),
                                    info.DirectRateTable.Name, info.DirectRateTable.Description, indirectRateTable, rateBandTable);
            table.Load(elements);
            table.AssignTo(proposalId);

            return table;
        }

        /// <summary>
        /// Builds one DestinationElement for each source element. The destination is looked up by
        /// TravelName, and the resource through the library's travel-resource lookup by
        /// ResourceName.
        /// </summary>
        public TravelRateTable ImportTravelRateTable(TravelRateTableSyncDTO ceData, EntityId proposal, DestinationLibrary destinationLibrary, ResourceLibrary resourceLibrary,
            ResourceFieldLibrary resourceFieldLibrary, TravelExpenseLibrary expenseLibrary)
        {
            if (ceData == null) { return null; }

            DestinationElement[] elements = new DestinationElement[ceData.Elements.Count];
            for (int i = 0; i < elements.Length; ++i)
            {
                DestinationInfo destinationInfo = destinationLibrary.GetDestinationInfo(ceData.Elements[i].TravelName);
                ResourceInfo resourceInfo = resourceLibrary.GetTravelResourceInfo(ceData.Elements[i].ResourceName);
                List<ResourceFieldInfo> destinationResourceFields = ResolveResourceFields(ceData.Elements[i].ResourceFields, resourceFieldLibrary);

                // Each destination carries its own expenses; each expense id is resolved by name
                // in the expense library, and its optional resource falls back to
                // ResourceInfo.Empty.
                ElementExpense[] expenses = new ElementExpense[ceData.Elements[i].Expenses.Length];

                for (int k = 0; k < expenses.Length; ++k)
                {
                    TravelRateElementExpenseSyncDTO ceExpenseData = ceData.Elements[i].Expenses.ElementAt(k);

                    EntityId expenseId = expenseLibrary.ResolveIdBy(ceExpenseData.ExpenseName);
                    ResourceInfo expenseResource = ceExpenseData.ResourceName.HasValue ? resourceLibrary.GetTravelResourceInfo(ceExpenseData.ResourceName.Value) : ResourceInfo.Empty;
                    List<ResourceFieldInfo> expenseResourceFields = ResolveResourceFields(ceExpenseData.ResourceFields, resourceFieldLibrary);
                    // All three rate slots are converted, and each is paired with its own
                    // default-override flag in the ElementExpense constructor.
                    RateInfo rateInfo = RateInfo.Factory.CreateFrom(ceExpenseData.RateInfo);
                    RateInfo rateInfo2 = RateInfo.Factory.CreateFrom(ceExpenseData.RateInfo2);
                    RateInfo rateInfo3 = RateInfo.Factory.CreateFrom(ceExpenseData.RateInfo3);

                    expenses[k] = new ElementExpense(expenseId, rateInfo, rateInfo2, rateInfo3, ceExpenseData.IsDefaultRateOverride, ceExpenseData.IsDefaultRate2Override, ceExpenseData.IsDefaultRate3Override, expenseResource, expenseResourceFields);
                }

                elements[i] = new DestinationElement(destinationInfo, resourceInfo, destinationResourceFields, ceData.Elements[i].Comments, expenses);
            }

            TravelRateTable table = TravelRateTable.Factory.Create(EntityId.NextId(), ceData.Name, ceData.Description,
                ceData.EnableWeeklyRentalCarRate, ceData.EnableWeeklyRentalCarQty, ceData.DaysPerWeek,
                ceData.EnableMonthlyRentalCarRate, ceData.EnableMonthlyRentalCarQty, ceData.DaysPerMonth, ceData.Timescale);
            table.Load(elements);
            table.AssignTo(proposal);

            return table;
        }

        /// <summary>
        /// Resolves each key/value pair through the library and keeps only non-null results, in the
        /// dictionary's enumeration order. For example, {"Site":"North","Grade":"X"} where only
        /// Site resolves gives a one-item list. infos must not be null, since the foreach would
        /// throw.
        /// </summary>
        private List<ResourceFieldInfo> ResolveResourceFields(Dictionary<string, string> infos, ResourceFieldLibrary library)
        {
            List<ResourceFieldInfo> fields = new List<ResourceFieldInfo>();
            foreach (var pair in infos)
            {
                ResourceFieldInfo field = library.ResolveResourceFieldInfoBy(pair.Key, pair.Value);
                // The cast routes this null test through the ValueObject<ResourceFieldInfo> base
                // type.
                if (field as ValueObject<ResourceFieldInfo> != null)
                {
                    fields.Add(field);
                }
            }
            return fields;
        }
    }
}
