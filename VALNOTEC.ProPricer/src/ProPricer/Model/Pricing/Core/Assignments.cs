/*
 * Holds the statements that store a computed expression into a PricingContext field or array
 * element. Each one runs against a direct context or an Excel context, or emits equivalent IL.
 * Emission finds the target field by reflection, using the variable name, so that name must match
 * a public PricingContext field. Parameter assignments take their name from the shared Accessors
 * instances. The Hours and DirectCost assignments skip the write when the matching IsActual flag
 * is set.
 */
using VALNOTEC.ProPricer.Model.Pricing.Excel;
using VALNOTEC.ProPricer.Model.Pricing.Formula;
using System;
using System.Reflection.Emit;

namespace VALNOTEC.ProPricer.Model.Pricing.Core
{
	/// <summary>
	/// Common base for assignments. VariableName and Source simply route to the abstract getters
	/// that subclasses supply.
	/// </summary>
	internal abstract class Assignment : Statement
	{
		public string VariableName
		{
			get
			{
				return this.GetVariableName();
			}
		}

		public Expression Source
		{
			get
			{
				return this.GetSourceExpression();
			}
		}

		internal override void Emit(CodeGenerator generator)
		{
			// The context must be on the stack below the value, because stfld pops both to perform
			// context.Field = value. If no public field has this name, GetField returns null.
			generator.Emit(OpCodes.Ldarg_0);
			this.EmitSource(generator);
			generator.Emit(OpCodes.Stfld, typeof(PricingContext).GetField(this.GetVariableName()));
		}

		protected void Emit(CodeGenerator generator, int index)
		{
			// Builds context.Array[index] = value. Stelem_R8 requires the target field to be a
			// double array.
			generator.Emit(OpCodes.Ldarg_0);
			generator.Emit(OpCodes.Ldfld, typeof(PricingContext).GetField(this.GetVariableName()));
			generator.Emit_Ldc_I4(index);
			this.EmitSource(generator);
			generator.Emit(OpCodes.Stelem_R8);
		}

		protected virtual void EmitSource(CodeGenerator generator)
		{
			this.GetSourceExpression().Emit(generator);
		}

		protected abstract Expression GetSourceExpression();

		protected abstract string GetVariableName();

		/// <summary>
		/// Yields, for example, "BurdenRate[2] = &lt;source&gt;;", with the target text chosen by
		/// GetTargetString.
		/// </summary>
		public sealed override string ToString()
		{
			return this.GetTargetString() + " = " + this.GetSourceExpression().ToString() + ";";
		}

		protected virtual string GetTargetString()
		{
			return this.GetVariableName();
		}
	}

	internal abstract class IntegerAssignment : Assignment
	{
		public IntegerExpression Source;

		public IntegerAssignment(IntegerExpression source)
		{
			this.Source = source;
		}

		internal sealed override Statement Optimize()
		{
			// Passed by ref, so optimization can replace Source with a simplified expression.
			Expression.Optimize(ref this.Source);
			return this;
		}

		protected sealed override Expression GetSourceExpression()
		{
			return this.Source;
		}
	}

	internal abstract class DecimalAssignment : Assignment
	{
		public DecimalExpression Source;

		public DecimalAssignment(DecimalExpression source)
		{
			this.Source = source;
		}

		internal sealed override Statement Optimize()
		{
			Expression.Optimize(ref this.Source);
			return base.Optimize();
		}

		protected sealed override Expression GetSourceExpression()
		{
			return this.Source;
		}

		/// <summary>
		/// Assigns into one element of an array field. Emit is redirected to the element store
		/// instead of a field store.
		/// </summary>
		internal abstract class Indexed : DecimalAssignment
		{
			public readonly int Index;

			public Indexed(int index, DecimalExpression source) : base(source)
			{
				this.Index = index;
			}

			internal override void Emit(CodeGenerator generator)
			{
				this.Emit(generator, this.Index);
			}

			protected sealed override string GetTargetString()
			{
				return this.VariableName + "[" + this.Index.ToString() + "]";
			}
		}
	}

	/// <summary>
	/// Writes a parameter named by a shared accessor. The variable name is the accessor's lambda
	/// field, and the display target comes from the accessor's ToString.
	/// </summary>
	internal abstract class DecimalParameterAssignment : DecimalAssignment, IParameterAssignment
	{
		private readonly IParameterAccessor target;

