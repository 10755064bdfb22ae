/*
 * Wraps an ILGenerator so that expression and statement nodes emit IL through one object, which
 * also carries the algorithm being compiled and the UseBTLPosition flag. Most members forward to
 * the ILGenerator unchanged. Emit_Ldc_I4 chooses the shortest form of the integer-load
 * instruction. EmitBTLPosition reads a field from argument 0, so any method built with this
 * generator must take a PricingContext as its first argument.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.Pricing.Core
{
	internal sealed class CodeGenerator
	{
		public readonly IAlgorithm Target;
		public readonly bool UseBTLPosition;
		private ILGenerator ilGenerator;

		public CodeGenerator(ILGenerator ilGenerator, IAlgorithm target, bool useBTLPosition)
		{
			this.ilGenerator = ilGenerator;
			Target = target;
			UseBTLPosition = useBTLPosition;
		}

		public LocalBuilder DeclareLocal(Type type)
		{
			return ilGenerator.DeclareLocal(type);
		}

		public Label DefineLabel()
		{
			return ilGenerator.DefineLabel();
		}

		public void MarkLabel(Label label)
		{
			ilGenerator.MarkLabel(label);
		}

		public void Emit(OpCode opcode)
		{
			ilGenerator.Emit(opcode);
		}

		public void Emit(OpCode opcode, Label label)
		{
			ilGenerator.Emit(opcode, label);
		}

		public void Emit(OpCode opcode, LocalBuilder local)
		{
			ilGenerator.Emit(opcode, local);
		}

		public void Emit(OpCode opcode, FieldInfo field)
		{
			ilGenerator.Emit(opcode, field);
		}

		public void Emit(OpCode opcode, Type type)
		{
			ilGenerator.Emit(opcode, type);
		}

		public void Emit(OpCode opcode, double arg)
		{
			ilGenerator.Emit(opcode, arg);
		}

		public void Emit(OpCode opcode, string arg)
		{
			ilGenerator.Emit(opcode, arg);
		}

		public void Emit_Newobj(ConstructorInfo constructor)
		{
			ilGenerator.Emit(OpCodes.Newobj, constructor);
		}

		public void Emit_Call(MethodInfo method)
		{
			ilGenerator.EmitCall(OpCodes.Call, method, null);
		}

		/// <summary>
		/// Pushes an int32 constant using the smallest encoding. -1 through 8 have their own
		/// one-byte opcodes. Other values that fit in a signed byte use Ldc_I4_S, and everything
		/// else uses the full four-byte Ldc_I4.
		/// </summary>
		public void Emit_Ldc_I4(int value)
		{
			switch (value)
			{
			case -1:
				ilGenerator.Emit(OpCodes.Ldc_I4_M1);
				break;
			case 0:
				ilGenerator.Emit(OpCodes.Ldc_I4_0);
				break;
			case 1:
				ilGenerator.Emit(OpCodes.Ldc_I4_1);
				break;
			case 2:
				ilGenerator.Emit(OpCodes.Ldc_I4_2);
				break;
			case 3:
				ilGenerator.Emit(OpCodes.Ldc_I4_3);
				break;
			case 4:
				ilGenerator.Emit(OpCodes.Ldc_I4_4);
				break;
			case 5:
				ilGenerator.Emit(OpCodes.Ldc_I4_5);
				break;
			case 6:
				ilGenerator.Emit(OpCodes.Ldc_I4_6);
				break;
			case 7:
				ilGenerator.Emit(OpCodes.Ldc_I4_7);
				break;
			case 8:
				ilGenerator.Emit(OpCodes.Ldc_I4_8);
				break;
			default:
				// The sbyte cast keeps only the low byte, so the round-trip equality holds only
				// for -128..127. For example, 100 stays 100 and uses Ldc_I4_S, while 200 becomes
				// -56, fails the check and uses Ldc_I4.
				sbyte value2 = (sbyte)value;
				if (value2 == value)
					ilGenerator.Emit(OpCodes.Ldc_I4_S, (byte)value2);
				else
					ilGenerator.Emit(OpCodes.Ldc_I4, value);
				break;
			}
		}

		/// <summary>
		/// Pushes argument 0 and then replaces it on the stack with its BTLPosition field. GetField
		/// finds only public fields here, so BTLPosition must stay a public field of
		/// PricingContext.
		/// </summary>
		public void EmitBTLPosition()
		{
			Emit(OpCodes.Ldarg_0);
			Emit(OpCodes.Ldfld, typeof(PricingContext).GetField(nameof(PricingContext.BTLPosition)));
		}
	}
}
