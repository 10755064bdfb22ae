namespace VALNOTEC.BELROTIX.Estimator.Reports.Parameters
{
    /// <summary>
    /// Page numbering options enum.
    /// </summary>
    public enum PageNumberingTypes : byte
    {
        /// <summary>
        /// None.
        /// </summary>
        None,

        /// <summary>
        /// Page #.
        /// </summary>
        PageN,

        /// <summary>
        /// Page # of ##.
        /// </summary>
        PageNofM,

        NumberOfTotal = PageN,

        PageXY = PageNofM
    }
}
