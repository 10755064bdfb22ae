namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Defines the interface of any object that contains a learning curve.</summary>
    /// <seealso cref="LearningCurveAssignmentContainer"/>
    /// <seealso cref="LearningCurveAssignment"/>
    public interface ILearningCurveAssignmentContainer : ILearningCurveDefinitionContainer {
        /// <summary>Defines the learning curve contained by the current learning curve definition container.</summary>
        new LearningCurveAssignment LearningCurve { get; }
    }
}
