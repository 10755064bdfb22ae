using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
    internal sealed class ProposalCoverSheetInfoManager : CoverSheetInfoManager<Proposal, ProposalCoverSheetInfo>
    {
        protected override ref ProposalCoverSheetInfo GetItemRef(Proposal parent)
        { return ref parent.coverSheetInfo; }
    }
}
