/*
 * Routes a property id to the ProposalFWPFormInfo descriptor that owns it, before deferring to the
 * inherited FWP form descriptor. The six fixed text fields are matched by equality with their ids.
 * Milestone name and proposed ids are matched by their base id and carry a slot index. Any other
 * id goes to the base lookup.
 */
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Model.General;
using static VALNOTEC.ProPricer.Model.General.PropertyIds;

namespace VALNOTEC.ProPricer.Model
{
	partial class ProposalFWPFormInfo
	{
		/// <summary>
		/// Abstract; the BODescriptorType attribute on ProposalFWPFormInfo names this type as the
		/// form's descriptor.
		/// </summary>
		internal abstract class Descriptor : FWPFormInfo.Descriptor
		{
			/// <summary>
			/// Fixed properties are matched first; milestone ids are indexed and matched by their
			/// base id, and anything unmatched falls back to the base descriptor.
			/// </summary>
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				if (propertyId == FWPFormHeadquartersProgramManagerName) return Properties.HeadquartersProgramManagerNameProperty.GetDescriptor();
				if (propertyId == FWPFormHeadquartersProgramManagerPhoneNumber) return Properties.HeadquartersProgramManagerPhoneNumberProperty.GetDescriptor();
				if (propertyId == FWPFormContractorWorkProposalManagerName) return Properties.ContractorWorkProposalManagerNameProperty.GetDescriptor();
				if (propertyId == FWPFormContractorWorkProposalManagerPhoneNumber) return Properties.ContractorWorkProposalManagerPhoneNumberProperty.GetDescriptor();
				if (propertyId == FWPFormProposalDescription) return Properties.ProposalDescriptionProperty.GetDescriptor();
				if (propertyId == FWPFormReportingRequirements) return Properties.ReportingRequirementsProperty.GetDescriptor();
				if (Properties.MilestoneNameProperty.TryGetDescriptor(propertyId, out var propertyDescriptor)) return propertyDescriptor;
				if (Properties.MilestoneProposedProperty.TryGetDescriptor(propertyId, out propertyDescriptor)) return propertyDescriptor;

				// Ids not listed above, and milestone-like ids that carry no index, are resolved
				// by the inherited FWP form descriptor.
				return base.GetPropertyDescriptor(propertyId);
			}
		}
	}
}
