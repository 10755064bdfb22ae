// Stands in for DevExpress.Data.Filtering.Helpers.ExpressionEvaluator (DevExpress.Data): evaluates a criteria
// over rows described by a property descriptor collection, and filters a list by it.
using System.Collections;
using System.ComponentModel;

namespace DevExpress.Data.Filtering.Helpers
{
    public class ExpressionEvaluator
    {
        private readonly PropertyDescriptorCollection properties;
        private readonly CriteriaOperator criteria;

        public ExpressionEvaluator(PropertyDescriptorCollection properties, string criteria)
            : this(properties, CriteriaOperator.Parse(criteria))
        {
        }

        public ExpressionEvaluator(PropertyDescriptorCollection properties, CriteriaOperator criteria)
        {
            this.properties = properties;
            this.criteria = criteria;
        }

        public object Evaluate(object row)
        {
            return criteria?.Evaluate(CreateContext(new EvaluatorRows(new[] { row }, properties), row));
        }

        /// <summary>Returns the rows of the list that fit the criteria, in list order.</summary>
        public ICollection Filter(IEnumerable list)
        {
            var rows = new ArrayList();
            foreach (var row in list)
            {
                rows.Add(row);
            }

            var owner = new EvaluatorRows(rows, properties);
            var result = new ArrayList();
            foreach (var row in rows)
            {
                if (criteria == null || EvaluatorContext.ToBoolean(criteria.Evaluate(CreateContext(owner, row))))
                {
                    result.Add(row);
                }
            }
            return result;
        }

        private static EvaluatorContext CreateContext(EvaluatorRows owner, object row) =>
            new EvaluatorContext(owner, row, null) { ThrowOnUnknownName = true };
    }
}
