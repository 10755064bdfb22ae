using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;

namespace VALNOTEC.ProPricer.Model.Pricing.Core
{
	/// <summary>
	/// Instances come only from Invoke, and Execute sets the fields that every parse and decode
	/// helper reads, so those helpers must not run before it.
	/// </summary>
	sealed class PP89Compiler
	{
		/// <summary>
		/// Instruction codes of the stored postfix form. Each indexed group is a base code plus a
		/// zero-based index, e.g. G_BUR_RATE + 3 = 1104 reads the rate of the fourth burden
		/// element. With the limits below, no group's range reaches the next group's base.
		/// </summary>
		const short
			// Operators.
			C_PLUS = 1,
			C_MINUS = 2,
			C_MULT = 3,
			C_DIV = 4,
			C_POW = 5,
			C_ROUND = 6,
			C_COMPARE_EQ = 101,
			C_COMPARE_NE = 102,
			C_COMPARE_GT = 103,
			C_COMPARE_LT = 104,
			C_COMPARE_GTE = 105,
			C_COMPARE_LTE = 106,
			C_COMPARE_AND = 107,
			C_COMPARE_OR = 108,
			// Other.
			C_IF_TRUE_SKIP = 201,
			C_IF_NT_SKIP = 202,
			C_SKIP = 203,
			C_DEBUG = 901,
			// Global variables.
			G_HOURS = 1001,
			G_DIR_RATE = 1002,
			G_DIR_DOL = 1003,
			G_HOURS_WEEK = 1004,
			G_PREM_RATE = 1005,
			G_PREM_HOURS = 1006,
			G_RES_TYPE = 1011,
			G_PM_VALUE = 1051,
			G_PM_FLAG = 1061,
			G_BUR_RATE = 1101,
			G_BUR_DOL = 1201,
			G_USER_VAR = 1301,
			G_CONSTANT = 1401,
			G_BASE_BUR = 1501,
			// Algorithm variables.
			A_HOURS = 2001,
			A_DIR_RATE = 2002,
			A_DIR_DOL = 2003,
			A_HOURS_WEEK = 2004,
			A_PREM_RATE = 2005,
			A_PREM_HOURS = 2006,
			A_PM_VALUE = 2051,
			A_PM_FLAG = 2061,
			A_BUR_RATE = 2101,
			A_BUR_DOL = 2201,
			A_USER_VAR = 2301,
			A_BASE_BUR = 2401;
		/// <summary>
		/// Index limits for the indexed groups. Text indexes are one-based, so USER100 is the
		/// highest user variable and VALUE9 the highest value.
		/// </summary>
		const short
			MAX_BURDENS = 100,
			MAX_USER_VARS = 100,
			MAX_CONSTANTS = 100,
			MAX_PM_VALUES = 9,
			MAX_PM_FLAGS = 9,
			MAX_STACK = 30;
		/// <summary>
		/// A token that starts with an apostrophe opens a comment running to the end of its line.
		/// </summary>
		const char CommentStart = '\'';

		/// <summary>
		/// Algorithm being compiled; burden tokens and codes are resolved against its
		/// BurdenCostElements, and its TotalFeePosition affects rate assignments.
		/// </summary>
		AlgorithmData target;
		/// <summary>
		/// True unless the algorithm asks for manual enhancement. It decides whether BASE
		/// statements are generated automatically and how far BASE indexes may go.
		/// </summary>
		bool autoEnhance;

		/// <summary>
		/// A new compiler per call keeps the user variable set from leaking between algorithms.
		/// preferFormula favours the text over stored instructions when both exist.
		/// </summary>
		internal static CompileResult Invoke(AlgorithmData target, bool preferFormula = false)
		{
			PP89Compiler compiler = new PP89Compiler();
			return compiler.Execute(target, preferFormula);
		}

		/// <summary>
		/// Holds the user variable indexes met during compilation. The position AddOrIndexOf
		/// returns is what accessors and assignments receive, and Count is reported as
		/// UserVariableCount.
		/// </summary>
		SetBuffer<int> userVariables = new SetBuffer<int>(MAX_USER_VARS);
		
		PP89Compiler()
		{
		}

		CompileResult Execute(AlgorithmData target, bool preferFormula = false)
		{
			this.target = target;
			this.autoEnhance = !target.ManualEnhance;
			short[] formulaCode = target.CompiledFormula;
			string formulaText = target.Formula;

			Statement code;
			// Stored instructions win when present, unless preferFormula is set and the text is
			// not blank. For example, preferFormula true with empty text still decodes the
			// instructions, and empty instructions always fall back to the text.
			if (formulaCode.Length != 0 && (!preferFormula || string.IsNullOrWhiteSpace(formulaText)))
			{
				code = BuildStatement(formulaCode);
			}
			else
			{
				code = BuildStatement(formulaText);
			}

			code = code.Optimize();

			// A result that optimizes to the shared Statement.Nop object is rejected with the
			// algorithm's name, which covers both missing sources and code with no effect.
			if (Object.ReferenceEquals(code, Statement.Nop))
			{
				throw new Exception(String.Format("Algorithm '{0}' contains neither formula text nor formula instructions.",
				                                  target.Name));
			}

			return new CompileResult { Code = code, UserVariableCount = userVariables.Count };
		}

		UserVariableAccessor CreateUserVariableAccessor(int index)
		{
			return new UserVariableAccessor(userVariables.AddOrIndexOf(index));
		}

		UserVariableAssignment CreateUserVariableAssignment(int index, DecimalExpression source)
		{
			return new UserVariableAssignment(userVariables.AddOrIndexOf(index), source);
		}

		/// <summary>
		/// Splits on carriage returns and consumes a line feed directly after one, so bare line
		/// feeds do not end a line. Empty lines are skipped: "A\r\r\nB" yields only A and B.
		/// </summary>
		static IEnumerable<StringSection> ParseLines(StringSection formula)
		{
			for (int i = 0, end; i < formula.Length; i = end)
			{
				end = formula.IndexOf('\r', i);

				if (end < 0)
				{
					end = formula.Length;
				}

				if (end != i)
				{
					yield return formula.Substring(i, end - i);
				}

				// Steps past the '\r', and for CRLF past the '\n' as well. When end passes the
				// length, the loop stops.
				if (++end < formula.Length && formula[end] == '\n')
				{
					end++;
				}
			}
		}

		/// <summary>
		/// Yields whitespace-separated tokens. A comment is recognized only at the start of a token
		/// and swallows the rest of the line as one token. Brackets and operators therefore need
		/// surrounding spaces, so "(HR+1)" is a single token.
		/// </summary>
		static IEnumerable<StringSection> ParseTokens(StringSection line)
		{
			for (int pos = -1; ;)
			{
				while (++pos < line.Length && Char.IsWhiteSpace(line[pos])) ;

				if (pos == line.Length)
				{
					break;
				}

				if (line[pos] == CommentStart)
				{
					yield return line.Substring(pos, line.Length - pos);
					break;
				}

				int start = pos;
				while (++pos < line.Length && !Char.IsWhiteSpace(line[pos])) ;

				yield return line.Substring(start, pos - start);

				if (pos == line.Length)
				{
					break;
				}
			}
		}

