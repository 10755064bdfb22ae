/*
 * Holds the integer and string codes that report code compares proposal, task custom field and
 * resource values against, grouped by concept in nested static classes. DataUtils decodes model
 * fields through these constants instead of using literal numbers, so a value changed here changes
 * how every stored code is read.
 */
namespace VALNOTEC.BELROTIX.Estimator.Reports.Data {
	using System;

	public static class DataConsts {
		public static class Proposal {
            // Text Link
		    public const Int32 TextLinkPBS = 2;
            public const Int32 TextLinkTask = 1;
            public const String TextLinkTaskName = "Task";
            public const String TextLinkPBSName = "PBS";

            // Task Sort Order
            public const Int32 TaskSortOrderAlphabetic = 1;
			public const Int32 TaskSortOrderNumeric = 2;

            // PBS Sort Order
            public const Int32 PBSSortOrderAlphabetic = 1;
            public const Int32 PBSSortOrderNumeric = 2;

            // Time Unit
            public const Int32 TimeUnitYear  = 1;
            public const Int32 TimeUnitMonth = 3;
            public const Int32 TimeUnitDays = 4;
        }

        public static class RateType {
            public const String Hours = "Hours";
            public const String Units = "Units";
            public const String Cost = "Cost";
        }

        public static class ResourceField {
            /// <summary>
            /// All of these are negative and ten apart, running from ResourceType at -100 up to
            /// AccountingCalendar at -30.
            /// </summary>
            public const Int32 ResourceTypePosition = -100;
            public const Int32 ResourceNamePosition = -90;
            public const Int32 ResourceClassPosition = -80;
            public const Int32 BurdenPoolPosition = -70;
            public const Int32 SourceTypePoolPosition = -60;
            public const Int32 RateBandPosition = -50;
            public const Int32 SourceTypePosition = -40;
            public const Int32 AccountingCalendarPosition = -30;
        }

        public static class ResourceType {
            public const String Labor = "Labor";
            public const String Material = "Material";
            public const String Subcontractor = "Subcontractor";
            public const String Other = "Other";
            public const String Travel = "Travel";
            public const String Interdivisional = "Interdivisional";
        }

        public const String DescriptionSuffix = "__Description";
		
		public static class TaskCustomField {
			public const Int32 PBSPosition = -2;
			public const Int32 TaskPosition = -1;
		}

		public static class TaskCustomFieldDefinition {
			/// <summary>
			/// These codes are zero-based, unlike the Proposal sort orders above. The integer 1
			/// therefore means Numeric for a custom field but Alphabetic for a proposal task or PBS
			/// sort order.
			/// </summary>
			public const Int32 TaskCustomFieldDataTypeText = 0;
			public const Int32 TaskCustomFieldDataTypeDate = 1;
			public const Int32 TaskCustomFieldSortOrderAlphabetic = 0;
			public const Int32 TaskCustomFieldSortOrderNumeric = 1;
		}
    }
}
