/*
 * Runs one web hook request and always hands back the context, never an exception. The context
 * takes the decoded "arg" value. The "actionKey" value is required and selects the hook from the
 * store. Any exception, including a missing action key, is recorded on the context as a handled
 * failure and logged. If no hook matches, the context comes back still Open, so its GetResult
 * gives null.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Specialized;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Reports.Web.Hooks
{
    /// <summary>
    /// Thrown by ProcessHook when the request has no usable "actionKey", and then caught there and
    /// turned into a failed context.
    /// </summary>
    public class ReportWebHookActionNameNotFound : ReportException
    {
        public ReportWebHookActionNameNotFound() : base(ReportErrorCode.GenericException, ReportErrorSource.Web, "Action name not present.")
        {
        }
    }

    public class DefaulReportWebHookService : IReportWebHookService
    {
        private readonly IReportWebHookStore hookStore;
        private readonly IServiceProvider serviceProvider;
        private readonly ILogger<DefaulReportWebHookService> logger;

        public DefaulReportWebHookService(IReportWebHookStore hookStore, IServiceProvider serviceProvider, ILoggerFactory loggerFactory)
        {
            this.hookStore = hookStore;
            this.serviceProvider = serviceProvider;
            this.logger = loggerFactory.CreateLogger<DefaulReportWebHookService>();
        }

        public async Task<ReportWebHookContext> ProcessHook(ReportWebHookType type, NameValueCollection request)
        {
            var context = new ReportWebHookContext(serviceProvider);
            try
            {
                var serializedArg = request.GetReportRequest();
                context.SetRequest(serializedArg);

                var actionKey = request["actionKey"];
                // HasValue decides whether the key is usable, and an unusable key ends up as a
                // handled failure in the catch block below.
                if (!actionKey.HasValue())
                {
                    throw new ReportWebHookActionNameNotFound();
                }
                var webHook = hookStore.GetHook(type, actionKey);
                if (webHook != null)
                {
                    await webHook.Process(context);
                }
                return context;
            }
            catch (Exception exception)
            {
                // Handled(exception) marks the context as Fail and then Handled, so GetResult
                // turns this exception into a 400 JSON response.
                context.Handled(exception);
                logger.LogReportException(exception);
                return context;
            }
        }
    }
}
