/*
 * An alias joined with its resolved resource and rate rows, with helpers that read its rate type,
 * class and type.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Services
{
	public class ResourceAliasInfo
	{
		public ResourceAlias Alias { get; set; }
		public Resource Resource { get; set; }
		public DirectRateTableElement ResourceElement { get; set; }
		public RateBandTableElement RateBandElement { get; set; }

		public StandardName GetRateType()
		{
			// When the identity carries a rate band, the band's input type is used instead of the
			// resource's.
			if (!Alias.Identity.RateBand.HasValue)
			{
				return Alias.Identity.Resource.InputType;
			}
			return Alias.Identity.RateBand.InputType;
		}

		public OptionalName GetResourceClass()
		{
			return Resource.Class;
		}

		public StandardName GetResourceType()
		{
			return Resource.Type;
		}
	}
}
