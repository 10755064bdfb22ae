/*
 * Maps hook type and action name to a single hook instance. The map is filled once in the
 * constructor by scanning this assembly for concrete classes implementing IReportWebHook. Because
 * the store is registered as a singleton, those instances are shared by all requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using DevExpress.DataAccess.Native.Web;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace VALNOTEC.BELROTIX.Reports.Web.Hooks
{
    public class DefaultReportWebHookStore : IReportWebHookStore
    {
        readonly IDictionary<ReportWebHookKey, IReportWebHook> mapping;

        public DefaultReportWebHookStore()
        {
            mapping = new Dictionary<ReportWebHookKey, IReportWebHook>();
            LoadFromAssembly(typeof(DefaultReportWebHookStore).Assembly);
        }

        public IReportWebHook GetHook(ReportWebHookType type, string actionName)
        {
            var key = new ReportWebHookKey(type, actionName);
            // Unknown pairs return null, which the hook service turns into an exception.
            mapping.TryGetValue(key, out var hook);

            return hook;
        }

        void LoadFromAssembly(System.Reflection.Assembly assembly)
        {
            var reflectedTypes = assembly.GetTypes();
            foreach (var reflectedType in reflectedTypes)
            {
                // GetInterfaces includes inherited interfaces, so classes deriving from
                // ReportWebHookBase qualify.
                if (!reflectedType.IsClass || reflectedType.IsAbstract || !reflectedType.GetInterfaces().Contains(typeof(IReportWebHook)))
                {
                    continue;
                }

                var attribute = reflectedType.GetCustomAttributes(typeof(ReportWebHookInfoAttribute), false).FirstOrDefault();
                // A hook class without the attribute stops the whole scan with an
                // ArgumentException.
                if(attribute == null)
                {
                    throw new ArgumentException($"Class {reflectedType.Name} was decorated by attribute {nameof(ReportWebHookInfoAttribute)}");
                }
                if(!(attribute is ReportWebHookInfoAttribute reportWebHookAttribute))
                {
                    continue;
                }

                var key = new ReportWebHookKey(reportWebHookAttribute.Type, reportWebHookAttribute.ActionName);
                // Each hook type needs a public constructor taking a ReportWebHookKey.
                var instance = Activator.CreateInstance(reflectedType, key);
                // If two classes share a key, the one scanned later replaces the earlier one.
                mapping[key] = (IReportWebHook)instance;
            }
        }
    }
}
