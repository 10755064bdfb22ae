using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <summary>
    /// Sets task custom field values.
    /// </summary>
    public interface ISetTaskCustomFieldValueService
    {
        /// <summary>
        /// Añade o modifica un valor en el campo personalizado de las tareas de <paramref name="task"/>
        /// </summary>
        Task SetCustomFieldValueAsync(Model.Task task, EntityId taskCustomField, string value);
    }
}
