/*
 * Decides, per aggregate, whether a user may begin editing it, based on associated-user
 * verifications fetched from the repository in one batch. Each input aggregate gets exactly one
 * result, in input order. Ending an edit is not supported.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.EditManager.AssociatedUsers
{
    public sealed class WorkflowAssociatedUserEditStrategy : IEditStrategy
    {
        private readonly System.IServiceProvider provider;

        public WorkflowAssociatedUserEditStrategy(System.IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<IEnumerable<IBeginEditResult>> BeginEdit(EntityId userId, params AggregateRoot[] aggregates)
        {
            var results = new List<IBeginEditResult>();

            // A single repository call covers all aggregates, avoiding one query per aggregate.
            var verifications = await provider.GetService<IWorkflowAssociatedUserEditManagerRepository>().IsAssociatedUserAsync(userId, aggregates);

            foreach (var aggregate in aggregates)
            {
                // A verification may be absent for an aggregate, in which case the lookup result
                // is passed to CanEdit as null.
                var verification = verifications.GetVerification(aggregate);

                if (CanEdit(aggregate, verification))
                {
                    results.Add(new WorkflowAssociatedUserBeginEditResult(aggregate, true));
                }
                else
                {
                    results.Add(new WorkflowAssociatedUserBeginEditResult(aggregate, false));
                }
            }

            return results;
        }

        private bool CanEdit(AggregateRoot target, AssociatedUserVerification validation)
        {
            if (target == null) { throw new ArgumentNullException(nameof(target)); }
            // No verification means no association rule applies, so the edit is allowed.
            if (validation == null) { return true; }
            // Compared by reference; a verification for a different aggregate object indicates a
            // mismatched lookup and fails loudly instead of granting or denying.
            if (validation.Target != target) { throw new InvalidOperationException("Invalid validation match"); }

            return validation.IsAssociated;
        }

        public Task EndEdit(params AggregateRoot[] aggregates)
        {
            // Callers must not invoke EndEdit on this strategy; it always throws.
            throw new NotSupportedException();
        }
    }
}
