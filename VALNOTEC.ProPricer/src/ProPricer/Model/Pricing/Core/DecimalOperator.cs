/*
 * Implements the arithmetic operator nodes of the decimal expression tree: negation, the four
 * binary operators and exponentiation. Each node evaluates directly against a PricingContext or an
 * ExcelPricingContext, and emits IL that pushes its operands in order before the operator opcode
 * or call. OptimizeCore first optimizes the operand fields in place through Optimize(ref ...). It
 * then lets the base class decide the result, and when that result is still not constant it
 * removes identity elements. Negations are pushed inward through NegateCore, and exponentiation
 * reuses the Pow function node for all of its behavior.
 */
using VALNOTEC.ProPricer.Model.Pricing.Excel;
using VALNOTEC.ProPricer.Model.Pricing.Formula;
using System;
using System.Reflection;
using System.Reflection.Emit;

namespace VALNOTEC.ProPricer.Model.Pricing.Core
{
    internal abstract class DecimalOperator : DecimalExpression, IOperator
    {
        public OperatorInfo Info { get; private set; }

        protected DecimalOperator(OperatorInfo info) { Info = info; }

        #region Unary

        internal abstract class Unary : DecimalOperator, IUnaryOperator
        {
            /// <summary>
            /// A public field, not a property, so that OptimizeCore can pass it by ref and replace
            /// the operand in place.
            /// </summary>
            public DecimalExpression Operand;

            public Unary(OperatorInfo info, DecimalExpression operand) : base(info) { Operand = operand; }

            protected abstract OpCode GetOperatorCode();

            public override bool IsConstant() { return Operand.IsConstant(); }

            protected override bool EqualsCore(Expression other) { return Operand.Equals(((Unary)other).Operand); }

            protected override Expression OptimizeCore()
            {
                Optimize(ref Operand);
                return base.OptimizeCore();
            }

            internal sealed override void Emit(CodeGenerator generator)
            {
                Operand.Emit(generator);
                generator.Emit(GetOperatorCode());
            }

            /// <summary>
            /// Prefix form, for example "-x".
            /// </summary>
            public sealed override string ToString() { return Info.Text + Operand?.ToString(); }

            public sealed override void Accept(CodeNodeVisitor visitor) { visitor.Visit((IUnaryOperator)this); }

            Expression IUnaryOperator.Operand => Operand;
        }

        internal sealed class Negation : Unary
        {
            public Negation(DecimalExpression operand) : base(Operators.Minus, operand) { }

            /// <summary>
            /// When the result is not constant, NegateCore is applied to the operand. For an inner
            /// Negation this removes the double minus, so -(-x) becomes x.
            /// </summary>
            protected override Expression OptimizeCore()
            {
                var result = (DecimalExpression)base.OptimizeCore();
                if (!result.IsConstant())
                    result = Operand.NegateCore();
                return result;
            }

            internal override DecimalExpression NegateCore() { return Operand; }

            protected override OpCode GetOperatorCode() { return OpCodes.Neg; }

            public override double Evaluate(PricingContext context) { return -Operand.Evaluate(context); }

            public override ExcelDecimalExpression Evaluate(ExcelPricingContext context) { return -Operand.Evaluate(context); }
        }

        #endregion

        #region Binary

        internal abstract class Binary : DecimalOperator, IBinaryOperator
        {
            /// <summary>
            /// Fields, so that OptimizeCore can replace each operand by ref.
            /// </summary>
            public DecimalExpression FirstOperand;
            public DecimalExpression SecondOperand;

            public Binary(OperatorInfo info, DecimalExpression firstOperand, DecimalExpression secondOperand) : base(info)
            {
                FirstOperand = firstOperand;
                SecondOperand = secondOperand;
            }

            protected abstract OpCode GetOperatorCode();

            public override bool IsConstant() { return FirstOperand.IsConstant() && SecondOperand.IsConstant(); }

            protected sealed override bool EqualsCore(Expression other)
            {
                var other2 = (Binary)other;
                return FirstOperand.Equals(other2.FirstOperand) && SecondOperand.Equals(other2.SecondOperand);
            }

            protected override Expression OptimizeCore()
            {
                Optimize(ref FirstOperand);
                Optimize(ref SecondOperand);
                return base.OptimizeCore();
            }

            internal override void Emit(CodeGenerator generator)
            {
                // The first operand goes on the stack first. Non-commutative opcodes such as Sub
                // take it as the left value, so swapping these calls would reverse the result.
                EmitOperands(generator);
                generator.Emit(GetOperatorCode());
            }

