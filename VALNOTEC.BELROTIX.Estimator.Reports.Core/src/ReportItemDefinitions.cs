/*
 * Defines the shared vocabulary of the estimator reports: string keys for data fields, groups,
 * models, parameters, reports and tags, plus prebuilt group descriptors and parameter definitions.
 * Each descriptor and parameter definition is created once, when its nested static class is first
 * used. The group factories add fields under literal names, and those literals must equal the
 * values of the matching constants in Fields and Groups. Two groups copy the fields of groups
 * declared before them, so the order of the static fields matters. The two public helpers add
 * custom Task and Resource fields to a descriptor the caller supplies.
 */
namespace VALNOTEC.BELROTIX.Estimator.Reports
{
	using System;
	using System.Collections.Generic;
	using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
	using VALNOTEC.BELROTIX.Reports.Descriptors.Fields;
	using VALNOTEC.BELROTIX.Reports.Descriptors.Groups;
	using VALNOTEC.BELROTIX.Reports.Parameters;

	/// <summary>
	/// Static container only. Apart from the descriptor and parameter objects built in static
	/// initializers, its nested classes hold no state.
	/// </summary>
	public static class ReportItemDefinitions
	{
		/// <summary>
		/// Keys for data fields. Lookups and bindings use the string value, not the constant's
		/// name, and several values differ from their names. Renaming a constant is harmless, but
		/// changing a value changes the key that the descriptors below must also use.
		/// </summary>
		public static class Fields
		{
			// Proposal
			public const string ProposalId = "ProposalId";
			public const string ProposalName = "ProposalName";
			public const string ProposalVersion = "ProposalVersion";
			public const string ProposalFullName = "ProposalFullName";
			public const string ProposalDescription = "ProposalDescription";
			public const string ProposalDecimalPrecision = "ProposalDecimalPrecision";
			public const string ProposalEquivalentHeadDecimalDisplay = "ProposalEquivalentHeadDecimalDisplay";
			public const string ProposalManager = "ProposalManager";
			public const string ProposalCustomRFQ = "ProposalCustomRFQ";
			public const string ProposalRateTableNames = "ProposalRateTableNames";
			public const string ProposalNumber = "ProposalNumber";
			public const string ProposalIsDuration = "ProposalIsDuration";
			public const string ProposalDuration = "ProposalDuration";
			public const string ProposalStartDate = "ProposalStartDate";
			public const string ProposalEndDate = "ProposalEndDate";
			public const string ProposalEffectiveStartDate = "ProposalEffectiveStartDate";
			public const string ProposalEffectiveEndDate = "ProposalEffectiveEndDate";
			public const string ProposalPBSLabel = "ProposalPBSLabel";
			public const string ProposalTaskLabel = "ProposalTaskLabel";
			public const string ProposalTextLink = "ProposalTextLink";
			public const string ProposalReportFooter = "ProposalReportFooter";
			public const string CompanyName = "CompanyName";
			public const string ProposalDateType = "ProposalDateType";
			public const string ProposalTraveTravelRateTable = "ProposalTraveTravelRateTable";
			public const string ProposalTravelDaysPerWeek = "ProposalTravelDaysPerWeek";
			public const string ProposalTravelDaysPerMonth = "ProposalTravelDaysPerMonth";
			public const string ProposalTravelEnableWeeklyCarRate = "ProposalTravelEnableWeeklyCarRate";
			public const string ProposalTravelEnableWeeklyCarQty = "ProposalTravelEnableWeeklyCarQty";
			public const string ProposalTravelEnableMonthlyCarRate = "ProposalTravelEnableMonthlyCarRate";
			public const string ProposalTravelEnableMonthlyCarQty = "ProposalTravelEnableMonthlyCarQty";
			public const string ProposalTravelPeoplePerCar = "ProposalTravelPeoplePerCar";
			public const string ProposalTravelMiscQtyFormula = "ProposalTravelMiscQtyFormula";
			public const string ProposalTravelOneDayPerDiem = "ProposalTravelOneDayPerDiem";
			public const string ProposalTravelFirstDayPerDiem = "ProposalTravelFirstDayPerDiem";
			public const string ProposalTravelLastDayPerDiem = "ProposalTravelLastDayPerDiem";

			// PBS
			public const string PBSName = "PBSName";
			public const string PBSDescription = "PBSDescription";
			public const string PBSSOW = "PBSSOW";
			public const string PBSBOE = "PBSBOE";
			public const string PBSParent = "PBSParent";
			/// <summary>
			/// The child totals use values without "Child", for example PBSChildHours is
			/// "PBSHours". Search by value when tracing where these keys are used.
			/// </summary>
			public const string PBSChildHours = "PBSHours";
			public const string PBSChildUnits = "PBSUnits";
			public const string PBSChildDirectCost = "PBSDirectCost";

			// Resource
			public const string ResourceName = "ResourceName";
			/// <summary>
			/// This is a display name, not a key. Its text equals the display name given to the
			/// ResourceName field in the Resource group, and also the text wrapped into the
			/// ResourceDisplay default, so the three must change together.
			/// </summary>
			public const string ResourceNameDisplayName = "Resource Name";
			public const string ResourceDescription = "ResourceDescription";
			public const string ResourceDescriptionDisplayName = "Resource Description";
			/// <summary>
			/// The value is the plural "ResourcesConflicted", the same literal the Resource group
			/// registers with the Boolean type.
			/// </summary>
			public const string ResourceIsConflicted = "ResourcesConflicted";
			public const string ResourceType = "ResourceType";
			public const string ResourceClass = "ResourceClass";
			public const string ResourceRateType = "ResourceRateType";
			public const string ResourceRateBand = "ResourceRateBand";
			public const string ResourceRateBandDescription = "ResourceRateBandDescription";
			public const string ResourceBurdenPool = "ResourceBurdenPool";
			public const string ResourceBurdenPoolDescription = "ResourceBurdenPoolDescription";
			public const string ResourceSourceType = "ResourceSourceType";
			/// <summary>
			/// The value has no "Resource" prefix. It matches the "AccountingCalendar" and
			/// "AccountingCalendarDescription" literals in the Resource group.
			/// </summary>
			public const string ResourceAccountingCalendar = "AccountingCalendar";
			public const string ResourceAccountingCalendarDescription = "AccountingCalendarDescription";

