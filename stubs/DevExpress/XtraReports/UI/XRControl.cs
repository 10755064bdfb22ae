// Stands in for the control and band classes of DevExpress.XtraReports.UI (DevExpress.XtraReports): XRControl,
// XRLabel, XRPageInfo, XRSummary and the bands, as plain classes with their child controls, expression
// bindings, print events and layout (save/load through XElement).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.Native;

namespace DevExpress.XtraReports.UI
{
    /// <summary>
    /// XRControl is a plain class in this stub, while in DevExpress it derives from
    /// System.ComponentModel.Component.
    /// </summary>
    public class XRControl
    {
        public XRControl()
        {
            Controls = new XRControlCollection(this);
            ExpressionBindings = new ExpressionBindingCollection();
        }

        public string Name { get; set; }

        public object Tag { get; set; } = string.Empty;

        public virtual string Text { get; set; }

        public bool Visible { get; set; } = true;

        public Color ForeColor { get; set; } = Color.Empty;

        public PointF LocationF { get; set; }

        public SizeF SizeF { get; set; }

        public float HeightF
        {
            get => SizeF.Height;
            set => SizeF = new SizeF(SizeF.Width, value);
        }

        public XRControl Parent { get; internal set; }

        /// <summary>The nearest report (or detail report) that holds this control.</summary>
        public XtraReportBase Report
        {
            get
            {
                for (var control = this is XtraReportBase ? this : Parent; control != null; control = control.Parent)
                {
                    if (control is XtraReportBase report)
                    {
                        return report;
                    }
                }
                return null;
            }
        }

        /// <summary>The report at the top of the tree.</summary>
        public XtraReport RootReport
        {
            get
            {
                XRControl control = this;
                while (control.Parent != null)
                {
                    control = control.Parent;
                }
                return control as XtraReport;
            }
        }

        public XRControlCollection Controls { get; }

        public ExpressionBindingCollection ExpressionBindings { get; }

        public event PrintEventHandler BeforePrint;

        /// <summary>The direct children: bands, sub-bands and controls.</summary>
        protected internal virtual IEnumerable<XRControl> GetChildren() => Controls;

        public IEnumerable<T> AllControls<T>() where T : XRControl
        {
            foreach (var child in GetChildren().ToList())
            {
                if (child is T match)
                {
                    yield return match;
                }
                foreach (var inner in child.AllControls<T>())
                {
                    yield return inner;
                }
            }
        }

        /// <summary>Raises BeforePrint; returns false when a handler cancels printing.</summary>
        protected internal virtual bool OnBeforePrint()
        {
            var args = new PrintEventArgs();
            BeforePrint?.Invoke(this, args);
            return !args.Cancel;
        }

        protected internal virtual void SaveLayout(XElement element)
        {
            LayoutXml.Set(element, "Name", Name);
            LayoutXml.Set(element, "Tag", Tag?.ToString());
            LayoutXml.Set(element, "Text", Text);
            if (!Visible) LayoutXml.Set(element, "Visible", "false");
            LayoutXml.Set(element, "LocationFloat", LayoutXml.Format(LocationF.X) + "," + LayoutXml.Format(LocationF.Y));
            LayoutXml.Set(element, "SizeF", LayoutXml.Format(SizeF.Width) + "," + LayoutXml.Format(SizeF.Height));
            if (!ForeColor.IsEmpty) LayoutXml.Set(element, "ForeColor", ForeColor.Name);
            LayoutXml.SaveItems(element, "ExpressionBindings", ExpressionBindings, (b, e) =>
            {
                LayoutXml.Set(e, "EventName", b.EventName);
                LayoutXml.Set(e, "PropertyName", b.PropertyName);
                LayoutXml.Set(e, "Expression", b.Expression);
            });
            LayoutXml.SaveControls(element, "Controls", Controls);
        }

        protected internal virtual void LoadLayout(XElement element)
        {
            Name = LayoutXml.Get(element, "Name");
            Tag = LayoutXml.Get(element, "Tag") ?? string.Empty;
            Text = LayoutXml.Get(element, "Text");
            Visible = LayoutXml.Get(element, "Visible") != "false";
            LocationF = LayoutXml.ParsePoint(LayoutXml.Get(element, "LocationFloat"));
            SizeF = LayoutXml.ParseSize(LayoutXml.Get(element, "SizeF"));
            var color = LayoutXml.Get(element, "ForeColor");
            ForeColor = color == null ? Color.Empty : Color.FromName(color);
            ExpressionBindings.Clear();
            foreach (var item in LayoutXml.Items(element, "ExpressionBindings"))
            {
                ExpressionBindings.Add(new ExpressionBinding(LayoutXml.Get(item, "EventName"), LayoutXml.Get(item, "PropertyName"), LayoutXml.Get(item, "Expression")));
            }
            Controls.Clear();
            foreach (var control in LayoutXml.LoadControls(element, "Controls"))
            {
                Controls.Add(control);
            }
        }

        public override string ToString() => GetType().Name + " " + Name;
    }

    public class XRLabel : XRControl
    {
        private static Font defaultFont;
        private Font font;

        /// <summary>The label's font; a default font when none was set.</summary>
        public Font Font
        {
            get => font ?? (defaultFont ?? (defaultFont = new Font(FontFamily.GenericSansSerif, 9.75f)));
            set => font = value;
        }

        public string TextFormatString { get; set; }

        public XRSummary Summary { get; set; }

        public BorderSide Borders { get; set; }

        /// <summary>The value the Text binding gave at print time, before formatting.</summary>
        public object Value { get; set; }