		/// <summary>
		/// Tokenizes every line first; ParseStatement then walks the token arrays.
		/// </summary>
		Statement BuildStatement(StringSection formula)
		{
			StringSection[] lines = Algorithms.ToArray(ParseLines(formula));
			StringSection[][] tokens = new StringSection[lines.Length][];

			for (int i = 0; i < lines.Length; i++)
			{
				tokens[i] = Algorithms.ToArray(ParseTokens(lines[i]));
			}

			return ParseStatement(tokens);
		}

		/// <summary>
		/// code is the block currently receiving statements. blocks holds the enclosing blocks and
		/// ifs the open IF statements; IF pushes onto both and ENDIF pops both. A lone 'end' line
		/// stops parsing, and the lines after it are ignored.
		/// </summary>
		Statement ParseStatement(StringSection[][] lines)
		{
			Stack<StatementBlock> blocks = new Stack<StatementBlock>();
			Stack<IfStatement> ifs = new Stack<IfStatement>();
			StatementBlock code = new StatementBlock();

			for (int i = 0; i < lines.Length; i++)
			{
				StringSection[] line = lines[i];

				// Drops a trailing comment token so that the keyword and assignment checks see
				// only code.
				if (line.Length != 0 && line[line.Length - 1].StartsWith(CommentStart))
				{
					Array.Resize(ref line, line.Length - 1);
				}

				if (line.Length == 0 || line[0].StartsWith(CommentStart))
				{
					continue;
				}

				if (IsEndStatement(line))
				{
					break;
				}

				if (IsIfStatement(line))
				{
					// The tokens between the keyword and THEN form the condition, and ifnot
					// inverts it.
					BooleanExpression condition = ParseExpression(line, 1, line.Length - 1).ToBoolean();
					if (line[0] == "ifnot")
					{
						condition = condition.Invert();
					}

					// Saves the enclosing block, and the new block becomes the true branch. The
					// false block is created now so that a later ELSE can reach it through the
					// IfStatement.
					blocks.Push(code);
					code = new StatementBlock();
					ifs.Push(new IfStatement(condition, code, new StatementBlock()));
				}
				else if (IsElseStatement(line))
				{
					// ELSE makes the open IF's false block current. If code already is that block,
					// this is a second ELSE for the same IF and is rejected.
					StatementBlock parent = ifs.Count == 0 ? null : (StatementBlock)ifs.Peek().FalseStatement;
					if (parent == null || Object.ReferenceEquals(parent, code))
					{
						throw FormulaException("ELSE without IF.");
					}

					code = parent;
				}
				else if (IsEndIfStatement(line))
				{
					if (ifs.Count == 0)
					{
						throw FormulaException("ENDIF without IF.");
					}

					// Returns to the enclosing block and appends the finished IF after the
					// statements that preceded it.
					code = blocks.Pop();
					code.Add(ifs.Pop());
				}
				else
				{
					// Assignments read "expression = TARGET" with the target last, e.g. "HR * LR =
					// DD". Only the second-to-last token is the assignment sign, so any earlier
					// '=' is an equality comparison.
					if (line.Length < 3 || line[line.Length - 2] != "=")
					{
						throw FormulaException("Invalid assignment.");
					}

					Expression value = ParseExpression(line, 0, line.Length - 2);
					StringSection target = line[line.Length - 1];

					// Targets are tried in a fixed order. A token ending in % or $ that names no
					// element throws instead of falling through, as do BASE, FLAG, VALUE or USER
					// tokens with a non-numeric suffix.
					if (ParseHours(target))
					{
						code.Add(new HoursAssignment(value.ToDecimal()));
					}
					else if (ParseDirectRate(target))
					{
						code.Add(new DirectRateAssignment(value.ToDecimal()));
					}
					else if (ParseDirectCost(target))
					{
						code.Add(new DirectCostAssignment(value.ToDecimal()));
					}
					else if (ParseBurdenRate(target, out int index))
					{
						AddBurdenRateAssignment(code, index, value.ToDecimal());
					}
					else if (ParseBurdenCost(target, out index))
					{
						AddBurdenCostAssignment(code, index, value.ToDecimal());
					}
					else if (ParseBurdenBase(target, out index, !autoEnhance))
					{
						AddBurdenBaseAssignment(code, index, value.ToDecimal());
					}
					else if (ParseFlag(target, out index))
					{
						code.Add(GetFlagAssignment(index, value.ToInteger()));
					}
					else if (ParseValue(target, out index))
					{
						code.Add(GetValueAssignment(index, value.ToDecimal()));
					}
					else if (ParseUserVariable(target, out index))
					{
						code.Add(CreateUserVariableAssignment(index, value.ToDecimal()));
					}
					else if (ParseWorkHoursPerWeek(target))
					{
						code.Add(new WorkHoursPerWeekAssignment(value.ToDecimal()));
					}
					else if (ParsePremiumHoursPerWeek(target))
					{
						code.Add(new PremiumHoursPerWeekAssignment(value.ToDecimal()));
					}
					else if (ParsePremiumRate(target))
					{
						code.Add(new PremiumRateAssignment(value.ToDecimal()));
					}
					else
					{
						throw FormulaException(String.Format("Invalid assignment target '{0}'.", target));
					}
				}
			}

			// An IF still open at the end is an error. The message says IF when the current block
			// is the top IF's true branch and ELSE otherwise.
			if (ifs.Count != 0)
			{
				throw FormulaException((Object.ReferenceEquals(code, ifs.Peek().TrueStatement) ? "IF" : "ELSE")
				                       + " without ENDIF.");
			}

			return code;
		}

		/// <summary>
		/// Parses tokens [pos, end) as operand, then pairs of operator and operand, queuing
		/// everything in order; precedence is applied only by the final Pop. A trailing operator
		/// makes the next ParseOperand throw.
		/// </summary>
		Expression ParseExpression(StringSection[] line, int pos, int end)
		{
			ExpressionBuilder expression = new ExpressionBuilder();

			for (; ;)
			{
				expression.Push(ParseOperand(line, ref pos, end));

				if (pos >= end)
				{
					break;
				}

				expression.Push(ParseOperator(line[pos++]));
			}

			return expression.Pop();
		}

