// Stands in for the report queries of the Estimator Web API (EstimatorFLEX), which is not in the repository: the
// report data of a proposal (the shapes of Estimator.Reports.Data.Model), read from the Estimator database through
// the persistence context and the domain (task and estimate periods, estimate totals by their spread).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.Reports.Data;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.ProPricer.Data;
using ReportModel = VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using EstimatorModel = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using ContentType = VALNOTEC.BELROTIX.Estimator.Data.Proposal.ContentType;
using ReportSettingsSnapshot = VALNOTEC.BELROTIX.Estimator.Data.Proposal.ReportSettingsSnapshot;
using SpreadMethod = VALNOTEC.BELROTIX.Estimator.Data.Proposal.SpreadMethod;

namespace VALNOTEC.BELROTIX.Estimator.WebApi
{
    public sealed class ReportDataService
    {
        private readonly EstimatorDatabaseContext context;
        private readonly IServiceProvider provider;
        private readonly IDurationConverterService durationConverter;

        public ReportDataService(EstimatorDatabaseContext context, IServiceProvider provider, IDurationConverterService durationConverter)
        {
            this.context = context ?? throw new ArgumentNullException(nameof(context));
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
            this.durationConverter = durationConverter ?? throw new ArgumentNullException(nameof(durationConverter));
        }

        public Task<bool> ExistsAsync(Guid proposal) =>
            context.ProposalSet.AnyAsync(p => p.Id == proposal && !p.IsTemplate);

        public async Task<IEnumerable<ProposalInfo>> GetProposalsAsync() =>
            await context.ProposalSet.AsNoTracking()
                .Where(p => !p.IsTemplate)
                .OrderBy(p => p.Name)
                .Select(p => new ProposalInfo { Id = p.Id, Name = p.Name, Version = p.Version })
                .ToListAsync();

        public async Task<Proposal> GetProposalAsync(Guid id, bool includeTravelSettings)
        {
            var data = await context.ProposalSet.AsNoTracking().SingleAsync(p => p.Id == id);
            var info = await context.ProposalGeneralInfoSet.AsNoTracking().SingleOrDefaultAsync(i => i.ProposalDataId == id)
                ?? new ProposalGeneralInfoData();
            var directRateTable = await context.DirectRateTableSet.AsNoTracking().SingleOrDefaultAsync(t => t.ProposalId == id);
            var indirectRateTable = await context.IndirectRateTableSet.AsNoTracking().SingleOrDefaultAsync(t => t.ProposalId == id);
            // The report settings of the proposal: its footer and headlines, the first two of which title its reports.
            var reportSettings = JsonConvert.DeserializeObject<ReportSettingsSnapshot>(info.ReportSettings ?? "{}");
            var headLines = reportSettings.HeadLines ?? new string[0];

            var proposal = new Proposal
            {
                Id = data.Id,
                Name = data.Name,
                Version = data.Version,
                Description = data.Description,
                StartDate = data.StartDate,
                EndDate = data.EndDate,
                Duration = data.Duration,
                DateType = data.DateType,
                Number = info.Number,
                Manager = info.Manager,
                RFQ = info.CustomerRFQ,
                DecimalPrecision = info.ResourceDecimalPrecision,
                EquivalentHeadDecimalDisplay = info.EquivalentHeadDecimalPrecision,
                PBSLabel = info.PBSName,
                PBSSortOrder = info.PBSSortOrder,
                TaskLabel = info.TaskIdLabel,
                TaskSortOrder = info.TaskIdSortType,
                TextLink = info.TextLinkType,
                DirectRateTableName = directRateTable?.Name,
                BurdenRateTableName = indirectRateTable?.Name,
                UserTitleDefinition = new UserTitleDefinition
                {
                    Line1 = headLines.ElementAtOrDefault(0),
                    Line2 = headLines.ElementAtOrDefault(1)
                },
                ReportFooter = reportSettings.ReportFooter,
                CompanyName = (await context.CompanyDataSet.AsNoTracking().SingleOrDefaultAsync())?.CompanyName,
                TaskCustomFieldDefinitions = await context.TaskCustomFieldDefinitionSet.AsNoTracking()
                    .Where(d => d.ProposalDataId == id)
                    .OrderBy(d => d.Position)
                    .Select(d => new TaskCustomFieldDefinition { Id = d.Id, Name = d.Name, DataType = d.DataType, SortOrder = d.SortOrder, Position = d.Position })
                    .ToListAsync()
            };

            if (includeTravelSettings)
            {
                var travelInfo = await context.ProposalTravelInfoSet.AsNoTracking().SingleOrDefaultAsync(i => i.ProposalDataId == id)
                    ?? new ProposalTravelInfoData();
                var travelRateTable = await context.TravelRateTableSet.AsNoTracking().SingleOrDefaultAsync(t => t.ProposalId == id)
                    ?? new TravelRateTableData();

                proposal.TravelInfo = new ProposalTravelInfo
                {
                    TravelRateTableName = travelRateTable.Name,
                    TravelRateTableDescription = travelRateTable.Description,
                    EnableWeeklyRentalCarRate = travelRateTable.EnableWeeklyRentalCarRate,
                    EnableWeeklyRentalCarQuantity = travelRateTable.EnableWeeklyRentalCarQuantity,
                    EnableMonthlyRentalCarRate = travelRateTable.EnableMonthlyRentalCarRate,
                    EnableMonthlyRentalCarQuantity = travelRateTable.EnableMonthlyRentalCarQuantity,
                    DaysPerWeek = travelRateTable.DaysPerWeek,
                    DaysPerMonth = travelRateTable.DaysPerMonth,
                    PeoplePerCar = travelInfo.PeoplePerCar,
                    MiscQtyFormula = travelInfo.MiscQtyFormula.ToString(),
                    PerDiemSingleDayPercent = travelInfo.PerDiemSingleDayPercent,
                    PerDiemFirstDayPercent = travelInfo.PerDiemFirstDayPercent,
                    PerDiemLastDayPercent = travelInfo.PerDiemLastDayPercent
                };
            }

            return proposal;
        }