        protected internal override void SaveLayout(XElement element)
        {
            base.SaveLayout(element);
            LayoutXml.Set(element, "TextFormatString", TextFormatString);
            if (Borders != BorderSide.None) LayoutXml.Set(element, "Borders", Borders.ToString());
            if (Summary != null) LayoutXml.Set(element, "SummaryRunning", Summary.Running.ToString());
            if (font != null)
            {
                LayoutXml.Set(element, "Font", font.Name + ";" + LayoutXml.Format(font.Size) + ";" + font.Style);
            }
        }

        protected internal override void LoadLayout(XElement element)
        {
            base.LoadLayout(element);
            TextFormatString = LayoutXml.Get(element, "TextFormatString");
            var borders = LayoutXml.Get(element, "Borders");
            Borders = borders == null ? BorderSide.None : (BorderSide)Enum.Parse(typeof(BorderSide), borders);
            var running = LayoutXml.Get(element, "SummaryRunning");
            Summary = running == null ? null : new XRSummary { Running = (SummaryRunning)Enum.Parse(typeof(SummaryRunning), running) };
            var font = LayoutXml.Get(element, "Font");
            if (font != null)
            {
                var parts = font.Split(';');
                Font = new Font(parts[0], float.Parse(parts[1], CultureInfo.InvariantCulture), (FontStyle)Enum.Parse(typeof(FontStyle), parts[2]));
            }
        }
    }

    public class XRPageInfo : XRControl
    {
        public PageInfo PageInfo { get; set; } = PageInfo.NumberOfTotal;

        public string TextFormatString { get; set; }

        protected internal override void SaveLayout(XElement element)
        {
            base.SaveLayout(element);
            LayoutXml.Set(element, "PageInfo", PageInfo.ToString());
            LayoutXml.Set(element, "TextFormatString", TextFormatString);
        }

        protected internal override void LoadLayout(XElement element)
        {
            base.LoadLayout(element);
            var pageInfo = LayoutXml.Get(element, "PageInfo");
            PageInfo = pageInfo == null ? PageInfo.NumberOfTotal : (PageInfo)Enum.Parse(typeof(PageInfo), pageInfo);
            TextFormatString = LayoutXml.Get(element, "TextFormatString");
        }
    }

    public enum SummaryRunning
    {
        None,
        Group,
        Page,
        Report
    }

    public class XRSummary
    {
        private object result;

        public SummaryRunning Running { get; set; }

        /// <summary>The value the summary gave when its label was last printed.</summary>
        public object GetResult() => result;

        internal void SetResult(object value) => result = value;
    }

    public abstract class Band : XRControl
    {
        protected Band()
        {
            SubBands = new SubBandCollection(this);
        }

        public SubBandCollection SubBands { get; }

        protected internal override IEnumerable<XRControl> GetChildren() => Controls.Concat(SubBands);

        protected internal override void SaveLayout(XElement element)
        {
            base.SaveLayout(element);
            LayoutXml.SaveControls(element, "SubBands", SubBands);
        }

        protected internal override void LoadLayout(XElement element)
        {
            base.LoadLayout(element);
            SubBands.Clear();
            foreach (var band in LayoutXml.LoadControls(element, "SubBands"))
            {
                SubBands.Add((SubBand)band);
            }
        }
    }

    public class SubBand : Band
    {
    }

    public class DetailBand : Band
    {
    }

    public class ReportHeaderBand : Band
    {
    }

    public class ReportFooterBand : Band
    {
    }

    public class PageHeaderBand : Band
    {
    }

    public class PageFooterBand : Band
    {
    }

    public abstract class GroupBand : Band
    {
        public int Level { get; set; }

        protected internal override void SaveLayout(XElement element)
        {
            base.SaveLayout(element);
            LayoutXml.Set(element, "Level", Level.ToString(CultureInfo.InvariantCulture));
        }

        protected internal override void LoadLayout(XElement element)
        {
            base.LoadLayout(element);
            Level = int.Parse(LayoutXml.Get(element, "Level") ?? "0", CultureInfo.InvariantCulture);
        }
    }

    public class GroupHeaderBand : GroupBand
    {
        public GroupFieldCollection GroupFields { get; } = new GroupFieldCollection();

        protected internal override void SaveLayout(XElement element)
        {
            base.SaveLayout(element);
            LayoutXml.SaveItems(element, "GroupFields", GroupFields, (f, e) =>
            {
                LayoutXml.Set(e, "FieldName", f.FieldName);
                LayoutXml.Set(e, "SortOrder", f.SortOrder.ToString());
            });
        }

        protected internal override void LoadLayout(XElement element)
        {
            base.LoadLayout(element);
            GroupFields.Clear();
            foreach (var item in LayoutXml.Items(element, "GroupFields"))
            {
                GroupFields.Add(new GroupField(LayoutXml.Get(item, "FieldName"),
                    (XRColumnSortOrder)Enum.Parse(typeof(XRColumnSortOrder), LayoutXml.Get(item, "SortOrder") ?? "Ascending")));
            }
        }
    }

    public class GroupFooterBand : GroupBand
    {
    }

    public enum XRColumnSortOrder
    {
        None,
        Ascending,
        Descending
    }

    public class GroupField
    {
        public GroupField()
        {
        }

        public GroupField(string fieldName, XRColumnSortOrder sortOrder)
        {
            FieldName = fieldName;
            SortOrder = sortOrder;
        }

        public string FieldName { get; set; }

        public XRColumnSortOrder SortOrder { get; set; } = XRColumnSortOrder.Ascending;
    }

    public class ExpressionBinding
    {
        public ExpressionBinding()
        {
        }

        public ExpressionBinding(string eventName, string propertyName, string expression)
        {
            EventName = eventName;
            PropertyName = propertyName;
            Expression = expression;
        }

        public string EventName { get; set; }

        public string PropertyName { get; set; }

        public string Expression { get; set; }
    }
}
