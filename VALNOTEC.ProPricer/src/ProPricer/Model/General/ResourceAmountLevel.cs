namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    /// Defines members that defines ResourceAmountLevel
    /// </summary>
    public static class ResourceAmountLevel
    {
        /// <summary>
        /// Units when ResourceAmount Level
        /// </summary>
        public const int Units = -2;
        /// <summary>
        /// DirectCost when ResourceAmount Level
        /// </summary>
        public const int DirectCost = -1;
    }
}