			// Travel
			public const string TravelName = "TravelName";
			public const string TravelDestinationName = "TravelDestinationName";
			public const string TravelDestinationDescription = "TravelDestinationDescription";
			public const string TravelDestinationConflicted = "TravelDestinationConflicted";
			public const string TravelExpenseName = "TravelExpenseName";
			public const string TravelExpenseType = "TravelExpenseType";
			public const string TravelExpensePosition = "TravelExpensePosition";
			public const string TravelExpenseQty = "TravelExpenseQty";
			public const string TravelExpenseQty2 = "TravelExpenseQty2";
			public const string TravelExpenseQty3 = "TravelExpenseQty3";
			public const string TravelExpenseRate = "TravelExpenseRate";
			public const string TravelExpenseRate2 = "TravelExpenseRate2";
			public const string TravelExpenseRate3 = "TravelExpenseRate3";
			public const string TravelExpenseCost = "TravelExpenseCost";
			public const string TravelEstimateTrips = "TravelEstimateTrips";
			public const string TravelEstimateId = "TravelEstimateId";

			// Resource Fields
			public const string LocalResourceField = "LocalResourceField";
			public const string ExternalResourceField = "ExternalResourceField";
			/// <summary>
			/// Fixed identifiers for the built-in resource grouping kinds. The Type and Resource
			/// identifiers, in that order, form the ResourceGrouping default through
			/// Guid.ToString(). That default is therefore the lowercase, hyphenated "D" form, not
			/// the uppercase text written in these literals.
			/// </summary>
			public static readonly Guid ResourceFieldTypeId = new Guid("5EEAFD40-2E8A-4B5C-B153-874244467F8B");
			public static readonly Guid ResourceFieldResourceId = new Guid("567A3F39-37F5-410E-9785-176A7FF68EF7");
			public static readonly Guid ResourceFieldClassId = new Guid("50A47A12-280C-48C4-8DC4-90E63CB5730E");
			public static readonly Guid ResourceFieldIndirectPoolId = new Guid("636EF1BA-8B47-46AA-8094-90E9623A67DA");
			public static readonly Guid ResourceFieldRateBandId = new Guid("3745960A-C81A-49E0-B1CD-5838E2BE6352");
			public static readonly Guid ResourceFieldSourceTypeId = new Guid("41AE84BF-7917-4276-86A5-14113AF18D6F");
			public static readonly Guid ResourceFieldAccountingCalendarId = new Guid("45B27633-BA90-4303-B6DA-C7F8CC8B2BD6");

			// Task
			public const string TaskName = "TaskName";
			public const string TaskDescription = "TaskDescription";
			public const string TaskBOE = "TaskBOE";
			public const string TaskSOW = "TaskSOW";
			public const string TaskStartDate = "TaskStartDate";
			public const string TaskEndDate = "TaskEndDate";
			public const string TaskCustomField = "TaskCustomField";

			// Resource Estimate
			public const string ResourceEstimateHours = "Hours";
			public const string ResourceEstimateUnits = "Units";
			public const string ResourceEstimateCost = "Cost";
			public const string ResourceEstimateInput = "Input";
			public const string ResourceEstimateAccountingHours = "AccountingHours";
			public const string ResourceEstimateEquivalentHeads = "EquivalentHeads";
			/// <summary>
			/// Per-rate-type counters, registered as Integer. All three are in the ResourceEstimate
			/// group, and the Cost counter is also in the TravelEstimate group.
			/// </summary>
			public const string ResourceEstimateRateTypeHoursCount = "ResourceEstimateRateTypeHoursCount";
			public const string ResourceEstimateRateTypeUnitsCount = "ResourceEstimateRateTypeUnitsCount";
			public const string ResourceEstimateRateTypeCostCount = "ResourceEstimateRateTypeCostCount";

			// Estimate Data
            public const string EstimateDate = "Date";
            public const string EstimateDirectCost = "DirectCost";
            public const string EstimateTotalPrice = "TotalPrice";
            public const string EstimateDisclosureCost = "DisclosureCost";
			/// <summary>
			/// The running summary values ("SummaryType", "Summary", "SummaryName" and the rest)
			/// are the literal field names used by the Summary group.
			/// </summary>
			public const string EstimateDataRunningSummaryType = "SummaryType";
			public const string EstimateDataRunningSummary = "Summary";
			public const string EstimateDataRunningSummarySort = "SummarySort";
			public const string EstimateDataRunningSummaryName = "SummaryName";
			public const string EstimateDataRunningSummaryDescription = "SummaryDescription";
			public const string EstimateDataRunningSummarySOW = "SummarySOW";
			public const string EstimateDataRunningSummaryBOE = "SummaryBOE";
			public const string EstimateDataHasData = "HasData";
			
			// Task Custom Field
			public const string TaskCustomFieldProposalId = "TaskCustomFieldProposalId";
			public const string TaskCustomFieldName = "TaskCustomFieldName";
			public const string TaskCustomFieldPosition = "TaskCustomFieldPosition";

			// Resource Field
			public const string ResourceFieldProposalId = "ResourceFieldProposalId";
			public const string ResourceFieldName = "ResourceFieldName";
			public const string ResourceFieldPosition = "ResourceFieldPosition";
			public const string ResourceFieldType = "ResourceFieldType";
			public const string ResourceFieldKey = "ResourceFieldKey";

			// Report Display Names
			public const string ResourceFieldTypeDisplayName = "Type";
			public const string ResourceFieldResourceDisplayName = "Resource";
			public const string ResourceFieldClassDisplayName = "Class";
			public const string ResourceFieldIndirectPoolDisplayName = "Indirect Pool";
			public const string ResourceFieldRateBandDisplayName = "Rate Band";
			public const string ResourceFieldSourceTypeDisplayName = "Source Type";
			public const string ResourceFieldAccountingCalendarDisplayName = "Accounting Calendar";

			// Disclosure Cost Library
			public const string DisclosureCostProposalId = "DisclosureCostProposalId";
			public const string DisclosureCostLevel = "DisclosureCostLevel";
			public const string DisclosureCostName = "DisclosureCostName";
		}

