using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data
{
    using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;

    /// <summary>
    /// Attribute pour mapper le type d'évènement à l'enum.
    /// </summary>
    public class EventTypeAttribute : Attribute
    {
        /// <summary>
        /// Binds the decorated class to one EventType value, given at construction because
        /// attribute arguments must be constants.
        /// </summary>
        public EventTypeAttribute(EventType type)
        {
            // Set only here; the private setter keeps the mapping fixed once read through
            // reflection.
            Type = type;
        }

        /// <summary>
        /// Type de l'évènement.
        /// </summary>
        public EventType Type { get; private set; }
    }
}
