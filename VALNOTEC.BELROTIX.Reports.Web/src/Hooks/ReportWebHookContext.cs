/*
 * Per-request state passed to a hook: the service provider for resolving dependencies, and a
 * string-keyed parameter bag holding the request fields and the hook's result.
 */
using System;
using System.Collections.Generic;
using DevExpress.XtraReports.Web.Native.ClientControls;
using DevExpress.XtraReports.Web.WebDocumentViewer.Native.DataContracts;
using Microsoft.Extensions.DependencyInjection;

namespace VALNOTEC.BELROTIX.Reports.Web.Hooks
{
    public class ReportWebHookContext
    {
        readonly IDictionary<string, object> parameters;
        readonly IServiceProvider serviceProvider;

        public ReportWebHookContext(IServiceProvider serviceProvider)
        {
            parameters = new Dictionary<string, object>();
            this.serviceProvider = serviceProvider;
            
        }
        
        public void Success(){}

        /// <summary>
        /// Throws when the requested service is not registered.
        /// </summary>
        public TService GetService<TService>() => serviceProvider.GetRequiredService<TService>();

        public string SerializedRequest { get; }

        public IDictionary<string, object> Parameters => parameters;

        /// <summary>
        /// Every existing value becomes the string "true", so copied request fields lose their
        /// values.
        /// </summary>
        public void Handled()
        {
            foreach (var parameter in parameters)
            {
                parameters[parameter.Key] = "true";
            }
        }

        public void Handled(HttpActionResultBase result)
        {
            Handled();
            // Stored after Handled() so the result itself is not turned into "true"; the key is
            // "result".
            parameters[nameof(result)] = result;
        }
    }
}