		/// <summary>
		/// Consumes one operand token or a whole bracketed group and advances pos past it. Names
		/// are matched case-insensitively through StringSection equality, and the checks run in
		/// order: fixed names and indexed names come before numbers.
		/// </summary>
		Expression ParseOperand(StringSection[] line, ref int pos, int end)
		{
			if (pos >= end)
			{
				throw FormulaException("Unexpected expression termination.");
			}

			StringSection term = line[pos++];

			// Finds the matching ')' by counting depth. For tokens ( ( HR ) ) the depth goes 2,
			// stays 2 at HR, then drops to 1 and 0, so the outer group spans the inner three
			// tokens and pos ends just after the last ')'. An empty "( )" throws from the
			// recursive parse.
			if (term == "(")
			{
				int start = pos;
				int parentheses = 1;

				while (pos < end)
				{
					if (line[pos] == "(")
					{
						parentheses++;
					}
					else if (line[pos] == ")")
					{
						if (--parentheses == 0)
						{
							break;
						}
					}

					pos++;
				}

				if (parentheses != 0)
				{
					throw FormulaException("Open bracket without matching close bracket.");
				}

				// Narrows only the local end to the bracket's interior; the caller's range is
				// unaffected.
				end = pos++;
				return ParseExpression(line, start, end);
			}

			if (ParseHours(term))
			{
				return Accessors.Hours;
			}

			if (ParseDirectRate(term))
			{
				return Accessors.DirectRate;
			}

			if (ParseDirectCost(term))
			{
				return Accessors.DirectCost;
			}

			if (ParseResourceTypeCode(term))
			{
				return Accessors.ResourceType;
			}

			if (ParseBurdenRate(term, out int index))
			{
				return GetBurdenRateAccessor(index);
			}

			if (ParseBurdenCost(term, out index))
			{
				return GetBurdenCostAccessor(index);
			}

			if (ParseBurdenBase(term, out index))
			{
				return GetBurdenBaseAccessor(index);
			}

			if (ParseFlag(term, out index))
			{
				return GetFlagAccessor(index);
			}

			if (ParseValue(term, out index))
			{
				return GetValueAccessor(index);
			}

			if (ParseUserVariable(term, out index))
			{
				return CreateUserVariableAccessor(index);
			}

			// A quoted single character such as "M" becomes its character code, 77, and bare
			// digits up to 32767 become integers. Values like 1.5, -2 or 1,000 fail the integer
			// parse and reach the decimal parse.
			if (ParseSingleCharConstant(term, out index) || ParseIntegerConstant(term, out index))
			{
				return new IntegerConstant(index);
			}

			if (ParseDecimalConstant(term, out double value))
			{
				return (DecimalConstant)value;
			}

			if (ParseWorkHoursPerWeek(term))
			{
				return Accessors.WorkHoursPerWeek;
			}

			if (ParsePremiumHoursPerWeek(term))
			{
				return Accessors.PremiumHoursPerWeek;
			}

			if (ParsePremiumRate(term))
			{
				return Accessors.PremiumRate;
			}

			throw FormulaException(String.Format("Invalid expression term '{0}'.", term));
		}

		/// <summary>
		/// Token text is matched against every BinaryOperatorInfo text, so the word RND counts as
		/// an operator too.
		/// </summary>
		BinaryOperatorInfo ParseOperator(StringSection token)
		{
			BinaryOperatorInfo op = BinaryOperatorInfo.Find(token);

			if (op != null)
			{
				return op;
			}

			throw FormulaException(String.Format("Invalid operator term '{0}'.", token));
		}

		/// <summary>
		/// A line starting with IF or IFNOT must end with THEN and have at least one token in
		/// between. Otherwise it throws rather than being read as an assignment.
		/// </summary>
		bool IsIfStatement(StringSection[] line)
		{
			if (line[0] != "if" && line[0] != "ifnot")
			{
				return false;
			}

			if (line.Length >= 3 && line[line.Length - 1] == "then")
			{
				return true;
			}

			throw FormulaException("Invalid IF statement.");
		}

		/// <summary>
		/// ELSE must stand alone on its line.
		/// </summary>
		bool IsElseStatement(StringSection[] line)
		{
			if (line[0] != "else")
			{
				return false;
			}

			if (line.Length == 1)
			{
				return true;
			}

			throw FormulaException("Invalid ELSE statement.");
		}

		/// <summary>
		/// ENDIF must stand alone on its line.
		/// </summary>
		bool IsEndIfStatement(StringSection[] line)
		{
			if (line[0] != "endif")
			{
				return false;
			}

			if (line.Length == 1)
			{
				return true;
			}

			throw FormulaException("Invalid ENDIF statement.");
		}

		/// <summary>
		/// END counts only when it is alone; with other tokens the line is treated as an
		/// assignment.
		/// </summary>
		bool IsEndStatement(StringSection[] line)
		{
			return line.Length == 1 && line[0] == "end";
		}

		/// <summary>
		/// The fixed names WR, PH, PR, HR, LR, DD and RES are compared ignoring case.
		/// </summary>
		static bool ParseWorkHoursPerWeek(StringSection token)
		{
			return token == "WR";
		}

		static bool ParsePremiumHoursPerWeek(StringSection token)
		{
			return token == "PH";
		}

		static bool ParsePremiumRate(StringSection token)
		{
			return token == "PR";
		}

		static bool ParseHours(StringSection token)
		{
			return token == "HR";
		}

		static bool ParseDirectRate(StringSection token)
		{
			return token == "LR";
		}

		static bool ParseDirectCost(StringSection token)
		{
			return token == "DD";
		}

		static bool ParseResourceTypeCode(StringSection token)
		{
			return token == "RES";
		}

		bool ParseBurdenRate(StringSection token, out int index)
		{
			return ParseBurdenValue(token, '%', out index);
		}

		bool ParseBurdenCost(StringSection token, out int index)
		{
			return ParseBurdenValue(token, '$', out index);
		}

		/// <summary>
		/// A token of at least two characters ending in the suffix is an element reference. Its
		/// prefix must equal some element's Code, ignoring case, and that element's position
		/// becomes the index: with elements [A1, B2], "B2%" gives 1. An unmatched prefix throws.
		/// </summary>
		bool ParseBurdenValue(StringSection token, char suffix, out int index)
		{
			if (token.Length <= 1 || !token.EndsWith(suffix))
			{
				index = -1;
				return false;
			}

			StringSection prefix = token.Substring(0, token.Length - 1);

			for (int i = 0; i < target.BurdenCostElements.Count; i++)
			{
				if (prefix == target.BurdenCostElements[i].Code)
				{
					index = i;
					return true;
				}
			}

			throw FormulaException(String.Format("Invalid indirect cost element '{0}'.", prefix));
		}

		/// <summary>
		/// verifyIndex caps BASEn at the algorithm's element count; without it the cap is
		/// MAX_BURDENS.
		/// </summary>
		bool ParseBurdenBase(StringSection token, out int index, bool verifyIndex = true)
		{
			return ParseIndexedVariable(token, "BASE", verifyIndex ? target.BurdenCostElements.Count : MAX_BURDENS, out index);
		}

