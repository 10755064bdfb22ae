/*
 * Base operator contract that exposes OperatorInfo; the unary and binary operator interfaces
 * extend it.
 */
using VALNOTEC.ProPricer.Model.Pricing.Formula;

namespace VALNOTEC.ProPricer.Model.Pricing.Core
{
    internal interface IOperator
    {
        OperatorInfo Info { get; }
    }
}
