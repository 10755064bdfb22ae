/*
 * Turns an imported general-info record and its defaults record into a ProposalGeneralInfo for a
 * given proposal. It also resolves the proposal's accounting calendar by name and registers the
 * result with the repository taken from the service provider. Import builds the defaults through
 * GetDefaults and creates the entity with them. It then applies each imported field through the
 * entity's update methods, and only after that hands the finished entity to the repository.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public sealed class ImportProposalGeneralInfoService : IImportProposalGeneralInfoService
    {
        private readonly IServiceProvider provider;

        public ImportProposalGeneralInfoService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(IServiceProvider));
        }

        /// <summary>
        /// Checks generalInfo, defaultsInfo and proposalId for null. calendarLibrary is not checked
        /// here and is only used when the record names a calendar.
        /// </summary>
        public ProposalGeneralInfo Import(ProposalGeneral generalInfo, ProposalDefaultsInfo defaultsInfo, EntityId proposalId, AccountingCalendarLibrary calendarLibrary)
        {
            if (generalInfo is null)
            {
                throw new ArgumentNullException(nameof(generalInfo));
            }

            if (defaultsInfo is null)
            {
                throw new ArgumentNullException(nameof(defaultsInfo));
            }

            if (proposalId == null)
            {
                throw new ArgumentNullException(nameof(proposalId));
            }

            ProposalDefaults defaults = GetDefaults(defaultsInfo);

            ProposalGeneralInfo proposalGeneralInfo = ProposalGeneralInfo.Factory.Import((EntityId)generalInfo.Id, proposalId, defaults);
            // Null or empty text fields become null rather than value objects, so a blank manager,
            // number, business unit or RFQ is stored as absent.
            proposalGeneralInfo.UpdateManager(!string.IsNullOrEmpty(generalInfo.Manager) ? new StandardText(generalInfo.Manager) : null);
            proposalGeneralInfo.UpdateNumber(!string.IsNullOrEmpty(generalInfo.Number) ? new StandardText(generalInfo.Number) : null);
            proposalGeneralInfo.Update(generalInfo.TargetPrice);
            proposalGeneralInfo.Update(!string.IsNullOrEmpty(generalInfo.BusinessUnit) ? new BusinessUnit(generalInfo.BusinessUnit) : null);
            proposalGeneralInfo.Update(!string.IsNullOrEmpty(generalInfo.CustomerRFQ) ? new CustomerRFQ(generalInfo.CustomerRFQ) : null);
            proposalGeneralInfo.UpdateProfitFee(generalInfo.ProfitFee);
            proposalGeneralInfo.Update(generalInfo.ContractType.AsEnum<ContractType>().Value);
            proposalGeneralInfo.Update(new ReportSettings((ReportFooter)generalInfo.ReportSettings.ReportFooter, generalInfo.ReportSettings.HeadLines.Select(x => new HeadLine(x)).ToArray()));

            // The calendar is looked up by name only when one is given. If the library cannot find
            // a named calendar, the import stops with AccountingCalendarNotFoundException before
            // anything is sent to the repository.
            if (!string.IsNullOrEmpty(generalInfo.AccountingCalendar))
            {
                AccountingCalendar accountingCalendar = calendarLibrary.GetAccountingCalendarBy(new StandardName(generalInfo.AccountingCalendar));
                if (accountingCalendar == null)
                {
                    throw new AccountingCalendarNotFoundException(new StandardName(generalInfo.AccountingCalendar));
                }
                proposalGeneralInfo.Update(NullableId.Create(accountingCalendar.Id));
            }

            // Creation comes last, so the repository receives the entity with every imported field
            // and the calendar id already applied.
            provider.GetService<IProposalGeneralInfoRepository>().Create(proposalGeneralInfo);

            return proposalGeneralInfo;
        }

        /// <summary>
        /// Maps the raw defaults record onto value objects and enums. TextLinkType is PBS when
        /// TaskCustomFieldTextLink equals PBSName and Task otherwise; for example, two equal values
        /// give PBS and two differing values give Task.
        /// </summary>
        private ProposalDefaults GetDefaults(ProposalDefaultsInfo defaultsInfo)
        {
            return new ProposalDefaults
            {
                TaskIdLength = new StandardMaxLength(defaultsInfo.TaskIdLength),
                TaskIdName = (TaskIdName)defaultsInfo.TaskIdName,
                ResourceDecimalPrecision = new ProposalResourceDecimalPrecision(defaultsInfo.ProposalResourceDecimalPrecision),
                TaskIdSortType = defaultsInfo.TaskSortOrder.AsEnum<TaskIdSortOrder>().Value,
                TextLinkType = defaultsInfo.TaskCustomFieldTextLink == defaultsInfo.PBSName ? TaskCustomFieldTextLink.PBS : TaskCustomFieldTextLink.Task,
                PBSSortOrder = defaultsInfo.PBSSortOrder.AsEnum<PBSSortOrder>().Value,
                PBSName = (PBSName)defaultsInfo.PBSName,
                DefaultAccountHours = new DefaultAccountHours(defaultsInfo.DefaultAccountHours),
                EquivalentHeadDecimalPrecision = new EquivalentHeadDecimalPrecision(defaultsInfo.EquivalentHeadDecimalPrecision),
                FeeBase = defaultsInfo.FeeBase.AsEnum<FeeBaseType>().Value
            };
        }
    }
}
