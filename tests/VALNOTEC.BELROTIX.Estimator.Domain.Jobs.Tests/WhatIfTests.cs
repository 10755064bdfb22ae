/*
 * Checks that a flex shift of a proposal by one month moves both the proposal's period and its one
 * task. The shift runs in a single host unit that saves the proposal and the shifted tasks,
 * records their events and returns the shift result for the asserts outside. The proposal is then
 * read again to confirm its new start was stored.
 */
using System;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Services;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using Xunit;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Jobs.Tests
{
    [Collection(EstimatorDatabase.Name)]
    public class WhatIfTests
    {
        private readonly DomainHost host;

        public WhatIfTests(DomainHost host) => this.host = host;

        [Fact]
        public async Task Shifting_a_proposal_a_month_later_moves_its_tasks_with_it()
        {
            var user = await host.CreateUserAsync();
            var proposal = await host.CreateProposalAsync(user);
            var pbs = await host.CreatePBSAsync(user, proposal);
            var task = await host.CreateTaskAsync(user, proposal, pbs);
            await host.SyncLibrariesAsync(user, proposal);

            var result = await host.RunAsync(user, async (services, recorders) =>
            {
                var found = await DomainHost.FindProposalAsync(services, proposal);
                // FlexShiftParameters gets a permission callback that returns true for any feature
                // and permission, so no permission check can stop the shift.
                var shifted = await services.GetService<IFlexShiftService>().FlexShiftAsync(found,
                    new FlexShiftParameters(null, (feature, permission) => true, 1, 1, new ProposalResourceDecimalPrecision(2)));
                // The found proposal is saved with Update and the final read shows its start
                // moved, so the shift changes this instance.
                services.GetService<IProposalRepository>().Update(found);
                await services.GetService<ITaskRepository>().UpdateBatchAsync(shifted.Tasks.Select(t => t.Task));
                recorders.Add(found);
                recorders.AddRange(shifted.Tasks.Select(t => t.Task));
                return shifted;
            });

            // HasErrors is checked before the dates, so a failed shift is reported as one rather
            // than as a wrong date.
            Assert.False(result.HasErrors);
            var shiftedTask = Assert.Single(result.Tasks);
            // After the shift the task is expected to start on 1 March 2027, and the stored
            // proposal on 1 February 2027.
            Assert.Equal(new DateTime(2027, 3, 1), shiftedTask.Period.StartDate);
            var read = await host.ReadAsync(user, services => DomainHost.FindProposalAsync(services, proposal));
            Assert.Equal(new DateTime(2027, 2, 1), read.Period.StartDate);
        }
    }
}
