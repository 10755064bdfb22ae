/*
 * Read-only resource contract combining id, name, description and resource class roles with a
 * resource type, an accounting calendar and a work schedule.
 */
using System;

using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General
{
    public interface IBaseResource: IBusinessObject, IIdProvider, INameProvider, IDescriptionProvider, IResourceClassProvider
    {
        ResourceType Type { get; }
        AccountingCalendar Calendar { get; }
        WorkSchedule WorkSchedule { get; }
    }
}
