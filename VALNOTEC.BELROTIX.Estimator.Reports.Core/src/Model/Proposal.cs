/*
 * Proposal carries the proposal-level settings that reports read. Several of its Int32 and Byte
 * fields are codes decoded by DataUtils against DataConsts rather than values shown directly.
 * ProposalTravelInfo groups the travel settings: rental-car options, day counts per week and
 * month, people per car, and per-diem percentages. TaskCustomFieldDefinition describes one custom
 * task field. Its DataType and SortOrder use the zero-based DataConsts.TaskCustomFieldDefinition
 * codes, not the Proposal codes.
 */
namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Model {
    using System;
    using System.Collections.Generic;
    using VALNOTEC.BELROTIX.Estimator.Reports.Data;

    public class Proposal {
        public Guid Id { get; set; }
        public String Name { get; set; }
        public String Version { get; set; }
        public String Description { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public String Number { get; set; }
        public Int32 Duration { get; set; }
        public Byte DecimalPrecision { get; set; }
        public Byte EquivalentHeadDecimalDisplay { get; set; }
        public String PBSLabel { get; set; }
        /// <summary>
        /// Sort-order codes here are 1 for Alphabetic and 2 for Numeric, tested by
        /// IsPBSSortOrderNumeric and IsTaskSortOrderNumeric.
        /// </summary>
        public Int32 PBSSortOrder { get; set; }
        public String TaskLabel { get; set; }
        public Int32 TaskSortOrder { get; set; }
        /// <summary>
        /// 1 means Task and 2 means PBS. GetTextLinkName reports any other value as Task.
        /// </summary>
        public Int32 TextLink { get; set; }
        public String Manager { get; set; }
        public String RFQ { get; set; }
        public String DirectRateTableName { get; set; }
        public String BurdenRateTableName { get; set; }
        public ProposalTravelInfo TravelInfo { get; set; }
        public IEnumerable<TaskCustomFieldDefinition> TaskCustomFieldDefinitions { get; set; }
        public UserTitleDefinition UserTitleDefinition { get; set; }
        public String ReportFooter { get; set; }
        public String CompanyName { get; set; }
        /// <summary>
        /// This is compared with the TimeUnit codes: 3 is Month and 4 is Days.
        /// </summary>
        public Byte DateType { get; set; }

        /// <summary>
        /// Returns "Name, Ver. Version", or an empty string when either part lacks a value.
        /// </summary>
        public override string ToString() {
            return this.GetFullName();
        }
    }

    public class ProposalTravelInfo {
        public String TravelRateTableName { get; set; }
        public String TravelRateTableDescription { get; set; }
        public Boolean EnableWeeklyRentalCarRate { get; set; }
        public Boolean EnableWeeklyRentalCarQuantity { get; set; }
        public Boolean EnableMonthlyRentalCarRate { get; set; }
        public Boolean EnableMonthlyRentalCarQuantity { get; set; }
        public Double DaysPerWeek { get; set; }
        public Double DaysPerMonth { get; set; }
        public Byte PeoplePerCar { get; set; }
        public String MiscQtyFormula { get; set; }
        public Double PerDiemSingleDayPercent { get; set; }
        public Double PerDiemFirstDayPercent { get; set; }
        public Double PerDiemLastDayPercent { get; set; }
    }

    public class TaskCustomFieldDefinition {
        public Guid Id { get; set; }
        public String Name { get; set; }
        public Int32 DataType { get; set; }
        public Int32 SortOrder { get; set; }
        public Int32 Position { get; set; }

        /// <summary>
        /// Returns Name unchanged, which may be null.
        /// </summary>
        public override string ToString() {
            return this.Name;
        }
    }
}