		/// <summary>
		/// Prebuilt group descriptors. Each field is assigned once by its static initializer.
		/// ProposalTravel and TravelExpense copy fields from Proposal and Resource, so those two
		/// must already be built when the copying factories run.
		/// </summary>
		public static class GroupDefinitions
		{
			/// <summary>
			/// C# runs static field initializers in textual order. Proposal and Resource are
			/// assigned before ProposalTravel and TravelExpense read them. Moving either below its
			/// reader would pass a null reference to AddFieldsFrom.
			/// </summary>
			public static readonly DataGroupDescriptor PBS = CreateDefaultPBSGroup();
			public static readonly DataGroupDescriptor Proposal = CreateDefaultProposalGroup();
			public static readonly DataGroupDescriptor ProposalTravel = CreateDefaultProposalTravelGroup();
			public static readonly DataGroupDescriptor ResourceEstimate = CreateDefaultResourceEstimateGroup();
			public static readonly DataGroupDescriptor Resource = CreateDefaultResourceGroup();
			public static readonly DataGroupDescriptor Summary = CreateDefaultSummaryGroup();
			public static readonly DataGroupDescriptor Task = CreateDefaultTaskGroup();
			public static readonly DataGroupDescriptor Travel = CreateDefaultTravelGroup();
			public static readonly DataGroupDescriptor TravelExpense = CreateDefaultTravelExpenseGroup();
			public static readonly DataGroupDescriptor TravelEstimate = CreateDefaultTravelEstimateGroup();

			/// <summary>
			/// The group name "ProposalBreakdownStructure" equals Groups.PBS, and "PBS" is its
			/// display name. Fields with no value type argument take the descriptor constructor's
			/// default.
			/// </summary>
			private static DataGroupDescriptor CreateDefaultPBSGroup()
			{
				var pbs = new DataGroupDescriptor("ProposalBreakdownStructure", "PBS");
				pbs.AddField(new DataFieldDescriptor(ReportItemDefinitions.Fields.PBSName, "PBS Name"));
				pbs.AddField(new DataFieldDescriptor(ReportItemDefinitions.Fields.PBSParent, "Parent"));
				pbs.AddField(new DataFieldDescriptor(ReportItemDefinitions.Fields.PBSDescription, "PBS Description"));
				pbs.AddField(new DataFieldDescriptor(ReportItemDefinitions.Fields.PBSSOW, "PBS SOW"));
				pbs.AddField(new DataFieldDescriptor(ReportItemDefinitions.Fields.PBSBOE, "PBS BOE"));

				return pbs;
			}

			/// <summary>
			/// Builds the 22 proposal fields in display order. The dates are typed Date, and the
			/// duration, the decimal display settings and the date type are typed Integer. The
			/// other fields use the constructor's default type.
			/// </summary>
			private static DataGroupDescriptor CreateDefaultProposalGroup()
			{
				var proposal = new DataGroupDescriptor("Proposal", "Proposal");
				proposal.AddField(new DataFieldDescriptor(ReportItemDefinitions.Fields.ProposalName, "Name"));
				proposal.AddField(new DataFieldDescriptor(ReportItemDefinitions.Fields.ProposalVersion, "Version"));
				proposal.AddField(new DataFieldDescriptor(ReportItemDefinitions.Fields.ProposalFullName, "Full Name"));
				proposal.AddField(new DataFieldDescriptor(ReportItemDefinitions.Fields.ProposalDescription, "Description"));
				proposal.AddField(new DataFieldDescriptor(ReportItemDefinitions.Fields.ProposalStartDate, "Start Date", DataValueType.Date));
				proposal.AddField(new DataFieldDescriptor(ReportItemDefinitions.Fields.ProposalEndDate, "End Date", DataValueType.Date));
				proposal.AddField(new DataFieldDescriptor(ReportItemDefinitions.Fields.ProposalEffectiveStartDate, "Effective Start Date", DataValueType.Date));
				proposal.AddField(new DataFieldDescriptor(ReportItemDefinitions.Fields.ProposalEffectiveEndDate, "Effective End Date", DataValueType.Date));
				proposal.AddField(new DataFieldDescriptor(ReportItemDefinitions.Fields.ProposalIsDuration, "Has Duration", DataValueType.Date));
				proposal.AddField(new DataFieldDescriptor(ReportItemDefinitions.Fields.ProposalDuration, "Duration", DataValueType.Integer));
				proposal.AddField(new DataFieldDescriptor(ReportItemDefinitions.Fields.ProposalManager, "Manager"));
				proposal.AddField(new DataFieldDescriptor(ReportItemDefinitions.Fields.ProposalCustomRFQ, "Custom RFQ"));
				proposal.AddField(new DataFieldDescriptor(ReportItemDefinitions.Fields.ProposalRateTableNames, "Rate Tables"));
				proposal.AddField(new DataFieldDescriptor(ReportItemDefinitions.Fields.ProposalNumber, "Number"));
				proposal.AddField(new DataFieldDescriptor(ReportItemDefinitions.Fields.ProposalDecimalPrecision, "Decimal Precision", DataValueType.Integer));
				proposal.AddField(new DataFieldDescriptor(ReportItemDefinitions.Fields.ProposalEquivalentHeadDecimalDisplay, "Equivalent Head Decimal Display", DataValueType.Integer));
				proposal.AddField(new DataFieldDescriptor(ReportItemDefinitions.Fields.ProposalPBSLabel, "PBS Label"));
				proposal.AddField(new DataFieldDescriptor(ReportItemDefinitions.Fields.ProposalTaskLabel, "Task Label"));
				proposal.AddField(new DataFieldDescriptor(ReportItemDefinitions.Fields.ProposalTextLink, "Text Link"));
				proposal.AddField(new DataFieldDescriptor(ReportItemDefinitions.Fields.ProposalReportFooter, "Report Footer"));
				proposal.AddField(new DataFieldDescriptor(ReportItemDefinitions.Fields.CompanyName, "Company Name"));
				proposal.AddField(new DataFieldDescriptor(ReportItemDefinitions.Fields.ProposalDateType, "Date Type", DataValueType.Integer));

				return proposal;
			}

