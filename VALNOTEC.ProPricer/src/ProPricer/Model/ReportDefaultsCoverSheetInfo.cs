/*
 * Provides the cover sheet settings that belong to report defaults, with all behaviour coming from
 * the generic base class.
 */
#region Using Directives

using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

#endregion

namespace VALNOTEC.ProPricer.Model {
  #region ReportDefaultsCoverSheetInfo

  /// <summary>
  ///  Represents the default cover sheet info
  /// </summary>
  [BMSingleton]
  public sealed class ReportDefaultsCoverSheetInfo : CoverSheetInfo<ReportDefaults, ReportDefaultsCoverSheetInfo> {
    internal ReportDefaultsCoverSheetInfo() { }
  }
  #endregion
}
