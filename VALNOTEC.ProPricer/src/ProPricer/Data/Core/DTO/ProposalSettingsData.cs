/*
 * Wraps one XmlElement of proposal-level settings and exposes each setting as a typed property.
 * Every property names a section element (a Names.*.Path) and a value name within it, and hands
 * both, plus the matching Defaults entry, to XMLData to read or write the value. Enum settings go
 * through XMLData as bytes; nullable settings return XMLData's result as is, and the other getters
 * unwrap it with .Value. Report titles and numbered text fields are child elements located by
 * XPath. The string constructor parses the XML, and ToXml turns the element back into text.
 */
using System;
using System.Xml;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model;

namespace VALNOTEC.ProPricer.Data.Core.DTO {
    /// <summary>
    /// Stores Proposal based settings.
    /// </summary>
    /// <remarks>These settings are saved for individual proposals and all users.</remarks>
    internal struct ProposalSettingsData {
        /// <summary>
        /// Root element that every property reads and writes. Because this is a struct, copies hold
        /// the same element reference, so a change made through one copy shows through all of them.
        /// A default-constructed instance has a null element, so the string constructor is how a
        /// usable instance is made.
        /// </summary>
        private XmlElement data;

        #region General - Prefs

        #region ApplyAutogroups

        /// <summary>
        /// Defines whether auto-groups should be applied for import
        /// </summary>
        public bool ApplyAutogroups {
            // Reads the ApplyAutogroups value from the General section with its default as
            // fallback. Getter and setter must pass the same Names and Defaults entries, and the
            // same pairing holds for every property below.
            get { return XMLData.ReadBoolValue(data, Names.General.Path, Names.General.ApplyAutogroups, Defaults.General.ApplyAutogroups).Value; }
            set { XMLData.WriteValue(data, Names.General.Path, Names.General.ApplyAutogroups, value, Defaults.General.ApplyAutogroups); }
        }

        #endregion

        #region ApplyTaskSecurity

        /// <summary>
        /// Defines whether the permissions will be checked for task creation
        /// </summary>
        public bool ApplyTaskSecurity {
            get { return XMLData.ReadBoolValue(data, Names.General.Path, Names.General.ApplyTaskSecurity, Defaults.General.ApplyTaskSecurity).Value; }
            set { XMLData.WriteValue(data, Names.General.Path, Names.General.ApplyTaskSecurity, value, Defaults.General.ApplyTaskSecurity); }
        }

        #endregion

        #region ApplyResourceAllocations

        /// <summary>
        /// Defines whether the resource allocations will be assigned to newly created tasks
        /// </summary>
        public bool ApplyResourceAllocations {
            get { return XMLData.ReadBoolValue(data, Names.General.Path, Names.General.ApplyResourceAllocations, Defaults.General.ApplyResourceAllocations).Value; }
            set { XMLData.WriteValue(data, Names.General.Path, Names.General.ApplyResourceAllocations, value, Defaults.General.ApplyResourceAllocations); }
        }

        #endregion

        #region EnableWorkflow

        /// <summary>
        /// Defines whether to enable summary level proposal workflow
        /// </summary>
        public bool EnableWorkflow {
            get { return XMLData.ReadBoolValue(data, Names.General.Path, Names.General.EnableWorkflow, Defaults.General.EnableWorkflow).Value; }
            set { XMLData.WriteValue(data, Names.General.Path, Names.General.EnableWorkflow, value, Defaults.General.EnableWorkflow); }
        }

        #endregion

        #region EnableWorkflowNotifications

        /// <summary>
        /// Defines whether to enable summary level proposal workflow notifications
        /// </summary>
        public bool EnableWorkflowNotifications {
            get { return XMLData.ReadBoolValue(data, Names.General.Path, Names.General.EnableWorkflowNotifications, Defaults.General.EnableWorkflowNotifications).Value; }
            set { XMLData.WriteValue(data, Names.General.Path, Names.General.EnableWorkflowNotifications, value, Defaults.General.EnableWorkflowNotifications); }
        }

        #endregion

        #region TimescaledPeriodType