			/// <summary>
			/// The internal name is "ProposalTravel" but the display name is "Proposal", the same
			/// as the plain proposal group. The fields copied from Proposal come first, then the 12
			/// travel settings are appended after them.
			/// </summary>
			private static DataGroupDescriptor CreateDefaultProposalTravelGroup()
			{
				var group = new DataGroupDescriptor("ProposalTravel", "Proposal");
				// Reads the static Proposal field. This works only because that field is declared,
				// and therefore assigned, earlier in the class.
				group.AddFieldsFrom(Proposal);

				group.AddField(new DataFieldDescriptor(ReportItemDefinitions.Fields.ProposalTraveTravelRateTable, "Travel Rate Table Name"));
				// Travel settings use explicit types: Integer for people per car, Decimal for day
				// counts and per diems, Boolean for the weekly and monthly car switches, and
				// String for the quantity formula.
				group.AddField(new DataFieldDescriptor(ReportItemDefinitions.Fields.ProposalTravelPeoplePerCar, "People Per Car", DataValueType.Integer));
				group.AddField(new DataFieldDescriptor(ReportItemDefinitions.Fields.ProposalTravelDaysPerWeek, "Days Per Week", DataValueType.Decimal));
				group.AddField(new DataFieldDescriptor(ReportItemDefinitions.Fields.ProposalTravelDaysPerMonth, "Days Per Month", DataValueType.Decimal));
				group.AddField(new DataFieldDescriptor(ReportItemDefinitions.Fields.ProposalTravelEnableWeeklyCarQty, "Enable Weekly Car Qty", DataValueType.Boolean));
				group.AddField(new DataFieldDescriptor(ReportItemDefinitions.Fields.ProposalTravelEnableWeeklyCarRate, "Enable Weekly Car Rate", DataValueType.Boolean));
				group.AddField(new DataFieldDescriptor(ReportItemDefinitions.Fields.ProposalTravelEnableMonthlyCarQty, "Enable Monthly Car Qty", DataValueType.Boolean));
				group.AddField(new DataFieldDescriptor(ReportItemDefinitions.Fields.ProposalTravelEnableMonthlyCarRate, "Enable Monthly Car Rate", DataValueType.Boolean));
				group.AddField(new DataFieldDescriptor(ReportItemDefinitions.Fields.ProposalTravelFirstDayPerDiem, "First Day Per Diem", DataValueType.Decimal));
				group.AddField(new DataFieldDescriptor(ReportItemDefinitions.Fields.ProposalTravelLastDayPerDiem, "Last Day Per Diem", DataValueType.Decimal));
				group.AddField(new DataFieldDescriptor(ReportItemDefinitions.Fields.ProposalTravelOneDayPerDiem, "One Day Per Diem", DataValueType.Decimal));
				group.AddField(new DataFieldDescriptor(ReportItemDefinitions.Fields.ProposalTravelMiscQtyFormula, "Misc Qty Formula", DataValueType.String));

				return group;
			}

			/// <summary>
			/// Registers 13 fields under literal names equal to the Fields constants. Ten are typed
			/// Decimal, and the three rate-type counters are typed Integer.
			/// </summary>
			private static DataGroupDescriptor CreateDefaultResourceEstimateGroup()
			{
				var estimate = new DataGroupDescriptor("ResourceEstimate", "Resource Estimates");
				estimate.AddField(new DataFieldDescriptor("Date", "Date", DataValueType.Decimal));
				estimate.AddField(new DataFieldDescriptor("Hours", "Hours", DataValueType.Decimal));
				estimate.AddField(new DataFieldDescriptor("Units", "Units", DataValueType.Decimal));
				estimate.AddField(new DataFieldDescriptor("Cost", "Cost", DataValueType.Decimal));
				estimate.AddField(new DataFieldDescriptor("Input", "Input", DataValueType.Decimal));
				estimate.AddField(new DataFieldDescriptor("AccountingHours", "Accounting Hours", DataValueType.Decimal));
				estimate.AddField(new DataFieldDescriptor("EquivalentHeads", "Equivalent Heads", DataValueType.Decimal));
				estimate.AddField(new DataFieldDescriptor("DirectCost", "Direct Cost", DataValueType.Decimal));
				estimate.AddField(new DataFieldDescriptor("TotalPrice", "Total Price", DataValueType.Decimal));
                estimate.AddField(new DataFieldDescriptor("DisclosureCost", "Disclosure Cost", DataValueType.Decimal));
				estimate.AddField(new DataFieldDescriptor(ReportItemDefinitions.Fields.ResourceEstimateRateTypeHoursCount, "Rate Type Hours Count", DataValueType.Integer));
				estimate.AddField(new DataFieldDescriptor(ReportItemDefinitions.Fields.ResourceEstimateRateTypeUnitsCount, "Rate Type Units Count", DataValueType.Integer));
				estimate.AddField(new DataFieldDescriptor(ReportItemDefinitions.Fields.ResourceEstimateRateTypeCostCount, "Rate Type Cost Count", DataValueType.Integer));
				return estimate;
			}

			/// <summary>
			/// Registers the 13 built-in resource fields. The five grouping kinds (class, burden
			/// pool, rate band, source type, accounting calendar) get the default "(empty)", while
			/// their description fields and the name and type fields get no default.
			/// </summary>
			private static DataGroupDescriptor CreateDefaultResourceGroup()
			{
				var resource = new DataGroupDescriptor("Resource", "Resource");
			    resource.AddField(new DataFieldDescriptor("ResourceName", "Resource Name"));
			    resource.AddField(new DataFieldDescriptor("ResourceDescription", "Resource Description"));
			    resource.AddField(new DataFieldDescriptor("ResourcesConflicted", "Resource Conflicted", DataValueType.Boolean));
			    resource.AddField(new DataFieldDescriptor("ResourceType", "Resource Type"));
			    resource.AddField(new DataFieldDescriptor("ResourceRateType", "Rate Type"));
			    // The named defaultValue argument skips the value type parameter, so this field
			    // takes the constructor's default type.
			    resource.AddField(new DataFieldDescriptor("ResourceClass", "Resource Class", defaultValue: "(empty)"));
			    resource.AddField(new DataFieldDescriptor("ResourceBurdenPool", "Burden Pool", defaultValue: "(empty)"));
			    resource.AddField(new DataFieldDescriptor("ResourceBurdenPoolDescription", "Burden Pool Description"));
			    resource.AddField(new DataFieldDescriptor("ResourceRateBand", "Rate Band", defaultValue: "(empty)"));
			    resource.AddField(new DataFieldDescriptor("ResourceRateBandDescription", "Rate Band Description"));
			    resource.AddField(new DataFieldDescriptor("ResourceSourceType", "Source Type", defaultValue: "(empty)"));
				resource.AddField(new DataFieldDescriptor("AccountingCalendar", "Accounting Calendar", defaultValue: "(empty)"));
				resource.AddField(new DataFieldDescriptor("AccountingCalendarDescription", "Accounting Calendar Description"));
				return resource;
			}

			/// <summary>
			/// Adds two fields for each resource custom field to the caller's descriptor and
			/// returns nothing. A null source adds nothing, and an empty sequence adds nothing.
			/// Fields are added in the order the source yields them.
			/// </summary>
			public static void AddResourceCustomFields(DataGroupDescriptor target, IEnumerable<ResourceField> source)
			{
				if (source != null)
				{
					foreach (var field in source)
					{
						// A field of type Unknown has no binding kind to pick, so it is skipped
						// and adds no fields at all.
						if (field.Type != ResourceFieldType.Unknown)
						{
							// Local fields bind as "LocalResourceField", and every other
							// non-Unknown type binds as "ExternalResourceField". The binding also
							// carries the field's position, id and name. One binding instance is
							// shared by both descriptors added below.
							var binding = new DataBinding((field.Type == ResourceFieldType.Local ? "LocalResourceField" : "ExternalResourceField"), field.Position, field.Id, field.Name);

							// For a local field named "Region", this adds "Region" (display
							// "Region", default "(empty)") and "Region__Description" (display
							// "Region Description", no default), both bound to the same local
							// binding.
							target.AddField(new DataFieldDescriptor(field.Name, field.Name, defaultValue: "(empty)", binding: binding));
							target.AddField(new DataFieldDescriptor(field.Name + "__Description", field.Name + " Description", binding: binding));
						}
					}
				}
			}

