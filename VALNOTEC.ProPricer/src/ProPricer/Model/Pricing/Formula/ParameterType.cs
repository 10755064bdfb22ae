/*
 * Lists twenty-one parameter kinds, with implicit values from 0 (ContractType) to 20 (OtherHours);
 * inserting a member shifts every later value, which matters wherever these values are stored or
 * compared as integers.
 */
namespace VALNOTEC.ProPricer.Model.Pricing.Formula
{
    public enum ParameterType
    {
        ContractType,

        FeeBase,

        Quantity,

        ResourceName,

        ResourceType,

        ResourceClass,

        BurdenPool,

        HasFeeOverride,

        FeeOverride,

        UseScheduledRates,

        HasScheduledRate,

        ScheduledRate,

        WorkHoursPerWeek,

        PremiumHoursPerWeek,

        PremiumRate,

        Amount,

        DirectRate,

        DirectCost,

        HolidayHours,

        PTOHours,

        OtherHours
    }
}