        public PeriodType TimescaledPeriodType {
            // Enum values are cast to byte for storage and back on read, so settings hold the
            // numeric value. Renumbering PeriodType members would change what saved settings mean,
            // and the same byte round trip applies to the other enum-typed settings.
            get { return (PeriodType)XMLData.ReadByteValue(data, Names.General.Path, Names.General.TimescaledPeriodType, (byte)Defaults.General.TimescaledPeriodType).Value; }
            set { XMLData.WriteValue(data, Names.General.Path, Names.General.TimescaledPeriodType, (byte)value, (byte)Defaults.General.TimescaledPeriodType); }
        }

        #endregion

        #region ProposalGrouping

        public string ProposalGrouping {
            get { return XMLData.ReadStringValue(data, Names.General.Path, Names.General.ProposalGrouping, Defaults.General.ProposalGrouping); }
            set { XMLData.WriteValue(data, Names.General.Path, Names.General.ProposalGrouping, value, Defaults.General.ProposalGrouping); }
        }

        #endregion

        #region ProposalQuantity

        public string ProposalQuantity {
            // Stored under the element text held in Names.General.ProposalQuantity, which must
            // stay as it is for values already saved to keep being found.
            get { return XMLData.ReadStringValue(data, Names.General.Path, Names.General.ProposalQuantity, Defaults.General.ProposalQuantity); }
            set { XMLData.WriteValue(data, Names.General.Path, Names.General.ProposalQuantity, value, Defaults.General.ProposalQuantity); }
        }

        #endregion

        #region EnableProcessLog

        /// <summary>
        /// Defines whether the process log (last breakdown) should be recorded
        /// </summary>
        public bool EnableProcessLog {
            get { return XMLData.ReadBoolValue(data, Names.General.Path, Names.General.EnableProcessLog, Defaults.General.EnableProcessLog).Value; }
            set { XMLData.WriteValue(data, Names.General.Path, Names.General.EnableProcessLog, value, Defaults.General.EnableProcessLog); }
        }

        #endregion

        #region EnableProcessLogCopy

        /// <summary>
        /// Defines whether the process log should automatically be copied to the clipboard
        /// </summary>
        public bool EnableProcessLogCopy {
            get { return XMLData.ReadBoolValue(data, Names.General.Path, Names.General.EnableProcessLogCopy, Defaults.General.EnableProcessLogCopy).Value; }
            set { XMLData.WriteValue(data, Names.General.Path, Names.General.EnableProcessLogCopy, value, Defaults.General.EnableProcessLogCopy); }
        }

        #endregion

        #region LaborResDisplay

        /// <summary>
        /// Defines the default labor unit type for new default labor res allocations
        /// </summary>
        public LaborResDisplay LaborResDisplay {
            // Its fallback is not a constant: Defaults.General.LaborResDisplay picks Hours for the
            // Contractor data model and EquivHeads otherwise.
            get { return (LaborResDisplay)XMLData.ReadByteValue(data, Names.General.Path, Names.General.LaborResDisplay, (byte)Defaults.General.LaborResDisplay).Value; }
            set { XMLData.WriteValue(data, Names.General.Path, Names.General.LaborResDisplay, (byte)value, (byte)Defaults.General.LaborResDisplay); }
        }

        #endregion

        #region IgnoreDefaultCurve

        /// <summary>
        /// Defines whether the default curve should be ignored in new labor res allocations
        /// </summary>
        public bool IgnoreDefaultCurve {
            // The fallback is true exactly when DataModel reports no default spread curve.
            get { return XMLData.ReadBoolValue(data, Names.General.Path, Names.General.IgnoreDefaultCurve, Defaults.General.IgnoreDefaultCurve).Value; }
            set { XMLData.WriteValue(data, Names.General.Path, Names.General.IgnoreDefaultCurve, value, Defaults.General.IgnoreDefaultCurve); }
        }

        #endregion

        #region PeriodUnit

