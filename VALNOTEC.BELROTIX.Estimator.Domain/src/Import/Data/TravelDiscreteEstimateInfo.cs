using System;
using System.Collections.Generic;

using VALNOTEC.BELROTIX.Estimator.Domain.Import.Core;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
  /// <summary> Информация о дискретной оценке командировочных расходов </summary>
  public sealed class TravelDiscreteEstimateInfo : BaseInfo, ITravelEstimateInfo
  {
    // methods
    private TravelDiscreteEstimateInfo(Guid id,
        PBSInfo pbs,
        TaskInfo task,
        TravelInfo travel,
        KeyValuePair<int, double>[] values,
        TravelEstimateCostDetailInfo costDetailInfo,
        double? fee)
        : base(id)
    {
      // PBS, task, travel and cost detail must be non-null. The null case throws ArgumentException
      // rather than ArgumentNullException.
      PBS = pbs ?? throw new ArgumentException(nameof(pbs));
      Task = task ?? throw new ArgumentException(nameof(task));
      Travel = travel ?? throw new ArgumentException(nameof(travel));
      // A null values array throws ArgumentNullException, but an empty array is accepted.
      Values = values ?? throw new ArgumentNullException(nameof(values));
      CostDetailInfo = costDetailInfo ?? throw new ArgumentException(nameof(costDetailInfo));
      // The fee is optional, and null means none was given.
      Fee = fee;
    }


    // properties
    /// <summary> Информация о ПБС </summary>
    public PBSInfo PBS { get; private set; }
    /// <summary> Информация о задаче </summary>
    public TaskInfo Task { get; private set; }
    /// <summary> Информация о командировке </summary>
    public TravelInfo Travel { get; private set; }
    /// <summary> Значения </summary>
    public KeyValuePair<int, double>[] Values { get; private set; }
    /// <summary> Дискретная </summary>
    public bool IsDiscrete => true;

    /// <summary> Информация о детализации </summary>
    public TravelEstimateCostDetailInfo CostDetailInfo { get; private set; }

    /// <summary> Является ли оценка по эквиваленту </summary>
    public bool IsEquivalentHeads => false;

    public double? Fee { get; private set; }


    // factory
    public static class Factory
    {
      // methods
      public static TravelDiscreteEstimateInfo Create(Guid id,
          PBSInfo pbs,
          TaskInfo task,
          TravelInfo travel,
          KeyValuePair<int, double>[] values,
          TravelEstimateCostDetailInfo costDetailInfo,
          double? fee)
      {
        return new TravelDiscreteEstimateInfo(id,
            pbs,
            task,
            travel,
            values,
            costDetailInfo,
            fee);
      }
    }
  }
}
