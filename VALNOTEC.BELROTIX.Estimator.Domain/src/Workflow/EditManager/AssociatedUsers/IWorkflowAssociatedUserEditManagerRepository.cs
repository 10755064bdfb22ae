/*
 * Edit-manager repository with two async queries: one checks a user EntityId against many
 * AggregateRoot objects at once and returns an AssociatedUserVerificationCollection, the other
 * answers whether one aggregate has workflow validation for an EditAction.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.EditManager.AssociatedUsers
{
    public interface IWorkflowAssociatedUserEditManagerRepository : IRepository
    {
        Task<AssociatedUserVerificationCollection> IsAssociatedUserAsync(EntityId user,
            IEnumerable<AggregateRoot> aggregates);

        Task<bool> HasWorkflowValidationAsync(AggregateRoot aggregate, Domain.EditManager.EditAction action);
    }
}
