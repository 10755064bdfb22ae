/*
 * Updates a workflow step's name, description, due date and auto-lock flag, checking a new name
 * against the other steps of the same workflow.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Services
{
    using System;
    using System.Threading.Tasks;
    using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;
    using VALNOTEC.BELROTIX.Estimator.SharedKernel;
    using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

    public sealed class UpdateWorkflowStepService : IUpdateWorkflowStepService
    {
        private readonly IServiceProvider provider;

        public UpdateWorkflowStepService(IServiceProvider provider) => this.provider = provider ?? throw new ArgumentNullException(nameof(provider));

        public async Task UpdateAsync(WorkflowStep step, StandardName name, StandardText description, DateTime? dueDate, bool autoLock)
        {
            if (step == null)
                throw new ArgumentNullException(nameof(step));
            if (name == null)
                throw new ArgumentNullException(nameof(name));

            IWorkflowStepRepository stepRepository = this.provider.GetService<IWorkflowStepRepository>();

            // The uniqueness lookup runs only when the name differs, so keeping the current name
            // does not collide with the step itself.
            if (step.Name != name)
            {
                if (await stepRepository.ExistsAsync(step.Workflow, name))
                    throw new DuplicatedWorkflowStepException(name);

                step.Update(name);
            }

            // These values are applied unconditionally, so a null description or due date is
            // written to the step as given.
            step.Update(description);
            step.Update(dueDate);
            step.Update(autoLock);
        }
    }

}
