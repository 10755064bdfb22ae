/*
 * Holds system-wide settings as typed properties over one XML settings document kept in the
 * inherited settings field. Each property reads or writes one value at a section path and key
 * through XMLData and passes the same default to both the read and the write. The stored key names
 * often differ from the property names, and existing saved data is found by those keys.
 * LoginOptions and CalendarId are plain fields outside the XML. WriteContent and ReadContent move
 * the settings text, CalendarId and LoginOptions in that fixed order, and only when the Master
 * data flag is set.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    [Serializable]
    public sealed class SystemSettingsData : CoreSystemSettingsData
    {
        /// <summary>
        /// Kept outside the XML document and serialized last, after the settings text and
        /// CalendarId, under the Master flag.
        /// </summary>
        internal LoginOptions LoginOptions;
        /// <summary>
        /// Nullable, not stored in the XML, and serialized between the settings text and
        /// LoginOptions.
        /// </summary>
        internal EntityId? CalendarId;

        #region Settings

        #region General

        /// <summary>
        /// Defaults to a comma. The same default literal appears in the getter and the setter, so
        /// change both together.
        /// </summary>
        internal string ASCIIDelimiter
        {
            get { return XMLData.ReadStringValue(settings, "General", "ASCIIDelimiter", ","); }
            set { XMLData.WriteValue(settings, "General", "ASCIIDelimiter", value, ","); }
        }

        /// <summary>
        /// BaseYear and TotalYears default to 0. The getter takes .Value from the nullable result
        /// of ReadShortValue, so it returns a plain short.
        /// </summary>
        internal short BaseYear
        {
            get { return XMLData.ReadShortValue(settings, "General", "BaseYear", 0).Value; }
            set { XMLData.WriteValue(settings, "General", "BaseYear", value, (short)0); }
        }

        internal short TotalYears
        {
            get { return XMLData.ReadShortValue(settings, "General", "TotalYears", 0).Value; }
            set { XMLData.WriteValue(settings, "General", "TotalYears", value, (short)0); }
        }

        /// <summary>
        /// Stored under key DirRateDecimals, not the property name. Changing that key string leaves
        /// values saved under the old key unreachable through this property.
        /// </summary>
        internal byte DirectRateDecimals
        {
            get { return XMLData.ReadByteValue(settings, "General", "DirRateDecimals", 2).Value; }
            set { XMLData.WriteValue(settings, "General", "DirRateDecimals", value, (byte)2); }
        }

        internal byte ScheduledRateDisplayDecimals
        {
            get { return XMLData.ReadByteValue(settings, "General", "ScheduledRateDisplayDecimals", 2).Value; }
            set { XMLData.WriteValue(settings, "General", "ScheduledRateDisplayDecimals", value, (byte)2); }
        }

        /// <summary>
        /// The enum is stored as its byte value with default 0, so every LearningCurveType member
        /// must fit in a byte. A stored byte is cast back to the enum without a range check.
        /// </summary>
        internal LearningCurveType LearningCurveType
        {
            get { return (LearningCurveType)XMLData.ReadByteValue(settings, "General", "LearningCurveType", (byte)0).Value; }
            set { XMLData.WriteValue(settings, "General", "LearningCurveType", (byte)value, (byte)0); }
        }

        internal bool EnableChat
        {
            get { return XMLData.ReadBoolValue(settings, "General", "EnableChat", true).Value; }
            set { XMLData.WriteValue(settings, "General", "EnableChat", value, true); }
        }

        internal bool EnableChangeLog
        {
            get { return XMLData.ReadBoolValue(settings, "General", "EnableChangeLog", false).Value; }
            set { XMLData.WriteValue(settings, "General", "EnableChangeLog", value, false); }
        }

        #endregion

        #region System

        #region Import

        /// <summary>
        /// Section arguments are slash-separated paths, such as System/Import here. QuantityCommit
        /// is stored under key QtyCommit with default 0.
        /// </summary>
        internal bool EnableMultiCommit
        {
            get { return XMLData.ReadBoolValue(settings, "System/Import", "EnableMultiCommit", false).Value; }
            set { XMLData.WriteValue(settings, "System/Import", "EnableMultiCommit", value, false); }
        }

        internal int QuantityCommit
        {
            get { return XMLData.ReadIntValue(settings, "System/Import", "QtyCommit", 0).Value; }
            set { XMLData.WriteValue(settings, "System/Import", "QtyCommit", value, 0); }
        }


        #endregion

        #endregion

        #region Travels

        /// <summary>
        /// The travel flags use shortened keys in the Travels section (EnableWeeklyRate,
        /// EnableWeeklyQty, EnableMonthlyRate), and all default to false.
        /// </summary>
        internal bool EnableWeeklyRentalCarRate
        {
            get { return XMLData.ReadBoolValue(settings, "Travels", "EnableWeeklyRate", false).Value; }
            set { XMLData.WriteValue(settings, "Travels", "EnableWeeklyRate", value, false); }
        }

        internal bool EnableWeeklyRentalCarQty
        {
            get { return XMLData.ReadBoolValue(settings, "Travels", "EnableWeeklyQty", false).Value; }
            set { XMLData.WriteValue(settings, "Travels", "EnableWeeklyQty", value, false); }
        }

        /// <summary>
        /// DaysPerWeek defaults to 5 and DaysPerMonth to 28. Both are doubles, so fractional day
        /// counts can be stored.
        /// </summary>
        internal double DaysPerWeek
        {
            get { return XMLData.ReadDoubleValue(settings, "Travels", "DaysPerWeek", 5).Value; }
            set { XMLData.WriteValue(settings, "Travels", "DaysPerWeek", value, 5); }
        }

        internal bool EnableMonthlyRentalCarRate
        {
            get { return XMLData.ReadBoolValue(settings, "Travels", "EnableMonthlyRate", false).Value; }
            set { XMLData.WriteValue(settings, "Travels", "EnableMonthlyRate", value, false); }
        }

        internal double DaysPerMonth
        {
            get { return XMLData.ReadDoubleValue(settings, "Travels", "DaysPerMonth", 28).Value; }
            set { XMLData.WriteValue(settings, "Travels", "DaysPerMonth", value, 28); }
        }

        #endregion

        #region Materials
        /// <summary>
        /// Defaults to 0 decimals, unlike most other decimal settings here, which default to 2.
        /// </summary>
        internal byte MaterialQtyDecimals
        {
            get { return XMLData.ReadByteValue(settings, "Materials", "MatQtyDecimals", 0).Value; }
            set { XMLData.WriteValue(settings, "Materials", "MatQtyDecimals", value, (byte)0); }
        }

        /// <summary>
        /// Stored in the nested Materials/AssociatedCosts section under the generic key
        /// DecimalDisplay, so the key alone does not identify this setting.
        /// </summary>
        internal byte AssociatedCostDecimals
        {
            get { return XMLData.ReadByteValue(settings, "Materials/AssociatedCosts", "DecimalDisplay", 2).Value; }
            set { XMLData.WriteValue(settings, "Materials/AssociatedCosts", "DecimalDisplay", value, (byte)2); }
        }

        /// <summary>
        /// Stored under key ShowSourceQty.
        /// </summary>
        internal bool ShowQtyRangeInCostSource
        {
            get { return XMLData.ReadBoolValue(settings, "Materials", "ShowSourceQty", false).Value; }
            set { XMLData.WriteValue(settings, "Materials", "ShowSourceQty", value, false); }
        }
        #endregion

        #region Proposal
        /// <summary>
        /// Defaults to 160 and is stored under Proposal/General with key AccHoursPerMonth.
        /// </summary>
        internal double AccountingHoursPerMonth
        {
            get { return XMLData.ReadDoubleValue(settings, "Proposal/General", "AccHoursPerMonth", 160).Value; }
            set { XMLData.WriteValue(settings, "Proposal/General", "AccHoursPerMonth", value, 160); }
        }

        /// <summary>
        /// Stored under key CalendarDecimal, a name unrelated to the property.
        /// </summary>
        internal byte AccountingHoursPrecision
        {
            get { return XMLData.ReadByteValue(settings, "Proposal/General", "CalendarDecimal", 0).Value; }
            set { XMLData.WriteValue(settings, "Proposal/General", "CalendarDecimal", value, (byte)0); }
        }

        /// <summary>
        /// Defaults to 1. The stored byte is not range-checked here.
        /// </summary>
        internal byte FiscalYearStartMonth
        {
            get { return XMLData.ReadByteValue(settings, "Proposal/General", "FiscalYearStart", 1).Value; }
            set { XMLData.WriteValue(settings, "Proposal/General", "FiscalYearStart", value, (byte)1); }
        }

        /// <summary>
        /// Unlike the other proposal settings, this one is stored in the Calendar section under key
        /// FiscalYearOffset. It is a byte with default 1, so FiscalYearDefinition members must fit
        /// in a byte.
        /// </summary>
        internal FiscalYearDefinition FYDefinition
        {
            get { return (FiscalYearDefinition)XMLData.ReadByteValue(settings, "Calendar", "FiscalYearOffset", (byte)1).Value; }
            set { XMLData.WriteValue(settings, "Calendar", "FiscalYearOffset", (byte)value, (byte)1); }
        }

        #endregion

        #region Auto Shutdown

        /// <summary>
        /// The auto-shutdown settings share the System/AutoShutdown section. The timeout defaults
        /// to 60 and the warning timeout to 2, in whatever unit the caller applies.
        /// </summary>
        internal bool EnableAutoShutdown
        {
            get { return XMLData.ReadBoolValue(settings, "System/AutoShutdown", "EnableAutoShutdown", false).Value; }
            set { XMLData.WriteValue(settings, "System/AutoShutdown", "EnableAutoShutdown", value, false); }
        }

        internal int AutoShutdownTimeout
        {
            get { return XMLData.ReadIntValue(settings, "System/AutoShutdown", "AutoShutdownTimeout", 60).Value; }
            set { XMLData.WriteValue(settings, "System/AutoShutdown", "AutoShutdownTimeout", value, 60); }
        }

        internal int AutoShutdownWarningTimeout
        {
            get { return XMLData.ReadIntValue(settings, "System/AutoShutdown", "AutoShutdownWarningTimeout", 2).Value; }
            set { XMLData.WriteValue(settings, "System/AutoShutdown", "AutoShutdownWarningTimeout", value, 2); }
        }

        #endregion

        #region Security

        /// <summary>
        /// Enforcement is off by default, and ChangePasswordPeriod defaults to 90.
        /// </summary>
        internal bool EnableChangePasswordEnforcement
        {
            get { return XMLData.ReadBoolValue(settings, "Security", "EnableChangePasswordEnforcement", false).Value; }
            set { XMLData.WriteValue(settings, "Security", "EnableChangePasswordEnforcement", value, false); }
        }

        internal int ChangePasswordPeriod
        {
            get { return XMLData.ReadIntValue(settings, "Security", "ChangePasswordPeriod", 90).Value; }
            set { XMLData.WriteValue(settings, "Security", "ChangePasswordPeriod", value, 90); }
        }

        internal bool ApplyPasswordComplexity
        {
            get { return XMLData.ReadBoolValue(settings, "Security", "ApplyPasswordComplexity", false).Value; }
            set { XMLData.WriteValue(settings, "Security", "ApplyPasswordComplexity", value, false); }
        }

        /// <summary>
        /// The complexity minimums default to a length of 8 and at least one each of upper-case,
        /// lower-case, numeric and special characters.
        /// </summary>
        internal byte PasswordMinLength
        {
            get { return XMLData.ReadByteValue(settings, "Security", "PasswordMinLength", (byte)8).Value; }
            set { XMLData.WriteValue(settings, "Security", "PasswordMinLength", value, (byte)8); }
        }

        internal byte PasswordMinUpper
        {
            get { return XMLData.ReadByteValue(settings, "Security", "PasswordMinUpper", (byte)1).Value; }
            set { XMLData.WriteValue(settings, "Security", "PasswordMinUpper", value, (byte)1); }
        }

        internal byte PasswordMinLower
        {
            get { return XMLData.ReadByteValue(settings, "Security", "PasswordMinLower", (byte)1).Value; }
            set { XMLData.WriteValue(settings, "Security", "PasswordMinLower", value, (byte)1); }
        }

        internal byte PasswordMinNumbers
        {
            get { return XMLData.ReadByteValue(settings, "Security", "PasswordMinNumbers", (byte)1).Value; }
            set { XMLData.WriteValue(settings, "Security", "PasswordMinNumbers", value, (byte)1); }
        }

        internal byte PasswordMinSpecial
        {
            get { return XMLData.ReadByteValue(settings, "Security", "PasswordMinSpecial", (byte)1).Value; }
            set { XMLData.WriteValue(settings, "Security", "PasswordMinSpecial", value, (byte)1); }
        }
        #endregion

        #region Spell

        /// <summary>
        /// The spell options sit under System/Spell, and several use shortened keys (IgnoreDouble,
        /// IgnoreAllCapital, IgnoreDomain, IgnoreWordsDigits, IgnoreNonAlpha). AutoCorrect and the
        /// domain, digit and non-alpha ignores default to true; the rest default to false.
        /// </summary>
        internal bool AutoCorrect
        {
            get { return XMLData.ReadBoolValue(settings, "System/Spell", "AutoCorrect", true).Value; }
            set { XMLData.WriteValue(settings, "System/Spell", "AutoCorrect", value, true); }
        }

        internal bool IgnoreRepeated
        {
            get { return XMLData.ReadBoolValue(settings, "System/Spell", "IgnoreDouble", false).Value; }
            set { XMLData.WriteValue(settings, "System/Spell", "IgnoreDouble", value, false); }
        }

        internal bool IgnoreUppercase
        {
            get { return XMLData.ReadBoolValue(settings, "System/Spell", "IgnoreAllCapital", false).Value; }
            set { XMLData.WriteValue(settings, "System/Spell", "IgnoreAllCapital", value, false); }
        }

        internal bool IgnoreCapitalized
        {
            get { return XMLData.ReadBoolValue(settings, "System/Spell", "IgnoreCapitalized", false).Value; }
            set { XMLData.WriteValue(settings, "System/Spell", "IgnoreCapitalized", value, false); }
        }

        internal bool IgnoreDomainEmailUrl
        {
            get { return XMLData.ReadBoolValue(settings, "System/Spell", "IgnoreDomain", true).Value; }
            set { XMLData.WriteValue(settings, "System/Spell", "IgnoreDomain", value, true); }
        }

        internal bool IgnoreMixedCase
        {
            get { return XMLData.ReadBoolValue(settings, "System/Spell", "IgnoreMixedCase", false).Value; }
            set { XMLData.WriteValue(settings, "System/Spell", "IgnoreMixedCase", value, false); }
        }

        internal bool IgnoreWordsWithNumbers
        {
            get { return XMLData.ReadBoolValue(settings, "System/Spell", "IgnoreWordsDigits", true).Value; }
            set { XMLData.WriteValue(settings, "System/Spell", "IgnoreWordsDigits", value, true); }
        }

        internal bool IgnoreWordsWithNoAlphaChars
        {
            get { return XMLData.ReadBoolValue(settings, "System/Spell", "IgnoreNonAlpha", true).Value; }
            set { XMLData.WriteValue(settings, "System/Spell", "IgnoreNonAlpha", value, true); }
        }
        #endregion

        #endregion

        internal SystemSettingsData()
        {
        }

        /// <summary>
        /// Calls the base first so the inherited content comes before these fields. Under the
        /// Master flag it then writes the settings text, CalendarId and LoginOptions in the order
        /// ReadContent expects.
        /// </summary>
        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            if (dataFlags[CoreDataFlags.Master])
            {
                writer.Write(this.Settings);
                writer.Write(this.CalendarId);
                writer.Write(this.LoginOptions);
            }
        }

        /// <summary>
        /// Mirrors WriteContent: the same flag check and the same order are required, because
        /// values are read back in exactly the order they were written. The settings text is read
        /// with ReadString and assigned through the Settings property.
        /// </summary>
        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            if (dataFlags[CoreDataFlags.Master])
            {
                Settings = reader.ReadString();
                reader.Read(out CalendarId);
                reader.Read(out LoginOptions);
            }
        }
    }
}
