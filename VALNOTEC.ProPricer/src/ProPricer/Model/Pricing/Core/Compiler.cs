/*
 * Turns a parsed formula tree into executable Statement and Expression objects by visiting each
 * node. Every visit hands its result to Yield: statements go into a queue and expressions onto a
 * stack. The two Process overloads run a child's Accept and then collect what it produced, so
 * results flow bottom-up through nested calls. Along the way it records the distinct temporary
 * variables, the parameter types read and the resource field names, and returns them with the code
 * in a CompileResult. A burden cost assignment can also produce a BurdenBaseAssignment that is
 * queued just before it. One Compiler instance serves exactly one Invoke call.
 */
using System;
using System.Linq;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Pricing.Formula;
using VALNOTEC.ProPricer.Model.Pricing.Formula.Core;

namespace VALNOTEC.ProPricer.Model.Pricing.Core
{
    /// <summary>
    /// The compiled statement tree together with what it needs from the caller: the number of
    /// user-variable slots, the parameter types it reads, and the resource field names it reads, in
    /// slot order.
    /// </summary>
    internal struct CompileResult
    {
        public Statement Code;
        public int UserVariableCount;
        public SetBuffer<ParameterType> UsedParameterTypes;
        public SetBuffer<string> ResourceFieldNames;

        /// <summary>
        /// This is true if any parameter type read by the formula is one related to the work
        /// schedule.
        /// </summary>
        public bool UsesWorkScheduleRelatedParameters => UsedParameterTypes.Any(type => type.IsWorkSheduleRelated());
    }

    internal sealed class Compiler : FormulaNodeVisitor
    {
        private DequeBuffer<Statement> statementQueue;
        private DequeBuffer<Expression> expressionStack;
        /// <summary>
        /// This is set only while an assignment's source is being compiled, so the Base() function
        /// can find out which element it belongs to.
        /// </summary>
        private AssignmentNode currentAssignment = null;
        /// <summary>
        /// Holds the expression passed to Base() until the enclosing burden cost assignment
        /// consumes it.
        /// </summary>
        private DecimalExpression baseExpression = null;

        public static CompileResult Invoke(IAlgorithm target, bool allowUndefinedParameters = false)
        {
            return Invoke(new FormulaInfo(target, allowUndefinedParameters));
        }

        public static CompileResult Invoke(FormulaInfo target)
        {
            StatementNode programNode = target.Code;

            // A formula with no code compiles to a no-op with zero user variables.
            if (programNode == null)
                return new CompileResult { Code = Statement.Nop };

            Compiler compiler = new Compiler();

            Statement code = compiler.Process(programNode);

            // Statements and expressions are fully processed at this point, so the collected sets
            // are complete.
            return new CompileResult
                   {
                       Code = code,
                       UserVariableCount = compiler.tempVariables.Count,
                       UsedParameterTypes = compiler.parameterTypes,
                       ResourceFieldNames = compiler.resourceFieldNames
                   };
        }

        /// <summary>
        /// Maps each temporary variable's own index to a dense slot in the order it is first seen.
        /// </summary>
        private SetBuffer<int> tempVariables = new SetBuffer<int>(100);
        private SetBuffer<ParameterType> parameterTypes = new SetBuffer<ParameterType>(0);
        /// <summary>
        /// Field names are compared ignoring case, so "Grade" and "grade" share one slot.
        /// </summary>
        private SetBuffer<string> resourceFieldNames = new SetBuffer<string>(StringComparer.OrdinalIgnoreCase);

        private Compiler()
        {
        }

        #region Visitor Support

        public override void Visit(IfStatementNode node)
        {
            BooleanExpression condition = Process(node.Condition).ToBoolean();
            Statement trueBlock = Process((StatementNode)node.TrueBlock);
            Statement falseBlock = Process((StatementNode)node.FalseBlock);

            Yield(new IfStatement(condition, trueBlock, falseBlock));
        }