		bool ParseFlag(StringSection token, out int index)
		{
			return ParseIndexedVariable(token, "FLAG", MAX_PM_FLAGS, out index);
		}

		bool ParseValue(StringSection token, out int index)
		{
			return ParseIndexedVariable(token, "VALUE", MAX_PM_VALUES, out index);
		}

		bool ParseUserVariable(StringSection token, out int index)
		{
			return ParseIndexedVariable(token, "USER", MAX_USER_VARS, out index);
		}

		/// <summary>
		/// Matches NAME followed by a one-based number, ignoring case, so "user3" gives index 2.
		/// Int32.Parse with NumberStyles.None throws on signs, letters or spaces, so "USERX" fails
		/// instead of falling through. "USER0" becomes -1 and, like any index at or above maxCount,
		/// throws.
		/// </summary>
		bool ParseIndexedVariable(StringSection token, string name, int maxCount, out int index)
		{
			if (token.Length <= name.Length || !token.StartsWith(name))
			{
				index = -1;
				return false;
			}

			index = Int32.Parse(token.Substring(name.Length, token.Length - name.Length).ToString(),
								NumberStyles.None, CultureInfo.InvariantCulture) - 1;

			if (0 <= index && index < maxCount)
			{
				return true;
			}

			throw FormulaException("Variable index out of range.");
		}

		/// <summary>
		/// Exactly three characters with quotes at both ends; the middle character's code is the
		/// value.
		/// </summary>
		bool ParseSingleCharConstant(StringSection token, out int value)
		{
			if (token.Length != 3 || token[0] != '"' || token[2] != '"')
			{
				value = -1;
				return false;
			}

			value = token[1];
			return true;
		}

		/// <summary>
		/// NumberStyles.None rejects signs and separators. A digit string above 32767, such as
		/// 40000, throws instead of becoming a decimal.
		/// </summary>
		bool ParseIntegerConstant(StringSection token, out int value)
		{
			if (!Int32.TryParse(token.ToString(), NumberStyles.None, CultureInfo.InvariantCulture, out value))
			{
				return false;
			}

			if (0 <= value && value <= 32767)
			{
				return true;
			}

			throw FormulaException("Integer constant out of range.");
		}

		/// <summary>
		/// NumberStyles.Number with the invariant culture allows a leading sign, a decimal point
		/// and thousands separators.
		/// </summary>
		bool ParseDecimalConstant(StringSection token, out double value)
		{
			return Double.TryParse(token.ToString(), NumberStyles.Number, CultureInfo.InvariantCulture, out value);
		}

		Exception FormulaException(string message)
		{
			return new Exception(message);
		}

		/// <summary>
		/// Decodes postfix codes into a block. Value codes push expressions, operator codes combine
		/// the top two, and assignment codes pop one value into a statement. A negative code pushes
		/// its magnitude as an integer, unless the next code is a conditional skip; then the
		/// magnitude is the length of the branch that follows.
		/// </summary>
		Statement BuildStatement(IList<short> instructionCodes)
		{
			StatementBlock code = new StatementBlock();
			DecompileStack stack = new DecompileStack();
			int pos = 0;

			while (pos < instructionCodes.Count)
			{
				int instruction = instructionCodes[pos++];
				int index;

				if (instruction < 0)
				{
					int operand = -instruction;
					int next = instructionCodes[pos];

					// Layout: condition, -L1, skip code, then L1 codes. When those end in -L2 and
					// C_SKIP, L2 more codes form the other branch. E.g. -5 IFSKIP a b c -2 SKIP d
					// e: the code at pos+4 is C_SKIP, so the first branch is a b c, pos moves 5
					// ahead, and the -2 makes d e the second branch.
					if (next == C_IF_NT_SKIP || next == C_IF_TRUE_SKIP)
					{
						pos++;
						int length = operand;
						BooleanExpression condition = stack.PopBoolean();
						Statement firstBranch, secondBranch;

						if (length > 2 && instructionCodes[pos + length - 1] == C_SKIP)
						{
							firstBranch = BuildStatement((IList<short>)Algorithms.Range(instructionCodes, pos, pos + length - 2));
							pos += length;
							length = -instructionCodes[pos - 2];
							secondBranch = BuildStatement((IList<short>)Algorithms.Range(instructionCodes, pos, pos + length));
							pos += length;
						}
						else
						{
							firstBranch = BuildStatement((IList<short>)Algorithms.Range(instructionCodes, pos, pos + length));
							pos += length;
							secondBranch = Statement.Nop;
						}

						// C_IF_NT_SKIP jumps over the first branch when the condition is false, so
						// that branch runs when it is true. C_IF_TRUE_SKIP jumps when it is true,
						// so the branches swap.
						if (next == C_IF_NT_SKIP)
						{
							code.Add(new IfStatement(condition, firstBranch, secondBranch));
						}
						else
						{
							code.Add(new IfStatement(condition, secondBranch, firstBranch));
						}
					}
					else
					{
						// e.g. code -7 pushes the integer 7.
						stack.Push(new IntegerConstant(operand));
					}
				}
				else if (instruction == G_HOURS)
				{
					stack.Push(Accessors.Hours);
				}
				else if (instruction == G_DIR_RATE)
				{
					stack.Push(Accessors.DirectRate);
				}
				else if (instruction == G_DIR_DOL)
				{
					stack.Push(Accessors.DirectCost);
				}
				else if (instruction == G_RES_TYPE)
				{
					stack.Push(Accessors.ResourceType);
				}
				else if ((index = instruction - G_PM_VALUE) >= 0 && index < MAX_PM_VALUES)
				{
					stack.Push(GetValueAccessor(index));
				}
				else if ((index = instruction - G_PM_FLAG) >= 0 && index < MAX_PM_FLAGS)
				{
					stack.Push(GetFlagAccessor(index));
				}
				else if ((index = instruction - G_BUR_RATE) >= 0 && index < MAX_BURDENS)
				{
					stack.Push(GetBurdenRateAccessor(index));
				}
				else if ((index = instruction - G_BUR_DOL) >= 0 && index < MAX_BURDENS)
				{
					stack.Push(GetBurdenCostAccessor(index));
				}
				else if ((index = instruction - G_USER_VAR) >= 0 && index < MAX_USER_VARS)
				{
					stack.Push(CreateUserVariableAccessor(index));
				}
				else if ((index = instruction - G_CONSTANT) >= 0 && index < MAX_CONSTANTS)
				{
					// Codes in the constant range always decode to integer zero, whatever their
					// index.
					stack.Push(IntegerConstant.Zero);
				}
				else if ((index = instruction - G_BASE_BUR) >= 0 && index < MAX_BURDENS)
				{
					stack.Push(GetBurdenBaseAccessor(index));
				}
				else if (instruction == A_HOURS)
				{
					code.Add(new HoursAssignment(stack.PopDecimal()));
				}
				else if (instruction == A_DIR_RATE)
				{
					code.Add(new DirectRateAssignment(stack.PopDecimal()));
				}
				else if (instruction == A_DIR_DOL)
				{
					code.Add(new DirectCostAssignment(stack.PopDecimal()));
				}
				else if ((index = instruction - A_PM_VALUE) >= 0 && index < MAX_PM_VALUES)
				{
					code.Add(GetValueAssignment(index, stack.PopDecimal()));
				}
				else if ((index = instruction - A_PM_FLAG) >= 0 && index < MAX_PM_FLAGS)
				{
					code.Add(GetFlagAssignment(index, stack.PopInteger()));
				}
				else if ((index = instruction - A_BUR_RATE) >= 0 && index < MAX_BURDENS)
				{
					AddBurdenRateAssignment(code, index, stack.PopDecimal());
				}
				else if ((index = instruction - A_BUR_DOL) >= 0 && index < MAX_BURDENS)
				{
					AddBurdenCostAssignment(code, index, stack.PopDecimal());
				}
				else if ((index = instruction - A_USER_VAR) >= 0 && index < MAX_USER_VARS)
				{
					code.Add(CreateUserVariableAssignment(index, stack.PopDecimal()));
				}
				else if ((index = instruction - A_BASE_BUR) >= 0 && index < MAX_BURDENS)
				{
					AddBurdenBaseAssignment(code, index, stack.PopDecimal());
				}
				else if (instruction == C_DEBUG)
				{
					// C_DEBUG discards the top of the stack.
					stack.Pop();
				}
				else if (instruction == G_HOURS_WEEK)
				{
					stack.Push(Accessors.WorkHoursPerWeek);
				}
				else if (instruction == G_PREM_HOURS)
				{
					stack.Push(Accessors.PremiumHoursPerWeek);
				}
				else if (instruction == G_PREM_RATE)
				{
					stack.Push(Accessors.PremiumRate);
				}
				else if (instruction == A_HOURS_WEEK)
				{
					code.Add(new WorkHoursPerWeekAssignment(stack.PopDecimal()));
				}
				else if (instruction == A_PREM_HOURS)
				{
					code.Add(new PremiumHoursPerWeekAssignment(stack.PopDecimal()));
				}
				else if (instruction == A_PREM_RATE)
				{
					code.Add(new PremiumRateAssignment(stack.PopDecimal()));
				}
				else
				{
					// Any remaining code must be an operator code; pushing the operator pops two
					// operands and pushes the combined expression. A stand-alone skip code or 0
					// matches no operator and throws.
					BinaryOperatorInfo op = BinaryOperatorInfo.Find((short)instruction);

					if (op == null)
					{
						throw new Exception(String.Format("Unknown instruction code: {0}.", instruction));
					}

					stack.Push(op);
				}
			}

			return code;
		}

