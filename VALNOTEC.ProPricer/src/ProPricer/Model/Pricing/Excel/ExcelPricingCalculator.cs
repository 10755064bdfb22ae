/*
 * Compiles an algorithm once into an optimized statement tree and reuses one ExcelPricingContext
 * for every buffer. Calculate loads the buffer's inputs into that context as Excel expressions and
 * variables, runs the tree and then writes the resulting burden costs, rates and bases back into
 * the buffer. The context is a field shared by all calls, and each call resets the inputs it uses
 * before executing.
 */
using System.Linq;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Pricing.Core;
using VALNOTEC.ProPricer.Model.Pricing.Excel;

namespace VALNOTEC.ProPricer.Model.Pricing.Excel
{
	/// <summary>
	/// Generates a calculation context that supports expressions.
	/// </summary>
	public sealed class ExcelPricingCalculator
	{
		/// <summary>
		/// The ResourceType and ProfitType tables leave out Undefined and are indexed in Calculate
		/// by the enum's byte value minus one. The ContractType table keeps every value and is
		/// indexed by the byte value directly. Each entry is the enum's byte value as an Excel
		/// integer.
		/// </summary>
		private static readonly ExcelIntegerExpression[] ResourceTypeTable = Algorithms.ToArray(EnumDescriptor.GetValues<ResourceType>().Where(item => item != ResourceType.Undefined).Select(item => (ExcelIntegerExpression)(byte)item));
		private static readonly ExcelIntegerExpression[] FeeBaseTable = Algorithms.ToArray(EnumDescriptor.GetValues<ProfitType>().Where(item => item != ProfitType.Undefined).Select(item => (ExcelIntegerExpression)(byte)item));
		private static readonly ExcelIntegerExpression[] ContractTypeTable = Algorithms.ToArray(EnumDescriptor.GetValues<ContractType>().Select(item => (ExcelIntegerExpression)(byte)item));
		public readonly IAlgorithm Algorithm;
		private Statement code;
		private ExcelPricingContext context;
		public readonly bool UsesWorkScheduleRelatedParameters;

		public ExcelPricingCalculator(IAlgorithm algorithm)
		{
			Algorithm = algorithm;
			CompileResult compiled = Compiler.Invoke(algorithm, false);
			// The compiled tree is optimized once here and reused by every Calculate call.
			code = compiled.Code.Optimize();
			// The context holds one slot for each user variable counted by the compiler.
			context = new ExcelPricingContext(algorithm, compiled.UserVariableCount);
			UsesWorkScheduleRelatedParameters = compiled.UsesWorkScheduleRelatedParameters;
			ResourceFieldNames = compiled.ResourceFieldNames;
		}

		public ExcelPricingBuffer CreateBuffer()
		{
			return new ExcelPricingBuffer(this);
		}

		internal void Calculate(ExcelPricingBuffer buffer)
		{
			IBurdenCostElementCollection<IBurdenCostElement> burdenCostElements = Algorithm.BurdenCostElements;
			ExcelDecimalVariable hours = buffer.Hours.ToVariable(buffer.HoursReference);
			// Direct cost is derived as hours times direct rate unless the buffer marks it as
			// actual.
			if (!buffer.DirectCostIsActual)
				buffer.DirectCost = hours * buffer.DirectRate;
			// When burdens are off, only the direct cost is updated and the burden fields in the
			// buffer stay as they were.
			if (!buffer.CalculateBurdens)
				return;
			ExcelPricingContext context = this.context;
			context.PrepareFrom(buffer);
			// Example: a ResourceType whose byte value is 1 reads entry 0.
			context.ResourceType = ResourceTypeTable[(byte)buffer.ResourceType - 1];
			context.Hours = hours;
			if (UsesWorkScheduleRelatedParameters)
			{
				context.HolidayHours = buffer.HolidayHours;
				context.PTOHours = buffer.PTOHours;
				context.OtherHours = buffer.OtherHours;
			}
			context.DirectRate = buffer.DirectRate;
			// One variable serves as both the base and the working direct cost, so both start from
			// the same cell reference.
			ExcelDecimalVariable directCost = buffer.DirectCost.ToVariable(buffer.DirectCostReference);
			context.BaseDirectCost = directCost;
			context.DirectCost = directCost;
			context.BurdenCapFactor = buffer.BurdenCapFactor;
			foreach (IBurdenCostElement element in burdenCostElements)
			{
				ExcelDecimalExpression burdenCost;
				// A burden cost starts at zero unless the context marks it as actual or the
				// element is a rate modifier. A missing buffer value is also treated as zero.
				if (!context.BurdenCostIsActual[element.Position] && !element.Type.IsRateModifier())
					burdenCost = (ExcelDecimalExpression)0d;
				else
					burdenCost = buffer.BurdenCost[element.Position] ?? (ExcelDecimalExpression)0d;
				context.BurdenCost[element.Position] = burdenCost.ToVariable(buffer.BurdenCostReference[element.Position]);
				if (element.Type.SupportsRate())
				{
					// The buffer stores rates and bases by TypeSetIndex, while the context stores
					// them by Position. Each base starts at zero and is tied to its buffer
					// reference.
					context.BurdenRate[element.Position] = (buffer.BurdenRate[element.TypeSetIndex] ?? (ExcelDecimalExpression)0d).ToVariable(buffer.BurdenRateReference[element.TypeSetIndex]);
					context.BurdenBase[element.Position] = ExcelDecimalExpression.Zero.ToVariable(buffer.BurdenBaseReference[element.TypeSetIndex]);
				}
			}
			// A fee override replaces the total fee element's rate, but only when that element
			// exists and supports a rate.
			if (buffer.FeeOverride != null && Algorithm.TotalFeeElement != null && Algorithm.TotalFeeElement.Type.SupportsRate())
				context.BurdenRate[Algorithm.TotalFeeElement.Position].Value = buffer.FeeOverride;
			context.GenerateRawBurdenBase = buffer.GenerateRawBurdenBase;
			context.ContractType = ContractTypeTable[(byte)buffer.ContractType];
			context.FeeBase = FeeBaseTable[(byte)buffer.FeeBase - 1];
			context.HasFeeOverride = buffer.FeeOverride != null;
			context.FeeOverride = buffer.FeeOverride ?? (ExcelDecimalExpression)0d;
			context.HasScheduledRate = buffer.ScheduledRate != null;
			context.ScheduledRate = buffer.ScheduledRate ?? (ExcelDecimalExpression)0d;
			// Resets these three inputs to zero on every call so values from the previous buffer
			// do not carry over.
			context.WorkHoursPerWeek = context.PremiumHoursPerWeek = context.PremiumRate = (ExcelDecimalExpression)0d;
			// User variables are also cleared before execution for the same reason.
			ArrayHelper.Fill<ExcelDecimalExpression>(context.UserVariable, (ExcelDecimalExpression)0d);
			context.Execute(code);
			// Write-back: burden costs marked actual in the buffer are kept, and computed rates
			// and bases are copied back by TypeSetIndex.
			foreach (IBurdenCostElement element in burdenCostElements)
			{
				if (!buffer.BurdenCostIsActual[element.Position])
					buffer.BurdenCost[element.Position] = context.BurdenCost[element.Position].Value.Evaluate();
				if (element.Type.SupportsRate())
					buffer.BurdenRate[element.TypeSetIndex] = context.BurdenRate[element.Position].Value.Evaluate();
				if (element.Type.SupportsBase())
					buffer.BurdenBase[element.TypeSetIndex] = context.BurdenBase[element.Position].Value.Evaluate();
			}
		}

		internal SetBuffer<string> ResourceFieldNames;
	}
}
