/*
 * Points the shared FWPFormInfoManager logic at ReportDefaults.fWPFormInfoBInfo, returned by
 * reference so the base can read or replace it.
 */
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
    internal sealed class DefaultFWPFormInfoManager : FWPFormInfoManager<ReportDefaults, DefaultFWPFormInfo>
    {
        protected override ref DefaultFWPFormInfo GetItemRef(ReportDefaults parent)
        { return ref parent.fWPFormInfoBInfo; }
    }
}
