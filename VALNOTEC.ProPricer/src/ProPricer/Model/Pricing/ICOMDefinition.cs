/*
 * COM definition of an algorithm; it exposes its container and integer base and factor positions.
 */
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.Pricing
{
    public interface ICOMDefinition : IAlgorithmComponent, IPositionProvider, INameProvider
    {
        ICOMDefinitionCollection<ICOMDefinition> Container { get; }

        int BasePosition { get; }

        int FactorPosition { get; }
    }
}
