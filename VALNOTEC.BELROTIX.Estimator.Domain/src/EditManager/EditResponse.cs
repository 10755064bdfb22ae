using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;

namespace VALNOTEC.BELROTIX.Estimator.Domain.EditManager
{
    /// <summary>
    /// The answer to a begin-edit for one aggregate.
    /// </summary>
    public sealed class EditResponse
    {
        public EditResponse(IBeginEditResult result)
        {
            Result = result ?? throw new ArgumentNullException(nameof(result));
        }

        public IBeginEditResult Result { get; }

        public AggregateRoot Target => Result.Target;

        public bool Succeeded => Result.Succeeded;
    }
}
