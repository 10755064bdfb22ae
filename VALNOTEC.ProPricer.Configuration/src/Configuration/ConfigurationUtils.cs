/*
 * Reads a numeric culture id from CultureInfo.bin in a folder, returning -1 when the file is
 * absent.
 */
using System;
using System.IO;

namespace VALNOTEC.ProPricer.Configuration
{
	public class ConfigurationUtils
	{
		public static int LoadCulture(string path)
		{
			int cultureId = -1;

			path = Path.Combine(path, "CultureInfo.bin");
			if (File.Exists(path))
			{
				string id = File.ReadAllText(path);
				// TryParse sets cultureId to 0 on failure, so unparsable content yields 0, not -1.
				Int32.TryParse(id, out cultureId);
			}

			return cultureId;
		}
	}
}
