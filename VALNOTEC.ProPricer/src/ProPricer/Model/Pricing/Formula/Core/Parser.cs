/*
 * Turns formula text into a statement tree in two passes. The nested Lexer splits the text into
 * lines of tokens and resolves numbers, text values, bracketed variable names, TEMP variables,
 * operators, keywords and functions, recording an error on the token where one is found. Parser
 * then walks each line's tokens. Assignments and If/Else/EndIf statements become
 * StatementNodeBlock items, and expressions are built with operator and operand stacks before
 * being type-checked. Errors from both passes go into the target's Errors, and the tree is stored
 * in the target's Code only when no error was recorded.
 */
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core;
using System;
using System.Text;

namespace VALNOTEC.ProPricer.Model.Pricing.Formula.Core
{
    /// <summary>
    /// Single-use parser: Invoke creates one instance per formula, and the fields below hold the
    /// state of that one parse.
    /// </summary>
    internal sealed class Parser
    {
        #region Constructors

        /// <summary>
        /// Private, so instances come only from Invoke, which sets target before calling Execute.
        /// </summary>
        private Parser()
        {
        }

        #endregion

        #region Fields

        /// <summary>
        /// Formula being parsed; its Lines are the Lexer's output and its Errors collect the
        /// parser's diagnostics.
        /// </summary>
        private FormulaInfo target;

        /// <summary>
        /// Line being parsed, the index of the current token within its Tokens, and a TokenInfo for
        /// that index; a position equal to the token count stands for the end of the line.
        /// </summary>
        private FormulaLine line;
        private int position;
        private TokenInfo current;

        /// <summary>
        /// Open If or Else scopes. ProcessIfStatement and ProcessElseStatement close or replace any
        /// pending scope before pushing, so this holds at most one entry, and blockStack always
        /// holds as many entries as this does.
        /// </summary>
        private DequeBuffer<IfScope> ifScopeStack;
        /// <summary>
        /// Enclosing blocks saved when an If (or an unmatched Else) opens a new block; popping one
        /// restores the block that later statements are added to.
        /// </summary>
        private DequeBuffer<StatementNodeBlock> blockStack;
        /// <summary>
        /// Block receiving new statements. After Execute every scope is closed, so this is the root
        /// block again, and Invoke stores it as the formula code.
        /// </summary>
        private StatementNodeBlock currentBlock;

        /// <summary>
        /// Set per assignment when the target element's type supports base. Execute clears it after
        /// each line, so a Base function in an If condition is always rejected.
        /// </summary>
        private bool allowBaseExpression;
        /// <summary>
        /// Counts the Base functions validated on the current line, so that a second one is
        /// reported.
        /// </summary>
        private int baseExpressionCount;

        /// <summary>
        /// Operator-precedence stacks shared by every nesting level of the current line;
        /// parenthesised parts and function arguments work only on the entries above the start
        /// indices below.
        /// </summary>
        private DequeBuffer<TokenInfo> unaryOperatorStack;
        private DequeBuffer<TokenInfo> binaryOperatorStack;
        private DequeBuffer<IExpressionNode> operandStack;

        /// <summary>
        /// Stack counts at which the innermost open scope begins; the Count properties subtract
        /// these so that a nested scope sees only its own entries.
        /// </summary>
        private int unaryOperatorStart;
        private int binaryOperatorStart;
        private int operandStart;
        /// <summary>
        /// Saved start indices, pushed three at a time by OpenExpressssionScope and popped in
        /// reverse order by CloseExpressssionScope.
        /// </summary>
        private DequeBuffer<int> scopeStack;

        #endregion

        #region Static methods