        public override void Visit(AssignmentNode node)
        {
            // The source is compiled before the target is inspected, so a Base() call inside it
            // has already filled baseExpression.
            currentAssignment = node;
            Expression source = Process(node.Source);
            currentAssignment = null;

            FormulaToken target = node.Target.Token;

            if (target.IsTempVariable)
            {
                // The assignment writes to the dense slot bound for this temp variable, the same
                // slot that accessors in the formula read.
                Yield(new UserVariableAssignment(Bind(target.TempVariable), source.ToDecimal()));
            }
            else if (target.Parameter != null)
                Yield(CreateAssignment(target.Parameter.Type, source));
            else
            {
                IBurdenCostElement element = target.Element;

                // Input variables are the burden rates. Cost-level elements get the level form,
                // which adds the direct cost.
                if (target.IsInputVariable)
                    Yield(new BurdenRateAssignment(element.Position, source.ToDecimal()));
                else if (element.Type.IsCostLevel())
                    Yield(new BurdenCostLevelAssignment(element.Position, source.ToDecimal()));
                else
                {
                    if (element.Type.SupportsBase())
                    {
                        // An explicit Base() call takes priority. Otherwise the base is inferred
                        // from the shape of the formula.
                        DecimalExpression baseSource = baseExpression;

                        if (baseSource == null)
                        {
                            // Inference looks only at a top-level binary operation where one
                            // operand reads this element's own burden rate. The operator itself is
                            // not checked.
                            DecimalOperator.Binary binaryOperation = source as DecimalOperator.Binary;

                            if (binaryOperation != null)
                            {
                                // For example, for "Cost2 = DirectCost * Rate2", the base becomes
                                // DirectCost and the operand is replaced by a BurdenBaseAccessor.
                                // The cost then reads the stored base times the rate.
                                if (IsBurdenRate(binaryOperation.SecondOperand, element.Position))
                                {
                                    baseSource = binaryOperation.FirstOperand;
                                    binaryOperation.FirstOperand = new BurdenBaseAccessor(element.Position);
                                }
                                else if (IsBurdenRate(binaryOperation.FirstOperand, element.Position))
                                {
                                    baseSource = binaryOperation.SecondOperand;
                                    binaryOperation.SecondOperand = new BurdenBaseAccessor(element.Position);
                                }
                            }
                        }

                        // The base assignment is queued before the cost assignment, so the base is
                        // stored before the cost formula reads it.
                        if (baseSource != null)
                            Yield(new BurdenBaseAssignment(element.Position, baseSource) { IsAuto = (baseExpression == null) });

                        // This clears the consumed Base() expression so it can't be applied to a
                        // later assignment.
                        baseExpression = null;
                    }

                    Yield(new BurdenCostAssignment(element.Position, source.ToDecimal()));
                }
            }
        }

        public override void Visit(SubExpressionNode node)
        {
            // Parentheses compile to their content. Whatever the content yields becomes this
            // node's result.
            node.Content.Accept(this);
        }