        /// <summary>
        /// Parents before their children, each level by name.
        /// </summary>
        public async Task<IEnumerable<ProposalBreakdownStructure>> GetPBSAsync(Guid proposal)
        {
            var elements = await context.ProposalBreakdownStructureSet.AsNoTracking()
                .Where(p => p.ProposalDataId == proposal)
                .ToListAsync();
            var texts = await context.PBSContentSet.AsNoTracking()
                .Where(c => c.ProposalBreakdownStructureData.ProposalDataId == proposal)
                .Select(c => new Content(c.PBSDataId, c.Type, c.Content))
                .ToListAsync();

            var result = new List<ProposalBreakdownStructure>();
            void Add(Guid? parent)
            {
                foreach (var element in elements.Where(e => e.ParentId == parent).OrderBy(e => e.Name))
                {
                    result.Add(new ProposalBreakdownStructure
                    {
                        Id = element.Id,
                        ParentId = element.ParentId,
                        ProposalId = element.ProposalDataId,
                        Name = element.Name,
                        Description = element.Description,
                        SOW = GetText(texts, element.Id, ContentType.SOW),
                        BOE = GetText(texts, element.Id, ContentType.BOE)
                    });
                    Add(element.Id);
                }
            }
            Add(null);

            return result;
        }

        public async Task<IEnumerable<SummaryText>> GetSummaryTextAsync(Guid proposal) =>
            (await GetPBSAsync(proposal)).Select(p => new SummaryText
            {
                Id = p.Id,
                ParentId = p.ParentId,
                ProposalId = p.ProposalId,
                Name = p.Name,
                Description = p.Description,
                SOW = p.SOW,
                BOE = p.BOE
            }).ToList();

        public async Task<IEnumerable<ReportModel.Task>> GetTasksAsync(Guid proposal)
        {
            var period = await GetPeriodAsync(proposal);
            var tasks = await context.TaskSet.AsNoTracking()
                .Include(t => t.TaskCustomFieldValues).ThenInclude(v => v.TaskCustomFieldDefinitionListValue)
                .Where(t => t.ProposalBreakdownStructure.ProposalDataId == proposal)
                .OrderBy(t => t.Name)
                .ToListAsync();
            var texts = await context.TaskContentSet.AsNoTracking()
                .Where(c => c.TaskData.ProposalBreakdownStructure.ProposalDataId == proposal)
                .Select(c => new Content(c.TaskDataId, c.Type, c.Content))
                .ToListAsync();

            return tasks.Select(t =>
            {
                var taskPeriod = GetPeriod(t, period);
                return new ReportModel.Task
                {
                    Id = t.Id,
                    PBSId = t.ProposalBreakdownStructureId,
                    Name = t.Name,
                    Description = t.Description,
                    SOW = GetText(texts, t.Id, ContentType.SOW),
                    BOE = GetText(texts, t.Id, ContentType.BOE),
                    StartDate = taskPeriod?.StartDate,
                    EndDate = taskPeriod?.EndDate,
                    Duration = t.DurationLength,
                    CustomFieldValues = t.TaskCustomFieldValues.Select(v => new TaskCustomFieldValue
                    {
                        DefinitionId = v.TaskCustomFieldDefinitionId,
                        Value = v.TaskCustomFieldDefinitionListValue?.Name,
                        Description = v.TaskCustomFieldDefinitionListValue?.Description,
                        DateTimeValue = v.Date
                    }).ToList()
                };
            }).ToList();
        }

