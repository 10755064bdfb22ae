/*
 * Starts an edit of the given kind on any number of aggregates, passed as params, and returns an
 * EditResponseCollection.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.EditManager
{
    public interface IEditManager
    {
        Task<EditResponseCollection> BeginEditAsync(EditAction action, params AggregateRoot[] aggregates);
    }
}
