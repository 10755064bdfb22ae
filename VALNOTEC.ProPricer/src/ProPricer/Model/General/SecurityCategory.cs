using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using static VALNOTEC.ProPricer.Data.DataModelSupport;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core.Security;

namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    /// Defines members that support security categories objects.
    /// </summary>
    [EnumTextProvider(typeof(SecurityDescription))]
    public enum SecurityCategory
    {
        /// <summary>
        /// Undefined security category.
        /// </summary>
        Undefined = 0,
        /// <summary>
        /// Project security category.
        /// </summary>
        [SecurityCategoryInfo(SecurityItemId.ProjectRoot, LockedProposalRelevant = false)]
        [Project]
        Project = 1,
        /// <summary>
        /// Proposal security category.
        /// </summary>
        [SecurityCategoryInfo(SecurityItemId.ProposalRoot)]
        Proposal = 2,
        /// <summary>
        /// Rate security category.
        /// </summary>
        [SecurityCategoryInfo(SecurityItemId.RateRoot)]
        Rate = 3,
        /// <summary>
        /// Library security category.
        /// </summary>
        [SecurityCategoryInfo(SecurityItemId.LibraryRoot)]
        Library = 4,
        /// <summary>
        /// Materials security category.
        /// </summary>
        [SecurityCategoryInfo(SecurityItemId.MaterialRoot)]
        Material = 5,
        /// <summary>
        /// Import/export security category.
        /// </summary>
        [SecurityCategoryInfo(SecurityItemId.ImportExportRoot)]
        ImportExport = 6,
        /// <summary>
        /// Report security category.
        /// </summary>
        [SecurityCategoryInfo(SecurityItemId.ReportRoot, LockedProposalRelevant = false)]
        Report = 7,
        /// <summary>
        /// System security category.
        /// </summary>
        [SecurityCategoryInfo(SecurityItemId.SystemRoot, LockedProposalRelevant = false)]
        System = 8
    }
}
