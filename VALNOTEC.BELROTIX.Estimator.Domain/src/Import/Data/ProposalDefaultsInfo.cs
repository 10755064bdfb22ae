/*
 * Carries proposal-wide defaults read during import: naming and sort-order settings for tasks and
 * PBS, the fee base, default account hours, task id length and two decimal precisions. Values are
 * stored exactly as given with no checks. Any string may be null, and the numeric settings are
 * bounded only by their types, for example 0 to 255 for the byte fields.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Core;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    public sealed class ProposalDefaultsInfo : BaseInfo
    {
        private ProposalDefaultsInfo(Guid id, string taskIdName, string taskSortOrder, string taskCustomFieldTextLink, string pbsSortOrder, string pbsName, string feeBase, short defaultAccountHours, byte taskIdLength, byte proposalResourceDecimalPrecision, byte equivalentHeadDecimalPrecision)
            : base(id)
        {
            TaskIdName = taskIdName;
            TaskSortOrder = taskSortOrder;
            TaskCustomFieldTextLink = taskCustomFieldTextLink;
            PBSSortOrder = pbsSortOrder;
            PBSName = pbsName;
            FeeBase = feeBase;
            DefaultAccountHours = defaultAccountHours;
            TaskIdLength = taskIdLength;
            ProposalResourceDecimalPrecision = proposalResourceDecimalPrecision;
            EquivalentHeadDecimalPrecision = equivalentHeadDecimalPrecision;
        }

        public string TaskIdName { get; private set; }
        public string TaskSortOrder { get; private set; }
        public string TaskCustomFieldTextLink { get; private set; }
        public string PBSSortOrder { get; private set; }
        public string PBSName { get; private set; }
        public string FeeBase { get; private set; }
        public short DefaultAccountHours { get; private set; }
        public byte TaskIdLength { get; private set; }
        public byte ProposalResourceDecimalPrecision { get; private set; }
        public byte EquivalentHeadDecimalPrecision { get; private set; }

        /// <summary>
        /// The constructor is private, so this Factory is the only way to create an instance, and
        /// nothing can change it after creation.
        /// </summary>
        public static class Factory
        {
            public static ProposalDefaultsInfo Create(Guid id, string taskIdName, string taskSortOrder, string taskCustomFieldTextLink, string pbsSortOrder, string pbsName, string feeBase, short defaultAccountHours, byte taskIdLength, byte proposalResourceDecimalPrecision, byte equivalentHeadDecimalPrecision)
            {
                return new ProposalDefaultsInfo(id, taskIdName, taskSortOrder, taskCustomFieldTextLink, pbsSortOrder, pbsName, feeBase, defaultAccountHours, taskIdLength, proposalResourceDecimalPrecision, equivalentHeadDecimalPrecision);
            }
        }
    }
}
