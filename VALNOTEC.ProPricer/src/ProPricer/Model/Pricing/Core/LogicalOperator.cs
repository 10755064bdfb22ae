/*
 * Implements boolean negation, conjunction and disjunction for the pricing expression tree, over a
 * shared base holding the operator info and one- or two-operand variants. Each node is interpreted
 * with C# short-circuit operators, and evaluated in Excel form with a short-circuit only when the
 * first result is a plain value. Each also compiles to IL, either as a value on the stack or as a
 * branch to a label. The branch forms pass labels between operands, so conditions chain without
 * pushing intermediate bools. Optimization rewrites operands in place, then folds constant
 * operands out of And and Or and removes Not by inverting its operand.
 */
using VALNOTEC.ProPricer.Model.Pricing.Excel;
using VALNOTEC.ProPricer.Model.Pricing.Formula;
using System.Diagnostics;
using System.Reflection.Emit;

namespace VALNOTEC.ProPricer.Model.Pricing.Core
{
    internal abstract class LogicalOperator : BooleanExpression, IOperator
    {
        public OperatorInfo Info { get; private set; }

        protected LogicalOperator(OperatorInfo info)
        {
            this.Info = info;
        }

        /// <summary>
        /// Base for one-operand logical nodes; visitors see it as an IUnaryOperator.
        /// </summary>
        internal abstract class Unary : LogicalOperator, IUnaryOperator
        {
            public BooleanExpression Operand;

            public Unary(OperatorInfo info, BooleanExpression operand)
                : base(info)
            {
                this.Operand = operand;
            }

            public override bool IsConstant()
            {
                return this.Operand.IsConstant();
            }

            protected sealed override bool EqualsCore(Expression other)
            {
                return this.Operand.Equals(((Unary)other).Operand);
            }

            protected override Expression OptimizeCore()
            {
                // Optimize by ref replaces the operand with its optimized form before the base
                // optimizer sees this node.
                Expression.Optimize(ref this.Operand);
                return base.OptimizeCore();
            }

            public sealed override void Accept(CodeNodeVisitor visitor)
            {
                visitor.Visit((IUnaryOperator)this);
            }

            #region IUnaryOperator Members

            /// <summary>
            /// Hidden from the debugger so the operand isn't shown twice beside the public field.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            Expression IUnaryOperator.Operand { get { return this.Operand; } }

            #endregion IUnaryOperator Members
        }

        /// <summary>
        /// Base for two-operand logical nodes; operands are compared pairwise in order, so a
        /// &amp;&amp; b does not equal b &amp;&amp; a.
        /// </summary>
        internal abstract class Binary : LogicalOperator, IBinaryOperator
        {
            public BooleanExpression FirstOperand;
            public BooleanExpression SecondOperand;

            public Binary(OperatorInfo info, BooleanExpression firstOperand, BooleanExpression secondOperand)
                : base(info)
            {
                this.FirstOperand = firstOperand;
                this.SecondOperand = secondOperand;
            }

            public override bool IsConstant()
            {
                return this.FirstOperand.IsConstant() && this.SecondOperand.IsConstant();
            }

            protected sealed override bool EqualsCore(Expression other)
            {
                var otherBinary = (Binary)other;
                return this.FirstOperand.Equals(otherBinary.FirstOperand) && this.SecondOperand.Equals(otherBinary.SecondOperand);
            }

            protected override Expression OptimizeCore()
            {
                // Both operands are replaced by ref with their optimized forms; And and Or rely on
                // this before inspecting them for constants.
                Expression.Optimize(ref this.FirstOperand);
                Expression.Optimize(ref this.SecondOperand);
                return base.OptimizeCore();
            }

            public sealed override void Accept(CodeNodeVisitor visitor)
            {
                visitor.Visit((IBinaryOperator)this);
            }

            #region IBinaryOperator Members

            /// <summary>
            /// Hidden from the debugger so the operands aren't shown twice beside the public
            /// fields.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            Expression IBinaryOperator.FirstOperand { get { return this.FirstOperand; } }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            Expression IBinaryOperator.SecondOperand { get { return this.SecondOperand; } }

            #endregion IBinaryOperator Members
        }

