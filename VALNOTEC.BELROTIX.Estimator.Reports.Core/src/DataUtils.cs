/*
 * Extension methods that turn raw model codes into booleans and display strings for reports. The
 * full-name helpers for Proposal and ProposalInfo both funnel into GetProposalFullName. The code
 * checks are layered: a Proposal or definition overload reads one field and hands it to an Int32
 * or Byte overload, which compares it with a DataConsts constant. Only the name and date-type
 * helpers guard against a null source, returning an empty string or false. Callers of the other
 * helpers must pass a non-null object.
 */
namespace VALNOTEC.BELROTIX.Estimator.Reports.Data {
	using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
	using System;

	public static partial class DataUtils {
		public static String GetFullName(this Proposal proposal) {
			if (proposal == null) {
				return String.Empty;
			} else {
				return GetProposalFullName(proposal.Name, proposal.Version);
			}
		}

		public static String GetFullName(this ProposalInfo proposal) {
			if (proposal == null) {
				return String.Empty;
			} else {
				return GetProposalFullName(proposal.Name, proposal.Version);
			}
		}

		/// <summary>
		/// This is a mutable static field, not a const, so reassigning it changes every full name
		/// produced afterwards. For example, Name "Bid" and Version "2" give "Bid, Ver. 2".
		/// </summary>
		public static String ProposalFullNameFormat = "{0}, Ver. {1}";

		/// <summary>
		/// Both parts must pass HasValue. Otherwise the result is an empty string rather than a
		/// partial name.
		/// </summary>
		public static String GetProposalFullName(this String proposalName, String proposalVersion) {
			if (!proposalName.HasValue() || !proposalVersion.HasValue()) {
				return String.Empty;
			}
			return String.Format(ProposalFullNameFormat, proposalName, proposalVersion);
		}

		public static Boolean IsDateTypeDays(this Proposal proposal) {
			if (proposal == null) {
				return false;
			}

			return IsDateTypeDays(proposal.DateType);
		}

		public static Boolean IsDateTypeMonths(this Proposal proposal) {
			if (proposal == null) {
				return false;
			}

			return IsDateTypeMonths(proposal.DateType);
		}

		/// <summary>
		/// In the default unchecked context the cast keeps only the low 8 bits. For example, 260
		/// becomes 4 and counts as Days.
		/// </summary>
		public static Boolean IsDateTypeDays(this Int32 source) {
			return IsDateTypeDays((Byte)source);
		}

		public static Boolean IsDateTypeMonths(this Int32 source) {
			return IsDateTypeMonths((Byte)source);
		}

		public static Boolean IsDateTypeDays(this Byte source) {
			return source == DataConsts.Proposal.TimeUnitDays;
		}

		public static Boolean IsDateTypeMonths(this Byte source) {
			return source == DataConsts.Proposal.TimeUnitMonth;
		}

		public static Boolean IsDataTypeText(this TaskCustomFieldDefinition source) {
			return source.DataType == DataConsts.TaskCustomFieldDefinition.TaskCustomFieldDataTypeText;
		}

		public static Boolean IsDataTypeDate(this TaskCustomFieldDefinition source) {
			return source.DataType == DataConsts.TaskCustomFieldDefinition.TaskCustomFieldDataTypeDate;
		}

		public static Boolean IsSortOrderAlphabetic(this TaskCustomFieldDefinition source) {
			return source.SortOrder == DataConsts.TaskCustomFieldDefinition.TaskCustomFieldSortOrderAlphabetic;
		}

		/// <summary>
		/// This compares with the custom-field Numeric code (1), not the proposal one (2). Use
		/// IsTaskSortOrderNumeric or IsPBSSortOrderNumeric for Proposal sort fields.
		/// </summary>
		public static Boolean IsSortOrderNumeric(this TaskCustomFieldDefinition source) {
			return source.SortOrder.IsSortOrderNumeric();
		}

		public static Boolean IsSortOrderNumeric(this Int32 source) {
			return source == DataConsts.TaskCustomFieldDefinition.TaskCustomFieldSortOrderNumeric;
		}

		public static Boolean IsTaskSortOrderNumeric(this Proposal source) {
			return source.TaskSortOrder.IsTaskSortOrderNumeric();
		}

		public static Boolean IsTaskSortOrderNumeric(this Int32 source) {
			return source == DataConsts.Proposal.TaskSortOrderNumeric;
		}

		public static Boolean IsPBSSortOrderNumeric(this Proposal source) {
			return source.PBSSortOrder.IsPBSSortOrderNumeric();
		}

		public static Boolean IsPBSSortOrderNumeric(this Int32 source) {
			return source == DataConsts.Proposal.PBSSortOrderNumeric;
		}

		public static Boolean IsTextLinkPBS(this Proposal source) {
			return source.TextLink.IsTextLinkPBS();
		}

		public static Boolean IsTextLinkPBS(this Int32 source) {
			return source == DataConsts.Proposal.TextLinkPBS;
		}

		public static Boolean IsTextLinkTask(this Proposal source) {
			return source.TextLink.IsTextLinkTask();
		}

		public static Boolean IsTextLinkTask(this Int32 source) {
			return source == DataConsts.Proposal.TextLinkTask;
		}

		/// <summary>
		/// Any TextLink other than 2, including 0 or an unlisted code, yields "Task".
		/// </summary>
		public static String GetTextLinkName(this Proposal source) {
			if (source.TextLink.IsTextLinkPBS()) {
				return DataConsts.Proposal.TextLinkPBSName;
			} else {
				return DataConsts.Proposal.TextLinkTaskName;
			}
		}

		/// <summary>
		/// These three checks compare the free-text RateType with the DataConsts.RateType strings
		/// through IsMatch.
		/// </summary>
		public static Boolean IsRateTypeHours(this Resource source) {
			return source.RateType.IsMatch(DataConsts.RateType.Hours);
		}

		public static Boolean IsRateTypeUnits(this Resource source) {
			return source.RateType.IsMatch(DataConsts.RateType.Units);
		}

		public static Boolean IsRateTypeCost(this Resource source) {
			return source.RateType.IsMatch(DataConsts.RateType.Cost);
		}
	}
}
