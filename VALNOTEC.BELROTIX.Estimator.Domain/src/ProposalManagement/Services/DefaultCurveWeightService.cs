/*
 * Looks up curve weights and curve keys in the curve library snapshot given at construction. Each
 * lookup searches the regular curves first and falls back to the conflicted curves only when
 * nothing matches.
 */
using System;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class DefaultCurveWeightService : ICurveWeightService
    {
        private readonly CurveLibrarySnapshot curveLibrary;

        public DefaultCurveWeightService(Data.Proposal.CurveLibrarySnapshot curveLibrary)
        {
            this.curveLibrary = curveLibrary ?? throw new ArgumentNullException(nameof(curveLibrary));
        }

        public WeightValues GetWeights(CurveKey key)
        {
            // A curve matches only when both Name and Type equal the key's values, and the first
            // match wins; if neither list has a match, the result is null.
            var weights = curveLibrary.Curves.FirstOrDefault(c => c.Name == key.Name && c.Type == key.Type)?.Weights;
            if (weights == null) 
            { 
                weights = curveLibrary.ConflictedCurves.FirstOrDefault(c => c.Name == key.Name && c.Type == key.Type)?.Weights;
            }
            return weights;
        }

        public CurveKey GetCurveKey(Guid id)
        {
            // The search by Id uses the same order, regular curves then conflicted ones; when
            // neither list has the Id, null is returned instead of a key.
            Data.Proposal.CurveSnapshot weights = curveLibrary.Curves.FirstOrDefault(c => c.Id == id) ??
                                                  curveLibrary.ConflictedCurves.FirstOrDefault(c => c.Id == id);
            if (weights == null)
            {
                return null;
            }

            return new CurveKey(weights.Name, weights.Type);
        }
    }
}
