/*
 * Carries an activation record as an identifier, a content string and an algorithm name, all as
 * settable properties.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Data.Licensing
{
    public sealed class ActivationSnapshot
    {
        // Full state

        public Guid Id { get; set; }

        public string Content { get; set; }

        public string Algorithm { get; set; }
    }
}
