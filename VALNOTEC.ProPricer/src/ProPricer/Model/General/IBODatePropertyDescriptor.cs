/*
 * TimeFrame property descriptor that also yields a TimePeriod, either from a component context or
 * from one component. TimePeriod is a nested type of TimeFrame, brought into scope by the static
 * using.
 */
using VALNOTEC.ProPricer.Data;

using static VALNOTEC.ProPricer.Data.TimeFrame;
namespace VALNOTEC.ProPricer.Model.General
{
    public interface IBODatePropertyDescriptor: IBOValueTypePropertyDescriptor<TimeFrame>
    {
        TimePeriod GetPeriod(IComponentContext context);
        TimePeriod GetPeriod(IBOComponent component);
    }
}
