/*
 * Marks a hook class with the type and action name under which the store's assembly scan registers
 * one instance of it.
 */
using System;

namespace VALNOTEC.BELROTIX.Reports.Web.Hooks
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ReportWebHookInfoAttribute : Attribute
    {
        public ReportWebHookInfoAttribute(ReportWebHookType type, string actionName)
        {
            this.ActionName = actionName;
            this.Type = type;
        }

        public string ActionName { get; }
        public ReportWebHookType Type { get; }
    }
}