        /// <summary>
        /// Defines the default timescaled proposal time unit
        /// </summary>
        public TimeUnit PeriodUnit {
            get { return (TimeUnit)XMLData.ReadByteValue(data, Names.General.Path, Names.General.PeriodUnit, (byte)Defaults.General.PeriodUnit).Value; }
            set { XMLData.WriteValue(data, Names.General.Path, Names.General.PeriodUnit, (byte)value, (byte)Defaults.General.PeriodUnit); }
        }

        #endregion

        #region TaskIdType

        /// <summary>
        /// Defines the task Id type for new summary level proposals.
        /// </summary>
        public NameType TaskIdType {
            get { return (NameType)XMLData.ReadByteValue(data, Names.General.Path, Names.General.TaskIdType, (byte)Defaults.General.TaskIdType).Value; }
            set { XMLData.WriteValue(data, Names.General.Path, Names.General.TaskIdType, (byte)value, (byte)Defaults.General.TaskIdType); }
        }

        #endregion

        #region ResourceIdType

        /// <summary>
        /// Defines the resource Id type for new summary level proposals.
        /// </summary>
        public NameType ResourceIdType {
            get { return (NameType)XMLData.ReadByteValue(data, Names.General.Path, Names.General.ResourceIdType, (byte)Defaults.General.ResourceIdType).Value; }
            set { XMLData.WriteValue(data, Names.General.Path, Names.General.ResourceIdType, (byte)value, (byte)Defaults.General.ResourceIdType); }
        }

        #endregion

        #endregion

        #region Calendar

        #region FiscalYearDefinition

        public FiscalYearDefinition FiscalYearDefinition {
            // Stored under the FiscalYearOffset name in the Calendar section, not under the
            // property's own name, with LastMonth as fallback.
            get { return (FiscalYearDefinition)XMLData.ReadByteValue(data, Names.Calendar.Path, Names.Calendar.FiscalYearOffset, (byte)Defaults.Calendar.FiscalYearOffset).Value; }
            set { XMLData.WriteValue(data, Names.Calendar.Path, Names.Calendar.FiscalYearOffset, (byte)value, (byte)Defaults.Calendar.FiscalYearOffset); }
        }

        #endregion

        #endregion

        #region Formula

        #region FormulaDifferenceValidation

        public FormulaDifferenceValidation FormulaDifferenceValidation {
            // Kept in the Formula section with None as the fallback.
            get { return (FormulaDifferenceValidation)XMLData.ReadByteValue(data, Names.Formula.Path, Names.Formula.FormulaDifferenceValidation, (byte)Defaults.Formula.FormulaDifference).Value; }
            set { XMLData.WriteValue(data, Names.Formula.Path, Names.Formula.FormulaDifferenceValidation, (byte)value, (byte)Defaults.Formula.FormulaDifference); }
        }

        #endregion

        #endregion
        #region Travels

        #region PerDiemLasDayPercent

        public double PerDiemLastDay {
            // Stored as PerDiemLastDayPercent in the Travels section with a fallback of 1.0; the
            // single-day value below works the same way.
            get { return XMLData.ReadDoubleValue(data, Names.Travels.Path, Names.Travels.PerDiemLastDayPercent, Defaults.Travels.PerDiemLastDayPercent).Value; }
            set { XMLData.WriteValue(data, Names.Travels.Path, Names.Travels.PerDiemLastDayPercent, value, Defaults.Travels.PerDiemLastDayPercent); }
        }

        #endregion

        #region PerDiemSingleDayPercent

        public double PerDiemSingleDay {
            get { return XMLData.ReadDoubleValue(data, Names.Travels.Path, Names.Travels.PerDiemSingleDayPercent, Defaults.Travels.PerDiemSingleDayPercent).Value; }
            set { XMLData.WriteValue(data, Names.Travels.Path, Names.Travels.PerDiemSingleDayPercent, value, Defaults.Travels.PerDiemSingleDayPercent); }
        }

        #endregion

        #region AutoProtectTripEdits

        public bool AutoProtectTripEdits {
            get { return XMLData.ReadBoolValue(data, Names.Travels.Path, Names.Travels.AutoProtectTripEdits, Defaults.Travels.AutoProtectTripEdits).Value; }
            set { XMLData.WriteValue(data, Names.Travels.Path, Names.Travels.AutoProtectTripEdits, value, Defaults.Travels.AutoProtectTripEdits); }
        }

