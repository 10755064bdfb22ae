/*
 * Wraps a settings XML tree so it can be stored as one string and gives typed access to parts of
 * it. The base class holds a single XmlElement rooted at Settings. The Settings string property
 * serializes that element on read and reparses it on write, so the string is the stored form and
 * the element is the working form. RptHeaders and WorksheetNames are views built over such an
 * element: they read through XPath or XMLData, fall back to built-in defaults when a node is
 * absent, and write into that element directly. Defaults and Names are constant tables holding the
 * fallback values and the element and value names for each settings group.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using VALNOTEC.ProPricer.Configuration;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.General;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    /// <summary>
    /// Abstract base for entities that carry settings XML. Every instance starts with an empty
    /// Settings root, so the settings field is non-null once construction finishes.
    /// </summary>
    [Serializable]
    public abstract class CoreSystemSettingsData : CoreEntityData
    {
        /// <summary>
        /// The parsed settings tree that subclasses and the nested views work on. It is excluded
        /// from serialization and marked DataColumn(false); the data-column form of this tree is
        /// the Settings string property.
        /// </summary>
        [NonSerialized]
        [DataColumn(false)]
        protected XmlElement settings;

        /// <summary>
        /// String form of the settings tree, marked as a data column stored as a Clob. It is hidden
        /// from debugger variable windows, where each display would serialize the whole tree.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        [DataColumn(true)]
        [Clob]
        internal string Settings
        {
            // Produces a new string on every read, with nothing cached, so edits made through the
            // nested views appear on the next read.
            get
            {
                return GetXml();
            }
            // Replaces the element rather than editing it. A view such as RptHeaders or
            // WorksheetNames built over the old element keeps that old element and no longer
            // reflects this object's settings.
            set
            {
                SetXml(value);
            }
        }

        /// <summary>
        /// Starts from an empty Settings root so every getter and view has an element to query
        /// before any stored text is loaded.
        /// </summary>
        internal CoreSystemSettingsData()
        {
            this.SetXml(null);
        }

        /// <summary>
        /// Parses the given text into the settings tree. Null or empty text, as judged by
        /// TextUtils.IsNullOrEmpty, yields the empty root &lt;Settings/&gt; instead, so assigning
        /// an empty string resets every setting.
        /// </summary>
        private void SetXml(string xml = null)
        {
            // The cast requires XMLData.FromXml to return an XmlElement. If it returns another
            // node type, the cast throws InvalidCastException before the assignment, and the
            // existing tree stays in place.
            settings = (XmlElement)XMLData.FromXml(!VALNOTEC.Core.TextUtils.IsNullOrEmpty(xml) ? xml : "<Settings/>");
        }

        private string GetXml()
        {
            return XMLData.ToXml(settings);
        }

        /// <summary>
        /// View over the report title lines kept under Reports/Titles. Each instance serves either
        /// normal or comparison reports. The indexer reads and writes the Value attribute of the
        /// matching Title element, and returns a built-in default for any line that has no stored
        /// Title.
        /// </summary>
        public sealed class RptHeaders
        {
            /// <summary>
            /// Variable forms of the header fields. The static constructor builds each one by
            /// passing the localized text through MacroProcessor.GetDelimitedText, and the default
            /// header lines are composed from these.
            /// </summary>
            public static readonly string CompanyNameVariable;
            public static readonly string ReportNameVariable;
            public static readonly string ProposalVariable;
            public static readonly string ComparisonProposalVariable;

            /// <summary>
            /// Plain localized texts, read from the MiscTexts entries named Text_ followed by the
            /// key.
            /// </summary>
            public static readonly string CompanyNameText;
            public static readonly string ReportNameText;
            public static readonly string ProposalText;
            public static readonly string ComparisonProposalText;
            public static readonly string SampleReportText;
            /// <summary>
            /// Unlike the other Variable fields, these two hold the raw text of their MiscTexts
            /// entries, read through GetText without delimiting.
            /// </summary>
            public static readonly string PP8CompanyNameVariable;
            public static readonly string PP8ReportNameVariable;

            /// <summary>
            /// The number of header lines, the length of both default arrays.
            /// </summary>
            public const int Length = 4;

            private static readonly string[] defaults;
            private static readonly string[] comparisonDefaults;

            /// <summary>
            /// Holds a reference to the element passed in, not a copy, so setter writes land in
            /// that element.
            /// </summary>
            private readonly XmlElement settings;
            /// <summary>
            /// Selects which Title set this view touches. True means Title elements with
            /// ReportType='Comparison' and the comparisonDefaults array; false means Title elements
            /// without any ReportType attribute and the defaults array.
            /// </summary>
            private readonly bool comparisonHeaders;


            /// <summary>
            /// Returns the shared static array itself. Assigning to an element of the returned
            /// array changes the fallback that every RptHeaders instance reads and that the indexer
            /// setter compares against.
            /// </summary>
            public static string[] Defaults
            {
                get
                {
                    return defaults;
                }
            }

            /// <summary>
            /// Shared in the same way as Defaults. This is the array a comparison view compares
            /// against when it decides to remove a stored line.
            /// </summary>
            public static string[] ComparisonDefaults
            {
                get
                {
                    return comparisonDefaults;
                }
            }

            /// <summary>
            /// Runs once, before first use of RptHeaders. The Variable fields are assigned before
            /// the arrays because the default lines are built from them. If any MiscTexts lookup
            /// here throws, later accesses to the type raise TypeInitializationException.
            /// </summary>
            static RptHeaders()
            {
                RptHeaders.CompanyNameVariable = GetVariable("CompanyName");
                RptHeaders.ReportNameVariable = GetVariable("ReportName");
                RptHeaders.ProposalVariable = GetVariable("Proposal");
                RptHeaders.ComparisonProposalVariable = GetVariable("ComparisonProposal");

                RptHeaders.CompanyNameText = GetText("CompanyName");
                RptHeaders.ReportNameText = GetText("ReportName");
                RptHeaders.ProposalText = GetText("Proposal");
                RptHeaders.ComparisonProposalText = GetText("ComparisonProposal");
                RptHeaders.SampleReportText = GetText("SampleReport");
                RptHeaders.PP8CompanyNameVariable = GetText("PP8CompanyNameVariable");
                RptHeaders.PP8ReportNameVariable = GetText("PP8ReportNameVariable");

                defaults = new string[4];
                defaults[0] = RptHeaders.CompanyNameVariable;
                defaults[1] = string.Format("{0} {1}", RptHeaders.ReportNameVariable, GetText("Report"));
                defaults[2] = string.Empty;
                defaults[3] = string.Empty;

                comparisonDefaults = new string[4];
                comparisonDefaults[0] = RptHeaders.CompanyNameVariable;
                comparisonDefaults[1] = string.Format("{0} {1}", RptHeaders.ReportNameVariable, GetText("Report"));
                comparisonDefaults[2] = string.Format("{0} vs. {1}", RptHeaders.ProposalVariable, RptHeaders.ComparisonProposalVariable);
                comparisonDefaults[3] = string.Empty;
            }

            /// <summary>
            /// The element must not be null, since every indexer access queries it.
            /// </summary>
            public RptHeaders(XmlElement settings, bool comparisonHeaders)
            {
                this.settings = settings;
                this.comparisonHeaders = comparisonHeaders;
            }

            public string this[int index]
            {
                get
                {
                    // For a comparison view and index 2, the path is
                    // Reports/Titles/Title[@ReportType='Comparison' and @Line = '…']/@Value. The
                    // quotes hold the value 3 as formatted by XMLUtils.Format, and the path is
                    // evaluated relative to the settings element.
                    XmlAttribute a = (XmlAttribute)settings.SelectSingleNode("Reports/Titles/Title" + RptHeaderCriteria(index) + "/@Value");
                    // A missing attribute falls back to the default line. For an index outside 0
                    // to 3 with no stored Title, indexing the array throws
                    // IndexOutOfRangeException. A stored empty Value is returned as empty, not
                    // replaced by the default.
                    return a == null ? (comparisonHeaders ? comparisonDefaults : defaults)[index] : a.Value;
                }
                set
                {
                    // Writing the default removes the stored line instead of storing a copy, so
                    // the getter falls back and later changes to the default array still apply.
                    // This array access happens before any XML change, so an out-of-range index
                    // throws with the tree untouched. The comparison is ordinal string equality.
                    if (value == (comparisonHeaders ? comparisonDefaults : defaults)[index])
                    {
                        // If no Title matches, SelectSingleNode yields null, and that null is what
                        // XMLUtils.DropEmptyPath receives.
                        VALNOTEC.ProPricer.General.XMLUtils.DropEmptyPath(settings.SelectSingleNode("Reports/Titles/Title" + RptHeaderCriteria(index)));
                    }
                    else
                    {
                        // Obtains the Reports/Titles container through
                        // XMLUtils.GetOrCreateElement, so a new Title has a parent even in a tree
                        // that started as an empty Settings root.
                        XmlElement element = VALNOTEC.ProPricer.General.XMLUtils.GetOrCreateElement(settings, "Reports/Titles");
                        // Uses the same criteria as the getter, so an existing line is updated in
                        // place rather than duplicated.
                        XmlElement element2 = (XmlElement)element.SelectSingleNode("Title" + RptHeaderCriteria(index));
                        if (element2 == null)
                        {
                            // Created from the container's owner document, because
                            // XmlNode.AppendChild rejects a node created by a different
                            // XmlDocument.
                            element2 = element.OwnerDocument.CreateElement("Title");
                            // Line is written with the same XMLUtils.Format call that
                            // RptHeaderCriteria uses, so the stored text matches what the lookup
                            // compares against.
                            element2.SetAttribute("Line", VALNOTEC.ProPricer.General.XMLUtils.Format((int?)(index + 1)));
                            // ReportType is written only for comparison lines. Normal lines must
                            // lack it entirely, because the normal criteria test not(@ReportType).
                            if (comparisonHeaders)
                            {
                                element2.SetAttribute("ReportType", "Comparison");
                            }
                            element.AppendChild(element2);
                        }
                        // Overwrites any previous Value and leaves other attributes on an existing
                        // Title as they are.
                        element2.SetAttribute("Value", value);
                    }
                }
            }

            private string RptHeaderCriteria(int index)
            {
                string text = "@ReportType";
                if (comparisonHeaders)
                {
                    text += "='Comparison'";
                }
                else
                {
                    // Any ReportType value at all, not only Comparison, excludes a Title from the
                    // normal set.
                    text = "not(" + text + ")";
                }
                // The quotes make the XPath test a string comparison, so the stored Line attribute
                // must match XMLUtils.Format's output exactly.
                return "[" + text + " and @Line = '" + VALNOTEC.ProPricer.General.XMLUtils.Format((int?)(index + 1)) + "']";
            }

            /// <summary>
            /// Looks up the MiscTexts entry Text_&lt;key&gt; and returns its Value. It supplies
            /// both the plain texts and the input to GetVariable.
            /// </summary>
            private static string GetText(string key)
            {
                return MiscTexts.GetEntry(string.Format("Text_{0}", key)).Value;
            }

            /// <summary>
            /// Derives a variable from the same entry as its text, so the two stay in step; for
            /// example, CompanyNameVariable is the delimited form of CompanyNameText.
            /// </summary>
            private static string GetVariable(string key)
            {
                return VALNOTEC.ProPricer.General.MacroProcessor.GetDelimitedText(GetText(key));
            }
        }

        /// <summary>
        /// View over the worksheet names stored under Reports/SheetNames. Each property reads
        /// through XMLData.ReadStringValue with a literal default and writes through
        /// XMLData.WriteValue with that same default. The keys match Names.Reports.SheetNames and
        /// the defaults match Defaults.Reports.SheetNames, but both are literals here, so editing
        /// those tables does not change this class.
        /// </summary>
        internal sealed class WorksheetNames
        {
            /// <summary>
            /// Holds the element passed in by reference. Writes modify that element, and if the
            /// owner's tree is later replaced, this view keeps the old one.
            /// </summary>
            private XmlElement settings;

            internal WorksheetNames(XmlElement settings)
            {
                this.settings = settings;
            }

            /// <summary>
            /// Every property follows this pattern of path, key, value and default. Getter and
            /// setter must keep the same key and default, or a value written by one is read back
            /// differently by the other.
            /// </summary>
            internal string RateBands
            {
                get
                {
                    return XMLData.ReadStringValue(settings, "Reports/SheetNames", "RateBands", "Rate Bands");
                }
                set
                {
                    XMLData.WriteValue(settings, "Reports/SheetNames", "RateBands", value, "Rate Bands");
                }
            }

            internal string DirectRates
            {
                get
                {
                    return XMLData.ReadStringValue(settings, "Reports/SheetNames", "DirectRates", "Direct Rates");
                }
                set
                {
                    XMLData.WriteValue(settings, "Reports/SheetNames", "DirectRates", value, "Direct Rates");
                }
            }

            internal string DirectRatesExpected
            {
                get
                {
                    return XMLData.ReadStringValue(settings, "Reports/SheetNames", "DirectRatesExpected", "Direct Rates Expected");
                }
                set
                {
                    XMLData.WriteValue(settings, "Reports/SheetNames", "DirectRatesExpected", value, "Direct Rates Expected");
                }
            }

            /// <summary>
            /// Stored under the key BurdenRates, with Indirect Rates as the default name. The
            /// stored key, not the default, decides which value is found, so changing the default
            /// text does not move stored data.
            /// </summary>
            internal string BurdenRates
            {
                get
                {
                    return XMLData.ReadStringValue(settings, "Reports/SheetNames", "BurdenRates", "Indirect Rates");
                }
                set
                {
                    XMLData.WriteValue(settings, "Reports/SheetNames", "BurdenRates", value, "Indirect Rates");
                }
            }

            internal string BurdenRatesExpected
            {
                get
                {
                    return XMLData.ReadStringValue(settings, "Reports/SheetNames", "BurdenRatesExpected", "Indirect Rates Expected");
                }
                set
                {
                    XMLData.WriteValue(settings, "Reports/SheetNames", "BurdenRatesExpected", value, "Indirect Rates Expected");
                }
            }

            internal string ExchangeRates
            {
                get
                {
                    return XMLData.ReadStringValue(settings, "Reports/SheetNames", "ExchangeRates", "Exchange Rates");
                }
                set
                {
                    XMLData.WriteValue(settings, "Reports/SheetNames", "ExchangeRates", value, "Exchange Rates");
                }
            }

            internal string ScheduledRates
            {
                get
                {
                    return XMLData.ReadStringValue(settings, "Reports/SheetNames", "ScheduledRates", "Scheduled Rates");
                }
                set
                {
                    XMLData.WriteValue(settings, "Reports/SheetNames", "ScheduledRates", value, "Scheduled Rates");
                }
            }

            internal string RateCard
            {
                get
                {
                    return XMLData.ReadStringValue(settings, "Reports/SheetNames", "RateCard", "Rate Card");
                }
                set
                {
                    XMLData.WriteValue(settings, "Reports/SheetNames", "RateCard", value, "Rate Card");
                }
            }

            internal string AccountingCalendar
            {
                get
                {
                    return XMLData.ReadStringValue(settings, "Reports/SheetNames", "AccountingCalendar", "Accounting Calendars");
                }
                set
                {
                    XMLData.WriteValue(settings, "Reports/SheetNames", "AccountingCalendar", value, "Accounting Calendars");
                }
            }

            internal string WorkSchedule
            {
                get
                {
                    return XMLData.ReadStringValue(settings, "Reports/SheetNames", "WorkSchedule", "Work Schedules");
                }
                set
                {
                    XMLData.WriteValue(settings, "Reports/SheetNames", "WorkSchedule", value, "Work Schedules");
                }
            }

            internal string BurdenCap
            {
                get
                {
                    return XMLData.ReadStringValue(settings, "Reports/SheetNames", "BurdenCap", "Indirect Caps");
                }
                set
                {
                    XMLData.WriteValue(settings, "Reports/SheetNames", "BurdenCap", value, "Indirect Caps");
                }
            }

            internal string CapFactor
            {
                get
                {
                    return XMLData.ReadStringValue(settings, "Reports/SheetNames", "CapFactor", "Cap Factors");
                }
                set
                {
                    XMLData.WriteValue(settings, "Reports/SheetNames", "CapFactor", value, "Cap Factors");
                }
            }

            internal string Formula
            {
                get
                {
                    return XMLData.ReadStringValue(settings, "Reports/SheetNames", "Formula", "Formula");
                }
                set
                {
                    XMLData.WriteValue(settings, "Reports/SheetNames", "Formula", value, "Formula");
                }
            }

            internal string TravelRates
            {
                get
                {
                    return XMLData.ReadStringValue(settings, "Reports/SheetNames", "TravelRates", "Travel Rates");
                }
                set
                {
                    XMLData.WriteValue(settings, "Reports/SheetNames", "TravelRates", value, "Travel Rates");
                }
            }

            internal string Travel
            {
                get
                {
                    return XMLData.ReadStringValue(settings, "Reports/SheetNames", "Travel", "Travel");
                }
                set
                {
                    XMLData.WriteValue(settings, "Reports/SheetNames", "Travel", value, "Travel");
                }
            }

            internal string Material {
                get
                {
                    return XMLData.ReadStringValue(settings, "Reports/SheetNames", "Material", "Material");
                }
                set
                {
                    XMLData.WriteValue(settings, "Reports/SheetNames", "Material", value, "Material");
                }
            }

            /// <summary>
            /// The key GroupFactors defaults to CER Factors, and ResourceGroups below defaults to
            /// CERs.
            /// </summary>
            internal string GroupFactors
            {
                get
                {
                    return XMLData.ReadStringValue(settings, "Reports/SheetNames", "GroupFactors", "CER Factors");
                }
                set
                {
                    XMLData.WriteValue(settings, "Reports/SheetNames", "GroupFactors", value, "CER Factors");
                }
            }

            internal string ResourceGroups
            {
                get
                {
                    return XMLData.ReadStringValue(settings, "Reports/SheetNames", "ResourceGroups", "CERs");
                }
                set
                {
                    XMLData.WriteValue(settings, "Reports/SheetNames", "ResourceGroups", value, "CERs");
                }
            }

            internal string ResourceGroupBase
            {
                get
                {
                    return XMLData.ReadStringValue(settings, "Reports/SheetNames", "ResourceGroupBase", "CER Base");
                }
                set
                {
                    XMLData.WriteValue(settings, "Reports/SheetNames", "ResourceGroupBase", value, "CER Base");
                }
            }

            internal string ResourceAllocations
            {
                get
                {
                    return XMLData.ReadStringValue(settings, "Reports/SheetNames", "ResourceAllocations", "Allocations");
                }
                set
                {
                    XMLData.WriteValue(settings, "Reports/SheetNames", "ResourceAllocations", value, "Allocations");
                }
            }

            internal string ResourceAllocationBase
            {
                get
                {
                    return XMLData.ReadStringValue(settings, "Reports/SheetNames", "ResourceAllocationBase", "Allocation Base");
                }
                set
                {
                    XMLData.WriteValue(settings, "Reports/SheetNames", "ResourceAllocationBase", value, "Allocation Base");
                }
            }

            /// <summary>
            /// The key here is Pricing, not PricingSheet. The pricing properties below likewise use
            /// PricingBase, PricingBestCase, PricingWorstCase and PricingExpected as keys.
            /// </summary>
            internal string PricingSheet
            {
                get
                {
                    return XMLData.ReadStringValue(settings, "Reports/SheetNames", "Pricing", "P");
                }
                set
                {
                    XMLData.WriteValue(settings, "Reports/SheetNames", "Pricing", value, "P");
                }
            }

            internal string PricingSheetBase
            {
                get
                {
                    return XMLData.ReadStringValue(settings, "Reports/SheetNames", "PricingBase", "P Base");
                }
                set
                {
                    XMLData.WriteValue(settings, "Reports/SheetNames", "PricingBase", value, "P Base");
                }
            }

            internal string TPEFactors
            {
                get
                {
                    return XMLData.ReadStringValue(settings, "Reports/SheetNames", "TPEFactors", "TPE Factors");
                }
                set
                {
                    XMLData.WriteValue(settings, "Reports/SheetNames", "TPEFactors", value, "TPE Factors");
                }
            }

            internal string PricingSheetBestCase
            {
                get
                {
                    return XMLData.ReadStringValue(settings, "Reports/SheetNames", "PricingBestCase", "P Best");
                }
                set
                {
                    XMLData.WriteValue(settings, "Reports/SheetNames", "PricingBestCase", value, "P Best");
                }
            }

            internal string PricingSheetWorstCase
            {
                get
                {
                    return XMLData.ReadStringValue(settings, "Reports/SheetNames", "PricingWorstCase", "P Worst");
                }
                set
                {
                    XMLData.WriteValue(settings, "Reports/SheetNames", "PricingWorstCase", value, "P Worst");
                }
            }

            internal string PricingSheetExpected
            {
                get
                {
                    return XMLData.ReadStringValue(settings, "Reports/SheetNames", "PricingExpected", "P Expected");
                }
                set
                {
                    XMLData.WriteValue(settings, "Reports/SheetNames", "PricingExpected", value, "P Expected");
                }
            }

            /// <summary>
            /// Key FormulaSplit, with the short default F, like the P defaults of the pricing
            /// sheets.
            /// </summary>
            internal string FormulaSplit
            {
                get
                {
                    return XMLData.ReadStringValue(settings, "Reports/SheetNames", "FormulaSplit", "F");
                }
                set
                {
                    XMLData.WriteValue(settings, "Reports/SheetNames", "FormulaSplit", value, "F");
                }
            }
        }

        /// <summary>
        /// Fallback values for the settings groups, with nested classes mirroring the group classes
        /// in Names. Within Defaults the bare name System refers to the nested System class below,
        /// so a framework type reached through the System namespace here needs the global:: prefix.
        /// </summary>
        internal static class Defaults
        {
            public static class General
            {
                public const string ASCIIDelimiter = ",";
                public const byte DirectRateDecimals = 2;
                public const byte ScheduledRateDecimals = 2;
                public const byte ScheduledRateDisplayDecimals = 2;
                public const LearningCurveType LearningCurveType = Data.LearningCurveType.None;
                public const bool EnableChat = true;
                public const bool EnableChangeLog = false;
                /// <summary>
                /// Read once from DataModel.HasDefaultSpreadCurve, when this class is initialized,
                /// and inverted: it is true when the data model has no default spread curve. Later
                /// changes to DataModel do not update it.
                /// </summary>
                public static readonly bool IgnoreDefaultCurve = !DataModel.HasDefaultSpreadCurve;
            }

            public static class Proposal
            {
                /// <summary>
                /// Defaults for the Proposal/General group; their keys are in
                /// Names.Proposal.General.
                /// </summary>
                public static class General
                {
                    public const double AccountingHoursPerMonth = 160;
                    public const byte CalendarDecimals = 0;
                    public const byte ResourceDecimals = 0;
                    public const ContractType ContractType = Data.ContractType.None;
                    public const ProfitType FeeBase = ProfitType.Cost;
                    public const byte FiscalYearStart = 1;
                    public const bool EnableActivities = false;
                    public const bool ActivitiesLimitToLabor = false;
                    public const bool ApplyTaskSecurity = false;
                    public const bool EnableProcessLog = false;
                    public const bool EnableProcessLogCopy = false;
                    /// <summary>
                    /// Depends on the data model type when first accessed: a Contractor model defaults
                    /// to Hours, and any other model to EquivHeads.
                    /// </summary>
                    public static readonly LaborResDisplay LaborResDisplay = (DataModel.Type == DataModelType.Contractor) ? LaborResDisplay.Hours : LaborResDisplay.EquivHeads;
                    public const NameType ResourceIdType = NameType.None;
                }

                /// <summary>
                /// These are static fields, not constants, so any assignment to them changes the
                /// default that all later readers in the process see.
                /// </summary>
                public static class TaskFields
                {
                    public static string TaskIdLabel = "TASK ID";
                    public const NameType TaskIdType = NameType.Text;
                    public static byte TaskIdLength = 255;
                    public static SummaryFieldSortType TaskIdWBSOrder = SummaryFieldSortType.Alphabetic;
                }

                /// <summary>
                /// Mutable static fields like those in TaskFields; both factors start at 1.0.
                /// </summary>
                public static class ThreePointEstimate
                {
                    public static bool EnableThreePointEstimate = false;
                    public static double BestCaseFactor = 1.0;
                    public static double WorstCaseFactor = 1.0;
                }
            }

            /// <summary>
            /// Path repeats Names.CRW.Path. The other two members are the defaults for the
            /// FullPricing and UseBidCurrency keys.
            /// </summary>
            public static class CRW
            {
                public const string Path = "CRW";
                public const bool FullPricing = false;
                public const bool UseBidCurrency = false;
            }

            public static class Calendar
            {
                public const FiscalYearDefinition FiscalYearOffset = FiscalYearDefinition.LastMonth;
            }

            public static class Formula
            {
                public const FormulaDifferenceValidation FormulaDifference = FormulaDifferenceValidation.None;
            }

            public static class Materials
            {
                public const bool ShowSourceQty = false;
                public const byte MatQtyDecimals = 0;
                public const MaterialCostRuleNameType ConsolidationRuleId = MaterialCostRuleNameType.None;

                public static class AssociatedCosts
                {
                    public const byte DecimalDisplay = 2;
                }
            }

            public static class Reports
            {
                public const string Footer = "Company Private";

                public static class Comparison
                {
                    public const string WorksheetPrefix = "C";
                    public const string WorksheetPrefixSeparator = "-";
                }

                public static class General
                {
                    public const bool PrintBaseDollars = false;
                    public const byte BurRateDecimals = 6;
                    public const string ScriptFileName = null;
                }

                /// <summary>
                /// The same strings as the literal defaults in WorksheetNames, with one member for
                /// each Names.Reports.SheetNames key under identical member names.
                /// </summary>
                public static class SheetNames
                {
                    public const string RateBands = "Rate Bands";
                    public const string DirectRates = "Direct Rates";
                    public const string DirectRatesExpected = "Direct Rates Expected";
                    public const string BurdenRates = "Indirect Rates";
                    public const string BurdenRatesExpected = "Indirect Rates Expected";
                    public const string ExchangeRates = "Exchange Rates";
                    public const string ScheduledRates = "Scheduled Rates";
                    public const string RateCard = "Rate Card";
                    public const string AccountingCalendar = "Accounting Calendars";
                    public const string WorkSchedule = "Work Schedules";
                    public const string BurdenCap = "Indirect Caps";
                    public const string CapFactor = "Cap Factors";
                    public const string Formula = "Formula";
                    public const string TravelRates = "Travel Rates";
                    public const string Travel = "Travel";
                    public const string Material = "Material";
                    public const string GroupFactors = "CER Factors";
                    public const string ResourceGroups = "CERs";
                    public const string ResourceGroupBase = "CER Base";
                    public const string ResourceAllocations = "Allocations";
                    public const string ResourceAllocationBase = "Allocation Base";
                    public const string Pricing = "P";
                    public const string PricingBase = "P Base";
                    public const string TPEFactors = "TPE Factors";
                    public const string PricingBestCase = "P Best";
                    public const string PricingWorstCase = "P Worst";
                    public const string PricingExpected = "P Expected";
                    public const string FormulaSplit = "F";
                }
            }

            /// <summary>
            /// Defaults for the Security group, keyed by the like-named constants in
            /// Names.Security.
            /// </summary>
            public static class Security
            {
                public const bool EnableChangePasswordEnforcement = false;
                public const int ChangePasswordPeriod = 90;
                public const string EnforcementBaseData = null;
                public const bool ApplyPasswordComplexity = false;
                public const byte PasswordMinLength = 8;
                public const byte PasswordMinUpper = 1;
                public const byte PasswordMinLower = 1;
                public const byte PasswordMinNumbers = 1;
                public const byte PasswordMinSpecial = 1;
            }

            /// <summary>
            /// Defaults for the nested groups whose keys sit in Names.System under the paths
            /// System/AutoShutdown, System/Import and System/Spell.
            /// </summary>
            public static class System
            {
                public static class AutoShutdown
                {
                    public const bool EnableAutoShutdown = false;
                    public const int AutoShutdownTimeout = 60;
                    public const int AutoShutdownWarningTimeout = 2;
                }

                public static class Import
                {
                    public const bool EnableMultiCommit = false;
                    public const int QuantityCommit = 0;
                }

                public static class Spell
                {
                    public const bool AutoCorrect = true;
                    public const bool IgnoreDouble = false;
                    public const bool IgnoreAllCapital = false;
                    public const bool IgnoreCapitalized = false;
                    public const bool IgnoreDomain = true;
                    public const bool IgnoreMixedCase = false;
                    public const bool IgnoreWordsDigit = true;
                    public const bool IgnoreNonAlpha = true;
                }
            }

            /// <summary>
            /// Defaults for the Travels group, keyed by the like-named constants in Names.Travels.
            /// </summary>
            public static class Travels
            {
                public const bool AutoProtectTripEdits = false;
                public const bool EnableWeeklyRate = false;
                public const bool EnableWeeklyQty = false;
                public const double DaysPerWeek = 5.0;
                public const bool EnableMonthlyRate = false;
                public const double DaysPerMonth = 28.0;
                public const byte PeoplePerCar = 1;
                public const TravelMiscQtyFormula MiscQtyFormula = TravelMiscQtyFormula.Zero;
                public const double PerDiemSingleDayPercent = 1.0;
                public const double PerDiemFirstDayPercent = 1.0;
                public const double PerDiemLastDayPercent = 1.0;
            }
        }

        /// <summary>
        /// Element paths and value names inside the settings tree. Each group's Path is relative to
        /// the settings root, and nested groups give the full path, such as Proposal/General. Where
        /// an identifier differs from its string, the string is what is stored: renaming the
        /// identifier is harmless, but changing the string stops existing data from being found.
        /// </summary>
        internal static class Names
        {
            public static class CRW
            {
                public const string Path = "CRW";
                public const string FullPricing = "FullPricing";
                public const string UseBidCurrency = "UseBidCurrency";
            }

            public static class Calendar
            {
                public const string Path = "Calendar";
                public const string FiscalYearOffset = "FiscalYearOffset";
            }

            public static class Formula
            {
                public const string Path = "Formula";
                public const string FormulaDifferenceValidation = "FormulaDifferenceValidation";
            }

            /// <summary>
            /// Keys under the General path. BaseYear and TotalYear have no counterpart in
            /// Defaults.General.
            /// </summary>
            public static class General
            {
                public const string Path = "General";
                public const string ASCIIDelimiter = "ASCIIDelimiter";
                public const string BaseYear = "BaseYear";
                /// <summary>
                /// The identifier is TotalYear, but the stored name is TotalYears.
                /// </summary>
                public const string TotalYear = "TotalYears";
                /// <summary>
                /// Stored as DirRateDecimals.
                /// </summary>
                public const string DirectRateDecimals = "DirRateDecimals";
                public const string ScheduledRateDecimals = "ScheduledRateDecimals";
                public const string ScheduledRateDisplayDecimals = "ScheduledRateDisplayDecimals";
                public const string LearningCurveType = "LearningCurveType";
                public const string EnableChat = "EnableChat";
                public const string EnableChangeLog = "EnableChangeLog";
                public const string IgnoreDefaultCurve = "IgnoreDefaultCurve";
            }

            public static class Materials
            {
                public const string Path = "Materials";
                public const string ShowSourceQty = "ShowSourceQty";
                public const string MatQtyDecimals = "MatQtyDecimals";
                public const string ConsolidationRuleId = "ConsolidationRuleId";

                public static class AssociatedCosts
                {
                    /// <summary>
                    /// The full path from the root, including the parent Materials step.
                    /// </summary>
                    public const string Path = "Materials/AssociatedCosts";
                    public const string DecimalDisplay = "DecimalDisplay";
                }
            }

            public static class Proposal
            {
                public const string Path = "Proposal";

                public static class General
                {
                    public const string Path = "Proposal/General";
                    public const string AccountingHoursPerMonth = "AccHoursPerMonth";
                    public const string CalendarDecimals = "CalendarDecimal";
                    public const string ResourceDecimals = "ResDecimals";
                    public const string ContractType = "ContractType";
                    public const string FeeBase = "FeeBase";
                    public const string FiscalYearStart = "FiscalYearStart";
                    public const string EnableActivities = "EnableActivities";
                    public const string ActivitiesLimitToLabor = "ActivitiesLimitToLabor";
                    public const string ApplyTaskSecurity = "ApplyTaskSecurity";
                    public const string EnableProcessLog = "EnableProcessLog";
                    public const string EnableProcessLogCopy = "EnableProcessLogCopy";
                    public const string LaborResDisplay = "LaborResDisplay";
                    public const string ResourceIdType = "ResourceIdType";
                }

                /// <summary>
                /// Names for the proposal field list: the collection element, its item element, and
                /// the Index, Name, Enabled and DefaultValue attributes, as the constant names
                /// label them. Unlike the other groups it has no Path constant, and its members are
                /// internal.
                /// </summary>
                public static class ProposalFields
                {
                    internal const string CollectionElementName = "ProposalFields";
                    internal const string ItemElementName = "Item";
                    internal const string IndexAttribute = "Index";
                    internal const string NameAttribute = "Name";
                    internal const string EnabledAttribute = "Enabled";
                    internal const string DefaultValueAttribute = "DefaultValue";
                }

                /// <summary>
                /// Keys under Proposal/TaskFields; their defaults are the mutable fields in
                /// Defaults.Proposal.TaskFields.
                /// </summary>
                public static class TaskFields
                {
                    public const string Path = "Proposal/TaskFields";
                    public const string TaskIdLabel = "TaskIdLabel";
                    public const string TaskIdType = "TaskIdType";
                    public const string TaskIdLength = "TaskIdLength";
                    public const string TaskIdWBSOrder = "TaskIdWBSOrder";
                }

                public static class ThreePointEstimate
                {
                    public const string Path = "Proposal/ThreePointEstimate";
                    public const string EnableThreePointEstimate = "EnableThreePointEstimate";
                    public const string BestCaseFactor = "BestCaseFactor";
                    public const string WorstCaseFactor = "WorstCaseFactor";
                }
            }

            public static class Reports
            {
                public const string Path = "Reports";
                public const string Footer = "Footer";

                public static class Comparison
                {
                    public const string Path = "Reports/Comparison";
                    public const string WorksheetPrefix = "WorksheetPrefix";
                    public const string WorksheetPrefixSeparator = "WorksheetPrefixSeparator";
                }

                public static class General
                {
                    public const string Path = "Reports/General";
                    public const string PrintBaseDollars = "PrintBaseDollars";
                    public const string BurRateDecimals = "BurRateDecimals";
                    public const string ScriptFileName = "ScriptFileName";
                }

                /// <summary>
                /// The keys that WorksheetNames reads and writes, which it repeats as literals.
                /// </summary>
                public static class SheetNames
                {
                    public const string Path = "Reports/SheetNames";
                    public const string RateBands = "RateBands";
                    public const string DirectRates = "DirectRates";
                    public const string DirectRatesExpected = "DirectRatesExpected";
                    public const string BurdenRates = "BurdenRates";
                    public const string BurdenRatesExpected = "BurdenRatesExpected";
                    public const string ExchangeRates = "ExchangeRates";
                    public const string ScheduledRates = "ScheduledRates";
                    public const string RateCard = "RateCard";
                    public const string AccountingCalendar = "AccountingCalendar";
                    public const string WorkSchedule = "WorkSchedule";
                    public const string BurdenCap = "BurdenCap";
                    public const string CapFactor = "CapFactor";
                    public const string Formula = "Formula";
                    public const string TravelRates = "TravelRates";
                    public const string Travel = "Travel";
                    public const string Material = "Material";
                    public const string GroupFactors = "GroupFactors";
                    public const string ResourceGroups = "ResourceGroups";
                    public const string ResourceGroupBase = "ResourceGroupBase";
                    public const string ResourceAllocations = "ResourceAllocations";
                    public const string ResourceAllocationBase = "ResourceAllocationBase";
                    public const string Pricing = "Pricing";
                    public const string PricingBase = "PricingBase";
                    public const string TPEFactors = "TPEFactors";
                    public const string PricingBestCase = "PricingBestCase";
                    public const string PricingWorstCase = "PricingWorstCase";
                    public const string PricingExpected = "PricingExpected";
                    public const string FormulaSplit = "FormulaSplit";
                }

                /// <summary>
                /// Names that RptHeaders repeats as literals when it builds Reports/Titles/Title
                /// elements with the ReportType and Line attributes. Comparison is the only
                /// ReportType value it writes.
                /// </summary>
                public static class Titles
                {
                    public const string Path = "Reports/Titles";
                    public const string TitleElement = "Title";
                    public const string ReportTypeAttr = "ReportType";
                    public const string RptTypeComparison = "Comparison";
                    public const string Line = "Line";
                }
            }

            public static class Security
            {
                public const string Path = "Security";
                public const string EnableChangePasswordEnforcement = "EnableChangePasswordEnforcement";
                public const string ChangePasswordPeriod = "ChangePasswordPeriod";
                public const string ApplyPasswordComplexity = "ApplyPasswordComplexity";
                public const string PasswordMinLength = "PasswordMinLength";
                public const string PasswordMinUpper = "PasswordMinUpper";
                public const string PasswordMinLower = "PasswordMinLower";
                public const string PasswordMinNumbers = "PasswordMinNumbers";
                public const string PasswordMinSpecial = "PasswordMinSpecial";
            }

            /// <summary>
            /// Within Names, the bare name System also refers to this nested class rather than to
            /// the namespace.
            /// </summary>
            public static class System
            {
                public const string Path = "System";

                public static class AutoShutdown
                {
                    public const string Path = "System/AutoShutdown";
                    /// <summary>
                    /// The identifier is EnableAutoShudown, while the stored name is
                    /// EnableAutoShutdown, which matches the Defaults member name.
                    /// </summary>
                    public const string EnableAutoShudown = "EnableAutoShutdown";
                    public const string AutoShutdownTimeout = "AutoShutdownTimeout";
                    public const string AutoShutdownWarningTimeout = "AutoShutdownWarningTimeout";
                }

                public static class Import
                {
                    public const string Path = "System/Import";
                    public const string EnableMultiCommit = "EnableMultiCommit";
                    /// <summary>
                    /// Stored as QtyCommit.
                    /// </summary>
                    public const string QuantityCommit = "QtyCommit";
                }

                public static class Spell
                {
                    public const string Path = "System/Spell";
                    public const string AutoCorrect = "AutoCorrect";
                    public const string IgnoreDouble = "IgnoreDouble";
                    public const string IgnoreAllCapital = "IgnoreAllCapital";
                    public const string IgnoreCapitalized = "IgnoreCapitalized";
                    public const string IgnoreDomain = "IgnoreDomain";
                    public const string IgnoreMixedCase = "IgnoreMixedCase";
                    /// <summary>
                    /// The identifier is IgnoreWordsDigit, but the stored name is
                    /// IgnoreWordsDigits.
                    /// </summary>
                    public const string IgnoreWordsDigit = "IgnoreWordsDigits";
                    public const string IgnoreNonAlpha = "IgnoreNonAlpha";
                }
            }

            /// <summary>
            /// Keys for the Travels group; Defaults.Travels holds the defaults under the same
            /// member names.
            /// </summary>
            public static class Travels
            {
                public const string Path = "Travels";
                public const string AutoProtectTripEdits = "AutoProtectTripEdits";
                public const string EnableWeeklyRate = "EnableWeeklyRate";
                public const string EnableWeeklyQty = "EnableWeeklyQty";
                public const string DaysPerWeek = "DaysPerWeek";
                public const string EnableMonthlyRate = "EnableMonthlyRate";
                public const string DaysPerMonth = "DaysPerMonth";
                public const string PeoplePerCar = "PeoplePerCar";
                public const string MiscQtyFormula = "MiscQtyFormula";
                public const string PerDiemSingleDayPercent = "PerDiemSingleDayPercent";
                public const string PerDiemFirstDayPercent = "PerDiemFirstDayPercent";
                public const string PerDiemLastDayPercent = "PerDiemLastDayPercent";
            }
        }
    }
}
