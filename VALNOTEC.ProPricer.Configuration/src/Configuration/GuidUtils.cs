/*
 * Turns a GUID string into a hex form built from its byte layout, with each pair of hex digits
 * swapped, for callers through COM.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace VALNOTEC.ProPricer.Configuration
{
	[Guid("c879b56b-6cfe-4aa6-b8f2-62132451fa3b")]
	[ComVisible(true)]
	public class GuidUtils
	{
		public string GetWindowsRegGuid(string value)
		{
			Guid guid;
			// NUL characters are trimmed from both ends, and an invalid format makes the Guid
			// constructor throw.
			guid = new Guid(value.Trim('\0'));

			string rep = TransformGuidToX2(guid);
			rep = SwapChars(rep);

			return rep;
		}

		public static string TransformGuidToX2(Guid value)
		{
			// ToByteArray stores the first three groups little-endian, so GUID
			// 00112233-4455-6677-... yields bytes 33 22 11 00 55 44 77 66 and so on.
			byte[] buffer = value.ToByteArray();
			StringBuilder builder = new StringBuilder();

			foreach (byte guidByte in buffer)
			{
				builder.Append(guidByte.ToString("X2"));
			}
			return builder.ToString();
		}

		private static string SwapChars(string input)
		{
			StringBuilder builder = new StringBuilder();
			char[] chars = input.ToCharArray();
			for (int i = 0; i < chars.Length; i++)
			{
				// Each even index emits the next char and then itself, so "A1B2" becomes "1A2B"; a
				// trailing odd char is kept as is.
				if (i % 2 == 0)
				{
					if (i + 1 < chars.Length)
					{
						builder.Append(chars[i + 1]);
					}
					builder.Append(chars[i]);
				}
			}
			return builder.ToString();
		}
	}
}
