/*
 * Holds the outcome of a whole import run: an id, an event recorder, and three package collections
 * for packages that succeeded, succeeded with exceptions, or failed. The constructor creates all
 * four objects, so none of them starts as null.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Model
{
    public sealed class ImportResult
    {
        public ImportResult()
        {
            Recorder = new EventRecorder();
            Succeeded = new PackageCollection();
            WithExceptions = new PackageCollection();
            Failed = new PackageCollection();
        }
        
        public Guid Id { get; set; }
        
        public EventRecorder Recorder { get; private set; }

        public PackageCollection Succeeded { get; private set; }

        public PackageCollection WithExceptions { get; private set; }

        public PackageCollection Failed { get; private set; }


    }
}
