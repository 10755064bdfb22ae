using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <summary>
    /// Servicio de negocio para actualizar los valores de <see cref="Model.Task.Duration"/>
    /// </summary>
    public interface IUpdateTaskDurationService
    {
        /// <summary>
        /// Actualiza el valor de <see cref="Model.Task.Duration"/>
        /// </summary>
        /// <param name="offset">Desplazamiento</param>
        /// <param name="value">Valor</param>
        Task UpdateTaskDurationAsync(Model.Task task, DurationOffset offset, DurationValue value);
    }
}