        #endregion

        #endregion
        #region Materials

        public MaterialCostRuleNameType MaterialCostRuleName {
            // Stored as ConsolidationRuleId in the Materials section, with
            // MaterialCostRuleNameType.None as the fallback.
            get { return (MaterialCostRuleNameType)XMLData.ReadByteValue(data, Names.Materials.Path, Names.Materials.ConsolidationRuleId, (byte)Defaults.Materials.ConsolidationRuleId).Value; }
            set { XMLData.WriteValue(data, Names.Materials.Path, Names.Materials.ConsolidationRuleId, (byte)value, (byte)Defaults.Materials.ConsolidationRuleId); }
        }

        #endregion

        #region Pricing

        #region ScheduledRateDiscount

        public double? ScheduledRateDiscount {
            // Unlike most getters this one does not unwrap with .Value: the fallback is null, so
            // an unset discount reads as null.
            get { return XMLData.ReadDoubleValue(data, Names.Pricing.Path, Names.Pricing.ScheduledRateDiscount, Defaults.Pricing.ScheduledRateDiscount); }
            set { XMLData.WriteValue(data, Names.Pricing.Path, Names.Pricing.ScheduledRateDiscount, value, Defaults.Pricing.ScheduledRateDiscount); }
        }

        #endregion

        #region ScheduledRateDecimals

        public byte? ScheduledRateDecimals {
            // Same as the discount: a null fallback, so an unset decimal count reads as null
            // rather than zero.
            get { return XMLData.ReadByteValue(data, Names.Pricing.Path, Names.Pricing.ScheduledRateDecimals, Defaults.Pricing.ScheduledRateDecimals); }
            set { XMLData.WriteValue(data, Names.Pricing.Path, Names.Pricing.ScheduledRateDecimals, value, Defaults.Pricing.ScheduledRateDecimals); }
        }

        #endregion

        #region BurdenCapPerHead

        public bool BurdenCapPerHead {
            get { return XMLData.ReadBoolValue(data, Names.Pricing.Path, Names.Pricing.BurdenCapPerHead, Defaults.Pricing.BurdenCapPerHead).Value; }
            set { XMLData.WriteValue(data, Names.Pricing.Path, Names.Pricing.BurdenCapPerHead, value, Defaults.Pricing.BurdenCapPerHead); }
        }

        #endregion

        #endregion
        #region ThreePointEstimate

        #region EnableThreePointEstimate

        public bool EnableThreePointEstimate {
            get { return XMLData.ReadBoolValue(data, Names.ThreePointEstimate.Path, Names.ThreePointEstimate.EnableThreePointEstimate, Defaults.ThreePointEstimate.EnableThreePointEstimate).Value; }
            set { XMLData.WriteValue(data, Names.ThreePointEstimate.Path, Names.ThreePointEstimate.EnableThreePointEstimate, value, Defaults.ThreePointEstimate.EnableThreePointEstimate); }
        }

        #endregion

        #region BestCaseFactor

        public double BestCaseFactor {
            // Both the best and worst case factors fall back to 1.0.
            get { return XMLData.ReadDoubleValue(data, Names.ThreePointEstimate.Path, Names.ThreePointEstimate.BestCaseFactor, Defaults.ThreePointEstimate.BestCaseFactor).Value; }
            set { XMLData.WriteValue(data, Names.ThreePointEstimate.Path, Names.ThreePointEstimate.BestCaseFactor, value, Defaults.ThreePointEstimate.BestCaseFactor); }
        }

        #endregion

        #region WorstCaseFactor

        public double WorstCaseFactor {
            get { return XMLData.ReadDoubleValue(data, Names.ThreePointEstimate.Path, Names.ThreePointEstimate.WorstCaseFactor, Defaults.ThreePointEstimate.WorstCaseFactor).Value; }
            set { XMLData.WriteValue(data, Names.ThreePointEstimate.Path, Names.ThreePointEstimate.WorstCaseFactor, value, Defaults.ThreePointEstimate.WorstCaseFactor); }
        }

