/*
 * Defines the leaf nodes that read pricing inputs, resource fields and burden arrays from a
 * pricing context. Each node can be read three ways: directly from a PricingContext, as an Excel
 * expression built from an ExcelPricingContext, or as IL emitted through CodeGenerator that
 * performs the same read at run time. Parameter accessors are built from a lambda: the lambda is
 * compiled for direct reads, and the field it touches supplies the variable name that emitted code
 * and assignments use. The static Accessors class holds one shared instance per parameter. Several
 * nodes read as zero when a BTL position is set, or when a burden index lies below it; emitted
 * code repeats that test only when the generator's UseBTLPosition is on.
 */
using VALNOTEC.ProPricer.Model.Pricing.Excel;
using VALNOTEC.ProPricer.Model.Pricing.Formula;
using System;
using System.Linq.Expressions;
using System.Reflection;
using System.Reflection.Emit;

namespace VALNOTEC.ProPricer.Model.Pricing.Core
{
	/// <summary>
	/// Integer parameter read. The same lambda serves as the compiled evaluator and as the source
	/// of the field name.
	/// </summary>
	internal sealed class IntegerParameterAccessor : IntegerAccessor, IParameterAccessor
	{
		public VALNOTEC.ProPricer.Model.Pricing.Formula.ParameterInfo Parameter { get; private set; }

		public IntegerParameterAccessor(ParameterType type, Expression<Func<PricingContext, int>> accessor, Func<ExcelPricingContext, ExcelIntegerExpression> excelEvaluator)
		{
			this.Parameter = Parameters.Item(type);
			// Casting an enum field to int, as in c => (int)c.ContractType, wraps the field access
			// in a Convert node. Unwrapping it reaches the MemberExpression underneath.
			System.Linq.Expressions.Expression body = accessor.Body;
			if (body.NodeType == System.Linq.Expressions.ExpressionType.Convert)
			{
				body = ((System.Linq.Expressions.UnaryExpression)body).Operand;
			}
			// The body must be a direct field access. A property yields a null FieldInfo, so the
			// next line throws, and any other expression fails the cast. The field name, for
			// example "FeeBase", becomes the variable name.
			FieldInfo fieldInfo = ((System.Linq.Expressions.MemberExpression)body).Member as FieldInfo;
			this.variableName = fieldInfo.Name;
			// Compiled once here, so each Evaluate call is just a delegate invocation.
			this.evaluator = accessor.Compile();
			this.excelEvaluator = excelEvaluator;
		}

		public override int Evaluate(PricingContext context)
		{
			return this.evaluator(context);
		}

		public override ExcelIntegerExpression Evaluate(ExcelPricingContext context)
		{
			return this.excelEvaluator(context);
		}

		protected override string GetVariableName()
		{
			return this.variableName;
		}

		public override void Accept(CodeNodeVisitor visitor)
		{
			visitor.Visit((IParameterAccessor)this);
		}

		private string variableName;

		private Func<PricingContext, int> evaluator;

		private Func<ExcelPricingContext, ExcelIntegerExpression> excelEvaluator;
	}

	/// <summary>
	/// Works like the integer version but does not unwrap a Convert node, so the lambda must be a
	/// bare double field read such as c =&gt; c.Quantity. It is left unsealed so the BTL-zeroed
	/// variant can override its reads.
	/// </summary>
	internal class DecimalParameterAccessor : DecimalAccessor, IParameterAccessor
	{
		public VALNOTEC.ProPricer.Model.Pricing.Formula.ParameterInfo Parameter { get; private set; }

		public DecimalParameterAccessor(ParameterType type, Expression<Func<PricingContext, double>> accessor, Func<ExcelPricingContext, ExcelDecimalExpression> excelEvaluator)
		{
			this.Parameter = Parameters.Item(type);
			FieldInfo fieldInfo = ((System.Linq.Expressions.MemberExpression)accessor.Body).Member as FieldInfo;
			this.variableName = fieldInfo.Name;
			this.evaluator = accessor.Compile();
			this.excelEvaluator = excelEvaluator;
		}

		public override double Evaluate(PricingContext context)
		{
			return this.evaluator(context);
		}

		public override ExcelDecimalExpression Evaluate(ExcelPricingContext context)
		{
			return this.excelEvaluator(context);
		}

		protected override string GetVariableName()
		{
			return this.variableName;
		}

		public override void Accept(CodeNodeVisitor visitor)
		{
			visitor.Visit((IParameterAccessor)this);
		}

		private string variableName;

		private Func<PricingContext, double> evaluator;

