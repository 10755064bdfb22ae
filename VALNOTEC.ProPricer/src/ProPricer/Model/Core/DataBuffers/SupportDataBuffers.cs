/*
 * Holds the stored fields of small business codes, material cost rule sets and rules, currencies,
 * default summary field definitions and system settings. Most of the logic sits in
 * MaterialCostRuleDataBuffer. It compares rules, and it builds a rule's name either from its
 * stored Name or from its filter settings, depending on the parent rule set's RuleNameType.
 * Generated names are put together from enum display texts that are looked up by key in
 * DataEnumDisplay. Each text comes in an abbreviated form or a full form. SystemSettingsDataBuffer
 * is mostly plain setting fields, and its calendar reference is routed through SetReferenceField.
 */
using System;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using System.Linq;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers {
    //----- SmallBusinessCode data buffer
    public sealed class SmallBusinessCodeDataBuffer : BONameDataBuffer {
        private SmallBusinessCodeDataBuffer() {
        }

    }

    //----- Material cost rule set
    public sealed class MaterialCostRuleSetDataBuffer : BOStandardDataBuffer, IAccessTagTargetDataBuffer {
        #region Data

        /// <summary>
        /// Each rule in the set reads this value, through its Owner's Parent, to decide whether its
        /// name is stored or generated.
        /// </summary>
        internal MaterialCostRuleNameType RuleNameType;

        internal AccessTagSet AccessTagSet;

        #endregion

        #region Constructors

        private MaterialCostRuleSetDataBuffer() {
        }

        #endregion

        #region IAccessTagTargetDataBuffer Members

        ref AccessTagSet IAccessTagTargetDataBuffer.AccessTagSet {
            get { return ref AccessTagSet; }
        }

        #endregion
    }

    //----- Material cost rule data buffer
    public sealed class MaterialCostRuleDataBuffer : BODataBuffer {
        #region Data

        internal string Name;

        internal MaterialCostSourceType SourceType;
        internal MaterialCostSourcePriority SourcePriority;

        internal FilterValue<MaterialCostSourceStatus> SourceStatus;

        internal FilterValue<VendorStatus> VendorStatus;
        internal FilterValue<LocationType> VendorLocation;

        internal MaterialCostSourceQuantityMatch QuantityMatch;
        internal double? QuantityRangeFactor;

        internal int? MaxMonthsSince;

        #endregion

        #region Constructors

        private MaterialCostRuleDataBuffer() {
        }

        #endregion

        #region Properties

        /// <summary>
        /// An explicit cast, so it throws InvalidCastException if the base owner is not a
        /// MaterialCostRule.
        /// </summary>
        internal new MaterialCostRule Owner => (MaterialCostRule)base.Owner;

        #endregion

        #region Internals

        /// <summary>
        /// Full equality is the name plus ContentEquals.
        /// </summary>
        internal bool DataEquals(MaterialCostRuleDataBuffer other) {
            return
                Name == other.Name &&
                ContentEquals(other);
        }

        /// <summary>
        /// Name is left out here, so two rules with different names but the same filters count as
        /// equal. The nullable fields compare null with null as equal, and null with any value as
        /// unequal.
        /// </summary>
        internal bool ContentEquals(MaterialCostRuleDataBuffer other) {
            return
                SourceType == other.SourceType &&
                SourcePriority == other.SourcePriority &&
                SourceStatus == other.SourceStatus &&
                VendorStatus == other.VendorStatus &&
                VendorLocation == other.VendorLocation &&
                QuantityMatch == other.QuantityMatch &&
                QuantityRangeFactor == other.QuantityRangeFactor &&
                MaxMonthsSince == other.MaxMonthsSince;
        }

        /// <summary>
        /// The naming mode comes from the parent rule set. Manual returns the stored Name,
        /// autogenerate returns the abbreviated generated name, and any other mode returns null.
        /// </summary>
        internal string ActualName {
            get {
                var type = Owner.Parent.DataBuffer.RuleNameType;

                return
                    type.IsManual() ? Name :
                    type.IsAutogenerate() ? GetName() :
                    null;
            }
        }

        internal string GetName() {
            return GetName(abbreviated: true);
        }

        internal string GetDescription() {
            return GetName(abbreviated: false);
        }

        /// <summary>
        /// Order of parts: source type, source status, vendor status, vendor location, then
        /// optional months, priority, quantity match and range factor. The abbreviated form uses no
        /// separator and "*" for an unfiltered value. The full form uses ", " and the Any text. For
        /// example, with every filter open, MaxMonthsSince 6 and Preferred priority, the
        /// abbreviated name starts with "****M6", followed by the quantity-match text.
        /// </summary>
        private string GetName(bool abbreviated) {
            var abbreviatedAny = abbreviated ? "*" : (string)MiscTexts.Any;
            var sep = abbreviated ? null : ", ";

            var result = new System.Text.StringBuilder(
                SourceType == MaterialCostSourceType.Undefined ? abbreviatedAny : GetText(SourceType, abbreviated));

            AppendText(result, sep, SourceStatus.IsAny ? abbreviatedAny : GetText(SourceStatus.Value, abbreviated));
            AppendText(result, sep, VendorStatus.IsAny ? abbreviatedAny : GetText(VendorStatus.Value, abbreviated));
            AppendText(result, sep, VendorLocation.IsAny ? abbreviatedAny : GetText(VendorLocation.Value, abbreviated));

            // The full form gives ", <label>: 6". The abbreviated form gives "M6", with nothing
            // between the letter and the number.
            if (MaxMonthsSince != null) {
                AppendText(result, sep, abbreviated ? "M" : (string)BOPropertyDescription.MaxMonthsSince);

                AppendText(result, !abbreviated ? ": " : null, MaxMonthsSince.Value.ToString());
            }

            // Preferred priority is left out of the name, so only the other priorities appear.
            if (SourcePriority != MaterialCostSourcePriority.Preferred) {
                AppendText(result, sep, GetText(SourcePriority, abbreviated));
            }

            AppendText(result, sep, GetText(QuantityMatch, abbreviated));

            // The factor appears only for Range and only when a factor is set. It is formatted
            // with three decimals, so 1.5 becomes "1.500" in a culture that uses "." as the
            // decimal point.
            if (QuantityMatch == MaterialCostSourceQuantityMatch.Range && QuantityRangeFactor != null) {
                AppendText(result, abbreviated ? null : " ", QuantityRangeFactor.Value.ToString("n3"));
            }

            return result.ToString();
        }

        /// <summary>
        /// A null separator adds nothing. StringBuilder.Append also ignores a null string, so a
        /// text with no entry leaves no trace.
        /// </summary>
        private static void AppendText(System.Text.StringBuilder target, string separator, string text) {
            if (separator != null) {
                target.Append(separator);
            }

            target.Append(text);
        }

        private static string GetText(Enum value, bool abbreviated) {
            return GetText(value, abbreviated, subKey: null);
        }

        /// <summary>
        /// Overload resolution picks this method for the status value over the Enum version. It
        /// first tries a key qualified by the current SourceType, so a status can read differently
        /// for each source type.
        /// </summary>
        private string GetText(MaterialCostSourceStatus value, bool abbreviated) {
            return GetText(value, abbreviated, subKey: EnumDescriptor.GetName(SourceType));
        }

        /// <summary>
        /// The key is the enum type name, an underscore and the value name:
        /// MaterialCostSourceQuantityMatch.Range gives "MaterialCostSourceQuantityMatch_Range".
        /// With a subKey, "&lt;key&gt;_&lt;subKey&gt;" is tried first, and the plain key is the
        /// fallback.
        /// </summary>
        private static string GetText(Enum value, bool abbreviated, string subKey) {
            var key = value.GetType().Name + "_" + EnumDescriptor.GetName(value);

            if (subKey != null) {
                var t = GetText(key + "_" + subKey, abbreviated);

                if (t != null) {
                    return t;
                }
            }

            return GetText(key, abbreviated);
        }

        /// <summary>
        /// The abbreviated form prefers an entry under key + "_Abbreviated". If there is none, it
        /// uses the first character of the full text, so a full text of "Range" would abbreviate to
        /// "R".
        /// </summary>
        private static string GetText(string key, bool abbreviated) {
            string text;

            if (abbreviated) {
                if ((text = GetText(key + "_Abbreviated")) != null) {
                    return text;
                }
            }

            text = GetText(key);
            return !(text != null && abbreviated) ? text : text.Substring(0, 1);
        }

        /// <summary>
        /// The callers above treat a null result as a missing entry.
        /// </summary>
        private static string GetText(string key) {
            return (string)DataEnumDisplay.GetEntry(key);
        }

        #endregion
    }

    //----- Currency data buffer
    public sealed class CurrencyDataBuffer : BOStandardDataBuffer {
        #region Data

        internal string Symbol;
        internal byte Decimals;
        internal bool Enabled;

        #endregion

        #region Constructors

        private CurrencyDataBuffer() {
        }

        #endregion
    }

    //----- DefaultSummaryFieldDefinition data buffer
    public sealed class DefaultSummaryFieldDefinitionDataBuffer : SummaryFieldDefinitionCoreDataBuffer<DefaultSummaryFieldDefinitionData> {
        #region Constructors

        private DefaultSummaryFieldDefinitionDataBuffer() {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Uses as rather than a cast, so this is null when the base owner is of another type.
        /// </summary>
        internal new DefaultSummaryFieldDefinition Owner => base.Owner as DefaultSummaryFieldDefinition;

        #endregion

        #region Internals

        /// <summary>
        /// Hides the base DataEquals with a version typed for this buffer that just delegates to
        /// it.
        /// </summary>
        internal new bool DataEquals(DefaultSummaryFieldDefinitionDataBuffer other) {
            return base.DataEquals(other);
        }

        #endregion
    }

    //----- SystemSettings data buffer
    public sealed class SystemSettingsDataBuffer : BODataBuffer {
        #region Data

        #region Miscellaneous Settings

        internal string ASCIIDelimiter;

        internal short BaseYear;
        internal short TotalYears;

        internal byte DirectRateDecimals;

        internal byte ScheduledRateDisplayDecimals;

        internal LearningCurveType LearningCurveType;

        internal bool EnableChat;
        internal bool EnableChangeLog;
        internal LoginOptions LoginOptions;

        internal bool EnableMultiCommit;
        internal int QuantityCommit;

        internal bool EnableWeeklyRentalCarRate;
        internal double DaysPerWeek;
        internal bool EnableMonthlyRentalCarRate;
        internal double DaysPerMonth;

        internal bool EnableMultiRentalCarQty;

        internal byte MaterialQtyDecimals;
        internal byte AssociatedCostDecimals;

        internal bool ShowQtyRangeInCostSource;

        #endregion

        #region Accounting

        private AccountingCalendar calendar;

        internal double AccountingHoursPerMonth;
        internal byte AccountingHoursPrecision;

        internal byte FiscalYearStartMonth;
        internal FiscalYearDefinition FYDefinition;

        #endregion

        #region Security and Safety

        internal bool EnableAutoShutdown;
        internal int AutoShutdownTimeout;
        internal int AutoShutdownWarningTimeout;

        internal bool EnableChangePasswordEnforcement;
        internal int ChangePasswordPeriod;

        internal bool ApplyPasswordComplexity;
        internal byte PasswordMinLength;
        internal byte PasswordMinUpper;
        internal byte PasswordMinLower;
        internal byte PasswordMinNumbers;
        internal byte PasswordMinSpecial;

        #endregion

        #region Import / Export Settings

        internal bool ShowSplashWindow;

        internal string ImportPath;
        internal string ExportPath;
        internal string ArchivePath;

        internal bool AutoCorrect;

        internal bool IgnoreRepeated;

        internal bool IgnoreUppercase;
        internal bool IgnoreCapitalized;

        internal bool IgnoreDomainEmailUrl;
        internal bool IgnoreMixedCase;
        internal bool IgnoreWordsWithNumbers;
        internal bool IgnoreWordsWithNoAlphaChars;

        #endregion

        #endregion

        #region Properties

        #region Miscellaneous Settings

        /// <summary>
        /// Derived, not stored: true when either the weekly or the monthly rental car rate is
        /// enabled.
        /// </summary>
        internal bool EnableMultiRentalCarRate => EnableWeeklyRentalCarRate || EnableMonthlyRentalCarRate;

        #endregion

        #region Accounting

        /// <summary>
        /// Like the other reference fields, the calendar is written only through SetReferenceField.
        /// </summary>
        internal AccountingCalendar Calendar {
            get { return calendar; }
            set { SetReferenceField(ref calendar, value); }
        }

        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// Internal, unlike the private constructors of the other buffers, so code elsewhere in
        /// this assembly can create one with new.
        /// </summary>
        internal SystemSettingsDataBuffer() {
        }

        #endregion
    }
}
