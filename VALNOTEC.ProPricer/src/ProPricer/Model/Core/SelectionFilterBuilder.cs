/*
 * Turns an ordered list of selection criteria into a single predicate over objects. Each criterion
 * carries a field test, a logical operator and counts of opening and closing brackets. GetFilter
 * keeps a stack of partial expressions: opening brackets push a frame, each item's field filter is
 * folded into the top frame through Combine, and closing brackets pop a frame into its parent. The
 * resulting tree of And, Or and field filters is evaluated when the returned delegate is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using VALNOTEC.Core.Collections;

using VALNOTEC.ProPricer.Data;

using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using static VALNOTEC.ProPricer.Model.General.Selection;

using Field = VALNOTEC.ProPricer.Model.General.Selection.Field;

namespace VALNOTEC.ProPricer.Model.Core
{
    internal static class SelectionFilterBuilder
    {
        internal static Func<object, bool> GetFilter(SelectionCriteria source)
        {
            var expressions = new DequeBuffer<FilterExpression>(0);

            // The root frame stays at index 0 and receives every group once it is closed.
            expressions.Add(new FilterExpression());
            for (int i = 0; i < source.Count; i++)
            {
                SelectionCriteriaItem item = source[i];
                SelectionCriteriaItemDataBuffer data = source[i].DataBuffer;
                // Brackets that open and close on the same item enclose only that item, so the
                // matching pairs are cancelled before the stack is touched.
                var minBrackets = (byte)Math.Min(data.LeftBrackets, data.RightBrackets);
                int bracketUnmatched;

                bracketUnmatched = data.LeftBrackets - minBrackets;
                if (bracketUnmatched != 0)
                {
                    // The first new frame keeps the item's operator, which later joins the whole
                    // group to what precedes it; inner frames get the default operator. Example:
                    // A, then B with Or and one opening bracket, then C with And and one closing
                    // bracket, gives A || (B && C).
                    expressions.Add(new FilterExpression(data.LogicalOperator));
                    while (--bracketUnmatched != 0)
                        expressions.Add(new FilterExpression());
                }
                {
                    FilterExpression expressionTopPrevious = expressions.GetAtBack();
                    // In an empty frame Combine returns the new filter alone, so the operator of
                    // the first item in a group or in the whole list has no effect.
                    expressionTopPrevious.Filter = Combine(expressionTopPrevious.Filter, Filter.Field(item), data.LogicalOperator);
                    expressions[expressions.Count - 1] = expressionTopPrevious;
                }

                bracketUnmatched = data.RightBrackets - minBrackets;
                while (bracketUnmatched-- != 0)
                {
                    // Each unmatched closing bracket pops a finished group and joins it to the
                    // enclosing frame with the operator saved when the group was opened.
                    FilterExpression expressionTop = expressions.RemoveFromBack();
                    FilterExpression expressionTopPrevious = expressions.GetAtBack();
                    expressionTopPrevious.Filter = Combine(expressionTopPrevious.Filter, expressionTop.Filter, expressionTop.Operation);
                    expressions[expressions.Count - 1] = expressionTopPrevious;
                }
            }
            return expressions[0].Filter.Matches;
        }

        private static Filter Combine(Filter left, Filter right, SelectionCriteriaLogicalOperator operation)
        {
            if (left == null)
                return right;

            return operation == SelectionCriteriaLogicalOperator.And ? Filter.And(left, right) : Filter.Or(left, right);
        }

        /// <summary>
        /// Holds one null element. It stands in for the criteria when an item has no values, and
        /// for the value list when the field is not defined on the target, so the comparator still
        /// runs once against null.
        /// </summary>
        private static readonly object[] EmptySet = new object[1];

        /// <summary>
        /// One stack frame: Operation joins the group to its parent, and Filter stays null until
        /// the group receives its first item.
        /// </summary>
        private struct FilterExpression
        {
            public SelectionCriteriaLogicalOperator Operation;
            public Filter Filter;

            public FilterExpression(SelectionCriteriaLogicalOperator? operation)
            {
                this.Operation = operation.GetValueOrDefault();
                this.Filter = null;
            }
        }

        private abstract class Filter
        {
            public abstract bool Matches(object target);

            /// <summary>
            /// Null operands pass through, so combining with an empty side creates no node.
            /// </summary>
            public static Filter And(Filter left, Filter right)
            {
                if (left == null)
                    return right;
                if (right == null)
                    return left;
                return new AndFilter { left = left, right = right };
            }

            public static Filter Or(Filter left, Filter right)
            {
                if (left == null)
                    return right;
                if (right == null)
                    return left;
                return new OrFilter { left = left, right = right };
            }

            public static Filter Field(SelectionCriteriaItem source)
            {
                return new FieldFilter
                {
                    field = source.DataBuffer.Field,
                    function = source.DataBuffer.Function,
                    comparatorType = source.DataBuffer.ComparatorType,
                    criteria = source.DataBuffer.Value.Count != 0 ? source.DataBuffer.Value.ToArray() : SelectionFilterBuilder.EmptySet
                };
            }

            private sealed class AndFilter : Filter
            {
                public Filter left, right;

                public override bool Matches(object target)
                {
                    return this.left.Matches(target) && this.right.Matches(target);
                }
            }

            private sealed class OrFilter : Filter
            {
                public Filter left, right;

                public override bool Matches(object target)
                {
                    return this.left.Matches(target) || this.right.Matches(target);
                }
            }

            private sealed class FieldFilter : Filter
            {
                public Field field;
                public SelectionCriteriaFunctionType function;
                public SelectionCriteriaComparatorType comparatorType;
                public object[] criteria;

                /// <summary>
                /// Succeeds if any of the field's values, after the optional function, matches the
                /// criteria.
                /// </summary>
                public override bool Matches(object target)
                {
                    object targetProperty = this.field.SelectItem(target);
                    Type sourceType = this.field.GetValueType(targetProperty);

                    Func<object, object> evaluator = null;

                    // A nonzero function replaces the type used to find the comparator with the
                    // function's output type. If no function or comparator exists for the type,
                    // the item evaluates to false instead of throwing.
                    if (this.function != 0)
                    {
                        SelectionCriteriaFunction.FunctionInfo function = SelectionCriteriaFunction.GetInfo(this.function, sourceType);
                        if (function == null)
                            return false;
                        sourceType = function.OutputType;
                        evaluator = function.Evaluator;
                    }

                    Comparator comparator = Comparators.Find(sourceType, this.comparatorType);

                    if (comparator == null)
                        return false;

                    IEnumerable<object> values;
                    // A null or undefined field is tested as a single null value instead of being
                    // skipped.
                    if (targetProperty != null && this.field.IsDefined(targetProperty))
                        values = this.field.GetValues(targetProperty, this.criteria);
                    else
                        values = SelectionFilterBuilder.EmptySet;

                    foreach (object value in values)
                    {
                        object evaluatedValue = evaluator != null ? evaluator(value) : value;
                        if (comparator.Matches(evaluatedValue, this.criteria))
                            return true;
                    }

                    return false;
                }
            }
        }
    }
}
