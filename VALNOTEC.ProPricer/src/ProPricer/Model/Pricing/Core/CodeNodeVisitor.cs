/*
 * Default tree walker. It descends only through the converter nodes, statement blocks and if
 * statements. Every other node type, such as constants, accessors, assignments, operators and
 * functions, is a no-op here. A subclass overrides just the Visit overloads it needs and keeps
 * this traversal for the rest.
 */
namespace VALNOTEC.ProPricer.Model.Pricing.Core
{
	internal class CodeNodeVisitor
	{
		public virtual void Visit(IUnaryOperator node)
		{
		}

		public virtual void Visit(IBinaryOperator node)
		{
		}

		public virtual void Visit(IFunction node)
		{
		}

		public virtual void Visit(BooleanConstant node)
		{
		}

		public virtual void Visit(TextConstant node)
		{
		}

		public virtual void Visit(IntegerConstant node)
		{
		}

		public virtual void Visit(DecimalConstant node)
		{
		}

		/// <summary>
		/// Converters add no data of their own, so a walk forwards to the wrapped Source to reach
		/// the real expression.
		/// </summary>
		public virtual void Visit(BooleanExpression.IntegerConverter node)
		{
			node.Source.Accept(this);
		}

		public virtual void Visit(DecimalExpression.IntegerConverter node)
		{
			node.Source.Accept(this);
		}

		public virtual void Visit(IntegerExpression.DecimalConverter node)
		{
			node.Source.Accept(this);
		}

		public virtual void Visit(IParameterAccessor node)
		{
		}

		public virtual void Visit(BurdenRateAccessor node)
		{
		}

		public virtual void Visit(BurdenBaseAccessor node)
		{
		}

		public virtual void Visit(BurdenCostAccessor node)
		{
		}

		public virtual void Visit(UserVariableAccessor node)
		{
		}

		public virtual void Visit(StatementBlock node)
		{
			// The count is read once before the loop, so statements added to the block during the
			// walk are not visited.
			int count = node.Count;
			for (int index = 0; index < count; index++)
				node[index].Accept(this);
		}

		public virtual void Visit(IfStatement node)
		{
			// Visits the condition first, then both branches whatever the condition's value. A
			// branch that is Statement.Nop contributes nothing, because Nop's Accept is empty.
			node.Condition.Accept(this);
			node.TrueStatement.Accept(this);
			node.FalseStatement.Accept(this);
		}

		public virtual void Visit(IParameterAssignment node)
		{
		}

		public virtual void Visit(BurdenRateAssignment node)
		{
		}

		public virtual void Visit(BurdenBaseAssignment node)
		{
		}

		public virtual void Visit(BurdenCostAssignment node)
		{
		}

		public virtual void Visit(UserVariableAssignment node)
		{
		}
	}
}
