using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <summary>
    /// Servicio de negocio para actualizar el periodo de una <see cref="Model.Task"/>
    /// </summary>
    public interface IUpdateTaskPeriodService
    {
        /// <summary>
        /// Actualiza el periodo de <paramref name="task"/>
        /// </summary>        
        Task UpdateTaskPeriodAsync(Model.Task task, Period period, Proposal proposal);
    }
}
