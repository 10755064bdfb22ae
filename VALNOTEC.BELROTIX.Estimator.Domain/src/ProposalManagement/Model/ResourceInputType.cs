using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    /// <summary>
    /// Input types of resources and rate bands that estimates treat apart; hours-based ones take
    /// equivalent heads and accounting calendars.
    /// </summary>
    public static class ResourceInputType
    {
        public static readonly StandardName Hours = new StandardName("Hours");
    }
}
