/*
 * Registry of the functions a selection criterion can apply to a field value, looked up first by
 * input CLR type and then by function type. The static constructor registers each function once.
 * It wraps the typed delegate in an object-to-object evaluator and records the output type,
 * decimals and time unit. Value is the identity function and is never registered: Supports always
 * accepts it, GetInfo returns null for it, and both output-type helpers pass the input through.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model;

namespace VALNOTEC.ProPricer.Data
{
	using FunctionInfo = SelectionCriteriaFunction.FunctionInfo;

	internal static class SelectionCriteriaFunction
	{
		/// <summary>
		/// Keys each per-input set by function type, so Year can be registered once for DateTime
		/// and once for TimeFrame.
		/// </summary>
		private static readonly IMapper<FunctionInfo, SelectionCriteriaFunctionType> TypeSelector;
		/// <summary>
		/// Maps an input type to the functions registered for it.
		/// </summary>
		private static readonly Dictionary<Type, KeyedSet<SelectionCriteriaFunctionType, FunctionInfo>> itemsByInputType;

		static SelectionCriteriaFunction() {
			TypeSelector = Mappers.Select((FunctionInfo x) => x.Type);
			itemsByInputType = new Dictionary<Type, KeyedSet<SelectionCriteriaFunctionType, FunctionInfo>>();

			Add(SelectionCriteriaFunctionType.Year, (DateTime x) => TimeFrame.FromYear(x.Year), timeUnit: (Optional<TimeUnit>) TimeUnit.Year);
			Add(SelectionCriteriaFunctionType.Year, (TimeFrame x) => TimeFrame.FromYear(x.Year), timeUnit: (Optional<TimeUnit>) TimeUnit.Year);

			// The "since" functions read DateTime.Now each time they are evaluated, not at
			// registration, and are given 0 decimals.
			Add(SelectionCriteriaFunctionType.YearsSince, (DateTime x) => PPDate.DiffYears(DateTime.Now, x), (Optional<int?>) 0);
			Add(SelectionCriteriaFunctionType.MonthsSince, (DateTime x) => PPDate.DiffMonths(DateTime.Now, x), (Optional<int?>) 0);
			Add(SelectionCriteriaFunctionType.DaysSince, (DateTime x) => PPDate.DiffDays(DateTime.Now, x), (Optional<int?>) 0);
		}

		private static FunctionInfo Add<TInput, TOutput>(SelectionCriteriaFunctionType type, Func<TInput, TOutput> func
			, Optional<int?> decimals = default(Optional<int?>), Optional<TimeUnit> timeUnit = default(Optional<TimeUnit>))
		{
			// A null input returns null without calling func. Any other value is cast to TInput,
			// and a value of another type throws InvalidCastException.
			Func<object, object> evaluator = x => (x == null) ? null : (object) func((TInput) x);
			FunctionInfo info = new FunctionInfo(type, typeof(TInput), typeof(TOutput), evaluator, decimals, timeUnit);
			KeyedSet<SelectionCriteriaFunctionType, FunctionInfo> items;
			// Creates the set for an input type on its first registration.
			if (!itemsByInputType.TryGetValue(info.InputType, out items))
				itemsByInputType.Add(info.InputType, items = new KeyedSet<SelectionCriteriaFunctionType, FunctionInfo>(TypeSelector));
			items.Add(info);
			return info;
		}

		internal static bool Supports(this SelectionCriteriaFunctionType functionType, Type inputType) {
			if (functionType == SelectionCriteriaFunctionType.Value)
				return true;
			KeyedSet<SelectionCriteriaFunctionType, FunctionInfo> items;
			// A null input type never matches.
			return (inputType != null) && itemsByInputType.TryGetValue(inputType, out items) && items.Contains(functionType);
		}

		internal static FunctionInfo GetInfo(this SelectionCriteriaFunctionType functionType, Type inputType) {
			if (functionType == SelectionCriteriaFunctionType.Value)
				return null;

			KeyedSet<SelectionCriteriaFunctionType, FunctionInfo> items;
			FunctionInfo item;
			if ((inputType == null) || !itemsByInputType.TryGetValue(inputType, out items) || !items.TryGetItem(functionType, out item))
				return null;

			return item;
		}

		internal static SelectionFieldDataType GetOutputDataType(this SelectionCriteriaFunctionType functionType, SelectionFieldDataType inputDataType) {
			// Expects a pair that Supports accepts; otherwise GetInfo returns null and reading
			// OutputType throws.
			return (functionType == SelectionCriteriaFunctionType.Value) ? inputDataType : functionType
				.GetInfo(inputDataType.ToType())
				.OutputType
				.ToSelectionFieldDataType();
		}

		internal static Type GetOutputType(this SelectionCriteriaFunctionType functionType, Type inputType) {
			// Returns null instead of throwing when the pair is not registered.
			return (functionType == SelectionCriteriaFunctionType.Value) ? inputType : functionType
				.GetInfo(inputType)
				?.OutputType;
		}

		/// <summary>
		/// Description of one registered function. Evaluator takes and returns boxed values, so
		/// callers can run it without knowing TInput or TOutput.
		/// </summary>
		internal sealed class FunctionInfo
		{
			internal FunctionInfo(SelectionCriteriaFunctionType type, Type inputType, Type outputType
				, Func<object, object> evaluator, Optional<int?> decimals, Optional<TimeUnit> timeUnit)
			{
				Type = type;
				InputType = inputType;
				OutputType = outputType;
				Evaluator = evaluator;
				Decimals = decimals;
				TimeUnit = timeUnit;
			}

			public SelectionCriteriaFunctionType Type { get; }
			public Type InputType { get; }
			public Type OutputType { get; }
			public Func<object, object> Evaluator { get; }
			public Optional<int?> Decimals { get; }
			public Optional<TimeUnit> TimeUnit { get; }
		}
	}
}
