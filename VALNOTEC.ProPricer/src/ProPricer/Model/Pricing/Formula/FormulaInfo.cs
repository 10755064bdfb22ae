/*
 * Holds a formula's text together with its parsed lines, errors and statement tree, and turns the
 * parsed tokens back into text in three ways. Setting Text, UpdateText, FormatText and Refresh all
 * end in SetText, which stores the string, re-parses it through Update and then raises TextChanged
 * followed by one batched Errors change. ExportText and FormatText read Lines token by token and
 * write element, parameter and value names through a FormulaNameSelector, so the same formula can
 * be shown with codes or display names. The nested BaseProcessor walks Code before export to add,
 * keep or remove Base(...) calls around cost expressions as FormulaBaseOptions asks.
 */
using System;
using System.Globalization;
using System.Text;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Pricing.Formula.Core;

namespace VALNOTEC.ProPricer.Model.Pricing.Formula
{
    /// <summary>
    /// Stores the parsed information of a formula string.
    /// </summary>
    public sealed class FormulaInfo
    {
        #region Private fields

        /// <summary>
        /// Starts as Invariant in the constructor and is changed only there, so every formula is
        /// first parsed against invariant names.
        /// </summary>
        private FormulaNameSelector nameSelector;

        #endregion

        #region Public fields

        /// <summary>
        /// The algorithm that this formula is targeted to.
        /// </summary>
        public readonly IAlgorithm Target;

        /// <summary>
        /// The collection of formula lines for this formula.
        /// </summary>
        public readonly FormulaLineCollection Lines;

        /// <summary>
        /// Contains the errors resulting from the last processing of the <see cref="Text"/> property.
        /// </summary>
        public readonly FormulaErrorCollection Errors;

        /// <summary>
        /// The expression tree of this formula, or null if any errors exist.
        /// </summary>
        internal StatementNode Code;

        #endregion

        #region Public properties

        /// <summary>
        /// Gets the selector that determines the string representation format of name-based tokens.
        /// </summary>
        public FormulaNameSelector NameSelector => nameSelector;

        /// <summary>
        /// Determines if the formula can assign output values to undefined parameter info's.
        /// </summary>
        public bool AllowUndefinedParameters
        {
            // Get-only, so it is fixed by the constructor that built the instance.
            get;
        }

        /// <summary>
        /// Gets or sets the string representation of the formula.
        /// </summary>
        public string Text
        {
            // Assignments compare exactly, including case, and raise TextChanged as not undoable.
            get { return text; }
            set { SetText(value, false, false); }
        }

        /// <summary>
        /// Starts empty rather than null so the first SetText comparison never meets a null.
        /// </summary>
        private string text = string.Empty;

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of this class with the specified algorithm and name selector.
        /// </summary>
        public FormulaInfo(IAlgorithm target, FormulaNameSelector nameSelector = null)
            : this(target, nameSelector, false)
        { }

        /// <summary>
        /// Takes no name selector, so the formula keeps the Invariant selector.
        /// </summary>
        internal FormulaInfo(IAlgorithm target, bool allowUndefinedParameters)
            : this(target, null, allowUndefinedParameters)
        { }

        private FormulaInfo(IAlgorithm target, FormulaNameSelector nameSelector, bool allowUndefinedParameters)
        {
            Target = target;
            Lines = new FormulaLineCollection();
            Errors = new FormulaErrorCollection();
            AllowUndefinedParameters = allowUndefinedParameters;

            // The stored formula is parsed with invariant names first. A different selector is
            // applied only afterwards by re-rendering the parsed tokens.
            this.nameSelector = FormulaNameSelector.Invariant;
            SetText(target.Formula, false, false);

            // Passing null or Invariant itself skips the second pass, because the text is already
            // in invariant form.
            if (nameSelector == null || ReferenceEquals(this.nameSelector, nameSelector))
            {
                return;
            }

            this.nameSelector = nameSelector;
            // Re-exports the already parsed tokens with the new selector, so Text switches to that
            // selector's names without the caller re-entering the formula.
            UpdateText(false);
        }

        #endregion

        #region Update methods

