/*
 * Holds general proposal header data from an import: manager, number, customer RFQ, business unit,
 * accounting calendar name, contract type, profit fee, target price and report settings. Every
 * value is kept as passed with no checks. ProfitFee and TargetPrice are nullable, so a missing
 * figure stays distinct from zero, and reportSettings may be null.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Core;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    public sealed class ProposalGeneral : BaseInfo
    {
        private ProposalGeneral(Guid id, string manager, string number, string customerRFQ, string businessUnit, string accountingCalendar, string contractType, double? profitFee, double? targetPrice, ProposalReportSettingsInfo reportSettings)
            : base(id)
        {
            Manager = manager;
            Number = number;
            CustomerRFQ = customerRFQ;
            BusinessUnit = businessUnit;
            AccountingCalendar = accountingCalendar;
            ContractType = contractType;
            ProfitFee = profitFee;
            TargetPrice = targetPrice;
            ReportSettings = reportSettings;
        }

        public string Manager { get; private set; }
        public string Number { get; private set; }
        public string CustomerRFQ { get; private set; }
        public string BusinessUnit { get; private set; }
        public string AccountingCalendar { get; private set; }
        public string ContractType { get; private set; }
        public double? ProfitFee { get; private set; }
        public double? TargetPrice { get; private set; }
        public ProposalReportSettingsInfo ReportSettings { get; private set; }

        /// <summary>
        /// This is the only creation route, since the constructor is private; the properties have
        /// private setters and no method here changes them.
        /// </summary>
        public static class Factory
        {
            public static ProposalGeneral Create(Guid id, string manager, string number, string customerRFQ, string businessUnit, string accountingCalendar, string contractType, double? profitFee, double? targetPrice, ProposalReportSettingsInfo reportSettings)
            {
                return new ProposalGeneral(id, manager, number, customerRFQ, businessUnit, accountingCalendar, contractType, profitFee, targetPrice, reportSettings);
            }
        }
    }
}
