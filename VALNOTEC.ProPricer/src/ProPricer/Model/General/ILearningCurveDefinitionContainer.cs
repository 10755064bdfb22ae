namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Defines the interface of any object that contains a learning curve definition.</summary>
    /// <seealso cref="LearningCurveDefinitionContainer"/>
    /// <seealso cref="LearningCurveDefinition"/>
    public interface ILearningCurveDefinitionContainer {
        /// <summary>Defines the learning curve contained by the current learning curve definition container.</summary>
        LearningCurveDefinition LearningCurve { get; }
    }
}
