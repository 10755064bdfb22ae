// Stands in for DevExpress.Data.Filtering.CriteriaOperator (DevExpress.Data): the criteria language parser
// for the forms the reports use: [Field] and [^.Field] references, [Parameters].[Name] and ?Name, literals,
// arithmetic, comparisons, And/Or/Not, functions (Iif, Len, FormatString, sumSum, ...) and [Collection][filter].Sum(expr).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using DevExpress.Data.Filtering.Exceptions;
using DevExpress.Data.Filtering.Helpers;

namespace DevExpress.Data.Filtering
{
    public abstract class CriteriaOperator
    {
        public static CriteriaOperator Parse(string criteria)
        {
            if (criteria == null || criteria.Trim().Length == 0)
            {
                return null;
            }

            return new CriteriaParser(criteria).ParseAll();
        }

        public abstract object Evaluate(EvaluatorContext context);
    }

    public sealed class OperandValue : CriteriaOperator
    {
        public OperandValue(object value) { Value = value; }
        public object Value { get; }
        public override object Evaluate(EvaluatorContext context) => Value;
    }

    public sealed class OperandProperty : CriteriaOperator
    {
        public OperandProperty(string propertyName, int parentLevel)
        {
            PropertyName = propertyName;
            ParentLevel = parentLevel;
        }

        public string PropertyName { get; }

        /// <summary>How many ^. steps lead to the row the name is read from.</summary>
        public int ParentLevel { get; }

        public override object Evaluate(EvaluatorContext context)
        {
            var target = context;
            for (var i = 0; i < ParentLevel && target != null; i++)
            {
                target = target.Parent;
            }

            if (target == null)
            {
                throw new CriteriaParserException("No parent row for [^." + PropertyName + "]");
            }

            return target.GetValue(PropertyName);
        }
    }

    public sealed class OperandParameter : CriteriaOperator
    {
        public OperandParameter(string parameterName) { ParameterName = parameterName; }
        public string ParameterName { get; }
        public override object Evaluate(EvaluatorContext context) => context.GetParameter(ParameterName);
    }

    public sealed class UnaryOperator : CriteriaOperator
    {
        public UnaryOperator(string operatorType, CriteriaOperator operand)
        {
            OperatorType = operatorType;
            Operand = operand;
        }

        public string OperatorType { get; }
        public CriteriaOperator Operand { get; }

        public override object Evaluate(EvaluatorContext context)
        {
            var value = Operand.Evaluate(context);
            switch (OperatorType)
            {
                case "not": return !EvaluatorContext.ToBoolean(value);
                case "-": return value == null ? null : (object)(-EvaluatorContext.ToDecimal(value));
                case "isnull": return value == null || value is DBNull;
                default: return value;
            }
        }
    }

    public sealed class BinaryOperator : CriteriaOperator
    {
        public BinaryOperator(CriteriaOperator left, CriteriaOperator right, string operatorType)
        {
            LeftOperand = left;
            RightOperand = right;
            OperatorType = operatorType;
        }

        public CriteriaOperator LeftOperand { get; }
        public CriteriaOperator RightOperand { get; }
        public string OperatorType { get; }

