/*
 * Maps a PageNumberingTypes choice to a DevExpress PageInfo. NumberOfTotal yields PageInfo.Number,
 * PageXY yields PageInfo.NumberOfTotal, and None or any other value yields PageInfo.None.
 */
using DevExpress.XtraPrinting;
namespace VALNOTEC.BELROTIX.Estimator.Reports.Parameters
{
    public static class Extensions
    {
        public static PageInfo MapToPageInfo(this PageNumberingTypes source)
        {
            switch (source)
            {
                case PageNumberingTypes.None:
                    return PageInfo.None;
                case PageNumberingTypes.NumberOfTotal:
                    return PageInfo.Number;
                case PageNumberingTypes.PageXY:
                    return PageInfo.NumberOfTotal;
                default:
                    return PageInfo.None;
            }
        }
    }
}
