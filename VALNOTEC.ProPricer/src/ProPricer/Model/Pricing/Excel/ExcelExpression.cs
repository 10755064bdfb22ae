/*
 * Builds Excel formula text from a typed tree of boolean, integer and decimal expression nodes,
 * folding constants as nodes are combined. Evaluate then simplifies further: it borrows a pooled
 * ReduceContext and walks the tree through the ReduceCore overrides. Each IF branch records what
 * its condition implies, so a nested test of the same condition collapses to TRUE or FALSE.
 * Equality is structural and treats swapped AND/OR operands, mirrored comparisons and inverted IF
 * conditions as equal; the reduction and the IF merging in ToConditional rely on this. Formula
 * renders the tree as built, while ToString renders the reduced tree.
 */
using System;
using System.Threading;
using VALNOTEC.Core.Collections;

namespace VALNOTEC.ProPricer.Model.Pricing.Excel {
	public abstract class ExcelExpression {
		/// <summary>
		/// Carries the conditions known to hold on the current branch while one Evaluate call
		/// reduces a tree; a single instance is pooled and reused between calls.
		/// </summary>
		protected sealed class ReduceContext {
			/// <summary>
			/// Holds at most one idle instance for reuse; it is null while that instance is
			/// borrowed.
			/// </summary>
			static ReduceContext cachedInstance;

			internal static ReduceContext GetInstance() {
				// Exchange takes the cached instance and leaves null in its place, so two threads
				// never share a context; when the slot is empty (first use, or the instance is in
				// use) a fresh one is created.
				var context = Interlocked.Exchange(ref cachedInstance, null);
				if(context == null)
					context = new ReduceContext();
				return context;
			}
			/// <summary>
			/// Must be called once the reduction ends; Evaluate does this in a finally block.
			/// </summary>
			internal void Release() {
				// Clearing first keeps conditions from one reduction from leaking into the next
				// caller's results.
				conditions.Clear();
				// Stores this instance only if the slot is empty; if another instance was returned
				// first, this one is simply dropped.
				Interlocked.CompareExchange(ref cachedInstance, this, null);
			}

			/// <summary>
			/// Private so that instances come only from GetInstance.
			/// </summary>
			ReduceContext() { }

			/// <summary>
			/// A pair of boolean expressions known to be TRUE and FALSE respectively on the branch
			/// being reduced.
			/// </summary>
			struct ConditionInfo {
				public ExcelBooleanExpression True;
				public ExcelBooleanExpression False;
			}
			/// <summary>
			/// One entry per enclosing IF branch currently being reduced; entries are added and
			/// removed by the private generic Reduce.
			/// </summary>
			DequeBuffer<ConditionInfo> conditions = new DequeBuffer<ConditionInfo>();

			/// <summary>
			/// The typed Reduce overloads dispatch to the node's own ReduceCore and cast the result
			/// back, so each node type must return a node of its own kind.
			/// </summary>
			internal ExcelExpression Reduce(ExcelExpression source) {
				return source.ReduceCore(this);
			}
			internal ExcelBooleanExpression Reduce(ExcelBooleanExpression source) {
				return (ExcelBooleanExpression)source.ReduceCore(this);
			}
			internal ExcelIntegerExpression Reduce(ExcelIntegerExpression source) {
				return (ExcelIntegerExpression)source.ReduceCore(this);
			}
			internal ExcelDecimalExpression Reduce(ExcelDecimalExpression source) {
				return (ExcelDecimalExpression)source.ReduceCore(this);
			}

