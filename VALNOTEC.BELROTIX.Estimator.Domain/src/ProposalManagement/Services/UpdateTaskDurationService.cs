/*
 * Changes the duration and offset of a task whose proposal is scheduled by duration rather than by
 * period. It rejects values that would run past the proposal's total duration. It then asks the
 * task repository whether the task's existing estimates still fit the new range, and only then
 * updates the task.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
  using System;
  using System.Threading.Tasks;
  using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
  using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
  using Task = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.Task;

  public sealed class UpdateTaskDurationService : IUpdateTaskDurationService
  {
    private readonly IProposalRepository proposalRepository;
    private readonly ITaskRepository taskRepository;

    public UpdateTaskDurationService(IProposalRepository proposalRepository, ITaskRepository taskRepository)
    {
      if (proposalRepository == null)
      {
        throw new ArgumentNullException(nameof(proposalRepository));
      }

      if (taskRepository == null)
      {
        throw new ArgumentNullException(nameof(taskRepository));
      }

      this.proposalRepository = proposalRepository;
      this.taskRepository = taskRepository;
    }

    public async System.Threading.Tasks.Task UpdateTaskDurationAsync(Task task, DurationOffset offset, DurationValue value)
    {
      if (task == null)
      {
        throw new ArgumentNullException(nameof(task));
      }

      if (offset == null)
      {
        throw new ArgumentNullException(nameof(offset));
      }

      if (value == null)
      {
        throw new ArgumentNullException(nameof(value));
      }

      Proposal proposal = await this.proposalRepository.FindByAsync(task.Proposal);

      if (proposal == null)
      {
        throw new ProposalNotFoundException(task.Proposal);
      }

      // Duration edits apply only to proposals with no period; period-based proposals use the
      // period update instead.
      if (proposal.HasPeriod)
      {
        throw new ProposalPeriodDefinedException(proposal);
      }

      // The task's end is its offset plus its value. For example, offset 3 and value 5 end at 8,
      // which is rejected for a proposal lasting 7.
      if ((int)value + (int)offset > (int)proposal.Duration)
      {
        throw new TaskDurationOutsideOfProposalDurationException(proposal, task, offset, value);
      }

      // The delta is how far the start moves. Moving the offset from 1 to 3 gives a delta of 2.
      var delta = new DeltaAdjustment(offset.Value - task.Duration.Offset.Value);
      var adjustment = new DurationAdjustment(delta, value, offset);

      // The repository checks the task's estimates against the shifted range before any change is
      // made.
      if (!await this.taskRepository.CanChangeDurationAsync(task, adjustment))
      {
        throw new TaskEstimatesOutsideOfNewDurationException(task);
      }

      task.Update(adjustment.Value, adjustment.Offset);
    }
  }
}
