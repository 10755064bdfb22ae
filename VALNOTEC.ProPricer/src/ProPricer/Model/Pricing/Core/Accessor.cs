/*
 * Defines the leaf nodes of the pricing expression tree that read a variable from the pricing
 * context: one abstract accessor for each value kind (boolean, text, integer and decimal), plus an
 * indexed decimal variant that reads one element of an array. Each accessor is bound to a field of
 * PricingContext whose name GetVariableName returns. In generated IL the accessor loads argument 0
 * and then that field. The two parameter accessors also compile the same field access into a
 * delegate, which direct evaluation calls. Accessors never count as constant, so optimization
 * cannot fold them away.
 */
using VALNOTEC.ProPricer.Model.Pricing.Excel;
using VALNOTEC.ProPricer.Model.Pricing.Formula;
using System;
using System.Linq.Expressions;
using System.Reflection.Emit;

namespace VALNOTEC.ProPricer.Model.Pricing.Core
{
    internal abstract class BooleanAccessor : BooleanExpression, IAccessor
    {
        protected abstract string GetVariableName();

        public string VariableName => GetVariableName();

        /// <summary>
        /// Emitted code expects the PricingContext instance in argument 0. GetField(string) finds
        /// public fields only, so the variable name must match a public field of PricingContext
        /// exactly.
        /// </summary>
        internal override void Emit(CodeGenerator generator)
        {
            generator.Emit(OpCodes.Ldarg_0);
            generator.Emit(OpCodes.Ldfld, typeof(PricingContext).GetField(GetVariableName()));
        }

        public sealed override bool IsConstant() { return false; }

        /// <summary>
        /// Every two accessors that reach this comparison count as equal; nothing here compares
        /// their variable names.
        /// </summary>
        protected override bool EqualsCore(Expression other) { return true; }

        /// <summary>
        /// The branch tests the raw field value: Brfalse jumps to location when the loaded bool is
        /// false.
        /// </summary>
        internal sealed override void EmitBrFalse(CodeGenerator generator, Label location)
        {
            Emit(generator);
            generator.Emit(OpCodes.Brfalse, location);
        }

        internal sealed override void EmitBrTrue(CodeGenerator generator, Label location)
        {
            Emit(generator);
            generator.Emit(OpCodes.Brtrue, location);
        }

        public override string ToString() { return VariableName; }
    }

    internal abstract class TextAccessor : TextExpression, IAccessor
    {
        protected abstract string GetVariableName();

        public string VariableName => GetVariableName();

        internal override void Emit(CodeGenerator generator)
        {
            generator.Emit(OpCodes.Ldarg_0);
            generator.Emit(OpCodes.Ldfld, typeof(PricingContext).GetField(GetVariableName()));
        }

        public sealed override bool IsConstant() { return false; }

        protected override bool EqualsCore(Expression other) { return true; }

        public override string ToString() { return VariableName; }
    }

    internal abstract class IntegerAccessor : IntegerExpression, IAccessor
    {
        protected abstract string GetVariableName();

        public string VariableName => GetVariableName();

        internal override void Emit(CodeGenerator generator)
        {
            generator.Emit(OpCodes.Ldarg_0);
            generator.Emit(OpCodes.Ldfld, typeof(PricingContext).GetField(GetVariableName()));
        }

        public sealed override bool IsConstant() { return false; }

        protected override bool EqualsCore(Expression other) { return true; }

        public override string ToString() { return VariableName; }
    }

    internal abstract class DecimalAccessor : DecimalExpression, IAccessor
    {
        protected abstract string GetVariableName();

        public string VariableName => GetVariableName();

        internal override void Emit(CodeGenerator generator)
        {
            generator.Emit(OpCodes.Ldarg_0);
            generator.Emit(OpCodes.Ldfld, typeof(PricingContext).GetField(GetVariableName()));
        }

        public sealed override bool IsConstant() { return false; }

        protected override bool EqualsCore(Expression other) { return true; }

        public override string ToString() { return VariableName; }

        #region DecimalAccessor.Indexed

        /// <summary>
        /// Reads one element of an array field, so the field named by GetVariableName must hold a
        /// double array.
        /// </summary>
        internal abstract class Indexed : DecimalAccessor
        {
            public readonly int Index;

            public Indexed(int index) { Index = index; }

            /// <summary>
            /// Two indexed accessors match only when they point at the same slot; for example Index
            /// 2 and Index 3 differ.
            /// </summary>
            protected override bool EqualsCore(Expression other) { return Index == ((Indexed)other).Index; }

            internal override void Emit(CodeGenerator generator)
            {
                // Pushes the array reference first, then the index. Ldelem_R8 takes both from the
                // stack and leaves the double at that position.
                base.Emit(generator);
                generator.Emit_Ldc_I4(Index);
                generator.Emit(OpCodes.Ldelem_R8);
            }

            /// <summary>
            /// For example, variable X with Index 2 prints as "X[2]".
            /// </summary>
            public sealed override string ToString() { return VariableName + "[" + Index.ToString() + "]"; }
        }

        #endregion
    }

    internal sealed class BooleanParameterAccessor : BooleanAccessor, IParameterAccessor
    {
        private string variableName;
        private Func<PricingContextBase, bool> evaluator;

        public ParameterInfo Parameter { get; private set; }

        /// <summary>
        /// The lambda body must be a plain field access such as c =&gt; c.SomeField. Any other body
        /// makes the cast to MemberExpression throw, and a property access leaves the FieldInfo
        /// null, so reading Name throws. The lambda is compiled once here and reused by every
        /// Evaluate call.
        /// </summary>
        public BooleanParameterAccessor(ParameterType type, Expression<Func<PricingContextBase, bool>> accessor)
        {
            Parameter = Formula.Parameters.Item(type);
            variableName = (((MemberExpression)accessor.Body).Member as System.Reflection.FieldInfo).Name;
            evaluator = accessor.Compile();
        }

        public override bool Evaluate(PricingContext context) { return evaluator((PricingContextBase)context); }

        /// <summary>
        /// The Excel context is cast to PricingContextBase, and the bool result goes through the
        /// explicit conversion to ExcelBooleanExpression.
        /// </summary>
        public override ExcelBooleanExpression Evaluate(ExcelPricingContext context) { return (ExcelBooleanExpression)evaluator((PricingContextBase)context); }

        protected override string GetVariableName() { return variableName; }

        public override void Accept(CodeNodeVisitor visitor) { visitor.Visit((IParameterAccessor)this); }
    }

    internal sealed class TextParameterAccessor : TextAccessor, IParameterAccessor
    {
        private string variableName;
        private Func<PricingContextBase, string> evaluator;

        public ParameterInfo Parameter { get; private set; }

        public TextParameterAccessor(ParameterType type, Expression<Func<PricingContextBase, string>> accessor)
        {
            Parameter = Formula.Parameters.Item(type);
            variableName = (((MemberExpression)accessor.Body).Member as System.Reflection.FieldInfo).Name;
            evaluator = accessor.Compile();
        }

        public override string Evaluate(PricingContextBase context) { return evaluator(context); }

        protected override string GetVariableName() { return variableName; }

        public override void Accept(CodeNodeVisitor visitor) { visitor.Visit((IParameterAccessor)this); }
    }
}