			/// <summary>
			/// Checks a boolean node, already rebuilt from its reduced children, against every
			/// known branch condition. For IF(A1&gt;0, IF(A1&gt;0,1,2), 3), the inner A1&gt;0
			/// matches the entry pushed for the true branch and becomes TRUE. Since
			/// ComparisonOperator.Equals accepts mirrored operands, 0&lt;A1 matches too.
			/// </summary>
			internal ExcelBooleanExpression ReduceCore(ExcelBooleanExpression source) {
				// Constants need no lookup, and with no enclosing IF there is nothing to match.
				if(!source.IsValue && conditions.Count > 0) {
					foreach(var condition in conditions) {
						if(source.Equals(condition.True))
							return ExcelBooleanExpression.True;
						else if(source.Equals(condition.False))
							return ExcelBooleanExpression.False;
					}
				}
				return source;
			}
			/// <summary>
			/// Reduces the condition first; a constant result selects one branch and drops the IF
			/// entirely. Otherwise each branch is reduced with the condition pushed as known TRUE
			/// for the true operand and known FALSE for the false operand.
			/// </summary>
			internal ExcelDecimalExpression ReduceCore(ExcelDecimalExpression.ConditionalOperator source) {
				var condition = Reduce(source.condition);
				if(condition.IsValue)
					return Reduce(condition.Value ? source.trueOperand : source.falseOperand);
				// Both the condition and its inverse are stored, so that A1>0 and A1<=0 are each
				// recognised inside a branch.
				var conditionInfo = new ConditionInfo { True = condition, False = condition.Invert() };
				var trueOperand = Reduce(source.trueOperand, conditionInfo);
				// For the false branch the roles flip: the inverted condition is the one that
				// holds, and the original is known FALSE.
				Algorithms.Swap(ref conditionInfo.True, ref conditionInfo.False); 
				var falseOperand = Reduce(source.falseOperand, conditionInfo);
				// Rebuilds through ToConditional so that equal branches, or IFs nested on the same
				// condition, are merged rather than wrapped in a new IF.
				return trueOperand.ToConditional(condition, falseOperand);
			}
			/// <summary>
			/// The integer counterpart of the decimal overload above, following the same steps.
			/// </summary>
			internal ExcelIntegerExpression ReduceCore(ExcelIntegerExpression.ConditionalOperator source) {
				var condition = Reduce(source.condition);
				if(condition.IsValue)
					return Reduce(condition.Value ? source.trueOperand : source.falseOperand);
				var conditionInfo = new ConditionInfo { True = condition, False = condition.Invert() };
				var trueOperand = Reduce(source.trueOperand, conditionInfo);
				Algorithms.Swap(ref conditionInfo.True, ref conditionInfo.False);
				var falseOperand = Reduce(source.falseOperand, conditionInfo);
				return trueOperand.ToConditional(condition, falseOperand);
			}

			/// <summary>
			/// Makes the condition visible only while this operand is reduced; the finally block
			/// removes the entry even if ReduceCore throws, so the entries always match the current
			/// nesting.
			/// </summary>
			TExpression Reduce<TExpression>(TExpression source, ConditionInfo condition) where TExpression : ExcelExpression {
				conditions.Push(condition);
				try {
					return (TExpression)source.ReduceCore(this);
				}
				finally {
					conditions.Pop();
				}
			}
		}
		/// <summary>
		/// A comparison between two expressions of any kind, rendered as left, operator text and
		/// right with no spacing.
		/// </summary>
		protected sealed class ComparisonOperator : ExcelBooleanExpression {
			public static ComparisonOperator Equal(ExcelExpression left, ExcelExpression right) {
				return new ComparisonOperator("=", left, right);
			}
			public static ComparisonOperator NotEqual(ExcelExpression left, ExcelExpression right) {
				return new ComparisonOperator("<>", left, right);
			}
			public static ComparisonOperator Greater(ExcelExpression left, ExcelExpression right) {
				return new ComparisonOperator(">", left, right);
			}
			public static ComparisonOperator GreaterOrEqual(ExcelExpression left, ExcelExpression right) {
				return new ComparisonOperator(">=", left, right);
			}
			public static ComparisonOperator Less(ExcelExpression left, ExcelExpression right) {
				return new ComparisonOperator("<", left, right);
			}
			public static ComparisonOperator LessOrEqual(ExcelExpression left, ExcelExpression right) {
				return new ComparisonOperator("<=", left, right);
			}