		/// <summary>
		/// The element's type decides which of the rate, base and cost forms apply below.
		/// </summary>
		BurdenCostElementType GetElementType(int index)
		{
			return target.BurdenCostElements[index].Type;
		}

		/// <summary>
		/// Elements whose type has no rate read as decimal zero.
		/// </summary>
		Expression GetBurdenRateAccessor(int index)
		{
			if (!GetElementType(index).SupportsRate())
			{
				return DecimalConstant.Zero;
			}

			return new BurdenRateAccessor(index);
		}

		/// <summary>
		/// Dropped for elements without a rate. It is also dropped when the element sits at
		/// TotalFeePosition and source is the very Accessors.FeeOverride object (VALUE1), checked
		/// by reference.
		/// </summary>
		void AddBurdenRateAssignment(StatementBlock statementBlock, int index, DecimalExpression source)
		{
			if (!GetElementType(index).SupportsRate())
			{
				return;
			}

			if (target.TotalFeePosition.HasValue && index == target.TotalFeePosition.Value &&
			    Object.ReferenceEquals(source, Accessors.FeeOverride))
			{
				return;
			}

			statementBlock.Add(new BurdenRateAssignment(index, source));
		}

		/// <summary>
		/// Elements whose type has no base read as decimal zero.
		/// </summary>
		Expression GetBurdenBaseAccessor(int index)
		{
			if (!GetElementType(index).SupportsBase())
			{
				return DecimalConstant.Zero;
			}

			return new BurdenBaseAccessor(index);
		}

		/// <summary>
		/// Dropped for elements without a base. IsAuto records whether enhancement was automatic
		/// when the statement was made.
		/// </summary>
		void AddBurdenBaseAssignment(StatementBlock statementBlock, int index, DecimalExpression source)
		{
			if (!GetElementType(index).SupportsBase())
			{
				return;
			}

			statementBlock.Add(new BurdenBaseAssignment(index, source) { IsAuto = autoEnhance });
		}

		Expression GetBurdenCostAccessor(int index)
		{
			return new BurdenCostAccessor(index);
		}

		/// <summary>
		/// Cost-level elements take a level assignment as is. For base-capable elements, a product
		/// of this element's rate and some non-base expression is split into a BASE statement and
		/// base times rate. E.g. if the source is (HR * LR) * X% for element 0 under automatic
		/// enhancement, BASE1 = HR * LR is added and X$ becomes BASE1 * X%.
		/// </summary>
		void AddBurdenCostAssignment(StatementBlock statementBlock, int index, DecimalExpression source)
		{
			BurdenCostElementType type = GetElementType(index);

			if (type.IsCostLevel())
			{
				statementBlock.Add(new BurdenCostLevelAssignment(index, source));
				return;
			}

			if (type.SupportsBase())
			{
				DecimalOperator.Multiplication product = source as DecimalOperator.Multiplication;

				if (product != null && !(product.FirstOperand is BurdenBaseAccessor) && !(product.SecondOperand is BurdenBaseAccessor))
				{
					DecimalExpression baseValue = null;
					BurdenRateAccessor rate = product.FirstOperand as BurdenRateAccessor;

					if (rate != null && rate.Index == index)
					{
						baseValue = product.SecondOperand;
					}
					else
					{
						rate = product.SecondOperand as BurdenRateAccessor;
						if (rate != null && rate.Index == index)
						{
							baseValue = product.FirstOperand;
						}
					}

					if (baseValue != null)
					{
						// Only the statement directly before this one can be reused, and only if
						// it assigns this element's base. A different base expression cancels the
						// rewrite.
						BurdenBaseAssignment baseAssignment = statementBlock.Last as BurdenBaseAssignment;

						if (baseAssignment != null && baseAssignment.Index != index)
						{
							baseAssignment = null;
						}

						// Under manual enhancement no base statement is created, so the cost keeps
						// its expression unless a matching BASE assignment was written just before
						// it.
						if (baseAssignment == null && autoEnhance)
						{
							baseAssignment = new BurdenBaseAssignment(index, baseValue) { IsAuto = true };
							statementBlock.Add(baseAssignment);
						}
						else if (baseAssignment != null && !baseAssignment.Source.Equals(baseValue))
						{
							baseAssignment = null;
						}

						if (baseAssignment != null)
						{
							// The rewritten product always puts the base accessor first and reuses
							// the same rate accessor.
							source = new DecimalOperator.Multiplication(new BurdenBaseAccessor(index), rate);
						}
					}
				}
			}

			statementBlock.Add(new BurdenCostAssignment(index, source));
		}

