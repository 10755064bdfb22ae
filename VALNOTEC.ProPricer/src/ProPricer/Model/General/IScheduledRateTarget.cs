namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    /// Provides rate table schedule ate assignment bahavior.
    /// </summary>
    public interface IScheduledRateTarget
    {
        /// <summary>
        /// Gets the scheduled rate table element that is assigned to this object.
        /// </summary>
        ScheduledRateTableElement ScheduledRate { get; set; }

        /// <summary>
        /// Gets the discount percentage.
        /// </summary>
        double? Discount { get; set; }

        /// <summary>
        /// Gets the actual discount percentage.
        /// </summary>
        double ActualDiscount { get; }
    }
}