			/// <summary>
			/// One of =, &lt;&gt;, &gt;, &gt;=, &lt; or &lt;=, as produced by the factory methods.
			/// </summary>
			string comparison;
			ExcelExpression left;
			ExcelExpression right;

			private ComparisonOperator(string comparison, ExcelExpression left, ExcelExpression right)
				: base() {
				this.comparison = comparison;
				this.left = left;
				this.right = right;
			}

			public override bool Equals(ExcelExpression other) {
				return Equals(other as ComparisonOperator);
			}
			public bool Equals(ComparisonOperator other) {
				if(object.ReferenceEquals(this, other))
					return true;
				if(other == null)
					return false;
				// Same operator and same operands, in order.
				if(comparison == other.comparison && left.Equals(other.left) && right.Equals(other.right))
					return true;
				// Mirrored form: A1<B1 equals B1>A1, because ReverseOf maps < to > and leaves =
				// and <> unchanged.
				if(comparison == ReverseOf(other.comparison) && left.Equals(other.right) && right.Equals(other.left))
					return true;
				return false;
			}

			protected override string GetFormulaCore() {
				return left.Formula + comparison + right.Formula;
			}

			/// <summary>
			/// Negation keeps the operands and swaps the operator for its complement, so
			/// NOT(A1&lt;5) becomes A1&gt;=5 rather than a NOT node.
			/// </summary>
			protected override ExcelBooleanExpression InvertCore() {
				return new ComparisonOperator(InverseOf(comparison), left, right);
			}
			/// <summary>
			/// Gives the operator that holds when the operands are swapped, used only by Equals.
			/// </summary>
			static string ReverseOf(string comparison) {
				switch(comparison) {
					case "<": return ">";
					case ">": return "<";
					case "<=": return ">=";
					case ">=": return "<=";
					default: return comparison;
				}
			}
			/// <summary>
			/// Gives the logical complement of the operator; any text outside the six known
			/// operators is rejected with NotSupportedException.
			/// </summary>
			static string InverseOf(string comparison) {
				switch(comparison) {
					case "=": return "<>";
					case "<>": return "=";
					case "<": return ">=";
					case ">=": return "<";
					case ">": return "<=";
					case "<=": return ">";
					default: throw new NotSupportedException();
				}
			}

			/// <summary>
			/// Reduces both operands, then matches the comparison against the known branch
			/// conditions.
			/// </summary>
			protected override ExcelExpression ReduceCore(ExcelExpression.ReduceContext context) {
				var left = context.Reduce(this.left);
				var right = context.Reduce(this.right);
				// Keeps the same instance when neither operand changed. Parents compare children
				// by reference to decide whether to rebuild, so returning a fresh copy would force
				// needless rebuilding further up.
				var result = ((object)this.left == left && (object)this.right == right) ? this : new ComparisonOperator(comparison, left, right);
				return context.ReduceCore(result);
			}
		}
		/// <summary>
		/// Subclasses define GetFormulaCore and Equals; reduction defaults to returning the node
		/// unchanged.
		/// </summary>
		protected ExcelExpression() { }

