/*
 * Applies the shared CoverSheetInfoManager logic to ReportDefaults.coverSheetInfo, returned by
 * reference so the base can read or replace the cover sheet info.
 */
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
    internal sealed class ReportDefaultsCoverSheetInfoManager : CoverSheetInfoManager<ReportDefaults, ReportDefaultsCoverSheetInfo>
    {
        protected override ref ReportDefaultsCoverSheetInfo GetItemRef(ReportDefaults parent)
        { return ref parent.coverSheetInfo; }
    }
}