        public async Task<IEnumerable<Resource>> GetResourcesAsync(Guid proposal) =>
            (await LoadAliasesAsync(proposal)).Select(GetResource).ToList();

        public async Task<IEnumerable<ResourceEstimate>> GetResourceEstimatesAsync(Guid proposal)
        {
            var period = await GetPeriodAsync(proposal);
            var tasks = await context.TaskSet.AsNoTracking()
                .Where(t => t.ProposalBreakdownStructure.ProposalDataId == proposal)
                .ToDictionaryAsync(t => t.Id, t => GetPeriod(t, period));
            var resources = (await LoadAliasesAsync(proposal)).ToDictionary(a => a.Id, GetResource);
            var rates = await context.DirectRateTableElementSet.AsNoTracking()
                .Where(e => e.DirectRateTable.ProposalId == proposal)
                .ToDictionaryAsync(e => e.ResourceId, e => e.DefaultRate);
            var estimates = await provider.GetRequiredService<EstimatorModel.IResourceEstimateRepository>().FindAllAsync(proposal);
            var spreadService = await GetSpreadServiceAsync(proposal);

            var result = new List<ResourceEstimate>();
            foreach (var estimate in estimates)
            {
                var resource = resources[estimate.Alias];
                var amount = await GetTotalAsync(estimate, spreadService);
                rates.TryGetValue(resource.SourceItemId.Value, out var rate);
                var directCost = resource.RateType == DataConsts.RateType.Cost ? amount : amount * (rate ?? 0);

                result.Add(new ResourceEstimate
                {
                    Id = estimate.Id,
                    SourceId = estimate.Alias,
                    TaskId = estimate.Task,
                    Amount = amount,
                    DirectCost = directCost,
                    TotalPrice = directCost,
                    AccountingHours = resource.RateType == DataConsts.RateType.Hours ? amount : 0,
                    Date = GetPeriod(estimate.Duration, tasks[estimate.Task])?.StartDate
                });
            }

            return result;
        }

        /// <summary>
        /// One row for each estimate of a task, by element and task; an element without tasks and a task without
        /// estimates give one row of their own when includeEmpty is set. Estimates outside the dates are left out.
        /// </summary>
        public async Task<IEnumerable<ProposalResourceEstimateData>> GetEstimateDataAsync(Guid proposal, DateTime? startDate, DateTime? endDate, bool includeEmpty)
        {
            var elements = await GetPBSAsync(proposal);
            var tasks = await GetTasksAsync(proposal);
            var resources = (await GetResourcesAsync(proposal)).ToDictionary(r => r.SourceId);
            var estimates = (await GetResourceEstimatesAsync(proposal))
                .Where(e => IsWithin(e.Date, e.Date, startDate, endDate))
                .ToList();

            var result = new List<ProposalResourceEstimateData>();
            foreach (var element in elements)
            {
                var elementTasks = tasks.Where(t => t.PBSId == element.Id).ToList();
                if (elementTasks.Count == 0 && includeEmpty)
                {
                    result.Add(new ProposalResourceEstimateData { PBS = element });
                }

                foreach (var task in elementTasks)
                {
                    var taskEstimates = estimates.Where(e => e.TaskId == task.Id).ToList();
                    if (taskEstimates.Count == 0 && includeEmpty)
                    {
                        result.Add(new ProposalResourceEstimateData { PBS = element, Task = task });
                    }

                    result.AddRange(taskEstimates.Select(e => new ProposalResourceEstimateData
                    {
                        PBS = element,
                        Task = task,
                        Resource = resources[e.SourceId],
                        Estimate = e
                    }));
                }
            }

            return result;
        }