		protected abstract string GetFormulaCore();
		public abstract bool Equals(ExcelExpression other);
		/// <summary>
		/// True only for constant nodes, whose Value can then be read without an exception.
		/// </summary>
		public bool IsValue {
			get { return IsValueCore(); }
		}
		protected virtual bool IsValueCore() {
			return false;
		}
		/// <summary>
		/// Null unless a subclass overrides GetCellCore; no override is present here.
		/// </summary>
		public string Cell {
			get { return GetCellCore(); }
		}
		protected virtual string GetCellCore() {
			return null;
		}
		public string Formula {
			get { return GetFormulaCore(); }
		}
		/// <summary>
		/// Runs one full reduction with a borrowed context and always returns the context to the
		/// pool, even when reduction throws.
		/// </summary>
		internal ExcelExpression Evaluate() {
			var context = ReduceContext.GetInstance();
			try {
				return ReduceCore(context);
			} finally {
				context.Release();
			}
		}
		/// <summary>
		/// Leaf nodes such as constants and formula text have nothing to simplify and return
		/// themselves.
		/// </summary>
		protected virtual ExcelExpression ReduceCore(ReduceContext context) {
			return this;
		}
		/// <summary>
		/// Renders the reduced tree, so it can differ from Formula, which renders the tree exactly
		/// as built.
		/// </summary>
		public override string ToString() {
			return Evaluate().Formula;
		}
	}
	public abstract class ExcelBooleanExpression : ExcelExpression {
		/// <summary>
		/// The shared TRUE and FALSE constants; the implicit bool conversion and every folding step
		/// return these instances.
		/// </summary>
		public static readonly ExcelBooleanExpression True = new ValueExpression(true);
		public static readonly ExcelBooleanExpression False = new ValueExpression(false);

		/// <summary>
		/// A boolean constant rendered as TRUE or FALSE.
		/// </summary>
		private sealed class ValueExpression : ExcelBooleanExpression {
			private bool value;

			public ValueExpression(bool value)
				: base() {
				this.value = value;
			}

			protected override bool IsValueCore() { return true; }
			protected override bool GetValueCore() { return value; }

			public override bool Equals(ExcelExpression other) {
				return Equals(other as ValueExpression);
			}
			public bool Equals(ValueExpression other) {
				// Equality by value, so two separate constants holding the same bool are equal.
				return object.ReferenceEquals(this, other) || other != null && value == other.value;
			}

			protected override string GetFormulaCore() {
				return value ? "TRUE" : "FALSE";
			}
		}
		private sealed class NotOperator : ExcelBooleanExpression {
			private ExcelBooleanExpression operand;

			public NotOperator(ExcelBooleanExpression operand)
				: base() {
				this.operand = operand;
			}

			public override bool Equals(ExcelExpression other) {
				return Equals(other as NotOperator);
			}
			public bool Equals(NotOperator other) {
				return object.ReferenceEquals(this, other) || (other != null && operand.Equals(other.operand));
			}

			protected override string GetFormulaCore() {
				return "NOT(" + operand.Formula + ")";
			}

			/// <summary>
			/// Double negation cancels, so NOT(NOT(x)) yields x directly.
			/// </summary>
			protected override ExcelBooleanExpression InvertCore() {
				return operand;
			}

			/// <summary>
			/// If the operand did not change the node is reused; a constant operand is folded to
			/// its negation; otherwise a new NOT wraps the reduced operand.
			/// </summary>
			protected override ExcelExpression ReduceCore(ExcelExpression.ReduceContext context) {
				var reduced = context.Reduce(operand);
				if((object)operand == reduced)
					return this;
				if(reduced.IsValue)
					return reduced.Value ? False : True;
				return new NotOperator(reduced);
			}
		}
		private sealed class AndOperator : ExcelBooleanExpression {
			private ExcelBooleanExpression left;
			private ExcelBooleanExpression right;

			public AndOperator(ExcelBooleanExpression left, ExcelBooleanExpression right)
				: base() {
				this.left = left;
				this.right = right;
			}

			public override bool Equals(ExcelExpression other) {
				return Equals(other as AndOperator);
			}
			/// <summary>
			/// AND is commutative, so AND(a,b) also equals AND(b,a).
			/// </summary>
			public bool Equals(AndOperator other) {
				if(object.ReferenceEquals(this, other))
					return true;
				if(other == null)
					return false;
				if(left.Equals(other.left))
					return right.Equals(other.right);
				return left.Equals(other.right) && right.Equals(other.left);
			}

