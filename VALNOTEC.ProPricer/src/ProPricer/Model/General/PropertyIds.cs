/*
 * Holds one BOCorePropertyId per public static field of PropertyIds and lets callers find those
 * ids by their names. The fields have no initializers, so the static constructor fills them. It
 * reflects over the class's own public static fields. For each field of exactly type
 * BOCorePropertyId, it builds an id from the field's name, adds it to a keyed set and stores it
 * back into the field. FromName and IsDefined then read that set through a mapper that keys each
 * id by its Name. The set and the fields are written only during type initialization, which the
 * runtime completes before any static member of the class is used.
 */
using System;
using System.Reflection;
using VALNOTEC.Core.Collections;

namespace VALNOTEC.ProPricer.Model.General
{
	/// <summary>
	/// The class's public static surface is a flat list of ids, which reflection reads to build a
	/// name index. Adding a public static BOCorePropertyId field here is enough to register a new
	/// id: the static constructor picks it up by reflection, so no list or switch needs editing.
	/// Renaming a field changes the name it is registered under, so FromName calls that pass the
	/// old text stop matching it.
	/// </summary>
	public static class PropertyIds
	{
		/// <summary>
		/// Like every field below, this starts out null and is assigned by the static constructor.
		/// Reading it from outside triggers that constructor first, so outside code sees the
		/// constructed id. The id is built from the field's own name, here the text
		/// "AccountingHoursPrecision".
		/// </summary>
		public static readonly BOCorePropertyId AccountingHoursPrecision;
		public static readonly BOCorePropertyId AccountingHoursPerMonth;
		/// <summary>
		/// Inside this class the simple name Action in an expression binds to this field, not to
		/// System.Action. Code added to PropertyIds that needs the delegate type in an expression
		/// must qualify it, though a type position such as a local declaration still resolves to
		/// the type.
		/// </summary>
		public static readonly BOCorePropertyId Action;
		public static readonly BOCorePropertyId Activities;
		public static readonly BOCorePropertyId Actual;
		public static readonly BOCorePropertyId Address;
		public static readonly BOCorePropertyId Address2;
		public static readonly BOCorePropertyId AddressBarType;
		public static readonly BOCorePropertyId AddToList;
		public static readonly BOCorePropertyId AdjustedUpgradeQty;
		public static readonly BOCorePropertyId Algorithm;
		public static readonly BOCorePropertyId AlgorithmUsed;
		public static readonly BOCorePropertyId AllocationLevel;
		public static readonly BOCorePropertyId AllocationName;
		public static readonly BOCorePropertyId AllowedActions;
		public static readonly BOCorePropertyId AllowLock;
		public static readonly BOCorePropertyId AllowView;
		public static readonly BOCorePropertyId Amount;
		public static readonly BOCorePropertyId AmountType;
		public static readonly BOCorePropertyId ApplyAutogroups;
		public static readonly BOCorePropertyId ApplyPasswordComplexity;
		public static readonly BOCorePropertyId ApplyResourceAllocations;
		public static readonly BOCorePropertyId ApplyPSA;
		public static readonly BOCorePropertyId ArchivePath;
		/// <summary>
		/// This field shares its name with System.Reflection.Assembly, which is imported above.
		/// Within PropertyIds an expression such as Assembly.GetExecutingAssembly() would bind to
		/// this field and fail to compile, so the reflection type would need its namespace written
		/// out.
		/// </summary>
		public static readonly BOCorePropertyId Assembly;
		public static readonly BOCorePropertyId AssetTable;
		public static readonly BOCorePropertyId AssignedEquipmentValue;
		public static readonly BOCorePropertyId ASCIIDelimiter;
		public static readonly BOCorePropertyId AssociatedCostDecimals;
		public static readonly BOCorePropertyId AutoCorrect;
		public static readonly BOCorePropertyId AutoLock;
		public static readonly BOCorePropertyId AutoNetLogin;
		public static readonly BOCorePropertyId AutoProtectTripEdits;
		public static readonly BOCorePropertyId AutoShutdownTimeout;
		public static readonly BOCorePropertyId AutoShutdownWarningTimeout;
		public static readonly BOCorePropertyId AvailableHours;
		public static readonly BOCorePropertyId AverageBurRateDecimals;
		/// <summary>
		/// Fields are not kept in name order; this one and others sit apart from their alphabetical
		/// neighbours. Registration and lookup never depend on where a field is declared, so
		/// reordering fields changes nothing that the class's members do.
		/// </summary>
		public static readonly BOCorePropertyId ScriptFileName;
		public static readonly BOCorePropertyId BurdenCostElement;
		public static readonly BOCorePropertyId BurdenCostElementCost;
		public static readonly BOCorePropertyId BandRateTable;
		public static readonly BOCorePropertyId BandRateType;
		public static readonly BOCorePropertyId AwardProbability;
		public static readonly BOCorePropertyId BaseCurrency;
		public static readonly BOCorePropertyId BaseDate;
		public static readonly BOCorePropertyId BaseField;
		public static readonly BOCorePropertyId BaseLevel;
		public static readonly BOCorePropertyId BaseRate;
		/// <summary>
		/// The registered name is the field name exactly as written, underscore included. So the
		/// lookup text for this id is "BaseRate_BaseRateBand", not a form with a dot or a space.
		/// The same holds for the other underscored fields, such as SortType_ParentTitle and
		/// Table_Title.
		/// </summary>
		public static readonly BOCorePropertyId BaseRate_BaseRateBand;
		public static readonly BOCorePropertyId BaseRateBand;
		public static readonly BOCorePropertyId BaseRateTable;
		public static readonly BOCorePropertyId BaseUnitCost;
		public static readonly BOCorePropertyId BaseYear;
		public static readonly BOCorePropertyId Bases;
		public static readonly BOCorePropertyId BestCaseComment;
		public static readonly BOCorePropertyId BestCaseFactor;
		public static readonly BOCorePropertyId BidCurrency;
		public static readonly BOCorePropertyId BidCurrencyLevel;
		public static readonly BOCorePropertyId BOETemplate;
		public static readonly BOCorePropertyId BOEText;
		public static readonly BOCorePropertyId BTLPosition;
		public static readonly BOCorePropertyId Building;
		public static readonly BOCorePropertyId BurdenCapPerHead;
		public static readonly BOCorePropertyId BurdenCost;
		public static readonly BOCorePropertyId BurdenInput;
		public static readonly BOCorePropertyId BurdenMask;
		public static readonly BOCorePropertyId BurdenPool;
		public static readonly BOCorePropertyId BurdenRate;
		public static readonly BOCorePropertyId BurdenRateBaseDate;
		public static readonly BOCorePropertyId BurdenRateTable;
		public static readonly BOCorePropertyId BusinessUnit;
		public static readonly BOCorePropertyId Calendar;
		public static readonly BOCorePropertyId CAOAddress;
		public static readonly BOCorePropertyId CAOAddress2;
		public static readonly BOCorePropertyId CAOCity;
		public static readonly BOCorePropertyId CAOCountry;
		public static readonly BOCorePropertyId CAOName;
		public static readonly BOCorePropertyId CAOPhone;
		public static readonly BOCorePropertyId CAOState;
		public static readonly BOCorePropertyId CAOZip;
		public static readonly BOCorePropertyId Cap;
		public static readonly BOCorePropertyId CASBRegulationsSubject;
		public static readonly BOCorePropertyId CASBDisclosureStatementSubmitted;
		public static readonly BOCorePropertyId CASBDisclosureStatementAdequate;
		public static readonly BOCorePropertyId CASBRequirementNoncomplianceNotified;
		public static readonly BOCorePropertyId Category;
		public static readonly BOCorePropertyId CerTable;
		public static readonly BOCorePropertyId City;
		public static readonly BOCorePropertyId ChangePasswordPeriod;
		public static readonly BOCorePropertyId Comments;
		public static readonly BOCorePropertyId CompanyName;
		public static readonly BOCorePropertyId Comparator;
		public static readonly BOCorePropertyId ComparatorType;
		public static readonly BOCorePropertyId ComparisonWorksheetPrefix;
		public static readonly BOCorePropertyId ComparisonWorksheetPrefixSeparator;
		public static readonly BOCorePropertyId ContractActionType;
		public static readonly BOCorePropertyId ContractLength;
		public static readonly BOCorePropertyId ContractRisk;
		public static readonly BOCorePropertyId ContractType;
		public static readonly BOCorePropertyId Cost;
		public static readonly BOCorePropertyId CostDetails;
		public static readonly BOCorePropertyId CostEfficiencyFactor;
		public static readonly BOCorePropertyId CostRule;
		public static readonly BOCorePropertyId CostSource;
		public static readonly BOCorePropertyId CostSourceDescription;
		public static readonly BOCorePropertyId CostSourceFromQuantity;
		public static readonly BOCorePropertyId CostSourceName;
		public static readonly BOCorePropertyId CostSourceRevision;
		public static readonly BOCorePropertyId CostSourceToQuantity;
		public static readonly BOCorePropertyId CostSourceToQuantityOverride;
		public static readonly BOCorePropertyId CostSourceType;
		public static readonly BOCorePropertyId CostType;
		public static readonly BOCorePropertyId Country;
		public static readonly BOCorePropertyId CreationDate;
		public static readonly BOCorePropertyId Creator;
		public static readonly BOCorePropertyId CRWFullPricing;
		public static readonly BOCorePropertyId CRWUseBidCurrency;
		public static readonly BOCorePropertyId Criteria;
		public static readonly BOCorePropertyId CriteriaRelation;
		public static readonly BOCorePropertyId Currency;
		public static readonly BOCorePropertyId Curve;
		public static readonly BOCorePropertyId CustomField;
		public static readonly BOCorePropertyId DataType;
		/// <summary>
		/// The name DateTime shadows System.DateTime for expressions written inside this class. For
		/// example, DateTime.Now here would resolve to this field, whose type is BOCorePropertyId,
		/// so code in PropertyIds needing the current time must write System.DateTime.Now.
		/// </summary>
		public static readonly BOCorePropertyId DateTime;
		public static readonly BOCorePropertyId Days;
		public static readonly BOCorePropertyId DaysPerMonth;
		public static readonly BOCorePropertyId DaysPerWeek;
		public static readonly BOCorePropertyId Decimals;
		public static readonly BOCorePropertyId DefaultFactor;
		public static readonly BOCorePropertyId DefaultField;
		public static readonly BOCorePropertyId DefaultQtyFormula;
		public static readonly BOCorePropertyId DefaultRate;
		public static readonly BOCorePropertyId DefaultResourceField;
		public static readonly BOCorePropertyId DefaultValue;
		public static readonly BOCorePropertyId Definition;
		public static readonly BOCorePropertyId DeleteArchivedProposals;
		public static readonly BOCorePropertyId DeliveryShipQty;
		public static readonly BOCorePropertyId Department;
		public static readonly BOCorePropertyId Derivatives;
		public static readonly BOCorePropertyId Description;
		public static readonly BOCorePropertyId DestinationName;
		public static readonly BOCorePropertyId DestinationDescription;
		public static readonly BOCorePropertyId DestructiveEvalQty;
		public static readonly BOCorePropertyId Director;
		public static readonly BOCorePropertyId DirectRate;
		public static readonly BOCorePropertyId DirectRateBaseDate;
		public static readonly BOCorePropertyId DirectRateDecimals;
		public static readonly BOCorePropertyId DirectRateTable;
		public static readonly BOCorePropertyId DisableLoginOnFailure;
		public static readonly BOCorePropertyId Discount;
		public static readonly BOCorePropertyId DiscreteRate;
		public static readonly BOCorePropertyId DiscreteRates;
		public static readonly BOCorePropertyId DiscreteStartDate;
		public static readonly BOCorePropertyId DueDate;
		public static readonly BOCorePropertyId EAPConsistent;
		public static readonly BOCorePropertyId EffectiveDate;
		public static readonly BOCorePropertyId Element;
		public static readonly BOCorePropertyId Elements;
		public static readonly BOCorePropertyId Email;
		public static readonly BOCorePropertyId EnableActivities;
		public static readonly BOCorePropertyId EnableAutoShutdown;
		public static readonly BOCorePropertyId EnableChangeLog;
		public static readonly BOCorePropertyId EnableChangePasswordEnforcement;
		public static readonly BOCorePropertyId EnableChat;
		public static readonly BOCorePropertyId Enabled;
		public static readonly BOCorePropertyId EnableDeEscalation;
		public static readonly BOCorePropertyId EnableMaterialMultiCurrency;
		public static readonly BOCorePropertyId EnableMonthlyRentalCarRate;
		public static readonly BOCorePropertyId EnableMultiCommit;
		public static readonly BOCorePropertyId EnableProcessLog;
		public static readonly BOCorePropertyId EnableProcessLogCopy;
		public static readonly BOCorePropertyId EnableThreePointEstimate;
		public static readonly BOCorePropertyId EnableTravelMultiCurrency;
		public static readonly BOCorePropertyId EnableMultiRentalCarQty;
		public static readonly BOCorePropertyId EnableWeeklyRentalCarRate;
		public static readonly BOCorePropertyId EnableWorkflow;
		public static readonly BOCorePropertyId EnableWorkflowNotifications;
		public static readonly BOCorePropertyId EndDate;
		public static readonly BOCorePropertyId EndDateComposite;
		public static readonly BOCorePropertyId EndDateEscalation;
		public static readonly BOCorePropertyId EndRefUnit;
		public static readonly BOCorePropertyId EndTime;
		public static readonly BOCorePropertyId EndYear;
		public static readonly BOCorePropertyId Equipment;
		public static readonly BOCorePropertyId EscalationFactor;
		public static readonly BOCorePropertyId EscalationBaseDate;
		public static readonly BOCorePropertyId EscalationRateTable;
		public static readonly BOCorePropertyId EscalationRate;
		public static readonly BOCorePropertyId EscalationRateBaseDate;
		public static readonly BOCorePropertyId EscalationSets;
		public static readonly BOCorePropertyId ExchangeRate;
		public static readonly BOCorePropertyId ExchangeRateBaseDate;
		public static readonly BOCorePropertyId ExchangeRateTable;
		public static readonly BOCorePropertyId ExecutedBy;
		public static readonly BOCorePropertyId ExistingFileAction;
		public static readonly BOCorePropertyId ExcludeAllocations;
		public static readonly BOCorePropertyId Expense;
		public static readonly BOCorePropertyId ExpenseBurdenPool;
		public static readonly BOCorePropertyId ExpenseCalendar;
		public static readonly BOCorePropertyId ExpenseCost;
		public static readonly BOCorePropertyId ExpenseCurrency;
		public static readonly BOCorePropertyId ExpenseQuantity;
		public static readonly BOCorePropertyId ExpenseQuantity2;
		public static readonly BOCorePropertyId ExpenseQuantity3;
		public static readonly BOCorePropertyId ExpenseProfitFee;
		public static readonly BOCorePropertyId ExpensePrpResourceField;
		public static readonly BOCorePropertyId ExpenseRate;
		public static readonly BOCorePropertyId ExpenseRate2;
		public static readonly BOCorePropertyId ExpenseRate3;
		public static readonly BOCorePropertyId ExpenseRateBand;
		public static readonly BOCorePropertyId ExpenseResource;
		public static readonly BOCorePropertyId ExpenseResourceField;
		public static readonly BOCorePropertyId ExportPath;
		public static readonly BOCorePropertyId Extend;
		public static readonly BOCorePropertyId ExtendedListPrice;
		public static readonly BOCorePropertyId Factor;
		public static readonly BOCorePropertyId FactorComposite;
		public static readonly BOCorePropertyId FactorEscalation;
		public static readonly BOCorePropertyId FactorIsOverride;
		public static readonly BOCorePropertyId FactorRateTable;
		public static readonly BOCorePropertyId Fee;
		public static readonly BOCorePropertyId Field;
		public static readonly BOCorePropertyId FileName;
		public static readonly BOCorePropertyId FiscalYearStart;
		public static readonly BOCorePropertyId FiscalYearDefinition;
		public static readonly BOCorePropertyId FiscalYearFactor;
		public static readonly BOCorePropertyId Formula;
		public static readonly BOCorePropertyId FormulaDifferenceValidation;
		public static readonly BOCorePropertyId Function;
		public static readonly BOCorePropertyId FromDate;
		public static readonly BOCorePropertyId FromQty;
		public static readonly BOCorePropertyId FWPFormWorkProposalNumber;
		public static readonly BOCorePropertyId FWPFormRevisionNumber;
		public static readonly BOCorePropertyId FWPFormWorkProposalTitle;
		public static readonly BOCorePropertyId FWPFormSTARSAccountingFlexField;
		public static readonly BOCorePropertyId FWPFormHeadquartersProgramManagerName;
		public static readonly BOCorePropertyId FWPFormHeadquartersProgramManagerPhoneNumber;
		public static readonly BOCorePropertyId FWPFormHeadquartersOrganization;
		public static readonly BOCorePropertyId FWPFormDOEFieldOrganizationWorkProposalReviewerName;
		public static readonly BOCorePropertyId FWPFormDOEFieldOrganizationWorkProposalReviewerPhoneNumber;
		public static readonly BOCorePropertyId FWPFormDOEFieldOrganization;
		public static readonly BOCorePropertyId FWPFormContractorWorkProposalManagerName;
		public static readonly BOCorePropertyId FWPFormContractorWorkProposalManagerPhoneNumber;
		public static readonly BOCorePropertyId FWPFormContractorName;
		public static readonly BOCorePropertyId FWPFormProposalDescription;
		public static readonly BOCorePropertyId FWPFormReportingRequirements;
		public static readonly BOCorePropertyId FWPFormMilestoneName;
		public static readonly BOCorePropertyId FWPFormMilestoneProposed;
		public static readonly BOCorePropertyId GlobalDataOptions;
		public static readonly BOCorePropertyId GlobalProfitFactor;
		public static readonly BOCorePropertyId GovernmentPropertyRequired;
		public static readonly BOCorePropertyId HasErrors;
		public static readonly BOCorePropertyId HolidayHours;
		public static readonly BOCorePropertyId Hours;
		public static readonly BOCorePropertyId HoursHeads;
		/// <summary>
		/// Registered under the two-letter text "ID", which is distinct from the separate field
		/// ResourceId further down. The two names differ as strings, so each gets its own entry in
		/// the set.
		/// </summary>
		public static readonly BOCorePropertyId ID;
		public static readonly BOCorePropertyId IgnoreCapitalized;
		public static readonly BOCorePropertyId IgnoreDomainEmailUrl;
		public static readonly BOCorePropertyId IgnoreMixedCase;
		public static readonly BOCorePropertyId IgnoreRepeated;
		public static readonly BOCorePropertyId IgnoreUppercase;
		public static readonly BOCorePropertyId IgnoreWordsWithNoAlphaChars;
		public static readonly BOCorePropertyId IgnoreWordsWithNumbers;
		public static readonly BOCorePropertyId ImportPath;
		public static readonly BOCorePropertyId IncludeFolderInformation;
		public static readonly BOCorePropertyId Index;
		public static readonly BOCorePropertyId InputMode;
		public static readonly BOCorePropertyId Interest;
		public static readonly BOCorePropertyId InventoryQty;
		public static readonly BOCorePropertyId IssuingOffice;
		public static readonly BOCorePropertyId JobName;
		public static readonly BOCorePropertyId JobDescription;
		public static readonly BOCorePropertyId Label;
		public static readonly BOCorePropertyId LaborCategory;
		public static readonly BOCorePropertyId LaborFee;
		public static readonly BOCorePropertyId LaborResDisplay;
		public static readonly BOCorePropertyId Land;
		public static readonly BOCorePropertyId LastChangePassword;
		public static readonly BOCorePropertyId LastLogin;
		public static readonly BOCorePropertyId LeadTime;
		public static readonly BOCorePropertyId LearningCurveType;
		public static readonly BOCorePropertyId LeftBrackets;
		public static readonly BOCorePropertyId Length;
		public static readonly BOCorePropertyId Level;
		public static readonly BOCorePropertyId LineItemField;
		public static readonly BOCorePropertyId LineItemValue;
		public static readonly BOCorePropertyId LinkFYFactor;
		public static readonly BOCorePropertyId LinkQty;
		public static readonly BOCorePropertyId LinkSpread;
		public static readonly BOCorePropertyId LinkTask;
		public static readonly BOCorePropertyId LockDate;
		public static readonly BOCorePropertyId LockProposalsInArchive;
		public static readonly BOCorePropertyId LogicalOperator;
		public static readonly BOCorePropertyId LoginName;
		public static readonly BOCorePropertyId LoginOptions;
		public static readonly BOCorePropertyId Logins;
		public static readonly BOCorePropertyId LoginType;
		public static readonly BOCorePropertyId LowestCost;
		public static readonly BOCorePropertyId MainAssembly;
		public static readonly BOCorePropertyId MainAssemblyName;
		public static readonly BOCorePropertyId MakeBuy;
		public static readonly BOCorePropertyId Manager;
		public static readonly BOCorePropertyId ManagementCostConsiderationsValue;
		public static readonly BOCorePropertyId ManagementCostConsiderationsWeighting;
		public static readonly BOCorePropertyId MaterialCostRuleSet;
		public static readonly BOCorePropertyId MaterialQtyDecimals;
		public static readonly BOCorePropertyId Mask;
		public static readonly BOCorePropertyId MatCostRule;
		public static readonly BOCorePropertyId MatCostSource;
		public static readonly BOCorePropertyId Material;
		public static readonly BOCorePropertyId MaterialDescription;
		public static readonly BOCorePropertyId MaterialAssignmentInputMode;
		public static readonly BOCorePropertyId MaterialLibrary;
		public static readonly BOCorePropertyId MaterialName;
		public static readonly BOCorePropertyId MaxLength;
		public static readonly BOCorePropertyId MaxMonthsSince;
		public static readonly BOCorePropertyId MfgStartQty;
		public static readonly BOCorePropertyId MfgYieldFactor;
		public static readonly BOCorePropertyId MfgYieldQty;
		public static readonly BOCorePropertyId MinBuyQty;
		public static readonly BOCorePropertyId MiscQtyFormula;
		public static readonly BOCorePropertyId ModificationDate;
		public static readonly BOCorePropertyId MostRecent;
		public static readonly BOCorePropertyId MultiCurrency;
		public static readonly BOCorePropertyId Multiple;
		public static readonly BOCorePropertyId Name;
		public static readonly BOCorePropertyId NewDirectCost;
		public static readonly BOCorePropertyId NewHours;
		public static readonly BOCorePropertyId NewPrice;
		public static readonly BOCorePropertyId NonProductiveHours;
		public static readonly BOCorePropertyId Notify;
		public static readonly BOCorePropertyId Number;
		public static readonly BOCorePropertyId NumericValue;
		public static readonly BOCorePropertyId OldDirectCost;
		public static readonly BOCorePropertyId OldHours;
		public static readonly BOCorePropertyId OldPrice;
		public static readonly BOCorePropertyId OfferorAddress;
		public static readonly BOCorePropertyId OfferorAddress2;
		public static readonly BOCorePropertyId OfferorCity;
		public static readonly BOCorePropertyId OfferorCountry;
		public static readonly BOCorePropertyId OfferorName;
		public static readonly BOCorePropertyId OfferorPOCEmail;
		public static readonly BOCorePropertyId OfferorPOCName;
		public static readonly BOCorePropertyId OfferorPOCPhone;
		public static readonly BOCorePropertyId OfferorPOCTitle;
		public static readonly BOCorePropertyId OfferorState;
		public static readonly BOCorePropertyId OfferorTitle;
		public static readonly BOCorePropertyId OfferorZip;
		public static readonly BOCorePropertyId Order;
		public static readonly BOCorePropertyId OtherHours;
		public static readonly BOCorePropertyId Override;
		public static readonly BOCorePropertyId Owner;
		public static readonly BOCorePropertyId Parent;
		public static readonly BOCorePropertyId ParentAutoGroup;
		public static readonly BOCorePropertyId ParentGroup;
		public static readonly BOCorePropertyId ParentFactor;
		public static readonly BOCorePropertyId ParentFolder;
		public static readonly BOCorePropertyId ParentTitle;
		public static readonly BOCorePropertyId PartNumber;
		public static readonly BOCorePropertyId Password;
		public static readonly BOCorePropertyId PasswordMinLength;
		public static readonly BOCorePropertyId PasswordMinLower;
		public static readonly BOCorePropertyId PasswordMinNumbers;
		public static readonly BOCorePropertyId PasswordMinSpecial;
		public static readonly BOCorePropertyId PasswordMinUpper;
		public static readonly BOCorePropertyId People;
		public static readonly BOCorePropertyId PeoplePerCar;
		public static readonly BOCorePropertyId Percentage;
		public static readonly BOCorePropertyId PerDiemFirstDay;
		public static readonly BOCorePropertyId PerDiemLastDay;
		public static readonly BOCorePropertyId PerDiemSingleDay;
		public static readonly BOCorePropertyId Period;
		public static readonly BOCorePropertyId PeriodUnit;
		public static readonly BOCorePropertyId Phone;
		public static readonly BOCorePropertyId Position;
		public static readonly BOCorePropertyId PricingDataIncluded;
		public static readonly BOCorePropertyId Process;
		public static readonly BOCorePropertyId Product;
		public static readonly BOCorePropertyId ProfitFee;
		public static readonly BOCorePropertyId ProfitType;
		public static readonly BOCorePropertyId ProgressPaymentRate;
		public static readonly BOCorePropertyId Project;
		public static readonly BOCorePropertyId PromptToAdd;
		public static readonly BOCorePropertyId Proposal;
		public static readonly BOCorePropertyId ProposalAccess;
		public static readonly BOCorePropertyId ProposalGrouping;
		public static readonly BOCorePropertyId ProposalQuantity;
		public static readonly BOCorePropertyId Protected;
		public static readonly BOCorePropertyId PrintBurRatesAndBases;
		public static readonly BOCorePropertyId PrpResourceField;
		public static readonly BOCorePropertyId PrpRights;
		public static readonly BOCorePropertyId PtoHours;
		public static readonly BOCorePropertyId Quantity;
		public static readonly BOCorePropertyId QuantityCommit;
		public static readonly BOCorePropertyId QuantityMatch;
		public static readonly BOCorePropertyId QuantityRangeFactor;
		public static readonly BOCorePropertyId Rate;
		public static readonly BOCorePropertyId Rate2;
		public static readonly BOCorePropertyId RateBand;
		public static readonly BOCorePropertyId RateCardTimescale;
		public static readonly BOCorePropertyId RateModifier;
		public static readonly BOCorePropertyId RateType;
		public static readonly BOCorePropertyId RegularReport;
		public static readonly BOCorePropertyId Remaining;
		public static readonly BOCorePropertyId Resource;
		public static readonly BOCorePropertyId ResourceAllocationMethod;
		public static readonly BOCorePropertyId ResourceAmount;
		public static readonly BOCorePropertyId ResourceBaseFilterItem;
		public static readonly BOCorePropertyId ResourceBaseResource;
		public static readonly BOCorePropertyId ResourceClass;
		public static readonly BOCorePropertyId ResourceDecimals;
		public static readonly BOCorePropertyId ResourceDescription;
		public static readonly BOCorePropertyId ResourceField;
		public static readonly BOCorePropertyId ResourceGroup;
		public static readonly BOCorePropertyId ResourceId;
		public static readonly BOCorePropertyId ResourceIdType;
		public static readonly BOCorePropertyId ResourceName;
		public static readonly BOCorePropertyId ResourcePeriod;
		public static readonly BOCorePropertyId ResourceSet;
		public static readonly BOCorePropertyId ResourceSetTable;
		public static readonly BOCorePropertyId ResourceType;
		public static readonly BOCorePropertyId ResourceTypeCost;
		public static readonly BOCorePropertyId Result;
		public static readonly BOCorePropertyId RequestPassword;
		public static readonly BOCorePropertyId Required;
		public static readonly BOCorePropertyId RequireSignature;
		public static readonly BOCorePropertyId RFQ;
		public static readonly BOCorePropertyId Revision;
		public static readonly BOCorePropertyId Reviewer;
		public static readonly BOCorePropertyId RightBrackets;
		public static readonly BOCorePropertyId Role;
		public static readonly BOCorePropertyId RowNumber;
		public static readonly BOCorePropertyId RptHeadLines;
		public static readonly BOCorePropertyId RptCompHeadLines;
		public static readonly BOCorePropertyId RptFootLines;
		public static readonly BOCorePropertyId RuleName;
		public static readonly BOCorePropertyId RuleNameType;
		public static readonly BOCorePropertyId Size;
		public static readonly BOCorePropertyId SmallBusinessCode;
		public static readonly BOCorePropertyId ScheduledRate;
		public static readonly BOCorePropertyId ScheduledRateBaseDate;
		public static readonly BOCorePropertyId ScheduledRateTable;
		public static readonly BOCorePropertyId ScheduledRateDecimals;
		public static readonly BOCorePropertyId ScheduledRateDisplayDecimals;
		public static readonly BOCorePropertyId Settings;
		public static readonly BOCorePropertyId ShowSplashWindow;
		public static readonly BOCorePropertyId ShowQtyRangeInCostSource;
		public static readonly BOCorePropertyId Skip;
		public static readonly BOCorePropertyId Slope;
		public static readonly BOCorePropertyId Solicitation;
		public static readonly BOCorePropertyId Source;
		public static readonly BOCorePropertyId SourceItem;
		public static readonly BOCorePropertyId SourcePriority;
		public static readonly BOCorePropertyId SourceStatus;
		public static readonly BOCorePropertyId SourceType;
		public static readonly BOCorePropertyId SortType;
		public static readonly BOCorePropertyId SortType_ParentTitle;
		public static readonly BOCorePropertyId SOWTemplate;
		public static readonly BOCorePropertyId SOWText;
		public static readonly BOCorePropertyId SpreadAmount;
		public static readonly BOCorePropertyId SpreadAmount_DiscreteStartDate;
		public static readonly BOCorePropertyId SpreadCode;
		public static readonly BOCorePropertyId SpreadEndDate;
		public static readonly BOCorePropertyId SpreadEndDate_Period;
		public static readonly BOCorePropertyId SpreadInformation;
		public static readonly BOCorePropertyId SpreadMethod;
		public static readonly BOCorePropertyId SpreadStartDate;
		public static readonly BOCorePropertyId SpreadStartDate_Period;
		public static readonly BOCorePropertyId StartDate;
		public static readonly BOCorePropertyId StartDateComposite;
		public static readonly BOCorePropertyId StartDateEscalation;
		public static readonly BOCorePropertyId StartingUnit;
		public static readonly BOCorePropertyId StartRefUnit;
		public static readonly BOCorePropertyId StartTime;
		public static readonly BOCorePropertyId StartYear;
		public static readonly BOCorePropertyId State;
		public static readonly BOCorePropertyId Step;
		/// <summary>
		/// These three fields are declared among the S names, yet they register exactly as the
		/// others do. The registration loop walks whatever GetFields returns and ignores
		/// declaration position.
		/// </summary>
		public static readonly BOCorePropertyId Activity;
		public static readonly BOCorePropertyId ActivitiesLimitToLabor;
		public static readonly BOCorePropertyId ApplyTaskSecurity;
		public static readonly BOCorePropertyId SummaryField;
		public static readonly BOCorePropertyId SummaryFieldID;
		public static readonly BOCorePropertyId Symbol;
		public static readonly BOCorePropertyId Table;
		public static readonly BOCorePropertyId Table_Title;
		public static readonly BOCorePropertyId TableDescription;
		public static readonly BOCorePropertyId TargetFactor;
		public static readonly BOCorePropertyId TargetPrice;
		public static readonly BOCorePropertyId Task;
		public static readonly BOCorePropertyId TaskField;
		public static readonly BOCorePropertyId TaskIdLabel;
		public static readonly BOCorePropertyId TaskIdSortType;
		public static readonly BOCorePropertyId TaskIdMaxLength;
		public static readonly BOCorePropertyId TaskIdType;
		public static readonly BOCorePropertyId TaskDescription;
		public static readonly BOCorePropertyId TaskEndDate;
		public static readonly BOCorePropertyId TaskName;
		public static readonly BOCorePropertyId TaskSelection;
		public static readonly BOCorePropertyId TaskStartDate;
		public static readonly BOCorePropertyId TaskType;
		public static readonly BOCorePropertyId TeamLeader;
		public static readonly BOCorePropertyId TechnicalConsiderationsValue;
		public static readonly BOCorePropertyId TechnicalConsiderationsWeighting;
		public static readonly BOCorePropertyId Terms;
		public static readonly BOCorePropertyId Text;
		public static readonly BOCorePropertyId TextTemplate;
		public static readonly BOCorePropertyId TextValue;
		public static readonly BOCorePropertyId Timescale;
		public static readonly BOCorePropertyId Title;
		public static readonly BOCorePropertyId TitleDescription;
		public static readonly BOCorePropertyId TitleElement;
		public static readonly BOCorePropertyId TitleTable;
		public static readonly BOCorePropertyId ToCategory;
		public static readonly BOCorePropertyId ToDate;
		public static readonly BOCorePropertyId ToOvrd;
		public static readonly BOCorePropertyId ToQty;
		public static readonly BOCorePropertyId TotalCAS;
		public static readonly BOCorePropertyId TotalCost;
		public static readonly BOCorePropertyId TotalFee;
		public static readonly BOCorePropertyId TotalGA;
		public static readonly BOCorePropertyId TotalHours;
		public static readonly BOCorePropertyId TotalMfgStartQty;
		public static readonly BOCorePropertyId TotalOverhead;
		public static readonly BOCorePropertyId TotalPrice;
		public static readonly BOCorePropertyId TotalYears;
		public static readonly BOCorePropertyId TPEBestCaseBandRateTable;
		public static readonly BOCorePropertyId TPEBestCaseBurdenRateTable;
		public static readonly BOCorePropertyId TPEBestCaseDirectRateTable;
		public static readonly BOCorePropertyId TPEWorstCaseBandRateTable;
		public static readonly BOCorePropertyId TPEWorstCaseBurdenRateTable;
		public static readonly BOCorePropertyId TPEWorstCaseDirectRateTable;
		public static readonly BOCorePropertyId TrackingStatus;
		public static readonly BOCorePropertyId Travel;
		public static readonly BOCorePropertyId TravelRateTable;
		public static readonly BOCorePropertyId Destination;
		public static readonly BOCorePropertyId Trips;
		public static readonly BOCorePropertyId TripCost;
		/// <summary>
		/// This field is named Type, but the static constructor's local declaration "Type type" is
		/// a type position, so it still means System.Type. An expression such as Type.GetType(...)
		/// written in this class would instead bind to this field.
		/// </summary>
		public static readonly BOCorePropertyId Type;
		public static readonly BOCorePropertyId Unit;
		public static readonly BOCorePropertyId UnitCost;
		public static readonly BOCorePropertyId UnitListCost;
		public static readonly BOCorePropertyId UnitOfMeasure;
		public static readonly BOCorePropertyId UnitPrice;
		public static readonly BOCorePropertyId UnitQty;
		public static readonly BOCorePropertyId Units;
		public static readonly BOCorePropertyId UpgradeQty;
		public static readonly BOCorePropertyId UseMultiCurrency;
		public static readonly BOCorePropertyId UseBidCurrency;
		public static readonly BOCorePropertyId User;
		public static readonly BOCorePropertyId UserDescription;
		public static readonly BOCorePropertyId UserName;
		public static readonly BOCorePropertyId UserField;
		public static readonly BOCorePropertyId Validate;
		public static readonly BOCorePropertyId Value;
		public static readonly BOCorePropertyId Vendor;
		public static readonly BOCorePropertyId VendorLibrary;
		public static readonly BOCorePropertyId VendorLocation;
		public static readonly BOCorePropertyId VendorStatus;
		/// <summary>
		/// Shadows System.Version in expression context inside this class, in the same way that
		/// Action, Assembly, DateTime and Type do above.
		/// </summary>
		public static readonly BOCorePropertyId Version;
		public static readonly BOCorePropertyId VolumeFactor;
		public static readonly BOCorePropertyId Weight;
		public static readonly BOCorePropertyId WorkflowDueDate;
		public static readonly BOCorePropertyId WorkflowStatus;
		public static readonly BOCorePropertyId WorkflowStep;
		public static readonly BOCorePropertyId WorkSchedule;
		public static readonly BOCorePropertyId WorkScheduleTable;
		public static readonly BOCorePropertyId WorksheetAccountingCalendar;
		public static readonly BOCorePropertyId WorksheetBurdenCap;
		public static readonly BOCorePropertyId WorksheetBurdenRate;
		public static readonly BOCorePropertyId WorksheetBurdenRateExpected;
		public static readonly BOCorePropertyId WorksheetCapFactor;
		public static readonly BOCorePropertyId WorksheetDirectRate;
		public static readonly BOCorePropertyId WorksheetDirectRateExpected;
		public static readonly BOCorePropertyId WorksheetExchangeRate;
		public static readonly BOCorePropertyId WorksheetFormula;
		public static readonly BOCorePropertyId WorksheetFormulaSplit;
		public static readonly BOCorePropertyId WorksheetGroupFactor;
		public static readonly BOCorePropertyId WorksheetMaterial;
		public static readonly BOCorePropertyId WorksheetPricing;
		public static readonly BOCorePropertyId WorksheetPricingBase;
		public static readonly BOCorePropertyId WorksheetPricingBestCase;
		public static readonly BOCorePropertyId WorksheetPricingExpected;
		public static readonly BOCorePropertyId WorksheetPricingWorstCase;
		public static readonly BOCorePropertyId WorksheetRateBand;
		public static readonly BOCorePropertyId WorksheetRateCard;
		public static readonly BOCorePropertyId WorksheetResourceAllocation;
		public static readonly BOCorePropertyId WorksheetResourceAllocationBase;
		public static readonly BOCorePropertyId WorksheetResourceGroup;
		public static readonly BOCorePropertyId WorksheetResourceGroupBase;
		public static readonly BOCorePropertyId WorksheetScheduledRate;
		public static readonly BOCorePropertyId WorksheetTPEFactors;
		public static readonly BOCorePropertyId WorksheetTravel;
		public static readonly BOCorePropertyId WorksheetTravelRate;
		public static readonly BOCorePropertyId WorksheetWorkSchedule;
		public static readonly BOCorePropertyId WorstCaseComment;
		public static readonly BOCorePropertyId WorstCaseFactor;
		public static readonly BOCorePropertyId Year;
		/// <summary>
		/// This is the last id field. Any public static field added after it, or anywhere in the
		/// class, is registered the same way, as long as its declared type is exactly
		/// BOCorePropertyId.
		/// </summary>
		public static readonly BOCorePropertyId Zip;

