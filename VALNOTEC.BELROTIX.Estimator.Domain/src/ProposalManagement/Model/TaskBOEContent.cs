/*
 * Pairs a task BOE id with raw bytes, passing both straight to ContentBase and adding nothing
 * else.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public class TaskBOEContent : ContentBase
    {
        public TaskBOEContent(EntityId taskBOEId, byte[] content) 
            : base(taskBOEId, content)
        { }
    }
}
