/*
 * Produces sequential GUIDs from the Windows UuidCreateSequential call and reorders their bytes.
 * It falls back to a random Guid.NewGuid when the call returns an error or throws, for example
 * when the DLL cannot be loaded.
 */
using System;
using System.Runtime.InteropServices;

namespace VALNOTEC.Core
{
	public static class GuidGenerator
	{
		private const int RPC_S_OK = 0;
		[DllImport("rpcrt4.dll", SetLastError = true)]
		private static extern int UuidCreateSequential(out Guid guid);

		public static Guid NewSequentialGuid()
		{
			try
			{
				Guid guid;

				int result = UuidCreateSequential(out guid);
				if (result == RPC_S_OK)
				{
					unsafe { ConvertToSqlCompatible(&guid); }
					return guid;
				}
			}
			catch { }

			return Guid.NewGuid();
		}

		/// <summary>
		/// Reverses, in place, the bytes of the first 4-byte group and of each of the two following
		/// 2-byte groups.
		/// </summary>
		private static unsafe void ConvertToSqlCompatible(Guid* pGuid)
		{
			byte* bytes = (byte*)pGuid;
			Swap(bytes + 0, bytes + 3);
			Swap(bytes + 1, bytes + 2);

			Swap(bytes + 4, bytes + 5);

			Swap(bytes + 6, bytes + 7);
		}

		private static unsafe void Swap(byte* a, byte* b)
		{
			byte u = *a;
			*a = *b;
			*b = u;
		}
	}
}
