/*
 * Base for edit managers that gate writes on the current user being associated with the workflow
 * step. It plugs the associated-user strategy, exception and type register into the shared
 * EditManager pipeline. It can skip validation entirely when the repository reports that no
 * workflow validation applies.
 */
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.EditManager.AssociatedUsers
{
    public abstract class WorkflowAssociatedUserEditManager<TAggregate> : EditManager<TAggregate, WorkflowAssociatedUserBeginEditResult>, IWorkflowAssociatedUserEditManager where TAggregate : AggregateRoot
    {
        public WorkflowAssociatedUserEditManager(System.IServiceProvider provider) : base(provider)
        {
        }

        protected sealed override async Task<bool> CanSkipValidationAsync(AggregateRoot[] aggregates, EditAction action)
        {
            // The base class's own skip decision wins first; the repository is queried only when
            // that says no.
            if (await base.CanSkipValidationAsync(aggregates, action)) { return true; }

            // Only the first aggregate is checked, and its answer stands for the whole batch; an
            // empty array throws here.
            var aggregate = aggregates.First();

            return !await provider.GetService<IWorkflowAssociatedUserEditManagerRepository>().HasWorkflowValidationAsync(aggregate, action);
        }

        protected sealed override EditResponseCollection GetAllSucceeded(params AggregateRoot[] succeeded)
        {
            // Wraps every given aggregate as a successful result, used when validation is skipped.
            return new EditResponseCollection(succeeded.Select(s => new EditResponse(new WorkflowAssociatedUserBeginEditResult(s, true))).ToArray());
        }

        protected override IEditStrategy GetEditStrategy(EditAction action)
        {
            // The action is ignored, and a fresh strategy is built on each call.
            return new WorkflowAssociatedUserEditStrategy(provider);
        }

        protected override EditException GetException(TAggregate aggregate, IBeginEditResult reason)
        {
            // The same read-only exception is returned whatever the reason carries.
            return new WorkflowAssociatedUserReadOnlyEntityException(aggregate);
        }

        protected sealed override bool IsRegistered(System.Type type)
        {
            return WorkflowAssociatedUserAggregateRegister.IsRegistered(type);
        }
    }
}
