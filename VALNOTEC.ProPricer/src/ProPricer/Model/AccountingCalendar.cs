/*
 * Holds an accounting calendar: a name, a description, a fixed timescale and a map of hours keyed
 * by time frame, built on the generic unique-named entity framework. Property descriptors carry
 * the reads and writes: the Name, Description and indexed Hours descriptors read and write the
 * shared data buffer, and the nested Descriptor maps property ids to them. UpdateContent loads
 * master and detail data from a transfer object into the buffer, PushContent writes it back, and
 * UpdateModificationFlags compares the buffer with the edit context's original buffer to mark
 * which sections changed. HoursCollection exposes the hours map and keeps a version counter that
 * detail changes made through this class increment, so that open enumerators fail.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Operations;

namespace VALNOTEC.ProPricer.Model
{
    /// <summary>
    /// The private constructor stops code outside this class from creating instances with new.
    /// </summary>
    public sealed class AccountingCalendarLibrary :
        UniqueNamedEntity<Library, AccountingCalendarLibrary, AccountingCalendar, AccountingCalendarData, AccountingCalendarDataBuffer, BOEditContext<AccountingCalendarDataBuffer>>.BMCollection
    {
        private AccountingCalendarLibrary() { }
    }

    [BODescriptorType(typeof(Descriptor))]
    [BOBaseModelType(typeof(Library))]
    [BMCollectionSupportsPartialContent(false)]
    public sealed class AccountingCalendar :
        UniqueNamedEntity<Library, AccountingCalendarLibrary, AccountingCalendar, AccountingCalendarData, AccountingCalendarDataBuffer, BOEditContext<AccountingCalendarDataBuffer>>.BMObject,
        IStandardObject, INameProvider, IDescriptionProvider, ITimescaleProvider, ICopyProcessor<AccountingCalendar, CopyOptions>
    {
        /// <summary>
        /// Shared by every calendar and returned by GetValidationRules: the name must be present
        /// and unique.
        /// </summary>
        private static readonly BOValidationRule[] rules = new BOValidationRule[]
        {
            new BORequiredPropertyRule(NameProperty.GetDescriptor()),
            new BOUniqueNameRule(NameProperty.GetDescriptor())
        };

        [SuppressMessage("ReSharper", "InconsistentNaming")]
        internal sealed class DataFlags : BusinessEntity.DataFlags
        {
            /// <summary>
            /// Periods is an alias for the Detail flag, and All combines the master, access-tag and
            /// detail sections.
            /// </summary>
            internal const CoreDataFlags Periods = CoreDataFlags.Detail;
            internal const CoreDataFlags AccessTags = CoreDataFlags.AccessTags;
            internal const CoreDataFlags All = CoreDataFlags.Master | CoreDataFlags.AccessTags | CoreDataFlags.Detail;

            private DataFlags() { }
        }

        private sealed class Descriptor : BODescriptor
        {
            /// <summary>
            /// Tries the name, description and timescale ids first, then the hours base id with or
            /// without a TimeFrame index. Any other id falls through to the base descriptor.
            /// </summary>
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                if (propertyId == PropertyIds.Name)
                {
                    return NameProperty.GetDescriptor();
                }

                if (propertyId == PropertyIds.Description)
                {
                    return DescriptionProperty.GetDescriptor();
                }

                if (propertyId == PropertyIds.Timescale)
                {
                    return TimescaleProperty.GetDescriptor();
                }

                if (HoursProperty.TryGetDescriptor(propertyId, out var result))
                {
                    return result;
                }

                return base.GetPropertyDescriptor(propertyId);
            }
        }

        /// <summary>
        /// A single shared instance that reads and writes the buffer's Name directly. Required and
        /// unique checks come from the static validation rules.
        /// </summary>
        public sealed class NameProperty : BONamePropertyDescriptor<AccountingCalendar>
        {
            [DebuggerStepThrough]
            public static NameProperty GetDescriptor() => sharedDescriptor;

            protected override BOPropertyValue<string> CoreGetValue(AccountingCalendar component) => component.dataBuffer.Name;

            protected override void CoreSetValue(AccountingCalendar component, BOPropertyValue<string> value) => component.dataBuffer.Name = value.Value;

            private static readonly NameProperty sharedDescriptor = new NameProperty();

            private NameProperty() { }
        }

        public sealed class DescriptionProperty : BODescriptionPropertyDescriptor<AccountingCalendar>
        {
            [DebuggerStepThrough]
            public static DescriptionProperty GetDescriptor() => sharedDescriptor;

            protected override BOPropertyValue<string> CoreGetValue(AccountingCalendar component) => component.dataBuffer.Description;

            protected override void CoreSetValue(AccountingCalendar component, BOPropertyValue<string> value) => component.dataBuffer.Description = value.Value;

            private static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();

            private DescriptionProperty() { }
        }

        /// <summary>
        /// Read-only with no setter. The timescale changes only in OnInitializeNew, which sets it
        /// to Month, and in UpdateContent when master data is loaded.
        /// </summary>
        public sealed class TimescaleProperty : BOEnumPropertyDescriptor<AccountingCalendar, TimeUnit>
        {
            [DebuggerStepThrough]
            public static TimescaleProperty GetDescriptor() => sharedDescriptor;

            protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) => true;

            protected override BOPropertyValue<TimeUnit> CoreGetValue(AccountingCalendar component) => component.dataBuffer.Timescale;

            private static readonly TimescaleProperty sharedDescriptor = new TimescaleProperty();

            private TimescaleProperty() : base(PropertyIds.Timescale) { }
        }

        /// <summary>
        /// The shared unindexed descriptor stands for the hours property as a whole and holds no
        /// value, because CoreSupportsValue needs an index. Each GetDescriptor(period) call creates
        /// a new descriptor indexed by that TimeFrame.
        /// </summary>
        public sealed class HoursProperty : BODecimalPropertyDescriptor<AccountingCalendar>
        {
            internal static readonly BOCorePropertyId BaseId = PropertyIds.Hours;

            [DebuggerStepThrough]
            public static HoursProperty GetDescriptor() => sharedDescriptor;

            [DebuggerStepThrough]
            public static HoursProperty GetDescriptor(TimeFrame period)
            {
                return new HoursProperty(BaseId.Indexed(period));
            }

            private HoursProperty(BOPropertyId id) : base(id) { }

            /// <summary>
            /// Accepts the hours base id alone, returning the shared descriptor, or indexed by a
            /// TimeFrame, returning a new one. The base id with an index of any other type returns
            /// false, so the Descriptor falls through to its base.
            /// </summary>
            internal static bool TryGetDescriptor(BOPropertyId propertyId, out IBOPropertyDescriptor value)
            {
                if (propertyId.Base == BaseId)
                {
                    if (!propertyId.HasIndex)
                    {
                        value = GetDescriptor();
                        return true;
                    }

                    if (propertyId.HasIndexOfType<TimeFrame>())
                    {
                        value = new HoursProperty(propertyId);
                        return true;
                    }
                }

                value = null;
                return false;
            }

            /// <summary>
            /// Null for the unindexed descriptor; otherwise it is the TimeFrame carried in the id.
            /// </summary>
            public TimeFrame? Period => !Id.HasIndex ? new TimeFrame?() : Id.GetIndexOfType<TimeFrame>();

            protected sealed override bool CoreSupportsValue() => Id.HasIndex;

            protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context) => BOPropertyAttribute.Dynamic(false);

            /// <summary>
            /// An indexed period counts as undefined when it cannot be converted to the calendar's
            /// timescale. It is also undefined when the converted frame lies outside the
            /// workspace's system period for that unit.
            /// </summary>
            protected override bool CoreIsUndefined(AccountingCalendar component)
            {
                if (!Id.HasIndex)
                {
                    return false;
                }

                if (!Period.Value.TryConvertTo(component.dataBuffer.Timescale, out var timeFrame))
                {
                    return true;
                }

                return !component.ParentWorkspace.SystemSettings.GetSystemPeriod(timeFrame.Unit).Includes(timeFrame);
            }

            /// <summary>
            /// An empty value is shown as 0.
            /// </summary>
            protected override double? CoreGetEmptySubstitute() => 0;

            /// <summary>
            /// 31 * 24 = 744, the hours in 31 days of 24 hours; the maximum itself is allowed.
            /// </summary>
            protected override ValueRange<double> CoreGetRange(IComponentContext context) => Range(0, 31 * 24, RangeBounds.IncludeMax);

            /// <summary>
            /// The number of decimals comes from the workspace settings, not from the calendar.
            /// </summary>
            protected override int? CoreGetPrecision(IComponentContext context) => (int)context.Workspace.SystemSettings.AccountingHoursPrecision;

            /// <summary>
            /// The requested period is converted to the calendar's timescale before the lookup, so
            /// callers may pass any convertible frame. A period with no stored entry returns
            /// EmptyValue rather than a number.
            /// </summary>
            protected override BOPropertyValue<double> CoreGetValue(AccountingCalendar component)
            {
                var timeFrame = Period.Value.ConvertTo(component.dataBuffer.Timescale);

                if (!component.dataBuffer.Hours.TryGetValue(timeFrame, out var result))
                {
                    return EmptyValue;
                }

                return result;
            }

            /// <summary>
            /// An empty value removes the entry rather than storing 0, so the map holds only
            /// periods that have been set. Either way the change is passed to OnDetailDataChanged
            /// so that open enumerators fail.
            /// </summary>
            protected override void CoreSetValue(AccountingCalendar component, BOPropertyValue<double> value)
            {
                var timeFrame = Period.Value.ConvertTo(component.dataBuffer.Timescale);

                if (value.IsEmpty)
                {
                    component.dataBuffer.Hours.Remove(timeFrame);
                }
                else
                {
                    component.dataBuffer.Hours[timeFrame] = value.Value;
                }

                component.OnDetailDataChanged();
            }

            private static readonly HoursProperty sharedDescriptor = new HoursProperty(BaseId);
        }

        /// <summary>
        /// Created lazily by the Hours getter. It stays null until then, which is why
        /// OnDetailDataChanged uses a null check.
        /// </summary>
        private HoursCollection hours;

        private AccountingCalendar() { }

        protected sealed override void OnInitializeNew()
        {
            base.OnInitializeNew();

            // Standard defaults are applied first, then every new calendar starts with a monthly
            // timescale.
            BOStandardDataBuffer.InitializeNew(dataBuffer);

            dataBuffer.Timescale = TimeUnit.Month;
        }

        /// <summary>
        /// Master is applied before Detail on purpose: the period dates are turned into time frames
        /// using dataBuffer.Timescale. If the timescale were set afterwards, the hours would be
        /// keyed in the previous unit.
        /// </summary>
        protected sealed override void UpdateContent(AccountingCalendarData source)
        {
            BOStandardDataBuffer.UpdateContent(dataBuffer, source);

            if (source.GetDataFlags(CoreDataFlags.Master))
            {
                dataBuffer.Timescale = source.Timescale;
            }

            if (source.GetDataFlags(CoreDataFlags.Detail))
            {
                // Detail data replaces the existing hours instead of merging with them.
                dataBuffer.Hours.Clear();

                dataBuffer.Hours.EnsureCapacity(source.Periods.Count);

                foreach (var period in source.Periods)
                {
                    dataBuffer.Hours.Add(period.Date.ToTimeFrame(dataBuffer.Timescale), period.Hours);
                }

                OnDetailDataChanged();
            }

            base.UpdateContent(source);
        }

        /// <summary>
        /// Writes the master timescale, then rebuilds the period list from the hours map, storing
        /// each key's Value together with its hours.
        /// </summary>
        protected sealed override void PushContent(AccountingCalendarData target)
        {
            BOStandardDataBuffer.PushContent(dataBuffer, target);

            if (target.GetDataFlags(CoreDataFlags.Master))
            {
                target.Timescale = dataBuffer.Timescale;
            }

            if (target.GetDataFlags(CoreDataFlags.Detail))
            {
                target.Periods = new DataContainer<AccountingCalendarData.Period>(dataBuffer.Hours.Count);

                foreach (var pair in dataBuffer.Hours)
                {
                    target.Periods.Add(new AccountingCalendarData.Period(pair.Key.Value, pair.Value));
                }
            }

            base.PushContent(target);
        }

        private static bool MasterDataEquals(AccountingCalendarDataBuffer x, AccountingCalendarDataBuffer y)
        {
            return BOStandardDataBuffer.Equals(x, y) &&
                   x.Timescale == y.Timescale;
        }

        /// <summary>
        /// Equal only when both buffers agree on whether detail is loaded. When detail is loaded
        /// the hours maps must also be equal; when neither has detail, the content is not compared.
        /// </summary>
        private static bool DetailDataEquals(AccountingCalendarDataBuffer x, AccountingCalendarDataBuffer y)
        {
            return x.GetDataFlags(CoreDataFlags.Detail) == y.GetDataFlags(CoreDataFlags.Detail) &&
                   (!x.GetDataFlags(CoreDataFlags.Detail) || x.Hours.Equals(y.Hours));
        }

        /// <summary>
        /// Sets the master and detail modification flags separately by comparing against the edit
        /// context's original buffer, then lets the base class handle the remaining sections.
        /// </summary>
        protected override void UpdateModificationFlags()
        {
            editContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));
            editContext.SetModificationFlags(CoreDataFlags.Detail, !DetailDataEquals(dataBuffer, editContext.OriginalDataBuffer));

            base.UpdateModificationFlags();
        }

        private void OnDetailDataChanged()
        {
            hours?.OnChanged();
        }

        protected sealed override BOValidationRule[] GetValidationRules() => rules;

        public string Name
        {
            get => NameProperty.GetDescriptor().GetValue(this);
            set => NameProperty.GetDescriptor().SetValue(this, value);
        }

        public string Description
        {
            get => DescriptionProperty.GetDescriptor().GetValue(this);
            set => DescriptionProperty.GetDescriptor().SetValue(this, value);
        }

        public TimeUnit Timescale => TimescaleProperty.GetDescriptor().GetValue(this);

        /// <summary>
        /// Taken from the workspace's AccountingHoursPerMonth setting, not stored on the calendar.
        /// </summary>
        public double DefaultHours
        {
            [DebuggerStepThrough]
            get
            {
                EnsureIsAccessible();
                return ParentWorkspace.SystemSettings.AccountingHoursPerMonth;
            }
        }

        public HoursCollection Hours
        {
            get
            {
                EnsureIsAccessible();
                // Creates the wrapper on first access and reuses it afterwards, so its version
                // counter persists.
                return hours ?? (hours = new HoursCollection(this));
            }
        }

        /// <summary>
        /// Reads the buffer directly, with no access check and no timescale conversion, so the
        /// period must already be in the calendar's unit. Returns null when no entry exists.
        /// </summary>
        internal double? GetHours(TimeFrame period)
        {
            return dataBuffer.Hours.TryGetValue(period, out var value) ? value : new double?();
        }

        public void CopyTo(AccountingCalendar target)
        {
            this.DoCopyTo(target, CopyOptions.Default);
        }

        public void CopyTo(AccountingCalendar target, CopyOptions options)
        {
            this.DoCopyTo(target, options);
        }

        /// <summary>
        /// Does nothing unless options.Content is set. Otherwise it exports this calendar's content
        /// and imports it into the target with CoreDataFlags.None.
        /// </summary>
        void ICopyProcessor<AccountingCalendar, CopyOptions>.CopyTo(AccountingCalendar target, CopyOptions options)
        {
            if (!options.Content) return;

            target.ImportContent(ExportContent(), CoreDataFlags.None);
        }

        public AccessTagSet AccessTags => CoreGetAccessTags();

        public void SetAccessTags(SetBuffer<AccessTag> accessTags) => CoreSetAccessTags(accessTags);

        [DebuggerDisplay("Count = {Count}")]
        public sealed class HoursCollection : IReadOnlyCollection<KeyValuePair<TimeFrame, double>>
        {
            /// <summary>
            /// Incremented by OnChanged; GetEnumerator compares it on each step to detect changes.
            /// </summary>
            private int version;

            internal HoursCollection(AccountingCalendar parent)
            {
                Parent = parent;
            }

            public AccountingCalendar Parent { get; }

            public int Count
            {
                get
                {
                    using (Parent.OpenSynchronizationScope())
                    {
                        Parent.EnsureIsAccessible();
                        return Parent.dataBuffer.Hours.Count;
                    }
                }
            }

            /// <summary>
            /// Each access builds an indexed HoursProperty, so reads and writes get the same
            /// timescale conversion, empty handling and change signalling as the property path.
            /// </summary>
            public double? this[TimeFrame period]
            {
                get => HoursProperty.GetDescriptor(period).GetNullableValue(Parent);
                set => HoursProperty.GetDescriptor(period).SetNullableValue(Parent, value);
            }

            /// <summary>
            /// Positional access in the buffer's own order, inside a synchronization scope.
            /// </summary>
            public KeyValuePair<TimeFrame, double> this[int index]
            {
                get
                {
                    using (Parent.OpenSynchronizationScope())
                    {
                        Parent.EnsureIsAccessible();
                        return Parent.dataBuffer.Hours.GetAt(index);
                    }
                }
            }

            /// <summary>
            /// Requires edit mode. An already empty map returns early, so the version and
            /// validation are left untouched. Otherwise the map is cleared, open enumerators are
            /// invalidated and validation for the hours base id is redone.
            /// </summary>
            public void Clear()
            {
                using (Parent.OpenSynchronizationScope())
                {
                    Parent.EnsureIsEditing();

                    if (Parent.dataBuffer.Hours.Count == 0)
                    {
                        return;
                    }

                    Parent.dataBuffer.Hours.Clear();

                    OnChanged();
                    Parent.ValidationManager.Invalidate(HoursProperty.BaseId);
                }
            }

            internal void OnChanged()
            {
                version++;
            }

            /// <summary>
            /// This is an iterator method, so the first access check runs on the first MoveNext and
            /// not at the call. Before every item it throws if the version changed or the parent's
            /// data buffer was replaced.
            /// </summary>
            public IEnumerator<KeyValuePair<TimeFrame, double>> GetEnumerator()
            {
                Parent.EnsureIsAccessible();

                var targetDataBuffer = Parent.dataBuffer;
                var targetVersion = version;

                foreach (var item in targetDataBuffer.Hours)
                {
                    Parent.EnsureIsAccessible();

                    if (targetVersion != version || targetDataBuffer != Parent.dataBuffer)
                    {
                        throw new InvalidOperationException(AssertionMessage.InvalidEnumerator);
                    }

                    yield return item;
                }
            }

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }
}