			protected override string GetFormulaCore() {
				return "AND(" + left.Formula + "," + right.Formula + ")";
			}

			/// <summary>
			/// De Morgan: NOT(AND(a,b)) becomes OR(NOT a, NOT b), built through the | operator,
			/// which also folds constants.
			/// </summary>
			protected override ExcelBooleanExpression InvertCore() {
				return left.Invert() | right.Invert();
			}

			/// <summary>
			/// Reduces both sides and rebuilds only if one changed. Under a known condition x,
			/// AND(x, y) reduces x to TRUE and collapses to y, then the result is matched against
			/// branch conditions.
			/// </summary>
			protected override ExcelExpression ReduceCore(ExcelExpression.ReduceContext context) {
				var left = context.Reduce(this.left);
				var right = context.Reduce(this.right);
				ExcelBooleanExpression result = this;
				if((object)this.left != left || (object)this.right != right) {
					// A constant side decides the result: TRUE leaves the other side, FALSE makes
					// the whole AND FALSE.
					if(left.IsValue)
						result = left.Value ? right : False;
					else if(right.IsValue)
						result = right.Value ? left : False;
					else
						result = new AndOperator(left, right);
				}
				return context.ReduceCore(result);
			}
		}
		private sealed class OrOperator : ExcelBooleanExpression {
			private ExcelBooleanExpression left;
			private ExcelBooleanExpression right;

			public OrOperator(ExcelBooleanExpression left, ExcelBooleanExpression right)
				: base() {
				this.left = left;
				this.right = right;
			}

			public override bool Equals(ExcelExpression other) {
				return Equals(other as OrOperator);
			}
			public bool Equals(OrOperator other) {
				if(object.ReferenceEquals(this, other))
					return true;
				if(other == null)
					return false;
				if(left.Equals(other.left))
					return right.Equals(other.right);
				return left.Equals(other.right) && right.Equals(other.left);
			}

			protected override string GetFormulaCore() {
				return "OR(" + left.Formula + "," + right.Formula + ")";
			}

			/// <summary>
			/// De Morgan: NOT(OR(a,b)) becomes AND(NOT a, NOT b).
			/// </summary>
			protected override ExcelBooleanExpression InvertCore() {
				return left.Invert() & right.Invert();
			}

			/// <summary>
			/// Mirrors the AND reduction: a TRUE side makes the OR TRUE, and a FALSE side leaves
			/// the other side.
			/// </summary>
			protected override ExcelExpression ReduceCore(ExcelExpression.ReduceContext context) {
				var left = context.Reduce(this.left);
				var right = context.Reduce(this.right);
				ExcelBooleanExpression result = this;
				if((object)this.left != left || (object)this.right != right) {
					if(left.IsValue)
						result = left.Value ? True : right;
					else if(right.IsValue)
						result = right.Value ? True : left;
					else
						result = new OrOperator(left, right);
				}
				return context.ReduceCore(result);
			}
		}
		protected ExcelBooleanExpression() { }

		public bool Value {
			get { return GetValueCore(); }
		}
		/// <summary>
		/// Only constant nodes override this; reading Value on any other node throws
		/// InvalidOperationException, so check IsValue first.
		/// </summary>
		protected virtual bool GetValueCore() {
			throw new InvalidOperationException();
		}
		internal new ExcelBooleanExpression Evaluate() {
			return (ExcelBooleanExpression)base.Evaluate();
		}

		/// <summary>
		/// Returns the shared True or False instances, never new ones.
		/// </summary>
		public static implicit operator ExcelBooleanExpression(bool value) {
			return value ? True : False;
		}

		/// <summary>
		/// Constants are negated directly, because ValueExpression has no InvertCore; other nodes
		/// supply their own negation.
		/// </summary>
		public ExcelBooleanExpression Invert() {
			if(this.IsValue)
				return Value ? False : True;
			return InvertCore();
		}
		protected virtual ExcelBooleanExpression InvertCore() {
			throw new InvalidOperationException();
		}