        public override void Visit(UnaryOperatorNode node)
        {
            OperatorInfo @operator = node.Source.Token.Operator;

            // The operand is compiled before the operator is applied. Unary plus returns the
            // operand unchanged.
            Expression operand = Process(node.Operand);

            switch (@operator.Type)
            {
                case OperatorType.Not:
                    Yield(operand.ToBoolean().Invert());
                    break;
                case OperatorType.Plus:
                    Yield(operand);
                    break;
                case OperatorType.Minus:
                    Yield(operand.ToDecimal().Negate());
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        public override void Visit(BinaryOperatorNode node)
        {
            OperatorInfo @operator = node.Source.Token.Operator;

            // The left operand is always compiled before the right. Any operator not matched below
            // falls through to the exception at the end.
            Expression leftOperand = Process(node.LeftOperand);
            Expression rightOperand = Process(node.RightOperand);

            switch (@operator.Category)
            {
                case OperatorCategory.Math:
                {
                    switch (@operator.Type)
                    {
                        case OperatorType.Plus:
                            Yield(leftOperand.ToDecimal().Plus(rightOperand.ToDecimal()));
                            return;
                        case OperatorType.Minus:
                            Yield(leftOperand.ToDecimal().Minus(rightOperand.ToDecimal()));
                            return;
                        case OperatorType.Multiply:
                            Yield(leftOperand.ToDecimal().Multiply(rightOperand.ToDecimal()));
                            return;
                        case OperatorType.Divide:
                            Yield(leftOperand.ToDecimal().Divide(rightOperand.ToDecimal()));
                            return;
                        case OperatorType.Power:
                            Yield(leftOperand.ToDecimal().PowerOperator(rightOperand.ToDecimal()));
                            return;
                    }

                    break;
                }
                case OperatorCategory.Logical:
                {
                    switch (@operator.Type)
                    {
                        case OperatorType.And:
                            Yield(leftOperand.ToBoolean().And(rightOperand.ToBoolean()));
                            return;
                        case OperatorType.Or:
                            Yield(leftOperand.ToBoolean().Or(rightOperand.ToBoolean()));
                            return;
                    }

                    break;
                }
                default:
                {
                    switch (@operator.Type)
                    {
                        case OperatorType.Equal:
                            // Equality compares numerically if either side is numeric, as booleans
                            // if either side is boolean, and otherwise as text.
                            if (leftOperand is NumericExpression || rightOperand is NumericExpression)
                                Yield(leftOperand.ToNumeric().Equal(rightOperand.ToNumeric()));
                            else if (leftOperand is BooleanExpression || rightOperand is BooleanExpression)
                                Yield(leftOperand.ToBoolean().Equal(rightOperand.ToBoolean()));
                            else
                                Yield(leftOperand.ToText().Equal(rightOperand.ToText()));
                            return;
                        case OperatorType.NotEqual:
                            if (leftOperand is NumericExpression || rightOperand is NumericExpression)
                                Yield(leftOperand.ToNumeric().NotEqual(rightOperand.ToNumeric()));
                            else if (leftOperand is BooleanExpression || rightOperand is BooleanExpression)
                                Yield(leftOperand.ToBoolean().NotEqual(rightOperand.ToBoolean()));
                            else
                                Yield(leftOperand.ToText().NotEqual(rightOperand.ToText()));
                            return;
                        case OperatorType.Greater:
                            Yield(leftOperand.ToNumeric().Greater(rightOperand.ToNumeric()));
                            return;
                        case OperatorType.GreaterOrEqual:
                            Yield(leftOperand.ToNumeric().GreateOrEqual(rightOperand.ToNumeric()));
                            return;
                        case OperatorType.Less:
                            Yield(leftOperand.ToNumeric().Less(rightOperand.ToNumeric()));
                            return;
                        case OperatorType.LessOrEqual:
                            Yield(leftOperand.ToNumeric().LessOrEqual(rightOperand.ToNumeric()));
                            return;
                    }

                    break;
                }
            }

            throw new NotImplementedException();
        }

        public override void Visit(FunctionNode node)
        {
            FormulaToken token = node.Source.Token;

            switch (token.Function.Type)
            {
                case FunctionType.Power:
                {
                    DecimalExpression x = Process(node.Arguments[0]).ToDecimal();
                    DecimalExpression y = Process(node.Arguments[1]).ToDecimal();

                    Yield(x.Power(y));
                    break;
                }
                case FunctionType.Round:
                {
                    DecimalExpression number = Process(node.Arguments[0]).ToDecimal();
                    IntegerExpression digit = Process(node.Arguments[1]).ToInteger();

                    Yield(number.Round(digit));
                    break;
                }
                case FunctionType.Base:
                {
                    DecimalExpression source = Process(node.Arguments[0]).ToDecimal();

                    // Base() takes its element from the assignment being compiled, not from its
                    // own argument.
                    token = currentAssignment.Target.Token;

                    IBurdenCostElement element = token.Element;

                    // The argument is kept for the enclosing assignment to store as the base. In
                    // its place, the formula reads the stored base through the accessor.
                    baseExpression = source;

                    Yield(new BurdenBaseAccessor(element.Position));
                    break;
                }
                case FunctionType.ResourceField:
                {
                    // The argument must compile to a text constant. Repeated names reuse their
                    // existing slot.
                    string fieldName = ((TextConstant)Process(node.Arguments[0])).Value;
                    int position = resourceFieldNames.AddOrIndexOf(fieldName);

                    Yield(new ResourceFieldAccessor(fieldName, position));
                    break;
                }
                default:
                    throw new NotImplementedException();
            }
        }

        public override void Visit(OperandNode node)
        {
            FormulaToken token = node.Source.Token;

            if (token.IsIntegerLiteral)
                Yield((IntegerConstant)(int)token.Info);
            else if (token.IsDecimalLiteral)
                Yield((DecimalConstant)(double)token.Info);
            else if (token.IsTextLiteral)
            {
                ParameterValueInfo parameterValue = token.ParameterValue;

                // A text literal that names a parameter value compiles to that value's integer
                // form. Any other text stays text.
                if (parameterValue != null)
                    Yield((IntegerConstant)parameterValue.Value);
                else
                {
                    TextInfo textInfo = token.TextInfo;

                    Yield((TextConstant)textInfo.Value);
                }
            }
            else if (token.IsTempVariable)
                Yield(new UserVariableAccessor(Bind(token.TempVariable)));
            else
            {
                ParameterInfo parameter = token.Parameter;

                if (parameter != null)
                {
                    // Every parameter the formula reads is recorded so the caller knows which
                    // inputs are needed.
                    parameterTypes.Put(parameter.Type);
                    Yield(GetAccessor(parameter.Type));
                }
                else
                {
                    IBurdenCostElement element = token.Element;

                    // Input variables read the burden rate array. Other elements read the burden
                    // cost array.
                    if (token.IsInputVariable)
                        Yield(new BurdenRateAccessor(element.Position));
                    else
                        Yield(new BurdenCostAccessor(element.Position));
                }
            }
        }

        #endregion

        /// <summary>
        /// Maps each readable parameter type to its shared accessor. Amount reads the hours. Any
        /// type not listed throws.
        /// </summary>
        private static Expression GetAccessor(ParameterType type)
        {
            switch (type)
            {
                case ParameterType.Amount:
                    return Accessors.Hours;
                case ParameterType.BurdenPool:
                    return Accessors.BurdenPoolName;
                case ParameterType.ContractType:
                    return Accessors.ContractType;
                case ParameterType.DirectCost:
                    return Accessors.DirectCost;
                case ParameterType.DirectRate:
                    return Accessors.DirectRate;
                case ParameterType.FeeBase:
                    return Accessors.FeeBase;
                case ParameterType.FeeOverride:
                    return Accessors.FeeOverride;
                case ParameterType.HasFeeOverride:
                    return Accessors.HasFeeOverride;
                case ParameterType.HasScheduledRate:
                    return Accessors.HasScheduledRate;
                case ParameterType.HolidayHours:
                    return Accessors.HolidayHours;
                case ParameterType.OtherHours:
                    return Accessors.OtherHours;
                case ParameterType.PremiumHoursPerWeek:
                    return Accessors.PremiumHoursPerWeek;
                case ParameterType.PremiumRate:
                    return Accessors.PremiumRate;
                case ParameterType.PTOHours:
                    return Accessors.PTOHours;
                case ParameterType.Quantity:
                    return Accessors.Quantity;
                case ParameterType.ResourceClass:
                    return Accessors.ResourceClassName;
                case ParameterType.ResourceName:
                    return Accessors.ResourceName;
                case ParameterType.ResourceType:
                    return Accessors.ResourceType;
                case ParameterType.ScheduledRate:
                    return Accessors.ScheduledRate;
                case ParameterType.UseScheduledRates:
                    return Accessors.UseScheduledRates;
                case ParameterType.WorkHoursPerWeek:
                    return Accessors.WorkHoursPerWeek;
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// Only these six parameter types can be assignment targets. Any other type throws.
        /// </summary>
        private static Assignment CreateAssignment(ParameterType type, Expression source)
        {
            switch (type)
            {
                case ParameterType.Amount:
                    return new HoursAssignment(source.ToDecimal());
                case ParameterType.DirectCost:
                    return new DirectCostAssignment(source.ToDecimal());
                case ParameterType.DirectRate:
                    return new DirectRateAssignment(source.ToDecimal());
                case ParameterType.PremiumHoursPerWeek:
                    return new PremiumHoursPerWeekAssignment(source.ToDecimal());
                case ParameterType.PremiumRate:
                    return new PremiumRateAssignment(source.ToDecimal());
                case ParameterType.WorkHoursPerWeek:
                    return new WorkHoursPerWeekAssignment(source.ToDecimal());
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// This is true only for an accessor of the burden rate at this exact element position.
        /// </summary>
        private static bool IsBurdenRate(DecimalExpression target, int index)
        {
            BurdenRateAccessor burdenRateAccessor = target as BurdenRateAccessor;

            return burdenRateAccessor != null && burdenRateAccessor.Index == index;
        }

        /// <summary>
        /// For example, temp indices 7, 3, 7 bind to slots 0, 1, 0, giving a UserVariableCount of
        /// 2.
        /// </summary>
        private int Bind(TempVariableInfo target)
        {
            return tempVariables.AddOrIndexOf(target.Index);
        }

        private Statement Process(StatementNode node)
        {
            if (node == null)
                return Statement.Nop;

            // Records the queue length so only the statements added by this node are collected.
            // Nested calls remove what they add, which keeps the earlier entries intact.
            int position = statementQueue.Count;

            node.Accept(this);

            int count = statementQueue.Count - position;

            if (count == 0)
                return Statement.Nop;

            // A single statement is returned as it is rather than wrapped in a block.
            if (count == 1)
                return statementQueue.RemoveFromBack();

            StatementBlock result = new StatementBlock();

            // For example, with position 2 and count 3, entries 2 to 4 go into the block in the
            // order they were yielded, and then those three are removed from the back.
            for (int i = 0; i < count; i++)
                result.Add(statementQueue[position + i]);

            statementQueue.RemoveRangeFromBack(count);

            return result;
        }

        private void Yield(Statement item)
        {
            statementQueue.Add(item);
        }

        private Expression Process(IExpressionNode node)
        {
            // Each expression visit pushes exactly one result, which is popped here.
            node.Accept(this);

            return expressionStack.Pop();
        }

        private void Yield(Expression item)
        {
            expressionStack.Push(item);
        }
    }
}
