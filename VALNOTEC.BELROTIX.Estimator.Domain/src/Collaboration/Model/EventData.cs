using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model
{
    /// <summary>
    /// Base for the payloads stored with feed events. Version is written with the payload and is
    /// the number the stored-data upgrades are checked against; payloads whose shape has changed
    /// override GetCurrentVersion.
    /// </summary>
    public abstract class EventData : IEventData
    {
        public abstract EventType Type { get; }

        public abstract bool IsInternal { get; }

        public int Version => GetCurrentVersion();

        public virtual int GetCurrentVersion() => 1;
    }
}