		public static ExcelBooleanExpression operator !(ExcelBooleanExpression operand) {
			return operand.Invert();
		}
		/// <summary>
		/// Folds a constant side at build time, so TRUE &amp; x is x and FALSE &amp; x is FALSE,
		/// with no AND node created.
		/// </summary>
		public static ExcelBooleanExpression operator &(ExcelBooleanExpression left, ExcelBooleanExpression right) {
			if(left.IsValue)
				return left.Value ? right : False;
			if(right.IsValue)
				return right.Value ? left : False;
			return new AndOperator(left, right);
		}
		/// <summary>
		/// Folds a constant side at build time, so TRUE | x is TRUE and FALSE | x is x.
		/// </summary>
		public static ExcelBooleanExpression operator |(ExcelBooleanExpression left, ExcelBooleanExpression right) {
			if(left.IsValue)
				return left.Value ? True : right;
			if(right.IsValue)
				return right.Value ? True : left;
			return new OrOperator(left, right);
		}

		/// <summary>
		/// Converts to 1 or 0 as IF(condition,1,0), or straight to One or Zero when the condition
		/// is constant.
		/// </summary>
		internal ExcelIntegerExpression ToInteger() {
			return ExcelIntegerExpression.Conditional(this, 1, 0);
		}
	}
	public abstract class ExcelIntegerExpression : ExcelExpression {
		/// <summary>
		/// Shared instances that the implicit int conversion returns for 0 and 1.
		/// </summary>
		public static readonly ExcelIntegerExpression Zero = new ValueExpression(0);
		public static readonly ExcelIntegerExpression One = new ValueExpression(1);

		private sealed class ValueExpression : ExcelIntegerExpression {
			private int value;

			public ValueExpression(int value)
				: base() {
				this.value = value;
			}

			protected override bool IsValueCore() { return true; }
			protected override int GetValueCore() { return value; }

			public override bool Equals(ExcelExpression other) {
				return Equals(other as ValueExpression);
			}
			public bool Equals(ValueExpression other) {
				return object.ReferenceEquals(this, other) || other != null && value == other.value;
			}

			protected override string GetFormulaCore() {
				// Invariant culture keeps the digits free of locale formatting inside the formula.
				return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
			}
		}
		/// <summary>
		/// Wraps raw formula text, such as a cell reference; the text is emitted unchanged and
		/// never parsed or reduced.
		/// </summary>
		private sealed class FormulaExpression : ExcelIntegerExpression {
			private string formula;

			public FormulaExpression(string formula)
				: base() {
				this.formula = formula;
			}

			public override bool Equals(ExcelExpression other) {
				return Equals(other as FormulaExpression);
			}
			public bool Equals(FormulaExpression other) {
				// Two formula nodes are equal only when their text matches exactly, so A1 and a1
				// are treated as different.
				return object.ReferenceEquals(this, other) || other != null && formula == other.formula;
			}

			protected override string GetFormulaCore() {
				return formula;
			}
		}
		/// <summary>
		/// An IF node; its fields are internal so that ReduceContext can reduce each part
		/// separately.
		/// </summary>
		internal sealed class ConditionalOperator : ExcelIntegerExpression {
			internal ExcelBooleanExpression condition;
			internal ExcelIntegerExpression trueOperand;
			internal ExcelIntegerExpression falseOperand;

			internal ConditionalOperator(ExcelBooleanExpression condition, ExcelIntegerExpression trueOperand, ExcelIntegerExpression falseOperand)
				: base() {
				this.condition = condition;
				this.trueOperand = trueOperand;
				this.falseOperand = falseOperand;
			}