			/// <summary>
			/// Registers six summary fields. SummaryType is typed Integer, and the rest use the
			/// constructor's default type.
			/// </summary>
			private static DataGroupDescriptor CreateDefaultSummaryGroup()
			{
				var summary = new DataGroupDescriptor("Summary", "Summary Element");
			    summary.AddField(new DataFieldDescriptor("SummaryType", "Summary Type", DataValueType.Integer));
			    summary.AddField(new DataFieldDescriptor("Summary", "Summary"));
			    summary.AddField(new DataFieldDescriptor("SummaryName", "Summary Name"));
			    summary.AddField(new DataFieldDescriptor("SummaryDescription", "Summary Description"));
			    summary.AddField(new DataFieldDescriptor("SummarySOW", "Summary SOW"));
			    summary.AddField(new DataFieldDescriptor("SummaryBOE", "Summary BOE"));
				return summary;
			}

			/// <summary>
			/// Registers six built-in task fields, with the start and end dates typed Date. Custom
			/// task fields are added separately through AddTaskCustomFields.
			/// </summary>
			private static DataGroupDescriptor CreateDefaultTaskGroup()
			{
				var task = new DataGroupDescriptor("Task", "Task");
				task.AddField(new DataFieldDescriptor("TaskName", "Task Name"));
				task.AddField(new DataFieldDescriptor("TaskDescription", "Task Description"));
				task.AddField(new DataFieldDescriptor("TaskStartDate", "Task Start Date", DataValueType.Date));
				task.AddField(new DataFieldDescriptor("TaskEndDate", "Task End Date", DataValueType.Date));
				task.AddField(new DataFieldDescriptor("TaskBOE", "Task BOE"));
				task.AddField(new DataFieldDescriptor("TaskSOW", "Task SOW"));
				return task;
			}

			/// <summary>
			/// Works like AddResourceCustomFields, with three differences: there is no type filter,
			/// so every source item adds two fields; every binding uses the Fields.TaskCustomField
			/// kind; and the value field defaults to string.Empty rather than "(empty)". A null
			/// source adds nothing.
			/// </summary>
			public static void AddTaskCustomFields(DataGroupDescriptor target, IEnumerable<TaskCustomField> source)
			{
				if (source != null)
				{
					foreach (var field in source)
					{
						var binding = new DataBinding(ReportItemDefinitions.Fields.TaskCustomField, field.Position, field.Id, field.Name);
						target.AddField(new DataFieldDescriptor(field.Name, field.Name, defaultValue: string.Empty, binding: binding));
						// The description companion uses the same "__Description" suffix and the
						// same binding. For a field "Phase" this adds "Phase" and
						// "Phase__Description", displayed as "Phase Description".
						target.AddField(new DataFieldDescriptor(field.Name + "__Description", field.Name + " Description", binding: binding));
					}
				}
			}

			/// <summary>
			/// Registers four travel fields. TravelDestinationConflicted is typed Boolean.
			/// </summary>
			private static DataGroupDescriptor CreateDefaultTravelGroup()
			{
				var travel = new DataGroupDescriptor("Travel", "Travel");
				travel.AddField(new DataFieldDescriptor("TravelName", "Travel Name"));
				travel.AddField(new DataFieldDescriptor("TravelDestinationName", "Destination Name"));
				travel.AddField(new DataFieldDescriptor("TravelDestinationDescription", "Destination Description"));
				travel.AddField(new DataFieldDescriptor("TravelDestinationConflicted", "Destination Conflicted", DataValueType.Boolean));
				return travel;
			}

			/// <summary>
			/// The ten expense fields come first: name, type and position, then three quantities,
			/// three rates and a cost. The Resource group's fields follow, so this descriptor also
			/// exposes every resource column.
			/// </summary>
			private static DataGroupDescriptor CreateDefaultTravelExpenseGroup()
			{
				var expense = new DataGroupDescriptor("TravelExpense", "Travel Expense");
				expense.AddField(new DataFieldDescriptor("TravelExpenseName", "Expense Name"));
				expense.AddField(new DataFieldDescriptor("TravelExpenseType", "Expense Type", DataValueType.Integer));
				expense.AddField(new DataFieldDescriptor("TravelExpensePosition", "Expense Position", DataValueType.Integer));
				expense.AddField(new DataFieldDescriptor("TravelExpenseQty", "Expense Qty", DataValueType.Decimal));
				expense.AddField(new DataFieldDescriptor("TravelExpenseQty2", "Expense Qty 2", DataValueType.Decimal));
				expense.AddField(new DataFieldDescriptor("TravelExpenseQty3", "Expense Qty 3", DataValueType.Decimal));
				expense.AddField(new DataFieldDescriptor("TravelExpenseRate", "Expense Rate", DataValueType.Decimal));
				expense.AddField(new DataFieldDescriptor("TravelExpenseRate2", "Expense Rate 2", DataValueType.Decimal));
				expense.AddField(new DataFieldDescriptor("TravelExpenseRate3", "Expense Rate 3", DataValueType.Decimal));
				expense.AddField(new DataFieldDescriptor("TravelExpenseCost", "Expense Cost", DataValueType.Decimal));

				// Reads the static Resource field, which is declared earlier and so already
				// assigned. Only the built-in resource fields are copied, not custom fields added
				// to some other descriptor later.
				expense.AddFieldsFrom(Resource);

				return expense;
			}

