/*
 * Base classes for hooks. The untyped base takes type and action from its key and refuses contexts
 * for another action before calling ProcessCore. The generic base additionally deserializes the
 * serialized request JSON into TRequest with Newtonsoft.Json.
 */
using System;
using System.Threading.Tasks;
using DevExpress.XtraReports.Web.WebDocumentViewer.Native.DataContracts;
using Newtonsoft.Json;

namespace VALNOTEC.BELROTIX.Reports.Web.Hooks
{
    public abstract class ReportWebHookBase<TRequest> : ReportWebHookBase
    {
        protected ReportWebHookBase(ReportWebHookKey key) : base(key)
        {
        }

        protected override Task ProcessCore(ReportWebHookContext context)
        {
            // The request is deserialized on every call, and the typed overload receives the
            // resulting object.
            var typedValue = JsonConvert.DeserializeObject<TRequest>(context.SerializedRequest);
            return ProcessCore(context, typedValue);
        }

        protected abstract Task ProcessCore(ReportWebHookContext context, TRequest request);
    }

    public abstract class ReportWebHookBase : IReportWebHook
    {
        protected ReportWebHookBase(ReportWebHookKey key)
        {
            Type = key.Type;
            ActionName = key.ActionName;
        }

        public ReportWebHookType Type { get; }
        
        public string ActionName { get; }

        public Task Process(ReportWebHookContext context)
        {
            // A hook built for "startBuild" that is given a context whose action name is
            // "openReport" throws an ArgumentException.
            if ( this.ActionName != context.GetActionName()) {
                throw new ArgumentException($"Hook {GetType().Name} doesn't have support of {context.GetActionName()}");
            }

            return ProcessCore(context);
        }

        protected abstract Task ProcessCore(ReportWebHookContext context);
    }
}
