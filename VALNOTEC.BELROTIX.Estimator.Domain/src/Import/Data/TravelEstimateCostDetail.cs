namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    /// <summary> Информация о детализации издержек </summary>
    public sealed class TravelEstimateCostDetail
    {
        /// <summary> Имя вида издержек </summary>
        public string ExpenseName { get; set; }

        /// <summary> Количество </summary>
        public double Quantity { get; set; }

        /// <summary> Переопределённая отчётная ставка </summary>
        public bool RateOverriden { get; set; }

        /// <summary> Переопределённая ставка </summary>
        public double? Rate { get; set; }

        /// <summary> Количество </summary>
        public double? Quantity2 { get; set; }

        /// <summary> Переопределённая клиентская ставка </summary>
        public bool Rate2Overriden { get; set; }

        /// <summary> Клиентская ставка </summary>
        public double? Rate2 { get; set; }

        /// <summary> Количество </summary>
        public double? Quantity3 { get; set; }

        /// <summary> Переопределённая служебная ставка </summary>
        public bool Rate3Overriden { get; set; }

        /// <summary> Служебная ставка </summary>
        public double? Rate3 { get; set; }

        /// <summary>
        /// Optional fee for this expense line, where null means none was given.
        /// </summary>
        public double? Fee { get; set; }
    }
}
