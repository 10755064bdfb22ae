using System;
using System.Collections.Generic;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Pricing.Formula;

namespace VALNOTEC.ProPricer.Model.Pricing.Formula.Core
{
    /// <summary>
    /// Represents statement class in source code.
    /// </summary>
    internal abstract class StatementNode
    {
        public abstract void Accept(FormulaNodeVisitor visitor);
    }

    /// <summary>
    /// Represents a list of statement inside a block e.g. list of statements in "if-then-else" statement.
    /// </summary>
    internal sealed class StatementNodeBlock : StatementNode
    {
        /// <summary>
        /// Statements run in list order, and the default visitor walks them in that order.
        /// </summary>
        public List<StatementNode> Items = new List<StatementNode>();

        public override void Accept(FormulaNodeVisitor visitor)
        {
            visitor.Visit(this);
        }
    }

    /// <summary>
    /// Represents a if-statement.
    /// </summary>
    internal sealed class IfStatementNode : StatementNode
    {
        /// <summary>
        /// Indicates condition to execute then or else statements.
        /// </summary>
        public IExpressionNode Condition;

        /// <summary>
        /// Contains statement(s) to be executed when the 'Condition' evaluated as true.
        /// </summary>
        public StatementNodeBlock TrueBlock;

        /// <summary>
        /// Contains statement(s) to be executed when the 'Condition' evaluated as false.
        /// </summary>
        public StatementNodeBlock FalseBlock;

        public override void Accept(FormulaNodeVisitor visitor)
        {
            visitor.Visit(this);
        }
    }

    /// <summary>
    /// Represents an assignment e.g. 'x = 3 + 5'.
    /// </summary>
    internal sealed class AssignmentNode : StatementNode
    {
        /// <summary>
        /// Indicates variable to which the expression result should be assigned to.
        /// </summary>
        public TokenInfo Target;

        /// <summary>
        /// Indicates expression to execute.
        /// </summary>
        public IExpressionNode Source;

        public override void Accept(FormulaNodeVisitor visitor)
        {
            visitor.Visit(this);
        }
    }

    /// <summary>
    /// Represents a scoped sub expression.
    /// </summary>
    internal sealed class SubExpressionNode : IExpressionNode
    {
        /// <summary>
        /// Contains Scoped expression e.g. (3+4).
        /// </summary>
        public IExpressionNode Content;

        public TokenInfo Start
        {
            get; set;
        }

        public TokenInfo End
        {
            get; set;
        }

        /// <summary>
        /// Resulting data type.
        /// </summary>
        public DataType DataType => Content.DataType;

        /// <summary>
        /// Start and End are the parenthesis tokens, not the content's tokens.
        /// </summary>
        public void Accept(FormulaNodeVisitor visitor)
        {
            visitor.Visit(this);
        }
    }

    /// <summary>
    /// Represents unary operator with single operand.
    /// </summary>
    internal sealed class UnaryOperatorNode : IExpressionNode
    {
        /// <summary>
        /// Unary operator like '-'.
        /// </summary>
        public TokenInfo Source;

        /// <summary>
        /// Single operand.
        /// </summary>
        public IExpressionNode Operand;

        public TokenInfo Start => Source;

        /// <summary>
        /// Spans from the operator token to the last token of the operand.
        /// </summary>
        public TokenInfo End => Operand.End;

        /// <summary>
        /// Resulting data type.
        /// </summary>
        public DataType DataType => Source.Token.Operator.ResultType;

        public void Accept(FormulaNodeVisitor visitor)
        {
            visitor.Visit(this);
        }
    }

    /// <summary>
    /// Represents binary operator with two operands.
    /// </summary>
    internal sealed class BinaryOperatorNode : IExpressionNode
    {
        /// <summary>
        /// Binary operator like '+'.
        /// </summary>
        public TokenInfo Source;

        /// <summary>
        /// Left side operand.
        /// </summary>
        public IExpressionNode LeftOperand;

        /// <summary>
        /// Right side operand.
        /// </summary>
        public IExpressionNode RightOperand;

        /// <summary>
        /// A binary node's span runs from the first token of its left operand to the last token of
        /// its right operand.
        /// </summary>
        public TokenInfo Start => LeftOperand.Start;

        public TokenInfo End => RightOperand.End;

        /// <summary>
        /// Resulting data type.
        /// </summary>
        public DataType DataType => Source.Token.Operator.ResultType;

        public void Accept(FormulaNodeVisitor visitor)
        {
            visitor.Visit(this);
        }
    }

    /// <summary>
    /// Represents function with zero or more arguments.
    /// </summary>
    internal sealed class FunctionNode : IExpressionNode
    {
        /// <summary>
        /// Function name e.g. Avg.
        /// </summary>
        public TokenInfo Source;

        /// <summary>
        /// List of expression/statement.
        /// </summary>
        public IExpressionNode[] Arguments;

        public TokenInfo Start => Source;

        /// <summary>
        /// End is set by the parser, presumably to the closing parenthesis token.
        /// </summary>
        public TokenInfo End
        {
            get; set;
        }

        /// <summary>
        /// Resulting data type.
        /// </summary>
        public DataType DataType => Source.Token.Function.ResultType;

        public void Accept(FormulaNodeVisitor visitor)
        {
            visitor.Visit(this);
        }
    }

    /// <summary>
    /// Represents operand which could be either Parameter or Constant.
    /// </summary>
    internal sealed class OperandNode : IExpressionNode
    {
        /// <summary>
        /// Token.
        /// </summary>
        public TokenInfo Source;

        public TokenInfo Start => Source;

        public TokenInfo End => Source;

        /// <summary>
        /// Resulting data type.
        /// </summary>
        public DataType DataType
        {
            get
            {
                FormulaToken token = Source.Token;

                if (token.IsTextLiteral)
                {
                    return DataType.Text;
                }

                ParameterInfo p = token.Parameter;
                // Tokens that are neither text literals nor parameters, such as number literals or
                // elements, are numeric.
                return (p != null) ? p.DataType : DataType.Numeric;
            }
        }

        public void Accept(FormulaNodeVisitor visitor)
        {
            visitor.Visit(this);
        }
    }

    /// <summary>
    /// Provides a visitor mechanism to walk formula nodes.
    /// </summary>
    internal class FormulaNodeVisitor
    {
        /// <summary>
        /// Only blocks recurse by default. Every other node type stops traversal unless a subclass
        /// overrides its Visit.
        /// </summary>
        public virtual void Visit(StatementNodeBlock node)
        {
            for (int i = 0; i < node.Items.Count; i++)
            {
                node.Items[i].Accept(this);
            }
        }

        public virtual void Visit(IfStatementNode node)
        { }

        public virtual void Visit(AssignmentNode node)
        { }

        public virtual void Visit(SubExpressionNode node)
        { }

        public virtual void Visit(UnaryOperatorNode node)
        { }

        public virtual void Visit(BinaryOperatorNode node)
        { }

        public virtual void Visit(FunctionNode node)
        { }

        public virtual void Visit(OperandNode node)
        { }
    }
}
