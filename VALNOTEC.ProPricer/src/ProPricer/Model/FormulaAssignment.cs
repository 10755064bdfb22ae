/*
 * Models a named formula under a Task: the user edits formula text, a nested Parser turns it into
 * a rounded Result, and child resources spread that amount over time. TextProperty.CoreSetValue
 * evaluates the formula before storing anything, then SetResult stores the value, invalidates the
 * Result rules and passes old and new value to every resource. Child collection edits invalidate
 * SpreadAmount, so FormulaDifferenceValidationRule is checked again whenever either side of the
 * comparison changes. The Parser splits space-separated tokens and recursively picks the
 * loosest-binding operator outside brackets. It pushes each operator before its operands onto one
 * stack, then evaluates by popping that stack. Copy, flex-shift and currency-change support all
 * walk the same resource collection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Operations;
using VALNOTEC.ProPricer.General;

namespace VALNOTEC.ProPricer.Model
{
    /// <summary>
    /// Its own master fields are Text and Result in a FormulaAssignmentDataBuffer, next to the
    /// standard fields handled by BOStandardDataBuffer. Result has no public setter and changes
    /// only through the Text property.
    /// </summary>
    [BODescriptorType(typeof(FormulaAssignment.Descriptor))]
    public sealed class FormulaAssignment : Model.Core.EntityModels.UniqueNamedEntity<Task, FormulaAssignmentCollection, FormulaAssignment, FormulaAssignmentData, FormulaAssignmentDataBuffer, BOEditContext<FormulaAssignmentDataBuffer>>.BMObject, IStandardObject,
        ITaskInfoProvider, IResourceAssignmentSource, ITimescaledConstrainingPeriodProvider, IFlexShiftTarget,
        ICopyProcessor<FormulaAssignment, CopyOptions>, ICopyable<FormulaAssignment>, IProposalCurrencyChangeTarget
    {
        internal FormulaAssignmentResourceCollection resources;
        internal FormulaAssignmentJustification justification;

        private FormulaAssignment()
        {
        }
        /// <summary>
        /// Casts the owning collection's manager, and Resources resolves its collection through it,
        /// so the cast must hold whenever resources are read.
        /// </summary>
        internal new FormulaAssignmentManager SubEntityManager
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return (FormulaAssignmentManager)parentCollection.Manager; }
        }
        /// <summary>
        /// A new object starts with an empty formula text, which the parser evaluates to 0.
        /// </summary>
        protected override void OnInitializeNew()
        {
            base.OnInitializeNew();
            BOStandardDataBuffer.InitializeNew(dataBuffer);
            dataBuffer.Text = string.Empty;
        }
        /// <summary>
        /// Text and Result are read only when the source carries the Master flag; otherwise the
        /// buffer keeps its current values for them.
        /// </summary>
        protected override void UpdateContent(FormulaAssignmentData source)
        {
            BOStandardDataBuffer.UpdateContent(dataBuffer, source);
            if (source.GetDataFlags(CoreDataFlags.Master))
            {
                dataBuffer.Text = source.Text;
                dataBuffer.Result = source.Result;
            }
        }
        /// <summary>
        /// Mirrors UpdateContent: Text and Result are written only when the target asks for Master
        /// data.
        /// </summary>
        protected override void PushContent(FormulaAssignmentData target)
        {
            BOStandardDataBuffer.PushContent(dataBuffer, target);
            if (target.GetDataFlags(CoreDataFlags.Master))
            {
                target.Text = dataBuffer.Text;
                target.Result = dataBuffer.Result;
            }
        }
        #region Master data
        /// <summary>
        /// Equal only when the standard fields and both Text and Result match exactly; Result is
        /// compared as the stored double, not rounded.
        /// </summary>
        private static bool MasterDataEquals(FormulaAssignmentDataBuffer x, FormulaAssignmentDataBuffer y)
        {
            return
            BOStandardDataBuffer.Equals(x, y) &&
            x.Text == y.Text &&
            x.Result == y.Result;
        }
        /// <summary>
        /// The Master part counts as modified whenever the working buffer differs from the edit
        /// context's original buffer, so typing the original formula back clears the flag.
        /// </summary>
        protected override void UpdateModificationFlags()
        {
            editContext.SetModificationFlags(CoreDataFlags.Master,
                !(MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer)));
        }
        #endregion
        #region Methods
        /// <summary>
        /// Rounds the parsed value with PPMath.Round to the proposal's ResourceDecimals. Parser
        /// errors propagate as exceptions: ProPricerException for syntax errors and non-finite
        /// results, ArgumentException for division by zero. For example, '10 / 4' evaluates to 2.5
        /// before rounding.
        /// </summary>
        public static double GetResult(IComponentContext context, string formulaText)
        {
            return PPMath.Round(Parser.Evaluate(formulaText), context.Proposal.ResourceDecimals);
        }
        /// <summary>
        /// Sums Spread.TotalAmount over all resources, and returns 0 when there are none.
        /// </summary>
        private double GetSpreadAmount()
        {
            double result = 0D;
            foreach (FormulaAssignmentResource item in Resources.items)
                result += item.Spread.TotalAmount;
            return result;
        }
        /// <summary>
        /// Not rounded. For example, Result 100 with resources spreading 60 and 25 leaves 15.
        /// </summary>
        private double GetRemainingAmount()
        {
            return dataBuffer.Result - GetSpreadAmount();
        }

        /// <summary>
        /// Both sides are rounded to ResourceDecimals first, so differences finer than that
        /// precision do not count as a mismatch.
        /// </summary>
        private bool IsResultEqualToSpreadAmount()
        {
            return PPMath.Round(DataBuffer.Result, ParentProposal.ResourceDecimals) == PPMath.Round(GetSpreadAmount(), ParentProposal.ResourceDecimals);
        }
        /// <summary>
        /// An unchanged value returns early, so resources are told only about real changes.
        /// Invalidating Result makes the formula difference rule, which depends on it, run again.
        /// Each resource then receives the old and new value.
        /// </summary>
        private void SetResult(double value)
        {
            double oldValue = dataBuffer.Result;

            if (oldValue == value)
                return;

            dataBuffer.Result = value;
            ValidationManager.Invalidate(PropertyIds.Result);

            foreach (FormulaAssignmentResource item in Resources.items)
                item.OnParentResultChanged(oldValue, value);
        }
        internal void OnResourceChanged()
        {
            ContentChanged();
        }
        #endregion
        #region BusinessObject implementation
        /// <summary>
        /// Any child collection edit, such as adding or removing resources, invalidates
        /// SpreadAmount so the difference rule is checked again.
        /// </summary>
        protected override void OnChildCollectionEdited(BusinessObjectCollection sender, BOCollectionEditEventArgs e)
        {
            ValidationManager.Invalidate(PropertyIds.SpreadAmount);
        }
        /// <summary>
        /// Every instance shares one static rule array: required name, unique name, and the formula
        /// difference check.
        /// </summary>
        protected override global::VALNOTEC.ProPricer.Model.General.BOValidationRule[] GetValidationRules()
        {
            return rules;
        }

        /// <summary>
        /// The parent Task supplies the constraining period, plain and timescaled, for this
        /// assignment's resources.
        /// </summary>
        public IPeriodProvider ConstrainingPeriodSource
        {
            get { return Parent; }
        }

        public TimePeriod ConstrainingPeriod
        {
            get { return Parent.Period; }
        }

        public TimePeriod TimescaledConstrainingPeriod
        {
            get { return Parent.TimescaledPeriod; }
        }
        #endregion
        #region ITaskInfoProvider Members

        public Task ParentTask
        {
            get { return Parent; }
        }
        #endregion
        #region Properties

        /// <summary>
        /// Reads and writes go through the shared property descriptors rather than the data buffer
        /// directly.
        /// </summary>
        public string Name
        {
            get { return Properties.NameProperty.GetDescriptor().GetValue(this); }
            set { Properties.NameProperty.GetDescriptor().SetValue(this, value); }
        }
        public string Description
        {
            get { return Properties.DescriptionProperty.GetDescriptor().GetValue(this); }
            set { Properties.DescriptionProperty.GetDescriptor().SetPropertyValue(this, value); }
        }
        /// <summary>
        /// Assigning Text also recalculates Result. A formula that fails to evaluate is rejected,
        /// and both Text and Result keep their previous values.
        /// </summary>
        public string Text
        {
            get { return Properties.TextProperty.GetDescriptor().GetValue(this); }
            set { Properties.TextProperty.GetDescriptor().SetPropertyValue(this, value); }
        }
        /// <summary>
        /// Read-only; it changes only as a side effect of setting Text.
        /// </summary>
        public double Result
        {
            get { return Properties.ResultProperty.GetDescriptor().GetValue(this); }
        }
        /// <summary>
        /// Computed from the resources on each read.
        /// </summary>
        public double SpreadAmount
        {
            get { return Properties.SpreadAmountProperty.GetDescriptor().GetValue(this); }
        }
        /// <summary>
        /// Result minus SpreadAmount, computed on each read.
        /// </summary>
        public double Remaining
        {
            get { return Properties.RemainingProperty.GetDescriptor().GetValue(this); }
        }
        #endregion

        #region ITaskInfoProvider Members
        Task ITaskInfoProvider.Task
        {
            get
            {
                return Parent;
            }
        }
        #endregion
        #region IResourceAssignmentSource Members

        /// <summary>
        /// Marks this object as a formula-based source of resource assignments; its Title is the
        /// assignment Name.
        /// </summary>
        ResourceAssignmentSourceType IResourceAssignmentSource.Type
        {
            get 
            { 
                return ResourceAssignmentSourceType.Formula;
            }
        }

        string IResourceAssignmentSource.Title
        {
            get
            {
                return Name;
            }
        }
        #endregion

        #region Copy
        /// <summary>
        /// Both public overloads go through DoCopyTo; this one uses CopyOptions.Default.
        /// </summary>
        public void CopyTo(FormulaAssignment target)
        {
            this.DoCopyTo(target, CopyOptions.Default);
        }
        public void CopyTo(FormulaAssignment target, CopyOptions options)
        {
            this.DoCopyTo(target, options);
        }
        /// <summary>
        /// Nothing is copied unless content copying is requested. EnsureCorrectContext is given the
        /// target context's TaskCopyOperation, the source and the target before any data is
        /// written.
        /// </summary>
        void ICopyProcessor<FormulaAssignment, CopyOptions>.CopyTo(FormulaAssignment target, CopyOptions options)
        {
            if (!options.Content)
                return;

            CopyUtils.EnsureCorrectContext<FormulaAssignment>(
                target.editContext.GetService<TaskCopyOperation>(), this, target);

            // Order: content first, then the resource list, then the embedded justification text.
            target.ImportContent(ExportContent(), CoreDataFlags.None);
            CopyResources(this, target);
            //Copy embedded objects.
            CopyText(this.Justification, target.Justification);
        }

        /// <summary>
        /// The copy runs inside an edit on the target. On any failure that edit is cancelled and
        /// the exception rethrown unchanged, so the target is not left in the middle of an edit.
        /// </summary>
        private static void CopyText(FormulaAssignmentJustification source, FormulaAssignmentJustification target)
        {
            target.BeginEdit();
            try
            {
                source.CopyTo(target);
                target.EndEdit();
            }
            catch
            {
                target.CancelEdit();
                throw;
            }
        }
        /// <summary>
        /// The target's resources are deleted first, so the target ends up mirroring the source
        /// instead of merging with it. Each new resource is committed with EndEdit. If one copy
        /// fails, its edit is cancelled; inside a TaskCopyOperation the error is reported there and
        /// copying goes on with the next resource, otherwise the exception is thrown again.
        /// </summary>
        private static void CopyResources(FormulaAssignment source, FormulaAssignment target)
        {
            target.Resources.DeleteAll();

            foreach (FormulaAssignmentResource resource in source.Resources.items)
            {
                FormulaAssignmentResource targetResource = target.Resources.AddNew();
                try
                {
                    resource.CopyTo(targetResource);
                    targetResource.EndEdit();
                }
                catch (Exception ex)
                {
                    targetResource.CancelEdit();
                    var copyOp = target.editContext.GetService<TaskCopyOperation>();
                    if (copyOp == null)
                        throw ex;
                    copyOp.OnException(ex, resource);
                }
            }
        }
        #endregion

        #region IFlexShiftTarget Members

        /// <summary>
        /// Each resource is passed to the operation; the assignment's own fields are not touched.
        /// </summary>
        void IFlexShiftTarget.FlexShift(FlexShiftOperation operation)
        {
            foreach (FormulaAssignmentResource resource in this.Resources.items)
            {
                operation.Process(resource);
            }
        }

        #endregion

        #region IProposalCurrencyChangeTarget Members

        /// <summary>
        /// True when at least one resource needs converting after a proposal currency change; false
        /// when there are no resources.
        /// </summary>
        bool IProposalCurrencyChangeTarget.NeedsChange()
        {
            return this.Resources.items.Any(item => item.NeedsProposalCurrencyChange());
        }

        /// <summary>
        /// Converts only the resources that need it, each inside the operation's BeginEdit/EndEdit
        /// pair, using the operation's exchange rate.
        /// </summary>
        void IProposalCurrencyChangeTarget.Change(ProposalCurrencyChangeOperation operation)
        {
            foreach (FormulaAssignmentResource resource in this.Resources.items)
            {
                if (resource.NeedsProposalCurrencyChange())
                {
                    operation.BeginEdit(resource);
                    resource.ProposalCurrencyChange(operation.GetExchangeRate());
                    operation.EndEdit(resource);
                }
            }
        }
        #endregion

        /// <summary>
        /// Resolved through the manager on every access, not cached on this object.
        /// </summary>
        public FormulaAssignmentResourceCollection Resources
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return SubEntityManager.Resource.ResolveCollection(this); }
        }
        /// <summary>
        /// The embedded justification text, resolved through the proposal entity manager on every
        /// access.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FormulaAssignmentJustification Justification
        {
            get { return base.ProposalEntityManager.Task.FormulaAssignment.Justification.ResolveItem(this); }
        }
        #region Rules
        static readonly BOValidationRule[] rules = new BOValidationRule[]
		{
			new BORequiredPropertyRule(Properties.NameProperty.GetDescriptor()),
			new BOUniqueNameRule(Properties.NameProperty.GetDescriptor()),
			new FormulaDifferenceValidationRule()
		};
        /// <summary>
        /// Reports a mismatch between Result and the summed resource spreads, as far as the
        /// proposal's FormulaDifferenceValidation setting allows.
        /// </summary>
        public sealed class FormulaDifferenceValidationRule : BOValidationRule
        {
            internal FormulaDifferenceValidationRule() { }
            /// <summary>
            /// Runs again whenever Result or SpreadAmount is invalidated, which SetResult and
            /// OnChildCollectionEdited do.
            /// </summary>
            protected override bool CoreIsDependentOf(BOPropertyId propertyId)
            {
                return propertyId.IsAnyOf(PropertyIds.Result, PropertyIds.SpreadAmount);
            }
            /// <summary>
            /// Passes when the setting is None or the rounded values match. Otherwise the error is
            /// attached to SpreadAmount, and it is critical only when the setting is Prohibit; any
            /// other setting gives a non-critical error.
            /// </summary>
            internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
            {
                FormulaAssignment formula = (FormulaAssignment)component;
                FormulaDifferenceValidation value = formula.ParentProposal.FormulaDifferenceValidation;

                if (value == FormulaDifferenceValidation.None || formula.IsResultEqualToSpreadAmount())
                    return true;

                errorInfo.InvalidProperties.Add(PropertyIds.SpreadAmount, BOPropertyDescription.SpreadAmount);
                errorInfo.Message = ExceptionMessage.Format(BOExceptionMessage.FormulaDifferenceValidation);
                errorInfo.IsCritical = (value == FormulaDifferenceValidation.Prohibit);
                return false;
            }
        }
        #endregion
        #region Nested classes
        #region FormulaOperator
        /// <summary>
        /// A named operator symbol exposed to outside code; the Parser does not read it and keeps
        /// its own OperatorInfo table.
        /// </summary>
        public sealed class FormulaOperator
        {
            internal FormulaOperator(string name) { Name = name; }

            public override string ToString()
            {
                return Name;
            }
            public string Name { get; private set; }
        }
        public static class FormulaOperators
        {
            //note: their order is important!
            public static readonly FormulaOperator Plus = new FormulaOperator("+");
            public static readonly FormulaOperator Minus = new FormulaOperator("-");
            public static readonly FormulaOperator Multiply = new FormulaOperator("*");
            public static readonly FormulaOperator Divide = new FormulaOperator("/");
            public static readonly FormulaOperator Percent = new FormulaOperator("%");
            public static readonly FormulaOperator Power = new FormulaOperator("^");

            static List<FormulaOperator> items = new List<FormulaOperator>();
            /// <summary>
            /// Collects every public static FormulaOperator field into Items by reflection, so a
            /// new field here appears in Items without any further registration.
            /// </summary>
            static FormulaOperators()
            {
                var fields = typeof(FormulaOperators).GetFields(global::System.Reflection.BindingFlags.Static |
                    global::System.Reflection.BindingFlags.Public);
                foreach (var field in fields)
                {
                    FormulaOperator item = field.GetValue(null) as FormulaOperator;
                    if (item != null)
                    {
                        items.Add(item);
                    }
                }
            }
            public static IEnumerable<FormulaOperator> Items { get { return items; } }
        }
        #endregion
        #region FormulaFunction
        /// <summary>
        /// A named function exposed to outside code; the Parser matches function names against its
        /// own FunctionInfo table.
        /// </summary>
        public class FormulaFunction
        {
            public FormulaFunction(string name) { Name = name; }

            public override string ToString()
            {
                return Name;
            }
            public string Name { get; private set; }
        }
        public static class FormulaFunctions
        {
            public static readonly FormulaFunction Log = new FormulaFunction("Log");
            public static readonly FormulaFunction Ln = new FormulaFunction("Ln");

            static List<FormulaFunction> items = new List<FormulaFunction>();
            /// <summary>
            /// Fills Items by reflection in the same way as FormulaOperators.
            /// </summary>
            static FormulaFunctions()
            {
                var fields = typeof(FormulaFunctions).GetFields(global::System.Reflection.BindingFlags.Static |
                    global::System.Reflection.BindingFlags.Public);
                foreach (var field in fields)
                {
                    FormulaFunction item = field.GetValue(null) as FormulaFunction;
                    if (item != null)
                    {
                        items.Add(item);
                    }
                }
            }
            public static IEnumerable<FormulaFunction> Items { get { return items; } }
        }
        #endregion

        #region Parser
        /// <summary>
        /// Evaluates a formula built from tokens split on spaces. A token is a number, a lone '('
        /// or ')', one of + - * / ^, a number with a '%' suffix, or a function name with its
        /// opening bracket attached, such as 'Log(' or 'Ln('. Parsing writes into one stack in
        /// prefix order, operator before left operand before right operand, and evaluation pops
        /// that stack.
        /// </summary>
        sealed class Parser
        {
            #region Inner classes
            /// <summary>
            /// A window over the parser's formula text with inclusive Start and End indexes; the
            /// parsers narrow it in place as they consume tokens.
            /// </summary>
            class Region
            {
                private Parser owner;
                public int Start;
                public int End;

                public Parser Owner { get { return owner; } }
                public string Text { get { return owner.formulaText; } }

                /// <summary>
                /// Covers the whole text. For an empty text, End is -1 and Length is 0.
                /// </summary>
                public Region(Parser owner)
                {
                    this.owner = owner;
                    this.End = (this.Text.Length - 1);
                }
                public Region(Parser owner, int start, int end)
                {
                    this.owner = owner;
                    this.Start = start;
                    this.End = end;
                }
                public Region(Region source, int start, int end)
                    : this(source.owner, start, end)
                {
                }
                /// <summary>
                /// The bounds are inclusive, so Start 2 and End 4 give Length 3, and Start = End +
                /// 1 gives 0.
                /// </summary>
                public int Length
                {
                    get { return End - Start + 1; }
                }
                public string RegionText
                {
                    get { return Text.Substring(Start, Length); }
                }
                bool IsIn(int position)
                {
                    return position >= Start && position <= End;
                }
                public string GetFragment(int start, int length)
                {
                    return Text.Substring(start, length);
                }

                void Trim()
                {
                    TrimStart();
                    TrimEnd();
                }
                /// <summary>
                /// Moves Start past leading spaces and past any tokens that are not valid elements,
                /// stopping at the first recognized one. The fragment always begins at the current
                /// Start, which the loop itself advances. For example, '  5' loses both spaces and
                /// stops at '5'.
                /// </summary>
                void TrimStart()
                {
                    for (int i = this.Start; i <= End; i++)
                    {
                        if (Parser.IsSeparator(Text[i]) || (i == End))
                        {
                            if (Parser.IsValidElement(GetFragment(Start, i - Start + (Parser.IsSeparator(Text[i]) ? 0 : 1))))
                                break;
                            Start = i + 1;
                        }
                    }
                }
                /// <summary>
                /// Works like TrimStart from the right. A trailing space gives a fragment that
                /// starts past End, which IsIn rejects, so End just moves left; '5  ' shrinks to
                /// '5'.
                /// </summary>
                void TrimEnd()
                {
                    for (int i = End; i >= Start; i--)
                    {
                        if (Parser.IsSeparator(Text[i]) || (i == 0))
                        {
                            int fragmentStart = i + (Parser.IsSeparator(Text[i]) ? 1 : 0);
                            if (IsIn(fragmentStart) && Parser.IsValidElement(GetFragment(fragmentStart, End - fragmentStart + 1)))
                                break;

                            End = i - 1;
                        }
                    }
                }
                /// <summary>
                /// Repeatedly trims and strips one enclosing '(' ... ')' pair, so '( ( 1 + 2 ) )'
                /// becomes '1 + 2'. Before stripping, it counts brackets across the tokens, with
                /// function openers counting as '('. If the count returns to zero at a ')' before
                /// the last character, the outer brackets belong to different groups, as in '( 1 +
                /// 2 ) * ( 3 )', and the region is left unchanged.
                /// </summary>
                public void RemoveBrackets()
                {
                    //remove all the brackets surrounding the Region
                    while (true)
                    {
                        Trim();
                        if (Length < 2 || Text[Start] != '(' || Text[End] != ')')
                            break;

                        //check that the first and the last brackets are really bound
                        int i = this.Start;
                        int fragmentStart = i;
                        int bracketCounter = 0;
                        while (i <= End)
                        {
                            if (Parser.IsSeparator(Text[i]) || (i == End))
                            {
                                string text = GetFragment(fragmentStart,
                                    i - fragmentStart + (Parser.IsSeparator(Text[i]) ? 0 : 1));
                                if (Parser.IsValidElement(text))
                                {
                                    if (text.Equals("(") || Parser.TryGetFunction(text) != null)
                                        bracketCounter++;
                                    else if (text.Equals(")"))
                                    {
                                        bracketCounter--;
                                        if ((i > Start) && (i < (End - 1)) && (bracketCounter == 0))
                                            return;
                                    }
                                }
                                fragmentStart = i + 1;
                            }
                            i++;
                        }
                        // Drops the outer bracket characters; the next Trim then removes the
                        // spaces beside them.
                        Start++;
                        End--;
                    }
                }
            }
            /// <summary>
            /// Calculate pops its operands from the value stack and returns the result, which
            /// EvaluateCore pushes back onto it.
            /// </summary>
            abstract class Operation
            {
                public Func<Stack<double>, double> Calculate;
                protected Operation(Func<Stack<double>, double> calculate)
                {
                    this.Calculate = calculate;
                }
            }
            sealed class FunctionInfo : Operation
            {
                public FunctionInfo(string name, Func<Stack<double>, double> calculate)
                    : base(calculate)
                {
                    this.Name = name;
                }

                public string Name { get; private set; }
            }
            sealed class OperatorInfo : Operation
            {
                public OperatorInfo(string text, byte priority, bool isBinary, Func<Stack<double>, double> calculate)
                    : base(calculate)
                {
                    Text = text;
                    Priority = priority;
                    IsBinary = isBinary;
                }

                public string Text { get; private set; }
                public byte Priority { get; private set; }
                public bool IsBinary { get; private set; }
            }

            /// <summary>
            /// The first Pop is always the left operand: the parser pushes the right operand after
            /// the left, and evaluation pops the container in reverse. For '10 - 4' this computes
            /// 10 - 4 = 6.
            /// </summary>
            static class Operations
            {
                public static readonly Func<Stack<double>, double> AddOperator = calcStack =>
                    calcStack.Pop() + calcStack.Pop();

                public static readonly Func<Stack<double>, double> BinarySubstractOperator = calcStack =>
                    calcStack.Pop() - calcStack.Pop();

                public static readonly Func<Stack<double>, double> UnarySubstractOperator = calcStack =>
                    -calcStack.Pop();

                public static readonly Func<Stack<double>, double> MultiplyOperator = calcStack =>
                    calcStack.Pop() * calcStack.Pop();

                /// <summary>
                /// Checks the right operand for zero while it is still on the stack. The
                /// ArgumentException message reaches the user through TextProperty.
                /// </summary>
                public static readonly Func<Stack<double>, double> DivideOperator = calcStack =>
                {
                    double value = calcStack.Pop();
                    if (calcStack.Peek() == 0D)
                        throw new ArgumentException("Cannot divide by zero.");
                    return value / calcStack.Pop();
                };
                /// <summary>
                /// The left operand is the base, so '2 ^ 3' gives 8.
                /// </summary>
                public static readonly Func<Stack<double>, double> PowerOperator = calcStack =>
                    Math.Pow(calcStack.Pop(), calcStack.Pop());

                /// <summary>
                /// Unary: divides its single operand by 100, so '50%' gives 0.5.
                /// </summary>
                public static readonly Func<Stack<double>, double> PercentOperator = calcStack =>
                    calcStack.Pop() / 100D;

                /// <summary>
                /// Log is base 10 and Ln is natural. A zero or negative argument returns -Infinity
                /// or NaN rather than throwing.
                /// </summary>
                public static readonly Func<Stack<double>, double> LogarithmFunction = calcStack =>
                    Math.Log10(calcStack.Pop());

                public static readonly Func<Stack<double>, double> NaturalLogarithmFunction = calcStack =>
                    Math.Log(calcStack.Pop());
            }
            #endregion
            #region Constants, static methods
            /// <summary>
            /// Only single spaces split tokens, so '2+3' or '(1' is one unrecognized token.
            /// </summary>
            const char separator = ' ';
            static FunctionInfo[] Functions = new FunctionInfo[]
                {
                    new FunctionInfo("Ln", Operations.NaturalLogarithmFunction),
                    new FunctionInfo("Log", Operations.LogarithmFunction),
                };
            /// <summary>
            /// The two '-' entries share their text, and TryGetOperator chooses between them by the
            /// unary flag.
            /// </summary>
            static OperatorInfo[] Operators = new OperatorInfo[]
                { // Priority: the lower of these numbers the more privileged the operation is
                    new OperatorInfo("+", 4, true, Operations.AddOperator),//4
                    new OperatorInfo("-", 4, true, Operations.BinarySubstractOperator),//4
                    new OperatorInfo("*", 3, true, Operations.MultiplyOperator),//3
                    new OperatorInfo("/", 3, true, Operations.DivideOperator),//3
                    new OperatorInfo("^", 2, true, Operations.PowerOperator),//2
                    new OperatorInfo("-", 1, false, Operations.UnarySubstractOperator),//1
                    new OperatorInfo("%", 0, false, Operations.PercentOperator),//0 is there because we know that if operator has '%' symbol - it is a Percent!
                };
            /// <summary>
            /// Matches a function name, ignoring case, immediately followed by '('. 'log(' yields
            /// Log, but 'Log' alone, or 'Log (' written as two tokens, does not.
            /// </summary>
            static FunctionInfo TryGetFunction(string text)
            {
                if (!string.IsNullOrEmpty(text))
                {
                    for (int i = 0; i < Functions.Length; i++)
                    {
                        FunctionInfo function = Functions[i];
                        string functionName = text.Substring(0, text.Length - 1);
                        if (text.EndsWith("(") && function.Name.Equals(functionName, StringComparison.OrdinalIgnoreCase))
                            return function;
                    }
                }
                return null;
            }
            static OperatorInfo TryGetOperator(string text)
            {
                return TryGetOperator(text, false, out bool misMatch);
            }
            /// <summary>
            /// Looks up a token for the requested arity. '%' matches any constant followed by '%',
            /// such as '50%', whatever the arity. When a symbol exists only in the other arity,
            /// misMatch is set, as with '*' where a unary operator is expected. For '-' the unary
            /// entry is returned before misMatch is assigned, so no mismatch is reported.
            /// </summary>
            static OperatorInfo TryGetOperator(string text, bool unaryTwin, out bool misMatch)
            {
                misMatch = false;
                bool misMatched = false;
                if (!string.IsNullOrEmpty(text))
                {
                    for (int i = 0; i < Operators.Length; i++)
                    {
                        OperatorInfo op = Operators[i];
                        if (IsPercentOperator(op))
                        {
                            if (text.EndsWith(op.Text) && text.Length > op.Text.Length && IsConstant(text.Substring(0, text.Length - 1)))
                                return op;
                        }
                        else if (op.Text.Equals(text, StringComparison.OrdinalIgnoreCase))
                        {
                            if (unaryTwin == !op.IsBinary)
                                return op;
                            else
                                misMatched = true;
                        }
                    }
                    misMatch = misMatched;
                }
                return null;
            }
            /// <summary>
            /// Uses the current culture, since the provider is null, and accepts a sign, decimal
            /// point, thousands separators, exponent and currency symbol. So '-5' and '1e3' are
            /// single constants, not an operator followed by a number.
            /// </summary>
            static bool GetConstant(string text, out double value)
            {
                return double.TryParse(text, global::System.Globalization.NumberStyles.AllowLeadingSign |
                    global::System.Globalization.NumberStyles.AllowDecimalPoint |
                    global::System.Globalization.NumberStyles.AllowThousands |
                    global::System.Globalization.NumberStyles.AllowExponent |
                    global::System.Globalization.NumberStyles.AllowCurrencySymbol, null, out value);
            }
            static bool IsConstant(string text)
            {
                return GetConstant(text, out _);
            }
            static bool IsSeparator(char symbol)
            {
                return symbol.Equals(separator);
            }
            static bool IsPercentOperator(OperatorInfo op)
            {
                return op.Text.Equals("%");
            }
            /// <summary>
            /// A valid element is a constant, a single bracket, an operator or a function opener;
            /// the trimming and scanning loops skip every other token.
            /// </summary>
            static bool IsValidElement(string text)
            {
                return IsConstant(text) || text.Equals("(") || text.Equals(")") ||
                    TryGetOperator(text) != null || TryGetFunction(text) != null;
            }
            #endregion
            #region Processors
            static class OperatorParser
            {
                /// <summary>
                /// Splits the region at its loosest-binding top-level operator and pushes that
                /// operator before its operands. For a binary operator, the left side is parsed as
                /// a new region and the current region is then reused for the right side. For
                /// percent, the '%' must end the region. For unary minus, only the tokens after it
                /// are kept. Returns false when the region has no top-level operator.
                /// </summary>
                public static bool Process(Stack<object> container, Region region)
                {
                    int opStart;
                    int opEnd;
                    OperatorInfo op = GetLowPriorityOperator(region, out opStart, out opEnd);
                    if (op == null)
                        return false;

                    container.Push(op);

                    if (op.IsBinary)
                    {
                        Parse(container, new Region(region, region.Start, opStart - 1));
                        region.Start = opEnd + 1;
                    }
                    else if (IsPercentOperator(op))
                    {
                        // Anything after the percent token, as in '50% 3', makes the formula
                        // incomplete.
                        if (region.End > opEnd)
                            throw new ProPricerException(string.Format(BOExceptionMessage.
                                    FormulaIncompleteMessage, region.RegionText));
                        // opEnd is the '%' character itself, so '50%' leaves the region '50'.
                        region.End = opEnd - 1;
                    }
                    else
                    {
                        region.Start = opEnd + 1;//unary minus
                    }

                    Parse(container, region);
                    return true;
                }
                /// <summary>
                /// Scans tokens at bracket depth 0 and keeps the operator with the highest Priority
                /// number. '2 + 3 * 4' therefore splits at '+'. On ties the later operator wins, so
                /// '8 - 3 - 2' becomes (8 - 3) - 2 = 3 and '2 ^ 3 ^ 2' becomes (2 ^ 3) ^ 2 = 64.
                /// Brackets and function openers change the depth. A ')' without a matching '('
                /// throws at once, and leftover open brackets throw at the end.
                /// </summary>
                static OperatorInfo GetLowPriorityOperator(Region region, out int opStart, out int opEnd)
                {
                    opStart = -1;
                    opEnd = -1;

                    OperatorInfo result = null;
                    int bracketCounter = 0;
                    int fragmentStart = region.Start;
                    for (int i = region.Start; i <= region.End; i++)
                    {
                        if (IsSeparator(region.Text[i]) || i == region.End)
                        {
                            string text = region.GetFragment(fragmentStart,
                                i - fragmentStart + (IsSeparator(region.Text[i]) ? 0 : 1));

                            if (text.Equals("(") || TryGetFunction(text) != null)
                            {
                                bracketCounter++;
                            }
                            else if (text.Equals(")"))
                            {
                                bracketCounter--;
                                if (bracketCounter < 0)
                                    throw new ProPricerException(string.Format(BOExceptionMessage.
                                        FormulaMissingBracketMessage, region.RegionText, "("));
                            }
                            else if (bracketCounter == 0)
                            {
                                // The arity comes from the preceding token. A symbol that exists
                                // only in the other arity, as in '2 + * 3', makes the formula
                                // incomplete.
                                OperatorInfo op = TryGetOperator(text, IsUnaryOperator(region, fragmentStart), out bool misMatch);
                                if (misMatch)
                                    throw new ProPricerException(
                                        string.Format(BOExceptionMessage.FormulaIncompleteMessage, region.RegionText));
                                if (op != null)
                                {
                                    if (result == null)
                                    {
                                        result = op;
                                        opStart = fragmentStart;
                                        opEnd = IsSeparator(region.Text[i]) ? i - 1 : i;
                                    }
                                    else if ((op.Priority >= result.Priority) &&
                                        !(IsUnaryMinusOperator(result) && IsUnaryMinusOperator(op)))//check for consequent unary minus operators
                                    {
                                        result = op;
                                        opStart = fragmentStart;
                                        opEnd = IsSeparator(region.Text[i]) ? i - 1 : i;
                                    }
                                }
                            }
                            fragmentStart = i + 1;
                        }
                    }
                    if (bracketCounter != 0)
                        throw new ProPricerException(string.Format(BOExceptionMessage.
                            FormulaMissingBracketMessage, region.RegionText, ")"));
                    return result;
                }
                /// <summary>
                /// Walks back to the nearest recognized token before the operator. No such token
                /// inside the region, an opening bracket, or any operator except percent means
                /// unary. A constant, ')' or percent token means binary, so the minus in '50% - 2'
                /// is binary.
                /// </summary>
                private static bool IsUnaryOperator(Region region, int opStart)
                {
                    if (opStart > 0)
                    {
                        int start = opStart - 1;
                        int end = start;
                        while (start >= region.Start)
                        {
                            if (IsSeparator(region.Text[start]) || start == region.Start)
                            {
                                int fragmentStart = start + (start == region.Start ? 0 : 1);
                                string text = region.GetFragment(fragmentStart, end - fragmentStart + 1);
                                if (IsValidElement(text))
                                {
                                    return text.Equals("(") ||
                                        TryGetOperator(text) is OperatorInfo op && !IsPercentOperator(op);
                                }

                                end = start - 1;
                            }
                            start--;
                        }
                    }
                    return true;
                }
                private static bool IsUnaryMinusOperator(OperatorInfo op)
                {
                    return op.Text.Equals("-") && !op.IsBinary;
                }
            }
            static class FunctionParser
            {
                /// <summary>
                /// Reached only when the region has no top-level operator. The function token must
                /// be the region's first token, or the formula is incomplete. Start then moves onto
                /// the attached '(' so the recursive Parse sees '( ... )' and RemoveBrackets strips
                /// it. For 'Log( 100 )' the stack receives Log and then 100, which evaluates to 2.
                /// </summary>
                public static bool Process(Stack<object> container, Region region)
                {
                    int funcStart;
                    int funcEnd;
                    FunctionInfo func = GetFunction(region, out funcStart, out funcEnd);
                    if (func == null)
                        return false;

                    if (funcStart > region.Start)
                        throw new ProPricerException(
                            string.Format(BOExceptionMessage.FormulaIncompleteMessage, region.RegionText));

                    container.Push(func);

                    //call the Parse function to simplify analyzis in the next step
                    region.Start = funcEnd;
                    Parse(container, region);
                    return true;
                }
                /// <summary>
                /// Returns the first function token anywhere in the region; funcEnd points at its
                /// '(' character.
                /// </summary>
                static FunctionInfo GetFunction(Region region, out int funcStart, out int funcEnd)
                {
                    funcStart = -1;
                    funcEnd = -1;

                    int fragmentStart = region.Start;
                    for (int i = region.Start; i <= region.End; i++)
                    {
                        if (IsSeparator(region.Text[i]) || i == region.End)
                        {
                            FunctionInfo func = TryGetFunction(region.GetFragment(fragmentStart,
                                i - fragmentStart + (IsSeparator(region.Text[i]) ? 0 : 1)));
                            if (func != null)
                            {
                                funcStart = fragmentStart;
                                funcEnd = IsSeparator(region.Text[i]) ?
                                    i - 1 : i;
                                return func;
                            }
                            fragmentStart = i + 1;
                        }
                    }
                    return null;
                }
            }
            static class ConstantParser
            {
                /// <summary>
                /// The last resort for a region with no operators or functions: exactly one
                /// constant is allowed and pushed. A second constant throws invalid numeric format,
                /// an operator or function token throws incomplete, and other unrecognized tokens
                /// are ignored. With no constant, 0 is pushed if the container is still empty, so
                /// an empty formula gives 0. Otherwise it throws with a 1-based position, as for
                /// the missing right operand in '2 +'.
                /// </summary>
                public static bool Process(Stack<object> container, Region region)
                {
                    bool constantProcessed = false;

                    int fragmentStart = region.Start;
                    for (int i = region.Start; i <= region.End; i++)
                    {
                        if (IsSeparator(region.Text[i]) || (i == region.End))
                        {
                            string text = region.GetFragment(fragmentStart,
                                i - fragmentStart + (IsSeparator(region.Text[i]) ? 0 : 1));

                            if (GetConstant(text, out double constant))
                            {
                                if (constantProcessed)
                                    throw new ProPricerException(string.Format(BOExceptionMessage.
                                        FormulaInvalidNumericFormatMessage, region.RegionText));
                                constantProcessed = true;
                                container.Push(constant);
                            }
                            else if (TryGetOperator(text) != null ||
                                TryGetFunction(text) != null)
                                throw new ProPricerException(
                                    string.Format(BOExceptionMessage.FormulaIncompleteMessage, region.RegionText));

                            fragmentStart = i + 1;
                        }
                    }

                    if (!constantProcessed)
                    {
                        if (container.Count > 0)
                            throw new ProPricerException(string.Format(BOExceptionMessage.
                                FormulaInvalidNumericFormatMessageWithPosition, region.Start + 1));
                        container.Push(0D);
                    }
                    return true;
                }
            }
            #endregion
            #region Members and methods
            string formulaText;
            Parser(string formulaText)
            {
                this.formulaText = formulaText;
            }
            public static double Evaluate(string formulaText)
            {
                Parser parser = new Parser(formulaText);
                return parser.Evaluate();
            }
            /// <summary>
            /// A region over the whole text starts parsing, and every recursive step writes into
            /// the same container.
            /// </summary>
            double Evaluate()
            {
                Stack<object> container = new Stack<object>();
                Region region = new Region(this);
                Parse(container, region);
                return EvaluateCore(container);
            }
            /// <summary>
            /// Pops the container from the top, so the last pushed operand comes first and the
            /// first operator last. Numbers go onto the value stack; each operation takes its
            /// operands from it and pushes its result. For '10 - 4' the container holds '-', 10, 4
            /// from bottom to top, so 4 and then 10 are pushed, and '-' computes 6. VerifyResult
            /// checks the top value before it is returned.
            /// </summary>
            static double EvaluateCore(Stack<object> container)
            {
                Stack<double> values = new Stack<double>();
                while (container.Count > 0)
                {
                    object obj = container.Pop();
                    if (obj is Operation item)
                    {
                        values.Push(item.Calculate(values));
                    }
                    else
                    {
                        values.Push((double)obj);
                    }
                }

                double result = values.Peek();
                VerifyResult(result);

                return values.Pop();
            }
            /// <summary>
            /// Rejects infinite or NaN final results, for example from Ln of a negative number or
            /// an overflowing power.
            /// </summary>
            static void VerifyResult(double result)
            {
                if (double.IsInfinity(result) || double.IsNaN(result))
                {
                    throw new ProPricerException(BOExceptionMessage.FormulaResultNotFiniteNumber);
                }
            }
            /// <summary>
            /// The recursive step for every region: after enclosing brackets are removed, it tries
            /// operators first, then a leading function, then a single constant.
            /// </summary>
            static void Parse(Stack<object> container, Region region)
            {
                region.RemoveBrackets();
                if (!OperatorParser.Process(container, region))
                {
                    if (!FunctionParser.Process(container, region))
                    {
                        ConstantParser.Process(container, region);
                    }
                }
            }
            #endregion
        }
        #endregion
        #endregion
        #region Properties class

        /// <summary>
        /// Each nested descriptor is a singleton reached through GetDescriptor and reads or writes
        /// the component's data buffer.
        /// </summary>
        public abstract new class Properties : BusinessObject.Properties
        {
            public sealed new class NameProperty : BONamePropertyDescriptor<FormulaAssignment>
            {
                [global::System.Diagnostics.DebuggerStepThrough]
                public new static NameProperty GetDescriptor() { return sharedDescriptor; }

                private NameProperty() { }
                protected override BOPropertyValue<string> CoreGetValue(FormulaAssignment component)
                {
                    return component.dataBuffer.Name;
                }
                protected override void CoreSetValue(FormulaAssignment component, BOPropertyValue<string> value)
                {
                    component.dataBuffer.Name = value.Value;
                }

                static readonly NameProperty sharedDescriptor = new NameProperty();
            }
            public sealed new class DescriptionProperty : BODescriptionPropertyDescriptor<FormulaAssignment>
            {
                [global::System.Diagnostics.DebuggerStepThrough]
                public new static DescriptionProperty GetDescriptor() { return sharedDescriptor; }

                private DescriptionProperty() { }
                protected override BOPropertyValue<string> CoreGetValue(FormulaAssignment component)
                {
                    return component.dataBuffer.Description;
                }
                protected override void CoreSetValue(FormulaAssignment component, BOPropertyValue<string> value)
                {
                    component.dataBuffer.Description = value.Value;
                }

                static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();
            }
            public sealed class TextProperty : BOPlainTextPropertyDescriptor<FormulaAssignment>
            {
                [global::System.Diagnostics.DebuggerStepThrough]
                public static TextProperty GetDescriptor() { return sharedDescriptor; }

                private TextProperty() : base(PropertyIds.Text) { }
                protected override BOPropertyValue<string> CoreGetValue(FormulaAssignment component)
                {
                    return component.dataBuffer.Text;
                }
                /// <summary>
                /// Evaluates before storing anything, so a failing formula becomes an InvalidValue
                /// exception carrying the parser's message, and Text and Result keep their old
                /// values. On success, Text is stored first and then SetResult updates Result and
                /// notifies the resources.
                /// </summary>
                protected override void CoreSetValue(FormulaAssignment component, BOPropertyValue<string> value)
                {
                    double result;
                    try
                    {
                        result = GetResult(component.ParentProposal, value.Value);
                    }
                    catch (Exception ex)
                    {
                        throw BOPropertyExceptions.InvalidValue(component, this, value.Value, ex.Message, false);
                    }

                    component.dataBuffer.Text = value.Value;
                    component.SetResult(result);
                }
                /// <summary>
                /// Formula text is limited to 4000 characters.
                /// </summary>
                protected override int CoreGetMaxLength(IComponentContext context)
                {
                    return 4000;
                }

                static readonly TextProperty sharedDescriptor = new TextProperty();
            }
            public sealed class ResultProperty : BODecimalPropertyDescriptor<FormulaAssignment>
            {
                [global::System.Diagnostics.DebuggerStepThrough]
                public static ResultProperty GetDescriptor() { return sharedDescriptor; }

                private ResultProperty(BOPropertyId id) : base(id) { }
                protected override BOPropertyValue<double> CoreGetValue(FormulaAssignment component)
                {
                    return component.dataBuffer.Result;
                }
                /// <summary>
                /// Result has no CoreSetValue; it is marked calculable and uses the proposal's
                /// ResourceDecimals as its precision.
                /// </summary>
                protected override BOPropertyAttribute<bool> CoreIsCalculable(IComponentContext context)
                {
                    return true;
                }
                protected override int? CoreGetPrecision(IComponentContext context)
                {
                    return context.Proposal.ResourceDecimals;
                }

                static readonly ResultProperty sharedDescriptor = new ResultProperty(PropertyIds.Result);
            }
            public sealed class SpreadAmountProperty : BODecimalPropertyDescriptor<FormulaAssignment>
            {
                [global::System.Diagnostics.DebuggerStepThrough]
                public static SpreadAmountProperty GetDescriptor() { return sharedDescriptor; }

                private SpreadAmountProperty(BOPropertyId id) : base(id) { }
                /// <summary>
                /// Computed from the resources on each read, never stored in the buffer; it uses
                /// the same precision as Result.
                /// </summary>
                protected override BOPropertyValue<double> CoreGetValue(FormulaAssignment component)
                {
                    return component.GetSpreadAmount();
                }
                protected override BOPropertyAttribute<bool> CoreIsCalculable(IComponentContext context)
                {
                    return true;
                }
                protected override int? CoreGetPrecision(IComponentContext context)
                {
                    return context.Proposal.ResourceDecimals;
                }

                static readonly SpreadAmountProperty sharedDescriptor = new SpreadAmountProperty(PropertyIds.SpreadAmount);
            }
            public sealed class RemainingProperty : BODecimalPropertyDescriptor<FormulaAssignment>
            {
                [global::System.Diagnostics.DebuggerStepThrough]
                public static RemainingProperty GetDescriptor() { return sharedDescriptor; }

                private RemainingProperty(BOPropertyId id) : base(id) { }
                /// <summary>
                /// Derived on each read as the unrounded Result minus the spread sum.
                /// </summary>
                protected override BOPropertyValue<double> CoreGetValue(FormulaAssignment component)
                {
                    return component.GetRemainingAmount();
                }
                protected override BOPropertyAttribute<bool> CoreIsCalculable(IComponentContext context)
                {
                    return true;
                }
                protected override int? CoreGetPrecision(IComponentContext context)
                {
                    return context.Proposal.ResourceDecimals;
                }

                static readonly RemainingProperty sharedDescriptor = new RemainingProperty(PropertyIds.Remaining);
            }
        }
        #endregion
        #region Descriptor class
        /// <summary>
        /// Registered on the class through BODescriptorType. It maps the six property ids to their
        /// shared descriptors, and any other id falls through to the base descriptor.
        /// </summary>
        sealed class Descriptor : global::VALNOTEC.ProPricer.Model.General.BODescriptor
        {
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                if (propertyId == PropertyIds.Name)
                {
                    return Properties.NameProperty.GetDescriptor();
                }
                if (propertyId == PropertyIds.Description)
                {
                    return Properties.DescriptionProperty.GetDescriptor();
                }
                if (propertyId == PropertyIds.Text)
                {
                    return Properties.TextProperty.GetDescriptor();
                }
                if (propertyId == PropertyIds.Result)
                {
                    return Properties.ResultProperty.GetDescriptor();
                }
                if (propertyId == PropertyIds.SpreadAmount)
                {
                    return Properties.SpreadAmountProperty.GetDescriptor();
                }
                if (propertyId == PropertyIds.Remaining)
                {
                    return Properties.RemainingProperty.GetDescriptor();
                }
                return base.GetPropertyDescriptor(propertyId);
            }
        }
        #endregion
    }
}