		private Func<ExcelPricingContext, ExcelDecimalExpression> excelEvaluator;
	}

	/// <summary>
	/// In all three read paths, the value is 0 whenever the context's BTLPosition is nonzero. For
	/// example, with BTLPosition 2, Hours reads as 0.0 whatever the field holds.
	/// </summary>
	internal class BTLZeroedDecimalParameterAccessor : DecimalParameterAccessor
	{
		public BTLZeroedDecimalParameterAccessor(ParameterType type, Expression<Func<PricingContext, double>> accessor, Func<ExcelPricingContext, ExcelDecimalExpression> excelEvaluator) : base(type, accessor, excelEvaluator)
		{
		}

		public override double Evaluate(PricingContext context)
		{
			if (context.BTLPosition != 0)
			{
				return 0.0;
			}
			return base.Evaluate(context);
		}

		public override ExcelDecimalExpression Evaluate(ExcelPricingContext context)
		{
			if (context.BTLPosition != 0)
			{
				// The Excel result becomes a literal 0 rather than a reference to the field's
				// cell.
				return 0.0;
			}
			return base.Evaluate(context);
		}

		internal override void Emit(CodeGenerator generator)
		{
			// Without UseBTLPosition, the generated code reads the field with no zero test at all.
			if (!generator.UseBTLPosition)
			{
				base.Emit(generator);
				return;
			}
			Label label = generator.DefineLabel();
			Label label2 = generator.DefineLabel();
			// Pushes BTLPosition. If it is 0, brfalse jumps to the normal field read. Otherwise
			// 0.0 is pushed and execution jumps past that read, so each path leaves exactly one
			// double on the stack.
			generator.EmitBTLPosition();
			generator.Emit(OpCodes.Brfalse_S, label2);
			generator.Emit(OpCodes.Ldc_R8, 0.0);
			generator.Emit(OpCodes.Br, label);
			generator.MarkLabel(label2);
			base.Emit(generator);
			generator.MarkLabel(label);
		}
	}

	/// <summary>
	/// Shared accessor instances, each pairing a ParameterType with its direct and Excel reads.
	/// Hours, HolidayHours, PTOHours, OtherHours and DirectCost use the BTL-zeroed variant. Text
	/// and boolean parameters read from PricingContextBase.
	/// </summary>
	internal static class Accessors
	{
		public static readonly IntegerParameterAccessor ContractType = new IntegerParameterAccessor(ParameterType.ContractType, (PricingContext c) => (int)c.ContractType, (ExcelPricingContext c) => c.ContractType);

		public static readonly IntegerParameterAccessor FeeBase = new IntegerParameterAccessor(ParameterType.FeeBase, (PricingContext c) => (int)c.FeeBase, (ExcelPricingContext c) => c.FeeBase);

		public static readonly IntegerParameterAccessor ResourceType = new IntegerParameterAccessor(ParameterType.ResourceType, (PricingContext c) => (int)c.ResourceType, (ExcelPricingContext c) => c.ResourceType);

		public static readonly TextParameterAccessor ResourceName = new TextParameterAccessor(ParameterType.ResourceName, (PricingContextBase c) => c.ResourceName);

		public static readonly TextParameterAccessor BurdenPoolName = new TextParameterAccessor(ParameterType.BurdenPool, (PricingContextBase c) => c.BurdenPoolName);

		public static readonly TextParameterAccessor ResourceClassName = new TextParameterAccessor(ParameterType.ResourceClass, (PricingContextBase c) => c.ResourceClassName);

		public static readonly BooleanParameterAccessor HasFeeOverride = new BooleanParameterAccessor(ParameterType.HasFeeOverride, (PricingContextBase c) => c.HasFeeOverride);

		public static readonly BooleanParameterAccessor UseScheduledRates = new BooleanParameterAccessor(ParameterType.UseScheduledRates, (PricingContextBase c) => c.UseScheduledRates);

		public static readonly BooleanParameterAccessor HasScheduledRate = new BooleanParameterAccessor(ParameterType.HasScheduledRate, (PricingContextBase c) => c.HasScheduledRate);

		public static readonly DecimalParameterAccessor Quantity = new DecimalParameterAccessor(ParameterType.Quantity, (PricingContext c) => c.Quantity, (ExcelPricingContext c) => c.Quantity);

		public static readonly DecimalParameterAccessor FeeOverride = new DecimalParameterAccessor(ParameterType.FeeOverride, (PricingContext c) => c.FeeOverride, (ExcelPricingContext c) => c.FeeOverride);

