/*
 * Exposes to COM the schema and package version numbers held as constants in DatabaseVersion.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime;
using VALNOTEC.ProPricer.Data.Core;

namespace VALNOTEC.ProPricer.Configuration
{
	[Guid("3d0dd882-c63c-4c89-9910-decd5841c740")]
	[ComVisible(true)]
	public class DatabaseInfo
	{
		public int GetDatabaseSchemaVersion
		{
			get { return DatabaseVersion.Schema; } 
		}

		public int GetDatabasePackageVersion
		{
			get { return DatabaseVersion.Package; }
		}
	}
}