		/// <summary>
		/// FLAG1 reads the fee base and FLAG3 the scheduled-rate flag; other flags read as integer
		/// zero.
		/// </summary>
		Expression GetFlagAccessor(int index)
		{
			if (index == 0)
			{
				return Accessors.FeeBase;
			}

			if (index == 2)
			{
				return Accessors.ScheduledRateFlag;
			}

			return IntegerConstant.Zero;
		}

		/// <summary>
		/// Flag assignments compile to Nop, so they are dropped from the result.
		/// </summary>
		Statement GetFlagAssignment(int index, IntegerExpression source)
		{
			return Statement.Nop;
		}

		/// <summary>
		/// VALUE1 through VALUE4 read fee override, contract type, quantity and scheduled rate;
		/// higher values read as integer zero.
		/// </summary>
		Expression GetValueAccessor(int index)
		{
			if (index == 0)
			{
				return Accessors.FeeOverride;
			}

			if (index == 1)
			{
				return Accessors.ContractType;
			}

			if (index == 2)
			{
				return Accessors.Quantity;
			}

			if (index == 3)
			{
				return Accessors.ScheduledRate;
			}

			return IntegerConstant.Zero;
		}

		/// <summary>
		/// Value assignments compile to Nop, so they are dropped from the result.
		/// </summary>
		Statement GetValueAssignment(int index, DecimalExpression source)
		{
			return Statement.Nop;
		}

		/// <summary>
		/// Describes one binary operator: its token text, instruction code, precedence and how it
		/// builds an expression. Items holds one instance of every concrete nested subclass, and
		/// both Find methods search it.
		/// </summary>
		abstract class BinaryOperatorInfo
		{
			internal static readonly BinaryOperatorInfo[] Items = GetItems();

			public abstract Expression CreateExpression(Expression firstOperand, Expression secondOperand);

			public string Text { get; private set; }
			public short Code { get; private set; }
			public int Precedence { get; private set; }

			protected BinaryOperatorInfo(string text, short code, int precedence)
			{
				Text = text;
				Code = code;
				Precedence = precedence;
			}

			public override string ToString()
			{
				return GetType().Name;
			}

			#region Items.

			static BinaryOperatorInfo[] GetItems()
			{
				DequeBuffer<BinaryOperatorInfo> items = new DequeBuffer<BinaryOperatorInfo>(0);
				CollectItems(typeof(BinaryOperatorInfo), ref items);
				return items.ToArray();
			}