        internal sealed class Not : Unary
        {
            public Not(BooleanExpression operand)
                : base(Formula.Operators.Not, operand)
            {
            }

            /// <summary>
            /// Optimizes the operand and returns its inversion, so the Not node leaves the tree;
            /// for a text Equal operand, whose InvertCore returns a NotEqual, !(a == b) becomes a
            /// != b.
            /// </summary>
            protected override Expression OptimizeCore()
            {
                return this.Operand.Optimize().InvertCore();
            }

            /// <summary>
            /// Double negation: inverting !x yields x itself.
            /// </summary>
            internal override BooleanExpression InvertCore()
            {
                return this.Operand;
            }

            public override bool Evaluate(PricingContext context)
            {
                return !this.Operand.Evaluate(context);
            }

            public override ExcelBooleanExpression Evaluate(ExcelPricingContext context)
            {
                return !this.Operand.Evaluate(context);
            }

            /// <summary>
            /// ceq compares the operand with 0, so a true operand (1) leaves 0 and a false one (0)
            /// leaves 1.
            /// </summary>
            internal override void Emit(CodeGenerator generator)
            {
                this.Operand.Emit(generator);
                generator.Emit(OpCodes.Ldc_I4_0);
                generator.Emit(OpCodes.Ceq);
            }

            /// <summary>
            /// Branching on a negation just swaps the branch sense on the operand; no Not value is
            /// ever pushed.
            /// </summary>
            internal override void EmitBrFalse(CodeGenerator generator, Label location)
            {
                this.Operand.EmitBrTrue(generator, location);
            }

            internal override void EmitBrTrue(CodeGenerator generator, Label location)
            {
                this.Operand.EmitBrFalse(generator, location);
            }

            public override string ToString()
            {
                return "!" + this.Operand;
            }
        }

        internal sealed class And : Binary
        {
            public And(BooleanExpression firstOperand, BooleanExpression secondOperand)
                : base(Formula.Operators.And, firstOperand, secondOperand)
            {
            }

            /// <summary>
            /// After the base optimizer, a constant operand decides the node when the whole isn't
            /// already constant: true &amp;&amp; x becomes x, and false &amp;&amp; x or x
            /// &amp;&amp; false becomes the False constant. Evaluate() runs with a null context,
            /// which is enough for a constant operand.
            /// </summary>
            protected override Expression OptimizeCore()
            {
                Expression result = base.OptimizeCore();
                if (!result.IsConstant())
                    if (this.FirstOperand.IsConstant())
                        result = this.FirstOperand.Evaluate() ? this.SecondOperand : BooleanConstant.False;
                    else if (this.SecondOperand.IsConstant())
                        result = this.SecondOperand.Evaluate() ? this.FirstOperand : BooleanConstant.False;
                return result;
            }

            public override bool Evaluate(PricingContext context)
            {
                return this.FirstOperand.Evaluate(context) && this.SecondOperand.Evaluate(context);
            }

            /// <summary>
            /// When the first result is a plain value, false is returned without evaluating the
            /// second operand and true yields the second operand's result; otherwise both are
            /// combined with the &amp;= operator of ExcelBooleanExpression.
            /// </summary>
            public override ExcelBooleanExpression Evaluate(ExcelPricingContext context)
            {
                ExcelBooleanExpression result = this.FirstOperand.Evaluate(context);
                if (result.IsValue)
                {
                    if (result.Value)
                        result = this.SecondOperand.Evaluate(context);
                }
                else
                {
                    result &= this.SecondOperand.Evaluate(context);
                }
                return result;
            }

            /// <summary>
            /// Leaves one bool on the stack: the first value is duplicated so brfalse consumes the
            /// copy; if false, the remaining copy is the result, otherwise it is popped and the
            /// second operand's value replaces it.
            /// </summary>
            internal override void Emit(CodeGenerator generator)
            {
                Label resultLabel = generator.DefineLabel();
                this.FirstOperand.Emit(generator);
                generator.Emit(OpCodes.Dup);
                generator.Emit(OpCodes.Brfalse, resultLabel);
                generator.Emit(OpCodes.Pop);
                this.SecondOperand.Emit(generator);
                generator.MarkLabel(resultLabel);
            }

