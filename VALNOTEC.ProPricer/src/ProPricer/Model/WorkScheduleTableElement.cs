/*
 * Models one row of a work schedule table. The row holds a reference to a work schedule, a child
 * collection of rate modifiers, per-year hour figures and per-month hour amounts, all kept in the
 * entity's data buffer. Property descriptors read and write that buffer, and the
 * AnnualHoursCollection, HoursCollection and AnnualHoursElement wrappers expose it as lists,
 * sending edits back through those descriptors. Year and month data stay linked: entering a
 * month's hours switches its year to monthly input, while setting a year's total clears that
 * year's months and switches monthly input off. Derived figures such as year totals, available
 * hours and prorated hours over a period fill gaps with a default monthly amount. An
 * accounting-hours provider hands these figures to other code, and the rate modifiers are kept in
 * line with algorithm and library currency changes.
 */
namespace VALNOTEC.ProPricer.Model
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Diagnostics.CodeAnalysis;
	using System.Linq;
	using VALNOTEC.ProPricer;
	using VALNOTEC.ProPricer.Data;
	using VALNOTEC.ProPricer.Data.Core;
	using VALNOTEC.ProPricer.Data.Core.DTO;
	using VALNOTEC.ProPricer.General;
	using VALNOTEC.ProPricer.Model.Core;
	using VALNOTEC.ProPricer.Model.Core.DataBuffers;
	using VALNOTEC.ProPricer.Model.Core.EntityModels;
	using VALNOTEC.ProPricer.Model.General;
	using VALNOTEC.ProPricer.Model.General.Rules;
	using VALNOTEC.ProPricer.Model.Operations;
	using EntityChild = VALNOTEC.ProPricer.Model.Core.EntityModels.ChildEntity<WorkScheduleTableElement, WorkScheduleRateModifierCollection, WorkScheduleRateModifier, VALNOTEC.ProPricer.Data.Core.DTO.WorkScheduleTableElementData.RateModifier, VALNOTEC.ProPricer.Model.Core.DataBuffers.RateModifierDataBuffer, VALNOTEC.ProPricer.Model.Core.BOEditContext<VALNOTEC.ProPricer.Model.Core.DataBuffers.RateModifierDataBuffer>>.BMCollection;
	using RateModifierDescriptor = VALNOTEC.ProPricer.Data.Core.DTO.WorkScheduleTableElementData.RateModifier;
	using HoursBuffer = VALNOTEC.ProPricer.Model.Core.DataBuffers.WorkScheduleTableElementDataBuffer.AnnualInfo;
	using VALNOTEC.Core;
	using VALNOTEC.Core.Collections;

	[BODescriptorType(typeof(Descriptor))]
	[BOBaseModelType(typeof(BOBaseModel.Element))]
	[BMDefaultDataFlags(CoreDataFlags.Master | CoreDataFlags.Detail | CoreDataFlags.Detail1 | CoreDataFlags.Detail2)]
	public sealed class WorkScheduleTableElement: BusinessEntity<WorkScheduleTable, WorkScheduleTableElementCollection, WorkScheduleTableElement, WorkScheduleTableElementData, WorkScheduleTableElementDataBuffer, BOEditContext<WorkScheduleTableElementDataBuffer>>.BMObject, ICopyProcessor<WorkScheduleTableElement, CopyOptions>, ICopyable<WorkScheduleTableElement>, ILibraryCurrencyChangeTarget
	{
		/// <summary>
		/// Maps each content section onto a core flag: rate modifiers use Detail, years use Detail1
		/// and months use Detail2. PushContent, the equality helpers and the load and unload code
		/// test these flags to decide which sections are present.
		/// </summary>
		internal new sealed class DataFlags: BusinessEntity.DataFlags
		{
			internal const CoreDataFlags RateModifiers = CoreDataFlags.Detail;
			internal const CoreDataFlags Years = CoreDataFlags.Detail1;
			internal const CoreDataFlags Months = CoreDataFlags.Detail2;
			internal const CoreDataFlags All = CoreDataFlags.Master | RateModifiers | Years | Months;

			private DataFlags() { }
		}

		/// <summary>
		/// Resolves property ids for this entity. The WorkSchedule id gets the shared reference
		/// descriptor, and Hours ids, with or without a TimeFrame index, go to
		/// HoursProperty.TryGetDescriptor. Every other id falls back to the base descriptor.
		/// </summary>
		private sealed class Descriptor: BODescriptor
		{
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				if (propertyId == PropertyIds.WorkSchedule)
					return WorkScheduleProperty.GetDescriptor();

				if (HoursProperty.TryGetDescriptor(propertyId, out var descriptor))
					return descriptor;

				return base.GetPropertyDescriptor(propertyId);
			}
		}

		/// <summary>
		/// Stays null until the Detail content is loaded or a new element initializes it. It is
		/// disposed and reset to null on unload.
		/// </summary>
		private WorkScheduleRateModifierCollection rateModifiers;
		/// <summary>
		/// These wrappers are created lazily by the AnnualHours and Hours getters. The data-changed
		/// hooks use the null-conditional operator because the wrappers may not exist yet.
		/// </summary>
		private AnnualHoursCollection annualHours;
		private HoursCollection hours;

		/// <summary>
		/// Holds this element's entry handle in the parent collection's work-schedule index.
		/// </summary>
		internal BOKeyIndex<WorkSchedule, WorkScheduleTableElement>.Handle workScheduleIndexHandle;

		private WorkScheduleTableElement()
		{ }

		/// <summary>
		/// Fails the uniqueness rule when any other element in the same table points at the same
		/// work schedule. For example, if two rows both reference schedule A, each finds the other
		/// in the index, and both report the error.
		/// </summary>
		internal override bool ValidateUniqueKeyRule(BOUniqueKeyRule sender, ref BOValidationRuleError errorInfo)
		{
			// The index is refreshed first so that it reflects unsaved edits to WorkSchedule.
			// Without this, the lookup below could match stale schedules.
			EditManager.UpdateIndexes(parentCollection);

			foreach (var item in parentCollection.workScheduleIndex.FindAll(dataBuffer.WorkSchedule))
				if (item != this)
				{
					sender.SetErrorInfo(this, ref errorInfo);

					return false;
				}

			return true;
		}

		internal override void UpdateIndexes()
		{
			base.UpdateIndexes();
			// Keeps the work-schedule index in step with dataBuffer.WorkSchedule, which the
			// uniqueness check relies on.
			parentCollection.workScheduleIndex.Update(this);
		}

		protected override string GetComponentTitle()
		{
			return WorkSchedule.GetNameOrDefault();
		}

		/// <summary>
		/// The work schedule is both required and unique within the table. The unique-key rule
		/// calls back into ValidateUniqueKeyRule.
		/// </summary>
		private static readonly BOValidationRule[] rules =
		[
			new BORequiredPropertyRule(WorkScheduleProperty.GetDescriptor()),
			new BOUniqueKeyRule<WorkSchedule>(WorkScheduleProperty.GetDescriptor()),
		];

		protected override void OnInitializeNew()
		{
			base.OnInitializeNew();

			// A new element starts with an initialized, empty rate modifier collection. As a
			// result, the RateModifiers getter never has to load content for it.
			EntityChild.Initialize(ref rateModifiers, this);
		}

		/// <summary>
		/// Copies only the sections whose flags are set on the target. Years and months are copied
		/// entry by entry into fresh containers sized to the buffer counts.
		/// </summary>
		protected override void PushContent(WorkScheduleTableElementData target)
		{
			if (target.GetDataFlags(CoreDataFlags.Master))
				target.WorkScheduleId = dataBuffer.WorkSchedule.Id;

			if (target.GetDataFlags(DataFlags.RateModifiers))
				target.RateModifiers = rateModifiers.GetContent();

			if (target.GetDataFlags(DataFlags.Years))
			{
				target.Years = new DataContainer<WorkScheduleTableElementData.AnnualInfo>(dataBuffer.Years.Count);

				foreach (var item in dataBuffer.Years)
				{
					var value = item.Value;
					// Year entries whose IsEmpty is true are skipped, so the exported year count
					// can be smaller than the buffer's count.
					if (!value.IsEmpty)
						target.Years.Add(new WorkScheduleTableElementData.AnnualInfo(item.Key.Value, value.HolidayHours, value.PtoHours, value.OtherHours, value.TotalHours));
				}
			}

			if (target.GetDataFlags(DataFlags.Months))
			{
				target.Months = new DataContainer<WorkScheduleTableElementData.MonthInfo>(dataBuffer.Months.Count);

				foreach (var item in dataBuffer.Months)
					target.Months.Add(new WorkScheduleTableElementData.MonthInfo(item.Key.Value, item.Value));
			}
		}

		protected override void OnChildCollectionEdited(BusinessObjectCollection sender, BOCollectionEditEventArgs e)
		{
			// Any edit to a child collection, which here means the rate modifiers, marks the
			// Detail section as modified. UpdateModificationFlags never sets this flag itself.
			editContext.SetModificationFlags(CoreDataFlags.Detail, true);
			base.OnChildCollectionEdited(sender, e);
		}

		protected override void DeleteChildContent(IUndoContext undoContext)
		{
			// Rate modifiers are deleted within the same undo context before the base class
			// deletes its own child content.
			CoreComponent.DeleteChildContent(rateModifiers, undoContext);
			base.DeleteChildContent(undoContext);
		}

		protected override void DisposeChildContent()
		{
			CoreComponent.Dispose(ref rateModifiers);
			// Clearing the flag marks the rate modifier section as not loaded. The RateModifiers
			// getter can then load it again on the next access.
			dataBuffer.dataFlags[DataFlags.RateModifiers] = false;
			base.DisposeChildContent();
		}

		internal override void UnloadContent()
		{
			// Mirrors DisposeChildContent: the modifiers are dropped and their section flag is
			// cleared, so a later access reloads them.
			CoreComponent.Dispose(ref rateModifiers);
			dataBuffer.dataFlags[DataFlags.RateModifiers] = false;
			base.UnloadContent();
		}

		#region Data Handling

		/// <summary>
		/// Two buffers are equal for a section only if both have it loaded or both lack it.
		/// Contents are compared only when both are loaded, and the same scheme applies to months.
		/// </summary>
		private static bool AnnualHoursDataEquals(WorkScheduleTableElementDataBuffer x, WorkScheduleTableElementDataBuffer y) =>
			x.GetDataFlags(DataFlags.Years) == y.GetDataFlags(DataFlags.Years) &&
			(!x.GetDataFlags(DataFlags.Years) || x.Years.Equals(y.Years));

		private static bool PeriodDataEquals(WorkScheduleTableElementDataBuffer x, WorkScheduleTableElementDataBuffer y) =>
			x.GetDataFlags(DataFlags.Months) == y.GetDataFlags(DataFlags.Months) &&
			(!x.GetDataFlags(DataFlags.Months) || x.Months.Equals(y.Months));

		private static bool MasterDataEquals(WorkScheduleTableElementDataBuffer x, WorkScheduleTableElementDataBuffer y) =>
			x.WorkSchedule == y.WorkSchedule;

		/// <summary>
		/// Each section is compared against the original buffer captured by the edit context. The
		/// rate modifier flag is left to OnChildCollectionEdited.
		/// </summary>
		protected override void UpdateModificationFlags()
		{
			editContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));
			editContext.SetModificationFlags(DataFlags.Years, !AnnualHoursDataEquals(dataBuffer, editContext.OriginalDataBuffer));
			editContext.SetModificationFlags(DataFlags.Months, !PeriodDataEquals(dataBuffer, editContext.OriginalDataBuffer));
		}

		/// <summary>
		/// These hooks bump the wrapper versions so that any enumeration in progress over the old
		/// data throws on its next step.
		/// </summary>
		private void OnAnnualHoursDataChanged() => annualHours?.OnChanged();
		private void OnHoursDataChanged() => hours?.OnChanged();

		#endregion

		/// <summary>
		/// Access tags come from the referenced work schedule. The result is null when no data
		/// buffer exists.
		/// </summary>
		protected override BusinessObject GetAccessTagSetProvider() => dataBuffer?.WorkSchedule;
		protected override BOValidationRule[] GetValidationRules() => rules;

		#region Public Interface

		#region Universal Properties

		#region WorkSchedule

		/// <summary>
		/// A single shared descriptor serves every element, and the value is always required.
		/// Changing the schedule first calls EnsureIsNotUsed on the element before the base
		/// validation runs.
		/// </summary>
		public sealed class WorkScheduleProperty: BOReferencePropertyDescriptor<WorkScheduleTableElement, WorkSchedule>
		{
			private static readonly WorkScheduleProperty sharedDescriptor = new();

			public static WorkScheduleProperty GetDescriptor() => sharedDescriptor;

			private WorkScheduleProperty()
			: base(PropertyIds.WorkSchedule)
			{ }

			protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context) => true;
			protected override BOPropertyValue<WorkSchedule> CoreGetValue(WorkScheduleTableElement component) => component.dataBuffer.WorkSchedule;

			protected override void EnsureValidValue(WorkScheduleTableElement component, BOPropertyValue<WorkSchedule> value)
			{
				component.EnsureIsNotUsed();
				base.EnsureValidValue(component, value);
			}

			protected override void CoreSetValue(WorkScheduleTableElement component, BOPropertyValue<WorkSchedule> value) => component.dataBuffer.WorkSchedule = value.Value;
		}

		/// <summary>
		/// Hides the base member of the same name and routes reads and writes through the
		/// descriptor, so the rules and validation apply.
		/// </summary>
		public new WorkSchedule WorkSchedule
		{
			get => WorkScheduleProperty.GetDescriptor().GetValue(this);
			set => WorkScheduleProperty.GetDescriptor().SetValue(this, value);
		}

		#endregion

		#region RateModifiers

		/// <summary>
		/// Loads the Detail section on first access under the synchronization scope. The result
		/// stays null when the modifiers are not loaded and CanLoadContent returns false.
		/// </summary>
		public WorkScheduleRateModifierCollection RateModifiers
		{
			get
			{
				using var scope = this.OpenSynchronizationScope();

				EnsureIsAccessible();
				if (rateModifiers == null && CanLoadContent())
					LoadContent(CoreDataFlags.Detail);

				return rateModifiers;
			}
		}

		#endregion

		#region AnnualHours

		/// <summary>
		/// The wrapper is created once and reused. Each access still requires both the Years and
		/// Months sections, because year totals can be derived from months.
		/// </summary>
		public AnnualHoursCollection AnnualHours
		{
			get
			{
				using var scope = this.OpenSynchronizationScope();

				EnsureAnnualHoursAreAvailable();
				if (annualHours == null)
					annualHours = new(this);

				return annualHours;
			}
		}

		/// <summary>
		/// Year figures may be computed from monthly amounts, so both sections must be available
		/// before any year value is read.
		/// </summary>
		private void EnsureAnnualHoursAreAvailable()
		{
			EnsureIsAccessible();
			EnsureDataIsAvailable(DataFlags.Years | DataFlags.Months);
		}

		#endregion

		#region DefaultHours

		/// <summary>
		/// This is the workspace's hours per month. It fills months that have no stored amount
		/// whenever no proposal supplies its own value.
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

		#endregion

		#region Hours

		/// <summary>
		/// The unindexed shared descriptor carries metadata only, because CoreSupportsValue is
		/// false without an index. Values are read and written through descriptors indexed by a
		/// TimeFrame, and each call to GetDescriptor(period) creates a new one.
		/// </summary>
		public sealed class HoursProperty: BODecimalPropertyDescriptor<WorkScheduleTableElement>
		{
			internal static readonly BOCorePropertyId BaseId = PropertyIds.Hours;
			private static readonly HoursProperty sharedDescriptor = new(BaseId);

			public static HoursProperty GetDescriptor() => sharedDescriptor;
			public static HoursProperty GetDescriptor(TimeFrame period) => new(BaseId.Indexed(period));

			/// <summary>
			/// Accepts the Hours base id either bare, which returns the shared descriptor, or
			/// indexed by a TimeFrame, which builds a new descriptor. Any other id yields null and
			/// false.
			/// </summary>
			internal static bool TryGetDescriptor(BOPropertyId propertyId, [NotNullWhen(true)] out IBOPropertyDescriptor? value)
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

			private HoursProperty(BOPropertyId id)
			: base(id)
			{ }

			/// <summary>
			/// The period is null only for the unindexed shared descriptor.
			/// </summary>
			public TimeFrame? Period => Id.HasIndex ? Id.GetIndexOfType<TimeFrame>() : null;

			protected sealed override bool CoreSupportsValue() => Id.HasIndex;
			protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context) => BOPropertyAttribute.Dynamic(false);

			/// <summary>
			/// A value is undefined when its period cannot be expressed as a month, or when the
			/// month falls outside the workspace's system period for that unit.
			/// </summary>
			protected override bool CoreIsUndefined(WorkScheduleTableElement component)
			{
				if (!Id.HasIndex)
					return false;

				if (!Period.Value.TryConvertTo(TimeUnit.Month, out var value))
					return true;

				return !component.ParentWorkspace.SystemSettings.GetSystemPeriod(value.Unit).Includes(value);
			}

			/// <summary>
			/// Monthly hours range from 0 to 744, which is 31 days of 24 hours.
			/// </summary>
			protected override ValueRange<double> CoreGetRange(IComponentContext context) => Range(0, 31 * 24);
			protected override int? CoreGetPrecision(IComponentContext context) => context.Workspace.SystemSettings.AccountingHoursPrecision;
			/// <summary>
			/// Per element, the precision is the workspace's accounting-hours precision, the same
			/// value as the context overload.
			/// </summary>
			protected override int? CoreGetPrecision(WorkScheduleTableElement component) => component.InternalRatePrecision;

			/// <summary>
			/// The period is normalized to its month before the lookup, so any frame that converts
			/// to a month reads that month's amount.
			/// </summary>
			protected override BOPropertyValue<double> CoreGetValue(WorkScheduleTableElement component) =>
				component.dataBuffer.Months[Period.Value.ConvertTo(TimeUnit.Month)].ToPropertyValue();

			/// <summary>
			/// Writes the month and then keeps the year's MonthlyInput flag consistent. Entering
			/// 160 for a month creates or updates that year's entry with MonthlyInput true and its
			/// stored total dropped. Clearing the last valued month of a year sets MonthlyInput
			/// back to false, so the year total falls back to the stored total or the default.
			/// </summary>
			protected override void CoreSetValue(WorkScheduleTableElement component, BOPropertyValue<double> value)
			{
				var period = Period.Value.ConvertTo(TimeUnit.Month);

				// SetAmount reports whether the stored amount actually changed. The year
				// bookkeeping and change notification run only in that case.
				if (component.dataBuffer.Months.SetAmount(period, value.ToNullable()))
				{
					var year = period.ConvertTo(TimeUnit.Year);

					if (value.HasValue)
						component.SetMonthlyInput(year);
					else if (!component.dataBuffer.Months.AnyInside(new(TimeFrame.FromMonth(period.Year, 1), 12)))
					{
						// A cleared month implies an earlier entry, which set monthly input and so
						// created the year entry. The year entry may have been cleared since, so
						// the index is checked first.
						var index = component.dataBuffer.Years.IndexOfKey(year);
						if (index >= 0)
						{
							var info = component.dataBuffer.Years.GetAt(index).Value;
							info.MonthlyInput = false;

							component.dataBuffer.Years.SetValueAt(index, info);
						}
					}

					// Bumps the Hours wrapper's version so that enumerators over the months become
					// invalid.
					component.OnHoursDataChanged();
				}
			}
		}

		/// <summary>
		/// The wrapper is created lazily. Its period indexer goes through HoursProperty, so reads
		/// and writes follow that descriptor's rules.
		/// </summary>
		public HoursCollection Hours
		{
			get
			{
				EnsureIsAccessible();
				if (hours == null)
					hours = new(this);

				return hours;
			}
		}

		#endregion

		/// <summary>
		/// The default monthly amount is fixed when the provider is created, taken from the
		/// proposal when one is given and from the workspace otherwise.
		/// </summary>
		internal IAccountingHoursProvider GetAccountingHoursProvider(Proposal? proposal) => new AccountingHoursProvider(this, GetDefaultMonthHours(proposal));

		/// <summary>
		/// Returns a period's share of its year's available hours. With monthly input, the year's
		/// available total is split in proportion to the period's monthly amounts; otherwise one
		/// twelfth is returned. For example, with 1920 total hours, 120 non-productive hours and
		/// monthly input where the month holds 200 of 1920, the result is 1800 × 200 / 1920 =
		/// 187.5.
		/// </summary>
		private double GetAvaliableHours(TimeFrame period, double defaultMonthlyValue)
		{
			EnsureAnnualHoursAreAvailable();

			var total = GetYearAvailableHours(period.ConvertTo(TimeUnit.Year), defaultMonthlyValue);

			if (dataBuffer.Years.TryGetValue(period.ConvertTo(TimeUnit.Year), out var value) && value.MonthlyInput)
			{
				// A zero available total returns zero at once, before any division is attempted.
				if (total == 0)
					return 0;

				var totalMonths = dataBuffer.Months.GetTotalAmount(new TimePeriod(TimeFrame.FromMonth(period.Year, 1), 12), defaultMonthlyValue);

				// Guards the division below when every month of the year sums to zero.
				if (totalMonths == 0)
					return 0;

				return total * dataBuffer.Months.GetTotalAmount(period.ToPeriod(TimeUnit.Month), defaultMonthlyValue) / totalMonths;
			}
			else
				return total / 12;
		}

		private double GetYearTotalHours(TimeFrame year, Proposal? proposal = null) => GetYearTotalHours(year, GetDefaultMonthHours(proposal));

		private double GetYearAvailableHours(TimeFrame year, Proposal? proposal = null) =>
			GetYearAvailableHours(year, GetDefaultMonthHours(proposal));

		/// <summary>
		/// Uses the proposal's hours per month when a proposal is given, and the workspace setting
		/// otherwise.
		/// </summary>
		private double GetDefaultMonthHours(Proposal? proposal = null) =>
			proposal?.AccountingHoursPerMonth ?? ParentWorkspace.SystemSettings.AccountingHoursPerMonth;

		/// <summary>
		/// Computes a year's total hours. With no year entry, the result is 12 × the default, such
		/// as 1920 for a default of 160. With monthly input, it is the sum of the year's months,
		/// with the default filling empty months. Otherwise it is the stored total, or 12 × the
		/// default when no total is stored.
		/// </summary>
		private double GetYearTotalHours(TimeFrame year, double monthDefaultValue)
		{
			if (!dataBuffer.Years.TryGetValue(year, out var value))
				return monthDefaultValue * 12;

			if (value.MonthlyInput)
				return dataBuffer.Months.GetTotalAmount(year.ToPeriod(TimeUnit.Month), monthDefaultValue);

			return value.TotalHours ?? monthDefaultValue * 12;
		}

		/// <summary>
		/// A year with no entry has no non-productive hours. Otherwise the value comes from the
		/// entry's NonProductiveHours.
		/// </summary>
		private double GetYearNonProductiveHours(TimeFrame year)
		{
			if (!dataBuffer.Years.TryGetValue(year, out var value))
				return 0;

			return value.NonProductiveHours;
		}

		/// <summary>
		/// Sums holiday, PTO, other and total hours over every year the period touches, each year
		/// taken only for its part inside the period. The period must have a start and an end.
		/// </summary>
		internal (double, double, double, double) GetHoursInfo(Proposal proposal, TimePeriod period)
		{
			// The proposal's monthly default applies to every year in the loop. The period is
			// converted to years so the loop covers each year it touches.
			var monthDefaultValue = GetDefaultMonthHours(proposal);
			var years = period.ConvertTo(TimeUnit.Year);
			double holidayHours = 0, ptoHours = 0, otherHours = 0, totalHours = 0;

			// Years are walked by Offset from start to end inclusive. Start and End must both have
			// values.
			for (var year = years.Start.Value; year.Offset <= years.End.Value.Offset; year++)
			{
				var info = GetHoursInfo(year, period, monthDefaultValue);
				holidayHours += info.Item1;
				ptoHours += info.Item2;
				otherHours += info.Item3;
				totalHours += info.Item4;
			}

			return (holidayHours, ptoHours, otherHours, totalHours);
		}

		/// <summary>
		/// Prorates one year's figures to the part of the year inside the constraining period. Take
		/// a stored total of 2000 and holiday hours of 80, with a three-month overlap: the ratio is
		/// 3 / 12 = 0.25, which gives 20 holiday hours and 500 total hours.
		/// </summary>
		private (double, double, double, double) GetHoursInfo(TimeFrame year, TimePeriod constrainingPeriod, double monthDefaultValue)
		{
			// The year is expressed in the constraining period's unit so that the intersection
			// compares like units.
			var fullPeriod = year.ToPeriod(constrainingPeriod.Unit);
			var targetPeriod = fullPeriod.Intersect(constrainingPeriod);

			// Without a year entry, the holiday, PTO and other hours are zero, and the total is
			// the default per month times the overlapping month length, where partial months count
			// fractionally.
			if (!dataBuffer.Years.TryGetValue(year, out var value))
			{
				var length = 0.0;

				foreach (var item in targetPeriod.GetMonthPeriodInfo())
					length += item.Length;

				return (0, 0, 0, monthDefaultValue * length);
			}

			double total;
			double ratio;

			if (value.MonthlyInput)
			{
				// With monthly input, the total is the period's actual monthly amounts, and the
				// ratio is its share of the year's monthly sum.
				total = GetTotalAmount(dataBuffer.Months, targetPeriod, monthDefaultValue);

				var yearlyTotal = dataBuffer.Months.GetTotalAmount(year.ToPeriod(TimeUnit.Month), monthDefaultValue);
				// A zero yearly sum gives a ratio of 0, which avoids dividing by zero.
				ratio = yearlyTotal == 0 ? 0 : total / yearlyTotal;
			}
			else
			{
				double length;

				// For month-unit periods, Duration is the month count. Finer units add up the
				// fractional month lengths from GetMonthPeriodInfo.
				if (targetPeriod.Unit == TimeUnit.Month)
					ratio = targetPeriod.Duration;
				else
				{
					ratio = 0;
					foreach (var item in targetPeriod.GetMonthPeriodInfo())
						ratio += item.Length;
				}

				length = ratio;
				ratio /= 12;

				// The stored total is prorated by months / 12. When no total is stored, the
				// default per month is multiplied by the month length instead.
				total = value.TotalHours is { } totalValue ? totalValue * ratio : monthDefaultValue * length;
			}

			return (
				value.HolidayHours.GetValueOrDefault() * ratio,
				value.PtoHours.GetValueOrDefault() * ratio,
				value.OtherHours.GetValueOrDefault() * ratio,
				total
			);
		}

		/// <summary>
		/// Sums monthly amounts over a period, using the default for empty months. Non-month
		/// periods weight each touched month by the fraction of it covered, so half of a month
		/// holding 160 adds 80.
		/// </summary>
		private static double GetTotalAmount(AmountBuffer months, TimePeriod period, double monthDefaultValue)
		{
			if (period.Unit == TimeUnit.Month)
				return months.GetTotalAmount(period, monthDefaultValue);

			var result = 0.0;

			foreach (var item in period.GetMonthPeriodInfo())
				result += (months[item.Period] ?? monthDefaultValue) * item.Length;

			return result;
		}

		/// <summary>
		/// The result is clamped at zero: a total of 100 with 150 non-productive hours yields 0
		/// rather than -50.
		/// </summary>
		private double GetYearAvailableHours(TimeFrame year, double monthDefaultValue) =>
			Math.Max(0.0, GetYearTotalHours(year, monthDefaultValue) - GetYearNonProductiveHours(year));

		/// <summary>
		/// Used when entering data manually.
		/// Forces the anual hours calculations to use the sum of monthly hours rather than the
		/// stored annual value.
		/// </summary>
		private void SetMonthlyInput(TimeFrame year)
		{
			var index = dataBuffer.Years.IndexOfKey(year);

			if (index < 0)
			{
				// A new entry carries only the MonthlyInput flag; the other fields stay null.
				dataBuffer.Years.Add(year, new() { MonthlyInput = true });
				// The annual wrapper is notified only when an entry is added. The other branch
				// changes just the flags and the total of an existing entry.
				OnAnnualHoursDataChanged();
			}
			else
			{
				var info = dataBuffer.Years.GetAt(index).Value;

				if (!info.MonthlyInput)
				{
					// The stored total is dropped because the year total is now derived from the
					// months.
					info.TotalHours = null;
					info.MonthlyInput = true;

					dataBuffer.Years.SetValueAt(index, info);
				}
			}
		}

		/// <summary>
		/// Shared by the hour descriptors as the per-element precision.
		/// </summary>
		private int InternalRatePrecision => ParentWorkspace.SystemSettings.AccountingHoursPrecision;

		#endregion

		#region ICopyable Members

		public void CopyTo(WorkScheduleTableElement target) => this.DoCopyTo(target, CopyOptions.Default);
		public void CopyTo(WorkScheduleTableElement target, CopyOptions options) => this.DoCopyTo(target, options);

		/// <summary>
		/// Does nothing unless options.Content is set. Rate modifiers refer to algorithm element
		/// positions, so the source and target parents must use the same algorithm. Each target
		/// modifier whose position has no match among the source's modifiers is checked with
		/// EnsureRateModifierNotUsed before the import replaces the content.
		/// </summary>
		void ICopyProcessor<WorkScheduleTableElement, CopyOptions>.CopyTo(WorkScheduleTableElement target, CopyOptions options)
		{
			if (!options.Content)
				return;

			this.EnsureSameComponentContext(target);

			if (Parent.DataBuffer.Algorithm != target.Parent.DataBuffer.Algorithm)
				throw new ProPricerException(BOExceptionMessage.InconsistentParents);

			var itemsTarget = target.RateModifiers.items;
			var items = RateModifiers.items;

			//make sure rate modifiers from the library can't reference different
			//burden elements from this entity's rate modifiers.

			for (var i = 0; i < itemsTarget.Count; i++)
			{
				var position = itemsTarget[i].DataBuffer.AlgoElementPosition;
				var used = false;

				for (var j = 0; j < items.Count; j++)
				{
					var other = items[j].DataBuffer.AlgoElementPosition;
					used = position == other;
					if (used)
						break;
				}

				if (!used)
					itemsTarget[i].EnsureRateModifierNotUsed();
			}

			// The import overwrites WorkSchedule with the source's value. The target's own
			// schedule is saved here and restored afterwards, unless the target had none.
			var workSchedule = target.dataBuffer.WorkSchedule;

			target.ImportContent(ExportContent());

			if (workSchedule != null)
				target.dataBuffer.WorkSchedule = workSchedule;
		}

		#endregion

		/// <summary>
		/// Modifiers that are not loaded are skipped. Loaded content is remapped, reinitialized
		/// only when the remapping changed it, and refreshed in every case.
		/// </summary>
		private protected override void OnAlgorithmChangedCore(BusinessObject sender, AlgorithmChangedContext context)
		{
			if (rateModifiers == null)
				return;

			var content = rateModifiers.GetContent();

			if (Update(ref content, context.Info))
				EntityChild.InitializeOrUpdate(ref rateModifiers, this, content);

			rateModifiers.RaiseRefresh();
		}

		/// <summary>
		/// Remaps rate modifiers to the new algorithm's element positions, in place. Items whose
		/// new element is not a rate modifier are dropped. Items that land on the same position are
		/// merged by summing their values when both multiply, or when both add in the same
		/// currency; any other duplicate is dropped. Returns true when a position changed or items
		/// were removed.
		/// </summary>
		internal static bool Update(ref DataContainer<RateModifierDescriptor> data, AlgorithmChangeInfo info)
		{
			var result = false;
			var newIndex = 0;

			// Sorting by the old position makes the output order and the choice of which duplicate
			// survives follow the old positions.
			data.Items.SortByKey(Mappers.Select<RateModifierDescriptor, int>(item => item.AlgorithmElementPosition));

			// Maps each new element position to the compacted slot of the item kept for it.
			var map = new MapBuffer<int, int>(info.Algorithm.Data.BurdenCostElements.Count);

			for (var i = 0; i < data.Items.Count; i++)
			{
				var item = data.Items[i];

				var newElementPosition = info.GetNewElementPosition(item.AlgorithmElementPosition);
				var elementType = info.Algorithm.Data.BurdenCostElements[newElementPosition].Type;

				if (!elementType.IsRateModifier())
					continue;

				if (map.TryGetValue(newElementPosition, out var otherIndex))
				{
					// The slot in otherIndex has already been written and lies at or before i, so
					// it holds the surviving item. For example, Multiply 0.1 and Multiply 0.2 that
					// both map to position 4 become one item with 0.3.
					var other = data.Items[otherIndex];
					var merge = other.Action == RateModifierAction.Multiply && item.Action == RateModifierAction.Multiply;

					if (!merge)
					{
						merge = other.Action == RateModifierAction.Add && item.Action == RateModifierAction.Add && other.CurrencyId == item.CurrencyId;
						if (!merge)
							continue;
					}

					other.Value += item.Value;
					data.Items[otherIndex] = other;
				}
				else
				{
					map.Add(newElementPosition, newIndex);

					if (item.AlgorithmElementPosition != newElementPosition)
					{
						item.AlgorithmElementPosition = (short) newElementPosition;
						result = true;
					}

					// Compacts in place. newIndex never exceeds i, so a write cannot overwrite an
					// item that has not been read yet.
					data.Items[newIndex++] = item;
				}
			}

			if (newIndex < data.Items.Count)
			{
				// The trailing slots hold dropped or merged items and are trimmed from the back.
				data.Items.RemoveRangeFromBack(data.Items.Count - newIndex);
				result = true;
			}

			return result;
		}

		#region ILibraryCurrencyChangeTarget

		/// <summary>
		/// Reading CurrencyDependent goes through the RateModifiers getter, which can load the
		/// modifiers on first use.
		/// </summary>
		bool ILibraryCurrencyChangeTarget.NeedsChange() => CurrencyDependent.Any();

		void ILibraryCurrencyChangeTarget.Change(LibraryCurrencyChangeOperation operation)
		{
			foreach (var item in CurrencyDependent)
				operation.Process(item);
		}

		private IEnumerable<WorkScheduleRateModifier> CurrencyDependent => RateModifiers.items.Where(item => ((ILibraryCurrencyChangeTarget) item).NeedsChange());

		#endregion

		/// <summary>
		/// A list view over the year entries in the data buffer. Count and the integer indexer
		/// cover only stored entries, while the period indexer returns an element for any year,
		/// even one without an entry. A version counter makes running enumerators fail after a
		/// change.
		/// </summary>
		[DebuggerDisplay("Count = {Count}")]
		public sealed class AnnualHoursCollection: ICountProvider, IReadOnlyList<AnnualHoursElement>
		{
			private WorkScheduleTableElement parent;

			internal AnnualHoursCollection(WorkScheduleTableElement parent)
			{
				this.parent = parent;
			}

			public WorkScheduleTableElement Parent => parent;

			public int Count
			{
				get
				{
					using var scope = Parent.OpenSynchronizationScope();

					EnsureIsAccessible();
					return parent.dataBuffer.Years.Count;
				}
			}

			public AnnualHoursElement this[TimeFrame period]
			{
				get
				{
					using var scope = Parent.OpenSynchronizationScope();

					EnsureIsAccessible();
					// Any period is normalized to its year. The element is only a handle, so no
					// entry is created here.
					return new AnnualHoursElement(this, period.ConvertTo(TimeUnit.Year));
				}
			}

			public AnnualHoursElement this[int index]
			{
				get
				{
					using var scope = Parent.OpenSynchronizationScope();

					EnsureIsAccessible();
					var item = parent.dataBuffer.Years.GetAt(index);

					return new AnnualHoursElement(this, item.Key);
				}
			}

			public bool Contains(TimeFrame period)
			{
				using var scope = Parent.OpenSynchronizationScope();

				EnsureIsAccessible();
				return parent.dataBuffer.Years.ContainsKey(period.ConvertTo(TimeUnit.Year));
			}

			public void Clear()
			{
				using var scope = Parent.OpenSynchronizationScope();

				EnsureIsAccessible();

				// This empties every year entry, including the MonthlyInput flags. Monthly amounts
				// are left in place.
				parent.dataBuffer.Years.Clear();
				OnChanged();
			}

			internal void OnChanged() => version++;

			private void EnsureIsAccessible() => parent.EnsureAnnualHoursAreAvailable();

			private int version;

			/// <summary>
			/// Before each yield, the enumerator checks that the version is unchanged and that the
			/// buffer has not been replaced, for example by a reload, and throws otherwise.
			/// </summary>
			public IEnumerator<AnnualHoursElement> GetEnumerator()
			{
				EnsureIsAccessible();

				var targetDataBuffer = parent.dataBuffer;
				var targetVersion = version;

				foreach (var item in parent.dataBuffer.Years)
				{
					EnsureIsAccessible();
					if (targetVersion != version || targetDataBuffer != parent.dataBuffer)
						throw new InvalidOperationException(AssertionMessage.InvalidEnumerator);

					yield return this[item.Key];
				}
			}

			IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
		}

		/// <summary>
		/// A list view over the monthly amounts. The period indexer goes through the HoursProperty
		/// descriptor, so the range, validation and year bookkeeping apply. The integer indexer
		/// returns the raw stored entry.
		/// </summary>
		[DebuggerDisplay("Count = {Count}")]
		public sealed class HoursCollection: ICountProvider, IReadOnlyList<KeyValuePair<TimeFrame, double>>
		{
			private WorkScheduleTableElement parent;

			internal HoursCollection(WorkScheduleTableElement parent)
			{
				this.parent = parent;
			}

			public WorkScheduleTableElement Parent => parent;

			public int Count
			{
				get
				{
					using var scope = parent.OpenSynchronizationScope();

					parent.EnsureIsAccessible();
					return parent.dataBuffer.Months.Count;
				}
			}

			public double? this[TimeFrame period]
			{
				get => WorkScheduleTableElement.HoursProperty.GetDescriptor(period).GetNullableValue(parent);
				set => WorkScheduleTableElement.HoursProperty.GetDescriptor(period).SetNullableValue(parent, value);
			}

			public KeyValuePair<TimeFrame, double> this[int index]
			{
				get
				{
					using var scope = parent.OpenSynchronizationScope();

					parent.EnsureIsAccessible();
					return parent.dataBuffer.Months[index];
				}
			}

			public bool Contains(TimeFrame period)
			{
				using var scope = parent.OpenSynchronizationScope();

				parent.EnsureIsAccessible();
				return parent.dataBuffer.Months.Contains(period.ConvertTo(TimeUnit.Month));
			}

			/// <summary>
			/// Requires editing and does nothing on an already empty buffer, so the version is not
			/// bumped. It then invalidates validation for every Hours property. Year MonthlyInput
			/// flags are left untouched.
			/// </summary>
			public void Clear()
			{
				using var scope = parent.OpenSynchronizationScope();

				parent.EnsureIsEditing();

				if (parent.dataBuffer.Months.Count == 0)
					return;

				parent.dataBuffer.Months.Clear();

				OnChanged();
				parent.ValidationManager.Invalidate(HoursProperty.BaseId);
			}

			internal void OnChanged() => version++;

			private int version;

			public IEnumerator<KeyValuePair<TimeFrame, double>> GetEnumerator()
			{
				parent.EnsureIsAccessible();

				var targetDataBuffer = parent.dataBuffer;
				var targetVersion = version;

				foreach (var item in targetDataBuffer.Months)
				{
					parent.EnsureIsAccessible();
					if (targetVersion != version || targetDataBuffer != parent.dataBuffer)
						throw new InvalidOperationException(AssertionMessage.InvalidEnumerator);

					yield return item;
				}
			}

			IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
		}

		/// <summary>
		/// A lightweight handle pairing an annual collection with a year. It stores no figures:
		/// each property builds a descriptor for that year and reads or writes the parent's buffer.
		/// </summary>
		public sealed class AnnualHoursElement: IBOComponent
		{
			private TimeFrame period;
			private AnnualHoursCollection parentCollection;

			internal AnnualHoursElement(AnnualHoursCollection parentCollection, TimeFrame period)
			{
				this.parentCollection = parentCollection;
				this.period = period;
			}

			CoreObject IBOComponent.Component => Parent;

			public WorkScheduleTableElement Parent => parentCollection.Parent;
			public AnnualHoursCollection ParentCollection => parentCollection;
			public TimeFrame Period => period;

			public sealed class Properties: BusinessObject.Properties
			{
				private Properties()
				{ }

				/// <summary>
				/// The base class for the year-indexed hour descriptors. GetField returns a
				/// reference to one field of a local copy of the year entry, which CoreSetValue
				/// edits and then writes back to the buffer.
				/// </summary>
				public abstract class HoursProperty: BODecimalPropertyDescriptor<WorkScheduleTableElement>
				{
					protected HoursProperty(BOCorePropertyId baseId, TimeFrame? period)
					: base(period.HasValue ? baseId.Indexed(period.Value) : (BOPropertyId)baseId)
					{ }

					public TimeFrame? Period => Id.HasIndex ? Id.GetIndexOfType<TimeFrame>() : null;
					protected sealed override bool CoreSupportsValue() => Id.HasIndex;
					protected sealed override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context) => BOPropertyAttribute.Dynamic(false);

					/// <summary>
					/// A year outside the workspace's system period for its unit is undefined.
					/// </summary>
					protected sealed override bool CoreIsUndefined(WorkScheduleTableElement component)
					{
						if (!Id.HasIndex)
							return false;

						var value = Period.Value;
						return !component.ParentWorkspace.SystemSettings.GetSystemPeriod(value.Unit).Includes(value);
					}

					protected sealed override int? CoreGetPrecision(WorkScheduleTableElement component) => component.InternalRatePrecision;
					/// <summary>
					/// Computed-only subclasses, for non-productive and available hours, override
					/// CoreGetValue instead and leave this method throwing.
					/// </summary>
					protected virtual ref double? GetField(ref HoursBuffer info) => throw new NotSupportedException();

					protected override BOPropertyValue<double> CoreGetValue(WorkScheduleTableElement component)
					{
						var year = Period.Value;

						// A year with no entry reads as the empty value rather than zero.
						if (!component.dataBuffer.Years.TryGetValue(year, out var info))
							return EmptyValue;

						return GetField(ref info).ToPropertyValue();
					}

					/// <summary>
					/// Adds an entry for a year that has none. An existing entry is removed when
					/// the edit leaves IsEmpty true, and is otherwise passed through the subclass
					/// hook and written back. The hook for the component runs after every path.
					/// </summary>
					protected override void CoreSetValue(WorkScheduleTableElement component, BOPropertyValue<double> value)
					{
						var year = Period.Value;
						var index = component.dataBuffer.Years.IndexOfKey(year);

						var info = index < 0 ? new() : component.dataBuffer.Years.GetAt(index).Value;

						// The assignment goes through the returned reference, so it writes into
						// the local copy of the entry.
						GetField(ref info) = value.ToNullable();

						if (index < 0)
							component.dataBuffer.Years.Add(year, info);
						else if (info.IsEmpty)
							component.dataBuffer.Years.RemoveAt(index);
						else
						{
							OnValueChanged(ref info);
							component.dataBuffer.Years.SetValueAt(index, info);
						}

						OnValueChanged(component);
					}

					protected virtual void OnValueChanged(ref HoursBuffer info)
					{ }

					protected virtual void OnValueChanged(WorkScheduleTableElement component) => component.OnAnnualHoursDataChanged();
				}

				/// <summary>
				/// Holiday hours must not be negative and have no upper bound.
				/// </summary>
				public sealed class HolidayHoursProperty: HoursProperty
				{
					public static readonly BOCorePropertyId BaseId = PropertyIds.HolidayHours;
					private static readonly HolidayHoursProperty sharedDescriptor = new();

					public static HolidayHoursProperty GetDescriptor() => sharedDescriptor;
					public static HolidayHoursProperty GetDescriptor(TimeFrame period) => new(period);

					private HolidayHoursProperty(TimeFrame? period = null)
					: base(BaseId, period)
					{ }

					protected override ValueRange<double> CoreGetRange(IComponentContext context) => new(0, null);
					protected override ref double? GetField(ref HoursBuffer info) => ref info.HolidayHours;
				}

				/// <summary>
				/// PTO hours follow the same lower bound of zero with no upper bound.
				/// </summary>
				public sealed class PtoHoursProperty: HoursProperty
				{
					public static readonly BOCorePropertyId BaseId = PropertyIds.PtoHours;
					private static readonly PtoHoursProperty sharedDescriptor = new();

					public static PtoHoursProperty GetDescriptor() => sharedDescriptor;
					public static PtoHoursProperty GetDescriptor(TimeFrame period) => new(period);

					private PtoHoursProperty(TimeFrame? period = null)
					: base(BaseId, period)
					{ }

					protected override ValueRange<double> CoreGetRange(IComponentContext context) => new(0, null);
					protected override ref double? GetField(ref HoursBuffer info) => ref info.PtoHours;
				}

				public sealed class OtherHoursProperty: HoursProperty
				{
					public static readonly BOCorePropertyId BaseId = PropertyIds.OtherHours;
					private static readonly OtherHoursProperty sharedDescriptor = new();

					public static OtherHoursProperty GetDescriptor() => sharedDescriptor;
					public static OtherHoursProperty GetDescriptor(TimeFrame period) => new(period);

					private OtherHoursProperty(TimeFrame? period = null)
					: base(BaseId, period)
					{ }

					/// <summary>
					/// No range override here, so other hours use the base descriptor's range.
					/// </summary>
					protected override ref double? GetField(ref HoursBuffer info) => ref info.OtherHours;
				}

				/// <summary>
				/// Year totals are writable but count as calculable when the year uses monthly
				/// input.
				/// </summary>
				public sealed class TotalHoursProperty: HoursProperty
				{
					public static readonly BOCorePropertyId BaseId = PropertyIds.TotalHours;
					private static readonly TotalHoursProperty sharedDescriptor = new();

					public static TotalHoursProperty GetDescriptor() => sharedDescriptor;
					public static TotalHoursProperty GetDescriptor(TimeFrame period) => new(period);

					private TotalHoursProperty(TimeFrame? period = null)
					: base(BaseId, period)
					{ }

					protected override ValueRange<double> CoreGetRange(IComponentContext context) => new(0, null);
					protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) => false;
					protected override BOPropertyAttribute<bool> CoreIsCalculable(IComponentContext context) => BOPropertyAttribute.Dynamic(false);
					protected override bool CoreIsCalculable(WorkScheduleTableElement component) => component.dataBuffer.Years.TryGetValue(Period.Value, out var info) && info.MonthlyInput;
					protected override ref double? GetField(ref HoursBuffer info) => ref info.TotalHours;

					/// <summary>
					/// Returns the derived total rather than the raw stored field, so a year
					/// without an entry reads as 12 × the workspace default.
					/// </summary>
					protected override BOPropertyValue<double> CoreGetValue(WorkScheduleTableElement component) => component
						.GetYearTotalHours(Period.Value, component.ParentWorkspace.SystemSettings.AccountingHoursPerMonth).ToPropertyValue();

					/// <summary>
					/// An explicit total on an existing entry turns monthly input off, so the
					/// stored total takes effect again.
					/// </summary>
					protected override void OnValueChanged(ref HoursBuffer info) => info.MonthlyInput = false;

					/// <summary>
					/// Setting a total clears that year's monthly amounts, so the stored total and
					/// the months cannot disagree.
					/// </summary>
					protected override void OnValueChanged(WorkScheduleTableElement component)
					{
						var period = Period.Value.ToPeriod(TimeUnit.Month);

						component.dataBuffer.Months.Clear(period);

						base.OnValueChanged(component);
					}
				}

				/// <summary>
				/// Computed from the year entry; a year without one reads zero.
				/// </summary>
				public sealed class NonProductiveHoursProperty: HoursProperty
				{
					public static readonly BOCorePropertyId BaseId = PropertyIds.NonProductiveHours;
					private static readonly NonProductiveHoursProperty sharedDescriptor = new();

					public static NonProductiveHoursProperty GetDescriptor() => sharedDescriptor;
					public static NonProductiveHoursProperty GetDescriptor(TimeFrame period) => new(period);

					private NonProductiveHoursProperty(TimeFrame? period = null)
					: base(BaseId, period)
					{ }

					protected override BOPropertyAttribute<bool> CoreIsCalculable(IComponentContext context) => true;

					protected override BOPropertyValue<double> CoreGetValue(WorkScheduleTableElement component) =>
						component.GetYearNonProductiveHours(Period.Value);
				}

				/// <summary>
				/// Computed as the year total minus non-productive hours, clamped at zero, using
				/// the workspace default for empty months.
				/// </summary>
				public sealed class AvailableHoursProperty: HoursProperty
				{
					public static readonly BOCorePropertyId BaseId = PropertyIds.AvailableHours;
					private static readonly AvailableHoursProperty sharedDescriptor = new();

					public static AvailableHoursProperty GetDescriptor() => sharedDescriptor;
					public static AvailableHoursProperty GetDescriptor(TimeFrame period) => new(period);

					private AvailableHoursProperty(TimeFrame? period = null)
					: base(BaseId, period)
					{ }

					protected override BOPropertyAttribute<bool> CoreIsCalculable(IComponentContext context) => true;

					protected override BOPropertyValue<double> CoreGetValue(WorkScheduleTableElement component) =>
						component.GetYearAvailableHours(Period.Value);
				}
			}

			public double? HolidayHours
			{
				get => Properties.HolidayHoursProperty.GetDescriptor(period).GetNullableValue(Parent);
				set => Properties.HolidayHoursProperty.GetDescriptor(period).SetNullableValue(Parent, value);
			}

			public double? PtoHours
			{
				get => Properties.PtoHoursProperty.GetDescriptor(period).GetNullableValue(Parent);
				set => Properties.PtoHoursProperty.GetDescriptor(period).SetNullableValue(Parent, value);
			}

			public double? OtherHours
			{
				get => Properties.OtherHoursProperty.GetDescriptor(period).GetNullableValue(Parent);
				set => Properties.OtherHoursProperty.GetDescriptor(period).SetNullableValue(Parent, value);
			}

			public double? TotalHours
			{
				get => Properties.TotalHoursProperty.GetDescriptor(period).GetNullableValue(Parent);
				set => Properties.TotalHoursProperty.GetDescriptor(period).SetNullableValue(Parent, value);
			}

			public double NonProductiveHours => Properties.NonProductiveHoursProperty.GetDescriptor(period).GetValue(Parent);
			public double AvailableHours => Properties.AvailableHoursProperty.GetDescriptor(period).GetValue(Parent);

			/// <summary>
			/// True only when the year has an entry and that entry reports annual data.
			/// </summary>
			public bool HasAnnualData()
			{
				using var scope = Parent.OpenAccessibleScope();

				return Parent.DataBuffer.Years.TryGetValue(period, out var item) && item.HasAnnualData;
			}

			/// <summary>
			/// Checks the raw stored total. The TotalHours property instead returns a derived
			/// value.
			/// </summary>
			public bool HasTotal()
			{
				using var scope = Parent.OpenAccessibleScope();

				return Parent.DataBuffer.Years.TryGetValue(period, out var item) && item.TotalHours.HasValue;
			}

			/// <summary>
			/// Uses the proposal's monthly default when a proposal is given. The TotalHours
			/// property always uses the workspace default.
			/// </summary>
			public double GetActualTotalHours(Proposal? proposal = null)
			{
				using var scope = Parent.OpenAccessibleScope();

				return Parent.GetYearTotalHours(Period, proposal);
			}

			/// <summary>
			/// Available hours for the year under the same default rule, clamped at zero.
			/// </summary>
			public double GetActualAvailableHours(Proposal? proposal = null)
			{
				using var scope = Parent.OpenAccessibleScope();

				return Parent.GetYearAvailableHours(Period, proposal);
			}
		}

		/// <summary>
		/// Supplies available hours per period with the monthly default captured at creation. It
		/// has no base provider to fall back on.
		/// </summary>
		private sealed class AccountingHoursProvider: IAccountingHoursProvider
		{
			private WorkScheduleTableElement source;
			private double defaultMonthlyValue;

			public AccountingHoursProvider(WorkScheduleTableElement source, double defaultMonthlyValue)
			{
				this.source = source;
				this.defaultMonthlyValue = defaultMonthlyValue;
			}

			IAccountingHoursProvider? IAccountingHoursProvider.BaseProvider => null;
			double? IAccountingHoursProvider.GetHours(TimeFrame period) => source.GetAvaliableHours(period, defaultMonthlyValue);
		}

		#endregion
	}
}
