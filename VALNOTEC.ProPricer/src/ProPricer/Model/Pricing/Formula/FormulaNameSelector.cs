using System;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Pricing.Formula;
using VALNOTEC.ProPricer.Model.Pricing.Formula.Core;

namespace VALNOTEC.ProPricer.Model.Pricing.Formula
{
    /// <summary>
    /// Implements an element name selector for formula code string representation.
    /// </summary>
    public abstract class FormulaNameSelector
    {
        internal FormulaNameSelector()
        { }

        /// <summary>
        /// Gets an instance of FormulaNameSelector that outputs invariant names - used by core database.
        /// </summary>
        public static readonly FormulaNameSelector Invariant = new InvariantFormatter();

        /// <summary>
        /// Determines the token's name in the formula string.
        /// </summary>
        public abstract String GetName(IBurdenCostElement target);

        /// <summary>
        /// Determines the token's name in the formula string.
        /// </summary>
        public abstract String GetName(ParameterInfo target);

        /// <summary>
        /// Determines the token's name in the formula string.
        /// </summary>
        public abstract String GetName(ParameterValueInfo target);

        private sealed class InvariantFormatter : FormulaNameSelector
        {
            public override String GetName(IBurdenCostElement target)
            {
                // Invariant names use the element code, the stable identifier used when storing
                // formulas.
                return target.Code;
            }

            public override String GetName(ParameterInfo target)
            {
                return target.Name;
            }

            public override String GetName(ParameterValueInfo target)
            {
                return target.Name;
            }
        }
    }

    /// <summary>
    /// Implements an element name selector for formula code string representation.
    /// </summary>
    public sealed class FormulaDisplayNameSelector : FormulaNameSelector
    {
        /// <summary>
        /// Determines if elements are shown by name instead of by code.
        /// </summary>
        public Boolean UseElementName
        {
            get; set;
        }

        /// <summary>
        /// Determines the token's name in the formula string.
        /// </summary>
        public override string GetName(IBurdenCostElement target)
        {
            // Element names are for display only. Text produced with them may not parse back the
            // same way.
            return UseElementName ? target.Name : target.Code;
        }

        /// <summary>
        /// Determines the token's name in the formula string.
        /// </summary>
        public override string GetName(ParameterInfo target)
        {
            return target.DisplayName;
        }

        /// <summary>
        /// Determines the token's name in the formula string.
        /// </summary>
        public override string GetName(ParameterValueInfo target)
        {
            return target.DisplayName;
        }
    }
}
