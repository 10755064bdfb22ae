/*
 * Tests proposal persistence against the shared test database. CreateProposalAsync saves a
 * proposal and its disabled workflow row in one scope, and the other test classes reuse it to
 * start their data. The test here checks uniqueness: proposals by name and version, and templates
 * by name among themselves only.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Template.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;
using VALNOTEC.BELROTIX.Estimator.Data.Workflow;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.ProPricer.Data;
using Xunit;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.Tests
{
    /// <summary>
    /// The collection shares one DatabaseFixture, so these classes write to one database and xUnit
    /// does not run them in parallel; each test uses its own names.
    /// </summary>
    [Collection("Database")]
    public sealed class ProposalTests
    {
        private readonly DatabaseFixture database;

        public ProposalTests(DatabaseFixture database)
        {
            this.database = database;
        }

        /// <summary>
        /// Fresh id each call. Only name and version vary; the dates, duration and calendar
        /// settings are fixed.
        /// </summary>
        public static ProposalSnapshot NewProposal(string name, string version) => new ProposalSnapshot
        {
            Id = Guid.NewGuid(),
            Name = name,
            Version = version,
            Description = "Proposal " + name,
            Duration = 12,
            DueDate = new DateTime(2027, 3, 31),
            Timescale = Timescale.Month,
            FiscalStartMonth = FiscalStartMonth.JanThruDec,
            FiscalYearDefinition = FiscalYearDefinition.FirstMonth,
            DateType = TimeUnit.Month
        };

        /// <summary>
        /// Saves a proposal with its (workflow-free) workflow row, as the domain's proposal creation does.
        /// </summary>
        public static async Task<Proposal> CreateProposalAsync(DatabaseFixture database, string name, string version = "1")
        {
            var proposal = Proposal.Factory.CreateFrom(NewProposal(name, version));
            await database.InScopeAsync(provider =>
            {
                provider.GetRequiredService<IProposalRepository>().Create(proposal);
                // Saved together with the proposal when the scope ends.
                provider.GetRequiredService<IWorkflowRepository>().Create(
                    Workflow.Factory.Create(new EntityId(Guid.NewGuid()), proposal.Id, WorkflowLinkType.Disabled, Enumerable.Empty<WorkflowAdmin>()));
                return Task.CompletedTask;
            });
            return proposal;
        }

        [Fact]
        public async Task Duplicate_name_and_version_is_refused_by_the_unique_index()
        {
            await CreateProposalAsync(database, "Gamma", "2");

            var duplicate = Proposal.Factory.CreateFrom(NewProposal("Gamma", "2"));
            // Create only stages the row; the index violation surfaces when the scope saves its
            // changes.
            await Assert.ThrowsAsync<DbUpdateException>(() => database.InScopeAsync(p =>
            {
                p.GetRequiredService<IProposalRepository>().Create(duplicate);
                return Task.CompletedTask;
            }));

            // Another version of the same name is a new proposal.
            await CreateProposalAsync(database, "Gamma", "3");

            // Unversioned rows (templates) are unique by name among themselves only.
            await CreateTemplateAsync("Gamma");
            // The first Gamma template succeeded despite Gamma proposals existing; only the second
            // template collides.
            await Assert.ThrowsAsync<DbUpdateException>(() => CreateTemplateAsync("Gamma"));
        }

        /// <summary>
        /// Fresh id; the name also forms the description text.
        /// </summary>
        private Task CreateTemplateAsync(string name)
        {
            return database.InScopeAsync(p =>
            {
                p.GetRequiredService<IProposalTemplateRepository>().Create(
                    ProposalTemplate.Factory.Create(new EntityId(Guid.NewGuid()), new TemplateName(name), new StandardText("Template " + name)));
                return Task.CompletedTask;
            });
        }
    }
}
