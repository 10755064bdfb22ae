using VALNOTEC.Core;
using System.Linq;

namespace VALNOTEC.ProPricer.Data.Core
{
  /// <summary>
  /// Shared length, count and precision limits. Several limits are defined from others, so changing
  /// one can move the ones derived from it.
  /// </summary>
  public static class DataConstants
  {
    // ReSharper disable InconsistentNaming
    public const int MaxBurdenCostElements = 32767;                         // if you change this then update VALNOTEC.ProPricer.Data.OtherDataDbComponents.AddBurdenCostMemberRadio
    public const int MaxCOMDefinitions = 256;
    /// <summary>
    /// 2097152 = 8192 × 256, i.e. 256 pages of 8 KB.
    /// </summary>
    public const int MaxTextLength = 2097152;                        // this must be a multiple of both 256 and the SQL Server page size!
    public const int MaxNameLength = 255;
    public const int MaxDescriptionLength = 255;
    public const int MaxCommentsLength = 4000;
    /// <summary>
    /// The class minimums add up to 4 (1 upper, 1 lower, 1 number, 1 special), which fits within
    /// the 8-character minimum. The class maximums add up to 28, which fits within the 30-character
    /// maximum.
    /// </summary>
    public const int MinPasswordLength = 8;
    public const int MaxPasswordLength = 30;
    public const int MinPasswordUpper = 1;
    public const int MaxPasswordUpper = 7;
    public const int MinPasswordLower = 1;
    public const int MaxPasswordLower = 7;
    public const int MinPasswordNumbers = 1;
    public const int MaxPasswordNumbers = 7;
    public const int MinPasswordSpecial = 1;
    public const int MaxPasswordSpecial = 7;
    public const int MaxAddressLength = 40;
    public const int MaxCityLength = 40;
    public const int MaxStateLength = 40;
    public const int MaxZipLength = 20;
    /// <summary>
    /// Follows MaxNameLength. Several byte constants below also take MaxNameLength, so raising it
    /// above 255 stops them compiling.
    /// </summary>
    public const int MaxMaterialNameLength = MaxNameLength;                 // make it the same as all other names
    public const int MaxPartNumberLength = MaxNameLength;
    public const int MaxUnitOfMeasureLength = 10;
    public const double DefaultAccountingHours = 160;
    public const double MinAccountingHours = 1;
    /// <summary>
    /// 744 = 31 days × 24 hours.
    /// </summary>
    public const double MaxAccountingHours = 744;
    public const int MaxCustomFields = 20;
    public const byte MaxCustomFieldLabelLength = 20;                       // if you change this then also change @FieldLabel FWPProposalFieldLabel_type in all stored procedures 2/2011
    public const byte MinCustomFieldTextLength = 1;                         // changed this from 0 to 1  RP1-433 5/31/2011
    /// <summary>
    /// A byte constant, so it is valid only while MaxNameLength stays at or below 255.
    /// </summary>
    public const byte MaxCustomFieldTextLength = MaxNameLength;             // if you change this then also change @FieldText FWPProposalFieldText_type in all stored procedures 2/2011
    public const byte MinCustomFieldDecimals = 0;
    public const byte MaxCustomFieldDecimals = 6;
    public const byte MaxCustomFieldValueDescriptionLength = 255;
    /// <summary>
    /// Always equal to MaxCustomFields.
    /// </summary>
    public const int ProposalFieldsCount = MaxCustomFields;
    public const byte MaxCostSourceRevisionLength = MaxNameLength;
    public const byte MaxFileNameLength = MaxNameLength;
    public const int MaxFavoriteReports = 15;
    public const int MaxFavoriteCaptionLength = 24;
    public const int MaxShortcuts = 5;
    public const int MaxShortcutCaptionLength = 24;
    public const byte MaxBracketFieldLength = 255;
    public const int MaxTaskSelectionValueDefaultLength = 60;
    public const byte MinTaskFieldTextLength = 1;                           // changed this from 0 to 1  RP1-433 5/31/2011
    public const byte MaxTaskFieldTextLength = 255;

    public const int MaxResourceFields = 100;
    public const byte MaxResourceFieldLabelLength = 40;                     // if you change this then also change @FieldLabel FWPProposalFieldLabel_type in all stored procedures 2/2011
    public const byte MinResourceFieldTextLength = 1;                       // changed this from 0 to 1  RP1-433 5/31/2011
    public const byte MaxResourceFieldTextLength = 255;                     // if you change this then also change @FieldText FWPProposalFieldText_type in all stored procedures 2/2011
    public const byte DefaultResourceFieldTextLength = 50;
    public const byte MinResourceFieldDecimals = 0;
    public const byte MaxResourceFieldDecimals = 12;
    /// <summary>
    /// Tied to MaxResourceFieldTextLength, so both change together.
    /// </summary>
    public const byte MaxResourceFieldValueDescriptionLength = MaxResourceFieldTextLength;
    public const int MaxResourceSelectionValueDefaultLength = 60;

