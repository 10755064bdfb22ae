/*
 * Declares an asynchronous contract for setting the link type of a workflow.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Workflow;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Services
{
    public interface IUpdateWorkflowLinTypeService
    {
        /// <summary>
        /// Takes the workflow and the new link type as a single value; the returned task completes
        /// when the update finishes.
        /// </summary>
        Task UpdateAsync(Model.Workflow workflow, WorkflowLinkType linkType);
    }
}
