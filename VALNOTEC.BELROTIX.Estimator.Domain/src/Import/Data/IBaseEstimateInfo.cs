/*
 * Fields shared by every estimate variant: id, PBS, task, two flags and an optional fee, where
 * null means no value.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    public interface IBaseEstimateInfo
    {
        Guid Id { get; }
        PBSInfo PBS { get; }
        TaskInfo Task { get; }
        bool IsDiscrete { get; }
        bool IsEquivalentHeads { get; }
        double? Fee { get; }
    }
}
