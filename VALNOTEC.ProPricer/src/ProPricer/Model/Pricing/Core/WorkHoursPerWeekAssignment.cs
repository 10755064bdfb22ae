/*
 * Defines three assignments to writable schedule parameters: work hours per week, premium hours
 * per week and premium rate. Each one passes the matching accessor to its base class, evaluates
 * its source, and writes the result to the corresponding context field. The numeric path writes
 * the field directly. The Excel path goes through AssignValue with the field passed by reference.
 * Compiler's CreateAssignment creates them when a formula assigns to one of these parameter types.
 */
using System.Reflection.Emit;
using VALNOTEC.ProPricer.Model.Pricing.Excel;

namespace VALNOTEC.ProPricer.Model.Pricing.Core
{
    internal sealed class WorkHoursPerWeekAssignment : DecimalParameterAssignment
    {
        public WorkHoursPerWeekAssignment(DecimalExpression source)
            : base(Accessors.WorkHoursPerWeek, source)
        {
        }

        public override void Execute(PricingContext context)
        {
            context.WorkHoursPerWeek = Source.Evaluate(context);
        }

        public override void Execute(ExcelPricingContext context)
        {
            // The field is passed by reference so AssignValue can update the context's value for
            // this parameter.
            context.AssignValue(ref context.WorkHoursPerWeek, Source.Evaluate(context));
        }
    }

    internal sealed class PremiumHoursPerWeekAssignment : DecimalParameterAssignment
    {
        public PremiumHoursPerWeekAssignment(DecimalExpression source)
            : base(Accessors.PremiumHoursPerWeek, source)
        {
        }

        public override void Execute(PricingContext context)
        {
            context.PremiumHoursPerWeek = Source.Evaluate(context);
        }

        public override void Execute(ExcelPricingContext context)
        {
            // This is the same pattern as work hours, applied to the premium hours field.
            context.AssignValue(ref context.PremiumHoursPerWeek, Source.Evaluate(context));
        }
    }

    internal sealed class PremiumRateAssignment : DecimalParameterAssignment
    {
        public PremiumRateAssignment(DecimalExpression source)
            : base(Accessors.PremiumRate, source)
        {
        }

        public override void Execute(PricingContext context)
        {
            context.PremiumRate = Source.Evaluate(context);
        }

        public override void Execute(ExcelPricingContext context)
        {
            // This is the same pattern again, writing the premium rate field.
            context.AssignValue(ref context.PremiumRate, Source.Evaluate(context));
        }
    }
}