        /// <summary>
        /// Updates the <see cref="Text"/> property to reflect any changes in
        /// existing tokens' names (see <see cref="FormulaToken.Source"/>).
        /// </summary>
        /// <param name="ignoreCase">Ignore text changes occurring only in casing.</param>
        /// <returns>True if the text was updated, False if it was already up to date.</returns>
        public bool UpdateText(bool ignoreCase = false)
        {
            // With no parsed lines there is nothing to re-render, and false is returned without
            // touching Text.
            if (Lines.Count == 0)
            {
                return false;
            }

            // A plain tab marker makes whitespace tokens copy through unchanged, and the default
            // Explicit base option leaves Base calls as written. Only name tokens can therefore
            // change the result.
            return SetText(ExportText(tabMarker: "\t"), ignoreCase);
        }

        /// <summary>
        /// Updates the <see cref="Text"/> property of this instance with user-friendly
        /// formatting, including indentation, spacing, and line-breaks.
        /// </summary>
        public bool FormatText()
        {
            if (Lines.Count == 0)
            {
                return false;
            }

            StringBuilder sb = new StringBuilder();
            // Uses a single flag rather than a depth counter, so lines inside an If or Else branch
            // get exactly one tab however deeply the branches nest.
            bool includeInlineIndentation = false;

            for (int i = 0; i < Lines.Count; i++)
            {
                if (i > 0)
                {
                    sb.AppendLine();
                }

                FormulaTokenCollection tokens = Lines[i].Tokens;

                bool isFirstInLine = true;
                FormulaToken prevToken = default(FormulaToken);

                for (int j = 0; j < tokens.Count; j++)
                {
                    FormulaToken token = tokens[j];

                    // The original spacing and indentation are dropped completely, and this loop
                    // decides all spacing again.
                    if (token.IsWhitespace)
                    {
                        // Whitespace.
                        continue;
                    }

                    // Handle line indentation.
                    if (isFirstInLine)
                    {
                        // An ordinary first token is indented only while an If or Else line has
                        // opened a branch that no EndIf line has closed yet.
                        bool insertTabBefore = includeInlineIndentation;

                        // If it's an if- or else-statement keyword, skip line indentation and switch to inline tab indentation.
                        // If this is a end-if-statement keyword, stop inline tab indentation and skip tab indentation.
                        if (token.IsKeyword)
                        {
                            switch (token.Keyword.Type)
                            {
                                case KeywordType.If:
                                case KeywordType.Else:
                                    insertTabBefore = false;
                                    includeInlineIndentation = true;
                                    break;

                                case KeywordType.EndIf:
                                    insertTabBefore = false;
                                    includeInlineIndentation = false;
                                    break;
                            }
                        }

                        if (insertTabBefore)
                        {
                            sb.Append('\t');
                        }
                    }

                    // Handle inline spacing.
                    else
                    {
                        // One space is the default between tokens. For example, the tokens Avg ( a
                        // , b ) come out as "Avg(a, b)": the space is dropped before "(" after a
                        // function, after "(", before "," and before ")", and kept only before b.
                        bool insertSpaceBefore = true;

                        if (prevToken.IsLeftParenthesis)
                        {
                            // No space between left parenthesis and preceding tokens.
                            insertSpaceBefore = false;
                        }
                        else if (token.IsRightParenthesis || token.IsListSeparator)
                        {
                            // No space between right parenthesis/list separators and preceding tokens.
                            insertSpaceBefore = false;
                        }
                        else if (token.IsLeftParenthesis && prevToken.IsFunction)
                        {
                            // No space between function and opening parenthesis.
                            insertSpaceBefore = false;
                        }

                        if (insertSpaceBefore)
                        {
                            sb.AppendSpace();
                        }
                    }

                    // Append the token itself.
                    if (token.Info == null)
                    {
                        // Append unsupported token as it is.
                        sb.Append(token.Source, token.Start, token.Length);
                    }
                    else if (token.IsOperator)
                    {
                        sb.Append(token.Operator.Text);
                    }
                    else if (token.IsKeyword)
                    {
                        sb.Append(token.Keyword.Text);
                    }
                    else if (token.IsFunction)
                    {
                        sb.Append(token.Function.Name);
                    }
                    else if (token.IsIntegerLiteral)
                    {
                        // The Int32 or Double stored in Info is written with invariant culture, so
                        // the separator in a decimal literal never depends on the user's locale.
                        sb.Append(((Int32)token.Info).ToString(CultureInfo.InvariantCulture));
                    }
                    else if (token.IsDecimalLiteral)
                    {
                        sb.Append(((Double)token.Info).ToString(CultureInfo.InvariantCulture));
                    }
                    else if (token.IsTextLiteral)
                    {
                        sb.AppendTextLiteral(nameSelector.GetName(token.ParameterValue));
                    }
                    else if (token.IsTempVariable)
                    {
                        sb.Append(token.TempVariable.Name);
                    }
                    else
                    {
                        // The tokens left here are names. Element tokens take the selector's
                        // element name and are marked as input or output from the token, while
                        // other tokens are treated as parameters and marked from the parameter's
                        // IsInput.
                        IBurdenCostElement element = token.Element;

                        if (element != null)
                        {
                            sb.AppendVariable(nameSelector.GetName(element), token.IsInputVariable);
                        }
                        else
                        {
                            ParameterInfo p = token.Parameter;
                            sb.AppendVariable(nameSelector.GetName(p), p.IsInput);
                        }
                    }

                    isFirstInLine = false;
                    prevToken = token;
                }
            }

            // Formatting is sent as an undoable text change, unlike the plain Text setter.
            return SetText(sb.ToString(), false, true);
        }