		/// <summary>
		/// Name index shared by FromName and IsDefined. It is created and filled only in the static
		/// constructor, and read afterwards. It is private and typed as a KeyedSet, so the
		/// reflection scan passes over it. GetFields is asked only for public fields, and the type
		/// check would also reject it.
		/// </summary>
		private static KeyedSet<string, BOCorePropertyId> items;

		/// <summary>
		/// Returns the id whose key matches name, as derived by NameExtractor. For example,
		/// FromName("Amount") yields the id that the constructor built for the Amount field and
		/// also stored there. Calling this triggers the static constructor if it has not yet run,
		/// so the set is always filled before the lookup.
		/// </summary>
		public static BOCorePropertyId FromName(string name)
		{
			// This is a direct indexer lookup with no check of its own. Callers that hold a name
			// which may not belong to any field can test it with IsDefined before calling this.
			return items[name];
		}

		/// <summary>
		/// Reports whether name is a key in the index, meaning whether some public static
		/// BOCorePropertyId field produced an id whose Name equals it. For example,
		/// IsDefined("Zip") is true because of the Zip field, while text matching no field name
		/// gives false.
		/// </summary>
		public static bool IsDefined(string name)
		{
			// This checks key membership in the same set that FromName indexes, so a true result
			// here means FromName with the same text will find an entry.
			return items.Contains(name);
		}