        /// <summary>
        /// One row for each expense of each travel estimate within the dates: the expense's cost of one trip, as the
        /// domain's travel cost calculation gives it from the travel rate table, times the trips of the estimate's
        /// spread.
        /// </summary>
        public async Task<IEnumerable<ProposalTravelEstimateData>> GetTravelEstimateDataAsync(Guid proposal, DateTime? startDate, DateTime? endDate)
        {
            var period = await GetPeriodAsync(proposal);
            var elements = (await GetPBSAsync(proposal)).ToDictionary(p => p.Id);
            var tasks = (await GetTasksAsync(proposal)).ToDictionary(t => t.Id);
            var taskPeriods = await context.TaskSet.AsNoTracking()
                .Where(t => t.ProposalBreakdownStructure.ProposalDataId == proposal)
                .ToDictionaryAsync(t => t.Id, t => GetPeriod(t, period));
            var travels = await context.TravelSet.AsNoTracking()
                .Include(t => t.Destination)
                .Include(t => t.Resource)
                .Include(t => t.RateBand)
                .Include(t => t.IndirectPool)
                .Include(t => t.Expenses).ThenInclude(e => e.Resource)
                .Where(t => t.ProposalBreakdownStructure.ProposalDataId == proposal)
                .ToDictionaryAsync(t => t.Id);
            var estimates = await provider.GetRequiredService<EstimatorModel.ITravelEstimateRepository>().FindAllAsync(proposal);
            var spreadService = await GetSpreadServiceAsync(proposal);

            var result = new List<ProposalTravelEstimateData>();
            if (!estimates.Any())
                return result;

            var calculator = new TravelEstimateCalculationService();
            calculator.Load(proposal,
                (await provider.GetRequiredService<EstimatorModel.ITravelRateTableRepository>().FindByProposalAsync(proposal)).GetSnapshot(),
                (await provider.GetRequiredService<EstimatorModel.ITravelExpenseLibraryRepository>().FindByProposalAsync(proposal)).GetSnapshot(),
                (await provider.GetRequiredService<EstimatorModel.IProposalTravelInfoRepository>().FindByAsync(proposal)).GetSnapshot());

            foreach (var estimate in estimates)
            {
                var estimatePeriod = GetPeriod(estimate.Duration, taskPeriods[estimate.Task]);
                if (!IsWithin(estimatePeriod?.StartDate, estimatePeriod?.EndDate, startDate, endDate))
                    continue;

                var travelData = travels[estimate.Travel];
                var travel = new Travel
                {
                    PBSId = travelData.ProposalBreakdownStructureId,
                    Id = travelData.Id,
                    Name = travelData.Name,
                    DestinationName = travelData.Destination?.Name,
                    DestinationDescription = travelData.Destination?.Description,
                    IsDestinationConflicted = travelData.Destination?.Conflicted ?? false,
                    Resource = GetResource(travelData)
                };
                var trips = await GetTotalAsync(estimate, spreadService);
                var costInfo = calculator.GetCostInfo(estimate.GetSnapshot(), travelData.DestinationId, trips);

                foreach (var expense in costInfo.GetExpenses().OrderBy(e => e.Position))
                {
                    var cost = expense.Cost + (expense.Cost2 ?? 0) + (expense.Cost3 ?? 0);
                    var expenseResource = travelData.Expenses.FirstOrDefault(e => e.TravelExpenseId == expense.ExpenseDefinitionId.Value)?.Resource;

                    result.Add(new ProposalTravelEstimateData
                    {
                        PBS = elements[travel.PBSId],
                        Task = tasks[estimate.Task],
                        Travel = travel,
                        TravelExpense = new TravelExpense
                        {
                            Name = expense.Name,
                            Type = (int)expense.Type,
                            Position = expense.Position,
                            Resource = expenseResource == null ? null : GetResource(travelData, expenseResource),
                            Quantity = expense.Quantity,
                            Quantity2 = expense.Quantity2,
                            Quantity3 = expense.Quantity3,
                            Rate = expense.Rate,
                            Rate2 = expense.Rate2,
                            Rate3 = expense.Rate3,
                            Cost = cost
                        },
                        Estimate = new TravelEstimate
                        {
                            Id = estimate.Id,
                            SourceId = estimate.Travel,
                            TaskId = estimate.Task,
                            Amount = cost * trips,
                            DirectCost = cost * trips,
                            TotalPrice = cost * trips,
                            StartDate = estimatePeriod?.StartDate,
                            EndDate = estimatePeriod?.EndDate,
                            Trips = trips
                        }
                    });
                }
            }

            return result;
        }