			/// <summary>
			/// Registers seven fields. "Cost", "DirectCost", "TotalPrice", "DisclosureCost" and the
			/// cost-type counter reuse the same names as the ResourceEstimate group.
			/// TravelEstimateId takes the constructor's default type.
			/// </summary>
			private static DataGroupDescriptor CreateDefaultTravelEstimateGroup()
			{
				var estimate = new DataGroupDescriptor("TravelEstimate", "Travel Estimate");
				estimate.AddField(new DataFieldDescriptor("TravelEstimateId", "Travel Estimate Id"));
				estimate.AddField(new DataFieldDescriptor("TravelEstimateTrips", "Trips", DataValueType.Integer));
				estimate.AddField(new DataFieldDescriptor("Cost", "Cost", DataValueType.Decimal));
				estimate.AddField(new DataFieldDescriptor("DirectCost", "Direct Cost", DataValueType.Decimal));
				estimate.AddField(new DataFieldDescriptor("TotalPrice", "Total Price", DataValueType.Decimal));
				estimate.AddField(new DataFieldDescriptor("DisclosureCost", "Disclosure Cost", DataValueType.Decimal));
				estimate.AddField(new DataFieldDescriptor(ReportItemDefinitions.Fields.ResourceEstimateRateTypeCostCount, "Rate Type Cost Count", DataValueType.Integer));
				return estimate;
			}
		}

		/// <summary>
		/// Prebuilt report parameters, each assigned once in textual order. Every name and display
		/// name repeats the text of the matching constant in Parameters, so a change in one place
		/// must be made in the other.
		/// </summary>
		public static class ParameterDefinitions
		{
			public static readonly ReportParameterDefinition CostDecimalPlaces = CreateDefaultCostDecimalPlacesParameter();
			public static readonly ReportParameterDefinition DataFilter = CreateDefaultDataFilterParameter();
			public static readonly ReportParameterDefinition DisclosureFormat = CreateDefaultDisclosureFormatParameter();
			public static readonly ReportParameterDefinition EquivalentHeadsDecimalPlaces = CreateDefaultEquivalentHeadsDecimalPlacesParameter();
			public static readonly ReportParameterDefinition HoursDecimalPlaces = CreateDefaultHoursDecimalPlacesParameter();
			public static readonly ReportParameterDefinition IncludeTravelSettings = CreateDefaultIncludeTravelSettingsParameter();
			public static readonly ReportParameterDefinition PageNumbering = CreateDefaultPageNumberingParameter();
			public static readonly ReportParameterDefinition StartDate = CreateDefaultStartDateParameter();
			public static readonly ReportParameterDefinition EndDate = CreateDefaultEndDateParameter();
			public static readonly ReportParameterDefinition PrintCurrencySymbol = CreateDefaultPrintCurrencySymbolParameter();
			public static readonly ReportParameterDefinition PrintEquivalentHeads = CreateDefaultPrintEquivalentHeadsParameter();
			public static readonly ReportParameterDefinition PrintRentalCarSummary = CreateDefaultPrintRentalCarSummaryParameter();
			public static readonly ReportParameterDefinition PrintResourceDescription = CreateDefaultPrintResourceDescriptionParameter();
            public static readonly ReportParameterDefinition PrintSOW = CreateDefaultPrintSOWParameter();
			public static readonly ReportParameterDefinition PrintBOE = CreateDefaultPrintBOEParameter();
			public static readonly ReportParameterDefinition ProposalSelection = CreateDefaultProposalSelectionParameter();
			public static readonly ReportParameterDefinition ResourceDisplay = CreateDefaultResourceDisplayParameter();
			public static readonly ReportParameterDefinition ResourceGrouping = CreateDefaultResourceGroupingParameter();
			public static readonly ReportParameterDefinition ShowEmpty = CreateDefaultShowEmptyParameter();
			public static readonly ReportParameterDefinition TaskGrouping = CreateDefaultTaskGroupingParameter();
			public static readonly ReportParameterDefinition SummarizationLevel = CreateDefaultSummarizationLevelParameter();
			public static readonly ReportParameterDefinition PrintSubtotals = CreateDefaultPrintSubtotalsParameter();
			/// <summary>
			/// Both title lines come from one factory that takes the name and display name. The
			/// literals equal Parameters.UserTitleDefinition1Name/DisplayName and
			/// UserTitleDefinition2Name/DisplayName.
			/// </summary>
			public static readonly ReportParameterDefinition UserTitleDefinition1 = CreateDefaultUserTitleDefinitionParameter("UserTitleDefinition1", "Title Line 1");
			public static readonly ReportParameterDefinition UserTitleDefinition2 = CreateDefaultUserTitleDefinitionParameter("UserTitleDefinition2", "Title Line 2");

			/// <summary>
			/// Cost places default to 0, which is also the default of the Hours places parameter.
			/// The Equivalent Heads places parameter defaults to 2.
			/// </summary>
			private static ReportParameterDefinition CreateDefaultCostDecimalPlacesParameter()
			{
				return new ReportParameterDefinition("CostDecimalPlaces", "Cost Decimal Places", ReportParamaterValueType.Integer)
				{
					DefaultValue = 0
				};
			}

			private static ReportParameterDefinition CreateDefaultDataFilterParameter()
			{
				return new ReportParameterDefinition("DataFilter", "Filter", ReportParamaterValueType.String);
			}

			/// <summary>
			/// Required, with a default of 1, so a value is present even when none is supplied
			/// through the default.
			/// </summary>
			private static ReportParameterDefinition CreateDefaultDisclosureFormatParameter()
			{
				return new ReportParameterDefinition("DisclosureFormat", "Disclosure Format", ReportParamaterValueType.Integer)
				{
					DefaultValue = 1,
					IsRequired = true
				};
			}

			private static ReportParameterDefinition CreateDefaultEquivalentHeadsDecimalPlacesParameter()
			{
				return new ReportParameterDefinition("EquivalentHeadsDecimalPlaces", "Equivalent Heads Decimal Places", ReportParamaterValueType.Integer)
				{
					DefaultValue = 2
				};
			}

			private static ReportParameterDefinition CreateDefaultHoursDecimalPlacesParameter()
			{
				return new ReportParameterDefinition("HoursDecimalPlaces", "Hours Decimal Places", ReportParamaterValueType.Integer)
				{
					DefaultValue = 0
				};
			}

			private static ReportParameterDefinition CreateDefaultIncludeTravelSettingsParameter()
			{
				return new ReportParameterDefinition("IncludeTravelSettings", "Include Travel Settings", ReportParamaterValueType.Boolean);
			}

			/// <summary>
			/// Integer parameter with a default of 1 and not marked required.
			/// </summary>
			private static ReportParameterDefinition CreateDefaultPageNumberingParameter()
			{
				return new ReportParameterDefinition("PageNumbering", "Page Numbering", ReportParamaterValueType.Integer)
				{
					DefaultValue = 1
				};
			}

			private static ReportParameterDefinition CreateDefaultStartDateParameter()
			{
				// Start and end dates are typed DateTime and have no default value set here.
				return new ReportParameterDefinition("StartDate", "Start Date", ReportParamaterValueType.DateTime);
			}

