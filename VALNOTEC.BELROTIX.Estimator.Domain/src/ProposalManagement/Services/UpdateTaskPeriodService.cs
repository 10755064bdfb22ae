/*
 * Moves a task to a new period inside its proposal's period. It first converts the task's current
 * Duration back into a period relative to the proposal. Next it builds an adjustment of shift, new
 * length and new offset, and lets the task repository confirm that the task's estimates fit it.
 * Only then does it update the task and report the old and new periods to it.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
  using System;
  using System.Threading.Tasks;
  using VALNOTEC.BELROTIX.Estimator.SharedKernel;
  using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
  using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
  using Task = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.Task;

  public sealed class UpdateTaskPeriodService : IUpdateTaskPeriodService
  {
    private readonly IServiceProvider provider;

    public UpdateTaskPeriodService(IServiceProvider provider)
    {
      this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
    }

    public async System.Threading.Tasks.Task UpdateTaskPeriodAsync(Task task, Period period, Proposal proposal)
    {
      if (task == null)
      {
        throw new ArgumentNullException(nameof(task));
      }

      if (period == null)
      {
        throw new ArgumentNullException(nameof(period));
      }

      if (proposal == null)
      {
        throw new ArgumentNullException(nameof(proposal));
      }

      // The repository is resolved from the service provider on each call.
      var taskRepository = this.provider.GetService<ITaskRepository>();

      if (!proposal.HasPeriod)
      {
        throw new ProposalPeriodNotDefinedException(proposal);
      }

      if (!proposal.Period.Contains(period))
      {
        throw new TaskPeriodOutsideOfProposalPeriodException(proposal, task, period);
      }

      // The previous period has to be captured before Update, because it is recomputed from the
      // task's Duration afterwards.
      var previous = GetTaskPeriod(proposal, task);
      var adjustment = GetAdjustment(proposal, task, period, previous);

      if (!await taskRepository.CanChangeDurationAsync(task, adjustment))
      {
        throw new TaskEstimatesOutsideOfNewPeriodException(task);
      }

      task.Update(adjustment.Value, adjustment.Offset);
      // The new period is derived again from the updated Duration, so the task is told the period
      // it actually holds.
      task.OnPeriodChanged(previous, GetTaskPeriod(proposal, task));
    }

    /// <summary>
    /// The offset is the delta from the proposal period to the new period. The adjustment's delta
    /// is measured from the task's current period to the new one, and its value is the new period's
    /// length.
    /// </summary>
    private static DurationAdjustment GetAdjustment(Proposal proposal, Task task, Period period, Period current)
    {
      var offset = new DurationOffset(proposal.Period.GetDelta(period).Value);

      return new DurationAdjustment(current.GetDelta(period), period.GetDuration(), offset);
    }

    private static Period GetTaskPeriod(Proposal proposal, Task task)
    {
      var converter = new DurationConverterService();

      return converter.ConvertFrom(task.Duration, proposal.Period);
    }
  }
}
