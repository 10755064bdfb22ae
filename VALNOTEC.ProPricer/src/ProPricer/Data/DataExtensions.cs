/*
 * Small helpers over the pricing model's enums, mostly one-line tests of a value or a flag. The
 * PermissionSet group carries the real rules. Access gates every other permission, Edit can be
 * widened into Add and Delete and folded back, and a packed BasePermissionSet keeps an item set in
 * its low bits with a container set eight bits above it. The remaining groups map enums to types,
 * units, comparers or sort orders, and decide which switches between enum values are allowed,
 * throwing on values they do not handle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Data
{
	public static class DataExtensions
	{
		#region PermissionSet

		public static bool AllowAccess(this PermissionSet source)
		{
			return source.AllowAny(PermissionSet.Access);
		}

		public static bool AllowEdit(this PermissionSet source)
		{
			return source.AllowAny(PermissionSet.Edit);
		}

		public static bool AllowAdd(this PermissionSet source)
		{
			return source.AllowAny(PermissionSet.Add);
		}

		public static bool AllowDelete(this PermissionSet source)
		{
			return source.AllowAny(PermissionSet.Delete);
		}

		public static bool AllowPrint(this PermissionSet source)
		{
			return source.AllowAny(PermissionSet.Print);
		}

		/// <summary>
		/// Tests whether any bit of items is present, so an empty items argument always gives
		/// false, while AllowAll gives true for it.
		/// </summary>
		public static bool AllowAny(this PermissionSet source, PermissionSet items)
		{
			return (source & items) != PermissionSet.Empty;
		}

		public static bool AllowAll(this PermissionSet source, PermissionSet items)
		{
			return (source & items) == items;
		}

		/// <summary>
		/// item &amp; (item - 1) clears the lowest set bit, so a nonzero result means more than one
		/// bit. Edit|Add is rejected, and so is Empty. CompositePermissionSet's IsDefined and
		/// indexer inherit this throw.
		/// </summary>
		internal static bool Contains(this PermissionSet source, PermissionSet item)
		{
			if ((item == PermissionSet.Empty) || ((item & (item - 1)) != PermissionSet.Empty))
				throw new ArgumentOutOfRangeException("item");

			return (source & item) != 0;
		}

		/// <summary>
		/// Same test without the single-bit check, so a combined mask returns true when any of its
		/// bits is present.
		/// </summary>
		internal static bool ContainsCore(this PermissionSet source, PermissionSet item)
		{
			return (source & item) != 0;
		}

		/// <summary>
		/// Without Access no other permission survives: Edit|Print with no Access collapses to
		/// Empty.
		/// </summary>
		internal static PermissionSet Adjust(this PermissionSet source)
		{
			if (!source.AllowAccess())
				return PermissionSet.Empty;

			return source;
		}

		/// <summary>
		/// Keeps only the five item permissions from the low part of the packed value and drops the
		/// container bits stored above them.
		/// </summary>
		internal static PermissionSet GetItemSet(this BasePermissionSet source)
		{
			return source.GetItemSet(PermissionSet.Access | PermissionSet.Edit | PermissionSet.Add | PermissionSet.Delete | PermissionSet.Print);
		}

		internal static PermissionSet GetItemSet(this BasePermissionSet source, PermissionSet items)
		{
			return unchecked((PermissionSet)((uint)source & (uint)items));
		}

		internal static PermissionSet GetContainerSet(this BasePermissionSet source)
		{
			return source.GetContainerSet(PermissionSet.Access | PermissionSet.Edit | PermissionSet.Add | PermissionSet.Delete | PermissionSet.Print);
		}

		/// <summary>
		/// The container set lives eight bits up, so shifting right by 8 before masking reads it as
		/// an ordinary PermissionSet.
		/// </summary>
		internal static PermissionSet GetContainerSet(this BasePermissionSet source, PermissionSet items)
		{
			return unchecked((PermissionSet)((((uint)source >> 8) & (uint)items)));
		}

		internal static BasePermissionSet MakeBaseSet(this PermissionSet itemSet)
		{
			return itemSet.MakeBaseSet(PermissionSet.Empty);
		}

		internal static BasePermissionSet MakeBaseSet(this PermissionSet itemSet, PermissionSet containerSet)
		{
			// Inverse of GetItemSet and GetContainerSet: the container set goes eight bits up and
			// the item set sits in the low bits.
			return unchecked((BasePermissionSet)(((uint)containerSet << 8) | (uint)itemSet));
		}

		internal static BasePermissionSet SetItemSet(this BasePermissionSet source, PermissionSet value)
		{
			// Keeps the container half (mask 0xFF00) and puts value in place of the old item bits.
			return unchecked((BasePermissionSet)(((short)source & unchecked((short)0xFF00)) | (uint)value));
		}

		public static PermissionSet Apply(this PermissionSet source, PermissionSet items, bool value)
		{
			// Every result passes through Adjust. Granting Edit to a set without Access returns
			// Empty, and revoking Access empties the whole set.
			return (value ? source | items : source & ~items).Adjust();
		}

		internal static PermissionSet FromEdit(this PermissionSet itemSet)
		{
			if (!itemSet.AllowEdit())
				return itemSet;

			// Edit implies Add and Delete here. Because Apply calls Adjust, an Edit set lacking
			// Access comes back Empty rather than expanded.
			return itemSet.Apply(PermissionSet.Add | PermissionSet.Delete, true);
		}

		internal static PermissionSet ToEdit(this PermissionSet itemSet)
		{
			if (!itemSet.AllowAny(PermissionSet.Add | PermissionSet.Delete))
				return itemSet;

			// Folds Add or Delete back into Edit: Access|Add becomes Access|Edit. Without Access
			// the first Apply already returns Empty.
			return itemSet.Apply(PermissionSet.Add | PermissionSet.Delete, false).Apply(PermissionSet.Edit, true);
		}

		#endregion

		#region SelectionFieldDataType

		internal static Type ToType(this SelectionFieldDataType dataType)
		{
			switch (dataType)
			{
				// Date is represented by TimeFrame, not DateTime.
				case SelectionFieldDataType.Text:
					return typeof(string);
				case SelectionFieldDataType.Boolean:
					return typeof(bool);
				case SelectionFieldDataType.Byte:
					return typeof(byte);
				case SelectionFieldDataType.Int16:
					return typeof(short);
				case SelectionFieldDataType.Int32:
					return typeof(int);
				case SelectionFieldDataType.Int64:
					return typeof(long);
				case SelectionFieldDataType.Double:
					return typeof(double);
				case SelectionFieldDataType.Date:
					return typeof(TimeFrame);
				case SelectionFieldDataType.DateTime:
					return typeof(DateTime);
				case SelectionFieldDataType.Enum:
				// Enum and None have no single CLR type, so callers receive null. Any other
				// unlisted value throws.
				case SelectionFieldDataType.None:
					return null;
				default:
					throw new InvalidCastException();
			}
		}

		internal static SelectionFieldDataType ToSelectionFieldDataType(this Type type)
		{
			// Inverse of ToType. A null type gives None, and any enum type gives Enum, so the
			// specific enum type is lost on a round trip. Matching is by exact type, so a nullable
			// type such as int? reaches the throw.
			if (type == null)
				return SelectionFieldDataType.None;
			if (type == typeof(string))
				return SelectionFieldDataType.Text;
			if (type == typeof(bool))
				return SelectionFieldDataType.Boolean;
			if (type == typeof(byte))
				return SelectionFieldDataType.Byte;
			if (type == typeof(short))
				return SelectionFieldDataType.Int16;
			if (type == typeof(int))
				return SelectionFieldDataType.Int32;
			if (type == typeof(long))
				return SelectionFieldDataType.Int64;
			if (type == typeof(double))
				return SelectionFieldDataType.Double;
			if (type == typeof(TimeFrame))
				return SelectionFieldDataType.Date;
			if (type == typeof(DateTime))
				return SelectionFieldDataType.DateTime;
			if (type.IsEnum)
				return SelectionFieldDataType.Enum;

			throw new InvalidCastException();
		}

		#endregion

		#region TravelExpenseType

		public static bool IsAirfare(this TravelExpenseType target)
		{
			return target == TravelExpenseType.Airfare;
		}

		public static bool IsPerDiem(this TravelExpenseType target)
		{
			return target == TravelExpenseType.PerDiem;
		}

		public static bool IsRentalCar(this TravelExpenseType target)
		{
			return target == TravelExpenseType.RentalCar;
		}

		public static bool IsMileage(this TravelExpenseType target)
		{
			return target == TravelExpenseType.Mileage;
		}

		public static bool IsHotel(this TravelExpenseType target)
		{
			return target == TravelExpenseType.Hotel;
		}

		public static bool IsMiscellaneous(this TravelExpenseType target)
		{
			return target == TravelExpenseType.Miscellaneous;
		}

		public static bool IsSystemDefined(this TravelExpenseType target)
		{
			// True for every value other than UserDefined, including values not named in this
			// region.
			return target != TravelExpenseType.UserDefined;
		}

		public static bool IsUserDefined(this TravelExpenseType target)
		{
			return target == TravelExpenseType.UserDefined;
		}

		#endregion

		#region TravelExpenseQtyFormula

		public static bool IsReserved(this TravelExpenseQtyFormula target)
		{
			return target == TravelExpenseQtyFormula.RentalCar;
		}

		#endregion

		#region TravelRateType

		public static bool IsDefault(this TravelRateType source)
		{
			// Rate is treated as the default rate type.
			return source.IsRate();
		}

		public static bool IsRate(this TravelRateType source)
		{
			return source == TravelRateType.Rate;
		}

		public static bool IsRate2(this TravelRateType source)
		{
			return source == TravelRateType.Rate2;
		}

		public static bool IsRate3(this TravelRateType source)
		{
			return source == TravelRateType.Rate3;
		}

		#endregion

		#region TaskTextCategory

		public static Type GetTemplateType(this TaskTextCategory type)
		{
			// Every category other than SOW is handled as BOE, both here and in GetSecurityTarget.
			return type == TaskTextCategory.SOW ? typeof(SOWTextTemplate) : typeof(BOETextTemplate);
		}

		public static SecurityTarget GetSecurityTarget(this TaskTextCategory type)
		{
			return type == TaskTextCategory.SOW ? SecurityTarget.TaskSOW : SecurityTarget.TaskBOE;
		}

		#endregion

		#region ThreePointEstimateFilterItemType

		public static bool IsUndefined(this ThreePointEstimateFilterItemType source)
		{
			return source == ThreePointEstimateFilterItemType.Undefined;
		}

		public static bool IsResource(this ThreePointEstimateFilterItemType source)
		{
			return source == ThreePointEstimateFilterItemType.Resource;
		}

		public static bool IsType(this ThreePointEstimateFilterItemType source)
		{
			return source == ThreePointEstimateFilterItemType.ResourceType;
		}

		public static bool IsClass(this ThreePointEstimateFilterItemType source)
		{
			return source == ThreePointEstimateFilterItemType.ResourceClass;
		}

		#endregion

		#region EstimateType

		public static bool IsBestCase(this EstimateType source)
		{
			return source == EstimateType.BestCase;
		}

		public static bool IsMostLikely(this EstimateType source)
		{
			return source == EstimateType.MostLikely;
		}

		public static bool IsWorstCase(this EstimateType source)
		{
			return source == EstimateType.WorstCase;
		}

		public static bool IsExpected(this EstimateType source)
		{
			return source == EstimateType.Expected;
		}

		#endregion

		#region WorkflowAction

		public static string GetDisplayName(this WorkflowAction action)
		{
			return EnumTextProvider.GetText(action);
		}

		public static string GetDescription(this WorkflowAction action)
		{
			return EnumTextProvider.GetDescription(action);
		}

		public static bool RequiresComment(this WorkflowAction action)
		{
			// Only Reject and ActionRequest need a comment; these and the other actions come from
			// the same enum that IsStepChanging tests.
			return action == WorkflowAction.Reject || action == WorkflowAction.ActionRequest;
		}

		public static bool IsStepChanging(this WorkflowAction action)
		{
			return action == WorkflowAction.Advance
				|| action == WorkflowAction.Reject
				|| action == WorkflowAction.Override;
		}

		public static bool Allow(this WorkflowAllowedActions set, WorkflowAction item)
		{
			// Each action's numeric value is a bit position in the allowed-actions mask: an action
			// with value 3 is tested against bit 1 << 3 = 8.
			return (set & (WorkflowAllowedActions)(1 << (byte)item)) != WorkflowAllowedActions.None;
		}

		#endregion

		#region FolderCategory

		public static bool IsGlobal(this FolderCategory target)
		{
			return target == FolderCategory.Proposal || target == FolderCategory.Project;
		}

		#endregion

		#region WorkflowStepType

		public static bool IsOpen(this WorkflowStepType target)
		{
			return target == WorkflowStepType.Open;
		}

		public static bool IsComplete(this WorkflowStepType target)
		{
			return target == WorkflowStepType.Complete;
		}

		public static bool IsUserDefined(this WorkflowStepType target)
		{
			return target == WorkflowStepType.UserDefined;
		}

		public static bool IsPredefined(this WorkflowStepType target)
		{
			return target != WorkflowStepType.UserDefined;
		}

		public static bool SupportsRoles(this WorkflowStepType target)
		{
			return !target.IsComplete();
		}

		#endregion

		#region ProposalPermissionSet

		public static bool AllowView(this ProposalPermissionSet source)
		{
			return source.AllowAny(ProposalPermissionSet.View);
		}

		public static bool AllowLock(this ProposalPermissionSet source)
		{
			return source.AllowAny(ProposalPermissionSet.Lock);
		}

		public static bool AllowAny(this ProposalPermissionSet source, ProposalPermissionSet items)
		{
			return (source & items) != ProposalPermissionSet.Empty;
		}

		public static bool AllowAll(this ProposalPermissionSet source, ProposalPermissionSet items)
		{
			return (source & items) == items;
		}

		public static ProposalPermissionSet Apply(this ProposalPermissionSet source, ProposalPermissionSet items, bool value)
		{
			// An empty request leaves the set untouched, so View is not added as a side effect.
			if (items == ProposalPermissionSet.Empty)
				return source;

			if (value)
				return source | (items | ProposalPermissionSet.View);

			source &= ~items;
			// Revoking anything that leaves View unset, including revoking View itself, empties
			// the set.
			return source.AllowView() ? source : ProposalPermissionSet.Empty;
		}

		#endregion

		#region ResourceAssignmentSourceType

		public static bool IsValid(this ResourceAssignmentSourceType target)
		{
			// Only Undefined is invalid. Every other source type passes GetValid.
			return target != ResourceAssignmentSourceType.Undefined;
		}

		public static IEnumerable<ResourceAssignmentSourceType> GetValid(this IEnumerable<ResourceAssignmentSourceType> source)
		{
			return source.Where(item => IsValid(item));
		}

		#endregion

		#region IIdProvider

		public static int FindIndex<T>(this IReadOnlyList<T> target, EntityId id) where T : IIdProvider
		{
			// Linear scan that returns the first match, or -1 when no item has the id. With
			// duplicate ids FindLastIndex returns the last one instead.
			for (var i = 0; i < target.Count; i++)
			{
				if (target[i].Id == id)
					return i;
			}

			return -1;
		}

		public static int FindLastIndex<T>(this IReadOnlyList<T> target, EntityId id) where T : IIdProvider
		{
			for (var i = target.Count - 1; i >= 0; i--)
			{
				if (target[i].Id == id)
					return i;
			}

			return -1;
		}

		public static bool Contains<T>(this IReadOnlyList<T> target, EntityId id) where T : IIdProvider
		{
			// Scans the whole list when the id is absent.
			return target.FindIndex(id) >= 0;
		}

		#endregion

		#region INameProvider

		public static string GetNameOrDefault(this INameProvider source)
		{
			// Null-safe: a missing provider reads as an empty string, and GetDescriptionOrDefault
			// follows the same rule.
			return source == null ? string.Empty : source.Name;
		}

		public static IEnumerable<string> SelectName(this IEnumerable<INameProvider> source)
		{
			return source.Select(item => item.Name);
		}

		#endregion

		#region IDescriptionProvider

		public static string GetDescriptionOrDefault(this IDescriptionProvider source)
		{
			return source == null ? string.Empty : source.Description;
		}

		#endregion

		#region IEffectiveDateProvider

		public static TimeFrame? GetEffectiveDate(this IEffectiveDateProvider target)
		{
			// A null target yields a null date, not a default TimeFrame.
			return target == null ? default(TimeFrame?) : target.EffectiveDate;
		}

		#endregion

		#region PeriodUnit

		public static TimeUnit Unit(this PeriodUnit source)
		{
			switch (source)
			{
				case PeriodUnit.Month:
					return TimeUnit.Month;
				case PeriodUnit.Quarter:
					return TimeUnit.Quarter;
				case PeriodUnit.Year:
				// Calendar and fiscal years share the Year unit. The PeriodType returned by Type
				// tells them apart.
				case PeriodUnit.FiscalYear:
					return TimeUnit.Year;
			}

			// Any unit not listed, Undefined included, maps to TimeUnit.Undefined.
			return TimeUnit.Undefined;
		}

		public static PeriodType Type(this PeriodUnit source)
		{
			// Everything other than FiscalYear counts as calendar, Undefined included.
			return source == PeriodUnit.FiscalYear ? PeriodType.Fiscal : PeriodType.Calendar;
		}

		public static bool IsFiscal(this PeriodUnit source)
		{
			return source == PeriodUnit.FiscalYear;
		}

		public static bool IsCalendar(this PeriodUnit source)
		{
			return source != PeriodUnit.FiscalYear;
		}

		#endregion

		#region TimeUnit

		internal static PeriodUnit ToPeriodUnit(this TimeUnit unit, PeriodType type)
		{
			switch (unit)
			{
				case TimeUnit.Month:
					return PeriodUnit.Month;
				case TimeUnit.Quarter:
					return PeriodUnit.Quarter;
				case TimeUnit.Year:
					// The period type only matters for years. Month and quarter have no fiscal
					// variant.
					return type != PeriodType.Fiscal ? PeriodUnit.Year : PeriodUnit.FiscalYear;

			}

			return PeriodUnit.Undefined;
		}

		public static bool CanConvertTo(this TimeUnit source, TimeUnit target)
		{
			// A unit converts to itself or to any defined unit with a lower enum value, so the
			// order of TimeUnit's members decides which units count as finer.
			return target == source || target != TimeUnit.Undefined && target < source;
		}

		public static int SubUnitCount(this TimeUnit source, TimeUnit subUnit)
		{
			// Counts: Year to Quarter 4, Year to Month 12, Quarter to Month 3, same unit 1. Any
			// other pair, such as Month to Year, throws NotSupportedException.
			if (source == subUnit)
				return 1;

			if (source == TimeUnit.Year)
			{
				switch (subUnit)
				{
					case TimeUnit.Quarter:
						return 4;
					case TimeUnit.Month:
						return 12;
				}
			}
			else if (source == TimeUnit.Quarter && subUnit == TimeUnit.Month)
				return 3;

			throw new NotSupportedException();
		}

		#endregion

		#region ResourceFieldDataType

		public static bool IsText(this ResourceFieldDataType source)
		{
			return source == ResourceFieldDataType.Text;
		}

		public static bool IsNumeric(this ResourceFieldDataType source)
		{
			return source == ResourceFieldDataType.Number;
		}

		#endregion

		#region SummaryFieldSortType

		public static IComparer<string> GetSortComparer(this SummaryFieldSortType target)
		{
			switch (target)
			{
				case SummaryFieldSortType.Alphabetic:
					return Comparer<string>.Default;
				case SummaryFieldSortType.Numeric:
					return TextComparer.Numeric;
				default:
					// Types with no comparer return null, so callers must handle a missing
					// comparer.
					return null;
			}
		}

		#endregion

		#region SummaryFieldDataType

		public static bool IsTextValueType(this SummaryFieldDataType source)
		{
			return source == SummaryFieldDataType.Text || source == SummaryFieldDataType.List;
		}

		public static bool IsTextValueType(this SummaryFieldValueType source)
		{
			return source == SummaryFieldValueType.Text
				|| source == SummaryFieldValueType.Title
				|| source == SummaryFieldValueType.StandardValue;
		}

		#endregion

		#region BurdenCostElementType

		public static bool IsRegular(this BurdenCostElementType target)
		{
			// RegularCapped counts as regular, so it supports input and rate too.
			return target == BurdenCostElementType.Regular || target == BurdenCostElementType.RegularCapped;
		}

		public static bool IsCostLevel(this BurdenCostElementType target)
		{
			return target == BurdenCostElementType.CostLevel;
		}

		public static bool IsSubtotal(this BurdenCostElementType target)
		{
			// CostLevel also counts as a subtotal.
			return target == BurdenCostElementType.CostLevel || target == BurdenCostElementType.Subtotal;
		}

		public static bool IsRateModifier(this BurdenCostElementType target)
		{
			return target == BurdenCostElementType.RateModifier;
		}

		public static bool SupportsFormula(this BurdenCostElementType target)
		{
			return !target.IsRateModifier();
		}

		public static bool SupportsInput(this BurdenCostElementType target)
		{
			return target.IsRegular();
		}

		public static bool SupportsOutput(this BurdenCostElementType target)
		{
			return true;
		}

		public static bool SupportsActual(this BurdenCostElementType target)
		{
			// SupportsOutput is always true, so this reduces to regular and uncapped: Regular
			// gives true, while RegularCapped fails the cap test.
			return target.SupportsInput() && target.SupportsOutput() && !target.SupportsCap();
		}

		public static bool SupportsRate(this BurdenCostElementType target)
		{
			return target.SupportsInput();
		}

		public static bool SupportsCap(this BurdenCostElementType target)
		{
			return target == BurdenCostElementType.RegularCapped;
		}

		public static bool SupportsBase(this BurdenCostElementType target)
		{
			return target.SupportsInput() && target.SupportsOutput();
		}

		public static bool IsSupported(this BurdenCostElementType target)
		{
			// Rate modifiers and capped elements are available only when the matching DataModel
			// switch is on. Every other type is always supported.
			return target.IsRateModifier()
				? DataModel.SupportsRateModifier
				: (!target.SupportsCap() || DataModel.SupportsBurdenCap);
		}

		public static int GetSortOrder(this BurdenCostElementType target)
		{
			switch (target)
			{
				case BurdenCostElementType.Regular:
					return 0;
				case BurdenCostElementType.RegularCapped:
					return 1;
				default:
					// Other types sort by 1 plus their numeric value, so Regular comes first and
					// RegularCapped comes before any type whose value is above zero.
					return 1 + (byte)target;
			}
		}

		public static bool CanSafeSwitchTo(this BurdenCostElementType from, BurdenCostElementType to, bool ignoreCostLevel = false, bool ignoreRateModifier = false)
		{
			if (from == to)
				return true;

			// Regular and RegularCapped never switch except to themselves, and no other type can
			// switch to RateModifier. Composite and Subtotal always switch into each other, a
			// CostLevel on either side needs ignoreCostLevel, and a RateModifier may switch to
			// anything only with ignoreRateModifier.
			switch (from)
			{
				case BurdenCostElementType.CostLevel:
					return ignoreCostLevel && (to == BurdenCostElementType.Composite || to == BurdenCostElementType.Subtotal);
				case BurdenCostElementType.Composite:
					return to == BurdenCostElementType.Subtotal || (ignoreCostLevel && to == BurdenCostElementType.CostLevel);
				case BurdenCostElementType.Subtotal:
					return to == BurdenCostElementType.Composite || (ignoreCostLevel && to == BurdenCostElementType.CostLevel);
				case BurdenCostElementType.RateModifier:
					return ignoreRateModifier;
			}

			return false;
		}

		#endregion

		#region RateType

		public static bool IsCostRate(this RateType target)
		{
			return target == RateType.Hours || target == RateType.Units;
		}

		public static bool CanSafeSwitchTo(this RateType from, RateType to)
		{
			// Only one direction is allowed: Units to Hours, never Hours to Units.
			return from == to || (from == RateType.Units && to == RateType.Hours);
		}

		#endregion

		#region DirectRateTableType

		public static bool IsFullyBurdened(this DirectRateTableType source)
		{
			return source == DirectRateTableType.TimeAndMaterial;
		}

		#endregion

		#region MakeBuy

		public static bool AllowBuy(this MakeBuy source)
		{
			return source == MakeBuy.Buy;
		}

		#endregion

		#region MaterialAssociatedCostFlag

		public static bool LinkQty(this MaterialAssociatedCostFlag source)
		{
			// These flags combine, so each helper tests its own bit independently of the others.
			return (source & MaterialAssociatedCostFlag.LinkQty) != 0;
		}

		public static bool LinkSpread(this MaterialAssociatedCostFlag source)
		{
			return (source & MaterialAssociatedCostFlag.LinkSpread) != 0;
		}

		public static bool Protected(this MaterialAssociatedCostFlag source)
		{
			return (source & MaterialAssociatedCostFlag.Protected) != 0;
		}

		#endregion

		#region MaterialCostSourceType

		public static bool SupportsLeadTime(this MaterialCostSourceType source)
		{
			return source == MaterialCostSourceType.Quote;
		}

		#endregion

		#region SpreadMethod

		public static bool IsDiscrete(this SpreadMethod source)
		{
			return source == SpreadMethod.None;
		}

		public static bool IsSpread(this SpreadMethod source)
		{
			return source != SpreadMethod.None;
		}

		public static bool IsRepeatingAvg(this SpreadMethod source)
		{
			return source == SpreadMethod.RepeatingAvg;
		}

		public static bool IsLoadingCurve(this SpreadMethod source)
		{
			return source == SpreadMethod.LoadingCurve;
		}

		public static bool IsWeightedAvg(this SpreadMethod source)
		{
			return source == SpreadMethod.WeightedAvg;
		}

		public static bool IsLoad(this SpreadMethod source)
		{
			return source == SpreadMethod.Load;
		}

		public static bool IsCurve(this SpreadMethod source)
		{
			// Relies on enum order: every SpreadMethod value from Load through LoadingCurve,
			// bounds included, counts as a curve.
			return source >= SpreadMethod.Load && source <= SpreadMethod.LoadingCurve;
		}

		public static bool IsLoading(this SpreadMethod source)
		{
			return source.IsLoad() || source.IsLoadingCurve();
		}

		public static bool IsAverage(this SpreadMethod source)
		{
			return source.IsWeightedAvg() || source.IsRepeatingAvg();
		}

		public static bool IsRepeating(this SpreadMethod source)
		{
			return source.IsRepeatingAvg() || source.IsLoadingCurve();
		}

		#endregion

		#region ResourceGroupBaseLevelType

		public static bool IsUndefined(this ResourceGroupBaseLevelType source)
		{
			return source == ResourceGroupBaseLevelType.Undefined;
		}

		public static bool IsDefined(this ResourceGroupBaseLevelType source)
		{
			return source != ResourceGroupBaseLevelType.Undefined;
		}

		public static bool IsUnits(this ResourceGroupBaseLevelType source)
		{
			return source == ResourceGroupBaseLevelType.Units;
		}

		public static bool IsEquivalentHeads(this ResourceGroupBaseLevelType source)
		{
			return source == ResourceGroupBaseLevelType.EquivalentHeads;
		}

		public static bool IsCost(this ResourceGroupBaseLevelType source)
		{
			// DirectCost and every value ordered after it count as cost, so BurdenCost is
			// included.
			return source >= ResourceGroupBaseLevelType.DirectCost;
		}

		public static bool IsDirectCost(this ResourceGroupBaseLevelType source)
		{
			return source == ResourceGroupBaseLevelType.DirectCost;
		}

		public static bool IsBurdenCost(this ResourceGroupBaseLevelType source)
		{
			return source == ResourceGroupBaseLevelType.BurdenCost;
		}

		#endregion

		#region ResourceGroupBaseFilterAction

		public static bool IsInclude(this ResourceGroupBaseFilterAction source)
		{
			return source == ResourceGroupBaseFilterAction.Include;
		}

		public static bool IsExclude(this ResourceGroupBaseFilterAction source)
		{
			return source == ResourceGroupBaseFilterAction.Exclude;
		}

		#endregion

		#region ResourceGroupBaseFilterItemType

		public static bool IsUndefined(this ResourceGroupBaseFilterItemType source)
		{
			return source == ResourceGroupBaseFilterItemType.Undefined;
		}

		public static bool IsResource(this ResourceGroupBaseFilterItemType source)
		{
			return source == ResourceGroupBaseFilterItemType.Resource;
		}

		public static bool IsType(this ResourceGroupBaseFilterItemType source)
		{
			return source == ResourceGroupBaseFilterItemType.ResourceType;
		}

		public static bool IsClass(this ResourceGroupBaseFilterItemType source)
		{
			return source == ResourceGroupBaseFilterItemType.ResourceClass;
		}

		#endregion

		#region CustomFieldType

		public static CoreComponentType GetComponentType(this CustomFieldType source)
		{
			switch (source)
			{
				case CustomFieldType.Material:
					return CoreComponentType.MaterialFieldDefinition;
				case CustomFieldType.MaterialCostSource:
					return CoreComponentType.MaterialCostSourceFieldDefinition;
				case CustomFieldType.Vendor:
					return CoreComponentType.VendorFieldDefinition;
				default:
					// Only the three custom field types with a component mapping are accepted. Any
					// other type throws.
					throw new InvalidOperationException();
			}
		}

		#endregion

		#region CustomFieldDataType

		public static bool IsTextValueType(this CustomFieldDataType source)
		{
			return source == CustomFieldDataType.Text || source == CustomFieldDataType.List;
		}

		#endregion

		#region FiscalYearDefinition

		public static int GetMonthOffset(this FiscalYearDefinition source, byte startMonth)
		{
			// A start month of 1 means no shift. Otherwise a default definition gives 1 -
			// startMonth and any other gives 13 - startMonth: for startMonth 10 that is -9 or 3
			// months.
			return startMonth == 1 ? 0 : (source == default(FiscalYearDefinition) ? 1 : 13) - startMonth;
		}

		public static TimeFrame ToFiscal(this TimeFrame source, FiscalYearDefinition definition, byte startMonth)
		{
			var months = definition.GetMonthOffset(startMonth);
			// A zero offset returns the frame unchanged, with no round trip through months.
			if (months == 0)
				return source;

			var timeFrame = source.ConvertTo(TimeUnit.Month);
			timeFrame = timeFrame.Shift(months);

			// The shift is done in months and the result is converted back to the caller's unit,
			// for example a quarter shifted by 3 months.
			return timeFrame.ConvertTo(source.Unit);
		}

		#endregion

		#region NameType

		public static bool IsNone(this NameType source)
		{
			return source == NameType.None;
		}

		public static bool IsText(this NameType source)
		{
			return source == NameType.Text;
		}

		public static bool IsAutoNumber(this NameType source)
		{
			return source == NameType.AutoNumber;
		}

		#endregion

		#region MaterialCostRuleNameType

		public static bool IsNone(this MaterialCostRuleNameType source)
		{
			return source == MaterialCostRuleNameType.None;
		}

		public static bool IsAutogenerate(this MaterialCostRuleNameType source)
		{
			return source == MaterialCostRuleNameType.Autogenerate;
		}

		public static bool IsManual(this MaterialCostRuleNameType source)
		{
			return source == MaterialCostRuleNameType.Manual;
		}

		#endregion

		#region LoginOptions

		public static bool AllowInteractive(this LoginOptions options)
		{
			// Only a purely Integrated setting disallows interactive login.
			return options != LoginOptions.Integrated;
		}

		public static bool AllowIntegrated(this LoginOptions options)
		{
			// Integrated, Windows and AtChoice all permit integrated login, and AllowType uses
			// this rule for Windows login.
			return options == LoginOptions.Integrated || options.AllowWindows();
		}

		public static bool AllowRegular(this LoginOptions options)
		{
			return options == LoginOptions.Regular || options == LoginOptions.AtChoice;
		}

		public static bool AllowWindows(this LoginOptions options)
		{
			return options == LoginOptions.Windows || options == LoginOptions.AtChoice;
		}

		public static bool AllowType(this LoginOptions options, LoginType type)
		{
			return type == LoginType.Regular && options.AllowRegular()
				|| type == LoginType.Windows && options.AllowIntegrated();
		}

		public static LoginType GetDefaultLoginType(this LoginOptions options)
		{
			// AtChoice defaults to Regular. Any option that does not allow Regular defaults to
			// Windows.
			return options.AllowRegular() ? LoginType.Regular : LoginType.Windows;
		}

		#endregion
	}
}
