/*
 * Pairs a task SOW id with raw bytes, passing both straight to ContentBase and adding nothing
 * else.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public class TaskSOWContent : ContentBase
    {
        public TaskSOWContent(EntityId taskSOWId, byte[] content) 
            : base(taskSOWId, content)
        { }
    }
}
