/*
 * Keeps one workspace's system-wide settings as a lockable business entity stored as master data.
 * The settings cover year span, decimal precision, travel rates, accounting hours, auto-shutdown,
 * password rules, file paths and autocorrect flags. Initialize copies in the workspace and its id,
 * then PullContent loads the record and UpdateContent copies it into dataBuffer, which the
 * settings properties read and write through nested shared descriptors. During an edit,
 * UpdateModificationFlags compares dataBuffer with the edit context's original buffer, OnSave
 * checks the year span before the base save, and PushContent copies the buffer into the data
 * object being saved. A base year or span that drops years from the saved period is referred to a
 * server command, and EnsureSystemPeriodIncludes only ever widens. OnChanged tells registered
 * listeners first, then raises the public Changed event.
 */
namespace VALNOTEC.ProPricer.Model
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    using VALNOTEC.ProPricer.General;
    using VALNOTEC.ProPricer.Data;
    using VALNOTEC.ProPricer.Data.Core;
    using VALNOTEC.ProPricer.Data.Core.DTO;
    using VALNOTEC.Core;
    using VALNOTEC.Core.Collections;
    using VALNOTEC.ProPricer.Model;
    using VALNOTEC.ProPricer.Model.Core;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Model.Core.EntityModels;
    using VALNOTEC.ProPricer.Model.Core.Managers;
    using VALNOTEC.ProPricer.Model.General;

    #endregion Using Directives

    /// <summary>
    /// System-wide settings entity, one per workspace. Each public property goes through a nested
    /// descriptor that holds its rules: required, range, precision and conditional read-only.
    /// Values live in dataBuffer, and edits are compared against the original buffer to decide
    /// whether anything changed.
    /// </summary>
    [BODescriptorType(typeof(Descriptor))]
    [BMSingleton]
    [BMRedirectParent]
    public sealed class SystemSettings : BusinessEntity<SystemSettingsData, SystemSettingsDataBuffer, BOEditContext<SystemSettingsDataBuffer>>,
        IParentContent, IPeriodProvider, IAccountingHoursProvider, INotifyChanged
    {
        /// <summary>
        /// Manager handed in by Initialize and exposed unchanged through SubEntityManager. Nothing
        /// in this class assigns it anywhere else, so it is null only on an instance whose
        /// Initialize has not run yet.
        /// </summary>
        private SystemSettingsManager manager;
        /// <summary>
        /// Owning workspace, set once in Initialize. It backs Parent, ParentEntity and
        /// GetParentObject alike, and its Id becomes this entity's id. The settings and the
        /// workspace therefore share one key for loading, saving and locking.
        /// </summary>
        private Workspace parent;

        /// <summary>
        /// Internal access to the manager stored by Initialize. The getter makes no check, so a
        /// read before Initialize returns null rather than failing.
        /// </summary>
        internal SystemSettingsManager SubEntityManager
        {
            get { return this.manager; }
        }

        #region Main

        /// <summary>
        /// Internal listeners that hear about changes before the base notification and the public
        /// Changed event. The field is readonly, so one set lives as long as the object. Only
        /// RegisterChangeListener and UnregisterChangeListener change its contents, and OnChanged
        /// walks it by index.
        /// </summary>
        private readonly SetBuffer<ISystemSettingsChangeListener> changeListeners = new SetBuffer<ISystemSettingsChangeListener>(0);

        #endregion Main

        #region Initialization and Termination

        /// <summary>
        /// Sets nothing. Parent, manager and id stay at their defaults and no content is loaded
        /// until Initialize runs, so no setting should be read between construction and that call.
        /// </summary>
        private SystemSettings()
        {
        }

        /// <summary>
        /// Called once by the owner after construction. The private constructor means instances
        /// come only from the manager.
        /// </summary>
        internal void Initialize(Workspace parent, SystemSettingsManager manager)
        {
            // Parent and manager are stored first, so both are in place when OnPreInitialize and
            // the load below run. The id assignment further down reads the parameter rather than
            // the field, but both hold the same workspace.
            this.parent = parent;
            this.manager = manager;

            // The pre-initialize hook runs before the id is copied and before any content is
            // loaded. Code in it therefore sees the default id and an unloaded buffer, and must
            // not depend on either.
            this.OnPreInitialize();
            // This entity is a singleton per workspace and shares the workspace's id. The id must
            // be set before PullContent, which loads by this.Id.
            this.id = parent.Id;
            // Only master data is loaded, matching SupportedDataFlags.
            this.Initialize(this.PullContent(CoreDataFlags.Master));
        }

        /// <summary>
        /// Static access to the descriptor for this type, usable without an instance.
        /// GetComponentDescriptor returns the same object, so a lookup through the type and one
        /// through an instance agree on every property rule.
        /// </summary>
        public static BODescriptor GetDescriptor()
        {
            return BODescriptor.GetDescriptor<SystemSettings>();
        }

        protected override BODescriptor GetComponentDescriptor()
        {
            return GetDescriptor();
        }

        #endregion Initialization and Termination

        #region Descriptor

        /// <summary>
        /// Maps each property id to its shared descriptor. An id without a line here falls back to
        /// the base descriptor, so a new property needs an entry added here.
        /// </summary>
        private sealed class Descriptor : BODescriptor
        {
            /// <summary>
            /// Resolves a property id by comparing it with each known id in turn and returning the
            /// matching nested descriptor's shared instance. Each id appears once, so the order of
            /// the checks never changes the result. It only changes how many comparisons a lookup
            /// makes, with ids near the end costing the most.
            /// </summary>
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                if (propertyId == PropertyIds.ASCIIDelimiter) return ASCIIDelimiterProperty.GetDescriptor();
                if (propertyId == PropertyIds.BaseYear) return BaseYearProperty.GetDescriptor();
                if (propertyId == PropertyIds.TotalYears) return TotalYearsProperty.GetDescriptor();
                if (propertyId == PropertyIds.DirectRateDecimals) return DirectRateDecimalsProperty.GetDescriptor();
                if (propertyId == PropertyIds.ScheduledRateDisplayDecimals) return ScheduledRateDisplayDecimalsProperty.GetDescriptor();
                if (propertyId == PropertyIds.LearningCurveType) return LearningCurveTypeProperty.GetDescriptor();
                if (propertyId == PropertyIds.EnableChat) return EnableChatProperty.GetDescriptor();
                if (propertyId == PropertyIds.EnableChangeLog) return EnableChangeLogProperty.GetDescriptor();
                if (propertyId == PropertyIds.LoginOptions) return LoginOptionsProperty.GetDescriptor();
                if (propertyId == PropertyIds.EnableMultiCommit) return EnableMultiCommitProperty.GetDescriptor();
                if (propertyId == PropertyIds.QuantityCommit) return QuantityCommitProperty.GetDescriptor();
                if (propertyId == PropertyIds.EnableWeeklyRentalCarRate) return EnableWeeklyRentalCarRateProperty.GetDescriptor();
                if (propertyId == PropertyIds.EnableMultiRentalCarQty) return EnableMultiRentalCarQtyProperty.GetDescriptor();
                if (propertyId == PropertyIds.DaysPerWeek) return DaysPerWeekProperty.GetDescriptor();
                if (propertyId == PropertyIds.EnableMonthlyRentalCarRate) return EnableMonthlyRentalCarRateProperty.GetDescriptor();
                if (propertyId == PropertyIds.DaysPerMonth) return DaysPerMonthProperty.GetDescriptor();
                // These two ids lead to descriptors whose public properties are named
                // MaterialQtyPrecision and AssociatedCostPrecision. The ids, descriptors and
                // buffer fields all say Decimals.
                if (propertyId == PropertyIds.MaterialQtyDecimals) return MaterialQtyDecimalsProperty.GetDescriptor();
                if (propertyId == PropertyIds.AssociatedCostDecimals) return AssociatedCostDecimalsProperty.GetDescriptor();
                if (propertyId == PropertyIds.ShowQtyRangeInCostSource) return ShowQtyRangeInCostSourceProperty.GetDescriptor();
                if (propertyId == PropertyIds.Calendar) return CalendarProperty.GetDescriptor();
                if (propertyId == PropertyIds.AccountingHoursPerMonth) return AccountingHoursPerMonthProperty.GetDescriptor();
                if (propertyId == PropertyIds.AccountingHoursPrecision) return AccountingHoursPrecisionProperty.GetDescriptor();
                if (propertyId == PropertyIds.FiscalYearStart) return FiscalYearStartMonthProperty.GetDescriptor();
                if (propertyId == PropertyIds.FiscalYearDefinition) return FiscalYearDefinitionProperty.GetDescriptor();
                if (propertyId == PropertyIds.EnableAutoShutdown) return EnableAutoShutdownProperty.GetDescriptor();
                if (propertyId == PropertyIds.AutoShutdownTimeout) return AutoShutdownTimeoutProperty.GetDescriptor();
                if (propertyId == PropertyIds.AutoShutdownWarningTimeout) return AutoShutdownWarningTimeoutProperty.GetDescriptor();
                if (propertyId == PropertyIds.EnableChangePasswordEnforcement) return EnableChangePasswordEnforcementProperty.GetDescriptor();
                if (propertyId == PropertyIds.ChangePasswordPeriod) return ChangePasswordPeriodProperty.GetDescriptor();
                if (propertyId == PropertyIds.ApplyPasswordComplexity) return ApplyPasswordComplexityProperty.GetDescriptor();
                if (propertyId == PropertyIds.PasswordMinLength) return PasswordMinLengthProperty.GetDescriptor();
                if (propertyId == PropertyIds.PasswordMinUpper) return PasswordMinUpperProperty.GetDescriptor();
                if (propertyId == PropertyIds.PasswordMinLower) return PasswordMinLowerProperty.GetDescriptor();
                if (propertyId == PropertyIds.PasswordMinNumbers) return PasswordMinNumbersProperty.GetDescriptor();
                if (propertyId == PropertyIds.PasswordMinSpecial) return PasswordMinSpecialProperty.GetDescriptor();
                if (propertyId == PropertyIds.ShowSplashWindow) return ShowSplashWindowProperty.GetDescriptor();
                if (propertyId == PropertyIds.ImportPath) return ImportPathProperty.GetDescriptor();
                if (propertyId == PropertyIds.ExportPath) return ExportPathProperty.GetDescriptor();
                if (propertyId == PropertyIds.ArchivePath) return ArchivePathProperty.GetDescriptor();
                if (propertyId == PropertyIds.AutoCorrect) return AutoCorrectProperty.GetDescriptor();
                if (propertyId == PropertyIds.IgnoreRepeated) return IgnoreRepeatedProperty.GetDescriptor();
                if (propertyId == PropertyIds.IgnoreUppercase) return IgnoreUppercaseProperty.GetDescriptor();
                if (propertyId == PropertyIds.IgnoreCapitalized) return IgnoreCapitalizedProperty.GetDescriptor();
                if (propertyId == PropertyIds.IgnoreDomainEmailUrl) return IgnoreDomainEmailUrlProperty.GetDescriptor();
                if (propertyId == PropertyIds.IgnoreMixedCase) return IgnoreMixedCaseProperty.GetDescriptor();
                if (propertyId == PropertyIds.IgnoreWordsWithNumbers) return IgnoreWordsWithNumbersProperty.GetDescriptor();
                if (propertyId == PropertyIds.IgnoreWordsWithNoAlphaChars) return IgnoreWordsWithNoAlphaCharsProperty.GetDescriptor();

                // Any id not matched above goes to the base descriptor unchanged, and what it
                // returns for such an id is decided there rather than by the rules in this class.
                return base.GetPropertyDescriptor(propertyId);
            }
        }

        #endregion Descriptor

        #region Parent

        /// <summary>
        /// Public view of the owning workspace. ParentEntity and GetParentObject return the same
        /// reference, so all three always agree.
        /// </summary>
        public Workspace Parent
        {
            get { return this.parent; }
        }

        /// <summary>
        /// Typed as Null and always returns null. A per-workspace singleton sits in no collection,
        /// and GetParentCollection gives the framework the same answer.
        /// </summary>
        public Null ParentCollection
        {
            get { return null; }
        }

        /// <summary>
        /// Internal alias of Parent over the same field, with no extra logic.
        /// </summary>
        internal Workspace ParentEntity
        {
            get { return this.parent; }
        }

        /// <summary>
        /// Framework-facing route to the workspace that the public Parent exposes. It lets generic
        /// code walk from the settings up to their workspace without knowing the concrete type.
        /// </summary>
        protected sealed override CoreObject GetParentObject()
        {
            return this.parent;
        }

        /// <summary>
        /// No parent collection, matching ParentCollection. The parent link runs only through the
        /// workspace object returned by GetParentObject.
        /// </summary>
        protected sealed override CoreCollection GetParentCollection()
        {
            return null;
        }

        #endregion Parent

        #region Content and Data Management

        /// <summary>
        /// A save is expressed as an update of the record keyed by this.Id, which is the workspace
        /// id copied in Initialize. No insert command is built here, whatever the state of the
        /// settings.
        /// </summary>
        internal sealed override VALNOTEC.ProPricer.Data.Core.Modification GetUpdateCommand(SystemSettingsData data)
        {
            return VALNOTEC.ProPricer.Data.Core.Modification.UpdateEntity<SystemSettings, SystemSettingsData>(this.Id, data);
        }

        /// <summary>
        /// Loads the record keyed by this.Id with the requested parts. Initialize asks only for the
        /// master part, matching SupportedDataFlags, and UpdateContent ignores the result unless
        /// that part is flagged in it.
        /// </summary>
        protected sealed override SystemSettingsData PullContent(CoreDataFlags flags)
        {
            return this.DataManager.GetEntityData<SystemSettings, SystemSettingsData>(this.Id, flags);
        }

        /// <summary>
        /// Master is the only part this entity declares. That is why UpdateContent, PushContent and
        /// UpdateModificationFlags each deal with that one flag and no other.
        /// </summary>
        internal override CoreDataFlags SupportedDataFlags
        {
            get { return CoreDataFlags.Master; }
        }

        /// <summary>
        /// Edits to these settings take a lock, and GetLockKey derives its key from the id shared
        /// with the workspace.
        /// </summary>
        protected sealed override bool IsLockable()
        {
            return true;
        }

        /// <summary>
        /// The lock key is built from the id as a Guid. That holds because Initialize copies the
        /// workspace id into this entity.
        /// </summary>
        protected sealed override LockKey GetLockKey()
        {
            return LockKey.Create<SystemSettings>((Guid)this.id);
        }

        /// <summary>
        /// Nothing is set up for a new instance here. Values reach the buffer through UpdateContent
        /// after the load in Initialize, or through the property setters.
        /// </summary>
        protected override void OnInitializeNew()
        {
        }

        /// <summary>
        /// Copies loaded data into the buffer, and only when the master part was included in the
        /// load.
        /// </summary>
        protected override void UpdateContent(SystemSettingsData source)
        {
            // A load without the master flag leaves the whole buffer untouched. When the flag is
            // set, each field assigned below is overwritten with the loaded value rather than
            // merged with what the buffer held before.
            if (source.dataFlags[CoreDataFlags.Master])
            {
                // The text is copied as loaded. The one-character and list checks in
                // ASCIIDelimiterProperty apply only when the value is set through the property,
                // not here.
                this.dataBuffer.ASCIIDelimiter = source.ASCIIDelimiter;
                // Base year and span are written straight into the buffer, bypassing
                // SetSystemPeriod. Loading therefore never runs the period check and never sends
                // the server command.
                this.dataBuffer.BaseYear = source.BaseYear;
                this.dataBuffer.TotalYears = source.TotalYears;
                // The 2..6 range on the decimals descriptors is not applied during loading. A
                // stored value outside that range sits in the buffer as it is until someone sets
                // the property again.
                this.dataBuffer.DirectRateDecimals = source.DirectRateDecimals;
                this.dataBuffer.ScheduledRateDisplayDecimals = source.ScheduledRateDisplayDecimals;
                // The stored learning curve value is cast to the enum, so an unknown stored number
                // passes through as an undefined enum value rather than failing here.
                this.dataBuffer.LearningCurveType = (LearningCurveType)source.LearningCurveType;
                this.dataBuffer.EnableChat = source.EnableChat;
                this.dataBuffer.EnableChangeLog = source.EnableChangeLog;
                this.dataBuffer.LoginOptions = source.LoginOptions;
                this.dataBuffer.EnableMultiCommit = source.EnableMultiCommit;
                this.dataBuffer.QuantityCommit = source.QuantityCommit;
                this.dataBuffer.EnableWeeklyRentalCarRate = source.EnableWeeklyRentalCarRate;
                // The data field is EnableWeeklyRentalCarQty while the buffer field is
                // EnableMultiRentalCarQty. PushContent maps the pair back the same way, so the
                // value makes the round trip unchanged.
                this.dataBuffer.EnableMultiRentalCarQty = source.EnableWeeklyRentalCarQty;
                // Days per week is loaded whatever EnableWeeklyRentalCarRate says. The read-only
                // rule on its descriptor only locks editing, and it never clears the stored
                // number.
                this.dataBuffer.DaysPerWeek = source.DaysPerWeek;
                this.dataBuffer.EnableMonthlyRentalCarRate = source.EnableMonthlyRentalCarRate;
                this.dataBuffer.DaysPerMonth = source.DaysPerMonth;
                this.dataBuffer.MaterialQtyDecimals = source.MaterialQtyDecimals;
                this.dataBuffer.AssociatedCostDecimals = source.AssociatedCostDecimals;
                this.dataBuffer.ShowQtyRangeInCostSource = source.ShowQtyRangeInCostSource;
                // The stored calendar id is turned into the shared library instance, which
                // CalendarDataEquals relies on. A missing id yields no calendar.
                this.dataBuffer.Calendar = source.CalendarId.HasValue ? this.ComponentContext.Library.AccountingCalendars.Resolve(source.CalendarId.Value) : null;
                // Flat monthly hours are loaded even when a calendar is set. GetHours falls back
                // to them whenever the calendar yields nothing for a period.
                this.dataBuffer.AccountingHoursPerMonth = source.AccountingHoursPerMonth;
                this.dataBuffer.AccountingHoursPrecision = source.AccountingHoursPrecision;
                // The month number is copied as loaded. The 1..12 range and the January lock on
                // FiscalYearDefinition apply only through their descriptors.
                this.dataBuffer.FiscalYearStartMonth = source.FiscalYearStartMonth;
                // The fiscal year definition is cast the same way as the learning curve type.
                this.dataBuffer.FYDefinition = (FiscalYearDefinition)source.FYDefinition;
                // The auto-shutdown flag and both timeouts are loaded together. The timeouts stay
                // in the buffer while the flag is off, ready for when it is turned on again.
                this.dataBuffer.EnableAutoShutdown = source.EnableAutoShutdown;
                this.dataBuffer.AutoShutdownTimeout = source.AutoShutdownTimeout;
                this.dataBuffer.AutoShutdownWarningTimeout = source.AutoShutdownWarningTimeout;
                // Password settings are copied one to one. The minimums are held even while
                // ApplyPasswordComplexity is off, so turning complexity back on brings back the
                // earlier values.
                this.dataBuffer.EnableChangePasswordEnforcement = source.EnableChangePasswordEnforcement;
                this.dataBuffer.ChangePasswordPeriod = source.ChangePasswordPeriod;
                this.dataBuffer.ApplyPasswordComplexity = source.ApplyPasswordComplexity;
                this.dataBuffer.PasswordMinLength = source.PasswordMinLength;
                this.dataBuffer.PasswordMinUpper = source.PasswordMinUpper;
                this.dataBuffer.PasswordMinLower = source.PasswordMinLower;
                this.dataBuffer.PasswordMinNumbers = source.PasswordMinNumbers;
                this.dataBuffer.PasswordMinSpecial = source.PasswordMinSpecial;

                // Autocorrect
                this.dataBuffer.AutoCorrect = source.AutoCorrect;
                this.dataBuffer.IgnoreRepeated = source.IgnoreRepeated;
                this.dataBuffer.IgnoreUppercase = source.IgnoreUppercase;
                this.dataBuffer.IgnoreCapitalized = source.IgnoreCapitalized;
                this.dataBuffer.IgnoreDomainEmailUrl = source.IgnoreDomainEmailUrl;
                this.dataBuffer.IgnoreMixedCase = source.IgnoreMixedCase;
                this.dataBuffer.IgnoreWordsWithNumbers = source.IgnoreWordsWithNumbers;
                this.dataBuffer.IgnoreWordsWithNoAlphaChars = source.IgnoreWordsWithNoAlphaChars;
            }
        }

        /// <summary>
        /// Writes the buffer into the data object being saved, again only for the master part.
        /// </summary>
        protected override void PushContent(SystemSettingsData target)
        {
            // Only a target flagged for the master part is filled. Without that flag the target
            // leaves this method exactly as it came in.
            if (target.dataFlags[CoreDataFlags.Master])
            {
                // Buffer values are written as they stand. Range and list checks run when
                // properties are set, and the period check runs in OnSave; nothing is validated
                // during this copy.
                target.ASCIIDelimiter = this.dataBuffer.ASCIIDelimiter;
                target.BaseYear = this.dataBuffer.BaseYear;
                target.TotalYears = this.dataBuffer.TotalYears;
                target.DirectRateDecimals = this.dataBuffer.DirectRateDecimals;
                target.ScheduledRateDisplayDecimals = this.dataBuffer.ScheduledRateDisplayDecimals;
                // The buffer value passes through the same enum cast used on load, so a number
                // that loaded as an undefined value goes back out with the same number.
                target.LearningCurveType = (LearningCurveType)this.dataBuffer.LearningCurveType;
                target.EnableChat = this.dataBuffer.EnableChat;
                target.EnableChangeLog = this.dataBuffer.EnableChangeLog;
                target.LoginOptions = this.dataBuffer.LoginOptions;
                target.EnableMultiCommit = this.dataBuffer.EnableMultiCommit;
                target.QuantityCommit = this.dataBuffer.QuantityCommit;
                target.EnableWeeklyRentalCarRate = this.dataBuffer.EnableWeeklyRentalCarRate;
                // Reverse of the renamed mapping in UpdateContent. The raw stored flag is written,
                // not the combined value its descriptor reports while the rate flag is off.
                target.EnableWeeklyRentalCarQty = this.dataBuffer.EnableMultiRentalCarQty;
                target.DaysPerWeek = this.dataBuffer.DaysPerWeek;
                target.EnableMonthlyRentalCarRate = this.dataBuffer.EnableMonthlyRentalCarRate;
                target.DaysPerMonth = this.dataBuffer.DaysPerMonth;
                target.MaterialQtyDecimals = this.dataBuffer.MaterialQtyDecimals;
                target.AssociatedCostDecimals = this.dataBuffer.AssociatedCostDecimals;
                target.ShowQtyRangeInCostSource = this.dataBuffer.ShowQtyRangeInCostSource;
                // The calendar id is written only when a calendar is set. With no calendar, the
                // target keeps whatever id it already holds.
                if (this.dataBuffer.Calendar != null)
                {
                    target.CalendarId = this.dataBuffer.Calendar.Id;
                }
                // Flat hours and their precision are saved whether or not a calendar is assigned,
                // so both are still there if the calendar is later removed.
                target.AccountingHoursPerMonth = this.dataBuffer.AccountingHoursPerMonth;
                target.AccountingHoursPrecision = this.dataBuffer.AccountingHoursPrecision;
                target.FiscalYearStartMonth = this.dataBuffer.FiscalYearStartMonth;
                target.FYDefinition = (FiscalYearDefinition)this.dataBuffer.FYDefinition;
                target.EnableAutoShutdown = this.dataBuffer.EnableAutoShutdown;
                target.AutoShutdownTimeout = this.dataBuffer.AutoShutdownTimeout;
                target.AutoShutdownWarningTimeout = this.dataBuffer.AutoShutdownWarningTimeout;
                target.EnableChangePasswordEnforcement = this.dataBuffer.EnableChangePasswordEnforcement;
                target.ChangePasswordPeriod = this.dataBuffer.ChangePasswordPeriod;
                target.ApplyPasswordComplexity = this.dataBuffer.ApplyPasswordComplexity;
                // Password minimums are saved even while complexity is off, mirroring how they are
                // loaded and compared.
                target.PasswordMinLength = this.dataBuffer.PasswordMinLength;
                target.PasswordMinUpper = this.dataBuffer.PasswordMinUpper;
                target.PasswordMinLower = this.dataBuffer.PasswordMinLower;
                target.PasswordMinNumbers = this.dataBuffer.PasswordMinNumbers;
                target.PasswordMinSpecial = this.dataBuffer.PasswordMinSpecial;

                // Autocorrect
                target.AutoCorrect = this.dataBuffer.AutoCorrect;
                target.IgnoreRepeated = this.dataBuffer.IgnoreRepeated;
                target.IgnoreUppercase = this.dataBuffer.IgnoreUppercase;
                target.IgnoreCapitalized = this.dataBuffer.IgnoreCapitalized;
                target.IgnoreDomainEmailUrl = this.dataBuffer.IgnoreDomainEmailUrl;
                target.IgnoreMixedCase = this.dataBuffer.IgnoreMixedCase;
                target.IgnoreWordsWithNumbers = this.dataBuffer.IgnoreWordsWithNumbers;
                target.IgnoreWordsWithNoAlphaChars = this.dataBuffer.IgnoreWordsWithNoAlphaChars;
            }
        }

        #endregion Content and Data Management

        #region Modification Flags

        /// <summary>
        /// First comparison group, covering the fields copied at the top of UpdateContent. Like the
        /// other multi-field groups it joins comparisons with &amp;&amp;, so it returns false at
        /// the first differing field and skips the rest.
        /// </summary>
        private static bool GeneralDataEquals(SystemSettingsDataBuffer x, SystemSettingsDataBuffer y)
        {
            // ASCIIDelimiter is a string, so == compares its contents ordinally and
            // case-sensitively. A delimiter changed only in letter case counts as a modification.
            return x.ASCIIDelimiter == y.ASCIIDelimiter
                && x.BaseYear == y.BaseYear
                && x.TotalYears == y.TotalYears
                && x.DirectRateDecimals == y.DirectRateDecimals
                && x.ScheduledRateDisplayDecimals == y.ScheduledRateDisplayDecimals
                && x.LearningCurveType == y.LearningCurveType
                && x.EnableChat == y.EnableChat
                && x.EnableChangeLog == y.EnableChangeLog;
        }

        /// <summary>
        /// LoginOptions alone forms this group. An enum compares by its number, so any different
        /// value, named or not, counts as a change.
        /// </summary>
        private static bool LoginDataEquals(SystemSettingsDataBuffer x, SystemSettingsDataBuffer y)
        {
            return x.LoginOptions == y.LoginOptions;
        }

        /// <summary>
        /// QuantityCommit is compared whatever the state of EnableMultiCommit. Its read-only rule
        /// does not exclude it from change detection.
        /// </summary>
        private static bool TransactionDataEquals(SystemSettingsDataBuffer x, SystemSettingsDataBuffer y)
        {
            return x.EnableMultiCommit == y.EnableMultiCommit
                && x.QuantityCommit == y.QuantityCommit;
        }
        
        /// <summary>
        /// Compares the stored EnableMultiRentalCarQty flag, not the combined value its descriptor
        /// reports. Example: with the rate flag off, flipping the stored quantity flag from false
        /// to true leaves the reported value false but still makes this group unequal.
        /// </summary>
        private static bool TravelDataEquals(SystemSettingsDataBuffer x, SystemSettingsDataBuffer y)
        {
            // DaysPerWeek and DaysPerMonth are doubles compared with ==, so only an exact match
            // counts as unchanged. 5.5 against 5.5000001 is a change.
            return x.EnableWeeklyRentalCarRate == y.EnableWeeklyRentalCarRate
                && x.EnableMultiRentalCarQty == y.EnableMultiRentalCarQty
                && x.DaysPerWeek == y.DaysPerWeek
                && x.EnableMonthlyRentalCarRate == y.EnableMonthlyRentalCarRate
                && x.DaysPerMonth == y.DaysPerMonth;
        }

        /// <summary>
        /// Decimal settings for material quantity and associated cost, plus the flag that shows
        /// quantity ranges in the cost source.
        /// </summary>
        private static bool MaterialDataEquals(SystemSettingsDataBuffer x, SystemSettingsDataBuffer y)
        {
            return x.MaterialQtyDecimals == y.MaterialQtyDecimals
                && x.AssociatedCostDecimals == y.AssociatedCostDecimals
                && x.ShowQtyRangeInCostSource == y.ShowQtyRangeInCostSource;
        }

        /// <summary>
        /// The calendar is compared by reference. This works because UpdateContent resolves it
        /// through the library, which yields the shared instance for an id. Two separately built
        /// calendar objects with the same id would count as different.
        /// </summary>
        private static bool CalendarDataEquals(SystemSettingsDataBuffer x, SystemSettingsDataBuffer y)
        {
            // Two null calendars compare equal, while a null and a set calendar do not.
            // AccountingHoursPerMonth is a double and is compared exactly, like the travel day
            // counts.
            return ReferenceEquals(x.Calendar, y.Calendar)
                && x.AccountingHoursPerMonth == y.AccountingHoursPerMonth
                && x.AccountingHoursPrecision == y.AccountingHoursPrecision
                && x.FiscalYearStartMonth == y.FiscalYearStartMonth
                && x.FYDefinition == y.FYDefinition;
        }

        /// <summary>
        /// Flag and both timeouts. The timeouts count as changes even while the flag is off and
        /// they are read-only.
        /// </summary>
        private static bool AutoShutdownEquals(SystemSettingsDataBuffer x, SystemSettingsDataBuffer y)
        {
            return x.EnableAutoShutdown == y.EnableAutoShutdown
                && x.AutoShutdownTimeout == y.AutoShutdownTimeout
                && x.AutoShutdownWarningTimeout == y.AutoShutdownWarningTimeout;
        }

        /// <summary>
        /// All eight password fields. A change to any minimum marks the settings modified even
        /// while complexity is off and that field is locked.
        /// </summary>
        private static bool SecurityEquals(SystemSettingsDataBuffer x, SystemSettingsDataBuffer y)
        {
            return x.EnableChangePasswordEnforcement == y.EnableChangePasswordEnforcement
                && x.ChangePasswordPeriod == y.ChangePasswordPeriod
                && x.ApplyPasswordComplexity == y.ApplyPasswordComplexity
                && x.PasswordMinLength == y.PasswordMinLength
                && x.PasswordMinUpper == y.PasswordMinUpper
                && x.PasswordMinLower == y.PasswordMinLower
                && x.PasswordMinNumbers == y.PasswordMinNumbers
                && x.PasswordMinSpecial == y.PasswordMinSpecial;
        }

        /// <summary>
        /// The three paths are strings compared with ==, ordinal and case-sensitive. Changing only
        /// the letter case of a path is a change, and null and an empty string also differ.
        /// </summary>
        private static bool OtherDataEquals(SystemSettingsDataBuffer x, SystemSettingsDataBuffer y)
        {
            return x.ShowSplashWindow == y.ShowSplashWindow
                && x.ImportPath == y.ImportPath
                && x.ExportPath == y.ExportPath
                && x.ArchivePath == y.ArchivePath
                && x.AutoCorrect == y.AutoCorrect
                && x.IgnoreCapitalized == y.IgnoreCapitalized
                && x.IgnoreDomainEmailUrl == y.IgnoreDomainEmailUrl
                && x.IgnoreMixedCase == y.IgnoreMixedCase
                && x.IgnoreRepeated == y.IgnoreRepeated
                && x.IgnoreUppercase == y.IgnoreUppercase
                && x.IgnoreWordsWithNoAlphaChars == y.IgnoreWordsWithNoAlphaChars
                && x.IgnoreWordsWithNumbers == y.IgnoreWordsWithNumbers;
        }

        /// <summary>
        /// Combines every group comparison. Adding a setting to the buffer means adding it to one
        /// of the groups below, or edits to that setting alone will not count as changes.
        /// </summary>
        private static bool MasterDataEquals(SystemSettingsDataBuffer x, SystemSettingsDataBuffer y)
        {
            // Groups are evaluated in the order written and stop at the first unequal one.
            // Example: if only AutoShutdownTimeout changed, the first five groups and
            // CalendarDataEquals return true, AutoShutdownEquals returns false, and SecurityEquals
            // and OtherDataEquals are never called.
            return GeneralDataEquals(x, y)
                && LoginDataEquals(x, y)
                && TransactionDataEquals(x, y)
                && TravelDataEquals(x, y)
                && MaterialDataEquals(x, y)
                && CalendarDataEquals(x, y)
                && AutoShutdownEquals(x, y)
                && SecurityEquals(x, y)
                && OtherDataEquals(x, y);
        }

        /// <summary>
        /// Only the Master flag exists for this entity. It is set whenever any field compared in
        /// MasterDataEquals differs from the buffer as it was when the edit began. A field missing
        /// from those comparisons would never mark the settings as modified.
        /// </summary>
        protected override void UpdateModificationFlags()
        {
            // The second argument is true when the buffers differ. Example: DaysPerMonth edited
            // from 30 to 30.5 makes TravelDataEquals false, MasterDataEquals false and the Master
            // flag true. Setting it back to 30 clears the flag on the next update, because the
            // comparison is with the original buffer, not with the previous edit.
            this.editContext.SetModificationFlags(CoreDataFlags.Master, !SystemSettings.MasterDataEquals(this.dataBuffer, this.editContext.OriginalDataBuffer));
        }

        /// <summary>
        /// The period check must run before the base save. A narrowing the server rejects then
        /// throws before anything is written.
        /// </summary>
        protected override void OnSave(Transaction transaction)
        {
            // Called with no arguments, so its first test is skipped and the edited span is
            // checked only against the original buffer. Example: original 2020 with 10 years,
            // edited to 2020 with 8 years, fails containment and goes to the server.
            this.EnsureValidSystemPeriod();

            // Reached only when the period check returned without throwing.
            base.OnSave(transaction);
        }

        #endregion Modification Flags

        #region Changed

        /// <summary>
        /// Public notification, raised last in OnChanged after internal listeners and the base
        /// class. Handlers are invoked through SafeInvoke with this entity as the sender.
        /// </summary>
        public event EventHandler Changed;

        /// <summary>
        /// Listeners are held in a set buffer, so registering the same listener twice leaves a
        /// single entry.
        /// </summary>
        internal void RegisterChangeListener(ISystemSettingsChangeListener item)
        {
            // The listener stays registered until UnregisterChangeListener removes it. Nothing
            // else in this class clears the set.
            changeListeners.Add(item);
        }
        internal void UnregisterChangeListener(ISystemSettingsChangeListener item)
        {
            // Later OnChanged passes no longer call the removed listener.
            changeListeners.Remove(item);
        }
        /// <summary>
        /// Change listeners are notified first, then the base class, then the public Changed event.
        /// This lets internal consumers refresh before UI subscribers read the new values.
        /// </summary>
        protected override void OnChanged()
        {
            // Walking the buffer from the end means a listener that unregisters itself during the
            // callback does not shift the positions still to be visited.
            for (int i = changeListeners.Count - 1; i >= 0; i--)
                changeListeners.GetAt(i).OnSystemSettingsChanged();

            // Base change handling runs after all registered listeners have been called and before
            // the public Changed event.
            base.OnChanged();

            // Changed is raised through SafeInvoke, so a handler failure does not stop the
            // notification for the settings object itself.
            if (this.Changed != null)
                this.Changed.SafeInvoke(this);
        }

        #endregion Changed

        #region Validation

        /// <summary>
        /// No entity-level validation rules. Every check lives in the property descriptors and in
        /// the period check on save.
        /// </summary>
        private static readonly BOValidationRule[] rules = Array<BOValidationRule>.Empty;

        /// <summary>
        /// Returns the same empty array on each call, so validating these settings allocates no
        /// rule list.
        /// </summary>
        protected override BOValidationRule[] GetValidationRules()
        {
            return rules;
        }

        #endregion Validation

        #region Properties

        #region ASCIIDelimiter

        /// <summary>
        /// Reads and writes go through the shared descriptor. The required, length and list rules
        /// for the delimiter live there, not in this accessor.
        /// </summary>
        public string ASCIIDelimiter
        {
            get { return ASCIIDelimiterProperty.GetDescriptor().GetValue(this); }
            set { ASCIIDelimiterProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// Plain-text descriptor for the delimiter. The value is required, at most one character
        /// long, and must be one of the display texts of the ASCIIDelimeters values.
        /// </summary>
        public sealed class ASCIIDelimiterProperty : BOPlainTextPropertyDescriptor<SystemSettings>
        {
            /// <summary>
            /// One descriptor serves every SystemSettings instance. It has no instance fields, so
            /// it holds no per-entity state; each call receives the component and works on that
            /// component's dataBuffer.
            /// </summary>
            private static readonly ASCIIDelimiterProperty sharedDescriptor = new ASCIIDelimiterProperty();

            public static ASCIIDelimiterProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            /// <summary>
            /// Passes the id this descriptor answers for. Descriptor.GetPropertyDescriptor matches
            /// the same id to return this shared instance.
            /// </summary>
            private ASCIIDelimiterProperty() : base(PropertyIds.ASCIIDelimiter)
            {
            }

            protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
            {
                return true;
            }

            protected override BOPropertyValue<string> CoreGetValue(SystemSettings component)
            {
                return component.dataBuffer.ASCIIDelimiter;
            }

            protected override void CoreSetValue(SystemSettings component, BOPropertyValue<string> value)
            {
                component.dataBuffer.ASCIIDelimiter = value.Value;
            }

            /// <summary>
            /// The length limit allows a single character, so only one-character display entries
            /// can ever be accepted.
            /// </summary>
            protected override int CoreGetMaxLength(IComponentContext context)
            {
                return 1;
            }

            /// <summary>
            /// The delimiter must match the display text of one of the ASCIIDelimeters values. Each
            /// value's text is looked up under the key "&lt;enum type name&gt;_&lt;value name&gt;".
            /// A value with no matching entry is rejected as not in the list.
            /// </summary>
            protected override void EnsureValidValue(SystemSettings component, BOPropertyValue<string> value)
            {
                // Base checks such as required and length run first. An empty or over-long value
                // fails there before the list comparison.
                base.EnsureValidValue(component, value);

                // Type.Name gives the simple enum name without its namespace, so every lookup key
                // starts with the same prefix.
                string prefix = typeof(ASCIIDelimeters).Name;
                // Each enum value is tried in turn, and the method returns at the first whose
                // display text equals the entered value. The comparison is ordinal and
                // case-sensitive, so a delimiter that differs from the text only in case is
                // rejected.
                foreach (ASCIIDelimeters delimeter in VALNOTEC.Core.EnumDescriptor.GetValues<ASCIIDelimeters>())
                {
                    if (value.Value == DataEnumDisplay.GetEntry(prefix + "_" + delimeter.ToString()))
                    {
                        return;
                    }
                }
                // Reached only when no enum value's display text matched the entered delimiter.
                throw new ProPricerException(BOPropertyExceptionMessage.InvalidValue_NotInList);
            }
        }

        #endregion ASCIIDelimiter

        #region BaseYear

        /// <summary>
        /// Public base year. Its setter ends in SetSystemPeriod through the descriptor's
        /// CoreSetValue, so a new base year goes through the period containment check.
        /// </summary>
        public short BaseYear
        {
            get { return BaseYearProperty.GetDescriptor().GetValue(this); }
            set { BaseYearProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// Short-typed year descriptor. A value is required and must fall within 1950..2199.
        /// </summary>
        public sealed class BaseYearProperty : BOIntegerPropertyDescriptor<SystemSettings, short>
        {
            private static readonly BaseYearProperty sharedDescriptor = new BaseYearProperty();

            public static BaseYearProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private BaseYearProperty() : base(PropertyIds.BaseYear)
            {
            }

            protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
            {
                return true;
            }

            /// <summary>
            /// Base year is limited to 1950..2199 inclusive. With up to 999 total years, EndDate
            /// could pass 2199. The short arithmetic there stays within range: 2199 + 999 = 3198.
            /// </summary>
            protected override ValueRange<short> CoreGetRange(IComponentContext context)
            {
                return BORangeBoundValueTypePropertyDescriptor<SystemSettings, short>.Range(1950, 2199, RangeBounds.Inclusive);
            }

            protected override BOPropertyValue<short> CoreGetValue(SystemSettings component)
            {
                // Reads the buffer directly. StartDate, EndDate and GetSystemPeriod read the same
                // field without going through this descriptor.
                return component.dataBuffer.BaseYear;
            }

            /// <summary>
            /// The setter goes through SetSystemPeriod, so a base year that drops years from the
            /// saved period needs server approval.
            /// </summary>
            protected override void CoreSetValue(SystemSettings component, BOPropertyValue<short> value)
            {
                // Only the base year is passed, so TotalYears is kept and the end moves with the
                // base. Example: from 2020 with 10 years, base 2021 gives 2021..2030. With an
                // original of 2020 and 10 years it fails both containment tests, so the server is
                // asked.
                component.SetSystemPeriod(newBaseYear: value.Value);
            }
        }

        #endregion BaseYear

        #region TotalYears

        /// <summary>
        /// Public span in years counted from BaseYear. EndDate and GetSystemPeriod treat BaseYear +
        /// TotalYears - 1 as the last covered year.
        /// </summary>
        public short TotalYears
        {
            get { return TotalYearsProperty.GetDescriptor().GetValue(this); }
            set { TotalYearsProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// Span descriptor. A value is required and must fall within 1..999, and its setter routes
        /// through SetSystemPeriod like the base year's.
        /// </summary>
        public sealed class TotalYearsProperty : BOIntegerPropertyDescriptor<SystemSettings, short>
        {
            private static readonly TotalYearsProperty sharedDescriptor = new TotalYearsProperty();

            public static TotalYearsProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private TotalYearsProperty() : base(PropertyIds.TotalYears)
            {
            }

            protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
            {
                return true;
            }

            protected override ValueRange<short> CoreGetRange(IComponentContext context)
            {
                // Span of 1..999 years. At least one year keeps EndDate on or after StartDate.
                return BORangeBoundValueTypePropertyDescriptor<SystemSettings, short>.Range(1, 999, RangeBounds.Inclusive);
            }

            protected override BOPropertyValue<short> CoreGetValue(SystemSettings component)
            {
                return component.dataBuffer.TotalYears;
            }

            /// <summary>
            /// Like the base year, a shorter span may need server approval before it is stored.
            /// </summary>
            protected override void CoreSetValue(SystemSettings component, BOPropertyValue<short> value)
            {
                // Only the span is passed, so the base year is kept. Example: buffer and original
                // both 2020 with 10 years and a new span of 8: 2030 <= 2028 fails both tests, so
                // CanChangeSystemPeriod(2020, 8) decides. A span of 12 passes the first test with
                // 2030 <= 2032 and never reaches the server.
                component.SetSystemPeriod(newTotalYears: value.Value);
            }
        }

        #endregion TotalYears

        #region DirectRateDecimals

        public byte DirectRateDecimals
        {
            get { return DirectRateDecimalsProperty.GetDescriptor().GetValue(this); }
            set { DirectRateDecimalsProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// Byte descriptor for the decimals used for direct rates. A value is required and must
        /// fall within 2..6.
        /// </summary>
        public sealed class DirectRateDecimalsProperty : BOIntegerPropertyDescriptor<SystemSettings, byte>
        {
            private static readonly DirectRateDecimalsProperty sharedDescriptor = new DirectRateDecimalsProperty();

            public static DirectRateDecimalsProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private DirectRateDecimalsProperty() : base(PropertyIds.DirectRateDecimals)
            {
            }

            protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
            {
                return true;
            }

            protected override BOPropertyValue<byte> CoreGetValue(SystemSettings component)
            {
                return component.dataBuffer.DirectRateDecimals;
            }

            protected override ValueRange<byte> CoreGetRange(IComponentContext context)
            {
                // Rate decimals range from 2 to 6 inclusive. The same limits apply to scheduled
                // rate display below.
                return BORangeBoundValueTypePropertyDescriptor<SystemSettings, byte>.Range(2, 6, RangeBounds.Inclusive);
            }

            /// <summary>
            /// Stored directly with no side effects. No other code in this class reads this value,
            /// unlike the year settings.
            /// </summary>
            protected override void CoreSetValue(SystemSettings component, BOPropertyValue<byte> value)
            {
                component.dataBuffer.DirectRateDecimals = value.Value;
            }
        }

        #endregion DirectRateDecimals

        #region ScheduledRateDisplayDecimals

        /// <summary>
        /// Public display decimals for scheduled rates, held in its own field apart from
        /// DirectRateDecimals.
        /// </summary>
        public byte ScheduledRateDisplayDecimals
        {
            get { return ScheduledRateDisplayDecimalsProperty.GetDescriptor().GetValue(this); }
            set { ScheduledRateDisplayDecimalsProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// Same required flag and 2..6 range as DirectRateDecimals, but a separate descriptor and
        /// buffer field, so the two settings can differ.
        /// </summary>
        public sealed class ScheduledRateDisplayDecimalsProperty : BOIntegerPropertyDescriptor<SystemSettings, byte>
        {
            private static readonly ScheduledRateDisplayDecimalsProperty sharedDescriptor = new ScheduledRateDisplayDecimalsProperty();

            public static ScheduledRateDisplayDecimalsProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private ScheduledRateDisplayDecimalsProperty() : base(PropertyIds.ScheduledRateDisplayDecimals)
            {
            }

            protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
            {
                return true;
            }

            protected override ValueRange<byte> CoreGetRange(IComponentContext context)
            {
                return BORangeBoundValueTypePropertyDescriptor<SystemSettings, byte>.Range(2, 6, RangeBounds.Inclusive);
            }

            protected override BOPropertyValue<byte> CoreGetValue(SystemSettings component)
            {
                return component.dataBuffer.ScheduledRateDisplayDecimals;
            }

            protected override void CoreSetValue(SystemSettings component, BOPropertyValue<byte> value)
            {
                component.dataBuffer.ScheduledRateDisplayDecimals = value.Value;
            }
        }

        #endregion ScheduledRateDisplayDecimals

        #region LearningCurveType

        /// <summary>
        /// Enum setting with no required flag, range or read-only rule of its own here. The enum
        /// descriptor base decides which values it accepts.
        /// </summary>
        public LearningCurveType LearningCurveType
        {
            get { return LearningCurveTypeProperty.GetDescriptor().GetValue(this); }
            set { LearningCurveTypeProperty.GetDescriptor().SetValue(this, value); }
        }

        public sealed class LearningCurveTypeProperty : BOEnumPropertyDescriptor<SystemSettings, LearningCurveType>
        {
            private static readonly LearningCurveTypeProperty sharedDescriptor = new LearningCurveTypeProperty();

            public static LearningCurveTypeProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private LearningCurveTypeProperty() : base(PropertyIds.LearningCurveType)
            {
            }

            protected override BOPropertyValue<LearningCurveType> CoreGetValue(SystemSettings component)
            {
                return component.dataBuffer.LearningCurveType;
            }

            protected override void CoreSetValue(SystemSettings component, BOPropertyValue<LearningCurveType> value)
            {
                component.dataBuffer.LearningCurveType = value.Value;
            }
        }

        #endregion LearningCurveType

        #region EnableChat

        /// <summary>
        /// Boolean setting with no extra rules. It belongs to the general group compared in
        /// GeneralDataEquals.
        /// </summary>
        public bool EnableChat
        {
            get { return EnableChatProperty.GetDescriptor().GetValue(this); }
            set { EnableChatProperty.GetDescriptor().SetValue(this, value); }
        }

        public sealed class EnableChatProperty : BOBooleanPropertyDescriptor<SystemSettings>
        {
            private static readonly EnableChatProperty sharedDescriptor = new EnableChatProperty();

            public static EnableChatProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private EnableChatProperty() : base(PropertyIds.EnableChat)
            {
            }

            protected override BOPropertyValue<bool> CoreGetValue(SystemSettings component)
            {
                return component.dataBuffer.EnableChat;
            }

            protected override void CoreSetValue(SystemSettings component, BOPropertyValue<bool> value)
            {
                component.dataBuffer.EnableChat = value.Value;
            }
        }

        #endregion EnableChat

        #region EnableChangeLog

        /// <summary>
        /// Both the current and the original value of this setting feed IsChangeLogEnabled below.
        /// </summary>
        public bool EnableChangeLog
        {
            get { return EnableChangeLogProperty.GetDescriptor().GetValue(this); }
            set { EnableChangeLogProperty.GetDescriptor().SetValue(this, value); }
        }

        public sealed class EnableChangeLogProperty : BOBooleanPropertyDescriptor<SystemSettings>
        {
            private static readonly EnableChangeLogProperty sharedDescriptor = new EnableChangeLogProperty();

            public static EnableChangeLogProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private EnableChangeLogProperty() : base(PropertyIds.EnableChangeLog)
            {
            }

            protected override BOPropertyValue<bool> CoreGetValue(SystemSettings component)
            {
                return component.dataBuffer.EnableChangeLog;
            }

            protected override void CoreSetValue(SystemSettings component, BOPropertyValue<bool> value)
            {
                component.dataBuffer.EnableChangeLog = value.Value;
            }
        }

        #endregion EnableChangeLog

        /// <summary>
        /// True while either the edited value or the value at the start of the edit is on. An edit
        /// that turns the change log off is therefore still treated as logged until it is saved. An
        /// edit that turns it on is logged at once.
        /// </summary>
        internal bool IsChangeLogEnabled()
        {
            // The null-conditionals make this usable outside an edit, when there may be no edit
            // context or original buffer. In that case only the current value counts.
            return this.dataBuffer.EnableChangeLog
                || (this.editContext?.OriginalDataBuffer?.EnableChangeLog == true);
        }

        #region LoginOptions

        /// <summary>
        /// Enum setting, and the only field in LoginDataEquals.
        /// </summary>
        public LoginOptions LoginOptions
        {
            get { return LoginOptionsProperty.GetDescriptor().GetValue(this); }
            set { LoginOptionsProperty.GetDescriptor().SetValue(this, value); }
        }

        public sealed class LoginOptionsProperty : BOEnumPropertyDescriptor<SystemSettings, LoginOptions>
        {
            private static readonly LoginOptionsProperty sharedDescriptor = new LoginOptionsProperty();

            public static LoginOptionsProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private LoginOptionsProperty() : base(PropertyIds.LoginOptions)
            {
            }

            protected override BOPropertyValue<LoginOptions> CoreGetValue(SystemSettings component)
            {
                return component.dataBuffer.LoginOptions;
            }

            protected override void CoreSetValue(SystemSettings component, BOPropertyValue<LoginOptions> value)
            {
                component.dataBuffer.LoginOptions = value.Value;
            }
        }

        #endregion LoginOptions

        #region EnableMultiCommit

        /// <summary>
        /// Turning this on makes QuantityCommit editable. Turning it off locks the quantity without
        /// clearing it.
        /// </summary>
        public bool EnableMultiCommit
        {
            get { return EnableMultiCommitProperty.GetDescriptor().GetValue(this); }
            set { EnableMultiCommitProperty.GetDescriptor().SetValue(this, value); }
        }

        public sealed class EnableMultiCommitProperty : BOBooleanPropertyDescriptor<SystemSettings>
        {
            private static readonly EnableMultiCommitProperty sharedDescriptor = new EnableMultiCommitProperty();

            public static EnableMultiCommitProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private EnableMultiCommitProperty() : base(PropertyIds.EnableMultiCommit)
            {
            }

            protected override BOPropertyValue<bool> CoreGetValue(SystemSettings component)
            {
                return component.dataBuffer.EnableMultiCommit;
            }

            protected override void CoreSetValue(SystemSettings component, BOPropertyValue<bool> value)
            {
                component.dataBuffer.EnableMultiCommit = value.Value;
            }
        }

        #endregion EnableMultiCommit

        #region QuantityCommit

        /// <summary>
        /// Integer quantity used with multi-commit. A value is required, and the descriptor sets no
        /// range of its own.
        /// </summary>
        public int QuantityCommit
        {
            get { return QuantityCommitProperty.GetDescriptor().GetValue(this); }
            set { QuantityCommitProperty.GetDescriptor().SetValue(this, value); }
        }
        /// <summary>
        /// Numeric descriptor without a CoreGetRange override, unlike the integer settings
        /// elsewhere in this class, so any limits come from the base type.
        /// </summary>
        public sealed class QuantityCommitProperty : BONumericPropertyDescriptor<SystemSettings, int>
        {
            private static readonly QuantityCommitProperty sharedDescriptor = new QuantityCommitProperty();

            public static QuantityCommitProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private QuantityCommitProperty() : base(PropertyIds.QuantityCommit)
            {
            }

            protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
            {
                return true;
            }

            /// <summary>
            /// Declares the read-only state as decided per instance, with true as the default when
            /// no instance is at hand.
            /// </summary>
            protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
            {
                return BOPropertyAttribute.Dynamic(true);
            }

            /// <summary>
            /// The commit quantity can be edited only while multi-commit is on. Turning
            /// multi-commit off keeps the last quantity in the buffer.
            /// </summary>
            protected override bool CoreIsReadOnly(SystemSettings component)
            {
                return component.dataBuffer.EnableMultiCommit == false;
            }

            protected override BOPropertyValue<int> CoreGetValue(SystemSettings component)
            {
                return component.dataBuffer.QuantityCommit;
            }

            protected override void CoreSetValue(SystemSettings component, BOPropertyValue<int> value)
            {
                // Stored as given. This method does not check EnableMultiCommit itself; the lock
                // is expressed only through CoreIsReadOnly.
                component.dataBuffer.QuantityCommit = value.Value;
            }
        }

        #endregion QuantityCommit

        #region EnableWeeklyRentalCarRate

        /// <summary>
        /// Gates DaysPerWeek, which can be edited only while this flag is on.
        /// </summary>
        public bool EnableWeeklyRentalCarRate
        {
            get { return EnableWeeklyRentalCarRateProperty.GetDescriptor().GetValue(this); }
            set { EnableWeeklyRentalCarRateProperty.GetDescriptor().SetValue(this, value); }
        }

        public sealed class EnableWeeklyRentalCarRateProperty : BOBooleanPropertyDescriptor<SystemSettings>
        {
            private static readonly EnableWeeklyRentalCarRateProperty sharedDescriptor = new EnableWeeklyRentalCarRateProperty();

            public static EnableWeeklyRentalCarRateProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private EnableWeeklyRentalCarRateProperty() : base(PropertyIds.EnableWeeklyRentalCarRate)
            {
            }

            protected override BOPropertyValue<bool> CoreGetValue(SystemSettings component)
            {
                return component.dataBuffer.EnableWeeklyRentalCarRate;
            }

            protected override void CoreSetValue(SystemSettings component, BOPropertyValue<bool> value)
            {
                component.dataBuffer.EnableWeeklyRentalCarRate = value.Value;
            }
        }

        #endregion EnableWeeklyRentalCarRate

        #region EnableMultiRentalCarQty

        /// <summary>
        /// The public value is the combined one from CoreGetValue, so reading it can give a
        /// different result from the value last assigned.
        /// </summary>
        public bool EnableMultiRentalCarQty
        {
            get { return EnableMultiRentalCarQtyProperty.GetDescriptor().GetValue(this); }
            set { EnableMultiRentalCarQtyProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// Boolean descriptor whose value and editability both depend on the buffer's
        /// EnableMultiRentalCarRate flag.
        /// </summary>
        public sealed class EnableMultiRentalCarQtyProperty : BOBooleanPropertyDescriptor<SystemSettings>
        {
            private static readonly EnableMultiRentalCarQtyProperty sharedDescriptor = new EnableMultiRentalCarQtyProperty();

            public static EnableMultiRentalCarQtyProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            /// <summary>
            /// Read-only state is decided per instance, defaulting to true.
            /// </summary>
            protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
            {
                return BOPropertyAttribute.Dynamic(true);
            }

            protected override bool CoreIsReadOnly(SystemSettings component)
            {
                // Editable only while the buffer's EnableMultiRentalCarRate flag is on. The same
                // flag gates the value CoreGetValue reports, so the property always reads false
                // while it is locked.
                return !component.dataBuffer.EnableMultiRentalCarRate;
            }

            private EnableMultiRentalCarQtyProperty() : base(PropertyIds.EnableMultiRentalCarQty)
            {
            }

            /// <summary>
            /// Reports true only when both the stored quantity flag and the rate flag are set. A
            /// stored true therefore reads as false while the rate flag is off.
            /// </summary>
            protected override BOPropertyValue<bool> CoreGetValue(SystemSettings component)
            {
                return component.dataBuffer.EnableMultiRentalCarQty && component.dataBuffer.EnableMultiRentalCarRate;
            }

            protected override void CoreSetValue(SystemSettings component, BOPropertyValue<bool> value)
            {
                // The raw value is stored even while the rate flag is off. Example: with the rate
                // off, setting true still reads false, but once the rate flag turns on it reads
                // true without being set again.
                component.dataBuffer.EnableMultiRentalCarQty = value.Value;
            }
        }

        #endregion EnableMultiRentalCarQty

        #region DaysPerWeek

        /// <summary>
        /// Days counted per week for weekly car rates, stored as a double.
        /// </summary>
        public double DaysPerWeek
        {
            get { return DaysPerWeekProperty.GetDescriptor().GetValue(this); }
            set { DaysPerWeekProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// Decimal descriptor over a double. A value is required, with two decimals and range 5..7,
        /// and it is locked while weekly car rates are off.
        /// </summary>
        public sealed class DaysPerWeekProperty : BODecimalPropertyDescriptor<SystemSettings>
        {
            private static readonly DaysPerWeekProperty sharedDescriptor = new DaysPerWeekProperty();

            public static DaysPerWeekProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private DaysPerWeekProperty() : base(PropertyIds.DaysPerWeek)
            {
            }

            protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
            {
                return true;
            }

            protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
            {
                return BOPropertyAttribute.Dynamic(true);
            }

            /// <summary>
            /// Days per week matter only with weekly car rates, so the value is locked while those
            /// are off.
            /// </summary>
            protected override bool CoreIsReadOnly(SystemSettings component)
            {
                return !component.dataBuffer.EnableWeeklyRentalCarRate;
            }

            /// <summary>
            /// Two decimal places for this value. Combined with the 5..7 range, values such as 5.25
            /// fit.
            /// </summary>
            protected override int? CoreGetPrecision(IComponentContext context)
            {
                return 2;
            }

            protected override ValueRange<double> CoreGetRange(IComponentContext context)
            {
                // 5 to 7 days with two decimals, so 5.5 is allowed and 4.99 is not.
                return BORangeBoundValueTypePropertyDescriptor<SystemSettings, double>.Range(5, 7, RangeBounds.Inclusive);
            }

            protected override BOPropertyValue<double> CoreGetValue(SystemSettings component)
            {
                return component.dataBuffer.DaysPerWeek;
            }

            protected override void CoreSetValue(SystemSettings component, BOPropertyValue<double> value)
            {
                // Written as given. The precision and range rules are declared on this descriptor,
                // not checked in this method.
                component.dataBuffer.DaysPerWeek = value.Value;
            }
        }

        #endregion DaysPerWeek

        #region EnableMonthlyRentalCarRate

        /// <summary>
        /// Gates DaysPerMonth the way the weekly flag gates DaysPerWeek.
        /// </summary>
        public bool EnableMonthlyRentalCarRate
        {
            get { return EnableMonthlyRentalCarRateProperty.GetDescriptor().GetValue(this); }
            set { EnableMonthlyRentalCarRateProperty.GetDescriptor().SetValue(this, value); }
        }

        public sealed class EnableMonthlyRentalCarRateProperty : BOBooleanPropertyDescriptor<SystemSettings>
        {
            private static readonly EnableMonthlyRentalCarRateProperty sharedDescriptor = new EnableMonthlyRentalCarRateProperty();

            public static EnableMonthlyRentalCarRateProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private EnableMonthlyRentalCarRateProperty() : base(PropertyIds.EnableMonthlyRentalCarRate)
            {
            }

            protected override BOPropertyValue<bool> CoreGetValue(SystemSettings component)
            {
                return component.dataBuffer.EnableMonthlyRentalCarRate;
            }

            protected override void CoreSetValue(SystemSettings component, BOPropertyValue<bool> value)
            {
                component.dataBuffer.EnableMonthlyRentalCarRate = value.Value;
            }
        }

        #endregion EnableMonthlyRentalCarRate

        #region DaysPerMonth

        public double DaysPerMonth
        {
            get { return DaysPerMonthProperty.GetDescriptor().GetValue(this); }
            set { DaysPerMonthProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// Decimal descriptor for the monthly day count. A value is required, with two decimals and
        /// range 28..31, and it is editable only while monthly car rates are on.
        /// </summary>
        public sealed class DaysPerMonthProperty : BODecimalPropertyDescriptor<SystemSettings>
        {
            private static readonly DaysPerMonthProperty sharedDescriptor = new DaysPerMonthProperty();

            public static DaysPerMonthProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private DaysPerMonthProperty() : base(PropertyIds.DaysPerMonth)
            {
            }

            protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
            {
                return true;
            }

            protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
            {
                return BOPropertyAttribute.Dynamic(true);
            }

            /// <summary>
            /// Locked while monthly car rates are off.
            /// </summary>
            protected override bool CoreIsReadOnly(SystemSettings component)
            {
                return component.dataBuffer.EnableMonthlyRentalCarRate == false;
            }

            protected override int? CoreGetPrecision(IComponentContext context)
            {
                return 2;
            }

            protected override ValueRange<double> CoreGetRange(IComponentContext context)
            {
                // 28 to 31 days with two decimals, covering the length of any calendar month.
                return BORangeBoundValueTypePropertyDescriptor<SystemSettings, double>.Range(28, 31, RangeBounds.Inclusive);
            }

            protected override BOPropertyValue<double> CoreGetValue(SystemSettings component)
            {
                return component.dataBuffer.DaysPerMonth;
            }

            protected override void CoreSetValue(SystemSettings component, BOPropertyValue<double> value)
            {
                component.dataBuffer.DaysPerMonth = value.Value;
            }
        }

        #endregion DaysPerMonth

        #region MaterialQtyDecimals

        /// <summary>
        /// The public name says Precision while the descriptor and buffer say Decimals. All three
        /// refer to the same stored value.
        /// </summary>
        public byte MaterialQtyPrecision
        {
            get { return MaterialQtyDecimalsProperty.GetDescriptor().GetValue(this); }
            set { MaterialQtyDecimalsProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// Byte descriptor for material quantity decimals. A value is required and must fall within
        /// 0..6, with no read-only rule.
        /// </summary>
        public sealed class MaterialQtyDecimalsProperty : BOIntegerPropertyDescriptor<SystemSettings, byte>
        {
            private static readonly MaterialQtyDecimalsProperty sharedDescriptor = new MaterialQtyDecimalsProperty();

            public static MaterialQtyDecimalsProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private MaterialQtyDecimalsProperty() : base(PropertyIds.MaterialQtyDecimals)
            {
            }

            protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
            {
                return true;
            }

            protected override ValueRange<byte> CoreGetRange(IComponentContext context)
            {
                // Zero decimals is allowed here, unlike the rate settings, so whole-number
                // quantities are possible.
                return BORangeBoundValueTypePropertyDescriptor<SystemSettings, byte>.Range(0, 6, RangeBounds.Inclusive);
            }

            protected override BOPropertyValue<byte> CoreGetValue(SystemSettings component)
            {
                return component.dataBuffer.MaterialQtyDecimals;
            }

            protected override void CoreSetValue(SystemSettings component, BOPropertyValue<byte> value)
            {
                component.dataBuffer.MaterialQtyDecimals = value.Value;
            }
        }

        #endregion MaterialQtyDecimals

        #region AssociatedCostDecimals

        /// <summary>
        /// Same naming split as MaterialQtyPrecision: the public name says Precision, while the
        /// descriptor and buffer field say Decimals.
        /// </summary>
        public byte AssociatedCostPrecision
        {
            get { return AssociatedCostDecimalsProperty.GetDescriptor().GetValue(this); }
            set { AssociatedCostDecimalsProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// Required byte within 0..6, matching the material quantity decimals but stored
        /// separately.
        /// </summary>
        public sealed class AssociatedCostDecimalsProperty : BOIntegerPropertyDescriptor<SystemSettings, byte>
        {
            private static readonly AssociatedCostDecimalsProperty sharedDescriptor = new AssociatedCostDecimalsProperty();

            public static AssociatedCostDecimalsProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private AssociatedCostDecimalsProperty() : base(PropertyIds.AssociatedCostDecimals)
            {
            }

            protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
            {
                return true;
            }

            protected override ValueRange<byte> CoreGetRange(IComponentContext context)
            {
                return BORangeBoundValueTypePropertyDescriptor<SystemSettings, byte>.Range(0, 6, RangeBounds.Inclusive);
            }

            protected override BOPropertyValue<byte> CoreGetValue(SystemSettings component)
            {
                return component.dataBuffer.AssociatedCostDecimals;
            }

            protected override void CoreSetValue(SystemSettings component, BOPropertyValue<byte> value)
            {
                component.dataBuffer.AssociatedCostDecimals = value.Value;
            }
        }

        #endregion AssociatedCostDecimals

        #region ShowQtyRangeInCostSource

        /// <summary>
        /// Boolean display flag with no extra rules, compared in MaterialDataEquals.
        /// </summary>
        public bool ShowQtyRangeInCostSource
        {
            get { return ShowQtyRangeInCostSourceProperty.GetDescriptor().GetValue(this); }
            set { ShowQtyRangeInCostSourceProperty.GetDescriptor().SetValue(this, value); }
        }

        public sealed class ShowQtyRangeInCostSourceProperty : BOBooleanPropertyDescriptor<SystemSettings>
        {
            private static readonly ShowQtyRangeInCostSourceProperty sharedDescriptor = new ShowQtyRangeInCostSourceProperty();

            public static ShowQtyRangeInCostSourceProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private ShowQtyRangeInCostSourceProperty() : base(PropertyIds.ShowQtyRangeInCostSource)
            {
            }

            protected override BOPropertyValue<bool> CoreGetValue(SystemSettings component)
            {
                return component.dataBuffer.ShowQtyRangeInCostSource;
            }

            protected override void CoreSetValue(SystemSettings component, BOPropertyValue<bool> value)
            {
                component.dataBuffer.ShowQtyRangeInCostSource = value.Value;
            }
        }

        #endregion ShowQtyRangeInCostSource

        #region Calendar

        /// <summary>
        /// Public calendar accessor. After loading, the value is the shared library instance, which
        /// the reference comparison in CalendarDataEquals relies on.
        /// </summary>
        public AccountingCalendar AccountingCalendar
        {
            // Reads null when the data model does not support accounting calendars, whatever is
            // stored. Callers such as GetHours then use the flat monthly hours.
            get { return DataModel.SupportsAccountingCalendar ? CalendarProperty.GetDescriptor().GetValue(this) : null; }
            set { CalendarProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// Reference descriptor holding an AccountingCalendar object rather than an id. The id is
        /// used only when loading and saving.
        /// </summary>
        public sealed class CalendarProperty : BOReferencePropertyDescriptor<SystemSettings, AccountingCalendar>
        {
            private static readonly CalendarProperty sharedDescriptor = new CalendarProperty();

            public static CalendarProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private CalendarProperty() : base(PropertyIds.Calendar)
            {
            }

            /// <summary>
            /// The property is marked undefined in that same case, so it is hidden rather than
            /// shown as empty.
            /// </summary>
            protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
            {
                return !DataModel.SupportsAccountingCalendar;
            }

            protected override BOPropertyValue<AccountingCalendar> CoreGetValue(SystemSettings component)
            {
                // Returns the buffer value whatever the data model supports. Only the public
                // AccountingCalendar getter turns it into null.
                return component.dataBuffer.Calendar;
            }

            protected override void CoreSetValue(SystemSettings component, BOPropertyValue<AccountingCalendar> value)
            {
                // Stores the instance as given. Saving later writes its Id, and change detection
                // compares this reference with the original one.
                component.dataBuffer.Calendar = value.Value;
            }
        }

        #endregion AccountingCalendar

        #region AccountingHoursPerMonth

        /// <summary>
        /// Flat hours per month, used by GetHours whenever no calendar value is available for a
        /// period.
        /// </summary>
        public double AccountingHoursPerMonth
        {
            get { return AccountingHoursPerMonthProperty.GetDescriptor().GetValue(this); }
            set { AccountingHoursPerMonthProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// Decimal descriptor whose precision follows AccountingHoursPrecision on each instance. A
        /// value is required and must fall within 1..744.
        /// </summary>
        public sealed class AccountingHoursPerMonthProperty : BODecimalPropertyDescriptor<SystemSettings>
        {
            private static readonly AccountingHoursPerMonthProperty sharedDescriptor = new AccountingHoursPerMonthProperty();

            public static AccountingHoursPerMonthProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private AccountingHoursPerMonthProperty() : base(PropertyIds.AccountingHoursPerMonth)
            {
            }

            protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
            {
                return true;
            }

            /// <summary>
            /// Precision is declared as dynamic with 0 as the default when there is no instance.
            /// The per-instance value comes from AccountingHoursPrecision.
            /// </summary>
            protected override int? CoreGetPrecision(IComponentContext context)
            {
                return (int?)BOPropertyAttribute.Dynamic<int?>(0);
            }

            /// <summary>
            /// Changing AccountingHoursPrecision changes how many decimals this value accepts.
            /// Example: precision 2 allows 173.33.
            /// </summary>
            protected override int? CoreGetPrecision(SystemSettings component)
            {
                // Reads the public AccountingHoursPrecision property, so the value goes through
                // that property's descriptor, and the byte widens to int for the return.
                return component.AccountingHoursPrecision;
            }

            protected override ValueRange<double> CoreGetRange(IComponentContext context)
            {
                // 1 to 744 hours. 744 is 31 days × 24 hours, the longest month counted around the
                // clock.
                return BORangeBoundValueTypePropertyDescriptor<SystemSettings, double>.Range(1, 744, RangeBounds.Inclusive);
            }

            protected override BOPropertyValue<double> CoreGetValue(SystemSettings component)
            {
                return component.dataBuffer.AccountingHoursPerMonth;
            }

            protected override void CoreSetValue(SystemSettings component, BOPropertyValue<double> value)
            {
                component.dataBuffer.AccountingHoursPerMonth = value.Value;
            }
        }

        #endregion AccountingHoursPerMonth

        #region AccountingHoursPrecision

        /// <summary>
        /// Decimals for AccountingHoursPerMonth. A value is required and must fall within 0..6.
        /// </summary>
        public byte AccountingHoursPrecision
        {
            get { return AccountingHoursPrecisionProperty.GetDescriptor().GetValue(this); }
            set { AccountingHoursPrecisionProperty.GetDescriptor().SetValue(this, value); }
        }

        public sealed class AccountingHoursPrecisionProperty : BOIntegerPropertyDescriptor<SystemSettings, byte>
        {
            private static readonly AccountingHoursPrecisionProperty sharedDescriptor = new AccountingHoursPrecisionProperty();

            public static AccountingHoursPrecisionProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private AccountingHoursPrecisionProperty() : base(PropertyIds.AccountingHoursPrecision)
            {
            }

            protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
            {
                return true;
            }

            protected override ValueRange<byte> CoreGetRange(IComponentContext context)
            {
                // 0 to 6 decimals. This value sets the precision of AccountingHoursPerMonth.
                return BORangeBoundValueTypePropertyDescriptor<SystemSettings, byte>.Range(0, 6, RangeBounds.Inclusive);
            }

            protected override BOPropertyValue<byte> CoreGetValue(SystemSettings component)
            {
                return component.dataBuffer.AccountingHoursPrecision;
            }

            protected override void CoreSetValue(SystemSettings component, BOPropertyValue<byte> value)
            {
                // Only the precision field is written. AccountingHoursPerMonth is not touched
                // here, so a stored value keeps its digits until it is set again.
                component.dataBuffer.AccountingHoursPrecision = value.Value;
            }
        }

        #endregion AccountingHoursPrecision

        #region FiscalYearStartMonth

        /// <summary>
        /// Public name FiscalStartMonth, descriptor FiscalYearStartMonthProperty, id
        /// FiscalYearStart and buffer field FiscalYearStartMonth all lead to the same month number.
        /// </summary>
        public byte FiscalStartMonth
        {
            get { return FiscalYearStartMonthProperty.GetDescriptor().GetValue(this); }
            set { FiscalYearStartMonthProperty.GetDescriptor().SetValue(this, value); }
        }

        public sealed class FiscalYearStartMonthProperty : BOIntegerPropertyDescriptor<SystemSettings, byte>
        {
            private static readonly FiscalYearStartMonthProperty sharedDescriptor = new FiscalYearStartMonthProperty();

            public static FiscalYearStartMonthProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private FiscalYearStartMonthProperty() : base(PropertyIds.FiscalYearStart)
            {
            }

            protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
            {
                return true;
            }

            protected override ValueRange<byte> CoreGetRange(IComponentContext context)
            {
                // Month number from 1 (January) to 12.
                return BORangeBoundValueTypePropertyDescriptor<SystemSettings, byte>.Range(1, 12, RangeBounds.Inclusive);
            }

            protected override BOPropertyValue<byte> CoreGetValue(SystemSettings component)
            {
                return component.dataBuffer.FiscalYearStartMonth;
            }

            protected override void CoreSetValue(SystemSettings component, BOPropertyValue<byte> value)
            {
                // Changing the month can switch FiscalYearDefinition between editable and locked,
                // because that descriptor tests for month 1.
                component.dataBuffer.FiscalYearStartMonth = value.Value;
            }
        }

        #endregion FiscalYearStartMonth

        #region FiscalYearDefinition

        /// <summary>
        /// Enum setting that is editable only while the fiscal year starts in a month other than
        /// January.
        /// </summary>
        public FiscalYearDefinition FiscalYearDefinition
        {
            get { return FiscalYearDefinitionProperty.GetDescriptor().GetValue(this); }
            set { FiscalYearDefinitionProperty.GetDescriptor().SetValue(this, value); }
        }

        public sealed class FiscalYearDefinitionProperty : BOEnumPropertyDescriptor<SystemSettings, FiscalYearDefinition>
        {
            private static readonly FiscalYearDefinitionProperty sharedDescriptor = new FiscalYearDefinitionProperty();

            public static FiscalYearDefinitionProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private FiscalYearDefinitionProperty() : base(PropertyIds.FiscalYearDefinition)
            {
            }

            /// <summary>
            /// Dynamic read-only state, defaulting to editable when no instance is available.
            /// </summary>
            protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
            {
                return BOPropertyAttribute.Dynamic(false);
            }

            /// <summary>
            /// With a January start the fiscal year matches the calendar year, so the definition
            /// has no effect and is locked.
            /// </summary>
            protected override bool CoreIsReadOnly(SystemSettings component)
            {
                // Example: start month 4 leaves the definition editable, and start month 1 locks
                // it. The stored definition is kept in both cases, because nothing here clears it.
                return component.DataBuffer.FiscalYearStartMonth == 1;
            }

            protected override BOPropertyValue<FiscalYearDefinition> CoreGetValue(SystemSettings component)
            {
                return component.dataBuffer.FYDefinition;
            }

            protected override void CoreSetValue(SystemSettings component, BOPropertyValue<FiscalYearDefinition> value)
            {
                // Writes the buffer without looking at the start month. The January lock is
                // expressed only by CoreIsReadOnly.
                component.dataBuffer.FYDefinition = value.Value;
            }
        }

        #endregion FiscalYearDefinition

        #region EnableAutoShutdown

        /// <summary>
        /// Gates AutoShutdownTimeout and AutoShutdownWarningTimeout, which are editable only while
        /// this is on.
        /// </summary>
        public bool EnableAutoShutdown
        {
            get { return EnableAutoShutdownProperty.GetDescriptor().GetValue(this); }
            set { EnableAutoShutdownProperty.GetDescriptor().SetValue(this, value); }
        }

        public sealed class EnableAutoShutdownProperty : BOBooleanPropertyDescriptor<SystemSettings>
        {
            private static readonly EnableAutoShutdownProperty sharedDescriptor = new EnableAutoShutdownProperty();

            public static EnableAutoShutdownProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private EnableAutoShutdownProperty() : base(PropertyIds.EnableAutoShutdown)
            {
            }

            protected override BOPropertyValue<bool> CoreGetValue(SystemSettings component)
            {
                return component.dataBuffer.EnableAutoShutdown;
            }

            protected override void CoreSetValue(SystemSettings component, BOPropertyValue<bool> value)
            {
                component.dataBuffer.EnableAutoShutdown = value.Value;
            }
        }

        #endregion EnableAutoShutdown

        #region AutoShutdownTimeout

        /// <summary>
        /// System-wide idle timeout. ActualAutoShutdownTimeout reads the buffer field behind it as
        /// the fallback when the user has no value of their own.
        /// </summary>
        public int AutoShutdownTimeout
        {
            get { return AutoShutdownTimeoutProperty.GetDescriptor().GetValue(this); }
            set { AutoShutdownTimeoutProperty.GetDescriptor().SetValue(this, value); }
        }

        public sealed class AutoShutdownTimeoutProperty : BOIntegerPropertyDescriptor<SystemSettings, int>
        {
            private static readonly AutoShutdownTimeoutProperty sharedDescriptor = new AutoShutdownTimeoutProperty();

            public static AutoShutdownTimeoutProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private AutoShutdownTimeoutProperty() : base(PropertyIds.AutoShutdownTimeout)
            {
            }

            protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
            {
                return true;
            }

            protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
            {
                return BOPropertyAttribute.Dynamic(true);
            }

            /// <summary>
            /// The timeout is locked while auto-shutdown is off. The stored value is kept for when
            /// it is turned back on.
            /// </summary>
            protected override bool CoreIsReadOnly(SystemSettings component)
            {
                return component.dataBuffer.EnableAutoShutdown == false;
            }

            protected override ValueRange<int> CoreGetRange(IComponentContext context)
            {
                // Allowed range 15..7200 inclusive. ActualAutoShutdownTimeout may still return a
                // per-user value that is not held to this range here.
                return BORangeBoundValueTypePropertyDescriptor<SystemSettings, int>.Range(15, 7200, RangeBounds.Inclusive);
            }

            protected override BOPropertyValue<int> CoreGetValue(SystemSettings component)
            {
                return component.dataBuffer.AutoShutdownTimeout;
            }

            protected override void CoreSetValue(SystemSettings component, BOPropertyValue<int> value)
            {
                // Written directly, with no comparison against the warning value. Each timeout is
                // held only to its own range.
                component.dataBuffer.AutoShutdownTimeout = value.Value;
            }
        }

        #endregion AutoShutdownTimeout

        #region AutoShutdownWarningTimeout

        public int AutoShutdownWarningTimeout
        {
            get { return AutoShutdownWarningTimeoutProperty.GetDescriptor().GetValue(this); }
            set { AutoShutdownWarningTimeoutProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// Required int descriptor that shares the auto-shutdown lock with AutoShutdownTimeout and
        /// is limited to 1 or 2.
        /// </summary>
        public sealed class AutoShutdownWarningTimeoutProperty : BOIntegerPropertyDescriptor<SystemSettings, int>
        {
            private static readonly AutoShutdownWarningTimeoutProperty sharedDescriptor = new AutoShutdownWarningTimeoutProperty();

            public static AutoShutdownWarningTimeoutProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private AutoShutdownWarningTimeoutProperty() : base(PropertyIds.AutoShutdownWarningTimeout)
            {
            }

            protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
            {
                return true;
            }

            protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
            {
                return BOPropertyAttribute.Dynamic(true);
            }

            protected override bool CoreIsReadOnly(SystemSettings component)
            {
                return component.dataBuffer.EnableAutoShutdown == false;
            }

            protected override ValueRange<int> CoreGetRange(IComponentContext context)
            {
                // The warning value is limited to 1 or 2.
                return BORangeBoundValueTypePropertyDescriptor<SystemSettings, int>.Range(1, 2, RangeBounds.Inclusive);
            }

            protected override BOPropertyValue<int> CoreGetValue(SystemSettings component)
            {
                return component.dataBuffer.AutoShutdownWarningTimeout;
            }

            protected override void CoreSetValue(SystemSettings component, BOPropertyValue<int> value)
            {
                // Stored directly. Nothing here relates the warning value to AutoShutdownTimeout.
                component.dataBuffer.AutoShutdownWarningTimeout = value.Value;
            }
        }

        #endregion AutoShutdownWarningTimeout

        /// <summary>
        /// Effective idle timeout for the signed-in user. A per-user value overrides the
        /// system-wide one, and the system value is used only when the user has none.
        /// </summary>
        public int ActualAutoShutdownTimeout
        {
            // Reads the buffer field directly rather than through the descriptor and does not look
            // at EnableAutoShutdown, so it returns a value whether auto-shutdown is on or off.
            get
            {
                // Read inside a synchronization scope and after the accessibility check, like
                // other reads of this entity. The current user and the buffer are then read
                // consistently.
                using (var scope = this.OpenSynchronizationScope())
                {
                    this.EnsureIsAccessible();
                    // Example: a user value of 30 is returned as 30 even when the system value is
                    // 900, and a user with no value gets 900.
                    var user = this.Parent.CurrentUser;
                    // The user value is nullable, and the explicit cast is safe only because null
                    // was ruled out on the same line.
                    return user.AutoShutdownTimeout == null ?
                        this.DataBuffer.AutoShutdownTimeout : (int)user.AutoShutdownTimeout;
                }
            }
        }

        #region EnableChangePasswordEnforcement

        /// <summary>
        /// Gates ChangePasswordPeriod, which is editable only while enforcement is on.
        /// </summary>
        public bool EnableChangePasswordEnforcement
        {
            get { return EnableChangePasswordEnforcementProperty.GetDescriptor().GetValue(this); }
            set { EnableChangePasswordEnforcementProperty.GetDescriptor().SetValue(this, value); }
        }

        public sealed class EnableChangePasswordEnforcementProperty : BOBooleanPropertyDescriptor<SystemSettings>
        {
            private static readonly EnableChangePasswordEnforcementProperty sharedDescriptor = new EnableChangePasswordEnforcementProperty();

            public static EnableChangePasswordEnforcementProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private EnableChangePasswordEnforcementProperty() : base(PropertyIds.EnableChangePasswordEnforcement)
            {
            }

            protected override BOPropertyValue<bool> CoreGetValue(SystemSettings component)
            {
                return component.dataBuffer.EnableChangePasswordEnforcement;
            }

            protected override void CoreSetValue(SystemSettings component, BOPropertyValue<bool> value)
            {
                component.dataBuffer.EnableChangePasswordEnforcement = value.Value;
            }
        }

        #endregion EnableChangePasswordEnforcement

        #region ChangePasswordPeriod

        /// <summary>
        /// Required integer from 1 to 365, locked while enforcement is off. The stored value
        /// survives the lock.
        /// </summary>
        public int ChangePasswordPeriod
        {
            get { return ChangePasswordPeriodProperty.GetDescriptor().GetValue(this); }
            set { ChangePasswordPeriodProperty.GetDescriptor().SetValue(this, value); }
        }

        public sealed class ChangePasswordPeriodProperty : BOIntegerPropertyDescriptor<SystemSettings, int>
        {
            private static readonly ChangePasswordPeriodProperty sharedDescriptor = new ChangePasswordPeriodProperty();

            public static ChangePasswordPeriodProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private ChangePasswordPeriodProperty() : base(PropertyIds.ChangePasswordPeriod)
            {
            }

            protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
            {
                return true;
            }

            protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
            {
                return BOPropertyAttribute.Dynamic(true);
            }

            /// <summary>
            /// The period is locked unless password-change enforcement is on.
            /// </summary>
            protected override bool CoreIsReadOnly(SystemSettings component)
            {
                return component.dataBuffer.EnableChangePasswordEnforcement == false;
            }

            protected override ValueRange<int> CoreGetRange(IComponentContext context)
            {
                // 1 to 365 inclusive.
                return BORangeBoundValueTypePropertyDescriptor<SystemSettings, int>.Range(1, 365, RangeBounds.Inclusive);
            }

            protected override BOPropertyValue<int> CoreGetValue(SystemSettings component)
            {
                return component.dataBuffer.ChangePasswordPeriod;
            }

            protected override void CoreSetValue(SystemSettings component, BOPropertyValue<int> value)
            {
                // Stored as given, with no link to the other password settings.
                component.dataBuffer.ChangePasswordPeriod = value.Value;
            }
        }

        #endregion ChangePasswordPeriod

        #region ApplyPasswordComplexity

        /// <summary>
        /// Gates all five password minimums, the length and the four character classes, which are
        /// editable only while this is on.
        /// </summary>
        public bool ApplyPasswordComplexity
        {
            get { return ApplyPasswordComplexityProperty.GetDescriptor().GetValue(this); }
            set { ApplyPasswordComplexityProperty.GetDescriptor().SetValue(this, value); }
        }

        public sealed class ApplyPasswordComplexityProperty : BOBooleanPropertyDescriptor<SystemSettings>
        {
            private static readonly ApplyPasswordComplexityProperty sharedDescriptor = new ApplyPasswordComplexityProperty();

            public static ApplyPasswordComplexityProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private ApplyPasswordComplexityProperty() : base(PropertyIds.ApplyPasswordComplexity)
            {
            }

            protected override BOPropertyValue<bool> CoreGetValue(SystemSettings component)
            {
                return component.dataBuffer.ApplyPasswordComplexity;
            }

            protected override void CoreSetValue(SystemSettings component, BOPropertyValue<bool> value)
            {
                component.dataBuffer.ApplyPasswordComplexity = value.Value;
            }
        }

        #endregion ApplyPasswordComplexity

        #region PasswordMinLength

        /// <summary>
        /// Minimum password length. A value is required and must fall within 8..30.
        /// </summary>
        public byte PasswordMinLength
        {
            get { return PasswordMinLengthProperty.GetDescriptor().GetValue(this); }
            set { PasswordMinLengthProperty.GetDescriptor().SetValue(this, value); }
        }

        public sealed class PasswordMinLengthProperty : BOIntegerPropertyDescriptor<SystemSettings, byte>
        {
            private static readonly PasswordMinLengthProperty sharedDescriptor = new PasswordMinLengthProperty();

            public static PasswordMinLengthProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private PasswordMinLengthProperty() : base(PropertyIds.PasswordMinLength)
            {
            }

            protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
            {
                return true;
            }

            protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
            {
                return BOPropertyAttribute.Dynamic(true);
            }

            /// <summary>
            /// All password complexity minimums share this rule: locked while complexity is off.
            /// </summary>
            protected override bool CoreIsReadOnly(SystemSettings component)
            {
                return component.dataBuffer.ApplyPasswordComplexity == false;
            }

            protected override ValueRange<byte> CoreGetRange(IComponentContext context)
            {
                // Minimum length 8 to 30. Each per-class minimum below is 1 to 7, so four classes
                // at their maximum (4 × 7 = 28) still fit within a 30-character length.
                return BORangeBoundValueTypePropertyDescriptor<SystemSettings, byte>.Range(8, 30, RangeBounds.Inclusive);
            }

            protected override BOPropertyValue<byte> CoreGetValue(SystemSettings component)
            {
                return component.dataBuffer.PasswordMinLength;
            }

            protected override void CoreSetValue(SystemSettings component, BOPropertyValue<byte> value)
            {
                // The length is stored without comparing it to the sum of the class minimums. The
                // ranges alone keep the two compatible, as the comment on the range works out.
                component.dataBuffer.PasswordMinLength = value.Value;
            }
        }

        #endregion PasswordMinLength

        #region PasswordMinUpper

        /// <summary>
        /// Minimum uppercase count. The Lower, Numbers and Special descriptors below repeat the
        /// same required flag, 1..7 range and complexity lock.
        /// </summary>
        public byte PasswordMinUpper
        {
            get { return PasswordMinUpperProperty.GetDescriptor().GetValue(this); }
            set { PasswordMinUpperProperty.GetDescriptor().SetValue(this, value); }
        }

        public sealed class PasswordMinUpperProperty : BOIntegerPropertyDescriptor<SystemSettings, byte>
        {
            private static readonly PasswordMinUpperProperty sharedDescriptor = new PasswordMinUpperProperty();

            public static PasswordMinUpperProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private PasswordMinUpperProperty() : base(PropertyIds.PasswordMinUpper)
            {
            }

            protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
            {
                return true;
            }

            protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
            {
                return BOPropertyAttribute.Dynamic(true);
            }

            protected override bool CoreIsReadOnly(SystemSettings component)
            {
                return component.dataBuffer.ApplyPasswordComplexity == false;
            }

            protected override ValueRange<byte> CoreGetRange(IComponentContext context)
            {
                // At least one character of this class whenever complexity applies. Zero is
                // outside the range.
                return BORangeBoundValueTypePropertyDescriptor<SystemSettings, byte>.Range(1, 7, RangeBounds.Inclusive);
            }

            protected override BOPropertyValue<byte> CoreGetValue(SystemSettings component)
            {
                return component.dataBuffer.PasswordMinUpper;
            }

            protected override void CoreSetValue(SystemSettings component, BOPropertyValue<byte> value)
            {
                component.dataBuffer.PasswordMinUpper = value.Value;
            }
        }

        #endregion PasswordMinUpper

        #region PasswordMinLower

        /// <summary>
        /// Minimum lowercase count, within 1..7 and locked while complexity is off.
        /// </summary>
        public byte PasswordMinLower
        {
            get { return PasswordMinLowerProperty.GetDescriptor().GetValue(this); }
            set { PasswordMinLowerProperty.GetDescriptor().SetValue(this, value); }
        }

        public sealed class PasswordMinLowerProperty : BOIntegerPropertyDescriptor<SystemSettings, byte>
        {
            private static readonly PasswordMinLowerProperty sharedDescriptor = new PasswordMinLowerProperty();

            public static PasswordMinLowerProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private PasswordMinLowerProperty() : base(PropertyIds.PasswordMinLower)
            {
            }

            protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
            {
                return true;
            }

            protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
            {
                return BOPropertyAttribute.Dynamic(true);
            }

            protected override bool CoreIsReadOnly(SystemSettings component)
            {
                return component.dataBuffer.ApplyPasswordComplexity == false;
            }

            protected override ValueRange<byte> CoreGetRange(IComponentContext context)
            {
                return BORangeBoundValueTypePropertyDescriptor<SystemSettings, byte>.Range(1, 7, RangeBounds.Inclusive);
            }

            protected override BOPropertyValue<byte> CoreGetValue(SystemSettings component)
            {
                return component.dataBuffer.PasswordMinLower;
            }

            protected override void CoreSetValue(SystemSettings component, BOPropertyValue<byte> value)
            {
                component.dataBuffer.PasswordMinLower = value.Value;
            }
        }

        #endregion PasswordMinLower

        #region PasswordMinNumbers

        /// <summary>
        /// Minimum count of digits, following the same pattern as the other class minimums.
        /// </summary>
        public byte PasswordMinNumbers
        {
            get { return PasswordMinNumbersProperty.GetDescriptor().GetValue(this); }
            set { PasswordMinNumbersProperty.GetDescriptor().SetValue(this, value); }
        }

        public sealed class PasswordMinNumbersProperty : BOIntegerPropertyDescriptor<SystemSettings, byte>
        {
            private static readonly PasswordMinNumbersProperty sharedDescriptor = new PasswordMinNumbersProperty();

            public static PasswordMinNumbersProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private PasswordMinNumbersProperty() : base(PropertyIds.PasswordMinNumbers)
            {
            }

            protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
            {
                return true;
            }

            protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
            {
                return BOPropertyAttribute.Dynamic(true);
            }

            protected override bool CoreIsReadOnly(SystemSettings component)
            {
                return component.dataBuffer.ApplyPasswordComplexity == false;
            }

            protected override ValueRange<byte> CoreGetRange(IComponentContext context)
            {
                return BORangeBoundValueTypePropertyDescriptor<SystemSettings, byte>.Range(1, 7, RangeBounds.Inclusive);
            }

            protected override BOPropertyValue<byte> CoreGetValue(SystemSettings component)
            {
                return component.dataBuffer.PasswordMinNumbers;
            }

            protected override void CoreSetValue(SystemSettings component, BOPropertyValue<byte> value)
            {
                component.dataBuffer.PasswordMinNumbers = value.Value;
            }
        }

        #endregion PasswordMinNumbers

        #region PasswordMinSpecial

        /// <summary>
        /// Minimum count of special characters, with the same range and lock as the other minimums.
        /// </summary>
        public byte PasswordMinSpecial
        {
            get { return PasswordMinSpecialProperty.GetDescriptor().GetValue(this); }
            set { PasswordMinSpecialProperty.GetDescriptor().SetValue(this, value); }
        }

        public sealed class PasswordMinSpecialProperty : BOIntegerPropertyDescriptor<SystemSettings, byte>
        {
            private static readonly PasswordMinSpecialProperty sharedDescriptor = new PasswordMinSpecialProperty();

            public static PasswordMinSpecialProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private PasswordMinSpecialProperty() : base(PropertyIds.PasswordMinSpecial)
            {
            }

            protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
            {
                return true;
            }

            protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
            {
                return BOPropertyAttribute.Dynamic(true);
            }

            protected override bool CoreIsReadOnly(SystemSettings component)
            {
                return component.dataBuffer.ApplyPasswordComplexity == false;
            }

            protected override ValueRange<byte> CoreGetRange(IComponentContext context)
            {
                return BORangeBoundValueTypePropertyDescriptor<SystemSettings, byte>.Range(1, 7, RangeBounds.Inclusive);
            }

            protected override BOPropertyValue<byte> CoreGetValue(SystemSettings component)
            {
                return component.dataBuffer.PasswordMinSpecial;
            }

            protected override void CoreSetValue(SystemSettings component, BOPropertyValue<byte> value)
            {
                component.dataBuffer.PasswordMinSpecial = value.Value;
            }
        }

        #endregion PasswordMinSpecial

        #region ShowSplashWindow

        /// <summary>
        /// Boolean with no extra rules, compared in OtherDataEquals together with the paths and
        /// autocorrect flags.
        /// </summary>
        public bool ShowSplashWindow
        {
            get { return ShowSplashWindowProperty.GetDescriptor().GetValue(this); }
            set { ShowSplashWindowProperty.GetDescriptor().SetValue(this, value); }
        }

        public sealed class ShowSplashWindowProperty : BOBooleanPropertyDescriptor<SystemSettings>
        {
            private static readonly ShowSplashWindowProperty sharedDescriptor = new ShowSplashWindowProperty();

            /// <summary>
            /// DebuggerStepThrough makes the debugger step over this accessor. Only some
            /// descriptors in this class carry it.
            /// </summary>
            [DebuggerStepThrough]
            public static ShowSplashWindowProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private ShowSplashWindowProperty() : base(PropertyIds.ShowSplashWindow)
            {
            }

            protected override BOPropertyValue<bool> CoreGetValue(SystemSettings component)
            {
                return component.dataBuffer.ShowSplashWindow;
            }

            protected override void CoreSetValue(SystemSettings component, BOPropertyValue<bool> value)
            {
                component.dataBuffer.ShowSplashWindow = value.Value;
            }
        }

        #endregion ShowSplashWindow

        #region ImportPath

        public string ImportPath
        {
            get { return ImportPathProperty.GetDescriptor().GetValue(this); }
            set { ImportPathProperty.GetDescriptor().SetValue(this, value); }
        }

        public sealed class ImportPathProperty : BOPlainTextPropertyDescriptor<SystemSettings>
        {
            private static readonly ImportPathProperty sharedDescriptor = new ImportPathProperty();

            public static ImportPathProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private ImportPathProperty() : base(PropertyIds.ImportPath)
            {
            }

            /// <summary>
            /// Required, but no format or existence check is made on the path here.
            /// </summary>
            protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
            {
                return true;
            }

            protected override BOPropertyValue<string> CoreGetValue(SystemSettings component)
            {
                return component.dataBuffer.ImportPath;
            }

            protected override void CoreSetValue(SystemSettings component, BOPropertyValue<string> value)
            {
                // Path text is stored as entered. Separators and letter case are not normalised,
                // so two spellings of one folder compare as different in OtherDataEquals.
                component.dataBuffer.ImportPath = value.Value;
            }
        }

        #endregion ImportPath

        #region ExportPath

        /// <summary>
        /// Export location, required like the import path and compared case-sensitively with the
        /// other paths.
        /// </summary>
        public string ExportPath
        {
            get { return ExportPathProperty.GetDescriptor().GetValue(this); }
            set { ExportPathProperty.GetDescriptor().SetValue(this, value); }
        }

        public sealed class ExportPathProperty : BOPlainTextPropertyDescriptor<SystemSettings>
        {
            private static readonly ExportPathProperty sharedDescriptor = new ExportPathProperty();

            public static ExportPathProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private ExportPathProperty() : base(PropertyIds.ExportPath)
            {
            }

            protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
            {
                return true;
            }

            protected override BOPropertyValue<string> CoreGetValue(SystemSettings component)
            {
                return component.dataBuffer.ExportPath;
            }

            protected override void CoreSetValue(SystemSettings component, BOPropertyValue<string> value)
            {
                component.dataBuffer.ExportPath = value.Value;
            }
        }

        #endregion ExportPath

        #region ArchivePath

        /// <summary>
        /// Archive location, required like the import and export paths, with no format check in
        /// this class.
        /// </summary>
        public string ArchivePath
        {
            get { return ArchivePathProperty.GetDescriptor().GetValue(this); }
            set { ArchivePathProperty.GetDescriptor().SetValue(this, value); }
        }

        public sealed class ArchivePathProperty : BOPlainTextPropertyDescriptor<SystemSettings>
        {
            private static readonly ArchivePathProperty sharedDescriptor = new ArchivePathProperty();

            public static ArchivePathProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private ArchivePathProperty() : base(PropertyIds.ArchivePath)
            {
            }

            protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
            {
                return true;
            }

            protected override BOPropertyValue<string> CoreGetValue(SystemSettings component)
            {
                return component.dataBuffer.ArchivePath;
            }

            protected override void CoreSetValue(SystemSettings component, BOPropertyValue<string> value)
            {
                component.dataBuffer.ArchivePath = value.Value;
            }
        }

        #endregion ArchivePath

        #region AutoCorrect

        /// <summary>
        /// Autocorrect flag, loaded and saved together with the Ignore flags that follow and
        /// compared in OtherDataEquals.
        /// </summary>
        public bool AutoCorrect
        {
            get { return AutoCorrectProperty.GetDescriptor().GetValue(this); }
            set { AutoCorrectProperty.GetDescriptor().SetValue(this, value); }
        }

        public sealed class AutoCorrectProperty : BOBooleanPropertyDescriptor<SystemSettings>
        {
            private static readonly AutoCorrectProperty sharedDescriptor = new AutoCorrectProperty();

            [DebuggerStepThrough]
            public static AutoCorrectProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private AutoCorrectProperty() : base(PropertyIds.AutoCorrect)
            {
            }

            protected override BOPropertyValue<bool> CoreGetValue(SystemSettings component)
            {
                return component.dataBuffer.AutoCorrect;
            }

            protected override void CoreSetValue(SystemSettings component, BOPropertyValue<bool> value)
            {
                component.dataBuffer.AutoCorrect = value.Value;
            }
        }

        #endregion AutoCorrect

        #region IgnoreRepeated

        public bool IgnoreRepeated
        {
            get { return IgnoreRepeatedProperty.GetDescriptor().GetValue(this); }
            set { IgnoreRepeatedProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// Plain boolean descriptor with no required flag, range or read-only rule, so
        /// IgnoreRepeated stays editable whatever AutoCorrect is set to.
        /// </summary>
        public sealed class IgnoreRepeatedProperty : BOBooleanPropertyDescriptor<SystemSettings>
        {
            private static readonly IgnoreRepeatedProperty sharedDescriptor = new IgnoreRepeatedProperty();

            [DebuggerStepThrough]
            public static IgnoreRepeatedProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private IgnoreRepeatedProperty() : base(PropertyIds.IgnoreRepeated)
            {
            }

            protected override BOPropertyValue<bool> CoreGetValue(SystemSettings component)
            {
                return component.dataBuffer.IgnoreRepeated;
            }

            protected override void CoreSetValue(SystemSettings component, BOPropertyValue<bool> value)
            {
                component.dataBuffer.IgnoreRepeated = value.Value;
            }
        }

        #endregion IgnoreRepeated

        #region IgnoreUppercase

        public bool IgnoreUppercase
        {
            get { return IgnoreUppercaseProperty.GetDescriptor().GetValue(this); }
            set { IgnoreUppercaseProperty.GetDescriptor().SetValue(this, value); }
        }

        public sealed class IgnoreUppercaseProperty : BOBooleanPropertyDescriptor<SystemSettings>
        {
            private static readonly IgnoreUppercaseProperty sharedDescriptor = new IgnoreUppercaseProperty();

            [DebuggerStepThrough]
            public static IgnoreUppercaseProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private IgnoreUppercaseProperty() : base(PropertyIds.IgnoreUppercase)
            {
            }

            protected override BOPropertyValue<bool> CoreGetValue(SystemSettings component)
            {
                return component.dataBuffer.IgnoreUppercase;
            }

            protected override void CoreSetValue(SystemSettings component, BOPropertyValue<bool> value)
            {
                component.dataBuffer.IgnoreUppercase = value.Value;
            }
        }

        #endregion IgnoreUppercase

        #region IgnoreCapitalized

        public bool IgnoreCapitalized
        {
            get { return IgnoreCapitalizedProperty.GetDescriptor().GetValue(this); }
            set { IgnoreCapitalizedProperty.GetDescriptor().SetValue(this, value); }
        }

        public sealed class IgnoreCapitalizedProperty : BOBooleanPropertyDescriptor<SystemSettings>
        {
            private static readonly IgnoreCapitalizedProperty sharedDescriptor = new IgnoreCapitalizedProperty();

            [DebuggerStepThrough]
            public static IgnoreCapitalizedProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private IgnoreCapitalizedProperty() : base(PropertyIds.IgnoreCapitalized)
            {
            }

            protected override BOPropertyValue<bool> CoreGetValue(SystemSettings component)
            {
                return component.dataBuffer.IgnoreCapitalized;
            }

            protected override void CoreSetValue(SystemSettings component, BOPropertyValue<bool> value)
            {
                component.dataBuffer.IgnoreCapitalized = value.Value;
            }
        }

        #endregion IgnoreCapitalized

        #region IgnoreDomainEmailUrl

        public bool IgnoreDomainEmailUrl
        {
            get { return IgnoreDomainEmailUrlProperty.GetDescriptor().GetValue(this); }
            set { IgnoreDomainEmailUrlProperty.GetDescriptor().SetValue(this, value); }
        }

        public sealed class IgnoreDomainEmailUrlProperty : BOBooleanPropertyDescriptor<SystemSettings>
        {
            private static readonly IgnoreDomainEmailUrlProperty sharedDescriptor = new IgnoreDomainEmailUrlProperty();

            [DebuggerStepThrough]
            public static IgnoreDomainEmailUrlProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private IgnoreDomainEmailUrlProperty() : base(PropertyIds.IgnoreDomainEmailUrl)
            {
            }

            protected override BOPropertyValue<bool> CoreGetValue(SystemSettings component)
            {
                return component.dataBuffer.IgnoreDomainEmailUrl;
            }

            protected override void CoreSetValue(SystemSettings component, BOPropertyValue<bool> value)
            {
                component.dataBuffer.IgnoreDomainEmailUrl = value.Value;
            }
        }

        #endregion IgnoreDomainEmailUrl

        #region IgnoreMixedCase

        public bool IgnoreMixedCase
        {
            get { return IgnoreMixedCaseProperty.GetDescriptor().GetValue(this); }
            set { IgnoreMixedCaseProperty.GetDescriptor().SetValue(this, value); }
        }

        public sealed class IgnoreMixedCaseProperty : BOBooleanPropertyDescriptor<SystemSettings>
        {
            private static readonly IgnoreMixedCaseProperty sharedDescriptor = new IgnoreMixedCaseProperty();

            [DebuggerStepThrough]
            public static IgnoreMixedCaseProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private IgnoreMixedCaseProperty() : base(PropertyIds.IgnoreMixedCase)
            {
            }

            protected override BOPropertyValue<bool> CoreGetValue(SystemSettings component)
            {
                return component.dataBuffer.IgnoreMixedCase;
            }

            protected override void CoreSetValue(SystemSettings component, BOPropertyValue<bool> value)
            {
                component.dataBuffer.IgnoreMixedCase = value.Value;
            }
        }

        #endregion IgnoreMixedCase

        #region IgnoreWordsWithNumbers

        public bool IgnoreWordsWithNumbers
        {
            get { return IgnoreWordsWithNumbersProperty.GetDescriptor().GetValue(this); }
            set { IgnoreWordsWithNumbersProperty.GetDescriptor().SetValue(this, value); }
        }

        public sealed class IgnoreWordsWithNumbersProperty : BOBooleanPropertyDescriptor<SystemSettings>
        {
            private static readonly IgnoreWordsWithNumbersProperty sharedDescriptor = new IgnoreWordsWithNumbersProperty();

            [DebuggerStepThrough]
            public static IgnoreWordsWithNumbersProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private IgnoreWordsWithNumbersProperty() : base(PropertyIds.IgnoreWordsWithNumbers)
            {
            }

            protected override BOPropertyValue<bool> CoreGetValue(SystemSettings component)
            {
                return component.dataBuffer.IgnoreWordsWithNumbers;
            }

            protected override void CoreSetValue(SystemSettings component, BOPropertyValue<bool> value)
            {
                component.dataBuffer.IgnoreWordsWithNumbers = value.Value;
            }
        }

        #endregion IgnoreWordsWithNumbers

        #region IgnoreWordsWithNoAlphaChars

        public bool IgnoreWordsWithNoAlphaChars
        {
            get { return IgnoreWordsWithNoAlphaCharsProperty.GetDescriptor().GetValue(this); }
            set { IgnoreWordsWithNoAlphaCharsProperty.GetDescriptor().SetValue(this, value); }
        }

        public sealed class IgnoreWordsWithNoAlphaCharsProperty : BOBooleanPropertyDescriptor<SystemSettings>
        {
            private static readonly IgnoreWordsWithNoAlphaCharsProperty sharedDescriptor = new IgnoreWordsWithNoAlphaCharsProperty();

            [DebuggerStepThrough]
            public static IgnoreWordsWithNoAlphaCharsProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private IgnoreWordsWithNoAlphaCharsProperty() : base(PropertyIds.IgnoreWordsWithNoAlphaChars)
            {
            }

            protected override BOPropertyValue<bool> CoreGetValue(SystemSettings component)
            {
                return component.dataBuffer.IgnoreWordsWithNoAlphaChars;
            }

            protected override void CoreSetValue(SystemSettings component, BOPropertyValue<bool> value)
            {
                component.dataBuffer.IgnoreWordsWithNoAlphaChars = value.Value;
            }
        }

        #endregion IgnoreWordsWithNoAlphaChars

        #endregion Properties

        #region IAccountingHoursProvider Implementation

        /// <summary>
        /// Hours for a period come from the accounting calendar when one is set and it yields a
        /// value. Otherwise the flat monthly figure applies. So a calendar that has no entry for
        /// the period still gets AccountingHoursPerMonth rather than null.
        /// </summary>
        double? VALNOTEC.ProPricer.Model.General.IAccountingHoursProvider.GetHours(TimeFrame period)
        {
            // The null-conditional covers both cases where the calendar property yields null: no
            // calendar assigned, and a data model that does not support calendars.
            var calendarHours = this.AccountingCalendar?.GetHours(period);
            // Example: a calendar returning 168 for a period gives 168, while a calendar returning
            // null, or no calendar, gives AccountingHoursPerMonth, say 160. The fallback is a
            // plain double, so this method does not return null.
            return calendarHours ?? this.AccountingHoursPerMonth;
        }

        /// <summary>
        /// These settings are the root of the hours provider chain, so there is nothing further to
        /// fall back to.
        /// </summary>
        IAccountingHoursProvider IAccountingHoursProvider.BaseProvider => null;

        #endregion IAccountingHoursProvider Implementation

        #region Period

        /// <summary>
        /// Always 1 January of the base year.
        /// </summary>
        public TimeFrame StartDate
        {
            // Example: base year 2020 gives 1 January 2020. TotalYears does not affect the start.
            get { return TimeFrame.FromDay(this.dataBuffer.BaseYear, 1, 1); }
        }

        /// <summary>
        /// Inclusive last day of the system period. Base 2020 with 10 total years ends on 31
        /// December 2029.
        /// </summary>
        public TimeFrame EndDate
        {
            // The short cast is needed because short + short is evaluated as int in C#.
            get { return TimeFrame.FromDay((short)(this.dataBuffer.BaseYear + this.dataBuffer.TotalYears - 1), 12, 31); }
        }

        /// <summary>
        /// Day-unit form of the period from GetSystemPeriod. The explicit IPeriodProvider.Period
        /// below returns this same value.
        /// </summary>
        public TimePeriod SystemPeriod
        {
            get { return this.GetSystemPeriod(TimeUnit.Day); }
        }

        TimePeriod IPeriodProvider.Period
        {
            get { return this.SystemPeriod; }
        }

        /// <summary>
        /// Same bounds as StartDate/EndDate, built as whole calendar years from 1 January to 31
        /// December, in the requested unit.
        /// </summary>
        public TimePeriod GetSystemPeriod(TimeUnit timeUnit)
        {
            // Example: base 2020 with 10 years gives 1 January 2020 to 31 December 2029, the same
            // days as StartDate and EndDate. The short values widen to int for DateTime.
            return new TimePeriod(timeUnit,
                new DateTime(this.dataBuffer.BaseYear, 1, 1),
                new DateTime((short)(this.dataBuffer.BaseYear + this.dataBuffer.TotalYears - 1), 12, 31));
        }

        /// <summary>
        /// Grows the system period so that it covers the given period and saves the result in its
        /// own edit. The period only ever grows. It never shrinks, so this path needs no server
        /// approval. It must not be called while the settings are already being edited.
        /// </summary>
        public void EnsureSystemPeriodIncludes(TimePeriod period)
        {
            // The reads, the comparison and the edit below all happen inside one synchronization
            // scope, which is released even when the edit throws.
            using (var scope = this.OpenSynchronizationScope())
            {
                this.EnsureIsAccessible();
                // Refuses to run inside an open edit. Otherwise BeginEdit/EndEdit below would
                // commit or discard changes that belong to another caller.
                this.EnsureStateCondition(!this.IsEditing());

                // Current base year, read before any change. Together with the exclusive end below
                // it describes the span as it stands.
                var oldBaseYear = this.dataBuffer.BaseYear;
                // Exclusive end year. Base 2020 with 10 total years gives 2030, the first year
                // outside the period.
                var newEndYear = oldBaseYear + this.dataBuffer.TotalYears;

                // Example: a period starting in 2018 against base 2020 lowers the base to 2018,
                // while a period starting in 2022 keeps 2020.
                var baseYear = Math.Min(oldBaseYear, period.Start.Value.Year);
                // The period's last year plus one turns it into the same exclusive form. Example:
                // a period ending in 2031 against a current exclusive end of 2030 yields 2032, so
                // 2031 becomes the last covered year.
                var endYear = Math.Max(newEndYear, period.End.Value.Year + 1);
                // When the period already lies inside the system period, nothing changes and no
                // edit is opened. No change notification fires either.
                if (oldBaseYear == baseYear && newEndYear == endYear)
                    return;

                // The edit is opened only after the early return, so a period that is already
                // covered never opens, ends or cancels an edit.
                this.BeginEdit();
                try
                {
                    // Buffer fields are written directly, bypassing the BaseYear and TotalYears
                    // descriptors and SetSystemPeriod with their checks.
                    this.dataBuffer.BaseYear = (short)baseYear;
                    // The span is recomputed from the exclusive end. Example: base moves from 2020
                    // to 2018 and the exclusive end moves to 2032, giving 2032 - 2018 = 14 total
                    // years.
                    this.dataBuffer.TotalYears = (short)(endYear - baseYear);
                    // EndEdit runs the normal save path, including OnSave's period check. For a
                    // pure widening that check returns without contacting the server.
                    this.EndEdit();
                }
                catch
                {
                    // Any failure while ending the edit discards the widened values, so the buffer
                    // never holds a period that was not saved.
                    this.CancelEdit();
                    // A throw without an operand rethrows the original exception after the cancel,
                    // keeping its stack trace for the caller.
                    throw;
                }
            }
        }

        /// <summary>
        /// Common path for the BaseYear and TotalYears setters. The validation runs before any
        /// field is written, so a rejected value leaves both the base year and the span as they
        /// were.
        /// </summary>
        private void SetSystemPeriod(short? newBaseYear = null, short? newTotalYears = null)
        {
            // Nothing to apply when neither part changes. Returning early here also avoids the
            // server check.
            if (!newBaseYear.HasValue && !newTotalYears.HasValue)
                return;

            // Validation sees the proposed values while the buffer still holds the old ones, which
            // is what its first containment test compares against.
            this.EnsureValidSystemPeriod(newBaseYear, newTotalYears);
            // Each part is written only when it was passed, so a base-year change keeps the span
            // and a span change keeps the base year.
            if (newBaseYear != null)
                this.dataBuffer.BaseYear = (short)newBaseYear;
            if (newTotalYears != null)
                this.dataBuffer.TotalYears = (short)newTotalYears;
        }

        /// <summary>
        /// Checks that a proposed base year and span still cover every year the settings covered
        /// before. Narrowing is allowed only if the server agrees. Widening never reaches the
        /// server. The end of a period is treated as exclusive, so base year 2020 with 10 total
        /// years covers 2020 up to but not including 2030.
        /// </summary>
        private void EnsureValidSystemPeriod(short? newBaseYear = null, short? newTotalYears = null)
        {
            // Local reference to the current buffer for the first test. It is later reassigned to
            // the original buffer for the second test.
            var dataBuffer = this.dataBuffer;

            // A null argument means "keep the value in the buffer". With both arguments null, as
            // when called from OnSave, the current buffer is checked against the original one.
            var baseYear = newBaseYear ?? dataBuffer.BaseYear;
            // Example: a call with only newTotalYears = 8 and a buffer at 2020 gives baseYear 2020
            // and totalYears 8.
            var totalYears = newTotalYears ?? dataBuffer.TotalYears;
            // First test: the new range contains the range now in the buffer. Example: the buffer
            // holds 2020 with 10 years (2020..2030 exclusive) and the caller proposes base 2018.
            // Then 2018 <= 2020 and 2030 <= 2018 + 10 = 2028 fails, so this test alone does not
            // pass. Proposing base 2018 with 12 years gives 2030 <= 2030, which passes. This test
            // is skipped when no new value was given, because the buffer would then be compared
            // with itself.
            if ((newBaseYear != null || newTotalYears != null) && (baseYear <= dataBuffer.BaseYear
                && (dataBuffer.BaseYear + dataBuffer.TotalYears) <= (baseYear + totalYears)))
                return;

            // Second test: the new range still contains the period last loaded or saved. This lets
            // an edit narrow the buffer and widen it again within one session without a server
            // round trip. It relies on the edit context being open.
            dataBuffer = this.editContext.OriginalDataBuffer;
            // Same containment rule as above, applied to the original buffer. Example: original
            // 2020 with 10 years, proposed 2019 with 12 years gives 2019 <= 2020 and 2030 <= 2031,
            // so it passes.
            if (baseYear <= dataBuffer.BaseYear && (dataBuffer.BaseYear + dataBuffer.TotalYears) <= (baseYear + totalYears))
                return;

            // Only a range that drops years from the original period reaches the server. The
            // server decides whether data outside the new range prevents the change. A false
            // answer raises an error naming the inclusive first and last year, for example 2022
            // and 2022 + 5 - 1 = 2026.
            if (!(bool)this.DataManager.ExecuteServerCommand(new VALNOTEC.ProPricer.Data.Core.ServerCommand.CanChangeSystemPeriod(baseYear, totalYears)))
                throw new BOException(this, ExceptionMessage.Format(BOExceptionMessage.SystemCannotChangeDate, baseYear, baseYear + totalYears - 1));
            
        }


        #endregion Period
    }
}
