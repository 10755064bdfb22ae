/*
 * Implements function-call nodes of the decimal expression tree whose arguments sit in one array
 * shared by optimization, comparison and code generation. OptimizeCore replaces each argument in
 * place with its optimized form and then hands the node to the base optimization. Emit pushes the
 * arguments left to right and calls the MethodInfo that the subclass returns. That method's
 * parameter list must therefore match the argument order and types. Power and rounding are the two
 * concrete functions; Power also simplifies trivial bases and exponents.
 */
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Pricing.Excel;
using VALNOTEC.ProPricer.Model.Pricing.Formula;
using System;
using System.Linq;
using System.Reflection;

namespace VALNOTEC.ProPricer.Model.Pricing.Core
{
    internal abstract class DecimalFunction : DecimalExpression, IFunction
    {
        public FunctionInfo Info { get; private set; }

        public Expression[] Arguments { get; private set; }

        protected DecimalFunction(FunctionInfo info, params Expression[] arguments)
        {
            Info = info;
            // The array passed in is kept as is and later rewritten element by element by
            // OptimizeCore.
            Arguments = arguments;
        }

        protected abstract MethodInfo GetMethod();

        /// <summary>
        /// An empty argument list counts as constant, because All returns true when there are no
        /// items.
        /// </summary>
        public override bool IsConstant() { return Arguments.All(item => item.IsConstant()); }

        /// <summary>
        /// Walks this node's argument count and indexes the other node with the same positions, so
        /// the other node must have at least as many arguments.
        /// </summary>
        protected sealed override bool EqualsCore(Expression other)
        {
            var other2 = (DecimalFunction)other;
            for (int i = 0; i < Arguments.Length; i++)
                if (!Arguments[i].Equals(other2.Arguments[i]))
                    return false;
            return true;
        }

        protected override Expression OptimizeCore()
        {
            for (int i = 0; i < Arguments.Length; i++)
                Arguments[i] = Arguments[i].Optimize();
            return base.OptimizeCore();
        }

        internal sealed override void Emit(CodeGenerator generator)
        {
            for (int i = 0; i < Arguments.Length; i++)
                Arguments[i].Emit(generator);
            generator.Emit_Call(GetMethod());
        }

        public sealed override void Accept(CodeNodeVisitor visitor) { visitor.Visit((IFunction)this); }

        #region Pow

        internal sealed class PowFunction : DecimalFunction
        {
            /// <summary>
            /// Reads Arguments[0] each time it is used, so after OptimizeCore it reflects the
            /// optimized argument.
            /// </summary>
            public DecimalExpression Operand { get { return ((Expression)Arguments[0]).ToDecimal(); } }

            public DecimalExpression Exponent { get { return ((Expression)Arguments[1]).ToDecimal(); } }

            public PowFunction(DecimalExpression operand, DecimalExpression exponent) : base(Functions.Power, operand, exponent) { }

            /// <summary>
            /// Runs only when the folded result is still not constant. A constant base wins over a
            /// constant exponent: Pow(0, y) becomes 0, Pow(1, y) becomes 1, Pow(x, 0) becomes 1 and
            /// Pow(x, 1) becomes x. Other constants, such as Pow(x, 2), are left unchanged.
            /// </summary>
            protected override Expression OptimizeCore()
            {
                var result = (Expression)base.OptimizeCore();
                if (!result.IsConstant())
                {
                    if (Operand.IsConstant())
                    {
                        var value = Operand.Evaluate();
                        if (value == 0)
                            result = DecimalConstant.Zero;
                        else if (value == 1)
                            result = DecimalConstant.One;
                    }
                    else if (Exponent.IsConstant())
                    {
                        var value = Exponent.Evaluate();
                        if (value == 0)
                            result = DecimalConstant.One;
                        else if (value == 1)
                            result = Operand;
                    }
                }
                return result;
            }

            public override double Evaluate(PricingContext context) { return Math.Pow(Operand.Evaluate(context), Exponent.Evaluate(context)); }

            public override ExcelDecimalExpression Evaluate(ExcelPricingContext context) { return Operand.Evaluate(context).Power(Exponent.Evaluate(context)); }

            /// <summary>
            /// Matches the two doubles that Emit pushes, base first and exponent second.
            /// </summary>
            protected override MethodInfo GetMethod() { return typeof(Math).GetMethod("Pow", new[] { typeof(double), typeof(double) }); }

            public override string ToString() { return "Pow(" + Operand?.ToString() + ", " + Exponent?.ToString() + ")"; }
        }

        #endregion

        #region Round

        internal sealed class RoundFunction : DecimalFunction
        {
            public DecimalExpression Operand { get { return ((Expression)Arguments[0]).ToDecimal(); } }

            /// <summary>
            /// The precision is an integer expression, so Emit pushes a double and then an int,
            /// matching PPMath.Round(double, int).
            /// </summary>
            public IntegerExpression Precision { get { return ((Expression)Arguments[1]).ToInteger(); } }

            public RoundFunction(DecimalExpression operand, IntegerExpression precision) : base(Functions.Round, operand, precision) { }

            public override double Evaluate(PricingContext context) { return PPMath.Round(Operand.Evaluate(context), Precision.Evaluate(context)); }

            public override ExcelDecimalExpression Evaluate(ExcelPricingContext context) { return Operand.Evaluate(context).Round(Precision.Evaluate(context)); }

            protected override MethodInfo GetMethod() { return typeof(PPMath).GetMethod("Round", new[] { typeof(double), typeof(int) }); }

            public override string ToString() { return "Round(" + Operand?.ToString() + ", " + Precision?.ToString() + ")"; }
        }
        #endregion
    }
}
