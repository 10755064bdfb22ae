/*
 * Binds the generic unique-named-entity manager to the ad hoc layouts of a RegularReport, and only
 * supplies access to the report's adhocLayouts field; the inherited BMManager does the rest.
 * RegularReportManager reaches it through its AdhocLayout sub-manager property, and the private
 * constructor keeps outside code from creating it with new.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	using Element = AdhocReportLayout;  // Ease sub-managers generic type referral without hurting usage elegancy.

	internal sealed class AdhocReportLayoutManager: UniqueNamedEntity<RegularReport, AdhocReportLayoutCollection, AdhocReportLayout, AdhocReportLayoutData, AdhocReportLayoutDataBuffer, BOEditContext<AdhocReportLayoutDataBuffer>>.BMManager
	{
		#region Constructor(s)
		AdhocReportLayoutManager() {}
		#endregion


		#region Abstraction Implementation
		protected override AdhocReportLayoutCollection GetCollectionValue(RegularReport parent) { return parent.adhocLayouts; }
		protected override void SetCollectionValue(RegularReport parent, AdhocReportLayoutCollection value) { parent.adhocLayouts = value; }
		#endregion
	}
}
