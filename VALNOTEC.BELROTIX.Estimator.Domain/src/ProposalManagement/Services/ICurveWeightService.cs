/*
 * Provides two synchronous lookups: a Guid to its CurveKey, and a CurveKey to its WeightValues.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
	public interface ICurveWeightService
	{
		WeightValues GetWeights(CurveKey key);
		CurveKey GetCurveKey(Guid id);
	}
}
