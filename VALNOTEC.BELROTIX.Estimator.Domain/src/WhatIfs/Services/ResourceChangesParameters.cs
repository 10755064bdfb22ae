/*
 * Inputs for a resource-changes what-if: a task predicate, an optional date window, decimal
 * precision and a list of line items. Each line item holds resource criteria (type, class,
 * indirect pool, rate band, resource and field lists), a factor, optional dates and an accounting
 * calendar value.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Services
{
	public sealed class ResourceChangesResourceFieldInfoParameter
	{
		public string Id;
		public ResourceChangesParameterLineItemValue Value;
	}

	public sealed class ResourceChangesParameterLineItemValue
	{
		public bool IsAny { get; set; }
		public string Value { get; set; }
	}

	public sealed class ResourceChangesParameterLineItem
	{
		public string ResourceType;
		public ResourceChangesParameterLineItemValue ResourceClass;
		public ResourceChangesParameterLineItemValue IndirectPool;
		public ResourceChangesParameterLineItemValue RateBand;
		public string Resource;
		public List<ResourceChangesResourceFieldInfoParameter> LocalResourceFields;
		public List<ResourceChangesResourceFieldInfoParameter> ResourceFields;
		public double Factor;
		public DateTime? StartDate;
		public DateTime? EndDate;
		public ResourceChangesParameterLineItemValue AccountingCalendar;
	}

	public class ResourceChangesParameters
	{
		public ResourceChangesParameters(Func<TaskFilterData, bool> taskFilter, DateTime? startDate, DateTime? endDate, ProposalResourceDecimalPrecision precision, IEnumerable<ResourceChangesParameterLineItem> items)
		{
			TaskFilter = taskFilter;
			StartDate = startDate;
			EndDate = endDate;
			Precision = precision;
			// The items are copied into a new list, so later changes to the caller's collection do
			// not reach LineItems, but the line item objects themselves are shared. A null
			// sequence throws ArgumentNullException.
			LineItems = new List<ResourceChangesParameterLineItem>(items);
		}

		public List<ResourceChangesParameterLineItem> LineItems { get; }

		public ProposalResourceDecimalPrecision Precision { get; }

		public Func<TaskFilterData, bool> TaskFilter
		{
			get;
		}

		public DateTime? StartDate
		{
			get;
		}

		public DateTime? EndDate
		{
			get;
		}
	}
}