        public override object Evaluate(EvaluatorContext context)
        {
            if (OperatorType == "and")
            {
                return EvaluatorContext.ToBoolean(LeftOperand.Evaluate(context)) && EvaluatorContext.ToBoolean(RightOperand.Evaluate(context));
            }

            if (OperatorType == "or")
            {
                return EvaluatorContext.ToBoolean(LeftOperand.Evaluate(context)) || EvaluatorContext.ToBoolean(RightOperand.Evaluate(context));
            }

            var left = LeftOperand.Evaluate(context);
            var right = RightOperand.Evaluate(context);
            switch (OperatorType)
            {
                case "+":
                    if (left is string || right is string)
                    {
                        return EvaluatorContext.ToText(left) + EvaluatorContext.ToText(right);
                    }
                    return Arithmetic(left, right, (a, b) => a + b);
                case "-": return Arithmetic(left, right, (a, b) => a - b);
                case "*": return Arithmetic(left, right, (a, b) => a * b);
                case "/": return Arithmetic(left, right, (a, b) => b == 0 ? (decimal?)null : a / b);
                case "%": return Arithmetic(left, right, (a, b) => b == 0 ? (decimal?)null : a % b);
                case "=": return EvaluatorContext.Compare(left, right) == 0;
                case "<>": return EvaluatorContext.Compare(left, right) != 0;
                case "<": return EvaluatorContext.Compare(left, right) < 0;
                case "<=": return EvaluatorContext.Compare(left, right) <= 0;
                case ">": return EvaluatorContext.Compare(left, right) > 0;
                case ">=": return EvaluatorContext.Compare(left, right) >= 0;
                case "like": return EvaluatorContext.Like(EvaluatorContext.ToText(left), EvaluatorContext.ToText(right));
                default: throw new CriteriaParserException("Unknown operator " + OperatorType);
            }
        }

        /// <summary>
        /// Here both operands become decimal and so does the result, so 2 + 3 gives 5m rather than
        /// 5. The DevExpress evaluator keeps the operands' numeric type, so two ints give an int.
        /// </summary>
        private static object Arithmetic(object left, object right, Func<decimal, decimal, decimal?> operation)
        {
            if (left == null || right == null || left is DBNull || right is DBNull)
            {
                return null;
            }

            return operation(EvaluatorContext.ToDecimal(left), EvaluatorContext.ToDecimal(right));
        }
    }

    public sealed class FunctionOperator : CriteriaOperator
    {
        public FunctionOperator(string name, IList<CriteriaOperator> operands)
        {
            Name = name;
            Operands = operands;
        }

        public string Name { get; }
        public IList<CriteriaOperator> Operands { get; }

        public override object Evaluate(EvaluatorContext context)
        {
            var name = Name.ToLowerInvariant();
            if (name == "iif")
            {
                // Iif(c1, v1, c2, v2, ..., else)
                var i = 0;
                for (; i + 1 < Operands.Count; i += 2)
                {
                    if (EvaluatorContext.ToBoolean(Operands[i].Evaluate(context)))
                    {
                        return Operands[i + 1].Evaluate(context);
                    }
                }
                return i < Operands.Count ? Operands[i].Evaluate(context) : null;
            }

            if (name.StartsWith("sum") && name.Length > 3 && Operands.Count <= 1)
            {
                return context.Summarize(name.Substring(3), Operands.Count == 0 ? null : Operands[0]);
            }

            var args = new object[Operands.Count];
            for (var i = 0; i < args.Length; i++)
            {
                args[i] = Operands[i].Evaluate(context);
            }

            switch (name)
            {
                case "len": return args[0] == null ? 0 : EvaluatorContext.ToText(args[0]).Length;
                case "isnull": return args.Length == 1 ? (object)(args[0] == null || args[0] is DBNull) : (args[0] ?? args[1]);
                case "isnullorempty": return args[0] == null || EvaluatorContext.ToText(args[0]).Length == 0;
                case "tostr": return EvaluatorContext.ToText(args[0]);
                case "trim": return EvaluatorContext.ToText(args[0]).Trim();
                case "upper": return EvaluatorContext.ToText(args[0]).ToUpperInvariant();
                case "lower": return EvaluatorContext.ToText(args[0]).ToLowerInvariant();
                case "concat": return string.Concat(Array.ConvertAll(args, EvaluatorContext.ToText));
                case "contains": return EvaluatorContext.ToText(args[0]).IndexOf(EvaluatorContext.ToText(args[1]), StringComparison.OrdinalIgnoreCase) >= 0;
                case "startswith": return EvaluatorContext.ToText(args[0]).StartsWith(EvaluatorContext.ToText(args[1]), StringComparison.OrdinalIgnoreCase);
                case "endswith": return EvaluatorContext.ToText(args[0]).EndsWith(EvaluatorContext.ToText(args[1]), StringComparison.OrdinalIgnoreCase);
                case "abs": return Math.Abs(EvaluatorContext.ToDecimal(args[0]));
                case "round": return Math.Round(EvaluatorContext.ToDecimal(args[0]), args.Length > 1 ? (int)EvaluatorContext.ToDecimal(args[1]) : 0);
                case "formatstring":
                    var rest = new object[args.Length - 1];
                    Array.Copy(args, 1, rest, 0, rest.Length);
                    return string.Format(CultureInfo.CurrentCulture, EvaluatorContext.ToText(args[0]), rest);
                case "today": return DateTime.Today;
                case "now": return DateTime.Now;
                // This stub knows only the functions listed above, plus Iif and the sum prefix,
                // and any other name throws. DevExpress criteria support many more functions, for
                // example Substring, Replace and the date functions such as AddDays.
                default: throw new CriteriaParserException("Unknown function " + Name);
            }
        }
    }

