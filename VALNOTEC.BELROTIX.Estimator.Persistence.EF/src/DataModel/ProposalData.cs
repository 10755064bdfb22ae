/*
 * Defines the proposal root entity and the satellite records it references singly. ProposalData
 * holds scalar settings plus single references to its general info, integration, notes, text,
 * travel info, workflow and tagging records, and to each library and the four rate tables. Its
 * collections cover breakdown structures, reports, activity, locks and per-user access and update
 * stamps. The satellites point back through ProposalDataId, while the access and update records
 * use ProposalId with a user id and carry no Id.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class ProposalData
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Version { get; set; }
        /// <summary>
        /// Duration is an int, StartDate and EndDate may be null, but DueDate is always present.
        /// </summary>
        public int Duration { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public DateTime DueDate { get; set; }
        public bool IsLocked { get; set; }
        /// <summary>
        /// Timescale, FiscalStartMonth, FiscalYearDefinition and DateType are bytes, so each holds
        /// 0 to 255; their meanings are not defined here.
        /// </summary>
        public byte Timescale { get; set; }
        public byte FiscalStartMonth { get; set; }
        public byte FiscalYearDefinition { get; set; }
        public byte DateType { get; set; }
        public bool IsTemplate { get; set; }

        public ProposalGeneralInfoData GeneralInfo { get; set; }
        public ProposalIntegrationInfoData ExternalInfo { get; set; }
        public ProposalNotesData Notes { get; set; }
        public ProposalTextData ProposalText { get; set; }
        public ProposalTravelInfoData TravelInfo { get; set; }
        public WorkflowData Workflow { get; set; }
        public ProposalTaggableComponentData ProposalTaggableComponent { get; set; }
        public ICollection<LocalResourceCustomFieldData> LocalResourceCustomFields { get; set; }
        public ICollection<ProposalBreakdownStructureData> ProposalBreakdownStructures { get; set; }
        public ICollection<TaskCustomFieldDefinitionData> TaskCustomFieldDefinitions { get; set; }
        public ICollection<ProposalActivityFeedData> ProposalActivities { get; set; }
        public ICollection<ImportReportData> ImportReports { get; set; }
        public ICollection<WhatIfReportData> WhatIfReports { get; set; }
        public ICollection<ProposalLastAccessData> ProposalLastAccesses { get; set; }
        public ICollection<ProposalLastUpdateData> ProposalLastUpdates { get; set; }
        public ICollection<EntityLockData> EntityLocks { get; set; }

        /// <summary>
        /// The calendar library property is named AccountingCalendarLibraryData, while the other
        /// library properties drop the Data suffix.
        /// </summary>
        public AccountingCalendarLibraryData AccountingCalendarLibraryData { get; set; }
        public CurveLibraryData CurveLibrary { get; set; }
        public IndirectPoolLibraryData IndirectPoolLibrary { get; set; }
        public RateBandLibraryData RateBandLibrary { get; set; }
        public ResourceFieldLibraryData ResourceFieldLibrary { get; set; }
        public ResourceLibraryData ResourceLibrary { get; set; }
        public TravelExpenseDefinitionLibraryData TravelExpenseDefinitionLibrary { get; set; }
        public DestinationLibraryData DestinationLibrary { get; set; }
        /// <summary>
        /// Single references to the direct, indirect, rate band and travel rate tables, each of
        /// which carries this proposal's Id as ProposalId.
        /// </summary>
        public DirectRateTableData DirectRateTable { get; set; }
        public IndirectRateTableData IndirectRateTable { get; set; }
        public RateBandTableData RateBandTable { get; set; }
        public TravelRateTableData TravelRateTable { get; set; }
    }

    public class ProposalIntegrationInfoData
    {
        public Guid Id { get; set; }
        public Guid ProposalDataId { get; set; }
        public string DataServer { get; set; }
        public ProposalData ProposalData { get; set; }
    }

    public class ProposalGeneralInfoData
    {
        public Guid Id { get; set; }
        public Guid ProposalDataId { get; set; }
        /// <summary>
        /// Precision settings and codes such as Status, ContractType and FeeBase are bytes, 0 to
        /// 255.
        /// </summary>
        public byte ResourceDecimalPrecision { get; set; }
        public byte Status { get; set; }
        public string Number { get; set; }
        public string Manager { get; set; }
        public string BusinessUnit { get; set; }
        public string CustomerRFQ { get; set; }
        public string PBSName { get; set; }
        public byte PBSSortOrder { get; set; }
        public string TaskIdLabel { get; set; }
        public byte ContractType { get; set; }
        public byte TaskIdSortType { get; set; }
        public byte TextLinkType { get; set; }
        public double? TargetPrice { get; set; }
        /// <summary>
        /// Optional calendar link; AccountingCalendarData.ProposalGeneralInfoData is the other
        /// side.
        /// </summary>
        public Guid? AccountingCalendarId { get; set; }
        /// <summary>
        /// A short, so values must fit -32768 to 32767.
        /// </summary>
        public short DefaultAccountHours { get; set; }
        public byte EquivalentHeadDecimalPrecision { get; set; }
        public byte FeeBase { get; set; }
        public Double? ProfitFee { get; set; }

        public ProposalData ProposalData { get; set; }
        public AccountingCalendarData AccountingCalendarData { get; set; }
        /// <summary>
        /// Report settings are kept as one string, parsed outside this class.
        /// </summary>
        public string ReportSettings { get; set; }
    }

    public class ProposalLastAccessData
    {
        public Guid ProposalId { get; set; }
        public Guid UserId { get; set; }
        /// <summary>
        /// LastAccessed is a string rather than a DateTime, so its format and sort order depend on
        /// the code that writes it.
        /// </summary>
        public string LastAccessed { get; set; }
        public UserData User { get; set; }
        public ProposalData Proposal { get; set; }
    }

    public class ProposalLastUpdateData
    {
        public Guid ProposalId { get; set; }
        /// <summary>
        /// UserId is nullable and UserName is stored beside it, so an update can be recorded
        /// without a linked UserData row.
        /// </summary>
        public Guid? UserId { get; set; }
        public string UserName { get; set; }
        /// <summary>
        /// Also a string, like LastAccessed.
        /// </summary>
        public string LastUpdated { get; set; }
        public UserData User { get; set; }
        public ProposalData Proposal { get; set; }
    }

    public class ProposalNotesData
    {
        public Guid Id { get; set; }
        public Guid ProposalDataId { get; set; }
        public string Notes { get; set; }
        public ProposalData ProposalData { get; set; }
    }

    public class ProposalTextData
    {
        public Guid Id { get; set; }
        public Guid ProposalDataId { get; set; }
        public string Content { get; set; }
        public ProposalData ProposalData { get; set; }
    }

    public class ProposalTravelInfoData
    {
        public Guid Id { get; set; }
        public Guid ProposalDataId { get; set; }
        /// <summary>
        /// PeoplePerCar and MiscQtyFormula are bytes, 0 to 255.
        /// </summary>
        public byte PeoplePerCar { get; set; }
        public byte MiscQtyFormula { get; set; }
        /// <summary>
        /// Per-diem percentages are plain doubles; this class does not fix whether they run from 0
        /// to 1 or from 0 to 100.
        /// </summary>
        public double PerDiemSingleDayPercent { get; set; }
        public double PerDiemFirstDayPercent { get; set; }
        public double PerDiemLastDayPercent { get; set; }

        public ProposalData ProposalData { get; set; }
    }
}