    public const int MaxSummaryFields = 100;
    public const byte MaxSummaryFieldLabelLength = 20;                      // if you change this then also change @FieldLabel FWPProposalFieldLabel_type in all stored procedures 2/2011
    public const byte MinSummaryFieldTextLength = 1;                        // changed this from 0 to 1  RP1-433 5/31/2011
    public const byte MaxSummaryFieldTextLength = MaxNameLength;            // if you change this then also change @FieldText FWPProposalFieldText_type in all stored procedures 2/2011
    public const byte MaxSummaryFieldValueDescriptionLength = 255;

    public const int MaxCompanyName = 100;
    public const byte MinDirectRateDecimals = 2;
    public const byte MaxDirectRateDecimals = 6;
    public const byte MinScheduledRateDecimals = 0;
    /// <summary>
    /// The display minimum is 2 decimals, while the stored minimum is 0.
    /// </summary>
    public const byte MinScheduledRateDisplayDecimals = 2;      // RP1-674:  2/11/2013
    public const byte MaxScheduledRateDecimals = 6;
    public const byte MinMaterialQtyDecimals = 0;
    public const byte MaxMaterialQtyDecimals = 6;
    public const byte MinAssociatedCostDecimals = 0;
    public const byte MaxAssociatedCostDecimals = 6;
    public const byte MinAccountingHoursPrecision = 0;
    public const byte MaxAccountingHoursPrecision = 6;
    public const byte MinAverageBurRateDecimals = 0;
    public const byte MaxAverageBurRateDecimals = 6;
    public const byte EquivalentHeadDecimals = 7;

    public const byte FeePrecision = 6;

    public const int TravelDaysPrecision = 2;
    public const int TravelExpenseQtyPrecision = 2;
    public const byte TravelExpenseRatePrecision = 2;
    public const byte EscalationRatePrecision = 6;
    public static readonly ValueRange<double> EscalationRateRange = new ValueRange<double>(0, 100);
    public const int MaxTravelExpenseNameLength = 20;
    public const int MaxCurrencyNameLength = 3;
    public const int MaxCurrencySymbolLength = 6;
    public const int MaxResourceTableDescriptionLength = 255;
    public const int MaxProposalNameLength = 40;
    public const int MaxProposalVersionLength = 20;             // 6/30/2011
    public const int MaxProjectNameLength = 20;
    /// <summary>
    /// 2 × 60 × 60 = 7200 seconds.
    /// </summary>
    public const int MaxAutoShutdownTimeout = 2 * 60 * 60;      // 2 hours in seconds
    public const int MaxAutoShutdownWarningTimeout = 2;         // 2 minutes
    public const double DefaultDaysPerWeek = 5;
    public const double DefaultDaysPerMonth = 28;
    public const double MaxTPEWorstCaseFactor = 999;           // 5/1/2011
    public const byte RptHeadLines = 4;                         // in ReportSettingFactory.cs
    public const byte RptCompHeadLines = 4;                     // in ReportSettingFactory.cs
    public const byte RptFootLines = 1;                         // in ReportSettingFactory.cs
    public const byte RptHeadLineMaxLen = 50;                   // in ReportSettingFactory.cs
    public const byte RptFootMaxLen = 250;                      // in ReportSettingFactory.cs
    public const int PSARateMasks = 4;                          // Number of Bill Rate Masks
    /// <summary>
    /// The global library is identified by the null id, so code testing for a library id equal to
    /// EntityId.Null matches this library.
    /// </summary>
    public static readonly EntityId GlobalLibraryId = EntityId.Null;            // EntityId 0

    public const char FolderSeparator = '\\';                   // used instead of Path.DirectorySeparatorChar:
                                                                //   .NET seems to accept '/' as DirectorySeparatorChar on Linux
                                                                //   but serialization using WCF does not 5/23/2012
    #region Workflow - RP1-2455:  11/29/2013
    // NOTE - these must be the same as in Workflow_AddMembers.sql
    public const string WorkflowAdminRoleName = "Workflow Admin";
    public const string WorkflowAdminRoleDescription = "Workflow Administrator";

    public const string WorkflowStepOpenName = "Open";
    public const string WorkflowStepOpenDescription = "Task Available for Input";

    public const string WorkflowStepCompleteName = "Complete";
    public const string WorkflowStepCompleteDescription = "Task Complete";
    #endregion
    #region FWPFormMilestone
    public const int FWPFormMilestoneCount = 20;
    public const int FWPFormMemoMaxLength = 2000;
    #endregion
    // ReSharper restore InconsistentNaming
  }
}
