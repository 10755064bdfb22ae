/*
 * Stores an evaluated decimal into one user-variable slot. Compiler produces these for assignments
 * to temporary variables, and Index is the dense slot it bound with Bind.
 */
using System;
using VALNOTEC.ProPricer.Model.Pricing.Excel;

namespace VALNOTEC.ProPricer.Model.Pricing.Core
{
    internal sealed class UserVariableAssignment : DecimalAssignment.Indexed
    {
        public UserVariableAssignment(int index, DecimalExpression source)
            : base(index, source)
        {
        }

        public override void Execute(PricingContext context)
        {
            context.UserVariable[Index] = Source.Evaluate(context);
        }

        public override void Execute(ExcelPricingContext context)
        {
            // The Excel path hands the expression to AssignValue with the slot passed by
            // reference, so the context can update it.
            context.AssignValue(ref context.UserVariable[Index], Source.Evaluate(context));
        }

        protected override string GetVariableName()
        {
            return "UserVariable";
        }

        #region Visitor Support

        public override void Accept(CodeNodeVisitor visitor)
        {
            visitor.Visit(this);
        }

        #endregion
    }
}
