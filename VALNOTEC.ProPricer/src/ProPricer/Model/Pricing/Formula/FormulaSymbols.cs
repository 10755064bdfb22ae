/*
 * Catalogs the fixed vocabulary of a formula language in static readonly arrays: operators with
 * binding priorities, IF/ELSE/ENDIF keywords, four functions, one ParameterInfo per ParameterType
 * and 100 temporary variables. The Terms constants are the delimiter characters both directions
 * share: the StringBuilder extensions use them to write variables and text literals, quoting names
 * and doubling quotes where text would otherwise end early, and FormulaToken reads those forms
 * back. A FormulaToken marks a half-open span of a source string with a type and an Info object,
 * such as an entry from these catalogs, and its typed accessors return that object only when the
 * token type agrees. GetTextInfo strips brackets and quotes from a token's span and collapses
 * doubled quotes, yielding a TextInfo that matches keys without regard to case. Each ParameterInfo
 * fixes its flags at construction, so the parameter table reflects DataModel.SupportsWorkSchedule
 * as it stood when Parameters was initialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.General;

namespace VALNOTEC.ProPricer.Model.Pricing.Formula
{
    #region Utility methods

    /// <summary>
    /// Extension methods on ParameterType, StringBuilder, string and Enum; the StringBuilder
    /// methods return the same builder so calls can be chained.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// These three hour types exist only when the data model supports work schedules.
        /// </summary>
        public static bool IsWorkSheduleRelated(this ParameterType source) => source == ParameterType.HolidayHours || source == ParameterType.PTOHours || source == ParameterType.OtherHours;
        /// <summary>
        /// These premium parameters are assignable in formulas but hidden from browsing.
        /// </summary>
        public static bool IsPremiumRelated(this ParameterType source) => source == ParameterType.WorkHoursPerWeek || source == ParameterType.PremiumHoursPerWeek || source == ParameterType.PremiumRate;

        #region Formula building

        /// <summary>
        /// Each of these appends one fixed character and returns the builder, e.g.
        /// AppendLeftParenthesis().AppendListSeparator() adds "(,".
        /// </summary>
        public static StringBuilder AppendSpace(this StringBuilder target) => target.Append(' ');
        public static StringBuilder AppendLeftParenthesis(this StringBuilder target) => target.Append(Terms.LeftParenthesis);
        public static StringBuilder AppendRightParenthesis(this StringBuilder target) => target.Append(Terms.RightParenthesis);
        public static StringBuilder AppendListSeparator(this StringBuilder target) => target.Append(Terms.ListSeparator);

        /// <summary>
        /// The input flag picks the bracket pair: braces for inputs, square brackets for outputs. A
        /// null or empty name still gets both brackets, giving {} or [].
        /// </summary>
        public static StringBuilder AppendVariable(this StringBuilder target, string source, bool input)
        {
            char openTermChar = input ? Terms.InputVariableStart : Terms.OutputVariableStart;
            char closeTermChar = input ? Terms.InputVariableEnd : Terms.OutputVariableEnd;

            target.Append(openTermChar);
            // The name is quoted only when it contains the closing bracket, so a name like a]b is
            // written as {'a]b'} rather than ending early.
            if (!string.IsNullOrEmpty(source))
                target.AppendText(source, source.IndexOf(closeTermChar) >= 0);
            return target.Append(closeTermChar);
        }

        /// <summary>
        /// Writes the same text AppendVariable puts between the brackets, using the same quoting
        /// rule, but without the brackets; a null or empty name appends nothing.
        /// </summary>
        public static StringBuilder AppendVariableName(this StringBuilder target, string source, bool input)
        {
            if (string.IsNullOrEmpty(source))
                return target;

            char closeTermChar = input ? Terms.InputVariableEnd : Terms.OutputVariableEnd;
            return target.AppendText(source, source.IndexOf(closeTermChar) >= 0);
        }

        /// <summary>
        /// Always quotes, because AppendText's forceLiteral defaults to true, e.g. abc becomes
        /// 'abc'.
        /// </summary>
        public static StringBuilder AppendTextLiteral(this StringBuilder target, string source) => target.AppendText(source);

        /// <summary>
        /// With forceLiteral false the text is quoted only if it holds a delimiter; inside quotes
        /// each delimiter is doubled, e.g. it's becomes 'it''s'.
        /// </summary>
        static StringBuilder AppendText(this StringBuilder target, string source, bool forceLiteral = true)
        {
            // The null or empty check keeps IndexOf from running on a null source.
            bool hasTerm = !string.IsNullOrEmpty(source) && source.IndexOf(Terms.TextDelimiter) >= 0;
            // Unforced text without a delimiter is written bare, so a variable named abc is
            // written as {abc}.
            if (!forceLiteral && !hasTerm)
                return target.Append(source);

            target.Append(Terms.TextDelimiter);
            // Without a delimiter the text is copied whole; the per-character loop is needed only
            // to double the delimiters.
            if (!hasTerm)
                target.Append(source);
            else
            {
                for (int i = 0; i < source.Length; i++)
                {
                    char c = source[i];
                    target.Append(c);
                    if (c == Terms.TextDelimiter)
                        target.Append(c);
                }
            }

            return target.Append(Terms.TextDelimiter);
        }

        /// <summary>
        /// String forms that run the matching builder method on a new StringBuilder, e.g.
        /// "x".ToVariable(false) gives [x] and "x".ToTextLiteral() gives 'x'.
        /// </summary>
        public static string ToVariable(this string source, bool input) => new StringBuilder().AppendVariable(source, input).ToString();
        public static string ToVariableName(this string source, bool input) => new StringBuilder().AppendVariableName(source, input).ToString();
        public static string ToTextLiteral(this string source) => new StringBuilder().AppendText(source).ToString();

        #endregion

        /// <summary>
        /// Turns an enum member's name into separate words for display; ParameterInfo uses it for
        /// every type without a fixed label.
        /// </summary>
        public static string GetDefaultDisplayName(this Enum source)
        {
            string name = source.ToString();
            var builder = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                // A space goes before an uppercase letter that follows a lowercase one, or that
                // starts a new word after an acronym, e.g. PTOHours gives PTO Hours and OtherHours
                // gives Other Hours.
                if (i > 0 && char.IsUpper(c) &&
                    (!char.IsUpper(name[i - 1]) || i + 1 < name.Length && !char.IsUpper(name[i + 1])))
                    builder.AppendSpace();
                builder.Append(c);
            }
            return builder.ToString();
        }
    }

    #endregion

    #region OperatorInfo

    /// <summary>
    /// Describes one operator: its spelling, category, whether it can be binary, unary or both, and
    /// its binding priority. The entries in this file are created through the Operators helpers.
    /// </summary>
    public sealed class OperatorInfo
    {
        public readonly OperatorCategory Category;
        public readonly OperatorType Type;
        public readonly string Text;
        public readonly DataType ResultType;
        public readonly bool Unary;
        public readonly bool Binary;
        public readonly int Priority;
        public readonly bool Alpha;

        /// <summary>
        /// The defaults describe a unary-only operator with priority -1, which is how Not is built.
        /// The text must be non-empty, because its first character is read to set Alpha.
        /// </summary>
        internal OperatorInfo(OperatorCategory category, OperatorType type, string text, bool binary = false, bool unary = true, int priority = -1)
        {
            Category = category;
            Type = type;
            Text = text;
            // Only math operators give numbers; logical and comparison operators give Boolean.
            ResultType = category == OperatorCategory.Math ? DataType.Numeric : DataType.Boolean;
            Binary = binary;
            Unary = unary;
            Priority = priority;
            // Operators written as words, such as And, are marked Alpha so they can be told apart
            // from symbol operators.
            Alpha = char.IsLetter(text[0]);
        }
    }

    #endregion

    #region FunctionInfo

    /// <summary>
    /// Names and types one expected argument of a function.
    /// </summary>
    public sealed class ArgumentInfo
    {
        public readonly string Name;
        public readonly DataType Type;

        internal ArgumentInfo(string name, DataType type)
        {
            Name = name;
            Type = type;
        }

    }

    /// <summary>
    /// Describes a function by type, name, result type and ordered argument list. The params array
    /// makes the argument count equal the number passed in, e.g. two for Round.
    /// </summary>
    public sealed class FunctionInfo
    {
        public readonly FunctionType Type;
        public readonly string Name;
        public readonly DataType ResultType;
        public readonly ArgumentInfo[] Arguments;

        internal FunctionInfo(FunctionType type, string name, DataType resultType, params ArgumentInfo[] arguments)
        {
            Type = type;
            Name = name;
            ResultType = resultType;
            Arguments = arguments;
        }
    }

    #endregion

    #region KeywordInfo

    /// <summary>
    /// Pairs a keyword type with the text a formula writes for it.
    /// </summary>
    public sealed class KeywordInfo
    {
        public readonly KeywordType Type;
        public readonly string Text;

        internal KeywordInfo(KeywordType type, string text)
        {
            Type = type;
            Text = text;
        }
    }

    #endregion

    #region ParameterInfo

    /// <summary>
    /// One allowed choice of an enum-backed parameter. Value is the member's underlying number as
    /// obtained by Convert.ToInt32, and it is kept alongside the name and display text.
    /// </summary>
    public sealed class ParameterValueInfo
    {
        public readonly string Name;
        public readonly string DisplayName;
        public readonly int Value;

        internal ParameterValueInfo(Enum value)
        {
            Name = EnumDescriptor.GetName(value);
            DisplayName = EnumTextProvider.GetText(value);
            Value = Convert.ToInt32(value);
        }
    }

    /// <summary>
    /// Computes everything about one ParameterType once, in the constructor, and keeps it in
    /// readonly fields. Later changes to DataModel therefore do not alter IsDefined or IsBrowsable.
    /// </summary>
    public sealed class ParameterInfo
    {
        public readonly ParameterType Type;
        public readonly string Name;
        public readonly string DisplayName;
        public readonly string Description;
        public readonly bool IsInput;
        public readonly bool IsAssignable;
        public readonly bool IsDefined;
        public readonly bool IsBrowsable;
        public readonly List<ParameterValueInfo> ValueList;
        public readonly DataType DataType;

        /// <summary>
        /// The order of assignments matters: IsBrowsable reads IsDefined, and DataType reads
        /// ValueList, so both must already be set when those lines run.
        /// </summary>
        internal ParameterInfo(ParameterType type)
        {
            Type = type;
            Name = EnumDescriptor.GetName(type);
            DisplayName = GetDisplayName();
            Description = GetDescription();
            IsInput = IsInputCore();
            IsAssignable = IsAssignableCore();
            IsDefined = IsDefinedCore();
            // A type that is not defined for this data model is never browsable.
            IsBrowsable = IsDefined && IsBrowsableCore();
            ValueList = GetValueList();
            // Any parameter with a fixed value list is treated as text, whatever GetDataType would
            // say.
            DataType = ValueList != null ? DataType.Text : GetDataType();
        }

        /// <summary>
        /// Two types get fixed labels; every other type takes its enum name split into words, e.g.
        /// HolidayHours gives Holiday Hours.
        /// </summary>
        string GetDisplayName()
        {
            if (Type == ParameterType.Amount)
                return "H/U/C";
            if (Type == ParameterType.BurdenPool)
                return "Indirect Pool";
            return Type.GetDefaultDisplayName();
        }

        /// <summary>
        /// Only Amount has a description; every other type leaves Description null, so readers must
        /// allow for null.
        /// </summary>
        string GetDescription()
        {
            if (Type == ParameterType.Amount)
                return "Hours/Units/Cost";
            return null;
        }

        /// <summary>
        /// DirectCost is the only output parameter; all others are inputs.
        /// </summary>
        bool IsInputCore() => Type != ParameterType.DirectCost;

        /// <summary>
        /// A parameter is assignable only if it is Amount, DirectCost, DirectRate or one of the
        /// three premium types. When this is false, FormulaToken.IsAssignable is false for a
        /// variable bound to the parameter.
        /// </summary>
        bool IsAssignableCore() =>
            Type == ParameterType.Amount ||
            Type == ParameterType.DirectCost ||
            Type == ParameterType.DirectRate ||
            Type.IsPremiumRelated();

        /// <summary>
        /// Work-schedule hour types count as defined only when the data model supports work
        /// schedules; every other type is always defined.
        /// </summary>
        bool IsDefinedCore() => !Type.IsWorkSheduleRelated() || DataModel.SupportsWorkSchedule;
        /// <summary>
        /// Premium types are hidden from browsing; every other type is browsable whenever it is
        /// defined.
        /// </summary>
        bool IsBrowsableCore() => !Type.IsPremiumRelated();

        /// <summary>
        /// Builds a new list of choices for the three enum-backed types; any other type gets null,
        /// which the constructor reads as having no fixed list.
        /// </summary>
        List<ParameterValueInfo> GetValueList()
        {
            switch (Type)
            {
                case ParameterType.ContractType: return EnumDescriptor.GetValues<ContractType>().Select(item => new ParameterValueInfo(item)).ToList();
                // The None member is left out of the offered values.
                case ParameterType.FeeBase: return EnumDescriptor.GetValues<ProfitType>().Where(item => item != ProfitType.Undefined).Select(item => new ParameterValueInfo(item)).ToList();
                // ResourceType likewise drops its Undefined member, while ContractType keeps every
                // value EnumDescriptor returns.
                case ParameterType.ResourceType: return EnumDescriptor.GetValues<ResourceType>().Where(item => item != ResourceType.Undefined).Select(item => new ParameterValueInfo(item)).ToList();
            }
            return null;
        }

        /// <summary>
        /// Flag parameters are Boolean, three name-like parameters are Text, and everything else
        /// falls back to Numeric. The enum-backed types never get here, because the constructor
        /// chooses Text for them first.
        /// </summary>
        private DataType GetDataType()
        {
            switch (Type)
            {
                case ParameterType.HasFeeOverride:
                case ParameterType.UseScheduledRates:
                case ParameterType.HasScheduledRate:
                    return DataType.Boolean;

                case ParameterType.ResourceName:
                case ParameterType.ResourceClass:
                case ParameterType.BurdenPool:
                    return DataType.Text;
            }
            return DataType.Numeric;
        }
    }

    #endregion

    #region TempVariableInfo

    /// <summary>
    /// Pairs a zero-based slot index with the name a formula uses for that temporary variable.
    /// </summary>
    public sealed class TempVariableInfo
    {
        public readonly int Index;
        public readonly string Name;

        internal TempVariableInfo(int index)
        {
            Index = index;
            // Names count from 1, so index 0 is TEMP1 and index 99 is TEMP100; invariant culture
            // keeps the digits fixed.
            Name = Terms.TempVariableName + (index + 1).ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    #endregion

    #region Terms

    /// <summary>
    /// The characters and words of formula syntax, shared by the writer methods above and the token
    /// reader below. The string properties are fixed labels, and several of them return their own
    /// property name through nameof.
    /// </summary>
    public static class Terms
    {
        public const char LeftParenthesis = '(';
        public const char RightParenthesis = ')';
        public const char ListSeparator = ',';
        /// <summary>
        /// One single-quote character both opens and closes text, and inside quoted text it is
        /// doubled to stand for itself.
        /// </summary>
        public const char TextDelimiter = '\'';
        /// <summary>
        /// Inputs are written in braces, e.g. {Amount}, and outputs in square brackets, e.g.
        /// [DirectCost].
        /// </summary>
        public const char InputVariableStart = '{';
        public const char InputVariableEnd = '}';
        public const char OutputVariableStart = '[';
        public const char OutputVariableEnd = ']';
        public const char CommentDelimiter = '#';

        public const string TempVariableName = "TEMP";

        /// <summary>
        /// nameof yields the property's own name, so Expression returns "Expression"; the other
        /// properties return their spelled-out text.
        /// </summary>
        public static string Expression => nameof(Expression);
        public static string Condition => nameof(Condition);
        public static string NumericExpression => "Numeric expression";
        public static string TextExpression => "Text expression";
        public static string TextConstant => "Text constant";
        public static string Argument => nameof(Argument);
        public static string Variable => nameof(Variable);
        public static string Operator => nameof(Operator);
        public static string Operand => nameof(Operand);
        public static string EndOfLine => "End of line";
        public static string Base => nameof(Base);
        public static string Assignment => nameof(Assignment);
        public static string InputValue => "Input value";


        /// <summary>
        /// A formula can use at most 100 temporary variables, TEMP1 to TEMP100.
        /// </summary>
        public static readonly TempVariableInfo[] TempVariables = Algorithms.ToArray(Enumerable.Range(0, 100).Select(i => new TempVariableInfo(i)));
    }

    #endregion

    #region Keywords

    /// <summary>
    /// Keyword texts are the upper-case field names, so If gives IF and EndIf gives ENDIF. All must
    /// stay below the three fields, because static fields initialize in textual order; placed
    /// earlier, it would hold nulls.
    /// </summary>
    public static class Keywords
    {
        public static readonly KeywordInfo If = new KeywordInfo(KeywordType.If, nameof(If).ToUpperInvariant());
        public static readonly KeywordInfo Else = new KeywordInfo(KeywordType.Else, nameof(Else).ToUpperInvariant());
        public static readonly KeywordInfo EndIf = new KeywordInfo(KeywordType.EndIf, nameof(EndIf).ToUpperInvariant());

        public static readonly KeywordInfo[] All = new[] { If, Else, EndIf };
    }

    #endregion

    #region Operators

    public static class Operators
    {
        /// <summary>
        /// Relies on the constructor defaults, giving a unary-only operator with priority -1.
        /// </summary>
        static OperatorInfo UnaryOperator(OperatorCategory category, OperatorType type, string text)
        {
            return new OperatorInfo(category, type, text);
        }

        /// <summary>
        /// Always binary; unary is off unless requested, and Minus is the only operator here that
        /// requests it.
        /// </summary>
        static OperatorInfo BinaryOperator(OperatorCategory category, OperatorType type, string text, int priority, bool unary = false)
        {
            return new OperatorInfo(category, type, text, true, unary, priority);
        }

        /// <summary>
        /// Not is a word operator and unary only, so its priority stays at -1.
        /// </summary>
        public static readonly OperatorInfo Not = UnaryOperator(OperatorCategory.Logical, OperatorType.Not, nameof(Not));
        /// <summary>
        /// A higher number binds tighter: Or/And 0, equality 1, ordering 2, + and - 3, * and / 4, ^
        /// 5.
        /// </summary>
        public static readonly OperatorInfo And = BinaryOperator(OperatorCategory.Logical, OperatorType.And, nameof(And), 0);
        public static readonly OperatorInfo Or = BinaryOperator(OperatorCategory.Logical, OperatorType.Or, nameof(Or), 0);
        public static readonly OperatorInfo Equal = BinaryOperator(OperatorCategory.Comparison, OperatorType.Equal, "=", 1);
        public static readonly OperatorInfo NotEqual = BinaryOperator(OperatorCategory.Comparison, OperatorType.NotEqual, "<>", 1);
        public static readonly OperatorInfo Less = BinaryOperator(OperatorCategory.Comparison, OperatorType.Less, "<", 2);
        public static readonly OperatorInfo LessOrEqual = BinaryOperator(OperatorCategory.Comparison, OperatorType.LessOrEqual, "<=", 2);
        public static readonly OperatorInfo Greater = BinaryOperator(OperatorCategory.Comparison, OperatorType.Greater, ">", 2);
        public static readonly OperatorInfo GreaterOrEqual = BinaryOperator(OperatorCategory.Comparison, OperatorType.GreaterOrEqual, ">=", 2);
        public static readonly OperatorInfo Plus = BinaryOperator(OperatorCategory.Math, OperatorType.Plus, "+", 3);
        /// <summary>
        /// Minus is the only operator that works both as binary and as unary negation.
        /// </summary>
        public static readonly OperatorInfo Minus = BinaryOperator(OperatorCategory.Math, OperatorType.Minus, "-", 3, true);
        public static readonly OperatorInfo Multiply = BinaryOperator(OperatorCategory.Math, OperatorType.Multiply, "*", 4);
        public static readonly OperatorInfo Divide = BinaryOperator(OperatorCategory.Math, OperatorType.Divide, "/", 4);
        public static readonly OperatorInfo Power = BinaryOperator(OperatorCategory.Math, OperatorType.Power, "^", 5);

        /// <summary>
        /// The order of this array is a listing order, not precedence. It must follow the fields
        /// above, because static initializers run top to bottom.
        /// </summary>
        public static readonly OperatorInfo[] All = { Not, And, Or, Equal, NotEqual, Greater, GreaterOrEqual, Less, LessOrEqual, Plus, Minus, Multiply, Divide, Power };
        /// <summary>
        /// Keeps the operators whose text starts with a letter, which here are Not, And and Or; all
        /// the others are symbols.
        /// </summary>
        public static readonly OperatorInfo[] Alpha = Algorithms.ToArray(All.Where(o => o.Alpha));
    }

    #endregion

    #region Functions

    public static class Functions
    {
        /// <summary>
        /// Base takes one numeric expression and returns a number; argument names are labels such
        /// as Terms.Expression rather than formula syntax.
        /// </summary>
        public static readonly FunctionInfo Base = new FunctionInfo(FunctionType.Base, nameof(Base), DataType.Numeric, new ArgumentInfo(Terms.Expression, DataType.Numeric));
        public static readonly FunctionInfo Round = new FunctionInfo(FunctionType.Round, nameof(Round), DataType.Numeric, new ArgumentInfo(Terms.Expression, DataType.Numeric), new ArgumentInfo("Precision", DataType.Numeric));
        public static readonly FunctionInfo Power = new FunctionInfo(FunctionType.Power, nameof(Power), DataType.Numeric, new ArgumentInfo(Terms.Expression, DataType.Numeric), new ArgumentInfo("Exponent", DataType.Numeric));
        /// <summary>
        /// The result type combines flags because a resource field may be either numeric or text.
        /// </summary>
        public static readonly FunctionInfo ResourceField = new FunctionInfo(FunctionType.ResourceField, nameof(ResourceField), DataType.Numeric | DataType.Text, new ArgumentInfo("Name", DataType.Text));

        /// <summary>
        /// Like Operators.All, this array must stay below the fields it lists so that it does not
        /// capture nulls.
        /// </summary>
        public static readonly FunctionInfo[] All = { Base, Round, Power, ResourceField };
    }

    #endregion

    #region Paremeters

    public static class Parameters
    {
        /// <summary>
        /// Filters any sequence of parameters down to the browsable ones, which already excludes
        /// undefined and premium types.
        /// </summary>
        public static IEnumerable<ParameterInfo> Browsable(this IEnumerable<ParameterInfo> source)
        {
            return source.Where(p => p.IsBrowsable);
        }

        /// <summary>
        /// Indexing by the enum value requires ParameterType values to run from 0 with no gaps, in
        /// the order EnumDescriptor returns them.
        /// </summary>
        public static ParameterInfo Item(ParameterType type) => All[(int)type];
        /// <summary>
        /// Looked up through Item on each read rather than stored in its own field.
        /// </summary>
        public static ParameterInfo DirectCost => Item(ParameterType.DirectCost);

        /// <summary>
        /// One ParameterInfo per enum value, in the order EnumDescriptor returns them. Input,
        /// Output and ByName are derived from this array, so they must stay below it.
        /// </summary>
        public static readonly ParameterInfo[] All = Algorithms.ToArray(EnumDescriptor.GetValues<ParameterType>().Select(t => new ParameterInfo(t)));

        /// <summary>
        /// Input and Output split All by IsInput, so Output holds only DirectCost and Input holds
        /// everything else.
        /// </summary>
        public static readonly ParameterInfo[] Input = Algorithms.ToArray(All.Where(p => p.IsInput));
        public static readonly ParameterInfo[] Output = Algorithms.ToArray(All.Where(p => !p.IsInput));

        /// <summary>
        /// Parameter names are looked up without regard to case.
        /// </summary>
        public static readonly KeyedSet<string, ParameterInfo> ByName = new KeyedSet<string, ParameterInfo>(All, Mappers.Select((ParameterInfo p) => p.Name), StringComparer.OrdinalIgnoreCase);
    }

    #endregion

    #region FormulaToken

    /// <summary>
    /// Refers to a slice of a formula source, optionally with an unquoted replacement value; text
    /// is copied out of the source only when Value is read.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{Value}")]
    public struct TextInfo
    {
        /// <summary>
        /// Null when the slice can be used as it stands; set when doubled quotes were collapsed, in
        /// which case it differs from the source slice.
        /// </summary>
        string value;

        public readonly string Source;
        public readonly IndexRange SourceRange;

        internal TextInfo(string source, int start, int end, string value = null)
        {
            Source = source;
            SourceRange = new IndexRange(start, end);
            this.value = value;
        }

        /// <summary>
        /// Once unquoting has produced a value, its length counts instead of the source range.
        /// </summary>
        public int Length => value != null ? value.Length : SourceRange.Length;

        /// <summary>
        /// Without an unquoted value, each read cuts a new substring from Source.
        /// </summary>
        public string Value => value ?? Source.Substring(SourceRange.Start, SourceRange.Length);

        /// <summary>
        /// Compares a key against the slice, ignoring case. Lengths are compared first, so the
        /// in-place range comparison covers exactly the slice and no substring needs to be built.
        /// </summary>
        public bool Match(string key)
        {
            // A null key is treated as length 0, so it matches only empty text.
            int length = key != null ? key.Length : 0;
            if (length != Length)
                return false;
            if (value != null)
                return value.Equals(key, StringComparison.OrdinalIgnoreCase);
            return string.Compare(Source, SourceRange.Start, key, 0, length, StringComparison.OrdinalIgnoreCase) == 0;
        }
    }

    /// <summary>
    /// One scanned piece of formula text, given by its type, its source string and the half-open
    /// span from Start to End. Info holds the object the token refers to, and the typed accessors
    /// below hand it out only when Type matches.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("[{Type}]: {Text}")]
    public struct FormulaToken
    {
        public readonly FormulaTokenType Type;
        public readonly string Source;
        public readonly int Start;
        public readonly int End;
        /// <summary>
        /// False when the token stops before its closing bracket or quote; GetTextInfo relies on
        /// this to decide what to strip.
        /// </summary>
        public readonly bool Complete;
        public readonly bool Valid;

        public readonly object Info;

        internal FormulaToken(FormulaTokenType type, string source, int start, int end, bool complete, bool valid, object info)
        {
            Type = type;
            Source = source;
            Start = start;
            End = end;
            Complete = complete;
            Valid = valid;
            Info = info;
        }

        public int Length => End - Start;
        /// <summary>
        /// A length of zero or less gives an empty string instead of a Substring call.
        /// </summary>
        public string Text => Length > 0 ? Source.Substring(Start, Length) : string.Empty;

        /// <summary>
        /// The index is relative to Start, so this[0] is the token's first character; callers must
        /// keep the index below Length.
        /// </summary>
        public char this[int index] => Source[Start + index];

        /// <summary>
        /// Recomputed on every read, because the struct caches nothing.
        /// </summary>
        public TextInfo TextInfo => GetTextInfo();

        public bool IsInputVariable => Type == FormulaTokenType.InputVariable;
        public bool IsOutputVariable => Type == FormulaTokenType.OutputVariable;
        public bool IsInputOrOutputVariable => IsInputVariable || IsOutputVariable;
        public bool IsTempVariable => Type == FormulaTokenType.TempVariable;
        public bool IsVariable => IsInputOrOutputVariable || IsTempVariable;

        public bool IsOperator => Type == FormulaTokenType.Operator;
        /// <summary>
        /// The &amp;&amp; stops non-operator tokens before Operator, which is null for them, is
        /// dereferenced.
        /// </summary>
        public bool IsSymbolOperator => IsOperator && !Operator.Alpha;
        public bool IsAlphaOperator => IsOperator && Operator.Alpha;

        public bool IsFunction => Type == FormulaTokenType.Function;

        public bool IsTextLiteral => Type == FormulaTokenType.TextLiteral;
        public bool IsIntegerLiteral => Type == FormulaTokenType.IntegerLiteral;
        public bool IsDecimalLiteral => Type == FormulaTokenType.DecimalLiteral;
        public bool IsNumericLiteral => IsIntegerLiteral || IsDecimalLiteral;
        public bool IsLiteral => IsTextLiteral || IsNumericLiteral;

        public bool IsListSeparator => Type == FormulaTokenType.ListSeparator;

        public bool IsLeftParenthesis => Type == FormulaTokenType.LeftParenthesis;
        public bool IsRightParenthesis => Type == FormulaTokenType.RightParenthesis;
        public bool IsParenthesis => IsLeftParenthesis || IsRightParenthesis;

        public bool IsWhitespace => Type == FormulaTokenType.Whitespace;
        public bool IsKeyword => Type == FormulaTokenType.Keyword;
        public bool IsComment => Type == FormulaTokenType.Comment;

        public bool IsUnknown => Type == FormulaTokenType.Unknown;

        public bool IsAssignable
        {
            get
            {
                // Variables bound to an element whose type does not support formulas cannot be
                // assigned; those with no element are allowed.
                if (!IsVariable || !(Element?.Type.SupportsFormula() ?? true))
                    return false;

                // A variable without a ParameterInfo, such as a temp variable or one bound to an
                // element, passes; otherwise the parameter's own flag decides, e.g. [DirectCost]
                // is assignable but {ResourceName} is not.
                var parameter = Parameter;
                return parameter == null || parameter.IsAssignable;
            }
        }

        /// <summary>
        /// Each accessor checks Type before casting with as, so it returns null both for the wrong
        /// token type and for an Info of another class.
        /// </summary>
        public OperatorInfo Operator => IsOperator ? Info as OperatorInfo : null;
        public KeywordInfo Keyword => IsKeyword ? Info as KeywordInfo : null;
        public FunctionInfo Function => IsFunction ? Info as FunctionInfo : null;
        /// <summary>
        /// Input and output variables carry either a ParameterInfo or an element in Info, so at
        /// most one of Parameter and Element is non-null.
        /// </summary>
        public ParameterInfo Parameter => IsInputOrOutputVariable ? Info as ParameterInfo : null;
        public IBurdenCostElement Element => IsInputOrOutputVariable ? Info as IBurdenCostElement : null;
        public TempVariableInfo TempVariable => IsTempVariable ? Info as TempVariableInfo : null;
        public ParameterValueInfo ParameterValue => IsTextLiteral ? Info as ParameterValueInfo : null;

        /// <summary>
        /// Narrows Start and End to the inner text of a literal or variable and, when quotes may be
        /// doubled inside, builds the unquoted value. Tokens of any other type keep their full span
        /// and get no value.
        /// </summary>
        private TextInfo GetTextInfo()
        {
            int start = this.Start;
            int end = this.End;
            // Setting simple to true requests the unquoting pass below.
            bool simple = false;

            if (IsTextLiteral)
            {
                // Both enclosing quotes are stripped; unquoting is needed only when text is left
                // between them.
                if (++start < end && start < --end)
                    simple = true;
            }
            else if (IsInputOrOutputVariable)
            {
                // The opening bracket is skipped; an unquoted name loses the closing bracket only
                // when the token is complete.
                if (++start < end)
                {
                    // A name that starts with a quote is the quoted form that AppendVariable
                    // writes for names containing the closing bracket.
                    if (Source[start] != Terms.TextDelimiter)
                    {
                        // An incomplete unquoted name keeps every character after the bracket,
                        // e.g. {abc with no closing brace gives abc.
                        if (Complete)
                            --end;
                    }
                    else if (Complete)
                    {
                        // For a complete quoted name the closing quote and bracket are both
                        // dropped, e.g. {'a'} leaves a.
                        if (++start < (end -= 2))
                            simple = true;
                    }
                    else if (++start < end)
                    {
                        // An incomplete quoted name is scanned for its closing quote; a doubled
                        // quote stays part of the name and marks that unquoting is needed.
                        bool hasDoubleQuote = false;
                        int i = start;
                        do
                        {
                            if (Source[i++] == Terms.TextDelimiter)
                            {
                                // A quote that is the last character closes the name and is
                                // dropped, e.g. {'a''b' leaves the range a''b, which the pass
                                // below turns into a'b.
                                if (i == end)
                                {
                                    --end;
                                    simple = hasDoubleQuote;
                                    break;
                                }
                                else if (Source[i++] == Terms.TextDelimiter)
                                {
                                    hasDoubleQuote = true;
                                    continue;
                                }

                                end = i;
                                simple = hasDoubleQuote;
                                break;
                            }
                        }
                        while (i != end);
                    }
                }
            }

            string value = null;

            // For the literal 'it''s', the range here is it''s, from index 1 up to but not
            // including 6.
            if (simple)
            {
                StringBuilder builder = null;
                for (int i = start; i < end; i++)
                {
                    char c = Source[i];
                    if (c == Terms.TextDelimiter)
                    {
                        if (builder == null)
                        {
                            // The builder is created only at the first quote, and the characters
                            // before it are copied in one step, because the loop did not append
                            // them earlier.
                            builder = new StringBuilder();
                            if (i > start)
                                builder.Append(Source, start, i - start);
                        }

                        // The first quote of each doubled pair is skipped so only one copy is
                        // kept, e.g. it''s becomes it's.
                        ++i;
                    }

                    // c still holds the quote read before i moved, so one quote is appended and
                    // its twin at the new i is passed over.
                    if (builder != null)
                        builder.Append(c);
                }

                // When no delimiter was found the value stays null and TextInfo reads the range
                // straight from the source.
                if (builder != null)
                    value = builder.ToString();
            }

            // SourceRange is the narrowed span even when value is set, so it still locates the
            // quoted text in the source.
            return new TextInfo(Source, start, end, value);
        }
    }

    #endregion
}