        /// <summary>
        /// The levels an estimate is disclosed at: its own amount, its direct cost and its total price.
        /// </summary>
        public IEnumerable<ProposalDisclosureCostItem> GetDisclosureCostItems(Guid proposal) => new[]
        {
            new ProposalDisclosureCostItem { ProposalId = proposal, Level = (int)DisclosureFormatLevel.Input, Display = "Cost" },
            new ProposalDisclosureCostItem { ProposalId = proposal, Level = (int)DisclosureFormatLevel.DirectCost, Display = "Direct Cost" },
            new ProposalDisclosureCostItem { ProposalId = proposal, Level = (int)DisclosureFormatLevel.TotalPrice, Display = "Total Price" }
        };

        /// <summary>
        /// The resource fields of the proposal's library (external) and its own custom resource fields (local).
        /// </summary>
        public async Task<IEnumerable<ResourceField>> GetResourceFieldsAsync(Guid proposal)
        {
            var external = await context.ResourceFieldSet.AsNoTracking()
                .Where(f => f.ResourceFieldLibrary.ProposalId == proposal)
                .Select(f => new ResourceField { Id = f.Id, ProposalId = proposal, Name = f.Name, Position = f.Position, Type = ResourceFieldType.External })
                .ToListAsync();
            var local = await context.LocalResourceCustomFieldSet.AsNoTracking()
                .Where(f => f.ProposalDataId == proposal)
                .Select(f => new ResourceField { Id = f.Id, ProposalId = proposal, Name = f.Name, Position = f.Position, Type = ResourceFieldType.Local })
                .ToListAsync();

            return local.Concat(external).OrderBy(f => f.Type).ThenBy(f => f.Position).ToList();
        }

        public async Task<IEnumerable<TaskCustomField>> GetTaskCustomFieldsAsync(Guid proposal) =>
            await context.TaskCustomFieldDefinitionSet.AsNoTracking()
                .Where(d => d.ProposalDataId == proposal)
                .OrderBy(d => d.Position)
                .Select(d => new TaskCustomField { Id = d.Id, ProposalId = proposal, Name = d.Name, Position = d.Position })
                .ToListAsync();

        /// <summary>
        /// What tasks can be grouped by: the element (its label at the PBS position), the task (its label at the
        /// task position) and each custom task field.
        /// </summary>
        public async Task<IEnumerable<TaskCustomField>> GetTaskGroupingElementsAsync(Guid proposal)
        {
            var info = await context.ProposalGeneralInfoSet.AsNoTracking().SingleOrDefaultAsync(i => i.ProposalDataId == proposal)
                ?? new ProposalGeneralInfoData();

            var result = new List<TaskCustomField>
            {
                new TaskCustomField { ProposalId = proposal, Name = info.PBSName, Position = DataConsts.TaskCustomField.PBSPosition },
                new TaskCustomField { ProposalId = proposal, Name = info.TaskIdLabel, Position = DataConsts.TaskCustomField.TaskPosition }
            };
            result.AddRange(await GetTaskCustomFieldsAsync(proposal));
            return result;
        }

        private async Task<List<ResourceAliasData>> LoadAliasesAsync(Guid proposal) =>
            await context.ResourceAliasSet.AsNoTracking()
                .Include(a => a.Resource)
                .Include(a => a.RateBand)
                .Include(a => a.IndirectPool)
                .Include(a => a.AccountingCalendar)
                .Include(a => a.ResourceFields).ThenInclude(f => f.ResourceFieldValue)
                .Include(a => a.LocalResourceCustomFields).ThenInclude(f => f.LocalResourceCustomFieldValue)
                .Where(a => a.ProposalBreakdownStructure.ProposalDataId == proposal)
                .OrderBy(a => a.Name)
                .ToListAsync();

