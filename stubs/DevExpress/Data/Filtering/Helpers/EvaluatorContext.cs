// Stands in for the evaluation side of DevExpress.Data.Filtering.Helpers (DevExpress.Data): the row, its
// list, the enclosing row (for [^.Field]), the report parameters and the rows a summary (sumSum, ...) runs over.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;
using DevExpress.Data.Filtering.Exceptions;

namespace DevExpress.Data.Filtering.Helpers
{
    /// <summary>A list of rows with the properties its rows expose.</summary>
    public sealed class EvaluatorRows
    {
        public EvaluatorRows(IList rows, PropertyDescriptorCollection properties)
        {
            Rows = rows ?? new object[0];
            Properties = properties;
        }

        public IList Rows { get; }

        public PropertyDescriptorCollection Properties { get; }

        public static EvaluatorRows For(object list)
        {
            if (list is IListSource source)
            {
                list = source.GetList();
            }

            var rows = list as IList ?? new object[0];
            PropertyDescriptorCollection properties = null;
            if (list is ITypedList typed)
            {
                properties = typed.GetItemProperties(null);
            }
            else if (rows.Count > 0 && rows[0] != null)
            {
                properties = TypeDescriptor.GetProperties(rows[0]);
            }

            return new EvaluatorRows(rows, properties);
        }
    }

    public class EvaluatorContext
    {
        public EvaluatorContext(EvaluatorRows owner, object row, EvaluatorContext parent)
        {
            Owner = owner;
            Row = row;
            Parent = parent;
            if (parent != null)
            {
                ParameterResolver = parent.ParameterResolver;
                ValueResolver = parent.ValueResolver;
                ThrowOnUnknownName = parent.ThrowOnUnknownName;
            }
        }

        public EvaluatorRows Owner { get; }

        public object Row { get; }

        public EvaluatorContext Parent { get; }

        /// <summary>Gives a report parameter's value by name.</summary>
        public Func<string, object> ParameterResolver { get; set; }

        /// <summary>Gives names the row does not hold (calculated fields); returns false when unknown.</summary>
        public Func<object, string, Tuple<bool, object>> ValueResolver { get; set; }

        /// <summary>The rows sumXxx functions run over; the owner list when not set.</summary>
        public IList<EvaluatorContext> SummaryScope { get; set; }

        public bool ThrowOnUnknownName { get; set; }

        public EvaluatorContext CreateChild(EvaluatorRows rows, object row) => new EvaluatorContext(rows, row, this);

        public object GetValue(string name)
        {
            var descriptor = Owner?.Properties?.Find(name, true);
            if (descriptor != null && Row != null)
            {
                return descriptor.GetValue(Row);
            }

            var resolved = ValueResolver?.Invoke(Row, name);
            if (resolved != null && resolved.Item1)
            {
                return resolved.Item2;
            }

            if (ThrowOnUnknownName)
            {
                throw new CriteriaParserException("Unknown field [" + name + "]");
            }

            return null;
        }

        public object GetParameter(string name)
        {
            if (ParameterResolver == null)
            {
                throw new CriteriaParserException("Unknown parameter " + name);
            }
            return ParameterResolver(name);
        }

        public EvaluatorRows GetCollection(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return Owner;
            }
            return EvaluatorRows.For(GetValue(name));
        }

        public object Summarize(string function, CriteriaOperator expression)
        {
            var scope = SummaryScope;
            if (scope == null)
            {
                var rows = new List<EvaluatorContext>();
                foreach (var row in Owner.Rows)
                {
                    rows.Add(new EvaluatorContext(Owner, row, Parent) { ParameterResolver = ParameterResolver, ValueResolver = ValueResolver });
                }
                scope = rows;
            }
            return Aggregate(function, scope, expression);
        }

        public static object Aggregate(string function, IList<EvaluatorContext> rows, CriteriaOperator expression)
        {
            var name = function.ToLowerInvariant();
            if (name == "count") return rows.Count;
            if (name == "exists") return rows.Count > 0;

            var values = new List<object>();
            foreach (var row in rows)
            {
                var value = expression?.Evaluate(row);
                if (value != null && !(value is DBNull) && !(value is string s && s.Length == 0 && name != "min" && name != "max"))
                {
                    values.Add(value);
                }
            }

            switch (name)
            {
                case "sum":
                    decimal sum = 0;
                    foreach (var v in values) sum += ToDecimal(v);
                    return sum;
                case "avg":
                    if (values.Count == 0) return null;
                    decimal total = 0;
                    foreach (var v in values) total += ToDecimal(v);
                    return total / values.Count;
                case "min":
                case "max":
                    object best = null;
                    foreach (var v in values)
                    {
                        if (best == null || (name == "min" ? Compare(v, best) < 0 : Compare(v, best) > 0)) best = v;
                    }
                    return best;
                case "first": return values.Count > 0 ? values[0] : null;
                case "last": return values.Count > 0 ? values[values.Count - 1] : null;
                default: throw new CriteriaParserException("Unknown aggregate " + function);
            }
        }

        public static bool ToBoolean(object value)
        {
            switch (value)
            {
                case null: return false;
                case bool b: return b;
                case string s: return bool.TryParse(s, out var parsed) ? parsed : s.Length > 0;
                default: return IsNumber(value) ? ToDecimal(value) != 0 : true;
            }
        }

        public static decimal ToDecimal(object value)
        {
            switch (value)
            {
                case null: return 0;
                case bool b: return b ? 1 : 0;
                case string s: return decimal.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out var parsed) ? parsed : 0;
                default: return Convert.ToDecimal(value, CultureInfo.InvariantCulture);
            }
        }

        public static string ToText(object value) =>
            value == null || value is DBNull ? string.Empty : Convert.ToString(value, CultureInfo.CurrentCulture);

        public static bool IsNumber(object value) =>
            value is byte || value is short || value is int || value is long || value is float || value is double || value is decimal
            || value is sbyte || value is ushort || value is uint || value is ulong;

        public static int Compare(object left, object right)
        {
            if (left is DBNull) left = null;
            if (right is DBNull) right = null;
            if (left == null || right == null)
            {
                return left == null ? (right == null ? 0 : -1) : 1;
            }

            if (IsNumber(left) || IsNumber(right) || left is bool || right is bool)
            {
                if ((IsNumber(left) || left is bool || decimal.TryParse(left.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out _))
                    && (IsNumber(right) || right is bool || decimal.TryParse(right.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out _)))
                {
                    return ToDecimal(left).CompareTo(ToDecimal(right));
                }
            }

            if (left is DateTime || right is DateTime)
            {
                var l = left is DateTime ld ? ld : DateTime.Parse(left.ToString(), CultureInfo.InvariantCulture);
                var r = right is DateTime rd ? rd : DateTime.Parse(right.ToString(), CultureInfo.InvariantCulture);
                return l.CompareTo(r);
            }

            return string.Compare(left.ToString(), right.ToString(), StringComparison.OrdinalIgnoreCase);
        }

        public static bool Like(string value, string pattern)
        {
            var regex = "^" + Regex.Escape(pattern).Replace("%", ".*").Replace("_", ".") + "$";
            return Regex.IsMatch(value, regex, RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }
    }
}