			private static ReportParameterDefinition CreateDefaultEndDateParameter()
			{
				return new ReportParameterDefinition("EndDate", "End Date", ReportParamaterValueType.DateTime);
			}

			private static ReportParameterDefinition CreateDefaultPrintCurrencySymbolParameter()
			{
				return new ReportParameterDefinition("PrintCurrencySymbol", "Print Currency Symbol", ReportParamaterValueType.Boolean);
			}

			private static ReportParameterDefinition CreateDefaultPrintEquivalentHeadsParameter()
			{
				return new ReportParameterDefinition("PrintEquivalentHeads", "Print Equivalent Heads", ReportParamaterValueType.Boolean);
			}

			private static ReportParameterDefinition CreateDefaultPrintRentalCarSummaryParameter()
			{
				return new ReportParameterDefinition("PrintRentalCarSummary", "Print Rental Car Summary", ReportParamaterValueType.Boolean);
			}

			private static ReportParameterDefinition CreateDefaultPrintResourceDescriptionParameter()
			{
				return new ReportParameterDefinition("PrintResourceDescription", "Print Resource Description", ReportParamaterValueType.Boolean);
			}

            private static ReportParameterDefinition CreateDefaultPrintSOWParameter()
            {
                return new ReportParameterDefinition("PrintSOW", "Print SOW", ReportParamaterValueType.Boolean);
            }

			private static ReportParameterDefinition CreateDefaultPrintBOEParameter()
			{
				return new ReportParameterDefinition("PrintBOE", "Print BOE", ReportParamaterValueType.Boolean);
			}

			/// <summary>
			/// Marked both required and a setting, and given no default, so any value must come
			/// from outside this definition.
			/// </summary>
			private static ReportParameterDefinition CreateDefaultProposalSelectionParameter()
			{
				return new ReportParameterDefinition("ProposalSelection", "Proposal", ReportParamaterValueType.String)
				{
					IsRequired = true,
					IsSetting = true
				};
			}

			/// <summary>
			/// The default wraps each of the display names "Resource Name" and "Resource
			/// Description" with MacroProcessorUtils.GetDelimitedText and joins them with " - ".
			/// Renaming either display name in the Resource group changes what this default refers
			/// to.
			/// </summary>
			private static ReportParameterDefinition CreateDefaultResourceDisplayParameter()
			{
				return new ReportParameterDefinition("ResourceDisplay", "Resource Display", ReportParamaterValueType.String)
				{
					IsRequired = true,
					DefaultValue = MacroProcessorUtils.GetDelimitedText("Resource Name") + " - " + MacroProcessorUtils.GetDelimitedText("Resource Description")
				};
			}

			/// <summary>
			/// The value type is String, while the default is a two-element string array: the Type
			/// identifier text, then the Resource identifier text.
			/// </summary>
			private static ReportParameterDefinition CreateDefaultResourceGroupingParameter()
			{
				return new ReportParameterDefinition("ResourceGrouping", "Resource Grouping", ReportParamaterValueType.String)
				{
					DefaultValue = new string[] { ReportItemDefinitions.Fields.ResourceFieldTypeId.ToString(), ReportItemDefinitions.Fields.ResourceFieldResourceId.ToString() },
					IsRequired = true
				};
			}

			private static ReportParameterDefinition CreateDefaultShowEmptyParameter()
			{
				return new ReportParameterDefinition("ShowEmpty", "Show Empty", ReportParamaterValueType.Boolean);
			}

			/// <summary>
			/// This constructor call passes no value type, unlike the others. It is required, and
			/// its default is -2.
			/// </summary>
			private static ReportParameterDefinition CreateDefaultTaskGroupingParameter()
			{
				return new ReportParameterDefinition("TaskGrouping", "Task Grouping")
				{
					IsRequired = true,
					DefaultValue = -2
				};
			}

			/// <summary>
			/// Integer parameter with a default of 0 and not marked required.
			/// </summary>
			private static ReportParameterDefinition CreateDefaultSummarizationLevelParameter()
			{
				return new ReportParameterDefinition("SummarizationLevel", "Summarization Level", ReportParamaterValueType.Integer)
				{
					DefaultValue = 0
				};
			}

			private static ReportParameterDefinition CreateDefaultPrintSubtotalsParameter()
			{
				return new ReportParameterDefinition("PrintSubtotals", "Print Subtotals", ReportParamaterValueType.Boolean);
			}

			/// <summary>
			/// Builds an optional String parameter with no default. Only the name and display name
			/// differ between the two title lines.
			/// </summary>
			private static ReportParameterDefinition CreateDefaultUserTitleDefinitionParameter(string name, string displayName)
			{
				return new ReportParameterDefinition(name, displayName, ReportParamaterValueType.String);
			}
		}

		/// <summary>
		/// Keys for context data that holds the task custom field and resource field definitions.
		/// </summary>
		public static class ContextData
		{
			public const string TaskCustomFieldDefinition = "TaskCustomFieldDefinition";
			public const string ResourceFieldDefinition = "ResourceFieldDefinition";
		}

		/// <summary>
		/// Group names. Each group built in GroupDefinitions has a name equal to one of these
		/// values, for example PBS is "ProposalBreakdownStructure" and TravelExpense is
		/// "TravelExpense".
		/// </summary>
		public static class Groups
		{
			public const string Proposal = "Proposal";
			public const string Summary = "Summary";
			public const string PBS = "ProposalBreakdownStructure";
			public const string Task = "Task";
			public const string Resource = "Resource";
			public const string ResourceEstimate = "ResourceEstimate";
			public const string EstimateData = "EstimateData";
			public const string SummaryText = "SummaryText";
			public const string ProposalTravel = "ProposalTravel";
			public const string Travel = "Travel";
			public const string TravelExpense = "TravelExpense";
			public const string TravelEstimate = "TravelEstimate";
			public const string TravelEstimateData = "TravelEstimateData";
			public const string ProposalList = "ProposalList";
			public const string TaskCustomFieldList = "TaskCustomFieldList";
			public const string ResourceFieldList = "ResourceFieldList";
			public const string DisclosureCostList = "DisclosureCostList";
		}

		/// <summary>
		/// Model keys. Several share their text with Groups constants (Proposal, ProposalList,
		/// ResourceFieldList, DisclosureCostList, ProposalTravel), but they are separate constants,
		/// so editing one does not update the other.
		/// </summary>
		public static class Models
		{
			public const string Proposal = "Proposal";
			public const string ProposalPBS = "ProposalPBS";
			public const string ProposalList = "ProposalList";
			public const string TaskCustomFields = "TaskCustomFields";
			public const string ResourceFieldList = "ResourceFieldList";
			public const string ProposalText = "ProposalText";
			public const string DisclosureCostList = "DisclosureCostList";
			public const string ProposalTravel = "ProposalTravel";
		}

