/*
 * Manages the single CompanyInfo held by a Workspace. The base reaches the Workspace's companyInfo
 * field by reference, and InitializeItem hands the Workspace to the item.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using System.Data;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
    using DataTable = System.Data.DataTable;
    
    internal sealed class CompanyInfoManager : BOParentContentManager<Workspace, CompanyInfo, CompanyInfoData>
    {
        private CompanyInfoManager() { }

        protected override ref CompanyInfo GetItemRef(Workspace parent)
        { return ref parent.companyInfo; }

        protected override void InitializeItem(CompanyInfo target, Workspace parent)
        { target.Initialize(parent); }
    }
}
