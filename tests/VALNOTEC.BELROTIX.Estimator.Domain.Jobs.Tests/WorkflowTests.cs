using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Data.Workflow;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Services;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Xunit;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Jobs.Tests
{
    [Collection(EstimatorDatabase.Name)]
    public class WorkflowTests
    {
        private readonly DomainHost host;

        public WorkflowTests(DomainHost host) => this.host = host;

        [Fact]
        public async Task A_task_workflow_step_is_advanced_then_rejected_and_the_proposal_copied_with_it()
        {
            var user = await host.CreateUserAsync();
            var proposal = await host.CreateProposalAsync(user);
            var pbs = await host.CreatePBSAsync(user, proposal);
            var task = await host.CreateTaskAsync(user, proposal, pbs);

            var steps = await host.RunAsync(user, async (services, recorders) =>
            {
                var workflow = await services.GetService<IWorkflowRepository>().FindByProposalAsync(proposal);
                var result = await services.GetService<IUpdateBatchWorkflowStepsService>().UpdateBatchAsync(new[]
                {
                    new UpdateInnerBatchWorkflowStepData(EntityId.NextId(), new StandardName("Draft"), null, 1, false, null, new[] { user }),
                    new UpdateInnerBatchWorkflowStepData(EntityId.NextId(), new StandardName("Review"), null, 2, false, null, new[] { user })
                }, workflow);
                recorders.AddRange(result.Success.Select(s => s.Aggregate));
                return result.Success.Select(s => s.Aggregate.Id).ToArray();
            });
            await host.RunAsync(user, async (services, recorders) =>
            {
                var workflow = await services.GetService<IWorkflowRepository>().FindByProposalAsync(proposal);
                await services.GetService<IUpdateWorkflowLinTypeService>().UpdateAsync(workflow, WorkflowLinkType.Task);
                services.GetService<IWorkflowRepository>().Update(workflow);
                recorders.Add(workflow);
            });
            Assert.Equal(steps[0], await CurrentStepAsync(user, task));

            var advanced = await host.RunAsync(user, async (services, recorders) =>
                await services.GetService<IBatchAdvanceTaskWorkflowStepService>().AdvanceBatchAsync(
                    new[] { new AdvanceInnerBatchTaskStepData(task, new StandardText("Ready")) },
                    await services.GetService<IWorkflowRepository>().FindByProposalAsync(proposal)));
            Assert.Single(advanced.Success);
            Assert.Equal(steps[1], await CurrentStepAsync(user, task));

            var rejected = await host.RunAsync(user, async (services, recorders) =>
                await services.GetService<IBatchRejectTaskWorkflowStepService>().RejectBatchAsync(
                    new[] { new RejectInnerBatchTaskStepData(task, new StandardText("Not yet")) },
                    await services.GetService<IWorkflowRepository>().FindByProposalAsync(proposal)));
            Assert.Single(rejected.Success);
            Assert.Equal(steps[0], await CurrentStepAsync(user, task));

            var copy = EntityId.NextId();
            await host.RunAsync(user, async (services, recorders) =>
            {
                var results = await services.GetService<IProposalRepository>().Copy(user, proposal, copy, new ProposalName(DomainHost.Unique("Copy"), "1"), null);
                var recorder = new EventRecorder();
                recorder.RecordRange(services.GetService<ICopyProposalService>().GenerateCopyDomainEvents(await services.GetService<IUserRepository>().FindByIdAsync(user),
                    await DomainHost.FindProposalAsync(services, proposal), await DomainHost.FindProposalAsync(services, copy), results));
                recorders.Add(recorder);
            });
            var (copiedWorkflow, copiedSteps, copiedTask) = await host.ReadAsync(user, async services =>
                (await services.GetService<IWorkflowRepository>().FindByProposalAsync(copy), await services.GetService<IWorkflowStepRepository>().FindAllByProposalAsync(copy),
                    Assert.Single(await services.GetService<ITaskRepository>().FindAllAsync(copy))));
            Assert.Equal(WorkflowLinkType.Task, copiedWorkflow.LinkType);
            var draft = copiedSteps.Single(s => s.Name.Value == "Draft");
            Assert.DoesNotContain(draft.Id, steps);
            Assert.Equal(draft.Id, await CurrentStepAsync(user, copiedTask.Id));
        }

        private System.Threading.Tasks.Task<EntityId> CurrentStepAsync(EntityId user, EntityId task) => host.ReadAsync(user, async services =>
            (await services.GetService<IWorkflowStepAssignmentRepository>().FindBySourceIdAsync(task, WorkflowLinkType.Task)).CurrentStep);
    }
}
