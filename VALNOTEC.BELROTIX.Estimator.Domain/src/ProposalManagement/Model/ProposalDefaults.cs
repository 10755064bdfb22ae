/*
 * Groups the default settings a proposal starts with as public, mutable fields, one value object
 * per setting. It has no validation or behaviour of its own, and callers fill and read the fields
 * directly.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    using VALNOTEC.BELROTIX.Estimator.Data.Proposal;

    public sealed class ProposalDefaults
    {
        public ProposalResourceDecimalPrecision ResourceDecimalPrecision;
        public PBSName PBSName;
        public PBSSortOrder PBSSortOrder;
        public TaskIdName TaskIdName;
        public SharedKernel.ValueObjects.StandardMaxLength TaskIdLength;
        public TaskIdSortOrder TaskIdSortType;
        public TaskCustomFieldTextLink TextLinkType;
        public DefaultAccountHours DefaultAccountHours;
        public EquivalentHeadDecimalPrecision EquivalentHeadDecimalPrecision;
        public FeeBaseType FeeBase;
    }
}