		public static readonly DecimalParameterAccessor ScheduledRate = new DecimalParameterAccessor(ParameterType.ScheduledRate, (PricingContext c) => c.ScheduledRate, (ExcelPricingContext c) => c.ScheduledRate);

		public static readonly DecimalParameterAccessor WorkHoursPerWeek = new DecimalParameterAccessor(ParameterType.WorkHoursPerWeek, (PricingContext c) => c.WorkHoursPerWeek, (ExcelPricingContext c) => c.WorkHoursPerWeek);

		public static readonly DecimalParameterAccessor PremiumHoursPerWeek = new DecimalParameterAccessor(ParameterType.PremiumHoursPerWeek, (PricingContext c) => c.PremiumHoursPerWeek, (ExcelPricingContext c) => c.PremiumHoursPerWeek);

		public static readonly DecimalParameterAccessor PremiumRate = new DecimalParameterAccessor(ParameterType.PremiumRate, (PricingContext c) => c.PremiumRate, (ExcelPricingContext c) => c.PremiumRate);

		/// <summary>
		/// Registered under ParameterType.Amount. Its variable name is still "Hours", because the
		/// name comes from the lambda's field.
		/// </summary>
		public static readonly DecimalParameterAccessor Hours = new BTLZeroedDecimalParameterAccessor(ParameterType.Amount, (PricingContext c) => c.Hours, (ExcelPricingContext c) => c.Hours);

		public static readonly DecimalParameterAccessor HolidayHours = new BTLZeroedDecimalParameterAccessor(ParameterType.HolidayHours, (PricingContext c) => c.HolidayHours, (ExcelPricingContext c) => c.HolidayHours);

		public static readonly DecimalParameterAccessor PTOHours = new BTLZeroedDecimalParameterAccessor(ParameterType.PTOHours, (PricingContext c) => c.PTOHours, (ExcelPricingContext c) => c.PTOHours);

		public static readonly DecimalParameterAccessor OtherHours = new BTLZeroedDecimalParameterAccessor(ParameterType.OtherHours, (PricingContext c) => c.OtherHours, (ExcelPricingContext c) => c.OtherHours);

		public static readonly DecimalParameterAccessor DirectRate = new DecimalParameterAccessor(ParameterType.DirectRate, (PricingContext c) => c.DirectRate, (ExcelPricingContext c) => c.DirectRate);

		public static readonly DecimalParameterAccessor DirectCost = new BTLZeroedDecimalParameterAccessor(ParameterType.DirectCost, (PricingContext c) => c.DirectCost, (ExcelPricingContext c) => c.DirectCost);

		public static readonly IntegerAccessor ScheduledRateFlag = new Accessors.ScheduledRateFlagAccessor();

		/// <summary>
		/// Every member here throws the exception built by Expression.InvalidOperationException.
		/// Only its variable name, "ScheduledRateFlag", can be obtained without an error.
		/// </summary>
		private sealed class ScheduledRateFlagAccessor : IntegerAccessor
		{
			protected override string GetVariableName()
			{
				return "ScheduledRateFlag";
			}

			public override int Evaluate(PricingContext context)
			{
				throw VALNOTEC.ProPricer.Model.Pricing.Core.Expression.InvalidOperationException();
			}

			public override ExcelIntegerExpression Evaluate(ExcelPricingContext context)
			{
				throw VALNOTEC.ProPricer.Model.Pricing.Core.Expression.InvalidOperationException();
			}

			internal override void Emit(CodeGenerator generator)
			{
				throw VALNOTEC.ProPricer.Model.Pricing.Core.Expression.InvalidOperationException();
			}

			public override void Accept(CodeNodeVisitor visitor)
			{
				throw VALNOTEC.ProPricer.Model.Pricing.Core.Expression.InvalidOperationException();
			}
		}
	}

