using System;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services;
using VALNOTEC.BELROTIX.Estimator.Domain.Template.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Template.Services;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.ProPricer.Data;
using Xunit;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Jobs.Tests
{
    [Collection(EstimatorDatabase.Name)]
    public class TemplateTests
    {
        private readonly DomainHost host;

        public TemplateTests(DomainHost host) => this.host = host;

        [Fact]
        public async Task A_template_made_from_a_proposal_and_copied_gives_a_new_proposal_with_its_structure()
        {
            var user = await host.CreateUserAsync();
            await host.AssignTagsAsync(user, user, await host.CreateTagAsync(user));
            var source = await host.CreateProposalAsync(user);
            var pbs = await host.CreatePBSAsync(user, source, "1 Engineering");
            await host.CreateTaskAsync(user, source, pbs, "1.1 Design");
            var template = EntityId.NextId();

            await host.RunAsync(user, async (services, recorders) =>
            {
                var results = await services.GetService<IProposalTemplateRepository>().CreateFromProposal(source, template, new TemplateName(DomainHost.Unique("Template")));
                var created = await services.GetService<IProposalTemplateRepository>().FindByAsync(template);
                recorders.Add(Recorder(services.GetService<ICreateTemplateFromProposalService>().GenerateCreationDomainEvents(created, results)));
            });

            var copy = EntityId.NextId();
            await host.RunAsync(user, async (services, recorders) =>
            {
                var repository = services.GetService<IProposalTemplateRepository>();
                var results = await repository.Copy(user, template, copy, new TemplateName(DomainHost.Unique("Copy")), new StandardText("Copy"));
                recorders.Add(Recorder(services.GetService<ICopyProposalTemplateService>().GenerateCopyDomainEvents(null,
                    await repository.FindByAsync(template), await repository.FindByAsync(copy), results)));
            });

            var proposal = EntityId.NextId();
            await host.RunAsync(user, async (services, recorders) =>
            {
                var period = new Period(new DateTime(2027, 1, 1), new DateTime(2027, 12, 31), TimeUnit.Month);
                var results = await services.GetService<IProposalRepository>().CreateFromTemplate(copy, proposal,
                    new ProposalName(DomainHost.Unique("From template"), "1"), new StandardText("From template"), new DateTime(2027, 12, 31),
                    Timescale.Month, FiscalStartMonth.JanThruDec, FiscalYearDefinition.FirstMonth, period, 12, user);
                var created = await DomainHost.FindProposalAsync(services, proposal);
                recorders.Add(Recorder(services.GetService<ICreateProposalFromTemplateService>().GenerateCreationDomainEvents(created, results)));
            });

            var (elements, tasks) = await host.ReadAsync(user, async services =>
                (await services.GetService<IProposalBreakdownStructureRepository>().FindAllAsync(proposal), await services.GetService<ITaskRepository>().FindAllAsync(proposal)));
            Assert.Equal("1 Engineering", Assert.Single(elements).Name.Value);
            Assert.Equal("1.1 Design", Assert.Single(tasks).Name.Value);

            var copyFeed = await host.ReadAsync(user, async services => await services.GetService<ITaskActivityRepository>().FindBySourceAsync(
                Assert.Single(await services.GetService<ITaskRepository>().FindAllAsync(copy)).Id));
            Assert.Contains(copyFeed.GetFollowers(), f => f.User == user);
            await host.EditTaskAsync(user, Assert.Single(tasks).Id);
            await host.CreateTaskAsync(user, proposal, Assert.Single(elements).Id);
            Assert.Equal(2, (await host.ReadAsync(user, services => services.GetService<ITaskRepository>().FindAllAsync(proposal))).Count());
        }

        internal static IDomainEventRecorder Recorder(DomainEvent[] events)
        {
            var recorder = new EventRecorder();
            recorder.RecordRange(events);
            return recorder;
        }
    }
}