        /// <summary>
        /// Exports the formula string with the specified tab-marker and name selector.
        /// </summary>
        public string ExportText(FormulaNameSelector nameSelector = null, string tabMarker = "\t",
                                 FormulaBaseOptions baseOptions = FormulaBaseOptions.Explicit)
        {
            if (Lines.Count == 0)
            {
                return string.Empty;
            }

            if (nameSelector == null)
            {
                nameSelector = this.nameSelector;
            }

            // Tabs are swapped only when a different marker is asked for. With the default tab,
            // whitespace is copied verbatim further down.
            bool resetTabs = (tabMarker != "\t");

            StringBuilder sb = new StringBuilder();
            // Returns null when base options are Explicit or the formula failed to parse (Code is
            // null). In that case Base calls are written as they stand, none added or removed.
            BaseProcessor baseProcessor = BaseProcessor.Prepare(this, sb, baseOptions);

            for (int k = 0; k < Lines.Count; k++)
            {
                if (k > 0)
                {
                    sb.AppendLine();
                }

                FormulaTokenCollection tokens = Lines[k].Tokens;

                // For each token, the base processor may first write extra text or suppress the
                // token, then the token is written, then the processor may close a parenthesis
                // after it.
                for (int m = 0; m < tokens.Count; m++)
                {
                    // Preprocess this token - add function name and parenthesis.
                    if (baseProcessor != null && baseProcessor.Preprocess(k, m))
                    {
                        continue;
                    }

                    // Append the processed token.
                    FormulaToken token = tokens[m];
                    // Element, parameter and parameter-value tokens are rebuilt through the chosen
                    // selector. Every other token is copied from its source text.
                    IBurdenCostElement element = token.Element;

                    if (element != null)
                    {
                        sb.AppendVariable(nameSelector.GetName(element), token.IsInputVariable);
                    }
                    else
                    {
                        ParameterInfo p = token.Parameter;

                        if (p != null)
                        {
                            sb.AppendVariable(nameSelector.GetName(p), p.IsInput);
                        }
                        else
                        {
                            ParameterValueInfo value = token.ParameterValue;

                            if (value != null)
                            {
                                sb.AppendTextLiteral(nameSelector.GetName(value));
                            }
                            else if (resetTabs && token.IsWhitespace)
                            {
                                // Walks the whitespace token's characters one by one so that only
                                // tab characters become the marker and spaces and other characters
                                // stay as they are.
                                for (int i = token.Start; i < token.End; i++)
                                {
                                    char c = token.Source[i];

                                    if (c == '\t')
                                    {
                                        sb.Append(tabMarker);
                                    }
                                    else
                                    {
                                        sb.Append(c);
                                    }
                                }
                            }
                            else
                            {
                                sb.Append(token.Source, token.Start, token.Length);
                            }
                        }
                    }

                    // Postprocess this token - close parenthesis.
                    if (baseProcessor != null)
                    {
                        baseProcessor.Postprocess(k, m);
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Parses the formula text.
        /// </summary>
        public void Update()
        {
            // Re-parses the current Text. SetText calls this after storing a new value.
            Parser.Invoke(this);
        }

        /// <summary>
        /// See <see cref="UpdateText()"/> and then <see cref="Update()"/>
        /// </summary>
        public void Refresh()
        {
            if (Lines.Count == 0)
            {
                return;
            }

            // SetText ignores case here and already calls Update when the exported text differs.
            // When it returns false the text is left unchanged, and Update is still called below,
            // so the formula is parsed exactly once either way.
            if (SetText(ExportText(tabMarker: "\t"), true))
            {
                return;
            }

            Update();
        }

        #endregion

        #region Text modification methods

        /// <summary>
        /// Returns false and leaves everything untouched when the new value equals the old one:
        /// exactly equal, or equal ignoring case when ignoreCase is set. Null is stored as an empty
        /// string.
        /// </summary>
        private bool SetText(string value, bool ignoreCase = false, bool undoable = false)
        {
            if (value == null)
            {
                value = string.Empty;
            }

            if (ignoreCase
                ? text.Equals(value, StringComparison.OrdinalIgnoreCase)
                : text == value)
            {
                return false;
            }

            text = value;
            // Errors are cleared and refilled during parsing. Suppressing them here makes
            // subscribers see at most one Errors.Changed, and only after the whole parse.
            Errors.SuppressChanged();

            try
            {
                Update();
            }
            finally
            {
                // Running in finally means TextChanged is raised and Errors events are resumed
                // even when parsing throws. Text has already been replaced by then.
                RaiseTextChanged(undoable);
                Errors.ResumeChanged();
            }

            return true;
        }

        #endregion

        #region TextChanged event

        /// <summary>
        /// Occurs when the value of the Text property has changed.
        /// </summary>
        public event EventHandler<FormulaTextChangedEventArgs> TextChanged;

        /// <summary>
        /// The two shared static event-argument instances are reused, so no object is allocated for
        /// each change.
        /// </summary>
        private void RaiseTextChanged(bool undoable)
        {
            EventHandler<FormulaTextChangedEventArgs> eh = TextChanged;
            if (eh != null)
            {
                eh(this, undoable ? FormulaTextChangedEventArgs.Undoable : FormulaTextChangedEventArgs.NotUndoable);
            }
        }

        #endregion

        #region Base()-related processing

        /// <summary>
        /// Makes one pass over Code to record, for each line, where a Base call exists or could be
        /// added. ExportText then calls Preprocess and Postprocess around each token to write
        /// "Base", parentheses, or to skip tokens. It is created only for the None and All options.
        /// </summary>
        private sealed class BaseProcessor : FormulaNodeVisitor
        {
            /// <summary>
            /// One entry per formula line, indexed by line index. If a line holds several Base
            /// calls, the last one visited is the one kept.
            /// </summary>
            private struct BaseInfo
            {
                public FunctionNode Explicit; // x = Base(y)

                public IExpressionNode Auto; // x = R * y 
                /// <summary>
                /// In None mode, true means the argument of an explicit Base call must be wrapped
                /// once the call is removed. In All mode, true means the added Base call needs its
                /// own parentheses.
                /// </summary>
                public bool Parenthesis; // x = (R * y) or  x = R * y
            }

            public static BaseProcessor Prepare(FormulaInfo source, StringBuilder target, FormulaBaseOptions options)
            {
                if (options == FormulaBaseOptions.Explicit || source.Code == null)
                {
                    return null;
                }

                // The array is sized by line count because visitors index it with each token's
                // Line.Index.
                BaseProcessor bp = new BaseProcessor
                {
                    target = target,
                    options = options,
                    baseInfo = new BaseInfo[source.Lines.Count]
                };

                // Filling every entry before ExportText writes any text lets Preprocess and
                // Postprocess look entries up by line and token index.
                source.Code.Accept(bp);
                return bp;
            }

            /// <summary>
            /// Returning true tells ExportText to drop the token. This happens only in None mode,
            /// for tokens inside an explicit Base call but outside its first argument, such as
            /// "Base" and the call's own parentheses, so only the argument remains.
            /// </summary>
            public bool Preprocess(int lineIndex, int tokenIndex)
            {
                if (options == FormulaBaseOptions.All)
                {
                    IExpressionNode node = baseInfo[lineIndex].Auto;

                    if (node != null && tokenIndex == node.Start.Index)
                    {
                        // In All mode, "Base" is written just before the first token of the
                        // recorded operand, followed by "(" only when that operand is not already
                        // parenthesised. The operand's tokens then follow unchanged.
                        target.Append(Functions.Base.Name);
                        if (baseInfo[lineIndex].Parenthesis)
                        {
                            target.AppendLeftParenthesis();
                        }
                    }
                }
                else
                {
                    FunctionNode func = baseInfo[lineIndex].Explicit;

                    if (func != null && tokenIndex >= func.Start.Index && tokenIndex <= func.End.Index)
                    {
                        IExpressionNode node = func.Arguments[0];

                        if (tokenIndex == node.Start.Index && baseInfo[lineIndex].Parenthesis)
                        {
                            target.AppendLeftParenthesis();
                        }

                        // The ")" is written before the first token after the argument, which is
                        // the call's own closing parenthesis and is itself dropped. For example, a
                        // * Base(b + c) becomes a * (b + c) when Parenthesis is set.
                        if (tokenIndex == node.End.Index + 1 && baseInfo[lineIndex].Parenthesis)
                        {
                            target.AppendRightParenthesis();
                        }

                        if (tokenIndex < node.Start.Index || tokenIndex > node.End.Index)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }

            /// <summary>
            /// Closes the parenthesis opened in All mode right after the operand's last token, so x
            /// = R * v exports as x = R * Base(v).
            /// </summary>
            public void Postprocess(int lineIndex, int tokenIndex)
            {
                if (options == FormulaBaseOptions.All)
                {
                    IExpressionNode node = baseInfo[lineIndex].Auto;

                    if (node != null && tokenIndex == node.End.Index && baseInfo[lineIndex].Parenthesis)
                    {
                        target.AppendRightParenthesis();
                    }
                }
            }

            /// <summary>
            /// Only the two branches are walked. The condition is never visited, so a Base call
            /// inside a condition is never recorded.
            /// </summary>
            public override void Visit(IfStatementNode node)
            {
                Process(node.TrueBlock);
                Process(node.FalseBlock);
            }

            /// <summary>
            /// Skips a missing branch, such as an If with no Else block.
            /// </summary>
            private void Process(StatementNode node)
            {
                if (node != null)
                {
                    node.Accept(this);
                }
            }

            /// <summary>
            /// Each enclosing expression is pushed while its children are visited, so when a Base
            /// call is reached the top of the stack is its immediate parent expression.
            /// </summary>
            public override void Visit(SubExpressionNode node)
            {
                expressionStack.Push(node);
                node.Content.Accept(this);
                expressionStack.Pop();
            }

            public override void Visit(UnaryOperatorNode node)
            {
                expressionStack.Push(node);
                node.Operand.Accept(this);
                expressionStack.Pop();
            }

            public override void Visit(BinaryOperatorNode node)
            {
                expressionStack.Push(node);
                node.LeftOperand.Accept(this);
                node.RightOperand.Accept(this);
                expressionStack.Pop();
            }

            /// <summary>
            /// Only Base calls are recorded, and neither Base arguments nor the arguments of other
            /// functions are walked further.
            /// </summary>
            public override void Visit(FunctionNode node)
            {
                if (node.Source.Token.Function != Functions.Base)
                {
                    return;
                }

                baseInfo[node.Source.Line.Index].Explicit = node;
                if (options == FormulaBaseOptions.None)
                {
                    // The parenthesis decision is needed only when the call will be removed. In
                    // All mode an explicit call is written as it stands.
                    baseInfo[node.Source.Line.Index].Parenthesis = ContentNeedParenthesis(node);
                }
            }

            /// <summary>
            /// Decides whether the Base argument must be wrapped in parentheses once the Base( )
            /// wrapper is removed, so the expression keeps its grouping. It compares the argument's
            /// own top operator with the nearest enclosing operator taken from the stack.
            /// </summary>
            private bool ContentNeedParenthesis(FunctionNode baseFunc)
            {
                if (expressionStack.Count == 0)
                {
                    return false;
                }

                // Let A be base operator
                // A=B @ C @ (Base(R * D) * E * F) -> From: (right-hand of binary minus operator)
                //                                    To:   Base(R * D) or Base((R * D) * E) or Base((R * D) * E * F) 
                BinaryOperatorNode baseExpression = baseFunc.Arguments[0] as BinaryOperatorNode;

                // An argument that is not a binary operation stays one unit without parentheses.
                if (baseExpression == null)
                {
                    return false;
                }

                BinaryOperatorNode parentExpression = expressionStack.Peek() as BinaryOperatorNode;

                // Under a unary operator, a binary argument always needs parentheses, for example
                // -Base(a + b) becomes -(a + b). Under a sub-expression the existing parentheses
                // are already enough.
                if (parentExpression == null)
                {
                    return expressionStack.Peek() is UnaryOperatorNode;
                }

                OperatorInfo op1 = baseExpression.Source.Token.Operator;
                OperatorInfo op2 = parentExpression.Source.Token.Operator;

                // When priorities differ, parentheses are needed only if the argument's operator
                // has the lower Priority value of the two.
                if (op1.Priority != op2.Priority)
                {
                    // (A = B) * (C=D)
                    return op1.Priority < op2.Priority;
                }

                // With equal priority, a Base call on the left of its parent needs no parentheses,
                // since the argument is then evaluated first anyway.
                if (baseFunc == parentExpression.LeftOperand)
                {
                    // A=B @ Base(R*D) * (C***)
                    return false;
                }

                // Let Ob = Base operator
                //    Ob is in one of class 2 : A = B @ (Base(R*C) * E)
                //    Else:                     A = B @ (Base(R*C) * A)

                //Expression of type
                // A=B-C*(D/E**Base(R*F)*A) ->From:    (right-hand of binary minus operator)
                //                            To: C*Base(R*F) (left-hand argument for divide)
                return op2 == Operators.Minus || op2 == Operators.Divide ||
                    op2 == Operators.Power || ((op2 == Operators.Plus || op2 == Operators.Multiply) && op2 != op1);
            }

            /// <summary>
            /// Only assignments to output variables whose element type supports Base are examined.
            /// Any other statement is skipped, including the Base calls it might contain.
            /// </summary>
            public override void Visit(AssignmentNode node)
            {
                FormulaToken outputToken = node.Target.Token;

                if (!outputToken.IsOutputVariable)
                {
                    return;
                }

                IBurdenCostElement e = outputToken.Element;
                if (e == null || !e.Type.SupportsBase())
                {
                    return;
                }

                // The source is walked first so an explicit Base on this line is recorded before
                // the auto check below, which only runs when none exists.
                node.Source.Accept(this);

                // Handle auto base
                if (options == FormulaBaseOptions.All && baseInfo[node.Target.Line.Index].Explicit == null)
                {
                    BinaryOperatorNode binaryNode = node.Source as BinaryOperatorNode;

                    // Auto base applies only when the whole right-hand side is a single top-level
                    // multiply, such as x = R * v. Nested products are not examined.
                    if (binaryNode == null || binaryNode.Source.Token.Operator != Operators.Multiply)
                    {
                        return;
                    }

                    // One operand of the multiply must be the rate of target element
                    // Eg: x = R * v
                    IExpressionNode baseArgument = IsRateOf(binaryNode.RightOperand, e)
                        ? binaryNode.LeftOperand
                        : IsRateOf(binaryNode.LeftOperand, e)
                            ? binaryNode.RightOperand
                            : null;

                    if (baseArgument == null)
                    {
                        return;
                    }

                    baseInfo[node.Target.Line.Index].Auto = baseArgument;
                    // An argument that is already a sub-expression brings its own parentheses, so
                    // only "Base" is written in front of it.
                    baseInfo[node.Target.Line.Index].Parenthesis = !(baseArgument is SubExpressionNode);
                }
            }

            /// <summary>
            /// A rate is a bare input-variable operand bound to the same element object as the
            /// assignment target. Anything more complex, such as a parenthesised rate, does not
            /// match.
            /// </summary>
            private static bool IsRateOf(IExpressionNode node, IBurdenCostElement element)
            {
                OperandNode operandNode = node as OperandNode;
                if (operandNode == null)
                {
                    return false;
                }

                FormulaToken token = operandNode.Source.Token;
                return token.IsInputVariable && token.Element == element;
            }

            private FormulaBaseOptions options;
            private StringBuilder target;

            private BaseInfo[] baseInfo;
            private DequeBuffer<IExpressionNode> expressionStack;
        }
        #endregion
    }
}
