/*
 * Travel is one trip entry on a PBS node, with its destination and the Resource behind it.
 * TravelExpense is one cost line with up to three quantity and rate pairs.
 * ProposalTravelEstimateData pairs both with a TravelEstimate.
 */
namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Model {
    using System;

    public class Travel {
        public Guid PBSId { get; set; }
        public Guid Id { get; set; }
        public String Name { get; set; }
        public String DestinationName { get; set; }
        public String DestinationDescription { get; set; }
        public Boolean IsDestinationConflicted { get; set; }

        public Resource Resource { get; set; }

        public override string ToString() {
            return this.Name;
        }
    }

    public class TravelExpense {
        public String Name { get; set; }
        public Int32 Type { get; set; }
        public Int32 Position { get; set; }

        public Resource Resource { get; set; }

        public Double Quantity { get; set; }
        /// <summary>
        /// The second and third quantities and rates are nullable, so an absent pair can be told
        /// apart from a pair of zeros.
        /// </summary>
        public Double? Quantity2 { get; set; }
        public Double? Quantity3 { get; set; }

        public Double Rate { get; set; }
        public Double? Rate2 { get; set; }
        public Double? Rate3 { get; set; }

        /// <summary>
        /// Cost is stored on its own, and nothing here derives it from the quantities and rates.
        /// </summary>
        public Double Cost { get; set; }

        public override string ToString() {
            return this.Name;
        }
    }
}
