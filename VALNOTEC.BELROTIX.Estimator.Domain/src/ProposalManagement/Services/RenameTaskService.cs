/*
 * Renames a task after checking that its proposal exists, that the new name fits the standard
 * length limit and that the repository allows the name. The change is applied only to the given
 * Task object, through its Rename method.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
  using System;
  using System.Threading.Tasks;
  using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
  using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
  using Task = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.Task;

  public sealed class RenameTaskService : IRenameTaskService
  {
    private readonly ITaskRepository repository;
    private readonly IProposalGeneralInfoRepository generalInfoRepository;

    public RenameTaskService(ITaskRepository repository, IProposalGeneralInfoRepository generalInfoRepository)
    {
      if (repository == null)
      {
        throw new ArgumentNullException(nameof(repository));
      }

      if (generalInfoRepository == null)
      {
        throw new ArgumentNullException(nameof(generalInfoRepository));
      }

      this.repository = repository;
      this.generalInfoRepository = generalInfoRepository;
    }

    public async System.Threading.Tasks.Task RenameAsync(Task task, StandardName newName)
    {
      if (task == null)
      {
        throw new ArgumentNullException(nameof(task));
      }

      if (newName == null)
      {
        throw new ArgumentNullException(nameof(newName));
      }

      // Only the proposal's general info is loaded. It serves just to confirm the proposal exists
      // before the name is checked.
      var generalInfo = await this.generalInfoRepository.FindByAsync(task.Proposal);
      if (generalInfo == null)
      {
        throw new ProposalNotFoundException(task.Proposal);
      }

      if (newName.Length > StandardMaxLength.MaxValue)
      {
        throw new TaskNameExceedsMaxLengthException(newName, StandardMaxLength.MaxValue);
      }

      // The repository decides whether the name is free for this task. Refusal is reported as a
      // duplicate name.
      if (!await this.repository.CanRenameAsync(task, newName))
      {
        throw new DuplicatedTaskException(newName);
      }

      // Reached only after every check has passed, so a failed check leaves the task's name
      // unchanged.
      task.Rename(newName);
    }
  }
}