        #endregion

        #endregion

        #region Report Headers

        /// <summary>
        /// Fills the caller's array in place, one entry per element of lines, so the array length
        /// decides how many title lines are read. defaults.RptHeadLines must have at least that
        /// many entries. Ordinary and comparison titles are kept apart by the ReportType attribute
        /// (see ReportHeaderLineCriteria).
        /// </summary>
        public void GetReportHeaderLines(ReportDefaults defaults, string[] lines, bool isComparison = false) {
            for (int i = 0; i < lines.Length; i++) {
                // Builds an XPath to the Value attribute of the matching Title under
                // Reports/Titles. For the first ordinary line it reads
                // Reports/Titles/Title[not(@ReportType) and @Line = '1']/@Value, with '1' being
                // the formatted line number.
                var attr = (XmlAttribute)data.SelectSingleNode(Names.Reports.Titles.Path + "/" + Names.Reports.Titles.TitleElementName + ReportHeaderLineCriteria(i, isComparison) + "/@Value");
                string value;
                // Three outcomes: with no stored attribute the default line is used; a stored
                // empty string is kept as empty and not replaced by the default; a non-empty value
                // has its PP8 company and report name variables rewritten to the current variable
                // tokens.
                if (attr == null)
                    value = defaults.RptHeadLines[i];
                else if (!string.IsNullOrEmpty(value = attr.Value)) {
                    value = value.Replace(CoreSystemSettingsData.RptHeaders.PP8CompanyNameVariable, CoreSystemSettingsData.RptHeaders.CompanyNameVariable);
                    value = value.Replace(CoreSystemSettingsData.RptHeaders.PP8ReportNameVariable, CoreSystemSettingsData.RptHeaders.ReportNameVariable);
                }
                lines[i] = value;
            }
        }

        /// <summary>
        /// Writes each entry of lines into its Title element. It creates the Reports/Titles
        /// container and any missing Title, and overwrites Value on existing ones. Title elements
        /// whose line number is beyond lines.Length are left as they are.
        /// </summary>
        public void SetReportHeaderLines(ReportDefaults defaults, string[] lines, bool isComparison = false) {
            var titles = data.GetOrCreateElement(Names.Reports.Titles.Path);
            for (int i = 0; i < lines.Length; i++) {
                var node = (XmlElement)titles.SelectSingleNode(Names.Reports.Titles.TitleElementName + ReportHeaderLineCriteria(i, isComparison));
                if (node == null) {
                    // A new Title gets the 1-based Line attribute, plus ReportType only for
                    // comparison titles, exactly what ReportHeaderLineCriteria matches, so a later
                    // get or set finds it. Ordinary titles must carry no ReportType at all,
                    // because the criteria test not(@ReportType).
                    node = titles.OwnerDocument.CreateElement(Names.Reports.Titles.TitleElementName);
                    node.SetAttribute(Names.Reports.Titles.Line, General.XMLUtils.Format(i + 1));
                    if (isComparison)
                        node.SetAttribute(Names.Reports.Titles.ReportType, Names.Reports.Titles.ReportTypeComp);
                    titles.AppendChild(node);
                }
                node.SetAttribute("Value", lines[i]);
            }
        }

        private static int ReportHeaderLineCount(bool isComparison) {
            return isComparison ? 4 : 4;
        }

        private static string ReportHeaderLineCriteria(int index, bool isComparison) {
            string cond = "@" + Names.Reports.Titles.ReportType;
            if (isComparison)
                cond += "='" + Names.Reports.Titles.ReportTypeComp + "'";
            else
                cond = "not(" + cond + ")";
            return "[" + cond + " and @" + Names.Reports.Titles.Line + " = '" + General.XMLUtils.Format(index + 1) + "']";
        }

        public string ReportFooter {
            // Reads with a null fallback, while the setter passes the empty-string default.
            get { return XMLData.ReadStringValue(data, Names.Reports.Path, Names.Reports.Footer, null); }
            set { XMLData.WriteValue(data, Names.Reports.Path, Names.Reports.Footer, value, Defaults.Reports.Footer); }
        }

