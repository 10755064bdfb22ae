/*
 * Resource describes one source item attached to a PBS node. It holds the item's rate type,
 * classification codes with their descriptions, and lists of local and external custom field
 * values.
 */
namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Model {
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// There are four distinct values, 0 to 3. Unknown is another name for Other, and Undefined
	/// equals Entity (3), not a separate unset value.
	/// </summary>
	public enum ResourceFieldType {
		Other = 0,
		Local,
		External,
		Entity,

		Unknown = Other,
		Undefined = Entity
	}

	public class Resource {
		public Guid PBSId { get; set; }
		public Guid SourceId { get; set; }
		public String Source { get; set; }
		public SourceType SourceType { get; set; }
		public String SourceItem { get; set; }
		public Guid? SourceItemId { get; set; }
        public String Name { get; set; }
		public String Description { get; set; }
		/// <summary>
		/// This free text is compared with "Hours", "Units" and "Cost" by the DataUtils rate-type
		/// helpers.
		/// </summary>
		public String RateType { get; set; }
		public String Type { get; set; }
		public String Class { get; set; }
		public String RateBand { get; set; }
		public String RateBandDescription { get; set; }
		public String BurdenPool { get; set; }
		public String BurdenPoolDescription { get; set; }
		public String AccountingCalendar { get; set; }
		public String AccountingCalendarDescription { get; set; }
		public Boolean IsConflicted { get; set; }
		public IEnumerable<ResourceFieldValue> LocalCustomResourceFields { get; set; }
		public IEnumerable<ResourceFieldValue> ExternalResourceFields { get; set; }

		/// <summary>
		/// This Name is the text that ProposalResourceEstimateData.ToString appends after
		/// "|Resource:".
		/// </summary>
		public override string ToString() {
			return this.Name;
		}
	}

	public class ResourceFieldValue {
		public Guid DefinitionId { get; set; }
		public String Name { get; set; }
		public String Description { get; set; }
	}
}