    /// <summary>
    /// [Collection][Condition].Aggregate(Expression); an empty collection name stands for the rows of the
    /// current data list.
    /// </summary>
    public sealed class AggregateOperand : CriteriaOperator
    {
        public AggregateOperand(string collectionProperty, CriteriaOperator condition, string aggregate, CriteriaOperator aggregatedExpression)
        {
            CollectionProperty = collectionProperty;
            Condition = condition;
            Aggregate = aggregate;
            AggregatedExpression = aggregatedExpression;
        }

        public string CollectionProperty { get; }
        public CriteriaOperator Condition { get; }
        public string Aggregate { get; }
        public CriteriaOperator AggregatedExpression { get; }

        public override object Evaluate(EvaluatorContext context)
        {
            var rows = context.GetCollection(CollectionProperty);
            var selected = new List<EvaluatorContext>();
            foreach (var row in rows.Rows)
            {
                var inner = context.CreateChild(rows, row);
                if (Condition == null || EvaluatorContext.ToBoolean(Condition.Evaluate(inner)))
                {
                    selected.Add(inner);
                }
            }

            return EvaluatorContext.Aggregate(Aggregate, selected, AggregatedExpression);
        }
    }

    internal sealed class CriteriaParser
    {
        private readonly string text;
        private int position;

        public CriteriaParser(string text)
        {
            this.text = text;
        }

        public CriteriaOperator ParseAll()
        {
            var result = ParseOr();
            SkipSpaces();
            if (position < text.Length)
            {
                throw Error("Unexpected '" + text[position] + "'");
            }
            return result;
        }

        private CriteriaParserException Error(string message) =>
            new CriteriaParserException(message + " at position " + position + " in '" + text + "'");

        private void SkipSpaces()
        {
            while (position < text.Length && char.IsWhiteSpace(text[position]))
            {
                position++;
            }
        }

        private bool TryWord(string word)
        {
            SkipSpaces();
            if (string.Compare(text, position, word, 0, word.Length, StringComparison.OrdinalIgnoreCase) == 0
                && (position + word.Length >= text.Length || !char.IsLetterOrDigit(text[position + word.Length])))
            {
                position += word.Length;
                return true;
            }
            return false;
        }

        private bool TrySymbol(string symbol)
        {
            SkipSpaces();
            if (string.CompareOrdinal(text, position, symbol, 0, symbol.Length) == 0)
            {
                position += symbol.Length;
                return true;
            }
            return false;
        }

        private void Expect(string symbol)
        {
            if (!TrySymbol(symbol))
            {
                throw Error("'" + symbol + "' expected");
            }
        }

