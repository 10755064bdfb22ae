using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;

namespace VALNOTEC.BELROTIX.AuthorizationServer.UnathorizePageForIIS.Configuration
{
    /// <summary>
    /// Shows a view, instead of the host's empty page, when a page request ends unauthorized
    /// (status 401), as the Windows sign-in does for a user the host rejects.
    /// </summary>
    public static class UnathorizePageForIISExtensions
    {
        public static IServiceCollection AddUnathorizePageForIIS(this IServiceCollection services, string viewName, object model)
        {
            return services.AddTransient<IStartupFilter>(s => new UnathorizePageStartupFilter(viewName, model));
        }

        private sealed class UnathorizePageStartupFilter : IStartupFilter
        {
            private readonly string viewName;
            private readonly object model;

            public UnathorizePageStartupFilter(string viewName, object model)
            {
                this.viewName = viewName;
                this.model = model;
            }

            public Action<IApplicationBuilder> Configure(Action<IApplicationBuilder> next)
            {
                return app =>
                {
                    app.Use(async (context, nextMiddleware) =>
                    {
                        await nextMiddleware();

                        if (context.Response.StatusCode == StatusCodes.Status401Unauthorized &&
                            !context.Response.HasStarted &&
                            HttpMethods.IsGet(context.Request.Method) &&
                            context.Request.Headers["Accept"].ToString().Contains("text/html"))
                        {
                            var actionContext = new ActionContext(context, context.GetRouteData() ?? new RouteData(), new ActionDescriptor());
                            var result = new ViewResult
                            {
                                ViewName = viewName,
                                StatusCode = StatusCodes.Status401Unauthorized,
                                ViewData = new ViewDataDictionary(new EmptyModelMetadataProvider(), new ModelStateDictionary()) { Model = model }
                            };
                            await result.ExecuteResultAsync(actionContext);
                        }
                    });
                    next(app);
                };
            }
        }
    }
}
