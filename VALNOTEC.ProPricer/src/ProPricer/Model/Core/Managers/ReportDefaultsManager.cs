/*
 * Manages the single ReportDefaults on a Workspace and owns four nested managers: report
 * categories, FWP form info, DOE form 4620 info and cover sheet info. Each is reached through a
 * property that hands its backing field by reference to GetSubManager.
 */
using VALNOTEC.ProPricer.Data.Core.DTO;
using System.Diagnostics;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
    internal sealed class ReportDefaultsManager : BOParentContentManager<Workspace, ReportDefaults, ReportDefaultsData>
    {
        private ReportCategoryManager categoryManager;
        private DefaultFWPFormInfoManager fWPFormInfo;
        private DefaultDOEForm4620InfoManager dOEForm4620Info;
        private ReportDefaultsCoverSheetInfoManager coverSheetInfoManager;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ReportCategoryManager Category { get { return GetSubManager(ref categoryManager); } }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal DefaultFWPFormInfoManager FWPFormInfo { get { return GetSubManager(ref fWPFormInfo); } }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal DefaultDOEForm4620InfoManager DOEForm4620Info { get { return GetSubManager(ref dOEForm4620Info); } }
        /// <summary>
        /// Unlike the three properties above, this one carries no DebuggerBrowsable attribute, so
        /// debugger windows list it.
        /// </summary>
        internal ReportDefaultsCoverSheetInfoManager CoverSheetInfo { get { return GetSubManager(ref coverSheetInfoManager); } }
        private ReportDefaultsManager() { }

        protected override ref ReportDefaults GetItemRef(Workspace parent)
        { return ref parent.reportDefaults; }

        /// <summary>
        /// Unlike CompanyInfoManager, hands the item this manager too, along with the Workspace.
        /// </summary>
        protected override void InitializeItem(ReportDefaults target, Workspace parent)
        { target.Initialize(parent, this); }
    }
}
