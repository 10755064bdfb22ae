/*
 * Base types for web hooks. A hook's identity is its ReportWebHookKey, and Process hands over to
 * ProcessCore. The generic base reads a typed request from the context before calling the
 * two-argument ProcessCore. The attribute declares the hook type and action name that
 * DefaultReportWebHookStore reads through GetHookInfo. The status helpers test flags with a
 * bitwise AND.
 */
using DevExpress.XtraReports.Web.Native.ClientControls;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Reports.Web.Hooks
{
    public abstract class ReportWebHookBase : IReportWebHook, IEquatable<ReportWebHookBase>
    {
        private ReportWebHookKey key;

        public ReportWebHookBase(ReportWebHookKey key)
        {
            // A null key is rejected, so Type, ActionName, Equals and GetHashCode can use key
            // without checking it.
            this.key = key ?? throw new ArgumentNullException(nameof(key));
        }

        public ReportWebHookType Type => key.Type;

        public string ActionName => key.ActionName;

        public async Task Process(ReportWebHookContext context)
        {
            await ProcessCore(context);
        }

        protected abstract Task ProcessCore(ReportWebHookContext context);

        public override string ToString()
        {
            return Type + ": " + ActionName;
        }

        #region Comparison
        public override bool Equals(object obj)
        {
            return Equals(obj as ReportWebHookBase);
        }

        /// <summary>
        /// Two hooks are equal when their keys are equal, whatever their concrete classes are.
        /// </summary>
        public bool Equals(ReportWebHookBase other)
        {
            return other != null && other.key.Equals(key);
        }

        public override int GetHashCode()
        {
            return key.GetHashCode();
        }
        #endregion
    }

    public abstract class ReportWebHookBase<TRequest> : ReportWebHookBase
    {
        public ReportWebHookBase(ReportWebHookKey key) : base(key)
        {

        }

        /// <summary>
        /// This override is sealed, so subclasses implement only the typed overload. The request is
        /// default, which is null for reference types, when the context has no serialized request.
        /// </summary>
        protected sealed override async Task ProcessCore(ReportWebHookContext context)
        {
            var request = context.GetReportRequest<TRequest>();
            await ProcessCore(context, request);
        }

        protected abstract Task ProcessCore(ReportWebHookContext context, TRequest request);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ReportWebHookInfoAttribute : Attribute
    {
        public ReportWebHookInfoAttribute(ReportWebHookType type, string actionName)
        {
            Type = type;
            ActionName = actionName;
        }

        public ReportWebHookType Type { get; }

        public string ActionName { get; }
    }

    public static class Extensions
    {
        public static ReportWebHookInfoAttribute GetHookInfo(this Type type)
        {
            // The inherit argument is true, so a hook subclass also picks up the attribute from a
            // base class that has it.
            var attributes = type.GetCustomAttributes(typeof(ReportWebHookInfoAttribute), true);
            if (attributes.Length == 0)
            {
                return null;
            }
            // AllowMultiple keeps its default of false, so a type has at most one of these
            // attributes and the first element is that one.
            return (ReportWebHookInfoAttribute)attributes[0];
        }

        public static bool IsSuccess(this ReportWebHookStatus status)
        {
            return status.HasStatus(ReportWebHookStatus.Success);
        }

        public static bool IsFail(this ReportWebHookStatus status)
        {
            return status.HasStatus(ReportWebHookStatus.Fail);
        }

        public static bool IsHandled(this ReportWebHookStatus status)
        {
            return status.HasStatus(ReportWebHookStatus.Handled);
        }

        public static bool HasStatus(this ReportWebHookStatus status, ReportWebHookStatus target)
        {
            // Every flag in target must be set. For example, with status Fail|Handled,
            // HasStatus(Handled) computes (Fail|Handled) & Handled, which equals Handled, so it
            // returns true. HasStatus(Success) returns false.
            return (status & target) == target;
        }
    }
}
