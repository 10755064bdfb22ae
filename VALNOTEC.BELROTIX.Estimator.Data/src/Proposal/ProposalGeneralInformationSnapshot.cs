/*
 * Carries a proposal's general settings: decimal precisions, status, target price, identifying
 * text, PBS and task sort options, an optional accounting calendar link, fee settings, contract
 * type and report settings.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public sealed class ProposalGeneralInfoSnapshot
    {
        public Guid Id;
        public Guid Proposal;
        /// <summary>
        /// Stored as a byte, so the precision ranges from 0 to 255.
        /// </summary>
        public byte ResourceDecimalPrecision;
        public ProposalStatus Status;
        public double? TargetPrice;
        public string Number;
        public string Manager;
        public string BusinessUnit;
        public string CustomerRFQ;
        public string PBSName;
        public PBSSortOrder PBSSortOrder;
        public string TaskIdName;
        public TaskIdSortOrder TaskIdSortType;
        public TaskCustomFieldTextLink TextLinkType;
        /// <summary>
        /// Nullable, so a proposal may have no accounting calendar linked.
        /// </summary>
        public Guid? AccountingCalendar;
        public short DefaultAccountHours;
        public byte EquivalentHeadDecimalPrecision;
        public FeeBaseType FeeBase;
        public double? ProfitFee;
        public ContractType ContractType;
        public ReportSettingsSnapshot ReportSettings;
    }

    /// <summary>
    /// Marked Serializable, unlike the enclosing ProposalGeneralInfoSnapshot; HeadLines is an array
    /// that stays null until assigned.
    /// </summary>
    [Serializable]
    public sealed class ReportSettingsSnapshot
    {
        public string ReportFooter;
        public string[] HeadLines;
    }
}
