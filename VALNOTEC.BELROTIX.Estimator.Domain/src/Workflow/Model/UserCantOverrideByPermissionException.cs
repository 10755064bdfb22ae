/*
 * Exception for an override refused by role permissions. It carries the number of items involved
 * so the message can use the plural.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model
{
    public sealed class UserCantOverrideByPermissionException : EstimatorException
    {
        public UserCantOverrideByPermissionException(int count)
        {
            Count = count;
        }

        public int Count { get; }

        protected override string GetMessage()
        {
            // The plural is used only when Count is above one: a Count of 2 gives "items", while 0
            // or 1 give "item".
            string quantifier = Count > 1 ? "items" : "item";

            return $"Unable to override the {quantifier}. Check your role's permissions and try again.";
        }
    }
}
