namespace VALNOTEC.BELROTIX.Reports.Utils
{
    /// <summary>
    /// Names shared by report layouts and the code that processes them.
    /// </summary>
    public static class ReportConstants
    {
        public static class ParameterNames
        {
            /// <summary>
            /// The resource grouping parameter; also the tag of the group header band it regroups.
            /// </summary>
            public const string ResourceGrouping = "ResourceGrouping";
        }
    }
}
