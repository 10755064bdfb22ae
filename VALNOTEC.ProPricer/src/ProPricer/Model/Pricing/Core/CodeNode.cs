/*
 * Base of every expression and statement node, each of which can emit IL and accept a visitor.
 */
using System.Diagnostics;
using System.Reflection.Emit;

namespace VALNOTEC.ProPricer.Model.Pricing.Core
{
	[DebuggerDisplay("{" + nameof(ToString) + "(),nq}")]
	internal abstract class CodeNode
	{
		internal abstract void Emit(CodeGenerator generator);
		public abstract void Accept(CodeNodeVisitor visitor);
	}
}