        /// <summary>
        /// The rate type is the rate band's input type where the alias has a rate band, else the resource's.
        /// </summary>
        private static Resource GetResource(ResourceAliasData alias) => new Resource
        {
            PBSId = alias.ProposalBreakdownStructureId,
            SourceId = alias.Id,
            Source = alias.Name,
            SourceType = SourceType.Resource,
            SourceItem = alias.Resource.Name,
            SourceItemId = alias.ResourceId,
            Name = alias.Name,
            Description = alias.Resource.Description,
            RateType = alias.RateBand?.InputType ?? alias.Resource.InputType,
            Type = alias.Resource.Type,
            Class = alias.Resource.Class,
            RateBand = alias.RateBand?.Name,
            RateBandDescription = alias.RateBand?.Description,
            BurdenPool = alias.IndirectPool?.Name,
            BurdenPoolDescription = alias.IndirectPool?.Description,
            AccountingCalendar = alias.AccountingCalendar?.Name,
            AccountingCalendarDescription = alias.AccountingCalendar?.Description,
            IsConflicted = alias.Resource.Conflicted,
            LocalCustomResourceFields = alias.LocalResourceCustomFields.Select(f => new ResourceFieldValue
            {
                DefinitionId = f.LocalResourceCustomFieldId,
                Name = f.LocalResourceCustomFieldValue?.Name,
                Description = f.LocalResourceCustomFieldValue?.Description
            }).ToList(),
            ExternalResourceFields = alias.ResourceFields.Select(f => new ResourceFieldValue
            {
                DefinitionId = f.ResourceFieldId,
                Name = f.ResourceFieldValue?.Name,
                Description = f.ResourceFieldValue?.Description
            }).ToList()
        };

        private static Resource GetResource(TravelData travel, ResourceData resource = null)
        {
            resource = resource ?? travel.Resource;
            return new Resource
            {
                PBSId = travel.ProposalBreakdownStructureId,
                SourceId = travel.Id,
                Source = travel.Name,
                SourceType = SourceType.Travel,
                SourceItem = resource.Name,
                SourceItemId = resource.Id,
                Name = resource.Name,
                Description = resource.Description,
                RateType = resource.InputType,
                Type = resource.Type,
                Class = resource.Class,
                RateBand = travel.RateBand?.Name,
                RateBandDescription = travel.RateBand?.Description,
                BurdenPool = travel.IndirectPool?.Name,
                BurdenPoolDescription = travel.IndirectPool?.Description,
                IsConflicted = resource.Conflicted
            };
        }

        private async Task<Period> GetPeriodAsync(Guid proposal)
        {
            var data = await context.ProposalSet.AsNoTracking().SingleAsync(p => p.Id == proposal);
            return data.StartDate.HasValue && data.EndDate.HasValue
                ? new Period(data.StartDate.Value, data.EndDate.Value, (TimeUnit)data.DateType)
                : null;
        }

        private Period GetPeriod(TaskData task, Period proposalPeriod) =>
            GetPeriod(new Duration(task.DurationLength, task.DurationOffset, new DurationConstraint(task.DurationConstraint)), proposalPeriod);

        /// <summary>
        /// A duration placed in the period it is relative to; none where that period is unknown.
        /// </summary>
        private Period GetPeriod(Duration duration, Period constraintPeriod) =>
            constraintPeriod == null ? null : durationConverter.ConvertFrom(duration, constraintPeriod);

        private async Task<SpreadResourceService> GetSpreadServiceAsync(Guid proposal)
        {
            var curveLibrary = await provider.GetRequiredService<EstimatorModel.ICurveLibraryRepository>().FindByProposalAsync(proposal);
            return new SpreadResourceService(new DefaultCurveWeightService(curveLibrary.GetSnapshot()));
        }

        /// <summary>
        /// The total of an estimate's spread: its values where they are entered period by period, else the total
        /// its spread method gives its amount.
        /// </summary>
        private async Task<double> GetTotalAsync(EstimatorModel.ISpreadContainer estimate, SpreadResourceService spreadService)
        {
            if (estimate.Info.Method == SpreadMethod.None)
                return estimate.DiscreteAmount;

            var info = await provider.GetRequiredService<ISpreadCalculationInfoService>().GetSpreadCalculationInfo(estimate);
            return spreadService.GetTotalSpreadAmount(info);
        }

        private static bool IsWithin(DateTime? start, DateTime? end, DateTime? startDate, DateTime? endDate) =>
            (!startDate.HasValue || !end.HasValue || end.Value >= startDate.Value) &&
            (!endDate.HasValue || !start.HasValue || start.Value <= endDate.Value);

        private static string GetText(IEnumerable<Content> texts, Guid owner, ContentType type)
        {
            var content = texts.FirstOrDefault(t => t.Owner == owner && t.Type == (byte)type)?.Data;
            return content == null ? null : Encoding.UTF8.GetString(content);
        }

        private sealed class Content
        {
            public Content(Guid owner, byte type, byte[] data)
            {
                Owner = owner;
                Type = type;
                Data = data;
            }

            public Guid Owner { get; }
            public byte Type { get; }
            public byte[] Data { get; }
        }
    }
}
