/*
 * Exposes a resource assignment's values through the resource-info map interfaces, and also
 * supplies accounting hours and reference resolution. The public GetValue checks the field, opens
 * an accessible scope and refuses fields from another proposal. It then hands off to the internal
 * GetValue, which routes each field to the resource, a resource field or a proposal field. Hours
 * come from the work-schedule element when there is one, otherwise from this object's own
 * calendar, with the proposal as base provider.
 */
using System;

using VALNOTEC.Core;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core;

namespace VALNOTEC.ProPricer.Model.General
{
	public abstract partial class ResourceAssignmentInfo
	{
		#region IResourceInfoValueContainer

		object IResourceInfoValueContainer.GetValue(ResourceInfoMapField field)
		{
			if (field == null)
				throw new ArgumentNullException(nameof(field));

			using (OpenAccessibleScope())
			{
				field.EnsureIsAccessible();
				// A field read by position from another proposal's map would address the wrong
				// slot, so a field whose parent proposal differs is refused.
				if ((Extensions.GetProposal(this) != field.ParentProposal))
					throw new InvalidOperationException();

				return GetValue(field);
			}
		}

		#endregion

		#region ICoreResourceInfoValueContainer

		object ICoreResourceInfoValueContainer.GetValue(ResourceInfoMapField field)
		{
			return GetValue(field);
		}

		/// <summary>
		/// Has no null check and opens no scope, so calls through the core interface skip the
		/// checks made by the public GetValue. Non-resource fields are read by Field.Position: from
		/// the resource-field slots when IsResourceField holds, and from the proposal-field slots
		/// otherwise.
		/// </summary>
		internal object GetValue(ResourceInfoMapField field)
		{
			if (!field.IsResource())
				if (!field.IsResourceField())
					return GetField(field.Field.Position);
				else
					return GetResourceField(field.Field.Position);
			return GetResource();
		}

		void IResourceInfoValueContainer.SetResource(IBaseResource value)
		{
			Resource = value;
		}

		void IResourceInfoValueContainer.SetField(IResourceFieldDefinition field, IResourceFieldStandardValue value)
		{
			(field is ResourceFieldDefinition ? (IResourceFieldCollection)ResourceFields : (IResourceFieldCollection)PrpResourceFields)[field] = value;
		}

		BOBrokenRuleType ICoreResourceInfoValueContainer.GetBrokenRuleType()
		{
			return GetResourceInfoMapBrokenRuleType();
		}

		protected virtual BOBrokenRuleType GetResourceInfoMapBrokenRuleType()
		{
			// An assignment that must name a resource reports map problems as errors. Derived
			// classes that allow no resource get info-level findings instead.
			return IsResourceRequired() ? BOBrokenRuleType.Error : BOBrokenRuleType.Info;
		}

		#endregion

		#region IAccountingHoursProvider

		/// <summary>
		/// When the assignment's work schedule is listed in the proposal's table, that element
		/// supplies the hours. Otherwise this object does, through its actual calendar.
		/// </summary>
		internal IAccountingHoursProvider GetAccountingHoursProvider()
		{
			var workScheduleElement = GetWorkScheduleTableElement();
			if (workScheduleElement != null)
				return workScheduleElement.GetAccountingHoursProvider(Proposal);
			return this;
		}

		internal WorkScheduleTableElement GetWorkScheduleTableElement()
		{
			var workSchedule = GetWorkSchedule();
			// With no schedule the table lookup is skipped and null comes back.
			return (workSchedule == null) ? null : Proposal.WorkScheduleTable.Elements.Find(workSchedule).Value();
		}

		public double? GetFTEHours(TimeFrame period)
		{
			// Only hourly assignments that have a resource have FTE hours; all others get null.
			// The frame is converted to days before the hours are computed.
			using (OpenAccessibleScope())
				return (Resource != null) && (RateType == RateType.Hours) ? Extensions.GetAvailableHoursCore(this, period.ToPeriod(TimeUnit.Day)) : default(double?);
		}

		public double GetAvailableHours(TimePeriod period)
		{
			using (OpenAccessibleScope())
			{
				// Unlike GetFTEHours, bad input throws here. The period must have a duration in
				// the proposal's period unit, and the assignment must be hourly with a resource.
				if (!period.HasDuration || (period.Unit != Proposal.PeriodUnitInternal))
					throw new InvalidOperationException();
				if ((Resource == null) || (RateType != RateType.Hours))
					throw new InvalidOperationException();
				return Extensions.GetAvailableHoursCore(this, period);
			}
		}

		double? IAccountingHoursProvider.GetHours(TimeFrame period)
		{
			// Null when no calendar is set or can be derived, as for any assignment that is not
			// hourly.
			return GetActualCalendar()?.GetHours(period);
		}

		IAccountingHoursProvider IAccountingHoursProvider.BaseProvider
		{
			get { return Proposal; }
		}

		#endregion

		#region References

		internal void ResolveReferences(Replication.ProposalLibraryReferenceResolver resolver)
		{
			resolver.Resolve(GetResourceCore() as Resource);
			resolver.Resolve(ResourceFields);
			// An explicit burden pool is resolved when one is set; otherwise the pool derived from
			// the direct-rate element is resolved.
			resolver.Resolve(GetBurdenPool() ?? GetDerivedBurdenPool());
			resolver.Resolve(GetRateBandCore());
			resolver.Resolve(GetCurrencyCore());
			resolver.Resolve(GetWorkSchedule());
			resolver.Resolve(GetCalendar());
		}

		#endregion
	}
}
