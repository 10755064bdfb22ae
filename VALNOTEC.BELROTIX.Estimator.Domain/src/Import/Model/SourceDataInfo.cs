/*
 * A plain bag of public fields for source data. The using aliases point ResourceInfo,
 * IndirectPoolInfo, RateBandInfo and AccountingCalendarInfo at the ProposalManagement.Model types,
 * not at the same-named Import.Data classes.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using System.Collections.Generic;
using ResourceInfo = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.ResourceInfo;
using IndirectPoolInfo = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.IndirectPoolInfo;
using RateBandInfo = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.RateBandInfo;
using AccountingCalendarInfo = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.AccountingCalendarInfo;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Model
{
    public class SourceDataInfo
    {
        public ResourceInfo Resource;
        public IndirectPoolInfo IndirectPool;
        public RateBandInfo RateBand;
        public AccountingCalendarInfo AccountingCalendar;
        /// <summary>
        /// Stays null until assigned, since nothing here initializes the list.
        /// </summary>
        public List<ResourceFieldInfo> ResourceFields;
    }
}
