/*
 * Ties one task to one resource alias with an estimate: a SpreadAmount spread by a byte
 * SpreadMethod, an optional curve and fee, and a duration given as offset, length and constraint.
 * Per-period DiscreteValues and locks hang off it.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class ResourceEstimateData
    {
        public Guid Id { get; set; }
        public Guid TaskId { get; set; }
        public Guid ResourceAliasId { get; set; }
        public bool EquivalentHeads { get; set; }
        /// <summary>
        /// Fee and CurveId are nullable, so an estimate may have neither a fee nor a curve.
        /// </summary>
        public double? Fee { get; set; }
        public Guid? CurveId { get; set; }
        public byte SpreadMethod { get; set; }
        public double SpreadAmount { get; set; }
        public int DurationOffset { get; set; }
        public int DurationLength { get; set; }
        public int DurationConstraint { get; set; }
        public ICollection<DiscreteValueData> DiscreteValues { get; set; }
        public ICollection<ResourceEstimateLockObjectData> Locks { get; set; }
        public TaskData Task { get; set; }
        public ResourceAliasData ResourceAlias { get; set; }
        public CurveData Curve { get; set; }
    }
}