			/// <summary>
			/// Recurses into nested types so that operators declared inside Logical, Comparison and
			/// Numeric are found. Abstract group classes are searched but not instantiated, and
			/// nonPublic true also accepts non-public constructors.
			/// </summary>
			static void CollectItems(Type type, ref DequeBuffer<BinaryOperatorInfo> items)
			{
				foreach (Type nested in type.GetNestedTypes(BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (nested.IsSubclassOf(typeof(BinaryOperatorInfo)))
					{
						if (!nested.IsAbstract)
						{
							BinaryOperatorInfo item = (BinaryOperatorInfo)Activator.CreateInstance(nested, true);
							items.Add(item);
						}

						CollectItems(nested, ref items);
					}
				}
			}

			/// <summary>
			/// Logical operators bind loosest at precedence 0, below comparisons (1) and arithmetic
			/// (2). Both operands are converted to booleans.
			/// </summary>
			abstract class Logical : BinaryOperatorInfo
			{
				public const int MinPrecedence = 0;
				public const int MaxPrecedence = MinPrecedence;

				protected abstract BooleanExpression CreateExpression(BooleanExpression firstOperand, BooleanExpression secondOperand);

				protected Logical(string text, short code)
					: base(text, code, MinPrecedence)
				{
				}

				public sealed override Expression CreateExpression(Expression firstOperand, Expression secondOperand)
				{
					return CreateExpression(firstOperand.ToBoolean(), secondOperand.ToBoolean());
				}

				sealed class And : Logical
				{
					public And()
						: base("&", C_COMPARE_AND)
					{
					}

					protected override BooleanExpression CreateExpression(BooleanExpression firstOperand, BooleanExpression secondOperand)
					{
						return firstOperand.And(secondOperand);
					}
				}

				sealed class Or : Logical
				{
					public Or()
						: base("|", C_COMPARE_OR)
					{
					}

					protected override BooleanExpression CreateExpression(BooleanExpression firstOperand, BooleanExpression secondOperand)
					{
						return firstOperand.Or(secondOperand);
					}
				}
			}

			abstract class Comparison : BinaryOperatorInfo
			{
				public const int MinPrecedence = Logical.MaxPrecedence + 1;
				public const int MaxPrecedence = MinPrecedence;

				protected abstract BooleanExpression CreateExpression(NumericExpression firstOperand, NumericExpression secondOperand);

				protected Comparison(string text, short code)
					: base(text, code, MinPrecedence)
				{
				}

				public sealed override Expression CreateExpression(Expression firstOperand, Expression secondOperand)
				{
					// RES may only be compared with = or <> against a constant character from
					// "LMSOT", which maps to its 1-based position: RES = "S" compares the resource
					// type with 3. Other forms throw NotSupportedException, and only the left
					// operand is inspected.
					if (Object.ReferenceEquals(firstOperand, Accessors.ResourceType))
					{
						if (this is Equal || this is NotEqual)
						{
							if (secondOperand.IsConstant())
							{
								int value = secondOperand.ToInteger().Evaluate();
								// The range check keeps the cast to char from wrapping around.
								if (0 <= value && value <= 65535)
								{
									int index = "LMSOT".IndexOf((char)value);
									if (index >= 0)
									{
										return CreateExpression(firstOperand.ToInteger(), (IntegerConstant)(index + 1));
									}
								}
							}
						}

						throw new NotSupportedException("Unsupported RES comparison.");
					}

					// VALUE2 may only be compared with = or <> against constants that are defined
					// ContractType values; anything else throws.
					if (Object.ReferenceEquals(firstOperand, Accessors.ContractType))
					{
						if (this is Equal || this is NotEqual)
						{
							if (secondOperand.IsConstant())
							{
								int value = secondOperand.ToInteger().Evaluate();
								if (0 <= value && value <= 255 && Enum.IsDefined(typeof(ContractType), unchecked((byte)value)))
								{
									return CreateExpression(firstOperand.ToInteger(), (IntegerConstant)value);
								}
							}
						}

						throw new NotSupportedException("Unsupported VALUE2 comparison.");
					}

					if (Object.ReferenceEquals(firstOperand, Accessors.FeeBase))
					{
						if (this is Equal || this is NotEqual)
						{
							if (secondOperand.IsConstant())
							{
								int value = secondOperand.ToInteger().Evaluate();
								if (0 <= value && value <= 65535)
								{
									// For FLAG1, "C" maps to 1 and "S" to 2.
									int index = "CS".IndexOf((char)value);
									if (index >= 0)
									{
										return CreateExpression(firstOperand.ToInteger(), (IntegerConstant)(index + 1));
									}
								}
							}
						}

						throw new NotSupportedException("Unsupported FLAG1 comparison.");
					}

					// FLAG3 is never read directly. 0 means scheduled rates are not used, 1 means
					// they are used but none exists, and 2 means a scheduled rate exists; <>
					// inverts the chosen condition.
					if (Object.ReferenceEquals(firstOperand, Accessors.ScheduledRateFlag))
					{
						if (this is Equal || this is NotEqual)
						{
							if (secondOperand.IsConstant())
							{
								int value = secondOperand.ToInteger().Evaluate();
								if (value == 0 || value == 1 || value == 2)
								{
									BooleanExpression result;

									if (value == 0)
									{
										result = Accessors.UseScheduledRates.Invert();
									}
									else if (value == 1)
									{
										result = Accessors.UseScheduledRates.And(Accessors.HasScheduledRate.Invert());
									}
									else
									{
										result = Accessors.HasScheduledRate;
									}

									if (this is NotEqual)
									{
										result = result.Invert().Optimize();
									}

									return result;
								}
							}
						}

						throw new NotSupportedException("Unsupported FLAG3 comparison.");
					}

					// All other comparisons convert both operands to numbers.
					return CreateExpression(firstOperand.ToNumeric(), secondOperand.ToNumeric());
				}

				sealed class Equal : Comparison
				{
					public Equal()
						: base("=", C_COMPARE_EQ)
					{
					}

					protected override BooleanExpression CreateExpression(NumericExpression firstOperand, NumericExpression secondOperand)
					{
						return firstOperand.Equal(secondOperand);
					}
				}

				sealed class NotEqual : Comparison
				{
					public NotEqual()
						: base("<>", C_COMPARE_NE)
					{
					}

					protected override BooleanExpression CreateExpression(NumericExpression firstOperand, NumericExpression secondOperand)
					{
						return firstOperand.NotEqual(secondOperand);
					}
				}

				sealed class Greater : Comparison
				{
					public Greater()
						: base(">", C_COMPARE_GT)
					{
					}

					protected override BooleanExpression CreateExpression(NumericExpression firstOperand, NumericExpression secondOperand)
					{
						return firstOperand.Greater(secondOperand);
					}
				}

				sealed class GreaterOrEqual : Comparison
				{
					public GreaterOrEqual()
						: base(">=", C_COMPARE_GTE)
					{
					}

					protected override BooleanExpression CreateExpression(NumericExpression firstOperand, NumericExpression secondOperand)
					{
						return firstOperand.GreateOrEqual(secondOperand);
					}
				}

				sealed class Less : Comparison
				{
					public Less()
						: base("<", C_COMPARE_LT)
					{
					}

					protected override BooleanExpression CreateExpression(NumericExpression firstOperand, NumericExpression secondOperand)
					{
						return firstOperand.Less(secondOperand);
					}
				}

				sealed class LessOrEqual : Comparison
				{
					public LessOrEqual()
						: base("<=", C_COMPARE_LTE)
					{
					}

					protected override BooleanExpression CreateExpression(NumericExpression firstOperand, NumericExpression secondOperand)
					{
						return firstOperand.LessOrEqual(secondOperand);
					}
				}
			}

			/// <summary>
			/// All arithmetic operators, ^ and RND included, share one precedence. They therefore
			/// group strictly left to right with no priority for multiplication: 2 + 3 * 4 yields
			/// 20.
			/// </summary>
			abstract class Numeric : BinaryOperatorInfo
			{
				public const int MinPrecedence = Comparison.MaxPrecedence + 1;
				public const int MaxPrecedence = MinPrecedence;

				protected abstract NumericExpression CreateExpression(NumericExpression firstOperand, NumericExpression secondOperand);

				protected Numeric(string text, short code)
					: base(text, code, MinPrecedence)
				{
				}

				public sealed override Expression CreateExpression(Expression firstOperand, Expression secondOperand)
				{
					return CreateExpression(firstOperand.ToNumeric(), secondOperand.ToNumeric());
				}

				sealed class Plus : Numeric
				{
					public Plus()
						: base("+", C_PLUS)
					{
					}

					protected override NumericExpression CreateExpression(NumericExpression firstOperand, NumericExpression secondOperand)
					{
						return firstOperand.ToDecimal().Plus(secondOperand.ToDecimal());
					}
				}

				sealed class Minus : Numeric
				{
					public Minus()
						: base("-", C_MINUS)
					{
					}

					protected override NumericExpression CreateExpression(NumericExpression firstOperand, NumericExpression secondOperand)
					{
						return firstOperand.ToDecimal().Minus(secondOperand.ToDecimal());
					}
				}

				sealed class Multiply : Numeric
				{
					public Multiply()
						: base("*", C_MULT)
					{
					}

					protected override NumericExpression CreateExpression(NumericExpression firstOperand, NumericExpression secondOperand)
					{
						return firstOperand.ToDecimal().Multiply(secondOperand.ToDecimal());
					}
				}

				sealed class Divide : Numeric
				{
					public Divide()
						: base("/", C_DIV)
					{
					}

					protected override NumericExpression CreateExpression(NumericExpression firstOperand, NumericExpression secondOperand)
					{
						return firstOperand.ToDecimal().Divide(secondOperand.ToDecimal());
					}
				}

				sealed class Power : Numeric
				{
					public Power()
						: base("^", C_POW)
					{
					}

					protected override NumericExpression CreateExpression(NumericExpression firstOperand, NumericExpression secondOperand)
					{
						return firstOperand.ToDecimal().PowerOperator(secondOperand.ToDecimal());
					}
				}

				/// <summary>
				/// Written infix as "x RND n"; the right operand is converted to an integer for
				/// Round.
				/// </summary>
				sealed class Round : Numeric
				{
					public Round()
						: base("RND", C_ROUND)
					{
					}

					protected override NumericExpression CreateExpression(NumericExpression firstOperand, NumericExpression secondOperand)
					{
						return firstOperand.ToDecimal().Round(secondOperand.ToInteger());
					}
				}
			}

			#endregion

			#region Find.

			/// <summary>
			/// Matches ignoring case through StringSection equality, so "rnd" works; returns null
			/// when no operator matches.
			/// </summary>
			public static BinaryOperatorInfo Find(StringSection text)
			{
				foreach (BinaryOperatorInfo op in Items)
				{
					if (text == op.Text)
					{
						return op;
					}
				}

				return null;
			}

			public static BinaryOperatorInfo Find(short code)
			{
				foreach (BinaryOperatorInfo op in Items)
				{
					if (code == op.Code)
					{
						return op;
					}
				}

				return null;
			}

			#endregion
		}

