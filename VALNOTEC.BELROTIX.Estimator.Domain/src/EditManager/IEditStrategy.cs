/*
 * Begins an edit for a user id given explicitly on one or more aggregates, returning one
 * IBeginEditResult per outcome.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.EditManager
{
    public interface IEditStrategy
    {
        Task<IEnumerable<IBeginEditResult>> BeginEdit(EntityId userId, params AggregateRoot[] aggregates);
    }
}
