/*
 * A GuidRelocator grouping one nested relocator per source-data area: the direct, indirect,
 * rate-band and travel rate tables, resources, indirect pools, rate bands, accounting calendars,
 * resource fields, curves, destinations and travel expenses. The constructor creates all twelve
 * empty, and their private setters keep them fixed afterwards. ResourceFields is a
 * CustomFieldRelocator, so it carries its own nested Values relocator, while every other member is
 * a plain GuidRelocator.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Utils;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
	public sealed class SourceDataRelocator : GuidRelocator
	{
		public SourceDataRelocator()
		{
			DirectRateTable = new GuidRelocator();
			IndirectRateTable = new GuidRelocator();
			RateBandTable = new GuidRelocator();
			TravelRateTable = new GuidRelocator();
			Resources = new GuidRelocator();
			IndirectPools = new GuidRelocator();
			RateBands = new GuidRelocator();
			AccountingCalendars = new GuidRelocator();
			ResourceFields = new CustomFieldRelocator();
			Curves = new GuidRelocator();
			Destinations = new GuidRelocator();
			TravelExpenses = new GuidRelocator();
		}

		public GuidRelocator DirectRateTable
		{
			get; private set;
		}

		public GuidRelocator IndirectRateTable
		{
			get; private set;
		}

		public GuidRelocator RateBandTable
		{
			get; private set;
		} 

		public GuidRelocator TravelRateTable
		{
			get; private set;
		}

		public GuidRelocator Resources
		{
			get; private set;
		}

		public GuidRelocator IndirectPools
		{
			get; private set;
		} 

		public GuidRelocator RateBands
		{
			get; private set;
		} 

		public GuidRelocator AccountingCalendars
		{
			get; private set;
		} 

		public CustomFieldRelocator ResourceFields
		{
			get; private set;
		} 

		public GuidRelocator Curves
		{
			get; private set;
		} 

		public GuidRelocator Destinations
		{
			get; private set;
		} 

		public GuidRelocator TravelExpenses
		{
			get; private set;
		}
	}
}