			public override bool Equals(ExcelExpression other) {
				return Equals(other as ConditionalOperator);
			}
			public bool Equals(ConditionalOperator other) {
				if(object.ReferenceEquals(this, other))
					return true;
				if(other == null)
					return false;
				if(condition.Equals(other.condition))
					return trueOperand.Equals(other.trueOperand) && falseOperand.Equals(other.falseOperand);
				// IF(c,a,b) also equals IF(NOT c,b,a), so IF(A1>0,1,2) equals IF(A1<=0,2,1).
				if(condition.Equals(other.condition.Invert()))
					return trueOperand.Equals(other.falseOperand) && falseOperand.Equals(other.trueOperand);
				return false;
			}

			protected override string GetFormulaCore() {
				return "IF(" + condition.Formula + "," + trueOperand.Formula + "," + falseOperand.Formula + ")";
			}
			protected override ExcelExpression ReduceCore(ExcelExpression.ReduceContext context) {
				return context.ReduceCore(this);
			}

			/// <summary>
			/// Called on the true operand of a new IF; when both operands are IFs on the same
			/// condition, it pushes the new condition inside instead of nesting whole IFs.
			/// </summary>
			internal override ExcelIntegerExpression ToConditional(ExcelBooleanExpression condition, ExcelIntegerExpression falseExpression) {
				var falseConditional = falseExpression as ConditionalOperator;
				if(falseConditional != null) {
					// Same inner condition: where both true values match, only the false values
					// differ, and the new condition moves into the false slot.
					if(this.condition.Equals(falseConditional.condition)) {
						if(trueOperand.Equals(falseConditional.trueOperand)) {
							if(falseOperand.Equals(falseConditional.falseOperand))
								return this;
							// With this = IF(c1,a,b) and falseExpression = IF(c1,a,d) under a new
							// condition c, the result is IF(c1, a, IF(c,b,d)).
							return new ConditionalOperator(this.condition, trueOperand, falseOperand.ToConditional(condition, falseConditional.falseOperand));
						}
						else if(falseOperand.Equals(falseConditional.falseOperand))
							return new ConditionalOperator(this.condition, trueOperand.ToConditional(condition, falseConditional.trueOperand), falseOperand);
					}
					else if(this.condition.Equals(falseConditional.condition.Invert())) {
						// Inverted inner condition: the other IF's operands are read in swapped
						// order, so IF(c2,x,y) with c2 = NOT c1 is treated as IF(c1,y,x).
						if(trueOperand.Equals(falseConditional.falseOperand)) {
							if(falseOperand.Equals(falseConditional.trueOperand))
								return this;
							return new ConditionalOperator(this.condition, trueOperand, falseOperand.ToConditional(condition, falseConditional.trueOperand));
						}
						else if(falseOperand.Equals(falseConditional.trueOperand))
							return new ConditionalOperator(this.condition, trueOperand.ToConditional(condition, falseConditional.falseOperand), falseOperand);
					}
				}
				// No shared structure to merge, so a plain IF over the whole operands is built.
				return new ConditionalOperator(condition, this, falseExpression);
			}
		}
		/// <summary>
		/// Lets an integer expression be used as a decimal one; it renders the integer formula
		/// unchanged.
		/// </summary>
		private sealed class DecimalOperator : ExcelDecimalExpression {
			private ExcelIntegerExpression operand;

			public DecimalOperator(ExcelIntegerExpression operand)
				: base() {
				this.operand = operand;
			}

			public override bool Equals(ExcelExpression other) {
				return Equals(other as DecimalOperator);
			}
			public bool Equals(DecimalOperator other) {
				return object.ReferenceEquals(this, other) || (other != null && operand.Equals(other.operand));
			}

			protected override string GetFormulaCore() {
				return operand.Formula;
			}

