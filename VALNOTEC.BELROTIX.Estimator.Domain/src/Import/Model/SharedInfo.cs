/*
 * Groups the lookup collections shared across one import: resources, burden pools, rate bands,
 * accounting calendars, destinations, curves, custom field values and PBS entries. The constructor
 * creates all of them empty.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Model
{
    public sealed class SharedInfo
    {
        public SharedInfo()
        {
            Resources = new ResourceInfoCollection();
            BurdenPools = new IndirectPoolInfoCollection();
            RateBands = new RateBandInfoCollection();
            AccountingCalendars = new AccountingCalendarInfoCollection();
            Destinations = new DestinationInfoCollection();
            Curves = new CurveInfoCollection();
            ResourceFieldValues = new CustomResourceFieldValueInfoCollection();
            TaskFieldValues = new CustomTaskFieldValueInfoCollection();
            PBS = new PBSInfoCollection();
        }

        public ResourceInfoCollection Resources { get; private set; }
        public IndirectPoolInfoCollection BurdenPools { get; private set; }
        /// <summary>
        /// RateBands and AccountingCalendars have public setters, so they can be replaced
        /// wholesale; the other collections stay the instances made in the constructor.
        /// </summary>
        public RateBandInfoCollection RateBands { get; set; }
        public AccountingCalendarInfoCollection AccountingCalendars { get; set; }
        public DestinationInfoCollection Destinations { get; private set; }
        public CurveInfoCollection Curves { get; private set; }
        public CustomResourceFieldValueInfoCollection ResourceFieldValues { get; private set; }
        public CustomTaskFieldValueInfoCollection TaskFieldValues { get; private set; }
        public PBSInfoCollection PBS { get; private set; }
    }
}