        private CriteriaOperator ParseOr()
        {
            var left = ParseAnd();
            while (TryWord("Or") || TrySymbol("||"))
            {
                left = new BinaryOperator(left, ParseAnd(), "or");
            }
            return left;
        }

        private CriteriaOperator ParseAnd()
        {
            var left = ParseNot();
            while (TryWord("And") || TrySymbol("&&"))
            {
                left = new BinaryOperator(left, ParseNot(), "and");
            }
            return left;
        }

        private CriteriaOperator ParseNot()
        {
            if (TryWord("Not") || TrySymbol("!"))
            {
                return new UnaryOperator("not", ParseNot());
            }
            return ParseComparison();
        }

        private CriteriaOperator ParseComparison()
        {
            var left = ParseAdditive();
            string op = null;
            if (TrySymbol("==")) op = "=";
            else if (TrySymbol("<>") || TrySymbol("!=")) op = "<>";
            else if (TrySymbol("<=")) op = "<=";
            else if (TrySymbol(">=")) op = ">=";
            else if (TrySymbol("=")) op = "=";
            else if (TrySymbol("<")) op = "<";
            else if (TrySymbol(">")) op = ">";
            else if (TryWord("Like")) op = "like";
            else if (TryWord("Is"))
            {
                var negate = TryWord("Not");
                if (!TryWord("Null"))
                {
                    throw Error("Null expected");
                }
                CriteriaOperator isNull = new UnaryOperator("isnull", left);
                return negate ? new UnaryOperator("not", isNull) : isNull;
            }

            // The only binary forms parsed here are these comparisons, Like and Is [Not] Null. The
            // DevExpress parser also reads In (...) and Between(...), which here end parsing with
            // an "Unexpected" error.
            return op == null ? left : new BinaryOperator(left, ParseAdditive(), op);
        }

        private CriteriaOperator ParseAdditive()
        {
            var left = ParseMultiplicative();
            while (true)
            {
                if (TrySymbol("+")) left = new BinaryOperator(left, ParseMultiplicative(), "+");
                else if (TrySymbol("-")) left = new BinaryOperator(left, ParseMultiplicative(), "-");
                else return left;
            }
        }

        private CriteriaOperator ParseMultiplicative()
        {
            var left = ParseUnary();
            while (true)
            {
                if (TrySymbol("*")) left = new BinaryOperator(left, ParseUnary(), "*");
                else if (TrySymbol("/")) left = new BinaryOperator(left, ParseUnary(), "/");
                else if (TrySymbol("%")) left = new BinaryOperator(left, ParseUnary(), "%");
                else return left;
            }
        }

        private CriteriaOperator ParseUnary()
        {
            if (TrySymbol("-"))
            {
                return new UnaryOperator("-", ParseUnary());
            }
            return ParsePrimary();
        }