        #endregion

        #region Text Fields

        public string[] TextFields {
            get {
                // Returns a fixed array of 20 slots. Each Item's 1-based Index attribute selects
                // slot Index - 1, and slots with no Item stay null. For example, an Item with
                // Index 3 and Value x sets values[2] to x; an Item without a Value attribute
                // leaves its slot null through the ?. access.
                var values = new string[20];
                foreach (XmlElement item in data.SelectNodes(Names.TextFields.Path + "/" + Names.TextFields.ElementName)) {
                    int index = item.ReadIntAttribute(Names.TextFields.IndexAttribute).Value - 1;
                    values[index] = item.Attributes[Names.TextFields.ValueAttribute]?.Value;
                }
                return values;
            }
            set {
                XmlElement node = null;
                // Builds a fresh TextFields element holding one Item per non-empty entry, tagged
                // with its 1-based position. It then removes the current TextFields child and
                // appends the new one, so the whole section is replaced. If every entry is null or
                // empty, nothing is appended and the stored text fields disappear.
                for (int i = 0; i < value.Length; i++) {
                    if (!string.IsNullOrEmpty(value[i])) {
                        var item = data.CreateElement(Names.TextFields.ElementName);
                        item.SetAttribute(Names.TextFields.IndexAttribute, General.XMLUtils.Format(i + 1));
                        item.SetAttribute(Names.TextFields.ValueAttribute, value[i]);
                        if (node == null)
                            node = data.CreateElement(Names.TextFields.Path);
                        node.AppendChild(item);
                    }
                }
                var existingNode = data.SelectSingleNode(Names.TextFields.Path);
                if (existingNode != null)
                    data.RemoveChild(existingNode);
                if (node != null)
                    data.AppendChild(node);
            }
        }

        #endregion

        #region Constructors and serialization

        /// <summary>
        /// A null or empty string starts from an empty Settings root, so data holds an element
        /// either way.
        /// </summary>
        public ProposalSettingsData(string xml) {
            this.data = XMLData.FromXml(!TextUtils.IsNullOrEmpty(xml) ? xml : "<Settings/>");
        }

        /// <summary>
        /// Serializes the wrapped element, which already holds every change made through the
        /// setters.
        /// </summary>
        public string ToXml() {
            return XMLData.ToXml(data);
        }

        #endregion

        #region Default values and member names

        /// <summary>
        /// Fallback values passed to XMLData; each getter and its setter use the same entry.
        /// </summary>
        internal static class Defaults {
            public static class General {
                public const bool ApplyAutogroups = true;
                public const bool ApplyTaskSecurity = false;
                public const bool ApplyResourceAllocations = false;
                public const bool EnableWorkflow = false;
                public const bool EnableWorkflowNotifications = false;
                public const PeriodType TimescaledPeriodType = PeriodType.Calendar;
                public const string ProposalGrouping = "";
                public const string ProposalQuantity = "";
                public const bool EnableProcessLog = false;
                public const bool EnableProcessLogCopy = false;
                /// <summary>
                /// These two are static readonly rather than const because they depend on DataModel
                /// at run time. They are computed once, when the General statics are initialized,
                /// so a later change to DataModel is not reflected.
                /// </summary>
                public static readonly LaborResDisplay LaborResDisplay = DataModel.Type == DataModelType.Contractor ? VALNOTEC.ProPricer.Data.LaborResDisplay.Hours : VALNOTEC.ProPricer.Data.LaborResDisplay.EquivHeads;
                public static readonly bool IgnoreDefaultCurve = !DataModel.HasDefaultSpreadCurve;
                public const TimeUnit PeriodUnit = TimeUnit.Month;
                public const NameType TaskIdType = NameType.Text;
                public const NameType ResourceIdType = NameType.None;
            }
            public static class Pricing {
                /// <summary>
                /// A const cannot have a nullable type, so these null defaults are static readonly.
                /// </summary>
                public static readonly double? ScheduledRateDiscount = null;
                public static readonly byte? ScheduledRateDecimals = null;
                public const bool BurdenCapPerHead = false;
            }
            public static class Calendar {
                public const FiscalYearDefinition FiscalYearOffset = FiscalYearDefinition.LastMonth;
            }
            public static class Formula {
                public const FormulaDifferenceValidation FormulaDifference = FormulaDifferenceValidation.None;
            }
            public static class Materials {
                public const MaterialCostRuleNameType ConsolidationRuleId = MaterialCostRuleNameType.None;
            }
            public static class Reports {
                public const string Footer = "";
            }
            public static class ThreePointEstimate {
                public const bool EnableThreePointEstimate = false;
                public const double BestCaseFactor = 1.0;
                public const double WorstCaseFactor = 1.0;
            }
            public static class Travels {
                public const double PerDiemLastDayPercent = 1.0;
                public const double PerDiemSingleDayPercent = 1.0;
                public const bool AutoProtectTripEdits = false;
            }
        }