		/// <summary>
		/// Parameter names and display names. The names equal the first argument passed by the
		/// matching factory in ParameterDefinitions.
		/// </summary>
		public static class Parameters
		{
			public const string ProposalSelectionName = "ProposalSelection";
			public const string ProposalSelectionDisplayName = "Proposal";
			public const string TaskGroupingName = "TaskGrouping";
			public const string TaskGroupingDisplayName = "Task Grouping";
            public const string PrintSOWName = "PrintSOW";
            public const string PrintSOWDisplayName = "Print SOW";
			public const string PrintBOEName = "PrintBOE";
			public const string PrintBOEDisplayName = "Print BOE";
			public const string ResourceGroupingName = "ResourceGrouping";
			public const string ResourceGroupingDisplayName = "Resource Grouping";
            public const string PrintWorkAuthorizationName = "PrintWorkAuthorization";
            public const string PrintWorkAuthorizationDisplayName = "Print Work Authorization";
			public const string PrintResourceDescriptionName = "PrintResourceDescription";
			public const string PrintResourceDescriptionDisplayName = "Print Resource Description";
			public const string UserTitleDefinition1Name = "UserTitleDefinition1";
			public const string UserTitleDefinition1DisplayName = "Title Line 1";
			public const string UserTitleDefinition2Name = "UserTitleDefinition2";
			public const string UserTitleDefinition2DisplayName = "Title Line 2";
			public const string PrintCurrencySymbolName = "PrintCurrencySymbol";
			public const string PrintCurrencySymbolDisplayName = "Print Currency Symbol";
			public const string CostDecimalPlacesName = "CostDecimalPlaces";
			public const string CostDecimalPlacesDisplayName = "Cost Decimal Places";
			public const string HoursDecimalPlacesName = "HoursDecimalPlaces";
			public const string HoursDecimalPlacesDisplayName = "Hours Decimal Places";
			public const string SummarizationLevelName = "SummarizationLevel";
			public const string SummarizationLevelDisplayName = "Summarization Level";
			public const string PrintSubtotalsName = "PrintSubtotals";
			public const string PrintSubtotalsDisplayName = "Print Subtotals";
			public const string StartDateName = "StartDate";
			public const string StartDateDisplayName = "Start Date";
			public const string EndDateName = "EndDate";
			public const string EndDateDisplayName = "End Date";
			public const string ShowEmptyName = "ShowEmpty";
			public const string ShowEmptyDisplayName = "Show Empty";
			public const string PageNumberingName = "PageNumbering";
			public const string PageNumberingDisplayName = "Page Numbering";
			public const string DataFilterName = "DataFilter";
			public const string DataFilterDisplayName = "Filter";
			public const string DisclosureFormatName = "DisclosureFormat";
			public const string DisclosureFormatDisplayName = "Disclosure Format";
			public const string PrintEquivalentHeadsName = "PrintEquivalentHeads";
			public const string PrintEquivalentHeadsDisplayName = "Print Equivalent Heads";
			public const string EquivalentHeadsDecimalPlacesName = "EquivalentHeadsDecimalPlaces";
			public const string EquivalentHeadsDecimalPlacesDisplayName = "Equivalent Heads Decimal Places";
			public const string IncludeTravelSettingsName = "IncludeTravelSettings";
			public const string IncludeTravelSettingsDisplayName = "Include Travel Settings";
			public const string PrintRentalCarSummaryName = "PrintRentalCarSummary";
			public const string PrintRentalCarSummaryDisplayName = "Print Rental Car Summary";
			/// <summary>
			/// ResourceDisplayName holds the parameter name "ResourceDisplay", not a display text.
			/// The display text is in ResourceDisplayDisplayName.
			/// </summary>
			public const string ResourceDisplayName = "ResourceDisplay";
			public const string ResourceDisplayDisplayName = "Resource Display";
		}

		/// <summary>
		/// Report identifiers, each paired with the text shown for that report.
		/// </summary>
		public static class Reports
		{
			public const string BidCostWorksheetName = "BidCostWorksheet";
			public const string BidCostWorksheetDisplayName = "Bid Cost Worksheet";
			public const string EstimateTextName = "EstimateText";
			public const string EstimateTextDisplayName = "Estimate Text";
			public const string TravelDetailName = "TravelDetail";
			public const string TravelDetailDisplayName = "Travel Detail";
		}

		/// <summary>
		/// Tag strings. Several share their text with data field keys ("Cost", "Hours", "Units",
		/// "DirectCost", "TotalPrice", "DisclosureCost", "Date"). ResourceGrouping, TaskGrouping
		/// and PageNumbering share their text with parameter names.
		/// </summary>
		public static class Tags
		{
            public const string CostFormatDataField = "CostFormat";
            public const string CostDataField = "Cost";
            public const string HoursDataField = "Hours";
            public const string UnitsDataField = "Units";
            public const string AmountDataField = "Amount";
            public const string EquivalentHeadsAverageDataField = "AverageEquivalentHeads";
            public const string DirectCostDataField = "DirectCost";
            public const string TotalPriceDataField = "TotalPrice";
            public const string DisclosureCostDataField = "DisclosureCost";
            public const string TravelDisclosureCostDataField = "TravelDisclosureCost";
            public const string TravelExpenseRateDataField = "TravelExpenseRate";
			public const string DateField = "Date";
			public const string PeriodOfPerformanceField = "POP";
            public const string DisclosureCostLabel = "DisclosureCostLabel";
			public const string ResourceGrouping = "ResourceGrouping";
			public const string ResourceGroupingTotal = "ResourceGroupingTotal";
			public const string ResourceGroupingLabel = "ResourceGroupingLabel";
			public const string ResourceGroupingTotalLabel = "ResourceGroupingTotalLabel";
			public const string TaskGrouping = "TaskGrouping";
			public const string TaskGroupingLabel = "TaskGroupingLabel";
			public const string TaskGroupingTotal = "TaskGroupingTotal";
			public const string PageNumbering = "PageNumbering";
			public const string DataFilterTarget = "DataFilterTarget";
			public const string BandSignificantSource = "BandSignificantSource";
			public const string EstimateTextSummaryLabel = "EstimateTextSummaryLabel";
			public const string PrintOnce = "PrintOnce";
		}
	}
}
