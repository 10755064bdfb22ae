using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.EditManager
{
    /// <summary>
    /// Raised for one aggregate whose edit was refused; Id names the aggregate and the message
    /// comes from GetMessage.
    /// </summary>
    public abstract class EditException : Exception
    {
        protected EditException()
        {
        }

        public abstract EntityId Id { get; }

        public override string Message => GetMessage();

        protected abstract string GetMessage();
    }
}
