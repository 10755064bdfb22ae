/*
 * Deletes several tasks at once through the shared multiple-element delete base class, using the
 * task repository. Before deleting, it requires permission to delete on the Tasks feature.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
  using System;
  using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Data;
  using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
  using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;

  public sealed class DeleteMultipleTaskService : DeleteMultipleElementsService<Task, ITaskRepository>, IDeleteMultipleTaskService
  {
    public DeleteMultipleTaskService(ITaskRepository repository)
      : base(repository)
    {
    }

    protected override void EnsureCanDelete(Func<FeatureId, PermissionSet, bool> permissionResolver)
    {
      // A missing resolver counts the same as a denial, so both throw the forbidden exception.
      if (permissionResolver == null || !permissionResolver(FeatureId.Tasks, PermissionSet.Delete))
      {
        throw new EstimatorActivityForbiddenException();
      }
    }
  }
}