	/// <summary>
	/// An untyped reference to a resource field, located by index. It cannot be evaluated, emitted
	/// or turned into a boolean or constant itself. It must first be converted with ToText or
	/// ToNumeric into a typed node. Name is used only in display strings.
	/// </summary>
	internal class ResourceFieldAccessor : Expression
	{
		public readonly string Name;
		public readonly int Index;
		public ResourceFieldAccessor(string name, int index)
		{
			string name2 = name;
			int index2 = index;
			this.Name = name2;
			this.Index = index2;
		}
		public override void Accept(CodeNodeVisitor visitor)
		{
		}
		public override bool IsConstant()
		{
			return false;
		}
		protected override Expression ToConstant()
		{
			throw Expression.InvalidOperationException();
		}
		public override BooleanExpression ToBoolean()
		{
			throw Expression.InvalidOperationException();
		}
		public override TextExpression ToText()
		{
			return new ResourceFieldAccessor.TextValue(this);
		}
		public override NumericExpression ToNumeric()
		{
			return new ResourceFieldAccessor.NumericValue(this);
		}
		protected override bool EqualsCore(Expression other)
		{
			// Equality compares only Index, so two references with different names but the same
			// index count as equal.
			return this.Index == ((ResourceFieldAccessor)other).Index;
		}
		internal override void Emit(CodeGenerator generator)
		{
			throw Expression.InvalidOperationException();
		}
		/// <summary>
		/// Builds IL that loads context.ResourceFields, pushes the index and calls the named
		/// ResourceFieldValueBuffer method. The result is left on the stack. The method is found by
		/// name, so the string must match a public method on that buffer.
		/// </summary>
		private static void EmitCall(CodeGenerator generator, string method, int index)
		{
			generator.Emit(OpCodes.Ldarg_0);
			generator.Emit(OpCodes.Ldfld, typeof(PricingContextBase).GetField("ResourceFields"));
			generator.Emit_Ldc_I4(index);
			generator.Emit_Call(typeof(ResourceFieldValueBuffer).GetMethod(method));
		}

		public override string ToString()
		{
			return "ResourceField[\"" + this.Name + "\"]";
		}

		internal sealed class TextValue : TextExpression
		{
			public readonly string Name;
			public readonly int Index;

			public TextValue(ResourceFieldAccessor source)
			{
				string name = source.Name;
				int index = source.Index;
				this.Name = name;
				this.Index = index;
			}

			/// <summary>
			/// Text reads need only the base context, matching the text parameters in Accessors.
			/// </summary>
			public override string Evaluate(PricingContextBase context)
			{
				return context.ResourceFields.GetTextValue(this.Index);
			}

			internal override void Emit(CodeGenerator generator)
			{
				ResourceFieldAccessor.EmitCall(generator, "GetTextValue", this.Index);
			}

			public override bool IsConstant()
			{
				return false;
			}

			protected override bool EqualsCore(Expression other)
			{
				return this.Index == ((ResourceFieldAccessor.TextValue)other).Index;
			}

			public override string ToString()
			{
				return "ResourceFieldTextValue[\"" + this.Name + "\"]";
			}

			public override void Accept(CodeNodeVisitor visitor)
			{
			}
		}

		/// <summary>
		/// Numeric view of a resource field. Both the direct and the Excel read go through the
		/// context's ResourceFields buffer by index.
		/// </summary>
		internal sealed class NumericValue : DecimalExpression
		{
			public readonly string Name;
			public readonly int Index;
			public NumericValue(ResourceFieldAccessor source)
			{
				string name = source.Name;
				int index = source.Index;
				this.Name = name;
				this.Index = index;
			}
			public override double Evaluate(PricingContext context)
			{
				return context.ResourceFields.GetNumericValue(this.Index);
			}
			public override ExcelDecimalExpression Evaluate(ExcelPricingContext context)
			{
				return context.ResourceFields.GetNumericValue(this.Index);
			}
			internal override void Emit(CodeGenerator generator)
			{
				ResourceFieldAccessor.EmitCall(generator, "GetNumericValue", this.Index);
			}
			public override bool IsConstant()
			{
				return false;
			}
			protected override bool EqualsCore(Expression other)
			{
				return this.Index == ((ResourceFieldAccessor.NumericValue)other).Index;
			}
			public override string ToString()
			{
				return "ResourceFieldNumericValue[\"" + this.Name + "\"]";
			}
			public override void Accept(CodeNodeVisitor visitor)
			{
			}
		}
	}

	/// <summary>
	/// Burden rate read by index. Each direct or emitted read also records that this rate was used.
	/// </summary>
	internal sealed class BurdenRateAccessor : DecimalAccessor.Indexed
	{
		public BurdenRateAccessor(int index) : base(index)
		{
		}

		public override double Evaluate(PricingContext context)
		{
			// Sets the flag before returning, so the context can tell which burden rates formulas
			// actually read. The Excel path does not set it.
			context.BurdenRateUsed[this.Index] = true;
			return context.BurdenRate[this.Index];
		}

		public override ExcelDecimalExpression Evaluate(ExcelPricingContext context)
		{
			return context.BurdenRate[this.Index];
		}

