using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions
{
    public abstract class EntityMismatchException : EstimatorException
    {
        /// <summary>
        /// Create a new instance of comparison between entities (Object equality)
        /// </summary>
        /// <param name="expected">Target equality entity values</param>
        /// <param name="recevied">Source equality values</param>
        public EntityMismatchException(EntityId expected, EntityId recevied) : base()
        {
            if (expected == null) throw new ArgumentNullException(nameof(expected));
            if (recevied == null) throw new ArgumentNullException(nameof(recevied));
            Expected = expected;
            Received = recevied;
        }

        /// <summary>
        /// Entity identifier
        /// </summary>
        public EntityId Expected { get; private set; }
        /// <summary>
        /// Entity identifier to compare
        /// </summary>
        public EntityId Received { get; private set; }
    }
}