            /// <summary>
            /// Jumps to location when either operand is false; falling through both means both were
            /// true.
            /// </summary>
            internal override void EmitBrFalse(CodeGenerator generator, Label location)
            {
                this.FirstOperand.EmitBrFalse(generator, location);
                this.SecondOperand.EmitBrFalse(generator, location);
            }

            /// <summary>
            /// A false first operand jumps past the test to the fall-through label, so only a true
            /// first operand lets the second decide whether to branch to location.
            /// </summary>
            internal override void EmitBrTrue(CodeGenerator generator, Label location)
            {
                Label resultLabel = generator.DefineLabel();
                this.FirstOperand.EmitBrFalse(generator, resultLabel);
                this.SecondOperand.EmitBrTrue(generator, location);
                generator.MarkLabel(resultLabel);
            }

            public override string ToString()
            {
                return "(" + this.FirstOperand + " && " + this.SecondOperand + ")";
            }
        }

        internal sealed class Or : Binary
        {
            public Or(BooleanExpression firstOperand, BooleanExpression secondOperand)
                : base(Formula.Operators.Or, firstOperand, secondOperand)
            {
            }

            /// <summary>
            /// Folds a constant operand when the whole isn't constant: true || x and x || true
            /// become the True constant, while false || x and x || false become x.
            /// </summary>
            protected override Expression OptimizeCore()
            {
                Expression result = base.OptimizeCore();
                if (!result.IsConstant())
                    if (this.FirstOperand.IsConstant())
                        result = this.FirstOperand.Evaluate() ? BooleanConstant.True : this.SecondOperand;
                    else if (this.SecondOperand.IsConstant())
                        result = this.SecondOperand.Evaluate() ? BooleanConstant.True : this.FirstOperand;
                return result;
            }

            public override bool Evaluate(PricingContext context)
            {
                return this.FirstOperand.Evaluate(context) || this.SecondOperand.Evaluate(context);
            }

            /// <summary>
            /// With a plain first value, true is returned without evaluating the second operand and
            /// false yields the second's result; otherwise both are combined with the |= operator
            /// of ExcelBooleanExpression.
            /// </summary>
            public override ExcelBooleanExpression Evaluate(ExcelPricingContext context)
            {
                ExcelBooleanExpression result = this.FirstOperand.Evaluate(context);
                if (result.IsValue)
                {
                    if (!result.Value)
                        result = this.SecondOperand.Evaluate(context);
                }
                else
                {
                    result |= this.SecondOperand.Evaluate(context);
                }
                return result;
            }

            /// <summary>
            /// Same stack pattern as And but with brtrue: a true first value stays on the stack as
            /// the result, a false one is popped and replaced by the second operand's value.
            /// </summary>
            internal override void Emit(CodeGenerator generator)
            {
                Label resultLabel = generator.DefineLabel();
                this.FirstOperand.Emit(generator);
                generator.Emit(OpCodes.Dup);
                generator.Emit(OpCodes.Brtrue, resultLabel);
                generator.Emit(OpCodes.Pop);
                this.SecondOperand.Emit(generator);
                generator.MarkLabel(resultLabel);
            }

            /// <summary>
            /// A true first operand skips to the fall-through label; otherwise the second operand
            /// decides whether to branch to location.
            /// </summary>
            internal override void EmitBrFalse(CodeGenerator generator, Label location)
            {
                Label resultLabel = generator.DefineLabel();
                this.FirstOperand.EmitBrTrue(generator, resultLabel);
                this.SecondOperand.EmitBrFalse(generator, location);
                generator.MarkLabel(resultLabel);
            }

            /// <summary>
            /// Jumps to location as soon as either operand is true; falling through means both were
            /// false.
            /// </summary>
            internal override void EmitBrTrue(CodeGenerator generator, Label location)
            {
                this.FirstOperand.EmitBrTrue(generator, location);
                this.SecondOperand.EmitBrTrue(generator, location);
            }

            public override string ToString()
            {
                return "(" + this.FirstOperand + " || " + this.SecondOperand + ")";
            }
        }
    }
}