        private CriteriaOperator ParsePrimary()
        {
            SkipSpaces();
            if (position >= text.Length)
            {
                throw Error("Operand expected");
            }

            var c = text[position];
            if (c == '(')
            {
                position++;
                var inner = ParseOr();
                Expect(")");
                return inner;
            }

            if (c == '\'')
            {
                return new OperandValue(ReadString());
            }

            if (c == '#')
            {
                var end = text.IndexOf('#', position + 1);
                if (end < 0) throw Error("Unclosed date");
                var value = DateTime.Parse(text.Substring(position + 1, end - position - 1), CultureInfo.InvariantCulture);
                position = end + 1;
                return new OperandValue(value);
            }

            if (char.IsDigit(c) || c == '.')
            {
                var start = position;
                while (position < text.Length && (char.IsDigit(text[position]) || text[position] == '.'))
                {
                    position++;
                }
                var number = text.Substring(start, position - start);
                if (position < text.Length && char.IsLetter(text[position]))
                {
                    // The suffix letter is skipped and ignored, and any literal with a point
                    // becomes decimal. DevExpress reads a literal such as 1.5 without a suffix as
                    // double and honours suffixes, so 1.5f is a float and 1.5m a decimal.
                    position++; // type suffix such as m or f
                }
                return number.Contains(".")
                    ? new OperandValue(decimal.Parse(number, CultureInfo.InvariantCulture))
                    : new OperandValue(int.Parse(number, CultureInfo.InvariantCulture));
            }

            if (c == '?')
            {
                position++;
                return new OperandParameter(ReadIdentifier());
            }

            if (c == '[')
            {
                return ParseBracketed();
            }

            if (char.IsLetter(c) || c == '_')
            {
                var name = ReadIdentifier();
                if (string.Equals(name, "True", StringComparison.OrdinalIgnoreCase)) return new OperandValue(true);
                if (string.Equals(name, "False", StringComparison.OrdinalIgnoreCase)) return new OperandValue(false);
                if (string.Equals(name, "Null", StringComparison.OrdinalIgnoreCase)) return new OperandValue(null);
                if (TrySymbol("("))
                {
                    var operands = new List<CriteriaOperator>();
                    if (!TrySymbol(")"))
                    {
                        do
                        {
                            operands.Add(ParseOr());
                        }
                        while (TrySymbol(","));
                        Expect(")");
                    }
                    return new FunctionOperator(name, operands);
                }
                return new OperandProperty(name, 0);
            }

            throw Error("Unexpected '" + c + "'");
        }

        private CriteriaOperator ParseBracketed()
        {
            var name = ReadBracketName();
            if (string.Equals(name, "Parameters", StringComparison.OrdinalIgnoreCase) && TrySymbol("."))
            {
                SkipSpaces();
                return new OperandParameter(text[position] == '[' ? ReadBracketName() : ReadIdentifier());
            }

            SkipSpaces();
            // [Collection][Condition].Aggregate(...) or [Collection].Aggregate(...)
            CriteriaOperator condition = null;
            var isCollection = false;
            if (position < text.Length && text[position] == '[')
            {
                position++;
                condition = TrySymbol("]") ? null : ParseOr();
                if (condition != null) Expect("]");
                isCollection = true;
            }

            var save = position;
            if (TrySymbol("."))
            {
                SkipSpaces();
                if (position < text.Length && char.IsLetter(text[position]))
                {
                    var aggregate = ReadIdentifier();
                    if (TrySymbol("("))
                    {
                        CriteriaOperator expression = TrySymbol(")") ? null : ParseOr();
                        if (expression != null) Expect(")");
                        return new AggregateOperand(name, condition, aggregate, expression);
                    }
                }
                position = save;
            }

            if (isCollection)
            {
                return new AggregateOperand(name, condition, "Exists", null);
            }

            var parentLevel = 0;
            while (name.StartsWith("^."))
            {
                parentLevel++;
                name = name.Substring(2);
            }
            return new OperandProperty(name, parentLevel);
        }

        private string ReadBracketName()
        {
            SkipSpaces();
            if (text[position] != '[') throw Error("'[' expected");
            var end = text.IndexOf(']', position);
            if (end < 0) throw Error("Unclosed '['");
            var name = text.Substring(position + 1, end - position - 1);
            position = end + 1;
            return name;
        }

        private string ReadIdentifier()
        {
            var start = position;
            while (position < text.Length && (char.IsLetterOrDigit(text[position]) || text[position] == '_' || text[position] == '.'))
            {
                position++;
            }
            if (start == position) throw Error("Name expected");
            return text.Substring(start, position - start);
        }

        private string ReadString()
        {
            var result = new StringBuilder();
            position++;
            while (true)
            {
                if (position >= text.Length) throw Error("Unclosed string");
                var c = text[position++];
                if (c == '\'')
                {
                    if (position < text.Length && text[position] == '\'')
                    {
                        result.Append('\'');
                        position++;
                        continue;
                    }
                    return result.ToString();
                }
                result.Append(c);
            }
        }
    }
}
