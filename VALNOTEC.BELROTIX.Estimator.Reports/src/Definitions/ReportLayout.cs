using System.Drawing;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Definitions
{
    using DevExpress.DataAccess.ObjectBinding;
    using DevExpress.XtraReports.UI;

    /// <summary>
    /// Builds the controls of the estimator report layouts. Every control carries a tag (empty
    /// when it has no role), since the report processors read the tag of each label and band.
    /// </summary>
    internal static class ReportLayout
    {
        public const float RowHeight = 25f;

        public static XRLabel Label(string tag, float x, float width, string text = null, string expression = null)
        {
            var label = new XRLabel
            {
                Tag = tag ?? string.Empty,
                Text = text,
                LocationF = new PointF(x, 0f),
                SizeF = new SizeF(width, RowHeight)
            };
            if (expression != null)
            {
                label.ExpressionBindings.Add(new ExpressionBinding("BeforePrint", "Text", expression));
            }
            return label;
        }

        public static TBand Band<TBand>(string name, string tag, params XRControl[] controls) where TBand : Band, new()
        {
            var band = new TBand { Name = name, Tag = tag ?? string.Empty, HeightF = RowHeight };
            band.Controls.AddRange(controls);
            return band;
        }

        public static ObjectDataSource DataSource(string name) => new ObjectDataSource { Name = name };
    }
}
