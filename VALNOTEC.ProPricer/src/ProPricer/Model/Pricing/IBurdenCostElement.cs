/*
 * Read-only burden cost element of an algorithm; it exposes its container, its
 * BurdenCostElementType, whether it is printable, and a TypeSetIndex.
 */
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.Pricing
{
    public interface IBurdenCostElement : IAlgorithmComponent, IPositionProvider, ICodeProvider, INameProvider, IDescriptionProvider
    {
        IBurdenCostElementCollection<IBurdenCostElement> Container { get; }

        BurdenCostElementType Type { get; }

        bool IsPrintable { get; }

        int TypeSetIndex { get; }
    }
}
