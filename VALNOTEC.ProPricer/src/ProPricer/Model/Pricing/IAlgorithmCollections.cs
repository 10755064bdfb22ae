using System.Collections.Generic;

namespace VALNOTEC.ProPricer.Model.Pricing
{
    /// <summary>
    /// The burden cost elements of an algorithm, by position, with the regular elements apart.
    /// </summary>
    public interface IBurdenCostElementCollection<out TObject> : IReadOnlyList<TObject>, IAlgorithmComponent
        where TObject : IBurdenCostElement
    {
        IReadOnlyList<TObject> Regular { get; }
    }

    /// <summary>
    /// The cost of money definitions of an algorithm, by position.
    /// </summary>
    public interface ICOMDefinitionCollection<out TObject> : IReadOnlyList<TObject>, IAlgorithmComponent
        where TObject : ICOMDefinition
    {
    }
}
