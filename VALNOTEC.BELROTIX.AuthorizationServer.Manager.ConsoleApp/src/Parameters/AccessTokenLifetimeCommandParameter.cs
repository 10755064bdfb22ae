/*
 * Defines the option for the access token lifetime, given in minutes. Its default is the stored
 * value from the context, and a value is always required. Any non-empty value must be a whole
 * number greater than zero. The value is stored as the original string.
 */
using System;
using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Manager.ConsoleApp.Parameters
{
    public sealed class AccessTokenLifetimeCommandParameter : CommandParameter
    {
        public static readonly string Name = "AccessTokenLifetime";

        public AccessTokenLifetimeCommandParameter() : base(Name, "Access Token Lifetime in Minutes", "The BELROTIX FLEX Authorization Access Token Lifetime in minutes (Required).", "-l|--lifetime <minutes>") { }

        protected override void OnBeforeAssignParameterValue(ICommandContext context, string value)
        {
            // An empty value passes this check. The EnsureHasValue call in AssignParameterCore
            // still applies to it.
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            var minutes = 0;
            // For example, "30" passes, while "0", "-5" and "abc" throw.
            if (!Int32.TryParse(value, out minutes) || minutes <= 0)
            {
                throw new ArgumentException("Invalid lifetime number.");
            }
        }

        protected override string GetDefaultValueCore(ICommandContext context)
        {
            return context.GetContextData<string>(Name);
        }

        protected override void AssignParameterCore(ICommandContext context, string value)
        {
            ValidationHelpers.EnsureHasValue(value, Name);
            context.SetContextData(Name, value);
        }
    }
}
