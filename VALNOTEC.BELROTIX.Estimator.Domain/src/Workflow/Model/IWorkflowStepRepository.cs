/*
 * Repository for WorkflowStep scoped by workflow EntityId: lookups by name, int position or last
 * step, listing by workflow or proposal, a name existence check and a count, with synchronous
 * Create and Update and no Delete.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Workflow = VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.Workflow;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model
{
    public interface IWorkflowStepRepository : IRepository, IRepository<WorkflowStep>
    {
        Task<WorkflowStep> FindByNameAsync(EntityId workflow, StandardName stepName);

        Task<WorkflowStep> FindByPositionAsync(EntityId workflow, int stepNumber);

        Task<WorkflowStep> FindLastAsync(EntityId workflow);

        Task<IEnumerable<WorkflowStep>> FindAllAsync(EntityId workflow);

        Task<IEnumerable<WorkflowStep>> FindAllByProposalAsync(EntityId proposal);

        Task<bool> ExistsAsync(EntityId workflow, StandardName name);

        Task<int> CountAsync(EntityId workflow);

        void Create(WorkflowStep step);

        void Update(WorkflowStep step);
    }
}