		protected DecimalParameterAssignment(IParameterAccessor target, DecimalExpression source) : base(source)
		{
			this.target = target;
		}

		public ParameterInfo Parameter
		{
			get
			{
				return this.target.Parameter;
			}
		}

		Expression IParameterAssignment.Value
		{
			get
			{
				return this.Source;
			}
		}

		protected sealed override string GetVariableName()
		{
			return this.target.VariableName;
		}

		protected sealed override string GetTargetString()
		{
			return this.target.ToString();
		}

		public sealed override void Accept(CodeNodeVisitor visitor)
		{
			visitor.Visit((IParameterAssignment)this);
		}
	}

	internal sealed class HoursAssignment : DecimalParameterAssignment
	{
		public HoursAssignment(DecimalExpression source) : base(Accessors.Hours, source)
		{
		}

		public override void Execute(PricingContext context)
		{
			// When the hours are flagged as actual, the stored value is kept and the formula
			// result is discarded.
			if (!context.HoursIsActual)
			{
				context.Hours = this.Source.Evaluate(context);
			}
		}

		public override void Execute(ExcelPricingContext context)
		{
			if (!context.HoursIsActual)
			{
				context.AssignValue(ref context.Hours, this.Source.Evaluate(context));
			}
		}

		internal override void Emit(CodeGenerator generator)
		{
			// GetVariableName yields "Hours", so the flag read is the HoursIsActual field. brtrue
			// skips the whole store when that flag is set.
			Label label = generator.DefineLabel();
			generator.Emit(OpCodes.Ldarg_0);
			generator.Emit(OpCodes.Ldfld, typeof(PricingContext).GetField(this.GetVariableName() + "IsActual"));
			generator.Emit(OpCodes.Brtrue, label);
			base.Emit(generator);
			generator.MarkLabel(label);
		}
	}

	internal sealed class DirectRateAssignment : DecimalParameterAssignment
	{
		public DirectRateAssignment(DecimalExpression source) : base(Accessors.DirectRate, source)
		{
		}

		/// <summary>
		/// The rate is always overwritten. Emission uses the inherited field store on "DirectRate".
		/// </summary>
		public override void Execute(PricingContext context)
		{
			context.DirectRate = this.Source.Evaluate(context);
		}

		public override void Execute(ExcelPricingContext context)
		{
			context.AssignValue(ref context.DirectRate, this.Source.Evaluate(context));
		}
	}

	internal sealed class DirectCostAssignment : DecimalParameterAssignment
	{
		public DirectCostAssignment(DecimalExpression source) : base(Accessors.DirectCost, source)
		{
		}

		public override void Execute(PricingContext context)
		{
			if (!context.DirectCostIsActual)
			{
				context.DirectCost = this.Source.Evaluate(context);
			}
		}

		public override void Execute(ExcelPricingContext context)
		{
			if (context.DirectCostIsActual)
			{
				return;
			}
			context.AssignValue(ref context.DirectCost, this.Source.Evaluate(context));
		}

		/// <summary>
		/// Same guard as for hours, reading DirectCostIsActual before storing.
		/// </summary>
		internal override void Emit(CodeGenerator generator)
		{
			Label label = generator.DefineLabel();
			generator.Emit(OpCodes.Ldarg_0);
			generator.Emit(OpCodes.Ldfld, typeof(PricingContext).GetField(this.GetVariableName() + "IsActual"));
			generator.Emit(OpCodes.Brtrue, label);
			base.Emit(generator);
			generator.MarkLabel(label);
		}
	}

	/// <summary>
	/// Writes BurdenRate[Index]. Emission is inherited from Indexed, which stores a double into the
	/// BurdenRate array.
	/// </summary>
	internal sealed class BurdenRateAssignment : DecimalAssignment.Indexed
	{
		public BurdenRateAssignment(int index, DecimalExpression source) : base(index, source)
		{
		}

		public override void Execute(PricingContext context)
		{
			context.BurdenRate[this.Index] = this.Source.Evaluate(context);
		}

		public override void Execute(ExcelPricingContext context)
		{
			// AssignValue receives a reference to the array element, so it can update that slot in
			// place.
			context.AssignValue(ref context.BurdenRate[this.Index], this.Source.Evaluate(context));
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
}