            protected void EmitOperands(CodeGenerator generator)
            {
                FirstOperand.Emit(generator);
                SecondOperand.Emit(generator);
            }

            /// <summary>
            /// Always fully parenthesized, for example "(a + b)", so nested output keeps its
            /// grouping.
            /// </summary>
            public sealed override string ToString() { return "(" + FirstOperand?.ToString() + " " + Info.Text + " " + SecondOperand?.ToString() + ")"; }

            public sealed override void Accept(CodeNodeVisitor visitor) { visitor.Visit((IBinaryOperator)this); }

            Expression IBinaryOperator.FirstOperand => FirstOperand;

            Expression IBinaryOperator.SecondOperand => SecondOperand;
        }

        internal sealed class Addition : Binary
        {
            public Addition(DecimalExpression firstOperand, DecimalExpression secondOperand) : base(Operators.Plus, firstOperand, secondOperand) { }

            public override double Evaluate(PricingContext context) { return FirstOperand.Evaluate(context) + SecondOperand.Evaluate(context); }

            public override ExcelDecimalExpression Evaluate(ExcelPricingContext context) { return FirstOperand.Evaluate(context) + SecondOperand.Evaluate(context); }

            /// <summary>
            /// Drops an addend that is a constant 0: 0 + x and x + 0 both become x. A constant 0 on
            /// the left is checked first.
            /// </summary>
            protected override Expression OptimizeCore()
            {
                var result = (Expression)base.OptimizeCore();
                if (!result.IsConstant())
                {
                    if (FirstOperand.IsConstant() && FirstOperand.Evaluate() == 0)
                        result = SecondOperand;
                    else if (SecondOperand.IsConstant() && SecondOperand.Evaluate() == 0)
                        result = FirstOperand;
                }
                return result;
            }

            protected override OpCode GetOperatorCode() { return OpCodes.Add; }
        }

        internal sealed class Subtraction : Binary
        {
            public Subtraction(DecimalExpression firstOperand, DecimalExpression secondOperand) : base(Operators.Minus, firstOperand, secondOperand) { }

            protected override Expression OptimizeCore()
            {
                var result = (Expression)base.OptimizeCore();
                if (!result.IsConstant())
                {
                    // 0 - x becomes the negation of x through NegateCore, and x - 0 becomes x.
                    if (FirstOperand.IsConstant() && FirstOperand.Evaluate() == 0)
                        result = SecondOperand.NegateCore();
                    else if (SecondOperand.IsConstant() && SecondOperand.Evaluate() == 0)
                        result = FirstOperand;
                }
                return result;
            }

            /// <summary>
            /// Negating a difference swaps its operands: -(a - b) is built as b - a, which needs no
            /// extra Negation node.
            /// </summary>
            internal override DecimalExpression NegateCore() { return SecondOperand.Minus(FirstOperand); }

            public override double Evaluate(PricingContext context) { return FirstOperand.Evaluate(context) - SecondOperand.Evaluate(context); }

            public override ExcelDecimalExpression Evaluate(ExcelPricingContext context) { return FirstOperand.Evaluate(context) - SecondOperand.Evaluate(context); }

            protected override OpCode GetOperatorCode() { return OpCodes.Sub; }
        }

        internal sealed class Multiplication : Binary
        {
            public Multiplication(DecimalExpression firstOperand, DecimalExpression secondOperand) : base(Operators.Multiply, firstOperand, secondOperand) { }

            protected override Expression OptimizeCore()
            {
                var result = (Expression)base.OptimizeCore();
                // Only one side is inspected. When both are constant the whole node is constant,
                // so this branch is not reached; otherwise the constant side goes to the helper as
                // its first argument.
                if (!result.IsConstant())
                {
                    if (FirstOperand.IsConstant())
                        Optimize(FirstOperand, SecondOperand, ref result);
                    else if (SecondOperand.IsConstant())
                        Optimize(SecondOperand, FirstOperand, ref result);
                }
                return result;
            }

            /// <summary>
            /// firstOperand must be the constant side. For a constant 0 the product becomes 0, for
            /// 1 it becomes the other side, and for -1 it becomes the other side's negation. Any
            /// other constant, such as 3 * x, stays a multiplication.
            /// </summary>
            private static void Optimize(DecimalExpression firstOperand, DecimalExpression secondOperand, ref Expression result)
            {
                var value = firstOperand.Evaluate();
                if (value == 0)
                    result = DecimalConstant.Zero;
                else if (value == 1)
                    result = secondOperand;
                else if (value == -1)
                    result = secondOperand.NegateCore();
            }

