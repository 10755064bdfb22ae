using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <summary>
    /// Servicio de negocio que se usará al eliminar los travels de un recurso
    /// </summary>
    public interface IRemoveTravelExpenseResourceService
    {
        #region Methods  

        /// <summary>
        /// Removes the resource from the expense identified within the travel. Unlike most removal
        /// services here, it has no Async suffix.
        /// </summary>
        Task Remove(Travel travel, EntityId expense);

        #endregion 
    }
}
