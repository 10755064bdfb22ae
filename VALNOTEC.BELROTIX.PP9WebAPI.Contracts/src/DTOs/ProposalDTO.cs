/*
 * A full proposal as one flat object: header and pricing settings, dates and fiscal setup, the
 * names of the rate tables it uses, its tasks, its field definitions, rate table overrides of each
 * kind, travel defaults and report settings.
 */
using System;

namespace VALNOTEC.BELROTIX.PP9WebAPI.DTOs
{
    public class ProposalDTO
    {
        public string Name;
        public string Description;
        public string Version;
        public string Manager;
        public string Number;
        public string BusinessUnit;
        public string RFQ;
        /// <summary>
        /// TargetPrice and Fee are nullable, so an absent value stays null and is kept apart from
        /// 0.
        /// </summary>
        public double? TargetPrice;
        public double? Fee;
        public string FeeBaseType;
        public string ContractType;
        public string Calendar;
        public short DefaultAccountingHours;
        /// <summary>
        /// The three dates are non-nullable DateTime values, so an unset date reads as
        /// DateTime.MinValue.
        /// </summary>
        public DateTime StartDate;
        public DateTime EndDate;
        public DateTime DueDate;
        public byte ResourceDecimals;
        public string TextLinkField;
        /// <summary>
        /// Rate tables are named here rather than nested, unlike DirectRateTableDTO, which nests
        /// its burden and rate band tables.
        /// </summary>
        public string DirectRateTableName;
        public string IndirectRateTableName;
        public string TravelRateTableName;
        public string RateBandTableName;
        public string TaskIdLabel;
        public string TaskIdSortType;
        public string Notes;

        public TaskDTO[] Tasks;
        public SummaryFieldDefinitionDTO[] SummaryFieldDefinitions;
        public ResourceFieldDefinitionDTO[] ResourceFieldDefinitions;
        /// <summary>
        /// Overrides come in four separate arrays, one for each kind of rate table: direct, rate
        /// band, indirect and travel.
        /// </summary>
        public DirectRateOverrideDTO[] DirectRateTableOverrides;
        public RateBandOverrideDTO[] RateBandTableOverrides;
        public IndirectRateOverrideDTO[] IndirectRateTableOverrides;
        public TravelRateOverrideDTO[] TravelRateTableOverrides;
        /// <summary>
        /// PeoplePerCar is a byte, so it can hold only 0 to 255.
        /// </summary>
        public byte PeoplePerCar;
        public string MiscQtyFormula;
        public double PerDiemFirstDay;
        public double PerDiemSingleDay;
        public double PerDiemLastDay;
        public ProposalReportSettingsDTO ReportSettings;

        /// <summary>
        /// Timescale here is a byte, while BurdenRateTableDTO keeps its Timescale as a string.
        /// </summary>
        public byte Timescale;
        public byte FiscalStartMonth;
        public string FiscalYearDefinition;

        public byte DateType;
    }
}
