/*
 * Exercises account handling and the unit of work against the shared database fixture. Each test
 * drives its steps through DomainHost.RunAsync, where every call gets a fresh service scope, and
 * then checks results through separate ReadAsync calls, so only what was actually saved is seen.
 * Role names and emails come from DomainHost.Unique because every test in the collection writes to
 * the same database during a run.
 */
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Services;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Services;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Xunit;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Jobs.Tests
{
    /// <summary>
    /// Joins the collection whose fixture is one shared DomainHost. The database is therefore
    /// dropped once for the whole collection, and xUnit does not run these tests in parallel with
    /// the other classes in it.
    /// </summary>
    [Collection(EstimatorDatabase.Name)]
    public class AccountAndPersistenceTests
    {
        private readonly DomainHost host;

        public AccountAndPersistenceTests(DomainHost host) => this.host = host;

        [Fact]
        public async Task The_unit_of_work_saves_what_a_call_and_its_handlers_changed()
        {
            var user = await host.CreateUserAsync();
            var proposal = await host.CreateProposalAsync(user);

            // The test never creates general info itself. Finding it in a later scope shows that
            // it was written and saved as part of the call that created the proposal.
            Assert.NotNull(await host.ReadAsync(user, services => services.GetService<IProposalGeneralInfoRepository>().FindByAsync(proposal)));
        }

        [Fact]
        public async Task Security_roles_are_created_renamed_copied_and_deleted()
        {
            var name = DomainHost.Unique("Role");
            // A null user runs the call with no user context, the same way CreateUserAsync sets up
            // its role.
            var role = await host.RunAsync(null, async (services, recorders) =>
            {
                var created = await services.GetService<ICreateSecurityRoleService>().CreateAsync(new StandardName(name), new StandardText("Role"));
                services.GetService<ISecurityRoleRepository>().Create(created);
                recorders.Add(created);
                return created.Id;
            });

            // Rename, update and copy share one scope, so the copy is made from the role as
            // already renamed, and both changes are saved by this one call.
            var copy = await host.RunAsync(null, async (services, recorders) =>
            {
                var repository = services.GetService<ISecurityRoleRepository>();
                var found = await repository.FindByAsync(role);
                await services.GetService<IRenameSecurityRoleService>().RenameAsync(found, new StandardName(name + " renamed"));
                repository.Update(found);
                var copied = await services.GetService<ICopySecurityRoleService>().CopyAsync(found, new StandardName(name + " copy"), new StandardText("Copy"));
                repository.Create(copied);
                recorders.Add(found);
                recorders.Add(copied);
                return copied.Id;
            });

            // The batch delete is given only the copy's id, and nothing is added to recorders in
            // this call.
            var deleted = await host.RunAsync(null, (services, recorders) =>
                services.GetService<IDeleteBatchSecurityRoleService>().DeleteAsync(new[] { copy }));

            // Assert.Single checks that exactly one entry succeeded and returns it, so its
            // aggregate id must be the copy's.
            Assert.Equal(copy, Assert.Single(deleted.Success).Aggregate.Id);
            Assert.Equal(name + " renamed", (await host.ReadAsync(null, services => services.GetService<ISecurityRoleRepository>().FindByAsync(role))).Name.Value);
            Assert.Null(await host.ReadAsync(null, services => services.GetService<ISecurityRoleRepository>().FindByAsync(copy)));
            // Creating a role under the renamed name must fail, which shows the duplicate check
            // sees the saved rename. The exception comes from CreateAsync itself, before any
            // repository call.
            await Assert.ThrowsAsync<DuplicatedSecurityRoleException>(() => host.RunAsync(null, (services, recorders) =>
                services.GetService<ICreateSecurityRoleService>().CreateAsync(new StandardName(name + " renamed"), new StandardText("Role"))));
        }

        [Fact]
        public async Task A_user_changes_email_and_another_user_may_not_take_it()
        {
            var user = await host.CreateUserAsync();
            var email = new EmailAddress(DomainHost.Unique("changed").Replace(" ", ".") + "@example.com");

            await host.RunAsync(user, async (services, recorders) =>
            {
                // The user is loaded, changed and updated within the one scope that saves it,
                // running under that same user's context.
                var found = await services.GetService<IUserRepository>().FindByIdAsync(user);
                await services.GetService<IChangeUserEmailService>().ChangeUserEmailAsync(found, email);
                services.GetService<IUserRepository>().Update(found);
                recorders.Add(found);
            });

            // Looking up the new email must return the original user's id.
            Assert.Equal(user, (await host.ReadAsync(user, services => services.GetService<IUserRepository>().FindByEmailAsync(email))).Id);
            // Reusing the first user's role keeps the role argument valid, so the expected failure
            // can only come from the duplicated email.
            var role = (await host.ReadAsync(user, services => services.GetService<IUserRepository>().FindByIdAsync(user))).SecurityRoleId;
            await Assert.ThrowsAsync<DuplicatedEmailException>(() => host.RunAsync(null, (services, recorders) =>
                services.GetService<ICreateBELROTIXUserService>().CreateAsync(email, new StandardName(DomainHost.Unique("Other")), Password.Create("Secret#2026"), role, false)));
        }
    }
}