            public override double Evaluate(PricingContext context) { return FirstOperand.Evaluate(context) * SecondOperand.Evaluate(context); }

            public override ExcelDecimalExpression Evaluate(ExcelPricingContext context) { return FirstOperand.Evaluate(context) * SecondOperand.Evaluate(context); }

            protected override OpCode GetOperatorCode() { return OpCodes.Mul; }
        }

        internal sealed class Division : Binary
        {
            public Division(DecimalExpression firstOperand, DecimalExpression secondOperand) : base(Operators.Divide, firstOperand, secondOperand) { }

            protected override Expression OptimizeCore()
            {
                var result = (Expression)base.OptimizeCore();
                if (!result.IsConstant())
                {
                    // 0 / x becomes 0. A constant divisor of 0 also becomes 0, which agrees with
                    // the zero-divisor rule in Evaluate and SafeDivide. x / 1 becomes x, and x /
                    // -1 becomes the negation of x.
                    if (FirstOperand.IsConstant())
                    {
                        if (FirstOperand.Evaluate() == 0)
                            result = DecimalConstant.Zero;
                    }
                    else if (SecondOperand.IsConstant())
                    {
                        var value = SecondOperand.Evaluate();
                        if (value == 0)
                            result = DecimalConstant.Zero;
                        else if (value == 1)
                            result = FirstOperand;
                        else if (value == -1)
                            result = FirstOperand.NegateCore();
                    }
                }
                return result;
            }

            public override double Evaluate(PricingContext context)
            {
                // The divisor is evaluated first. When it is 0 the result is 0 and the numerator
                // is never evaluated; for example 5 / 0 gives 0, while 6 / 3 gives 2.
                var y = SecondOperand.Evaluate(context);
                return y == 0 ? 0 : FirstOperand.Evaluate(context) / y;
            }

            public override ExcelDecimalExpression Evaluate(ExcelPricingContext context) { return FirstOperand.Evaluate(context) / SecondOperand.Evaluate(context); }

            #region Emit

            /// <summary>
            /// Public and static because Emit finds it through GetMethod("SafeDivide"), which
            /// searches public members only. Emitted code calls it with the two doubles already on
            /// the stack.
            /// </summary>
            public static double SafeDivide(double x, double y) { return y == 0 ? 0 : x / y; }

            internal override void Emit(CodeGenerator generator)
            {
                // Instead of the raw Div opcode, the stack operands go to SafeDivide, so compiled
                // code gives 0 for a zero divisor just as Evaluate does.
                EmitOperands(generator);
                generator.Emit_Call(typeof(Division).GetMethod("SafeDivide"));
            }

            protected override OpCode GetOperatorCode() { return OpCodes.Div; }
            #endregion
        }

        #endregion

        #region PowerFunction

        /// <summary>
        /// The ^ operator, which delegates evaluation, emission, equality and printing to an inner
        /// Pow function node. To visitors it shows up as a binary operator with Operand and
        /// Exponent.
        /// </summary>
        internal sealed class Exponentiation : DecimalOperator, IBinaryOperator
        {
            private DecimalFunction.PowFunction function;

            public DecimalExpression Operand { get { return function.Operand; } }

            public DecimalExpression Exponent { get { return function.Exponent; } }

            public Exponentiation(DecimalExpression operand, DecimalExpression exponent) : base(Operators.Power) { function = new DecimalFunction.PowFunction(operand, exponent); }

            public override bool IsConstant() { return function.IsConstant(); }

            protected override bool EqualsCore(Expression other) { return function.Equals(((Exponentiation)other).function); }

            protected override Expression OptimizeCore()
            {
                // If the inner Pow survives optimization, this node keeps the updated function and
                // returns itself. If Pow simplified to something else, for example x ^ 1 becoming
                // x, function is set to null and that simpler expression replaces this node.
                var result = function.Optimize();
                function = result as DecimalFunction.PowFunction;
                return function == null ? result : this;
            }

            public override double Evaluate(PricingContext context) { return function.Evaluate(context); }

            public override ExcelDecimalExpression Evaluate(ExcelPricingContext context) { return function.Evaluate(context); }

            internal override void Emit(CodeGenerator generator) { function.Emit(generator); }

            public override void Accept(CodeNodeVisitor visitor) { visitor.Visit((IBinaryOperator)this); }

            /// <summary>
            /// Prints in function form, for example "Pow(x, 2)", not with the ^ sign.
            /// </summary>
            public override string ToString() { return function.ToString(); }

            Expression IBinaryOperator.FirstOperand => Operand;

            Expression IBinaryOperator.SecondOperand => Exponent;
        }

        #endregion
    }
}
