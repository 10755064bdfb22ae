using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Events
{
    public abstract class DomainEvent
    {
        public DomainEvent()
        {
            Timestamp = Timestamp.GetTimestamp();
        }

        /// <summary>
        /// Current time stamp reference for the event
        /// </summary>
        public Timestamp Timestamp { get; protected set; }
    }
}
