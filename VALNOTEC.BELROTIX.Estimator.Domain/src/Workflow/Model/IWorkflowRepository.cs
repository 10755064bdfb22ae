/*
 * Repository for the Workflow model type: two async lookups, by its own EntityId or by a proposal
 * EntityId, plus synchronous Create, Update and Delete that return nothing.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Workflow;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Workflow = VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.Workflow;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model
{
    public interface IWorkflowRepository : IRepository
    {
        Task<Workflow> FindByIdAsync(EntityId id);

        Task<Workflow> FindByProposalAsync(EntityId proposal);

        void Create(Workflow workflow);

        void Update(Workflow workflow);

        void Delete(Workflow workflow);
    }
}
