/*
 * Declares an asynchronous contract for updating a workflow step's name, description, due date and
 * auto-lock flag in one call.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Services
{
    public interface IUpdateWorkflowStepService
    {
        /// <summary>
        /// The due date is nullable, so a caller may pass no date while still supplying the other
        /// four values.
        /// </summary>
        Task UpdateAsync(WorkflowStep step, StandardName name, StandardText description, DateTime? dueDate, bool autoLock);
    }
}
