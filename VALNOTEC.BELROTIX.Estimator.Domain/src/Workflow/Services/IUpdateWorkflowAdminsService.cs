/*
 * Declares an asynchronous contract for updating the admin users of a workflow, identified by
 * entity ids.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Services
{
    public interface IUpdateWorkflowAdminsService
    {
        /// <summary>
        /// Model.Workflow is qualified because, inside this namespace, a bare Workflow would
        /// resolve to the enclosing namespace.
        /// </summary>
        Task UpdateAsync(Model.Workflow workflow, IEnumerable<EntityId> adminUsers);
    }
}
