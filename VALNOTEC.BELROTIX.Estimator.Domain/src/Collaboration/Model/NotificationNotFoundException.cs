/*
 * Signals that no notification exists for a given id, with the message built from that id.
 */
using System;

using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model
{
    public sealed class NotificationNotFoundException : EstimatorException
    {
        public NotificationNotFoundException(EntityId id) 
        : base(null)
        {
            if (id == null) throw new ArgumentNullException("id");

            Id = id;
        }

        public EntityId Id { get; private set; }

        /// <summary>
        /// The base receives null and the text comes from this override, so an Id.Value of 42 gives
        /// "Notification '42' not found".
        /// </summary>
        protected override string GetMessage() => $"Notification '{Id.Value}' not found";
    }
}
