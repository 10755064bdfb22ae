/*
 * Changes a workflow's link type, but only once the workflow has at least one step stored in the
 * step repository.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Services
{
    using System;
    using System.Threading.Tasks;
    using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;
    using VALNOTEC.BELROTIX.Estimator.SharedKernel;

    public sealed class UpdateWorkflowLinkTypeService : IUpdateWorkflowLinTypeService
    {
        private readonly IServiceProvider provider;

        public UpdateWorkflowLinkTypeService(IServiceProvider provider) => this.provider = provider ?? throw new ArgumentNullException(nameof(provider));

        public async Task UpdateAsync(Model.Workflow workflow, Data.Workflow.WorkflowLinkType linkType)
        {
            if (workflow == null)
                throw new ArgumentNullException(nameof(workflow));

            IWorkflowStepRepository stepRepository = this.provider.GetService<IWorkflowStepRepository>();

            // Steps are counted in the repository by workflow id; a count of zero throws before
            // the link type is set, whichever type is requested, including Disabled.
            long count = await stepRepository.CountAsync(workflow.Id);

            if (count == 0)
                throw new WorkflowHasNoStepsException();

            workflow.UpdateLinkType(linkType);
        }
    }

}
