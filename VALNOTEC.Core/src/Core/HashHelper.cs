/*
 * Hash helpers: null-tolerant hash codes that give 0 for null, order-sensitive combining seeded
 * with the argument count, and a bit-folding key.
 */
using System.Collections.Generic;

namespace VALNOTEC.Core
{
	public static class HashHelper
	{
		private const int shift = 4;

		public static int GetHashCode<T>(T value) { return ((object)value == null) ? 0 : value.GetHashCode(); }
		public static int GetHashCode<T>(T value, IEqualityComparer<T> provider) { return ((object)value == null) ? 0 : provider == null ? value.GetHashCode() : provider.GetHashCode(value); }

		public static int Combine(int hashCode1, int hashCode2)
		{
			int n = 2;

			// Rotating before each XOR makes the result depend on order, so Combine(a, b)
			// generally differs from Combine(b, a).
			n = MathUtils.Rotate(n, -shift) ^ hashCode1;
			n = MathUtils.Rotate(n, -shift) ^ hashCode2;

			return n;
		}

		public static int Combine(int hashCode1, int hashCode2, int hashCode3)
		{
			int n = 3;

			n = MathUtils.Rotate(n, -shift) ^ hashCode1;
			n = MathUtils.Rotate(n, -shift) ^ hashCode2;
			n = MathUtils.Rotate(n, -shift) ^ hashCode3;

			return n;
		}

		public static int GetHashKey(int hashCode)
		{
			// Unsigned shifts fill with zeros. For example, 0x100000 becomes 0x100401, which
			// pushes high bits down into the low bits.
			uint u = (uint)hashCode;
			u = u ^ (u >> 10) ^ (u >> 20);

			return (int)u;
		}
	}
}
