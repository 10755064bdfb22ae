/*
 * Turns loaded entity records for rate tables and proposal settings into snapshot objects. Each
 * public GetSnapshot overload copies scalar fields and fills nested collections through a
 * GetSnapshots overload, which maps each item with a private GetSnapshot overload; the compiler
 * picks the overload from the argument's static type. Stored rate lists go through
 * DeserializeCustomData into RateSnapshot items. A null or empty collection becomes an empty list
 * rather than null. Navigation properties such as IndirectPool, RateBand, Destination and
 * ResourceFieldValue are read without null checks, so they must be populated before mapping; there
 * is no shared state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;

using Microsoft.EntityFrameworkCore;

using Newtonsoft.Json;

using NodaTime;
using NodaTime.Serialization.JsonNet;



namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    public static partial class DataHelper
    {
        /// <summary>
        /// Builds the rate info for a direct rate table element: DefaultRate is copied as is, and a
        /// null Rates value gives an empty array instead of being passed to DeserializeCustomData.
        /// </summary>
        private static RateInfoSnapshot GetRateInfoSnapshot(DirectRateTableElementData dto)
        {
            return new RateInfoSnapshot
            {
                DefaultRate = dto.DefaultRate,
                Rates = dto.Rates != null ? DeserializeCustomData<RateSnapshot>(dto.Rates) : Array.Empty<RateSnapshot>()
            };
        }

        /// <summary>
        /// Maps default resource field rows to field snapshots; a null or empty input gives a new
        /// empty list, so callers never get null.
        /// </summary>
        private static IList<ResourceIdentitySnapshot.ResourceFieldSnapshot> GetSnapshots(IEnumerable<DefaultResourceFieldInfoData> dtos)
        {
            // Count() walks the whole sequence, so a lazily evaluated input is enumerated here and
            // again by the Select below.
            if (dtos == null || dtos.Count() == 0)
            {
                return new List<ResourceIdentitySnapshot.ResourceFieldSnapshot>();
            }
            return dtos.Select(rf => GetSnapshot(rf)).ToList();
        }

        /// <summary>
        /// Conflicted comes from the ResourceFieldValue navigation property, which must be non-null
        /// or this throws NullReferenceException.
        /// </summary>
        private static ResourceIdentitySnapshot.ResourceFieldSnapshot GetSnapshot(DefaultResourceFieldInfoData dto)
        {
            return new ResourceIdentitySnapshot.ResourceFieldSnapshot()
            {
                Definition = dto.ResourceFieldId,
                Value = dto.ResourceFieldValueId,
                Conflicted = dto.ResourceFieldValue.Conflicted
            };
        }

        /// <summary>
        /// Copies the table's scalar settings unchanged and builds the element list from the same
        /// record.
        /// </summary>
        public static IndirectRateTableSnapshot GetSnapshot(IndirectRateTableData dto)
        {
            var result = new IndirectRateTableSnapshot
            {
                Id = dto.Id,
                ProposalId = dto.ProposalId,
                Name = dto.Name,
                Description = dto.Description,
                Timescale = dto.Timescale,
                AssetTable = dto.AssetTable,
                AlgorithmData = dto.AlgorithmData,
                TotalPriceElementName = dto.TotalPriceElementName,
                IsOverride = dto.IsOverride,
                Elements = GetSnapshots(dto)
            };

            return result;
        }

        /// <summary>
        /// Builds one element snapshot per indirect pool row; a null Elements collection gives an
        /// empty list, while an empty one falls through the loop to the same result.
        /// </summary>
        public static IList<IndirectRateTableSnapshot.IndirectRateTableElementSnapshot> GetSnapshots(IndirectRateTableData dto)
        {
            var result = new List<IndirectRateTableSnapshot.IndirectRateTableElementSnapshot>();

            if (dto.Elements == null)
            {
                return result;
            }

            foreach (var e in dto.Elements)
            {
                result.Add(new IndirectRateTableSnapshot.IndirectRateTableElementSnapshot
                {
                    IndirectPool = new ResourceIdentitySnapshot.IndirectPoolSnapshot
                    {
                        Id = e.IndirectPoolId,
                        Conflicted = e.IndirectPool.Conflicted
                    },
                    RatesInfo = GetSnapshots(e.Rates)
                });
            }
            return result;
        }

        /// <summary>
        /// A null sequence gives an empty list; otherwise order is kept, one
        /// IndirectRateInfoSnapshot per input item.
        /// </summary>
        private static IList<IndirectRateInfoSnapshot> GetSnapshots(IEnumerable<IndirectRateInfoData> dtos)
        {
            var result = new List<IndirectRateInfoSnapshot>();

            if (dtos == null)
            {
                return result;
            }

            foreach (var dto in dtos)
            {
                result.Add(GetSnapshot(dto));
            }

            return result;
        }

        private static IndirectRateInfoSnapshot GetSnapshot(IndirectRateInfoData dto)
        {
            return new IndirectRateInfoSnapshot()
            {
                IndirectElement = dto.IndirectElement,
                Rates = GetSnapshots(dto)
            };
        }

        /// <summary>
        /// Only a null dto is turned into an empty list; for a non-null dto, Rates is passed to
        /// DeserializeCustomData as it stands, with no null check of its own as the other rate
        /// conversions have.
        /// </summary>
        private static IList<RateSnapshot> GetSnapshots(IndirectRateInfoData dto)
        {
            if (dto == null)
            {
                return new List<RateSnapshot>();
            }
            return DeserializeCustomData<RateSnapshot>(dto.Rates);
        }
        /// <summary>
        /// Same pattern as the indirect table: scalar fields copied, elements built from the record
        /// through the RateBandTableData overload.
        /// </summary>
        public static RateBandTableSnapshot GetSnapshot(RateBandTableData dto)
        {
            var result = new RateBandTableSnapshot
            {
                Id = dto.Id,
                ProposalId = dto.ProposalId,
                Name = dto.Name,
                Description = dto.Description,
                IsOverride = dto.IsOverride,
                Elements = GetSnapshots(dto)
            };

            return result;
        }

        /// <summary>
        /// A null or empty Elements list yields a new empty list; otherwise each element is mapped
        /// in order.
        /// </summary>
        public static IList<RateBandTableSnapshot.RateBandTableElementSnapshot> GetSnapshots(RateBandTableData dto)
        {
            if (dto.Elements == null || dto.Elements.Count == 0)
            {
                return new List<RateBandTableSnapshot.RateBandTableElementSnapshot>();
            }
            return dto.Elements.Select(e => GetSnapshot(e)).ToList();
        }

        private static RateBandTableSnapshot.RateBandTableElementSnapshot GetSnapshot(RateBandTableElementData dto)
        {
            return new RateBandTableSnapshot.RateBandTableElementSnapshot()
            {
                RateBand = new ResourceIdentitySnapshot.RateBandSnapshot
                {
                    Id = dto.RateBandId,
                    InputType = dto.RateBand.InputType,
                    Conflicted = dto.RateBand.Conflicted
                },
                BandType = dto.BandType,
                RateInfo = GetRateInfoSnapshot(dto)
            };
        }
        /// <summary>
        /// Same conversion as the direct rate table overload, applied to a rate band element: a
        /// null Rates gives an empty array.
        /// </summary>
        private static RateInfoSnapshot GetRateInfoSnapshot(RateBandTableElementData dto)
        {
            return new RateInfoSnapshot
            {
                DefaultRate = dto.DefaultRate,
                Rates = dto.Rates != null ? DeserializeCustomData<RateSnapshot>(dto.Rates) : Array.Empty<RateSnapshot>()
            };
        }
        /// <summary>
        /// Copies travel table settings, including the weekly and monthly rental car switches and
        /// day counts, and builds the destination list.
        /// </summary>
        public static TravelRateTableSnapshot GetSnapshot(TravelRateTableData dto)
        {
            TravelRateTableSnapshot result = new TravelRateTableSnapshot
            {
                Id = dto.Id,
                ProposalId = dto.ProposalId,
                Name = dto.Name,
                Description = dto.Description,
                IsConflicted = dto.Conflicted,
                EnableWeeklyRentalCarRate = dto.EnableWeeklyRentalCarRate,
                EnableWeeklyRentalCarQuantity = dto.EnableWeeklyRentalCarQuantity,
                DaysPerWeek = dto.DaysPerWeek,
                EnableMonthlyRentalCarRate = dto.EnableMonthlyRentalCarRate,
                EnableMonthlyRentalCarQuantity = dto.EnableMonthlyRentalCarQuantity,
                DaysPerMonth = dto.DaysPerMonth,
                Timescale  = (TimeUnit)dto.Timescale,
                LastSync  = dto.LastSync,
                Destinations = GetSnapshots(dto)
            };
            return result;
        }

        /// <summary>
        /// One destination snapshot per element, in stored order; null or empty Elements gives an
        /// empty list.
        /// </summary>
        public static IList<TravelRateTableSnapshot.DestinationElementSnapshot> GetSnapshots(TravelRateTableData dto)
        {
            if (dto.Elements == null || dto.Elements.Count == 0)
            {
                return new List<TravelRateTableSnapshot.DestinationElementSnapshot>();
            }
            return dto.Elements.Select(e => GetSnapshot(e)).ToList();
        }

        private static TravelRateTableSnapshot.DestinationElementSnapshot GetSnapshot(TravelRateTableElementData dto)
        {
            return new TravelRateTableSnapshot.DestinationElementSnapshot()
            {
                Destination = new TravelSnapshot.DestinationSnapshot
                {
                    Id = dto.DestinationId,
                    Conflicted = dto.Destination.Conflicted
                },
                Resource = new ResourceIdentitySnapshot.ResourceSnapshot
                {
                    Id = dto.ResourceId,
                    InputType = dto.Resource.InputType,
                    Conflicted = dto.Resource.Conflicted
                },
                ResourceFields = GetSnapshots(dto.DefaultResourceFields),
                Comment = dto.Comment,
                ElementExpenses = GetSnapshots(dto.Expenses)
            };
        }

        /// <summary>
        /// Same shape as the general resource field mapping, but for travel element fields; the
        /// empty case gives a new empty list.
        /// </summary>
        private static IList<ResourceIdentitySnapshot.ResourceFieldSnapshot> GetSnapshots(IEnumerable<DefaultTravelResourceFieldInfoData> dtos)
        {
            if (dtos == null || dtos.Count() == 0)
            {
                return new List<ResourceIdentitySnapshot.ResourceFieldSnapshot>();
            }
            return dtos.Select(rf => GetSnapshot(rf)).ToList();
        }

        private static ResourceIdentitySnapshot.ResourceFieldSnapshot GetSnapshot(DefaultTravelResourceFieldInfoData dto)
        {
            return new ResourceIdentitySnapshot.ResourceFieldSnapshot()
            {
                Definition = dto.ResourceFieldId,
                Value = dto.ResourceFieldValueId,
                Conflicted = dto.ResourceFieldValue.Conflicted
            };
        }

        /// <summary>
        /// Maps each expense row of a destination element; a null or empty input gives an empty
        /// list.
        /// </summary>
        private static IList<TravelRateTableSnapshot.TravelElementExpenseSnapshot> GetSnapshots(IEnumerable<TravelRateTableElementExpenseData> dtos)
        {
            if (dtos == null || dtos.Count() == 0)
            {
                return new List<TravelRateTableSnapshot.TravelElementExpenseSnapshot>();
            }
            return dtos.Select(e => GetSnapshot(e)).ToList();
        }

        /// <summary>
        /// Builds the three rate slots first, then fills RateInfo, RateInfo2 and RateInfo3 from
        /// indexes 0, 1 and 2 of that array.
        /// </summary>
        private static TravelRateTableSnapshot.TravelElementExpenseSnapshot GetSnapshot(TravelRateTableElementExpenseData dto)
        {
            RateInfoSnapshot[] rateInfo = GetRateInfoSnapshot(dto);

            return new TravelRateTableSnapshot.TravelElementExpenseSnapshot()
            {
                ExpenseId = dto.TravelExpenseDefinitionId,
                IsDefaultRateOverride = dto.IsDefaultRateOverride,
                IsDefaultRate2Override = dto.IsDefaultRate2Override,
                IsDefaultRate3Override = dto.IsDefaultRate3Override,
                RateInfo = rateInfo[0],
                RateInfo2 = rateInfo[1],
                RateInfo3 = rateInfo[2],
                Resource = new ResourceIdentitySnapshot.ResourceSnapshot
                {
                    Id = dto.ResourceId,
                    InputType = dto.Resource?.InputType,
                    Conflicted = dto.Resource?.Conflicted ?? false
                },
                ResourceFields = GetSnapshots(dto.DefaultResourceFields)
            };
        }

        /// <summary>
        /// Returns exactly three entries in fixed order, one per DefaultRate/Rates pair. For
        /// example, if Rates2 is null and DefaultRate2 is set, entry 1 keeps DefaultRate2 with an
        /// empty Rates array, and the caller puts it in RateInfo2.
        /// </summary>
        private static RateInfoSnapshot[] GetRateInfoSnapshot(TravelRateTableElementExpenseData dto)
        {
            return new[]
            {
                new RateInfoSnapshot
                {
                    DefaultRate = dto.DefaultRate,
                    Rates = dto.Rates != null ? DeserializeCustomData<RateSnapshot>(dto.Rates) : Array.Empty<RateSnapshot>()
                },
                new RateInfoSnapshot
                {
                    DefaultRate = dto.DefaultRate2,
                    Rates = dto.Rates2 != null ? DeserializeCustomData<RateSnapshot>(dto.Rates2) : Array.Empty<RateSnapshot>()
                },
                new RateInfoSnapshot
                {
                    DefaultRate = dto.DefaultRate3,
                    Rates = dto.Rates3 != null ? DeserializeCustomData<RateSnapshot>(dto.Rates3) : Array.Empty<RateSnapshot>()
                }
            };
        }

        private static IList<ResourceIdentitySnapshot.ResourceFieldSnapshot> GetSnapshots(IEnumerable<DefaultTravelExpenseResourceFieldInfoData> dtos)
        {
            if (dtos == null || dtos.Count() == 0)
            {
                return new List<ResourceIdentitySnapshot.ResourceFieldSnapshot>();
            }
            return dtos.Select(rf => GetSnapshot(rf)).ToList();
        }

        /// <summary>
        /// ResourceFieldValue must be loaded, since its Conflicted flag is read without a check.
        /// </summary>
        private static ResourceIdentitySnapshot.ResourceFieldSnapshot GetSnapshot(DefaultTravelExpenseResourceFieldInfoData dto)
        {
            return new ResourceIdentitySnapshot.ResourceFieldSnapshot()
            {
                Definition = dto.ResourceFieldId,
                Value = dto.ResourceFieldValueId,
                Conflicted = dto.ResourceFieldValue.Conflicted
            };
        }

        /// <summary>
        /// Stored integers are cast to Timescale, FiscalStartMonth, FiscalYearDefinition and
        /// TimeUnit without range checks; dates, lock state and version are copied unchanged.
        /// </summary>
        public static ProposalSnapshot GetSnapshot(ProposalData dto)
        {
            return new ProposalSnapshot()
            {
                Id = dto.Id,
                Name = dto.Name,
                Description = dto.Description,
                Version = dto.Version,
                Duration = dto.Duration,
                StartDate = dto.StartDate,
                EndDate = dto.EndDate,
                DueDate = dto.DueDate,
                IsLocked = dto.IsLocked,
                Timescale = (Timescale)dto.Timescale,
                FiscalStartMonth = (FiscalStartMonth)dto.FiscalStartMonth,
                FiscalYearDefinition = (FiscalYearDefinition)dto.FiscalYearDefinition,
                DateType = (TimeUnit)dto.DateType
            };
        }

        /// <summary>
        /// Keeps the owning proposal only as its id, ProposalDataId, not as a loaded object.
        /// </summary>
        public static ProposalIntegrationInfoSnapshot GetSnapshot(ProposalIntegrationInfoData dto)
        {
            return new ProposalIntegrationInfoSnapshot()
            {
                Id = dto.Id,
                Proposal = dto.ProposalDataId,
                DataServer = dto.DataServer
            };
        }

        /// <summary>
        /// Integer columns are cast to their enum types without validation, TaskIdLabel is stored
        /// as TaskIdName, and ReportSettings is converted to a ReportSettingsSnapshot by
        /// DeserializeJSONToData.
        /// </summary>
        public static ProposalGeneralInfoSnapshot GetSnapshot(ProposalGeneralInfoData dto)
        {
            return new ProposalGeneralInfoSnapshot()
            {
                Id = dto.Id,
                Proposal = dto.ProposalDataId,
                PBSName = dto.PBSName,
                PBSSortOrder = (PBSSortOrder)dto.PBSSortOrder,
                ResourceDecimalPrecision = dto.ResourceDecimalPrecision,
                BusinessUnit = dto.BusinessUnit,
                CustomerRFQ = dto.CustomerRFQ,
                Manager = dto.Manager,
                Number = dto.Number,
                Status = (ProposalStatus)dto.Status,
                TargetPrice = dto.TargetPrice,
                TaskIdName = dto.TaskIdLabel,
                TaskIdSortType = (TaskIdSortOrder)dto.TaskIdSortType,
                TextLinkType = (TaskCustomFieldTextLink)dto.TextLinkType,
                AccountingCalendar = dto.AccountingCalendarId,
                DefaultAccountHours = dto.DefaultAccountHours,
                EquivalentHeadDecimalPrecision = dto.EquivalentHeadDecimalPrecision,
                FeeBase = (FeeBaseType)dto.FeeBase,
                ProfitFee = dto.ProfitFee,
                ContractType = (ContractType)dto.ContractType,
                ReportSettings = DeserializeJSONToData<ReportSettingsSnapshot>(dto.ReportSettings)
            };
        }

        /// <summary>
        /// Declared as an extension method, so it can also be called as travelInfo.GetSnapshot().
        /// </summary>
        public static ProposalTravelInfoSnapshot GetSnapshot(this ProposalTravelInfoData dto)
        {
            return new ProposalTravelInfoSnapshot()
            {
                Id = dto.Id,
                Proposal = dto.ProposalDataId,
                PeoplePerCar = dto.PeoplePerCar,
                MiscQtyFormula = (TravelMiscQtyFormula)dto.MiscQtyFormula,
                PerDiemSingleDayPercent = dto.PerDiemSingleDayPercent,
                PerDiemFirstDayPercent = dto.PerDiemFirstDayPercent,
                PerDiemLastDayPercent = dto.PerDiemLastDayPercent
            };
        }

        /// <summary>
        /// Copies the notes text together with its own id and the owning proposal id.
        /// </summary>
        public static ProposalNotesSnapshot GetSnapshot(ProposalNotesData dto)
        {
            return new ProposalNotesSnapshot()
            {
                Id = dto.Id,
                Proposal = dto.ProposalDataId,
                Notes = dto.Notes
            };
        }

        /// <summary>
        /// Also an extension method; the text content is copied as is.
        /// </summary>
        public static ProposalTextSnapshot GetSnapshot(this ProposalTextData dto)
        {
            return new ProposalTextSnapshot()
            {
                Id = dto.Id,
                Proposal = dto.ProposalDataId,
                Content = dto.Content
            };
        }

        /// <summary>
        /// Takes only Id, Name and Description from the proposal record; scheduling and fiscal
        /// settings are left out of a template snapshot.
        /// </summary>
        public static ProposalTemplateSnapshot GetProposalTemplateSnapshot(ProposalData dto)
        {
            return new ProposalTemplateSnapshot()
            {
                Id = dto.Id,
                Name = dto.Name,
                Description = dto.Description
            };
        }

        /// <summary>
        /// SortOrder is cast from its stored number, and the values come from
        /// GetLocalResourceCustomFieldValueSnapshots called with the whole record.
        /// </summary>
        public static LocalResourceCustomFieldSnapshot GetSnapshot(LocalResourceCustomFieldData dto)
        {
            return new LocalResourceCustomFieldSnapshot()
            {
                Id = dto.Id,
                Proposal = dto.ProposalDataId,
                Name = dto.Name,
                SortOrder = (LocalResourceCustomFieldSortOrder)dto.SortOrder,
                Position = dto.Position,
                Values = GetLocalResourceCustomFieldValueSnapshots(dto)
            };
        }

        /// <summary>
        /// A null ListValues gives an empty value list; only otherwise is
        /// GetTaskCustomFieldDefinitionListValueSnapshots called.
        /// </summary>
        public static TaskCustomFieldDefinitionSnapshot GetSnapshot(TaskCustomFieldDefinitionData dto)
        {
            var result = new TaskCustomFieldDefinitionSnapshot()
            {
                Id = dto.Id,
                Proposal = dto.ProposalDataId,
                Name = dto.Name,
                DataType = (TaskCustomFieldDataType)dto.DataType,
                SortOrder = (TaskCustomFieldSortOrder)dto.SortOrder,
                Position = dto.Position,
                Required = dto.Required,
                Values = dto.ListValues == null ? new List<TaskCustomFieldDefinitionListValueSnapshot>() : GetTaskCustomFieldDefinitionListValueSnapshots(dto)
            };

            return result;
        }

        /// <summary>
        /// ParentId is copied to Parent, so a record's place in the hierarchy is kept only as an
        /// id; SupportEstimates maps to SupportsEstimates.
        /// </summary>
        public static ProposalBreakdownStructureSnapshot GetSnapshot(ProposalBreakdownStructureData dto)
        {
            return new ProposalBreakdownStructureSnapshot()
            {
                Id = dto.Id,
                Parent = dto.ParentId,
                Proposal = dto.ProposalDataId,
                Name = dto.Name,
                Description = dto.Description,
                SupportsEstimates = dto.SupportEstimates
            };
        }
    }
}
