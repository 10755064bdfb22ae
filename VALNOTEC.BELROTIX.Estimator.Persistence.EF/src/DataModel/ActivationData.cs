/*
 * Keeps one activation record as a raw byte array under its Guid.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class ActivationData
    {
        public Guid Id { get; set; }
        public byte[] Content { get; set; }
    }
}