		/// <summary>
		/// Queues operands and operators in source order, with operator i standing between
		/// expressions i and i+1.
		/// </summary>
		struct ExpressionBuilder
		{
			DequeBuffer<Expression> expressions;
			DequeBuffer<BinaryOperatorInfo> operators;

			#region Initialize and Destroy.

			public bool IsEmpty
			{
				get { return expressions.Count == 0 && operators.Count == 0; }
			}

			#endregion

			#region Push.
			
			public void Push(Expression item)
			{
				expressions.Add(item);
			}

			public void Push(BinaryOperatorInfo item)
			{
				operators.Add(item);
			}

			#endregion

			#region Pop.

			/// <summary>
			/// Repeatedly takes the highest precedence still queued and folds every operator at
			/// that level left to right. In HR &gt; 5 &amp; LR &lt; 10, both comparisons fold
			/// before &amp;. Not advancing i after a fold makes a - b - c become (a - b) - c.
			/// </summary>
			public Expression Pop()
			{
				while (operators.Count != 0)
				{
					int weight = operators[0].Precedence;

					for (int i = 1; i < operators.Count; i++)
					{
						weight = Math.Max(weight, operators[i].Precedence);
					}

					for (int i = 0; i < operators.Count;)
					{
						if (operators[i].Precedence == weight)
						{
							BinaryOperatorInfo op = operators.RemoveAt(i);
							Expression first = expressions[i];
							Expression second = expressions.RemoveAt(i + 1);
							Expression item = op.CreateExpression(first, second);
							expressions[i] = item;
						}
						else
						{
							i++;
						}
					}
				}

				return expressions.RemoveAt(0);
			}

			public BooleanExpression PopBoolean()
			{
				return Pop().ToBoolean();
			}

			public IntegerExpression PopInteger()
			{
				return Pop().ToInteger();
			}

			public DecimalExpression PopDecimal()
			{
				return Pop().ToDecimal();
			}

			#endregion
		}

		/// <summary>
		/// A view into a string made of source, start and length; Substring slices without copying
		/// characters until ToString.
		/// </summary>
		[DebuggerDisplay("{ToString(),nq}")]
		struct StringSection
		{
			string source;
			int start;
			int length;

			public StringSection(string source)
			{
				this.source = source ?? String.Empty;
				this.start = 0;
				this.length = this.source.Length;
			}

			/// <summary>
			/// start is relative to the parent section, and the result points into the same source
			/// string.
			/// </summary>
			StringSection(StringSection source, int start, int length)
			{
				this.source = source.source;
				this.start = source.start + start;
				this.length = length;
			}

			#region Properties.

			public string Source
			{
				get { return source; }
			}

			public int Start
			{
				get { return start; }
			}

			public int Length
			{
				get { return length; }
			}

			public char this[int index]
			{
				get { return source[this.start + index]; }
			}

			#endregion

			#region Index.

			public int IndexOf(char value)
			{
				return IndexOf(value, 0);
			}

			/// <summary>
			/// Searches only inside the section, from start onward, and returns a position relative
			/// to the section or -1.
			/// </summary>
			public int IndexOf(char value, int start)
			{
				int index = source.IndexOf(value, this.start + start, length - start);

				if (index >= 0)
				{
					index -= this.start;
				}

				return index;
			}

			#endregion

			#region Substring.

			public StringSection Substring(int start, int count)
			{
				return new StringSection(this, start, count);
			}

			#endregion

			#region StartsWith.

			public bool StartsWith(char value)
			{
				return length != 0 && this[0] == value;
			}

			public bool StartsWith(StringSection value)
			{
				return length >= value.length && Substring(0, value.length) == value;
			}

			#endregion

			#region EndsWith.

			public bool EndsWith(char value)
			{
				return length != 0 && this[length - 1] == value;
			}

			public bool EndsWith(StringSection value)
			{
				return length >= value.length && Substring(length - value.length, value.length) == value;
			}

			#endregion

			#region Comparison.

			public override string ToString()
			{
				if (length == 0)
				{
					return String.Empty;
				}

				return source.Substring(start, length);
			}

			/// <summary>
			/// Lengths must match, then characters are compared ordinally ignoring case, so "if"
			/// equals "IF".
			/// </summary>
			public bool Equals(StringSection other)
			{
				return length == other.length &&
					   (length == 0 ||
					    String.Compare(source, start, other.source, other.start, length, StringComparison.OrdinalIgnoreCase) == 0);
			}

			/// <summary>
			/// A string argument goes through the implicit conversion, and any other object becomes
			/// an empty section, which equals only an empty section.
			/// </summary>
			public override bool Equals(object obj)
			{
				return Equals(obj is StringSection ? (StringSection)obj : obj as string);
			}

			public override int GetHashCode()
			{
				return ToString().GetHashCode();
			}

			#endregion

			public static implicit operator StringSection(string x)
			{
				return new StringSection(x);
			}

			public static bool operator ==(StringSection x, StringSection y)
			{
				return x.Equals(y);
			}

			public static bool operator !=(StringSection x, StringSection y)
			{
				return !x.Equals(y);
			}

			#region Static members.

			static int GetLength(string value)
			{
				return value == null ? 0 : value.Length;
			}

			#endregion
		}
		
		/// <summary>
		/// Array-backed stack for decoding: it allocates 64 slots on the first push and doubles
		/// when full.
		/// </summary>
		struct DecompileStack
		{
			Expression[] items;
			int count;

			#region Initialize and Destroy.

			public bool IsEmpty
			{
				get { return count == 0; }
			}

			#endregion

			#region Push.

			public void Push(Expression item)
			{
				if (items == null)
				{
					items = new Expression[64];
				}
				else if (count == items.Length)
				{
					Array.Resize(ref items, 2 * count);
				}

				items[count++] = item;
			}

			/// <summary>
			/// Pops the right operand first, so the postfix sequence a b - builds a - b.
			/// </summary>
			public void Push(BinaryOperatorInfo item)
			{
				Expression secondOperand = Pop();
				Expression firstOperand = Pop();
				Push(item.CreateExpression(firstOperand, secondOperand));
			}

			#endregion

			#region Pop.

			public Expression Pop()
			{
				return items[--count];
			}

			public BooleanExpression PopBoolean()
			{
				return Pop().ToBoolean();
			}

			public IntegerExpression PopInteger()
			{
				return Pop().ToInteger();
			}

			public DecimalExpression PopDecimal()
			{
				return Pop().ToDecimal();
			}

			#endregion
		}
	}
}