        /// <summary>
        /// Element and attribute names that make up the stored XML layout; changing any of these
        /// strings stops existing settings from being found.
        /// </summary>
        internal static class Names {
            public static class Calendar {
                public const string Path = "Calendar";
                public const string FiscalYearOffset = "FiscalYearOffset";
            }
            public static class Formula {
                public const string Path = "Formula";
                public const string FormulaDifferenceValidation = "FormulaDifferenceValidation";
            }
            public static class General {
                public const string Path = "General";
                public const string ApplyAutogroups = "ApplyAutogroups";
                public const string ApplyTaskSecurity = "ApplyTaskSecurity";
                public const string ApplyResourceAllocations = "ApplyResourceAllocations";
                public const string EnableWorkflow = "EnableWorkflow";
                public const string EnableWorkflowNotifications = "EnableWorkflowNotifications";
                public const string TimescaledPeriodType = "TimescaledPeriodType";
                public const string ProposalGrouping = "ProposalGrouping";
                public const string ProposalQuantity = "ProposalQuanity";
                public const string EnableProcessLog = "EnableProcessLog";
                public const string EnableProcessLogCopy = "EnableProcessLogCopy";
                public const string LaborResDisplay = "LaborResDisplay";
                public const string IgnoreDefaultCurve = "IgnoreDefaultCurve";
                public const string PeriodUnit = "PeriodUnit";
                public const string TaskIdType = "TaskIdType";
                public const string ResourceIdType = "ResourceIdType";
            }
            public static class Materials {
                public const string Path = "Materials";
                public const string ConsolidationRuleId = "ConsolidationRuleId";
            }
            public static class Pricing {
                public const string Path = "Pricing";
                public const string ScheduledRateDiscount = "ScheduledRateDiscount";
                public const string ScheduledRateDecimals = "ScheduledRateDecimals";
                public const string BurdenCapPerHead = "BurdenCapPerHead";
            }
            public static class Reports {
                public const string Path = "Reports";
                public const string Footer = "Footer";
                public static class Titles {
                    /// <summary>
                    /// Evaluates to "Reports/Titles". A const may refer to TitleElementName even
                    /// though it is declared below.
                    /// </summary>
                    public const string Path = Reports.Path + "/" + TitleElementName + "s";
                    public const string TitleElementName = "Title";
                    public const string ReportType = "ReportType";
                    public const string Line = "Line";
                    public const string ReportTypeComp = "Comparison";
                }
            }
            public static class TextFields {
                public const string Path = "TextFields";
                public const string ElementName = "Item";
                public const string IndexAttribute = "Index";
                public const string ValueAttribute = "Value";
            }
            public static class ThreePointEstimate {
                public const string Path = "ThreePointEstimate";
                public const string EnableThreePointEstimate = "EnableThreePointEstimate";
                public const string BestCaseFactor = "BestCaseFactor";
                public const string WorstCaseFactor = "WorstCaseFactor";
            }
            public static class Travels {
                public const string Path = "Travels";
                public const string PerDiemLastDayPercent = "PerDiemLastDayPercent";
                public const string PerDiemSingleDayPercent = "PerDiemSingleDayPercent";
                public const string AutoProtectTripEdits = "AutoProtectTripEdits";
            }
        }

        #endregion

    }
}