			/// <summary>
			/// Reuses itself when the operand did not reduce to a new node.
			/// </summary>
			protected override ExcelExpression ReduceCore(ExcelExpression.ReduceContext context) {
				var reduced = context.Reduce(operand);
				return (object)operand == reduced ? this : new DecimalOperator(reduced);
			}
		}
		public int Value {
			get { return GetValueCore(); }
		}
		/// <summary>
		/// Only constant nodes override this; check IsValue before reading Value.
		/// </summary>
		protected virtual int GetValueCore() {
			throw new InvalidOperationException();
		}
		protected ExcelIntegerExpression() : base() { }

		internal new ExcelIntegerExpression Evaluate() {
			return (ExcelIntegerExpression)base.Evaluate();
		}

		/// <summary>
		/// 0 and 1 reuse the shared Zero and One; any other int gets a new constant node.
		/// </summary>
		public static implicit operator ExcelIntegerExpression(int value) {
			if(value == 0) return Zero;
			if(value == 1) return One;
			return new ValueExpression(value);
		}
		/// <summary>
		/// Any string becomes raw formula text, so a numeric string such as "5" is not treated as a
		/// constant.
		/// </summary>
		public static implicit operator ExcelIntegerExpression(string formula) {
			return new FormulaExpression(formula);
		}

		/// <summary>
		/// When both sides are constants the comparison is computed now and returned as the shared
		/// True or False; otherwise a ComparisonOperator is built. The other five comparison
		/// methods follow the same rule.
		/// </summary>
		internal ExcelBooleanExpression Equal(ExcelIntegerExpression other) {
			if(this.IsValue && other.IsValue)
				return Value == other.Value;
			return ExcelExpression.ComparisonOperator.Equal(this, other);
		}
		internal ExcelBooleanExpression NotEqual(ExcelIntegerExpression other) {
			if(this.IsValue && other.IsValue)
				return Value != other.Value;
			return ExcelExpression.ComparisonOperator.NotEqual(this, other);
		}
		internal ExcelBooleanExpression Less(ExcelIntegerExpression other) {
			if(this.IsValue && other.IsValue)
				return Value < other.Value;
			return ExcelExpression.ComparisonOperator.Less(this, other);
		}
		internal ExcelBooleanExpression LessOrEqual(ExcelIntegerExpression other) {
			if(this.IsValue && other.IsValue)
				return Value <= other.Value;
			return ExcelExpression.ComparisonOperator.LessOrEqual(this, other);
		}
		internal ExcelBooleanExpression Greater(ExcelIntegerExpression other) {
			if(this.IsValue && other.IsValue)
				return Value > other.Value;
			return ExcelExpression.ComparisonOperator.Greater(this, other);
		}
		internal ExcelBooleanExpression GreaterOrEqual(ExcelIntegerExpression other) {
			if(this.IsValue && other.IsValue)
				return Value >= other.Value;
			return ExcelExpression.ComparisonOperator.GreaterOrEqual(this, other);
		}

		/// <summary>
		/// A constant condition selects one operand now, with no IF built; otherwise ToConditional
		/// may merge equal or related branches.
		/// </summary>
		internal static ExcelIntegerExpression Conditional(ExcelBooleanExpression condition, ExcelIntegerExpression trueExpression, ExcelIntegerExpression falseExpression) {
			if(condition.IsValue)
				return condition.Value ? trueExpression : falseExpression;
			return trueExpression.ToConditional(condition, falseExpression);
		}
		/// <summary>
		/// Equal branches make the condition irrelevant, so IF(c,5,5) is just 5.
		/// </summary>
		internal virtual ExcelIntegerExpression ToConditional(ExcelBooleanExpression condition, ExcelIntegerExpression falseExpression) {
			if(this.Equals(falseExpression))
				return this;
			return new ConditionalOperator(condition, this, falseExpression);
		}

		/// <summary>
		/// Constants become decimal constants through the implicit conversion from double; other
		/// nodes are wrapped so their formula stays the same.
		/// </summary>
		internal ExcelDecimalExpression ToDecimal() {
			if(this.IsValue)
				return (double)Value;
			return new DecimalOperator(this);
		}
	}
}
