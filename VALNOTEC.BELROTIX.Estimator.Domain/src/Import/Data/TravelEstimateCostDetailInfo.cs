using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    /// <summary> Информация о детализации издержек </summary>
    public sealed class TravelEstimateCostDetailInfo
    {
        /// <summary> Число человек </summary>
        public short People { get; set; }
        /// <summary> Количество дней </summary>
        public double Days { get; set; }

        /// <summary> Детализация </summary>
        public IEnumerable<TravelEstimateCostDetail> CostDetails { get; set; }
    }
}