		/// <summary>
		/// Runs once, before the first use of any static member, and does all registration. The set
		/// must exist before the loop adds to it, and each field is assigned in the same pass in
		/// which its id is added. If anything in here throws, the type fails to initialize, and
		/// every later access to PropertyIds throws TypeInitializationException.
		/// </summary>
		static PropertyIds()
		{
			// The mapper tells the set how to derive a string key from each id. That derived key
			// is what FromName and IsDefined match against.
			items = new KeyedSet<string, BOCorePropertyId>(new NameExtractor());

			// Only public static fields are returned, so the private items field is excluded.
			// GetFields does not promise declaration order, which is one reason nothing here
			// depends on the position of a field.
			FieldInfo[] fields = typeof(PropertyIds).GetFields(BindingFlags.Public | BindingFlags.Static);

			// This is the exact type a field must have to be registered; it is compared with ==
			// below. In this declaration Type means System.Type, not the field of the same name.
			Type type = typeof(BOCorePropertyId);

			// Each matching field yields one id. Field names within a class are unique in C#, so
			// every id is built from a different name.
			foreach(FieldInfo field in fields)
			{
				// This is an exact type match. A public static field whose declared type differs,
				// even a subtype or an interface, is skipped and stays unassigned.
				if (field.FieldType == type)
				{
					// add property to list
					BOCorePropertyId item = new BOCorePropertyId(field.Name);

					// The id joins the index before the field is set, so the set and the fields
					// are filled together, one field per pass.
					items.Add(item);
					// The target is null because the field is static. This call is how each
					// readonly field gets its value, since none of them has an initializer. From
					// here on, reading PropertyIds.Name and calling FromName("Name") both yield
					// the id built for the Name field.
					field.SetValue(null, item);
				}
			}

			// Runs after the loop has added every id, and no code shown here adds to the set
			// afterwards.
			items.TrimToSize();
		}

		/// <summary>
		/// Key selector handed to the KeyedSet. It maps each id to the string used for lookups,
		/// which lets the set be indexed by text rather than by id.
		/// </summary>
		class NameExtractor : VALNOTEC.Core.IMapper<BOCorePropertyId, string>
		{
			/// <summary>
			/// Gives the key for source. For ids registered by the constructor, this is the Name of
			/// an id built from the field name, for example the one built from "TotalPrice".
			/// </summary>
			public string Map(BOCorePropertyId source)
			{
				// The key is whatever Name returns. Keys compare by that value alone, so FromName
				// finds an id by exactly that text.
				return source.Name;
			}
		}
	}
}