		internal override void Emit(CodeGenerator generator)
		{
			// Emits BurdenRateUsed[Index] = true, where stelem.i1 writes the bool as one byte.
			// base.Emit then pushes the rate itself.
			generator.Emit(OpCodes.Ldarg_0);
			generator.Emit(OpCodes.Ldfld, typeof(PricingContext).GetField("BurdenRateUsed"));
			generator.Emit_Ldc_I4(this.Index);
			generator.Emit(OpCodes.Ldc_I4_1);
			generator.Emit(OpCodes.Stelem_I1);
			base.Emit(generator);
		}

		protected override string GetVariableName()
		{
			return "BurdenRate";
		}

		public override void Accept(CodeNodeVisitor visitor)
		{
			visitor.Visit(this);
		}
	}

	/// <summary>
	/// Costs at indexes below the BTL position read as 0. For example, with BTLPosition 3, index 1
	/// gives 0.0, while index 3 or 5 gives the stored cost.
	/// </summary>
	internal sealed class BurdenCostAccessor : DecimalAccessor.Indexed
	{
		public BurdenCostAccessor(int index) : base(index)
		{
		}

		public override double Evaluate(PricingContext context)
		{
			if (this.Index >= context.BTLPosition)
			{
				return context.BurdenCost[this.Index];
			}
			return 0.0;
		}

		public override ExcelDecimalExpression Evaluate(ExcelPricingContext context)
		{
			if (this.Index >= context.BTLPosition)
			{
				ExcelDecimalVariable excelDecimalVariable = context.BurdenCost[this.Index];
				// In Excel, the cost cell is referenced only for the total price index, for a cost
				// flagged as actual, or for a nonzero value. Any other cost is written as a
				// literal 0.
				if (this.Index == context.TotalPriceIndex || context.BurdenCostIsActual[this.Index] || !excelDecimalVariable.Value.IsZero)
				{
					return excelDecimalVariable.GetAccessor();
				}
			}
			return 0.0;
		}

		internal override void Emit(CodeGenerator generator)
		{
			if (generator.UseBTLPosition)
			{
				Label label = generator.DefineLabel();
				Label label2 = generator.DefineLabel();
				// Pushes Index, then BTLPosition. bge.s jumps to the real read when Index >=
				// BTLPosition; otherwise 0.0 is pushed and execution jumps past the read.
				generator.Emit_Ldc_I4(this.Index);
				generator.EmitBTLPosition();
				generator.Emit(OpCodes.Bge_S, label2);
				generator.Emit(OpCodes.Ldc_R8, 0.0);
				generator.Emit(OpCodes.Br, label);
				generator.MarkLabel(label2);
				base.Emit(generator);
				generator.MarkLabel(label);
				return;
			}
			base.Emit(generator);
		}

		protected override string GetVariableName()
		{
			return "BurdenCost";
		}

		public override void Accept(CodeNodeVisitor visitor)
		{
			visitor.Visit(this);
		}
	}

	/// <summary>
	/// The direct read returns the stored base with no BTL test. The Excel read returns 0 below the
	/// BTL position and for a zero value, and otherwise references the cell.
	/// </summary>
	internal sealed class BurdenBaseAccessor : DecimalAccessor.Indexed
	{
		public BurdenBaseAccessor(int index) : base(index)
		{
		}

		public override double Evaluate(PricingContext context)
		{
			return context.BurdenBase[this.Index];
		}

		public override ExcelDecimalExpression Evaluate(ExcelPricingContext context)
		{
			if (this.Index >= context.BTLPosition)
			{
				ExcelDecimalVariable excelDecimalVariable = context.BurdenBase[this.Index];
				if (!excelDecimalVariable.Value.IsZero)
				{
					return excelDecimalVariable.GetAccessor();
				}
			}
			return 0.0;
		}

		protected override string GetVariableName()
		{
			return "BurdenBase";
		}

		public override void Accept(CodeNodeVisitor visitor)
		{
			visitor.Visit(this);
		}
	}

	/// <summary>
	/// Plain indexed read of a user variable, with no BTL test and no usage tracking. Emission is
	/// inherited from DecimalAccessor.Indexed.
	/// </summary>
	internal sealed class UserVariableAccessor : DecimalAccessor.Indexed
	{
		public UserVariableAccessor(int index) : base(index)
		{
		}

		public override double Evaluate(PricingContext context)
		{
			return context.UserVariable[this.Index];
		}

		public override ExcelDecimalExpression Evaluate(ExcelPricingContext context)
		{
			return context.UserVariable[this.Index];
		}

		protected override string GetVariableName()
		{
			return "UserVariable";
		}

		public override void Accept(CodeNodeVisitor visitor)
		{
			visitor.Visit(this);
		}
	}
}
