/*
 * Turns a compiled burden algorithm back into PP89 formula text. Invoke compiles the AlgorithmData
 * and walks the resulting code tree with this visitor, and each Visit override writes its node
 * into one shared StringBuilder, recursing through Accept for child expressions. Burden base
 * assignments print nothing; they are stored by index so that a later base accessor can print
 * their source in place, so each assignment must be visited before any accessor that reads it.
 * Binary operators choose parentheses from operator priority, and comparisons against resource
 * type, fee base or contract type print an enum name instead of a number.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Pricing.Formula;
using static VALNOTEC.ProPricer.Model.Pricing.Formula.Functions;
using System;
using System.Globalization;
using System.Text;

namespace VALNOTEC.ProPricer.Model.Pricing.Core
{
    // Converts the node tree to PP89 formula syntax

    sealed class PP89FormulaConverter : CodeNodeVisitor
    {
        public static string Invoke(AlgorithmData algorithm)
        {
            // The compiled tree is what gets printed; the algorithm is kept only to look up
            // element codes by index.
            CompileResult result = PP89Compiler.Invoke(algorithm, true);
            PP89FormulaConverter converter = new PP89FormulaConverter();
            converter.algorithm = algorithm;
            // One slot per burden cost element, indexed by the node Index of base assignments and
            // accessors.
            converter.baseAssignmentInfo = new BurdenBaseAssignment[algorithm.BurdenCostElements.Count];
            result.Code.Accept(converter);
            return converter.sb.ToString();
        }

        StringBuilder sb = new StringBuilder();
        AlgorithmData algorithm;
        /// <summary>
        /// A slot stays null until its BurdenBaseAssignment is visited, so a base accessor read
        /// earlier would fail when it reads IsAuto.
        /// </summary>
        BurdenBaseAssignment[] baseAssignmentInfo;
        /// <summary>
        /// Set only while an IfStatement prints its branches, so that assignment lines there start
        /// with one tab; the If, Else and EndIf lines themselves are never indented.
        /// </summary>
        bool indent;
        const string Indent = "\t";

        void Append(int value)
        {
            sb.Append(value.ToString(CultureInfo.InvariantCulture));
        }

        void Append(double value)
        {
            sb.Append(value.ToString(CultureInfo.InvariantCulture));
        }

        void Append(Enum value)
        {
            sb.AppendTextLiteral(EnumDescriptor.GetName(value));
        }

        void AppendOutputVariable(string name)
        {
            sb.AppendVariable(name, false);
        }

        void AppendInputVariable(string name)
        {
            sb.AppendVariable(name, true);
        }

        void AppendVariable(ParameterInfo source)
        {
            sb.AppendVariable(source.Name, source.IsInput);
        }

        /// <summary>
        /// Temporary names are one-based: user variable index 0 prints as TEMP1.
        /// </summary>
        void AppendTempVariable(int index)
        {
            sb.Append("TEMP");
            Append(index + 1);
        }

        /// <summary>
        /// Callers write the indent and the target name first; this adds the equals sign, the value
        /// and the line end.
        /// </summary>
        void AppendAssignment(Expression value)
        {
            sb.AppendSpace().Append('=').AppendSpace();
            value.Accept(this);
            sb.AppendLine();
        }

        void AppendIndent()
        {
            if (indent)
                sb.Append(Indent);
        }

        /// <summary>
        /// Arguments are separated by the list separator and a space, giving NAME(a, b) for two
        /// arguments.
        /// </summary>
        void AppendFunction(string name, params Expression[] arguments)
        {
            sb.Append(name).AppendLeftParenthesis();
            for (int i = 0; i < arguments.Length; i++)
            {
                if (i > 0)
                    sb.AppendListSeparator().AppendSpace();
                arguments[i].Accept(this);
            }
            sb.AppendRightParenthesis();
        }

        string GetElementName(int index)
        {
            return algorithm.BurdenCostElements[index].Code;
        }

        public override void Visit(BooleanConstant node)
        {
            // StringBuilder.Append(bool) writes True or False.
            sb.Append(node.Value);
        }

        public override void Visit(IntegerConstant node)
        {
            sb.Append(node.Value.ToString(CultureInfo.InvariantCulture));
        }

        public override void Visit(DecimalConstant node)
        {
            sb.Append(node.Value.ToString(CultureInfo.InvariantCulture));
        }

        public override void Visit(BooleanExpression.IntegerConverter node)
        {
            base.Visit(node);
        }

        public override void Visit(BurdenRateAccessor node)
        {
            // Rates print as the element code marked as an input variable, while costs below use
            // the same code marked as an output.
            AppendInputVariable(this.GetElementName(node.Index));
        }

        public override void Visit(BurdenCostAccessor node)
        {
            AppendOutputVariable(this.GetElementName(node.Index));
        }

        public override void Visit(UserVariableAccessor node)
        {
            AppendTempVariable(node.Index);
        }

        public override void Visit(BurdenRateAssignment node)
        {
            this.AppendIndent();
            AppendInputVariable(this.GetElementName(node.Index));
            AppendAssignment(node.Source);
        }

        public override void Visit(BurdenCostAssignment node)
        {
            this.AppendIndent();
            AppendOutputVariable(this.GetElementName(node.Index));
            AppendAssignment(node.Source);
        }

        public override void Visit(UserVariableAssignment node)
        {
            this.AppendIndent();
            AppendTempVariable(node.Index);
            AppendAssignment(node.Source);
        }

        public override void Visit(IParameterAccessor node)
        {
            AppendVariable(node.Parameter);
        }

        public override void Visit(IParameterAssignment node)
        {
            this.AppendIndent();
            AppendVariable(node.Parameter);
            AppendAssignment(node.Value);
        }

        /// <summary>
        /// Only records the assignment for later accessors; no text is written here.
        /// </summary>
        public override void Visit(BurdenBaseAssignment node)
        {
            baseAssignmentInfo[node.Index] = node;
        }

        public override void Visit(BurdenBaseAccessor node)
        {
            // Auto bases are printed as their bare source expression; other bases are printed as
            // Base.Name(source).
            BurdenBaseAssignment bba = baseAssignmentInfo[node.Index];
            bool wrap = !bba.IsAuto;
            if (wrap)
                sb.Append(Base.Name).AppendLeftParenthesis();
            bba.Source.Accept(this);
            if (wrap)
                sb.AppendRightParenthesis();
        }

        /// <summary>
        /// An auto base accessor reports the operator of its inlined source, so callers add
        /// parentheses just as they would if that expression appeared directly; a wrapped base is
        /// already enclosed and needs none.
        /// </summary>
        OperatorInfo GetBinaryOperatorInfo(BurdenBaseAccessor node)
        {
            if (node == null)
                return null;
            BurdenBaseAssignment bba = baseAssignmentInfo[node.Index];
            if (!bba.IsAuto)
                return null;
            return GetBinaryOperatorInfo(bba.Source);
        }

        public override void Visit(IfStatement node)
        {
            sb.Append(Keywords.If.Text).AppendSpace();
            node.Condition.Accept(this);
            sb.AppendLine();
            indent = true;
            node.TrueStatement.Accept(this);
            // The Else line and its branch are printed only when the false branch is not
            // Statement.Nop.
            if (node.FalseStatement != Statement.Nop)
            {
                sb.Append(Keywords.Else.Text).AppendLine();
                node.FalseStatement.Accept(this);
            }
            indent = false;
            sb.Append(Keywords.EndIf.Text).AppendLine();
        }

        public override void Visit(IFunction node)
        {
            AppendFunction(node.Info.Name, node.Arguments);
        }

        public override void Visit(IUnaryOperator node)
        {
            AppendUnaryOperator(node.Info, node.Operand);
        }

        public override void Visit(IBinaryOperator node)
        {
            AppendBinaryOperator(node.Info, node.FirstOperand, node.SecondOperand);
        }

        void AppendUnaryOperator(OperatorInfo info, Expression operand)
        {
            sb.Append(info.Text);
            if (info.Alpha)
                sb.AppendSpace();
            // Any binary operand is wrapped whatever its priority, so negating a + b prints the
            // operator followed by (a + b).
            bool wrap = GetBinaryOperatorInfo(operand) != null;
            if (wrap)
                sb.AppendLeftParenthesis();
            operand.Accept(this);
            if (wrap)
                sb.AppendRightParenthesis();
        }

        void AppendBinaryOperator(OperatorInfo info, Expression leftOperand, Expression rightOperand)
        {
            OperatorInfo childInfo = GetBinaryOperatorInfo(leftOperand);
            // Only a strictly lower-priority left child is wrapped; equal priority is left as is,
            // so (1 - 2) - 3 prints as 1 - 2 - 3.
            bool wrap = childInfo != null && childInfo.Priority < info.Priority;
            if (wrap)
                sb.AppendLeftParenthesis();
            leftOperand.Accept(this);
            if (wrap)
                sb.AppendRightParenthesis();
            sb.AppendSpace().Append(info.Text).AppendSpace();
            // A comparison against the shared ResourceType accessor instance evaluates the right
            // operand to an integer and prints the matching enum name as a text literal, then
            // returns without the right-side parenthesis rules.
            if (leftOperand == Accessors.ResourceType)
            {
                Append((ResourceType)rightOperand.ToInteger().Evaluate());
                return;
            }
            if (leftOperand == Accessors.FeeBase)
            {
                Append((ProfitType)rightOperand.ToInteger().Evaluate());
                return;
            }
            if (leftOperand == Accessors.ContractType)
            {
                Append((ContractType)rightOperand.ToInteger().Evaluate());
                return;
            }
            childInfo = GetBinaryOperatorInfo(rightOperand);
            // The right child is wrapped when it binds less tightly, or when it has equal priority
            // and regrouping would change the result: 1 - (2 - 3) keeps its parentheses, as does a
            // + (b - c) because the types differ, while a + (b + c) prints as a + b + c.
            wrap = childInfo != null && (childInfo.Priority < info.Priority ||
                childInfo.Priority == info.Priority && (
                    info.Type == OperatorType.Minus || // 1-(2-3)
                    info.Type == OperatorType.Divide || // 1/(2/3)
                    info.Type == OperatorType.Power || // 1**(2**3)
                    (info.Type == OperatorType.Plus || info.Type == OperatorType.Multiply) &&
                    childInfo.Type != info.Type
                ));
            if (wrap)
                sb.AppendLeftParenthesis();
            rightOperand.Accept(this);
            if (wrap)
                sb.AppendRightParenthesis();
        }

        /// <summary>
        /// Returns the node's own operator info, the info of an auto base's source, or null for any
        /// other expression.
        /// </summary>
        OperatorInfo GetBinaryOperatorInfo(Expression node)
        {
            IBinaryOperator op = node as IBinaryOperator;
            if (op != null)
                return op.Info;
            return GetBinaryOperatorInfo(node as BurdenBaseAccessor);
        }
    }
}