        /// <summary>
        /// Lexes and parses the target in place. Code and Lines are reset first, so a failed or
        /// empty parse leaves no tree from an earlier run.
        /// </summary>
        public static void Invoke(FormulaInfo target)
        {
            target.Code = null;
            target.Lines.Clear();

            // Errors from both passes are added between BeginUpdate and EndUpdate; the finally
            // block ends the update on every early return and on exceptions.
            target.Errors.BeginUpdate();

            try
            {
                // Fills target.Lines and records token errors in target.Errors.
                Lexer.Invoke(target);

                // Empty or null text produces no lines, so there is nothing to parse and Code
                // stays null.
                if (target.Lines.Count == 0)
                    return;

                var parser = new Parser();
                parser.target = target;
                parser.Execute();

                // The count includes the Lexer's token errors as well as the parser's, so an error
                // in either pass leaves Code null.
                if (target.Errors.Count != 0)
                    return;

                // currentBlock is the root block here, since Execute has closed every If or Else
                // scope.
                target.Code = parser.currentBlock;
            }
            finally { target.Errors.EndUpdate(); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Parses each line as one statement. A line whose first token is no keyword is an
        /// assignment; otherwise the If, Else or EndIf keyword selects the handler. Expression
        /// state is reset after each line, because a failed expression can return with entries
        /// still on the stacks or scopes still open.
        /// </summary>
        private void Execute()
        {
            currentBlock = new StatementNodeBlock();

            for (int index = 0; index < target.Lines.Count; index++)
            {
                line = target.Lines[index];

                // Starting at -1 lets NextToken move to the first token and skip leading
                // whitespace.
                position = -1;
                NextToken();

                // A line whose first token already ends the statement adds no node.
                if (current.IsEndOfStatement)
                    continue;

                var keyword = current.Token.Keyword;
                if (keyword == null)
                    ProcessAssignment();
                else
                    switch (keyword.Type)
                    {
                        case KeywordType.If: ProcessIfStatement(); break;
                        case KeywordType.Else: ProcessElseStatement(); break;
                        case KeywordType.EndIf: ProcessEndIfStatement(); break;
                    }

                // Base permission and Base count apply to one line only.
                allowBaseExpression = false;
                baseExpressionCount = 0;

                unaryOperatorStack.Clear();
                binaryOperatorStack.Clear();
                operandStack.Clear();
                scopeStack.Clear();

                unaryOperatorStart = binaryOperatorStart = operandStart = 0;
            }

            // An If or Else left open at the end of the text is reported and its block closed, so
            // currentBlock returns to the root.
            EnsureNoPendingIf();
        }

        /// <summary>
        /// Moves to the next token and skips one whitespace token after it. The Lexer merges
        /// consecutive whitespace into one token, so one skip is enough. Moving past the last token
        /// pins position at the token count, which is the end-of-line state.
        /// </summary>
        private void NextToken()
        {
            if (++position >= line.Tokens.Count || (line.Tokens[position].IsWhitespace && ++position >= line.Tokens.Count))
                position = line.Tokens.Count;

            current = new TokenInfo(line, position);
        }

        /// <summary>
        /// Closes a pending If or Else scope as unmatched. The error points at the opening keyword
        /// and names EndIf as the missing match, and the enclosing block is restored so later
        /// statements go to the outer level.
        /// </summary>
        private void EnsureNoPendingIf()
        {
            if (ifScopeStack.Count == 0)
                return;

            var ifStart = ifScopeStack.Pop().Start;
            YieldError(Errors.Unmatched(ifStart.Token.Keyword.Text, Keywords.EndIf.Text), ifStart);
            currentBlock = blockStack.Pop();
        }

        /// <summary>
        /// Opens an If. Any pending scope is closed first, so Ifs do not nest. A new
        /// IfStatementNode is added to the current block, and its TrueBlock receives the following
        /// lines.
        /// </summary>
        private void ProcessIfStatement()
        {
            EnsureNoPendingIf();

            blockStack.Push(currentBlock);
            var node = new IfStatementNode();
            currentBlock.Items.Add(node);
            node.TrueBlock = currentBlock = new StatementNodeBlock();

            ifScopeStack.Push(new IfScope { Start = current, Node = node });

            // The rest of the line must be a boolean condition that ends the statement.
            NextToken();
            node.Condition = ProcessExpression(Terms.Condition, DataType.Boolean);
        }

        /// <summary>
        /// When the open scope is an If, the same node gets its FalseBlock and the If scope is
        /// replaced by an Else scope; blockStack stays unchanged because the If already saved the
        /// outer block. With no scope, or with a second Else, any pending scope is closed, an
        /// unmatched Else is reported, and a new node is created so the following lines still parse
        /// into a FalseBlock.
        /// </summary>
        private void ProcessElseStatement()
        {
            IfStatementNode node;

            if (ifScopeStack.Count != 0 && ifScopeStack.Peek().Start.Token.Keyword.Type != KeywordType.Else)
            {
                node = ifScopeStack.Pop().Node;
            }
            else
            {
                EnsureNoPendingIf();

                YieldError(Errors.Unmatched(Keywords.Else.Text, Keywords.If.Text), current);

                blockStack.Push(currentBlock);
                node = new IfStatementNode();
                currentBlock.Items.Add(node);
            }

            node.FalseBlock = currentBlock = new StatementNodeBlock();
            // The Else token becomes the scope start, so a missing EndIf is reported at the Else.
            ifScopeStack.Push(new IfScope { Start = current, Node = node });

            // Nothing may follow Else on its line.
            NextToken();
            ValidateIsEndOfStatement();
        }

        /// <summary>
        /// Closes the open scope and restores the enclosing block. An EndIf with no open scope is
        /// reported and leaves the blocks as they are. Both paths then require the line to end.
        /// </summary>
        private void ProcessEndIfStatement()
        {
            if (ifScopeStack.Count == 0)
            {
                YieldError(Errors.Unmatched(Keywords.EndIf.Text, Keywords.If.Text), current);
            }
            else
            {
                currentBlock = blockStack.Pop();
                ifScopeStack.Pop();
            }

            NextToken();
            ValidateIsEndOfStatement();
        }

        /// <summary>
        /// Parses 'variable = expression'. The AssignmentNode is added before any check, so the
        /// block keeps the statement even when the rest of the line fails.
        /// </summary>
        private void ProcessAssignment()
        {
            var node = new AssignmentNode { Target = current };
            currentBlock.Items.Add(node);

            // The first token of a line without a keyword must be a variable.
            if (!current.Token.IsVariable)
            {
                YieldExpected(Terms.Variable);

                return;
            }

            // An incomplete variable token ends the statement here without a further error.
            if (!current.Token.Complete)
                return;

            // A variable that cannot be assigned is reported over the target token.
            if (!current.Token.IsAssignable)
            {
                YieldError(Errors.Unsupported(Terms.Assignment), current);

                return;
            }

            NextToken();

            if (!ValidateIsAssignmentOperator())
                return;

            NextToken();

            // Base is allowed only in the source of an assignment whose target element has a type
            // that supports base.
            allowBaseExpression = node.Target.Token.Element != null && node.Target.Token.Element.Type.SupportsBase();
            // The value assigned must be numeric.
            node.Source = ProcessExpression(Terms.Expression, DataType.Numeric);
        }

        /// <summary>
        /// Counts relative to the current scope's start indices.
        /// </summary>
        private int UnaryOperatorCount => unaryOperatorStack.Count - unaryOperatorStart;
        private int BinaryOperatorCount => binaryOperatorStack.Count - binaryOperatorStart;
        private int OperandCount => operandStack.Count - operandStart;
        /// <summary>
        /// True when the scope holds as many operands as binary operators: 0 and 0 at the start, 1
        /// and 1 after 'a +'. After 'a' alone it is 1 and 0, so an operator is expected next.
        /// </summary>
        private bool ExpectingOperand => OperandCount == BinaryOperatorCount;

        /// <summary>
        /// Saves the current scope's start indices and starts a new scope at the current stack
        /// tops, so the nested expression resolves without touching the enclosing one's entries.
        /// </summary>
        private void OpenExpressssionScope()
        {
            scopeStack.Push(unaryOperatorStart);
            scopeStack.Push(binaryOperatorStart);
            scopeStack.Push(operandStart);

            unaryOperatorStart = unaryOperatorStack.Count;
            binaryOperatorStart = binaryOperatorStack.Count;
            operandStart = operandStack.Count;
        }

        /// <summary>
        /// Restores the enclosing scope's start indices in reverse push order. On success
        /// PullResult has already popped the nested result, so the stacks are back at the saved
        /// starts.
        /// </summary>
        private void CloseExpressssionScope()
        {
            operandStart = scopeStack.Pop();
            binaryOperatorStart = scopeStack.Pop();
            unaryOperatorStart = scopeStack.Pop();
        }

        /// <summary>
        /// Decides an operator token's role. It is binary when an operand precedes it in this
        /// scope, unary when it stands where an operand is expected and supports unary use, and
        /// otherwise an operand-expected error. Before a binary operator is pushed, stacked
        /// operators of equal or higher priority are resolved, so equal priorities group left to
        /// right: 'a - b - c' becomes '(a - b) - c'.
        /// </summary>
        private bool PushOperator()
        {
            var operatorInfo = current.Token.Operator;

            if (operatorInfo.Binary && !ExpectingOperand)
            {
                while (BinaryOperatorCount != 0 && binaryOperatorStack.Peek().Token.Operator.Priority >= operatorInfo.Priority)
                    ResolveBinaryOperator();
                binaryOperatorStack.Push(current);

                return true;
            }

            if (operatorInfo.Unary)
            {
                unaryOperatorStack.Push(current);

                return true;
            }

            YieldExpected(Terms.Operand);

            return false;
        }

        /// <summary>
        /// Applies every pending unary operator of the scope to the new operand, the last one
        /// pushed first: for two unary operators before x, the second wraps x and the first wraps
        /// that result. This happens before any later binary operator is seen, so unary operators
        /// bind tighter than the binary operators that follow.
        /// </summary>
        private void PushOperand(IExpressionNode source)
        {
            var operand = source;

            while (UnaryOperatorCount != 0)
                operand = ResolveUnaryOperator(operand);

            operandStack.Push(operand);
        }

        private IExpressionNode ResolveUnaryOperator(IExpressionNode operand)
        {
            var operatorInfo = unaryOperatorStack.Pop();

            return new UnaryOperatorNode { Source = operatorInfo, Operand = operand };
        }

        /// <summary>
        /// Pops one operator and its two operands; the right operand is on top because it was
        /// pushed later.
        /// </summary>
        private void ResolveBinaryOperator()
        {
            var operatorInfo = binaryOperatorStack.Pop();
            var right = operandStack.Pop();
            var left = operandStack.Pop();

            operandStack.Push(new BinaryOperatorNode { Source = operatorInfo, LeftOperand = left, RightOperand = right });
        }

        /// <summary>
        /// Finishes the current scope. A pending unary operator, or a trailing binary operator as
        /// in 'a +' (1 operand, 1 binary operator), means an operand is missing. An empty scope
        /// reports expectedTerm instead, such as a function argument's name. The remaining
        /// operators are resolved from the top down to one operand, which is popped so the scope is
        /// empty again.
        /// </summary>
        private IExpressionNode PullResult(string expectedTerm)
        {
            if (UnaryOperatorCount != 0 || (OperandCount != 0 && ExpectingOperand))
            {
                YieldExpected(Terms.Operand);

                return null;
            }

            if (OperandCount == 0)
            {
                YieldExpected(expectedTerm);

                return null;
            }

            while (BinaryOperatorCount != 0)
                ResolveBinaryOperator();

            return operandStack.Pop();
        }

        /// <summary>
        /// Parses a whole statement's expression. It then validates the tree, checks the root type
        /// against expectedType and requires the line to end. Each step returns null after
        /// recording its error, so the later steps are skipped.
        /// </summary>
        private IExpressionNode ProcessExpression(string expectedTerm, DataType expectedType)
        {
            var result = ProcessSubExpression(expectedTerm);
            if (result == null)
                return null;

            if (!Validate(result))
                return null;

            // Boolean selects the condition check; any other expected type gets the numeric check.
            if (!(expectedType == DataType.Boolean ? ValidateIsCondition(result) : ValidateIsNumeric(result)))
                return null;

            if (!ValidateIsEndOfStatement())
                return null;

            return result;
        }

        /// <summary>
        /// Reads tokens into the current scope until the statement ends, until a ')' or ',' that
        /// belongs to the caller, or until a token that cannot start an operand. The two flags only
        /// shape the error message when an operand appears where an operator was expected.
        /// </summary>
        private IExpressionNode ProcessSubExpression(string expectedTerm, bool expectRightParenthesis = false, bool expectListSeparator = false)
        {
            while (!current.IsEndOfStatement)
            {
                var item = current.Token;

                if (item.IsOperator)
                {
                    if (!PushOperator())
                        return null;
                }
                else if (item.IsRightParenthesis || item.IsListSeparator)
                {
                    // The closing token stays current so the caller can validate and consume it.
                    break;
                }
                else
                {
                    // Two operands in a row. The message is the Terms.Operator text plus ' or ,'
                    // for a non-final function argument, ' or )' for the final argument or a
                    // parenthesised part, and ' or new line' at the top level.
                    if (!ExpectingOperand)
                    {
                        var builder = new StringBuilder();
                        builder.Append(Terms.Operator);
                        if (expectListSeparator)
                            builder.Append(" or ").Append(',');
                        if (expectRightParenthesis)
                            builder.Append(" or ").Append(')');
                        if (!expectRightParenthesis && !expectListSeparator)
                            builder.Append(" or ").Append("new line");

                        YieldExpected(builder.ToString());
                        return null;
                    }

                    if (item.IsLeftParenthesis)
                    {
                        // The parenthesised content is parsed in its own scope, so operators
                        // outside it cannot combine with entries inside. If the content fails, the
                        // method returns with the scope still open, and Execute clears the scope
                        // state after the line.
                        var argumentStart = current;
                        NextToken();
                        OpenExpressssionScope();
                        var argument = ProcessSubExpression(Terms.Expression, true);
                        if (argument == null)
                            return null;
                        CloseExpressssionScope();
                        if (!ValidateIsRightParenthesis())
                            return null;

                        PushOperand(new SubExpressionNode { Start = argumentStart, End = current, Content = argument });
                    }
                    else if (item.IsFunction)
                    {
                        // Function arity is fixed by the declared arguments. Each argument gets
                        // its own scope, arguments are separated by ',', and the last one must be
                        // followed by ')'. A function with no declared arguments needs ')'
                        // directly after '('.
                        var functionStart = current;
                        NextToken();
                        if (!ValidateIsLeftParenthesis())
                            return null;
                        NextToken();

                        var functionInfo = item.Function;
                        var arguments = new IExpressionNode[functionInfo.Arguments.Length];
                        for (int index = 0; index < arguments.Length; index++)
                        {
                            if (index != 0)
                            {
                                if (!ValidateIsListSeparator())
                                    return null;
                                NextToken();
                            }

                            OpenExpressssionScope();
                            // Only the last argument may end at ')' and every other one at ',';
                            // this also chooses the error wording.
                            var isLastArgument = index + 1 == functionInfo.Arguments.Length;
                            var argument = ProcessSubExpression(functionInfo.Arguments[index].Name, isLastArgument, !isLastArgument);
                            if (argument == null)
                                return null;
                            CloseExpressssionScope();

                            arguments[index] = argument;
                        }

                        if (!ValidateIsRightParenthesis())
                            return null;

                        PushOperand(new FunctionNode { Source = functionStart, End = current, Arguments = arguments });
                    }
                    else if (item.IsLiteral)
                    {
                        PushOperand(new OperandNode { Source = current });
                    }
                    else if (item.IsVariable)
                    {
                        PushOperand(new OperandNode { Source = current });
                    }
                    else
                    {
                        // Any other token, such as a keyword or an unknown term, stops the
                        // expression; a caller's end-of-statement or ')' check then reports it.
                        break;
                    }
                }

                // Consumes the token just handled, including the ')' that ends a parenthesised
                // part or a function call.
                NextToken();
            }

            return PullResult(expectedTerm);
        }

        /// <summary>
        /// Each Validate method returns true when current is the required token; otherwise it
        /// records an expected-token error at current and consumes nothing.
        /// </summary>
        private bool ValidateIsEndOfStatement()
        {
            if (current.IsEndOfStatement)
                return true;

            YieldExpected(Terms.EndOfLine);

            return false;
        }

        private bool ValidateIsAssignmentOperator()
        {
            // IsEndOfLine is tested first, so Token is read only for a real token.
            if (!current.IsEndOfLine && current.Token.IsOperator && current.Token.Operator.Type == OperatorType.Equal)
                return true;

            YieldExpected(Operators.Equal.Text);

            return false;
        }

        private bool ValidateIsLeftParenthesis()
        {
            if (!current.IsEndOfLine && current.Token.IsLeftParenthesis)
                return true;

            YieldExpected('(');

            return false;
        }

        private bool ValidateIsListSeparator()
        {
            if (!current.IsEndOfLine && current.Token.IsListSeparator)
                return true;

            YieldExpected(',');

            return false;
        }

        private bool ValidateIsRightParenthesis()
        {
            if (!current.IsEndOfLine && current.Token.IsRightParenthesis)
                return true;

            YieldExpected(')');

            return false;
        }

        /// <summary>
        /// Only Base functions are restricted. They need an assignment whose target supports base,
        /// and at most one may appear per line, counted in baseExpressionCount as the tree is
        /// validated.
        /// </summary>
        private bool ValidateContext(FunctionNode item, FunctionInfo info)
        {
            if (info.Type != FunctionType.Base)
                return true;

            if (!allowBaseExpression)
            {
                YieldError(Errors.Unsupported(Terms.Base), item.Source);

                return false;
            }

            if (++baseExpressionCount > 1)
            {
                YieldError(Errors.DuplicateBaseDefinition(), item.Source);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks one function argument against its declared type. Every argument of a
        /// ResourceField function must instead be a non-empty text literal whose value has no
        /// surrounding whitespace and passes the BOPropertyUtils name checks. Anything else, even
        /// an expression yielding text, is rejected over the argument's span.
        /// </summary>
        private bool ValidateArgument(FunctionNode item, FunctionInfo info, int index)
        {
            var argumentInfo = info.Arguments[index];
            var argument = item.Arguments[index];

            if (info.Type == FunctionType.ResourceField)
            {
                var operand = argument as OperandNode;
                if (operand != null)
                {
                    var source = operand.Source.Token;
                    if (source.IsTextLiteral)
                    {
                        var textInfo = source.TextInfo;
                        if (textInfo.Length != 0)
                        {
                            var value = textInfo.Value;
                            if (value == value.Trim() && BOPropertyUtils.IsValidName(value) && !BOPropertyUtils.HasInvalidChar(value))
                                return true;
                        }
                    }
                }

                YieldError(Errors.Expected("Text constant containing valid name"), argument);

                return false;
            }

            switch (argumentInfo.Type)
            {
                case DataType.Boolean: return ValidateIsCondition(argument);
                case DataType.Numeric: return ValidateIsNumeric(argument);
                case DataType.Text: return ValidateIsText(argument);
                default: return false;
            }
        }

        /// <summary>
        /// Validates a call by checking its context first and then the arguments in order, stopping
        /// at the first failure.
        /// </summary>
        private bool Validate(FunctionNode item)
        {
            var functionInfo = item.Source.Token.Function;

            if (!ValidateContext(item, functionInfo))
                return false;

            for (int index = 0; index < item.Arguments.Length; index++)
            {
                if (!ValidateArgument(item, functionInfo, index))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Validates the operand first; a logical operator then needs a boolean operand, and every
        /// other operator a numeric one.
        /// </summary>
        private bool Validate(UnaryOperatorNode item)
        {
            var operatorInfo = item.Source.Token.Operator;
            var operand = item.Operand;

            if (!Validate(operand))
                return false;

            return operatorInfo.Category == OperatorCategory.Logical ? ValidateIsCondition(operand) : ValidateIsNumeric(operand);
        }

        /// <summary>
        /// Validates the left operand first. For = and &lt;&gt; the right side must share a
        /// DataType flag with the left, except that a parameter with a value list must be compared
        /// with a text literal. For other operators a value-list parameter is refused, and the left
        /// side must carry the bit the operator's category demands before the right side is checked
        /// the same way.
        /// </summary>
        private bool Validate(BinaryOperatorNode item)
        {
            var left = item.LeftOperand;
            var right = item.RightOperand;
            var operatorInfo = item.Source.Token.Operator;

            if (!Validate(left))
                return false;

            if (operatorInfo.Type == OperatorType.Equal || operatorInfo.Type == OperatorType.NotEqual)
            {
                if (!Validate(right))
                    return false;

                if (IsValueListParameter(left))
                {
                    return ValidateIsTextConstant(right);
                }
                else if ((left.DataType & right.DataType) != 0)
                {
                    return true;
                }
                else if ((left.DataType & DataType.Boolean) != 0)
                {
                    return ValidateIsCondition(right);
                }
                else if ((left.DataType & DataType.Numeric) != 0)
                {
                    return ValidateIsNumeric(right);
                }
                else
                {
                    return ValidateIsText(right);
                }
            }
            else
            {
                if (IsValueListParameter(left))
                {
                    YieldError(Errors.Expected("= or <>"), item.Source);

                    return false;
                }

                // Logical operators need a boolean left operand and all others a numeric one; a
                // mismatch is reported on the operator token itself.
                if ((left.DataType & (operatorInfo.Category == OperatorCategory.Logical ? DataType.Boolean : DataType.Numeric)) == 0)
                {
                    YieldError("Invalid operator", item.Source);

                    return false;
                }

                if (!Validate(right))
                    return false;

                return operatorInfo.Category == OperatorCategory.Logical ? ValidateIsCondition(right) : ValidateIsNumeric(right);
            }
        }

        /// <summary>
        /// Dispatches on the node type and unwraps SubExpressionNode wrappers in the loop, so
        /// '((a))' validates a directly.
        /// </summary>
        private bool Validate(IExpressionNode item)
        {
            while (true)
            {
                if (item is OperandNode)
                    return true;

                var binaryOperatorNode = item as BinaryOperatorNode;
                if (binaryOperatorNode != null)
                    return Validate(binaryOperatorNode);

                var unaryOperatorNode = item as UnaryOperatorNode;
                if (unaryOperatorNode != null)
                    return Validate(unaryOperatorNode);

                var functionNote = item as FunctionNode;
                if (functionNote != null)
                    return Validate(functionNote);

                item = ((SubExpressionNode)item).Content;
            }
        }

        /// <summary>
        /// Type checks test one DataType bit, so a node can pass more than one of them; a failure
        /// spans the whole node.
        /// </summary>
        private bool ValidateIsCondition(IExpressionNode item)
        {
            if ((item.DataType & DataType.Boolean) != 0)
                return true;

            YieldError(Errors.Expected(Terms.Condition), item);

            return false;
        }

        private bool ValidateIsNumeric(IExpressionNode item)
        {
            if ((item.DataType & DataType.Numeric) != 0)
                return true;

            YieldError(Errors.Expected(Terms.NumericExpression), item);

            return false;
        }

        private bool ValidateIsText(IExpressionNode item)
        {
            if ((item.DataType & DataType.Text) != 0)
                return true;

            YieldError(Errors.Expected(Terms.TextExpression), item);

            return false;
        }

        /// <summary>
        /// Only a literal text operand counts as a constant, so a parenthesised literal, being a
        /// SubExpressionNode, is refused.
        /// </summary>
        private bool ValidateIsTextConstant(IExpressionNode item)
        {
            if (item is OperandNode operand && operand.Source.Token.IsTextLiteral)
                return true;

            YieldError(Errors.Expected(Terms.TextConstant), item);

            return false;
        }

        /// <summary>
        /// True for an operand whose token refers to a parameter with a value list. Such operands
        /// may only be compared with = or &lt;&gt; against text constants, which the Lexer matches
        /// against the list.
        /// </summary>
        private bool IsValueListParameter(IExpressionNode item)
        {
            var operand = item as OperandNode;
            if (operand == null)
                return false;

            var parameter = operand.Source.Token.Parameter;

            return parameter?.ValueList != null;
        }

        private void YieldExpected(char term)
        {
            YieldExpected(term.ToString());
        }

        /// <summary>
        /// Reports an expected term at the current token, narrowed to its first character: a token
        /// spanning 4 to 9 is marked from 4 to 5.
        /// </summary>
        private void YieldExpected(string term)
        {
            var range = current.Range;
            if (range.Length > 1)
                range = new IndexRange(range.Start, range.Start + 1);

            target.Errors.Add(new FormulaError(Errors.Expected(term), current.Line, range));
        }

        private void YieldError(string description, TokenInfo item)
        {
            target.Errors.Add(new FormulaError(description, item.Line, item.Range));
        }

        /// <summary>
        /// Marks the node's full text, from its first token's start to its last token's end, on the
        /// first token's line.
        /// </summary>
        private void YieldError(string description, IExpressionNode item)
        {
            var start = item.Start;
            var end = item.End;

            target.Errors.Add(new FormulaError(description, start.Line, new IndexRange(start.Range.Start, end.Range.End)));
        }

        #endregion

        /// <summary>
        /// Message templates for parser and lexer errors.
        /// </summary>
        private static class Errors
        {
            public static string Expected(char term)
            {
                return string.Format("{0} expected", term);
            }

            public static string Expected(string term)
            {
                return string.Format("{0} expected", term);
            }

            public static string Unexpected(char term)
            {
                return string.Format("{0} unexpected", term);
            }

            /// <summary>
            /// Names the same character as opener and closer, as for a text literal's quote.
            /// </summary>
            public static string Unmatched(char term)
            {
                return string.Format("{0} without closing {0}", term);
            }

            public static string Unmatched(char term, char match)
            {
                return string.Format("{0} without corresponding {1}", term, match);
            }

            public static string Unmatched(string term, string match)
            {
                return string.Format("{0} without corresponding {1}", term, match);
            }

            public static string InvalidTerm(string text)
            {
                return string.Format("Invalid term '{0}'", text);
            }

            public static string InvalidNumber(string text)
            {
                return string.Format("Invalid number '{0}'", text);
            }

            public static string ExpectedName()
            {
                return "Name expected";
            }

            public static string InvalidName(string value)
            {
                return string.Format("'{0}' does not exist", value);
            }

            public static string InvalidValue(string value, string target)
            {
                return string.Format("'{0}' is not a valid {1} value", value, target);
            }

            public static string Unsupported(string term)
            {
                return string.Format("{0} not supported", term);
            }

            public static string DuplicateBaseDefinition()
            {
                return "Only one part of the expression can be defined as base";
            }

            public static string ExpectedTempVariableIndex()
            {
                return "Number between 1 and 100 expected";
            }
        }

        /// <summary>
        /// Splits formula text into FormulaLine objects and their tokens in one left-to-right scan.
        /// Each token spans from tokenStart to the scan position. The lookup result and error
        /// gathered while scanning a token are attached when YieldToken adds it to the line.
        /// </summary>
        private sealed class Lexer
        {
            #region Constructors

            private Lexer() { }

            #endregion

            #region Static methods

            public static void Invoke(FormulaInfo target)
            {
                // No line is created for empty or null text, which is how Parser.Invoke sees that
                // there is nothing to parse.
                if (string.IsNullOrEmpty(target.Text))
                    return;

                var lexer = new Lexer();
                lexer.target = target;
                lexer.source = target.Text;

                lexer.Execute();
            }

            #endregion

            #region Fields

            private FormulaInfo target;
            private FormulaLine line;
            private string source;
            private int position;

            private int tokenStart;
            /// <summary>
            /// The token in progress always ends at the scan position, so these values are computed
            /// rather than stored.
            /// </summary>
            private int tokenEnd => position;
            private int tokenLength => tokenEnd - tokenStart;
            private string tokenText => source.Substring(tokenStart, tokenLength);
            /// <summary>
            /// Lookup result for the token in progress. YieldToken clears it after each token,
            /// which ProcessVariable relies on when it tests for null after searching.
            /// </summary>
            private object tokenInfo;
            /// <summary>
            /// At most one pending error per token; a later SetError replaces an earlier one.
            /// </summary>
            private FormulaError tokenError;

            #endregion

            #region Methods

            /// <summary>
            /// Starts the first line at position 0, then dispatches on each token's first character
            /// until the text ends. Line breaks start a new line instead of adding a token.
            /// </summary>
            private void Execute()
            {
                YieldNewLine();

                for (; ;)
                {
                    if (position == source.Length)
                        break;

                    tokenStart = position;
                    var startCharacter = source[position++];

                    switch (startCharacter)
                    {
                        #region Special

                        case ',':
                            YieldToken(FormulaTokenType.ListSeparator);
                            break;

                        case '(':
                            YieldToken(FormulaTokenType.LeftParenthesis);
                            break;

                        case ')':
                            YieldToken(FormulaTokenType.RightParenthesis);
                            break;

                        #endregion

                        #region Literal

                        case '\'':
                            ProcessTextLiteral();
                            break;

                        #endregion

                        #region Variable

                        case '[':
                        case '{':
                            ProcessVariable(startCharacter);
                            break;

                        case ']':
                        case '}':
                            // A closing bracket with no opener becomes an Unknown token, with a
                            // message naming the matching opener.
                            SetError(Errors.Unmatched(startCharacter, startCharacter == '}' ? '{' : '['));
                            YieldToken(FormulaTokenType.Unknown);
                            break;

                        #endregion

                        #region Operators

                        // A sign directly before a number becomes part of a numeric literal when a
                        // unary operator is allowed here; otherwise it is an operator token.
                        case '-':
                            if (ProcessNumericLiteralWidthLeadingSign())
                                break;
                            YieldToken(Operators.Minus);
                            break;
                        case '+':
                            if (ProcessNumericLiteralWidthLeadingSign())
                                break;
                            YieldToken(Operators.Plus);
                            break;
                        case '*':
                            YieldToken(Operators.Multiply);
                            break;
                        case '/':
                            YieldToken(Operators.Divide);
                            break;
                        case '^':
                            YieldToken(Operators.Power);
                            break;
                        case '=':
                            YieldToken(Operators.Equal);
                            break;
                        case '<':
                            // The two-character forms are checked before the one-character
                            // operator, with a bounds check because '<' may be the last character.
                            if (position < source.Length)
                            {
                                var nextChar = source[position];
                                if (nextChar == '>')
                                {
                                    position++;
                                    YieldToken(Operators.NotEqual);
                                    break;
                                }
                                else if (nextChar == '=')
                                {
                                    position++;
                                    YieldToken(Operators.LessOrEqual);
                                    break;
                                }
                            }
                            YieldToken(Operators.Less);
                            break;
                        case '>':
                            if (position < source.Length && source[position] == '=')
                            {
                                position++;
                                YieldToken(Operators.GreaterOrEqual);
                                break;
                            }
                            YieldToken(Operators.Greater);
                            break;

                        #endregion

                        #region Comment

                        // A comment runs to the end of the line and forms one token.
                        case '#':
                            while (!IsEndOfLine())
                                position++;
                            YieldToken(FormulaTokenType.Comment);
                            break;

                        #endregion

                        #region New line

                        case '\n':
                        case '\r':
                            // A CR LF or LF CR pair counts as one line break, while two LFs in a
                            // row give two breaks.
                            if (position < source.Length && source[position] == (startCharacter == '\r' ? '\n' : '\r'))
                                position++;
                            YieldNewLine();
                            break;

                        #endregion

                        #region Unknown and numeric literal

                        default:
                            // Runs of whitespace other than line breaks merge into one token,
                            // which Parser.NextToken relies on.
                            if (char.IsWhiteSpace(startCharacter))
                            {
                                while (!IsEndOfLine() && char.IsWhiteSpace(source[position]))
                                    position++;
                                YieldToken(FormulaTokenType.Whitespace);
                            }
                            else if (IsStartOfNumericLiteral(startCharacter))
                            {
                                ProcessNumericLiteral();
                            }
                            else
                            {
                                ProcessUnknown();
                            }

                            break;

                            #endregion
                    }
                }
            }

            /// <summary>
            /// Characters that end an unknown word: those that start another token type, and
            /// whitespace. Letters, digits, '.' and other symbols stay in the word, so 'TEMP12' or
            /// 'abc.d' is read as one run.
            /// </summary>
            private static bool IsEndOfUnknown(char c)
            {
                switch (c)
                {
                    case '\n':
                    case '\r':
                    case '#':
                    case '\'':
                    case '(':
                    case ')':
                    case '*':
                    case '+':
                    case ',':
                    case '-':
                    case '/':
                    case '<':
                    case '=':
                    case '>':
                    case '[':
                    case ']':
                    case '^':
                    case '{':
                    case '}':
                        return true;

                    default:
                        return char.IsWhiteSpace(c);
                }
            }

            private static bool IsStartOfNumericLiteral(char c)
            {
                return c is '.' || char.IsDigit(c);
            }

            /// <summary>
            /// Text literal token; it is bound to a value list only when its closing quote was
            /// found.
            /// </summary>
            private void ProcessTextLiteral()
            {
                bool success = ProcessTextLiteralCore();
                if (success)
                    BindTextLiteral();

                YieldToken(FormulaTokenType.TextLiteral, success);
            }

            /// <summary>
            /// Looks back for an = or &lt;&gt; preceded by a variable token whose parameter has a
            /// value list, as in {p} = 'x', skipping at most one whitespace token each time. If
            /// found, the literal's unescaped text is matched against the list entry names. A match
            /// stores the entry as the token info; no match records an invalid-value error over the
            /// text between the quotes. A literal on the left of the operator is never bound.
            /// </summary>
            private void BindTextLiteral()
            {
                int index = line.Tokens.Count;
                if (--index < 0)
                    return;

                var next = line.Tokens[index];
                if (next.Type == FormulaTokenType.Whitespace)
                    if (--index < 0)
                        return;
                    else
                        next = line.Tokens[index];

                var @operator = next.Operator;
                if (@operator != Operators.Equal && @operator != Operators.NotEqual)
                    return;

                if (--index < 0)
                    return;

                next = line.Tokens[index];
                if (next.IsWhitespace)
                    if (--index < 0)
                        return;
                    else
                        next = line.Tokens[index];

                var parameterInfo = next.Parameter;
                if (parameterInfo?.ValueList == null)
                    return;

                var nameInfo = GetTextLiteralInfo(tokenStart, tokenEnd);

                foreach (var valueInfo in parameterInfo.ValueList)
                {
                    if (nameInfo.Match(target.NameSelector.GetName(valueInfo)))
                    {
                        tokenInfo = valueInfo;

                        return;
                    }
                }

                SetError(Errors.InvalidValue(nameInfo.Value, parameterInfo.DisplayName), nameInfo.SourceRange.Start, nameInfo.SourceRange.End);
            }

            /// <summary>
            /// Scans from after the opening quote to the closing quote on the same line. A doubled
            /// quote is an escaped quote and does not end the literal, so 'it''s' ends only at its
            /// last quote. Reaching the line end records an unmatched-quote error that starts at
            /// the opening quote.
            /// </summary>
            private bool ProcessTextLiteralCore()
            {
                int start = position - 1;

                while (!IsEndOfLine())
                {
                    if (source[position++] != '\'')
                        continue;

                    if (IsEndOfLine() || source[position] != '\'')
                        return true;

                    position++;
                }

                SetError(Errors.Unmatched('\''), start);

                return false;
            }

            /// <summary>
            /// A sign may be unary at the start of a line or after '(', ',' or an operator, looking
            /// past one whitespace token. In 'x = -5' it follows '='; in 'a -5' it follows a
            /// variable and stays an operator token.
            /// </summary>
            private bool UnaryOperatorAllowed()
            {
                int index = line.Tokens.Count - 1;
                if (index < 0)
                    return true;

                var next = line.Tokens[index];
                if (next.IsWhitespace)
                    if (--index < 0)
                        return true;
                    else
                        next = line.Tokens[index];

                return next.IsLeftParenthesis
                    || next.IsListSeparator
                    || next.IsOperator;
            }

            /// <summary>
            /// Looks ahead past whitespace on the same line. If a digit or '.' comes next, the
            /// literal is read from there and the token keeps the sign, so '- 5' gives one literal
            /// token with the value -5. Any other character leaves the position unchanged and
            /// returns false.
            /// </summary>
            private bool ProcessNumericLiteralWidthLeadingSign()
            {
                if (!UnaryOperatorAllowed())
                    return false;

                int index = position;

                while (index < source.Length)
                {
                    var next = source[index++];
                    if (IsStartOfNumericLiteral(next))
                    {
                        position = index;
                        ProcessNumericLiteral();

                        return true;
                    }
                    else if (IsEndOfLine(next) || !char.IsWhiteSpace(next))
                    {
                        break;
                    }
                }

                return false;
            }

            /// <summary>
            /// Reads digits, an optional '.', fraction digits and an optional exponent, so '1.5e-3'
            /// is read whole. With no '.' and no exponent the token is an IntegerLiteral, but a
            /// value int.TryParse rejects, such as 3000000000, is retried as a double. The '-' sign
            /// is added after the type is chosen, so '-5' stays an integer; a '+' sign belongs to
            /// the token but not to the parsed text.
            /// </summary>
            private void ProcessNumericLiteral()
            {
                int start = position - 1;

                // A literal such as '.5' starts at the point, so the integer part is skipped.
                bool containsDecimalPoint = source[start] is '.';

                if (!containsDecimalPoint)
                {
                    while (!IsEndOfLine() && char.IsDigit(source[position]))
                        position++;

                    if (!IsEndOfLine() && source[position] == '.')
                    {
                        containsDecimalPoint = true;
                        position++;
                    }
                }

                if (containsDecimalPoint)
                    while (!IsEndOfLine() && char.IsDigit(source[position]))
                        position++;

                bool containsExponent = false;
                if (!IsEndOfLine())
                {
                    char next = source[position];
                    if (next is 'E' || next is 'e')
                    {
                        containsExponent = true;
                        position++;

                        // index counts the characters after the E, so '+' or '-' is accepted only
                        // directly after it.
                        for(int index = 0; !IsEndOfLine(); index++)
                        {
                            next = source[position];
                            if (!char.IsDigit(next) && (index != 0 || (next != '+' && next != '-')))
                                break;
                            position++;
                        }
                    }
                }

                var valueText = source.Substring(start, position - start);

                var literalStyles = System.Globalization.NumberStyles.None;
                if (containsDecimalPoint)
                    literalStyles |= System.Globalization.NumberStyles.AllowDecimalPoint;
                if (containsExponent)
                    literalStyles |= System.Globalization.NumberStyles.AllowExponent;

                var type = literalStyles == System.Globalization.NumberStyles.None ? FormulaTokenType.IntegerLiteral : FormulaTokenType.DecimalLiteral;

                // start differs from tokenStart only when ProcessNumericLiteralWidthLeadingSign
                // skipped a sign and any whitespace.
                if (start != tokenStart && source[tokenStart] == '-')
                {
                    valueText = '-' + valueText;
                    literalStyles |= System.Globalization.NumberStyles.AllowLeadingSign;
                }

                if (type == FormulaTokenType.IntegerLiteral)
                {
                    if (int.TryParse(valueText, literalStyles, System.Globalization.CultureInfo.InvariantCulture, out int result))
                    {
                        tokenInfo = result;
                    }
                    else
                    {
                        type = FormulaTokenType.DecimalLiteral;
                    }
                }

                if (type == FormulaTokenType.DecimalLiteral)
                {
                    if (double.TryParse(valueText, literalStyles, System.Globalization.CultureInfo.InvariantCulture, out double result))
                    {
                        tokenInfo = result;
                    }
                    else
                    {
                        // An unparseable value keeps its literal type but gets an invalid-number
                        // error and no token info.
                        SetError(Errors.InvalidNumber(tokenText), offset: tokenLength);
                    }
                }

                YieldToken(type);
            }

            /// <summary>
            /// Reads a {name} input or [name] output variable and resolves the name. Parameters of
            /// that direction come first: defined ones, or any when the target allows undefined
            /// parameters. Then come the burden cost elements of the formula's target. An element
            /// used as input must support input, or an unsupported error is recorded while the
            /// element stays bound. Error offsets point at the name inside the brackets.
            /// </summary>
            private void ProcessVariable(char startChar)
            {
                var variableType = startChar == '{' ? FormulaTokenType.InputVariable : FormulaTokenType.OutputVariable;
                var success = ProcessVariableCore(startChar);
                if (success)
                {
                    var variableNameInfo = GetVariableNameInfo(tokenStart, position);
                    // '[]' gives an empty name.
                    if (variableNameInfo.Length == 0)
                    {
                        SetError(Errors.ExpectedName(), offset: variableNameInfo.SourceRange.Start - tokenStart);
                    }
                    else
                    {
                        var parameters = variableType == FormulaTokenType.InputVariable ? Parameters.Input : Parameters.Output;
                        foreach (var parameter in parameters)
                        {
                            if ((parameter.IsDefined || target.AllowUndefinedParameters) && variableNameInfo.Match(target.NameSelector.GetName(parameter)))
                            {
                                tokenInfo = parameter;
                                break;
                            }
                        }

                        if (tokenInfo == null)
                        {
                            foreach (var element in target.Target.BurdenCostElements)
                            {
                                if (variableNameInfo.Match(target.NameSelector.GetName(element)))
                                {
                                    tokenInfo = element;
                                    if (variableType != FormulaTokenType.InputVariable || element.Type.SupportsInput())
                                        break;

                                    SetError(Errors.Unsupported(Terms.InputValue), offset: variableNameInfo.SourceRange.Start - tokenStart);
                                    break;
                                }
                            }
                        }

                        if (tokenInfo == null)
                        {
                            SetError(Errors.InvalidName(variableNameInfo.Value), offset: variableNameInfo.SourceRange.Start - tokenStart);
                        }
                    }
                }

                YieldToken(variableType, success);
            }

            /// <summary>
            /// Finds the closing bracket on the same line. A name starting with a quote must be a
            /// complete text literal followed directly by the bracket, so ['a]b'] allows ']' inside
            /// the name; an unquoted name ends at the first closer. Failure records an
            /// unmatched-bracket error, which replaces any unmatched-quote error from the literal.
            /// </summary>
            private bool ProcessVariableCore(char startChar)
            {
                char endChar = startChar == '{' ? '}' : ']';

                if (!IsEndOfLine())
                {
                    var currentChar = source[position++];

                    if (currentChar is '\'')
                    {
                        if (ProcessTextLiteralCore())
                        {
                            if (!IsEndOfLine() && source[position] == endChar)
                            {
                                position++;

                                return true;
                            }
                        }
                    }
                    else
                    {
                        for (; ; )
                        {
                            if (currentChar == endChar)
                                return true;

                            if (IsEndOfLine())
                                break;

                            currentChar = source[position++];
                        }
                    }
                }

                SetError(Errors.Unmatched(startChar, endChar));

                return false;
            }

            /// <summary>
            /// Returns the name from start + 1 up to the closing bracket; a quoted name is unquoted
            /// as well, so ['x'] yields x.
            /// </summary>
            private TextInfo GetVariableNameInfo(int start, int end)
            {
                // skip identifier staring/closing bracket
                ++start;
                --end;

                return end > start && source[start] == '\''
                    ? GetTextLiteralInfo(start, end)
                    : new TextInfo(source, start, end);
            }

            /// <summary>
            /// Strips the quotes and builds an unescaped copy only when a doubled quote occurs;
            /// otherwise value stays null. For it''s the builder starts with 'it', the first quote
            /// is appended and the second skipped, giving it's.
            /// </summary>
            private TextInfo GetTextLiteralInfo(int start, int end)
            {
                // skip text literal staring/closing quotes
                ++start;
                --end;

                string value = null;
                if (end > start)
                {
                    StringBuilder builder = null;

                    for (int position = start; position < end; position++)
                    {
                        char c = source[position];
                        if (c is '\'')
                        {
                            if (builder == null)
                            {
                                builder = new StringBuilder();
                                if (position > start)
                                    builder.Append(source, start, position - start);
                            }
                            ++position;
                        }

                        if (builder != null)
                            builder.Append(c);
                    }

                    if (builder != null)
                        value = builder.ToString();
                }

                return new TextInfo(source, start, end, value);
            }

            /// <summary>
            /// Reads a run up to the next token-ending character. A run starting with a letter is
            /// tried as TEMP variable, word operator, keyword and function, in that order, each
            /// matching the whole run case-insensitively. Anything else becomes an Unknown token
            /// with an invalid-term error.
            /// </summary>
            private void ProcessUnknown()
            {
                while (position < source.Length && !IsEndOfUnknown(source[position]))
                    position++;

                var c = source[tokenStart];
                if (char.IsLetter(c))
                {
                    if (ProcessTempVariable())
                        return;

                    if (ProcessAlphaOperator())
                        return;

                    if (ProcessKeyword())
                        return;

                    if (ProcessFunction())
                        return;
                }

                SetError(Errors.InvalidTerm(tokenText));
                YieldToken(FormulaTokenType.Unknown);
            }

            private bool ProcessAlphaOperator()
            {
                foreach (var item in Operators.Alpha)
                {
                    if (Match(item.Text))
                    {
                        tokenInfo = item;
                        YieldToken(FormulaTokenType.Operator);

                        return true;
                    }
                }

                return false;
            }

            private bool ProcessKeyword()
            {
                foreach (var item in Keywords.All)
                {
                    if (Match(item.Text))
                    {
                        tokenInfo = item;
                        YieldToken(FormulaTokenType.Keyword);

                        return true;
                    }
                }

                return false;
            }

            private bool ProcessFunction()
            {
                foreach (var item in Functions.All)
                {
                    if (Match(item.Name))
                    {
                        tokenInfo = item;
                        YieldToken(FormulaTokenType.Function);

                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// Accepts runs that start with TEMP in any case and whose next character is not a
            /// letter, so TEMPO is left to the later lookups. The rest must be an index from 1 to
            /// 100. A bad or missing index still yields a TempVariable token, with its error placed
            /// after the TEMP prefix.
            /// </summary>
            private bool ProcessTempVariable()
            {
                int start = tokenStart;
                int end = tokenEnd;

                int index = start + "TEMP".Length;
                if (index > end || (index < end && char.IsLetter(source[index])) || !Match("TEMP", start, index))
                    return false;

                int tempVariableIndex = ParseTempVariableIndex(index, end);
                if (tempVariableIndex >= 0)
                {
                    tokenInfo = Terms.TempVariables[tempVariableIndex];
                }
                else
                {
                    SetError(Errors.ExpectedTempVariableIndex(), offset: index - start);
                }

                YieldToken(FormulaTokenType.TempVariable);

                return true;
            }

            /// <summary>
            /// Returns the zero-based index for 1 to 3 digits with no leading zero and a value up
            /// to 100: TEMP7 gives 6 and TEMP100 gives 99, while TEMP, TEMP0, TEMP05 and TEMP101
            /// give -1.
            /// </summary>
            private int ParseTempVariableIndex(int start, int end)
            {
                int index = start;

                // expected 1-3 digits
                if (index >= end || end > index + 3)
                    return -1;

                int result;

                var c = source[index++];
                if (!char.IsDigit(c))
                    return -1;

                result = c - '0';
                if (result < 1)
                    return -1;

                while (index < end)
                {
                    c = source[index++];
                    if (!char.IsDigit(c))
                        return -1;
                    result = 10 * result + (c - '0');
                }

                if (result > 100)
                    return -1;

                return result - 1;
            }

            /// <summary>
            /// Starts a new line at the current position, just after any line break characters.
            /// </summary>
            private void YieldNewLine()
            {
                line = target.Lines.Add(source, position);
            }

            /// <summary>
            /// Stores the error for the token in progress, converting absolute positions to
            /// positions within the line; by default it spans from the token start to the scan
            /// position.
            /// </summary>
            private void SetError(string description, int start = -1, int end = -1, int offset = 0)
            {
                if (start < 0)
                    start = tokenStart;
                if (end < 0)
                    end = position;

                tokenError = new FormulaError(description, line, new IndexRange(start - line.Start, end - line.Start), offset);
            }

            private void YieldToken(OperatorInfo source)
            {
                tokenInfo = source;

                YieldToken(FormulaTokenType.Operator);
            }

            /// <summary>
            /// Adds the token with its info and pending error, then clears both for the next token.
            /// The argument after complete is true only when the token is complete and no error was
            /// recorded for it.
            /// </summary>
            private void YieldToken(FormulaTokenType type, bool complete = true)
            {
                var token = new FormulaToken(type, source, tokenStart, tokenEnd, complete, complete && tokenError == null, tokenInfo);

                line.Tokens.Add(token);

                if (tokenError != null)
                {
                    target.Errors.Add(tokenError);

                    tokenError = null;
                }

                tokenInfo = null;
            }

            private bool Match(string key)
            {
                return Match(key, tokenStart, tokenEnd);
            }

            /// <summary>
            /// Case-insensitive ordinal match of the whole range against key; the lengths must be
            /// equal, so a prefix never matches.
            /// </summary>
            private bool Match(string key, int start, int end)
            {
                int length = end - start;
                if (length != key.Length)
                    return false;

                return string.Compare(source, start, key, 0, length, StringComparison.OrdinalIgnoreCase) == 0;
            }

            private bool IsEnd()
            {
                return position >= source.Length;
            }

            /// <summary>
            /// True at the end of the text or on a CR or LF.
            /// </summary>
            private bool IsEndOfLine()
            {
                return IsEnd() || IsEndOfLine(source[position]);
            }

            private static bool IsEndOfLine(char c)
            {
                return c is '\r' || c is '\n';
            }

            private const char Cr = '\r';
            private const char Lf = '\n';

            #endregion
        }

        /// <summary>
        /// An open If or Else: the node whose blocks are being filled, and the keyword token used
        /// to report a missing EndIf.
        /// </summary>
        private struct IfScope
        {
            public IfStatementNode Node;
            public TokenInfo Start;
        }
    }
}
