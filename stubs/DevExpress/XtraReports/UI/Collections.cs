// Stands in for the collections of DevExpress.XtraReports.UI (DevExpress.XtraReports): controls, bands,
// sub-bands, expression bindings, group fields, calculated fields and the report's component storage.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DevExpress.XtraReports.UI
{
    /// <summary>A list whose items get the owner as their parent.</summary>
    public class XRControlCollectionBase<T> : Collection<T> where T : XRControl
    {
        private readonly XRControl owner;

        public XRControlCollectionBase(XRControl owner)
        {
            this.owner = owner;
        }

        public int Capacity { get; set; }

        public void AddRange(T[] items)
        {
            foreach (var item in items)
            {
                Add(item);
            }
        }

        protected override void InsertItem(int index, T item)
        {
            item.Parent = owner;
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, T item)
        {
            item.Parent = owner;
            base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Parent = null;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var item in this)
            {
                item.Parent = null;
            }
            base.ClearItems();
        }
    }

    public class XRControlCollection : XRControlCollectionBase<XRControl>
    {
        public XRControlCollection(XRControl owner) : base(owner)
        {
        }
    }

    public class BandCollection : XRControlCollectionBase<Band>
    {
        public BandCollection(XRControl owner) : base(owner)
        {
        }
    }

    public class SubBandCollection : XRControlCollectionBase<SubBand>
    {
        public SubBandCollection(XRControl owner) : base(owner)
        {
        }
    }

    public class ExpressionBindingCollection : Collection<ExpressionBinding>
    {
        public ExpressionBinding this[string eventName, string propertyName] =>
            this.FirstOrDefault(b => string.Equals(b.EventName, eventName, StringComparison.OrdinalIgnoreCase)
                && string.Equals(b.PropertyName, propertyName, StringComparison.OrdinalIgnoreCase));
    }

    public class GroupFieldCollection : Collection<GroupField>
    {
        public void AddRange(GroupField[] fields)
        {
            foreach (var field in fields)
            {
                Add(field);
            }
        }
    }

    public class CalculatedFieldCollection : Collection<CalculatedField>
    {
    }

    /// <summary>Components of a report, such as its data sources.</summary>
    public class ComponentCollection : Collection<object>
    {
    }

    public enum FieldType
    {
        None,
        String,
        DateTime,
        TimeSpan,
        Byte,
        Int16,
        Int32,
        Float,
        Double,
        Decimal,
        Boolean,
        Guid
    }

    public class GetValueEventArgs : EventArgs
    {
        public GetValueEventArgs(object row)
        {
            Row = row;
        }

        public object Row { get; }

        public object Value { get; set; }
    }

    public delegate void GetValueEventHandler(object sender, GetValueEventArgs e);

    /// <summary>A column computed per row, from its expression or its GetValue handlers.</summary>
    public class CalculatedField
    {
        public string Name { get; set; }

        public string DataMember { get; set; }

        public string Expression { get; set; }

        public FieldType FieldType { get; set; }

        public event GetValueEventHandler GetValue;

        internal bool HasGetValueHandlers => GetValue != null;

        internal object RaiseGetValue(object row)
        {
            var args = new GetValueEventArgs(row);
            GetValue?.Invoke(this, args);
            return args.Value;
        }
    }
}
