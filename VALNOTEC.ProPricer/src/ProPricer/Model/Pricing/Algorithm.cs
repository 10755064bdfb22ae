/*
 * Declares the read-only shape of a pricing algorithm: its burden cost element and COM definition
 * collections, its named total elements, and a formula string. IAlgorithmComponent links each
 * component back to the algorithm that owns it.
 */
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.Pricing
{
    public interface IAlgorithm : INameProvider, IDescriptionProvider
    {
        IBurdenCostElementCollection<IBurdenCostElement> BurdenCostElements { get; }

        ICOMDefinitionCollection<ICOMDefinition> COMDefinitions { get; }

        IBurdenCostElement TotalOverheadElement { get; }

        IBurdenCostElement TotalGAElement { get; }

        IBurdenCostElement TotalCostElement { get; }

        IBurdenCostElement TotalFeeElement { get; }

        IBurdenCostElement TotalCASElement { get; }

        IBurdenCostElement TotalPriceElement { get; }

        string Formula { get; }
    }

    public interface IAlgorithmComponent
    {
        IAlgorithm Owner { get; }
    }
}
