using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Model
{
    /// <summary>
    /// Represents shared information used to build import full proposal packages
    /// </summary>
    public sealed class ImportFullProposalSharedInfo
    {
        /// <summary>
        /// Initializes a new instance of shared information
        /// </summary>
        public ImportFullProposalSharedInfo()
        {
            // Every shared collection starts empty so that package building can look up resources,
            // pools, bands and so on without null checks.
            this.Resources = new ResourceInfoCollection();
            this.BurdenPools = new IndirectPoolInfoCollection();
            // RateBands and AccountingCalendars have public setters and can be replaced wholesale,
            // even with null; the other collections can only be filled.
            this.RateBands = new RateBandInfoCollection();
            this.AccountingCalendars = new AccountingCalendarInfoCollection();
            this.Destinations = new DestinationInfoCollection();
            this.Curves = new CurveInfoCollection();
            this.CustomResourceFieldDefinitions = new CustomResourceFieldDefinitionInfoCollection();
            this.CustomResourceFieldValues = new CustomResourceFieldValueInfoCollection();
            this.ResourceFieldValues = new ResourceFieldValueInfoCollection();
            this.TaskFieldValues = new CustomTaskFieldValueInfoCollection();
            this.TaskFieldDefinitions = new CustomTaskFieldDefinitionInfoCollection();
            // The PBS collection holds every PBS read in, while each ImportFullProposalPackage
            // carries a single one.
            this.PBS = new PBSInfoCollection();
        }
        /// <summary>
        /// Gets or sets the collection of resources
        /// </summary>
        public ResourceInfoCollection Resources { get; private set; }
        /// <summary>
        /// Gets or sets the collection of indirect pools
        /// </summary>
        public IndirectPoolInfoCollection BurdenPools { get; private set; }
        /// <summary>
        /// Gets or sets the collection of rate bands
        /// </summary>
        public RateBandInfoCollection RateBands { get; set; }
        /// <summary>
        /// Gets or sets the collection of accounting calendars
        /// </summary>
        public AccountingCalendarInfoCollection AccountingCalendars { get; set; }
        /// <summary>
        /// Gets or sets the collection of destinations
        /// </summary>
        public DestinationInfoCollection Destinations { get; private set; }
        /// <summary>
        /// Gets or sets the collection of curves
        /// </summary>
        public CurveInfoCollection Curves { get; private set; }
        /// <summary>
        /// Gets or sets the collection of resource field definitions
        /// </summary>
        public CustomResourceFieldDefinitionInfoCollection CustomResourceFieldDefinitions { get; private set; }
        /// <summary>
        /// Gets or sets the collection of resource field values
        /// </summary>
        public CustomResourceFieldValueInfoCollection CustomResourceFieldValues { get; private set; }
        /// <summary>
        /// Gets or sets the collection of resource field values
        /// </summary>
        public ResourceFieldValueInfoCollection ResourceFieldValues { get; private set; }
        /// <summary>
        /// Gets or sets the collection of task field definitions
        /// </summary>
        public CustomTaskFieldDefinitionInfoCollection TaskFieldDefinitions { get; private set; }
        /// <summary>
        /// Gets or sets the collection of task field values
        /// </summary>
        public CustomTaskFieldValueInfoCollection TaskFieldValues { get; private set; }
        /// <summary>
        /// Gets or sets the collection of PBS
        /// </summary>
        public PBSInfoCollection PBS { get; private set; }
    }
}
