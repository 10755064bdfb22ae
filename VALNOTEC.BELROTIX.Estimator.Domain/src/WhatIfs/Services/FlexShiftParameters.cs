/*
 * Immutable bundle of inputs for a flex-shift what-if: a task predicate, a permission check, start
 * and end offsets, decimal precision and optional curve settings, all fixed at construction.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;


namespace VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Services
{
	public class FlexShiftParameters
	{
		public FlexShiftParameters(Func<TaskFilterData, bool> taskFilter, Func<FeatureId, PermissionSet, bool> permissionResolver, int startDateOffset, int endDateOffset, ProposalResourceDecimalPrecision precision, bool keepOriginalDistribution = true, CurveInfo curveInfo = null, StandardName curveName = null)
		{
			TaskFilter = taskFilter;
			// A null permission resolver fails construction at once with ArgumentNullException,
			// while the task filter is stored unchecked and may be null.
			PermissionResolver = permissionResolver ?? throw new ArgumentNullException("permissionResolver");
			StartDateOffset = startDateOffset;
			EndDateOffset = endDateOffset;
			KeepOriginalDistribution = keepOriginalDistribution;
			// A missing curve becomes CurveInfo.Empty, so readers need no null check; CurveName is
			// kept as given and may be null.
			CurveInfo = curveInfo ?? CurveInfo.Empty;
			CurveName = curveName;
			Precision = precision;
		}

		public ProposalResourceDecimalPrecision Precision { get; }

		public Func<TaskFilterData, bool> TaskFilter
		{
			get;
		}

		public int StartDateOffset
		{
			get;
		}

		public int EndDateOffset
		{
			get;
		}

		public bool KeepOriginalDistribution
		{
			get;
		}

		public CurveInfo CurveInfo
		{
			get;
		}

		public StandardName CurveName
		{
			get;
		}

		public Func<FeatureId, PermissionSet, bool> PermissionResolver
		{
			get;
		}
	}
}
