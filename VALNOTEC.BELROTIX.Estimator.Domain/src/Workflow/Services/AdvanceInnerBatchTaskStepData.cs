using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Services
{
  /// <summary>
  /// Describes information for a Step referenced inside a <see cref="InnerBatchTask"/>
  /// </summary>
  public sealed class AdvanceInnerBatchTaskStepData
  {
    /// <summary>
    /// Initialize a new instance of <see cref="AdvanceInnerBatchTaskStepData"/>
    /// </summary>
    /// <param name="task">Reference to the Inner Batch Task id</param>
    /// <param name="advanceComment">Comment included in the advance</param>
    public AdvanceInnerBatchTaskStepData(EntityId task, StandardText advanceComment)
    {
      Task = task;
      AdvanceComment = advanceComment;
    }
    /// <summary>
    /// Reference to the Inner Batch Task id
    /// </summary>
    public EntityId Task { get; }
    /// <summary>
    /// Comment included in the advance
    /// </summary>
    public StandardText AdvanceComment { get; }
  }
}
