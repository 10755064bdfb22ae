/*
 * Finds web hook classes by reflection when the store is constructed, and keeps one instance of
 * each, keyed by hook type and action name. It scans the assembly that declares IReportWebHook and
 * the assembly given by the provider. Only non-abstract types that implement the interface and
 * carry a ReportWebHookInfoAttribute are created. GetHook then reads the dictionary only, and
 * returns null when nothing is registered for the key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace VALNOTEC.BELROTIX.Reports.Web.Hooks
{
    public class DefaultReportWebHookStore : IReportWebHookStore
    {
        private readonly Dictionary<ReportWebHookKey, IReportWebHook> items = new Dictionary<ReportWebHookKey, IReportWebHook>();

        public DefaultReportWebHookStore(ITargetAssemblyProvider assemblyProvider)
        {
            LoadHooks(assemblyProvider);
        }

        private void LoadHooks(ITargetAssemblyProvider assemblyProvider)
        {
            var types = GetHookTypes(assemblyProvider);
            foreach (var type in types)
            {
                var info = type.GetHookInfo();
                if (info != null)
                {
                    var key = new ReportWebHookKey(info.Type, info.ActionName);
                    // Each hook type needs a public constructor that takes a ReportWebHookKey, or
                    // Activator.CreateInstance throws and the store cannot be constructed.
                    var instance = Activator.CreateInstance(type, key) as IReportWebHook;
                    // Two hook types whose keys compare equal make Dictionary.Add throw, so the
                    // constructor fails.
                    items.Add(key, instance);
                }
            }
        }

        private IEnumerable<Type> GetHookTypes(ITargetAssemblyProvider assemblyProvider)
        {
            var result = new List<Type>();
            var defaults = typeof(IReportWebHook).Assembly.GetTypes().Where(Condition);
            var target = assemblyProvider.GetTargetAssmebly().GetTypes().Where(Condition);
            result.AddRange(defaults);
            result.AddRange(target);

            return result;
        }

        private Func<Type, bool> Condition => type => !type.IsAbstract && type.GetInterfaces().Contains(typeof(IReportWebHook));

        public IReportWebHook GetHook(ReportWebHookType type, string actionName)
        {
            var key = new ReportWebHookKey(type, actionName);
            if (!items.ContainsKey(key))
            {
                return null;
            }
            return items[key];
        }
    }
}
