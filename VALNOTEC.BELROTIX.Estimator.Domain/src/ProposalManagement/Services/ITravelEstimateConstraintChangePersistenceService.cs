using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <summary>    
    /// Servicio para la notificación de cambios de tipo de restricción en estimaciones de viajes
    /// </summary>
    public interface ITravelEstimateConstraintChangePersistenceService
    {
        /// <summary>
        /// params allows one travel estimate, several, or none to be passed.
        /// </summary>
        Task PersistAsync(params TravelEstimate[] travelEstimates);
    }
}
