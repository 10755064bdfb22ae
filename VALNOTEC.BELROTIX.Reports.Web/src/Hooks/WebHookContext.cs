/*
 * Holds the hook key and the state of one hook call. A context starts Open. Success or Fail sets
 * its outcome, and Handled adds the Handled flag. Handled is refused while the context is Open, or
 * when it is Success with no result. GetResult returns something only once Handled is set: the
 * stored result after success, or a 400 JSON response built from the exception after failure.
 */
using System;
using DevExpress.XtraReports.Web.Native.ClientControls;
using Microsoft.Extensions.DependencyInjection;

namespace VALNOTEC.BELROTIX.Reports.Web.Hooks
{
    public class ReportWebHookKey : IEquatable<ReportWebHookKey>
    {
        public ReportWebHookKey(ReportWebHookType type, string actionName)
        {
            Type = type;
            // Any actionName that IsPresent rejects causes an ArgumentNullException, not only
            // null.
            if (!actionName.IsPresent())
            {
                throw new ArgumentNullException(nameof(actionName));
            }
            ActionName = actionName;
        }

        public ReportWebHookType Type { get; }

        public string ActionName { get; }

        public override string ToString()
        {
            return Type + ": " + ActionName;
        }

        #region Comparison

        public override bool Equals(object obj)
        {
            return Equals(obj as ReportWebHookKey);
        }

        public bool Equals(ReportWebHookKey other)
        {
            // Keys are equal when they have the same Type and IsMatch accepts the action names.
            return other != null && other.Type == Type && other.ActionName.IsMatch(ActionName);
        }

        public override int GetHashCode()
        {
            return HashHelper.Combine(Type.GetHashCode(), ActionName.GetHashCode());
        }

        #endregion
    }

    public class ReportWebHookContextInvalidStatusException : ReportException
    {
        public ReportWebHookContextInvalidStatusException() : this("Invalid Report Web Hook Status.")
        {
        }

        public ReportWebHookContextInvalidStatusException(string message) : base(ReportErrorCode.GenericException, ReportErrorSource.Web, message)
        {
        }
    }

    public class ReportWebHookContext
    {
        private readonly IServiceProvider serviceProvider;
        private HttpActionResultBase result;

        public ReportWebHookContext(IServiceProvider serviceProvider)
        {
            Status = ReportWebHookStatus.Open;
            result = null;
            Exception = null;
            this.serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
        }

        public void SetRequest(string serializedRequest)
        {
            SerializedRequest = serializedRequest;
        }

        public string SerializedRequest { get; private set; }

        public T GetReportRequest<T>()
        {
            if (SerializedRequest == null)
            {
                // With no request set, this returns default(T) and does not call
                // ActionHelper.Read.
                return default;
            }
            return ActionHelper.Read<T>(SerializedRequest);
        }

        public HttpActionResultBase GetResult()
        {
            // Nothing is returned unless Handled is set. For example, a context marked Success but
            // never Handled gives null.
            if (Status.IsHandled())
            {
                if (Status.IsFail())
                {
                    // A handled failure becomes a BadRequest JSON response built by the
                    // CreateResult extension.
                    return Exception.CreateResult();
                }
                if (Status.IsSuccess())
                {
                    return result;
                }
            }
            return null;
        }

        public T GetService<T>()
        {
            // GetRequiredService throws when T is not registered, so an unregistered service fails
            // right here.
            return serviceProvider.GetRequiredService<T>();
        }

        public ReportWebHookStatus Status { get; private set; }

        public Exception Exception { get; private set; }

        public bool HasResult()
        {
            return result != null;
        }

        public void Success()
        {
            // Status is assigned, not combined, so this clears any Handled flag that was set
            // before.
            Status = ReportWebHookStatus.Success;
        }

        public void Fail(Exception exception)
        {
            Status = ReportWebHookStatus.Fail;
            Exception = exception;
            // A failure drops any stored result, so HasResult is false afterwards.
            result = null;
        }

        public void Handled(Exception exception)
        {
            // Fail runs first so the status is no longer Open, which lets Handled() pass its
            // checks.
            Fail(exception);
            Handled();
        }

        public void Handled(HttpActionResultBase result)
        {
            // A null result is ignored and the status stays as it was.
            if (result == null)
            {
                return;
            }
            this.result = result;
            Success();
            Handled();
        }

        public void Handled()
        {
            // The checks compare exact values. A context already at Success|Handled passes, and
            // adding the flag again changes nothing.
            if (Status == ReportWebHookStatus.Open)
            {
                throw new ReportWebHookContextInvalidStatusException("Cannot set handled unless it is Success or Fail.");
            }
            if (Status == ReportWebHookStatus.Success && !HasResult())
            {
                throw new ReportWebHookContextInvalidStatusException("Cannot set handled if Success and no result.");
            }
            Status |= ReportWebHookStatus.Handled;
        }
    }
}
