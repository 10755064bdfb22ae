/*
 * Exception carrying the id of an activity feed that could not be found. The constructor refuses a
 * null id, and GetMessage builds text such as Activity Feed '42' not found from Id.Value.
 */
using System;

using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model
{

    public sealed class ActivityFeedNotFoundException : EstimatorException
    {
        public EntityId Id { get; private set; }


        public ActivityFeedNotFoundException(EntityId id)
        {
            if (id == null)
            {
                throw new ArgumentNullException("id");
            }
            Id = id;
        }


        protected override string GetMessage()
        {
            return "Activity Feed '" + Id.Value + "' not found";
        }
    }
}
