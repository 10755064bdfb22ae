/*
 * Statement nodes that run a pricing algorithm in one of three ways: directly against a
 * PricingContext, through an ExcelPricingContext, or by emitting IL. Statement.Nop is a single
 * shared empty statement. Optimization and IL emission recognize it by reference, so an empty
 * statement must be Statement.Nop and not a new object. Optimizing folds constant if-conditions,
 * drops Nop entries from blocks and collapses blocks with zero or one remaining statements.
 */
using System;
using System.Reflection.Emit;
using System.Text;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Pricing.Excel;

namespace VALNOTEC.ProPricer.Model.Pricing.Core
{
	internal abstract class Statement : CodeNode
	{
		public abstract void Execute(PricingContext context);
		public abstract void Execute(ExcelPricingContext context);
		internal virtual Statement Optimize() { return this; }
		/// <summary>
		/// NopStatement is private and created only here, so a reference comparison with Nop
		/// recognizes every empty statement.
		/// </summary>
		public static readonly Statement Nop = new NopStatement();

		private sealed class NopStatement : Statement
		{
			public override void Execute(PricingContext context)
			{
			}

			public override void Execute(ExcelPricingContext context)
			{
			}

			internal override void Emit(CodeGenerator generator)
			{
			}

			/// <summary>
			/// Nop is never passed to the visitor, so visitors see no empty statements.
			/// </summary>
			public override void Accept(CodeNodeVisitor visitor)
			{
			}

			public override string ToString()
			{
				return "{ }";
			}
		}
	}

	internal sealed class StatementBlock : Statement
	{
		private DequeBuffer<Statement> items = new DequeBuffer<Statement>(0);

		public override void Execute(PricingContext context)
		{
			for (int index = 0; index < items.Count; index++)
				items[index].Execute(context);
		}

		public override void Execute(ExcelPricingContext context)
		{
			for (int index = 0; index < items.Count; index++)
				items[index].Execute(context);
		}

		internal override void Emit(CodeGenerator generator)
		{
			for (int index = 0; index < items.Count; index++)
				items[index].Emit(generator);
		}

		public int Count { get { return items.Count; } }

		public Statement this[int index]
		{
			get { return items[index]; }
			internal set { items[index] = value; }
		}

		/// <summary>
		/// First and Last return null for an empty block instead of throwing.
		/// </summary>
		public Statement First { get { return items.Count == 0 ? null : items.GetAtFront(); } }
		public Statement Last { get { return items.Count == 0 ? null : items.GetAtBack(); } }

		public void Add(Statement item)
		{
			items.Add(item);
		}

		internal void RemoveAt(int index)
		{
			items.RemoveAt(index);
		}

		/// <summary>
		/// Compacts the block in place. Each item is optimized and every non-Nop result is written
		/// over the next kept slot. For example, [A, X, B], where X optimizes to Nop, becomes [A,
		/// B] with count 2, and one entry is trimmed from the back. Zero kept items return Nop, and
		/// one kept item is returned on its own instead of the block.
		/// </summary>
		internal override Statement Optimize()
		{
			int count = 0;
			for (int index = 0; index < items.Count; index++)
			{
				Statement item = items[index].Optimize();
				if (!ReferenceEquals(item, Nop))
					items[count++] = item;
			}
			if (count == 0)
				return Nop;
			if (count == 1)
				return items[0];
			if (count < items.Count)
				items.RemoveRangeFromBack(items.Count - count);
			return this;
		}

		public override void Accept(CodeNodeVisitor visitor)
		{
			visitor.Visit(this);
		}

		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			builder.Append("{");
			foreach (Statement item in items)
				builder.Append(" ").Append(item.ToString());
			builder.Append(" }");
			return builder.ToString();
		}
	}

	internal sealed class IfStatement : Statement
	{
		public BooleanExpression Condition;
		public Statement TrueStatement;
		public Statement FalseStatement;

		public IfStatement(BooleanExpression condition, Statement trueStatement, Statement falseStatement)
		{
			Condition = condition;
			TrueStatement = trueStatement;
			FalseStatement = falseStatement;
		}

		internal override Statement Optimize()
		{
			// Children are optimized before the condition is tested, so the branch returned by
			// constant folding is already optimized. That branch may be Nop.
			Expression.Optimize(ref Condition);
			TrueStatement = TrueStatement.Optimize();
			FalseStatement = FalseStatement.Optimize();
			if (Condition.IsConstant())
				return Condition.Evaluate() ? TrueStatement : FalseStatement;
			if (ReferenceEquals(TrueStatement, Nop) && ReferenceEquals(FalseStatement, Nop))
				return Nop;
			return this;
		}

		public override void Execute(PricingContext context)
		{
			(Condition.Evaluate(context) ? TrueStatement : FalseStatement).Execute(context);
		}

		public override void Execute(ExcelPricingContext context)
		{
			// The Excel context decides how the branches are combined, since the condition may not
			// be known as a plain bool.
			context.Execute(this);
		}

		internal override void Emit(CodeGenerator generator)
		{
			// Emits one of three shapes. If the true branch is empty, it jumps to end when the
			// condition is true and otherwise runs the false branch. If the false branch is empty,
			// it jumps to end when the condition is false. Otherwise it emits the full if/else
			// with an extra otherwise label, and the true branch jumps over the false branch.
			Label end = generator.DefineLabel();
			if (ReferenceEquals(TrueStatement, Nop))
			{
				Condition.EmitBrTrue(generator, end);
				FalseStatement.Emit(generator);
			}
			else if (ReferenceEquals(FalseStatement, Nop))
			{
				Condition.EmitBrFalse(generator, end);
				TrueStatement.Emit(generator);
			}
			else
			{
				Label otherwise = generator.DefineLabel();
				Condition.EmitBrFalse(generator, otherwise);
				TrueStatement.Emit(generator);
				generator.Emit(OpCodes.Br, end);
				generator.MarkLabel(otherwise);
				FalseStatement.Emit(generator);
			}
			generator.MarkLabel(end);
		}

		public override void Accept(CodeNodeVisitor visitor)
		{
			visitor.Visit(this);
		}

		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			builder.Append("if (");
			// An empty true branch is printed as a negated condition followed by the false branch.
			if (ReferenceEquals(TrueStatement, Nop))
				builder.Append("!(").Append(Condition.ToString()).Append(") ").Append(FalseStatement.ToString());
			else
			{
				builder.Append(Condition.ToString()).Append(") ").Append(TrueStatement.ToString());
				if (!ReferenceEquals(FalseStatement, Nop))
					builder.Append(" else ").Append(FalseStatement.ToString());
			}
			return builder.ToString();
		}
	}
}
