/*
 * Carries a curve for sync, with value-object name and description, its type and weights.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync
{
    public class CurveSyncDTO
    {
        public StandardName Name;

        public StandardText Description;

        public CurveType Type;

        public double[] Weights;
    }
}
